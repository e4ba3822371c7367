namespace teldeRa
{
    /// <summary>
    /// Handles the actions of the filing-details page for one explorer. A location the page asks
    /// for opens in that explorer's work pane when the pane is open, otherwise in the web browser.
    /// The add-in names this class and its StartObject from inside namespace teldeRa, so
    /// "TaskPanelActionHandler.StartObject" always means the nested class below.
    /// </summary>
    public class TaskPanelActionHandler
    {
        /// <summary>
        /// A location on the server: its database, its id, and its type ("w..." for a workspace,
        /// anything else for a folder).
        /// </summary>
        public class StartObject
        {
            public string database { get; set; }

            public object id { get; set; }

            public string wstype { get; set; }
        }

        private readonly ExplorerWrapper m_oExplorerWrapper;

        public TaskPanelActionHandler(ExplorerWrapper explorerWrapper)
        {
            m_oExplorerWrapper = explorerWrapper;
        }

        public void NavigateToLocation(StartObject start_object)
        {
            if (start_object == null)
                return;
            if (m_oExplorerWrapper?.WorkPaneMgr != null && m_oExplorerWrapper.WorkPaneMgr.IsWorkPaneOpen())
            {
                m_oExplorerWrapper.WorkPaneMgr.NavigateToStartLocation(start_object);
            }
            else
            {
                UrlLauncher.OpenFolderLinkInBrowser(start_object);
            }
        }
    }
}
