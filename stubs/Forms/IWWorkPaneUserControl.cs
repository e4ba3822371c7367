// Stand-in for the maker's forms library (iwForms): contract of the browser-based pane controls.
using System;
using System.Windows.Forms;

namespace iwForms
{
    public interface IWWorkPaneUserControl : IDisposable
    {
        event EventHandler OnRepairControl;

        int Width { get; set; }

        int Height { get; set; }

        bool DocumentLoaded { get; }

        void ShowPage(string strUrl, string strToken);

        void ShowHtml(string html);

        void OnRefreshToken(string strUrl, string strToken);

        string GetURL();

        void CallJavascriptFunction(string objectName, string functionName, string arguments);

        void SetFocus(bool bFocussed);

        void AddToControls(Control.ControlCollection controls);

        void RemoveFromControls(Control.ControlCollection controls);

        void UnInitialize();

        void DisposeAndClearBrowserCache();
    }
}
