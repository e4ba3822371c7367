// Stand-in for the maker's forms library (iwForms): work pane browser control; shows the address it was given instead of rendering it.
using System;
using System.Drawing;
using System.Windows.Forms;
using daldaTia.IWInterfaces;

namespace iwForms
{
    public class WWorkPaneUserControl : UserControl, IWWorkPaneUserControl
    {
        private readonly Label m_address;
        private readonly TextBox m_content;
        private string m_url;
        private string m_token;

        public event EventHandler OnRepairControl;

        public WWorkPaneUserControl()
        {
            m_address = new Label
            {
                Name = "labelAddress",
                Dock = DockStyle.Top,
                Height = 40,
                AutoEllipsis = true,
                Padding = new Padding(4)
            };
            m_content = new TextBox
            {
                Name = "textContent",
                Dock = DockStyle.Fill,
                Multiline = true,
                ReadOnly = true,
                ScrollBars = ScrollBars.Vertical
            };
            Controls.Add(m_content);
            Controls.Add(m_address);
            Name = "WWorkPaneUserControl";
        }

        public static IWWorkPaneUserControl CreateWorkPaneUserControl(IWDaldaTiaServer server, int width, int height, IntPtr hExplorer)
        {
            return CreateWorkPaneUserControl(server, width, height, hExplorer, true);
        }

        public static IWWorkPaneUserControl CreateWorkPaneUserControl(IWDaldaTiaServer server, int width, int height, IntPtr hExplorer, bool usePreloaded)
        {
            WWorkPaneUserControl control = null;
            if (usePreloaded)
                control = WBrowserPreloaders.Instance?.TakePreloaded(EBrowserPreloaderTypes.WorkPane);
            if (control == null)
                control = new WWorkPaneUserControl();
            control.Size = new Size(width, height);
            return control;
        }

        public bool DocumentLoaded { get; private set; }

        public string Token
        {
            get { return m_token; }
        }

        public void ShowPage(string strUrl, string strToken)
        {
            m_url = strUrl;
            m_token = strToken;
            m_address.Text = strUrl;
            m_content.Text = string.Empty;
            DocumentLoaded = !string.IsNullOrEmpty(strUrl);
        }

        public void ShowHtml(string html)
        {
            m_url = null;
            m_address.Text = string.Empty;
            m_content.Text = html;
            DocumentLoaded = true;
        }

        public void OnRefreshToken(string strUrl, string strToken)
        {
            m_token = strToken;
            if (!string.IsNullOrEmpty(strUrl) && !string.Equals(strUrl, m_url, StringComparison.Ordinal))
                ShowPage(strUrl, strToken);
        }

        public string GetURL()
        {
            return m_url;
        }

        public void CallJavascriptFunction(string objectName, string functionName, string arguments)
        {
            m_content.AppendText(objectName + "." + functionName + "(" + arguments + ")" + Environment.NewLine);
        }

        public void SetFocus(bool bFocussed)
        {
            if (bFocussed && CanFocus)
                Focus();
        }

        public void AddToControls(Control.ControlCollection controls)
        {
            Dock = DockStyle.Fill;
            controls.Add(this);
        }

        public void RemoveFromControls(Control.ControlCollection controls)
        {
            controls.Remove(this);
        }

        public void UnInitialize()
        {
            DocumentLoaded = false;
            m_token = null;
        }

        public void DisposeAndClearBrowserCache()
        {
            UnInitialize();
            Dispose();
        }
    }
}
