using System.Runtime.InteropServices;

namespace teldeRa
{
    /// <summary>
    /// The add-in's automation object. It owns one EMMAutomation and one EMMUIAutomation, so
    /// events fired by the filing dialog reach the EMMAutomation instance callers hold.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    public class MyThisAddIn : StandardOleMarshalObject
    {
        public MyThisAddIn(ThisAddIn addIn)
        {
            EMMAutomationObject = new EMMAutomation();

            EMMUIAutomation uiAutomation = new EMMUIAutomation();
            uiAutomation.SetMyThisAddin(this);
            EMMUIAutomationObject = uiAutomation;
        }

        public object EMMAutomationObject { get; private set; }

        public object EMMUIAutomationObject { get; private set; }
    }
}
