/*
 * Holds the Outlook Application object passed to Initialize, so that other code can read it
 * through Instance.
 */
using Microsoft.Office.Interop.Outlook;

namespace teldeRa
{
    public static class OutlookApplication
    {
        private static Application applicationObject;
        public static void Initialize(dynamic OutlookApplication)
        {
            // Any other argument leaves the stored value unchanged, so Instance stays null until a
            // valid call.
            if(OutlookApplication is Application outlookAppPtr)
            {
                applicationObject = outlookAppPtr;
            }
        }
        public static Application Instance
        {
            get
            {
                return applicationObject;
            }
        }
    }
}
