using System.Runtime.InteropServices;

namespace teldeRa
{
    /// <summary>
    /// The events EMMAutomation raises to COM clients, one method for each event.
    /// </summary>
    [ComVisible(true)]
    [Guid("9D2F4B71-6E3C-4A8D-B1F0-5C7E2A9D4B36")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IEMMAutomationEvents
    {
        void OnOpenSelectFilingLocationDialog(object sender);

        void OnCloseSelectFilingLocationDialog(object sender);

        void OnOpenBrowseAndFileDialog(object sender);

        void OnCloseBrowseAndFileDialog(object sender);

        void OnSearchCompleted(object sender);
    }
}
