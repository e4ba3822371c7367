using DevComponents.DotNetBar;
using daldaTia.iwObjects;
using daldaTia.Utilities;
using pelveVioEMMCommon;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using LocalizableResources = daldaTia.Common.Properties.LocalizableResources;

namespace teldeRa
{
    /// <summary>
    /// The search box at the top of the filing dialog. It searches workspaces or folders by name
    /// in the chosen databases, remembers the searches, and offers them again in the
    /// RECENT_SEARCHES menu, which the dialog fills. The search itself is run by the dialog.
    /// </summary>
    public class SendAndFileSearchBoxControl : UserControl
    {
        private const string RecentWorkspaceSearchesKey = "RecentWorkspaceSearches";
        private const string RecentFolderSearchesKey = "RecentFolderSearches";

        // Shared by every search box, so a database set from outside (automation) applies to the
        // next search of whichever dialog is open. Empty means all databases.
        private static string s_searchDatabase = string.Empty;

        private FilingLocationsDialog m_oHost;
        private bool m_bSearchWorkspace = true;

        private readonly ButtonX buttonSearchOptions;
        private readonly TextBox textBoxSearch;
        private readonly ButtonX buttonFind;
        private readonly ButtonItem SEARCH_WORKSPACES;
        private readonly ButtonItem SEARCH_FOLDERS;
        private readonly ButtonItem DATABASES;

        public ButtonItem RECENT_SEARCHES { get; }

        public bool MultiLevel { get; set; }

        /// <summary>
        /// Set when the user has picked a location in the tree; a search that finishes afterwards
        /// then leaves the selection alone.
        /// </summary>
        public bool UserSelected { get; set; }

        public bool SEARCHWORKSPACE => m_bSearchWorkspace;

        public SendAndFileSearchBoxControl()
        {
            SEARCH_WORKSPACES = new ButtonItem { Name = "SEARCH_WORKSPACES", Text = LocalizableResources.WorkspaceLabel };
            SEARCH_WORKSPACES.Click += SearchWorkspaces_Click;
            SEARCH_FOLDERS = new ButtonItem { Name = "SEARCH_FOLDERS", Text = LocalizableResources.FolderLabel };
            SEARCH_FOLDERS.Click += SearchFolders_Click;
            DATABASES = new ButtonItem { Name = "DATABASES", Text = LocalizableResources.DatabaseLabel };
            RECENT_SEARCHES = new ButtonItem { Name = "RECENT_SEARCHES", Text = "Recent Searches" };

            textBoxSearch = new TextBox
            {
                Name = "textBoxSearch",
                Dock = DockStyle.Fill,
                BorderStyle = BorderStyle.None,
                AccessibleName = LocalizableResources.tooltipFindWorkspace
            };
            buttonFind = new ButtonX
            {
                Name = "buttonFind",
                Text = LocalizableResources.labelFind,
                Dock = DockStyle.Right,
                Width = 50,
                TabStop = false,
                AccessibleName = LocalizableResources.tooltipFindWorkspace
            };
            buttonFind.Click += ButtonFind_Click;
            buttonSearchOptions = new ButtonX
            {
                Name = "buttonSearchOptions",
                Dock = DockStyle.Left,
                Width = 100,
                TabStop = false
            };
            buttonSearchOptions.SubItems.Add(SEARCH_WORKSPACES);
            buttonSearchOptions.SubItems.Add(SEARCH_FOLDERS);
            buttonSearchOptions.SubItems.Add(DATABASES);
            buttonSearchOptions.SubItems.Add(RECENT_SEARCHES);
            buttonSearchOptions.Click += ButtonSearchOptions_Click;

            // The fill control is added first so that it is docked last, between the buttons.
            Controls.Add(textBoxSearch);
            Controls.Add(buttonFind);
            Controls.Add(buttonSearchOptions);
            ActiveControl = textBoxSearch;

            UpdateSearchMode();
        }

        /// <summary>
        /// Sets the databases the next search runs in, as one name or a comma-separated list, for
        /// every search box.
        /// </summary>
        public static void SetSearchDatabase(string database)
        {
            s_searchDatabase = database ?? string.Empty;
        }

        /// <summary>
        /// Connects the box to its dialog and starts in the search mode the user chose last.
        /// </summary>
        public void Initialize(FilingLocationsDialog host)
        {
            m_oHost = host;
            try
            {
                m_bSearchWorkspace = Preferences.FilingLocationsDialog.SearchForWorkspaces;
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.Warning, ex, "SendAndFileSearchBoxControl.Initialize");
            }
            UpdateSearchMode();
        }

        public void EnableWorkspaceSearch()
        {
            SetSearchMode(true);
        }

        public void EnableFolderSearch()
        {
            SetSearchMode(false);
        }

        /// <summary>
        /// Puts the text in the box and searches for it in the current mode. With addToRecent the
        /// text is also stored as a recent search.
        /// </summary>
        public void SetRecentSearch(string text, bool addToRecent)
        {
            textBoxSearch.Text = text ?? string.Empty;
            textBoxSearch.SelectionStart = textBoxSearch.TextLength;
            Search(textBoxSearch.Text, addToRecent);
        }

