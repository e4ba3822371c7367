using System;

namespace teldeRa
{
    /// <summary>
    /// The pane that shows the filing details of the selected e-mail.
    /// </summary>
    public interface IFilingDetailsPane : IDisposable
    {
        bool Visible { get; set; }

        event EventHandler DisposeRequested;

        string Show(string sDocId);

        void ShowBlankPage();
    }
}
