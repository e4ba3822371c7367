/*
 * Passes the inspector object unchanged to MeetingItemWrapper's constructor, adding nothing.
 */
namespace teldeRa
{
    using Microsoft.Office.Interop.Outlook;

    public class AppoinmentItemWrapper : MeetingItemWrapper
    {
        public AppoinmentItemWrapper(object Inspector) : base(Inspector)
        {
        }
    }
}