        public string GetSelectedDatabases()
        {
            return s_searchDatabase;
        }

        public void FocusSearchTextBox()
        {
            textBoxSearch.Focus();
        }

        public void SelectSearchTextBox()
        {
            textBoxSearch.Focus();
            textBoxSearch.SelectAll();
        }

        /// <summary>
        /// An empty text brings back the dialog's start view. Otherwise the tree is cleared and
        /// the dialog searches; when it is done the first result is selected, unless the user has
        /// picked a location meanwhile.
        /// </summary>
        private void Search(string text, bool addToRecent)
        {
            if (m_oHost == null)
            {
                return;
            }
            try
            {
                UserSelected = false;
                string searchText = (text ?? string.Empty).Trim();
                if (searchText.Length == 0)
                {
                    m_oHost.ClearAdvTreeWorkSpaceLocations();
                    m_oHost.InitializeAdvTreeWorkspaceLocations();
                    return;
                }

                if (addToRecent)
                {
                    RegistryHandler.WriteToMultiString(m_bSearchWorkspace ? RecentWorkspaceSearchesKey : RecentFolderSearchesKey, searchText);
                    m_oHost.PopulateRecentSearches();
                }

                m_oHost.ClearAdvTreeWorkSpaceLocations();
                Task search = m_bSearchWorkspace
                    ? m_oHost.SearchWorkspaces(searchText, MultiLevel, GetSelectedDatabases())
                    : m_oHost.SearchFolders(searchText, GetSelectedDatabases());
                search?.ContinueWith(t => SelectFirstResult(), TaskScheduler.Default);
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.Error, ex, "SendAndFileSearchBoxControl.Search");
            }
        }

        private void SelectFirstResult()
        {
            try
            {
                if (IsDisposed || !IsHandleCreated)
                {
                    return;
                }
                BeginInvoke((MethodInvoker)(() =>
                {
                    if (!UserSelected && m_oHost != null)
                    {
                        m_oHost.SelectVisibleNode();
                    }
                }));
            }
            catch (InvalidOperationException)
            {
                // The dialog closed while the search ran.
            }
        }

        private void SetSearchMode(bool searchWorkspace)
        {
            m_bSearchWorkspace = searchWorkspace;
            UpdateSearchMode();
            // The recent searches are kept per mode.
            m_oHost?.PopulateRecentSearches();
        }

        private void UpdateSearchMode()
        {
            SEARCH_WORKSPACES.Checked = m_bSearchWorkspace;
            SEARCH_FOLDERS.Checked = !m_bSearchWorkspace;
            buttonSearchOptions.Text = m_bSearchWorkspace ? LocalizableResources.WorkspaceLabel : LocalizableResources.FolderLabel;
        }

        /// <summary>
        /// Lists the databases of the current server, the selected ones checked, just before the
        /// menu opens.
        /// </summary>
        private void RefreshDatabaseItems()
        {
            DATABASES.SubItems.Clear();
            List<string> selected = SelectedDatabaseList();
            IEnumerable<string> databases = ConnectionMgr.CurrentServer?.Databases;
            if (databases == null)
            {
                return;
            }
            foreach (string database in databases)
            {
                ButtonItem item = new ButtonItem
                {
                    Name = database,
                    Text = database,
                    Tag = database,
                    Checked = selected.Contains(database, StringComparer.OrdinalIgnoreCase)
                };
                item.Click += DatabaseItem_Click;
                DATABASES.SubItems.Add(item);
            }
        }

        private static List<string> SelectedDatabaseList()
        {
            return s_searchDatabase.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(database => database.Trim())
                .Where(database => database.Length > 0)
                .ToList();
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Enter in the box searches instead of pressing the dialog's default button.
            if (keyData == Keys.Return && textBoxSearch.Focused)
            {
                Search(textBoxSearch.Text, true);
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            textBoxSearch.Focus();
        }

        private void ButtonFind_Click(object sender, EventArgs e)
        {
            Search(textBoxSearch.Text, true);
        }

        private void ButtonSearchOptions_Click(object sender, EventArgs e)
        {
            try
            {
                UpdateSearchMode();
                RefreshDatabaseItems();
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.Warning, ex, "SendAndFileSearchBoxControl.ButtonSearchOptions_Click");
            }
        }

        private void SearchWorkspaces_Click(object sender, EventArgs e)
        {
            SetSearchMode(true);
            Preferences.FilingLocationsDialog.SearchForWorkspaces = true;
        }

        private void SearchFolders_Click(object sender, EventArgs e)
        {
            SetSearchMode(false);
            Preferences.FilingLocationsDialog.SearchForWorkspaces = false;
        }

        private void DatabaseItem_Click(object sender, EventArgs e)
        {
            string database = (sender as ButtonItem)?.Tag as string;
            if (string.IsNullOrEmpty(database))
            {
                return;
            }
            List<string> selected = SelectedDatabaseList();
            int index = selected.FindIndex(name => string.Equals(name, database, StringComparison.OrdinalIgnoreCase));
            if (index >= 0)
            {
                selected.RemoveAt(index);
            }
            else
            {
                selected.Add(database);
            }
            SetSearchDatabase(string.Join(",", selected));
        }
    }
}
