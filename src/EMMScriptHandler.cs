using System;
using iwForms;

namespace teldeRa
{
    /// <summary>
    /// The bridge between the .NET side and the page shown in a work pane, work pane dialog or
    /// tracker pane: imSendMessage hands a JSON message to the page's imSendMessage function.
    /// After Dispose nothing is sent.
    /// </summary>
    public class EMMScriptHandler : IDisposable
    {
        private const string PageMessageFunction = "imSendMessage";

        private IWWorkPaneUserControl m_oBrowser;
        private ExplorerWrapper m_oExplorerWrapper;

        public EMMScriptHandler(IWWorkPaneUserControl browser, ExplorerWrapper explorerWrapper)
        {
            m_oBrowser = browser;
            m_oExplorerWrapper = explorerWrapper;
        }

        public void imSendMessage(string strJson)
        {
            if (m_oBrowser == null || string.IsNullOrEmpty(strJson))
                return;
            m_oBrowser.CallJavascriptFunction("window", PageMessageFunction, strJson);
        }

        public void Dispose()
        {
            m_oBrowser = null;
            m_oExplorerWrapper = null;
        }
    }
}
