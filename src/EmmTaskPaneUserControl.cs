/*
 * Builds one filing toolbar, either for an explorer, acting on its selection, or for a mail
 * window, acting on its message, and routes its buttons to filing dialogs, search and suggestion
 * presenters, attachment menus and plug-in actions. Filing targets the folders picked by the user
 * or a plug-in when there are any, otherwise the highlighted or first suggestion, which
 * GetTargetLocations resolves to a server folder. Suggestions, the File-to flag and the location
 * text live in fields so other threads can set them; RunOnUIThread copies them to the controls and
 * OnHandleCreated replays them once the window exists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json;
using Outlook = Microsoft.Office.Interop.Outlook;
using daldaTia.IWInterfaces;
using daldaTia.iwObjects;
using daldaTia.Utilities;
using pelveVioEMMCommon;
using pelveVioFiling;

namespace teldeRa
{
    /// <summary>
    /// The EMM filing toolbar of an explorer or of a mail window. It shows the "File to" location
    /// (a suggestion, or the folders the user picked), the filing options, and the buttons for
    /// quick file, browse and file, saving attachments, workspace search and the plug-in actions.
    /// Suggestions and locations may be set from background threads; the controls are updated on
    /// the UI thread.
    /// </summary>
    public class EmmTaskPaneUserControl : UserControl, IEmmToolbarAccessor
    {
        /// <summary>
        /// Registry keys of the two recent-search lists; ShowRecentSearchs reads the one that
        /// matches the workspace-or-folder search preference.
        /// </summary>
        private const string RecentWorkspaceSearchesKey = "RecentWorkspaceSearches";
        private const string RecentFolderSearchesKey = "RecentFolderSearches";

        /// <summary>
        /// Exactly one of these two owners is set, by the constructor used, and m_eContext records
        /// which.
        /// </summary>
        private readonly ExplorerWrapper m_oExplorerWrapper;
        private readonly MailItemWrapper m_oMailItemWrapper;
        private readonly ControlContext m_eContext;
        /// <summary>
        /// Captured while the field initializers run, so the thread that constructs the control is
        /// the one RunOnUIThread treats as the UI thread.
        /// </summary>
        private readonly int m_nUIThreadId = System.Threading.Thread.CurrentThread.ManagedThreadId;

        /// <summary>
        /// Guards m_htSuggestion and m_arSuggestions, which SetSuggestions may replace from another
        /// thread while the UI reads them.
        /// </summary>
        private readonly object m_oSuggestionLock = new object();
        /// <summary>
        /// The highlighted suggestion; GetTargetLocations prefers it over the array only while it
        /// carries a moniker.
        /// </summary>
        private Hashtable m_htSuggestion;
        private Hashtable[] m_arSuggestions;
        private string m_sFilingLocation = string.Empty;
        /// <summary>
        /// The File-to state itself; it is volatile because any thread may write it, while
        /// m_chkFileTo is only updated on the UI thread.
        /// </summary>
        private volatile bool m_bFileTo;
        /// <summary>
        /// Online folders picked by the user or a plug-in. A reset of the selection replaces this
        /// instance rather than clearing it, so a reference taken earlier through SelectedFolders
        /// keeps the old folders.
        /// </summary>
        private FilingLocations m_oSelectedFolders = new FilingLocations();
        private WorkspaceSearchPresenter m_oSearchPresenter;
        private WFilingSuggestionPresenter m_oSuggestionPresenter;
        /// <summary>
        /// Set while SetFilingOptions writes the four checkboxes, so their CheckedChanged handler
        /// does not store a half-loaded set.
        /// </summary>
        private bool m_bLoadingOptions;

        /// <summary>
        /// Offline filing targets; FileTo joins their ObjID values with semicolons, and a reset of
        /// the selection clears this list in place.
        /// </summary>
        public List<TagItems> m_oSelectedOfflineFolders = new List<TagItems>();

        public CFilingDataAnalytics m_oSegmentLogging = new CFilingDataAnalytics();

        private FlowLayoutPanel m_panel;
        private CheckBox m_chkFileTo;
        private TextBox m_txtLocation;
        private Button m_btnSuggestions;
        private Button m_btnQuickFile;
        private Button m_btnBrowse;
        private CheckBox m_chkPrint;
        private CheckBox m_chkDelete;
        private CheckBox m_chkPrivate;
        private CheckBox m_chkRename;
        private Button m_btnSaveAttachments;
        private Button m_btnSearch;
        private Button m_btnSearchOptions;
        private Button m_btnRecentSearches;
        private Button m_btnLanguage;
        private Button m_btnSecureSend;
        private CustomActionMenu m_customActions;
        private ContextMenuStrip m_menu;
        private ToolTip m_toolTip;

        /// <summary>
        /// Explorer toolbar; bPreviewPlaceVisible only adds top padding to the button row.
        /// </summary>
        public EmmTaskPaneUserControl(ExplorerWrapper owner, bool bPreviewPlaceVisible)
        {
            m_oExplorerWrapper = owner;
            m_eContext = ControlContext.Explorer;
            InitializeComponent(bPreviewPlaceVisible);
        }

        /// <summary>
        /// Mail-window toolbar; it never gets the top padding.
        /// </summary>
        public EmmTaskPaneUserControl(MailItemWrapper owner)
        {
            m_oMailItemWrapper = owner;
            m_eContext = ControlContext.Inspector;
            InitializeComponent(false);
        }

        /// <summary>
        /// Builds the controls and wires their events, then loads the stored filing options and the
        /// plug-in actions last, so every checkbox and its handler exist when SetFilingOptions sets
        /// them. m_eContext is already set by the constructor, which TextBoxWidth and the
        /// secure-send visibility rely on.
        /// </summary>
        private void InitializeComponent(bool bPreviewPlaceVisible)
        {
            SuspendLayout();
            m_toolTip = new ToolTip();
            m_panel = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoSize = true, WrapContents = false, Name = "panelToolbar" };
            if (bPreviewPlaceVisible)
            {
                m_panel.Padding = new Padding(0, 4, 0, 0);
            }

            m_chkFileTo = new CheckBox { Name = "chkFileTo", Text = "File to", AutoSize = true };
            m_txtLocation = new TextBox { Name = "txtLocation", ReadOnly = true, Width = TextBoxWidth() };
            m_btnSuggestions = NewButton("btnSuggestions", "v");
            m_btnQuickFile = NewButton("btnQuickFile", daldaTia.Common.Properties.LocalizableResources.FileButtonText);
            m_btnBrowse = NewButton("btnBrowse", daldaTia.Common.Properties.LocalizableResources.labelBrowseAndFile);
            m_chkPrint = NewOption("chkPrint", "Print", daldaTia.Common.Properties.LocalizableResources.tooltipFilePrint);
            m_chkDelete = NewOption("chkDelete", "Delete", daldaTia.Common.Properties.LocalizableResources.tooltipFileDelete);
            m_chkPrivate = NewOption("chkPrivate", "Private", daldaTia.Common.Properties.LocalizableResources.tooltipFileAsPrivate);
            m_chkRename = NewOption("chkRename", "Rename", daldaTia.Common.Properties.LocalizableResources.tooltipFileRename);
            m_chkRename.Visible = ConfigFileReader.DisplayRenameOnFiling > 0;
            m_btnSaveAttachments = NewButton("btnSaveAttachments", "Save Attachments");
            m_btnSearch = NewButton("btnSearch", daldaTia.Common.Properties.LocalizableResources.labelFind);
            m_btnSearchOptions = NewButton("btnSearchOptions", "...");
            m_btnRecentSearches = NewButton("btnRecentSearches", "Recent");
            m_btnLanguage = NewButton("btnLanguage", "Language");
            m_btnSecureSend = NewButton("btnSecureSend", "Secure Send");
            m_btnSecureSend.Visible = (m_eContext == ControlContext.Inspector) && MailItemWrapper.IsSecureSendSupported(m_oMailItemWrapper?.MailItem);
            m_customActions = new CustomActionMenu { Name = "btnCustomActions" };
            m_menu = new ContextMenuStrip();

            m_chkFileTo.CheckedChanged += (s, e) => m_bFileTo = m_chkFileTo.Checked;
            m_btnSuggestions.Click += (s, e) => ShowSuggestionAndRecentLocations();
            m_btnQuickFile.Click += idQuickFile_Click;
            m_btnBrowse.Click += (s, e) => BrowseSelectOrFile();
            m_btnSaveAttachments.Click += (s, e) => ShowSaveAttachmentMenu();
            m_btnSearch.Click += (s, e) => ShowSearchResultsDialog();
            m_btnSearchOptions.Click += (s, e) => ShowSearchOptions();
            m_btnRecentSearches.Click += (s, e) => ShowRecentSearchs();
            m_btnLanguage.Click += (s, e) => ShowLanguage();
            m_btnSecureSend.Click += M_idSecureSend_Click;
            foreach (CheckBox option in new[] { m_chkPrint, m_chkDelete, m_chkPrivate, m_chkRename })
            {
                option.CheckedChanged += Option_CheckedChanged;
            }

            m_panel.Controls.AddRange(new Control[] { m_chkFileTo, m_txtLocation, m_btnSuggestions, m_btnQuickFile, m_btnBrowse,
                m_chkPrint, m_chkDelete, m_chkPrivate, m_chkRename, m_btnSaveAttachments, m_btnSearch, m_btnSearchOptions,
                m_btnRecentSearches, m_btnLanguage, m_btnSecureSend, m_customActions });
            Controls.Add(m_panel);
            Name = "EmmTaskPaneUserControl";
            AutoSize = true;
            ResumeLayout(true);

            SetFilingOptions(SelectedFilingOptions.Get());
            m_customActions.PopulateCustomActions(this);
        }

        /// <summary>
        /// Buttons use their caption as the accessible name.
        /// </summary>
        private static Button NewButton(string name, string text)
        {
            return new Button { Name = name, Text = text, AutoSize = true, AccessibleName = text };
        }

        private CheckBox NewOption(string name, string text, string tooltip)
        {
            var option = new CheckBox { Name = name, Text = text, AutoSize = true, AccessibleName = text };
            m_toolTip.SetToolTip(option, tooltip);
            return option;
        }

        /// <summary>
        /// Takes the width preference of this context; a zero or negative preference falls back to
        /// 300, so an InspectorTextBoxWidth of 0 gives a 300-pixel box.
        /// </summary>
        private int TextBoxWidth()
        {
            int width = m_eContext == ControlContext.Explorer ? Preferences.EmmTaskPaneUserControl.TextBoxWidth
                                                              : Preferences.EmmTaskPaneUserControl.InspectorTextBoxWidth;
            return width > 0 ? width : 300;
        }

        /// <summary>
        /// Runs the action now on the UI thread, or posts it there from another thread. Before
        /// the window exists a posted update is dropped; OnHandleCreated shows the state then.
        /// </summary>
        private void RunOnUIThread(Action action)
        {
            // A disposed control has no window to update, so the action is skipped.
            if (IsDisposed)
                return;
            // BeginInvoke needs a window handle, so an off-thread call is posted only once
            // IsHandleCreated is true; the posted action runs later, after this method has
            // returned.
            if (System.Threading.Thread.CurrentThread.ManagedThreadId == m_nUIThreadId)
                action();
            else if (IsHandleCreated)
                BeginInvoke(action);
        }

        /// <summary>
        /// Replays the field state that RunOnUIThread may have dropped before the window existed;
        /// suggestions need no copy because EnableControls reads them from the fields directly.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            m_chkFileTo.Checked = m_bFileTo;
            m_txtLocation.Text = m_sFilingLocation;
            EnableControls();
        }

        #region Filing options

        public bool Print
        {
            get { return m_chkPrint.Checked; }
            set { m_chkPrint.Checked = value; }
        }

        public bool Delete
        {
            get { return m_chkDelete.Checked; }
            set { m_chkDelete.Checked = value; }
        }

        public bool Private
        {
            get { return m_chkPrivate.Checked; }
            set { m_chkPrivate.Checked = value; }
        }

        public bool Rename
        {
            get { return m_chkRename.Checked; }
            set { m_chkRename.Checked = value; }
        }

        /// <summary>
        /// Each toggle by the user stores all four options together, not just the one that changed.
        /// </summary>
        private void Option_CheckedChanged(object sender, EventArgs e)
        {
            if (!m_bLoadingOptions)
            {
                SelectedFilingOptions.Store(Print, Private, Delete, Rename);
            }
        }

        /// <summary>
        /// Starts from the stored options so any other settings they hold are kept, and overwrites
        /// only the four that the toolbar shows.
        /// </summary>
        public SelectedFilingOptions GetFilingOptions()
        {
            SelectedFilingOptions options = SelectedFilingOptions.Get();
            options.Print = Print;
            options.Delete = Delete;
            options.Private = Private;
            options.Rename = Rename;
            return options;
        }

        /// <summary>
        /// A null argument leaves both the checkboxes and the store unchanged.
        /// </summary>
        public void SetFilingOptions(SelectedFilingOptions options)
        {
            if (options == null)
                return;
            // Without the flag, each of the four assignments that changes a box would trigger a
            // Store with a mix of old and new values.
            m_bLoadingOptions = true;
            try
            {
                Print = options.Print;
                Delete = options.Delete;
                Private = options.Private;
                Rename = options.Rename;
            }
            finally
            {
                m_bLoadingOptions = false;
            }
            // A single Store after loading writes the set as the checkboxes now show it.
            SelectedFilingOptions.Store(Print, Private, Delete, Rename);
        }

        #endregion

        #region File-to location and suggestions

        public bool FileToChecked
        {
            get { return m_bFileTo; }
        }

        /// <summary>
        /// The field is set before the UI update, so FileToChecked is right at once even if the
        /// posted update runs later or is dropped.
        /// </summary>
        public void CheckFileToCheckBox()
        {
            m_bFileTo = true;
            RunOnUIThread(() => m_chkFileTo.Checked = m_bFileTo);
        }

        /// <summary>
        /// Same order as CheckFileToCheckBox: the field first, then the checkbox.
        /// </summary>
        public void UnCheckFileToCheckBox()
        {
            m_bFileTo = false;
            RunOnUIThread(() => m_chkFileTo.Checked = m_bFileTo);
        }

        public FilingLocations SelectedFolders
        {
            get { return m_oSelectedFolders; }
        }

        /// <summary>
        /// The one-argument form always resets the selection.
        /// </summary>
        public void SetFilingLocation(string sFilingLocation)
        {
            SetFilingLocation(sFilingLocation, true);
        }

        /// <summary>
        /// Shows a new location. With bResetSelection the folders the user picked before are
        /// dropped, so the shown location (a suggestion) is what quick file and send use.
        /// </summary>
        public void SetFilingLocation(string sFilingLocation, bool bResetSelection)
        {
            // Null becomes empty, so the text box and SuggestionText never see null.
            m_sFilingLocation = sFilingLocation ?? string.Empty;
            if (bResetSelection)
            {
                // Both selections are emptied so that only the new location text remains as
                // context; callers that add a folder afterwards, as UseLocation does, get it as
                // the only online target.
                m_oSelectedFolders = new FilingLocations();
                m_oSelectedOfflineFolders.Clear();
            }
            RunOnUIThread(() =>
            {
                m_txtLocation.Text = m_sFilingLocation;
                EnableControls();
            });
        }

        /// <summary>
        /// Both suggestion fields are swapped under one lock, so a reader never pairs the highlight
        /// of one set with the array of another; the controls are refreshed after the lock is
        /// released.
        /// </summary>
        public void SetSuggestions(Hashtable suggestion, Hashtable[] results)
        {
            lock (m_oSuggestionLock)
            {
                m_htSuggestion = suggestion;
                m_arSuggestions = results;
            }
            RunOnUIThread(EnableControls);
        }

        public Hashtable[] Suggestions
        {
            get
            {
                lock (m_oSuggestionLock)
                {
                    return m_arSuggestions;
                }
            }
        }

        /// <summary>
        /// The location text shown for the highlighted suggestion; empty when nothing is
        /// suggested.
        /// </summary>
        public string SuggestionText
        {
            // Only the emptiness check holds the lock. The text returned is whatever the location
            // box shows, which may be a folder the user picked rather than a suggestion, as long
            // as any suggestion exists.
            get
            {
                lock (m_oSuggestionLock)
                {
                    if (m_arSuggestions == null || m_arSuggestions.Length == 0)
                        return string.Empty;
                }
                return m_sFilingLocation;
            }
        }

        /// <summary>
        /// With no suggestion database or no list, the result is an empty JSON array, "[]".
        /// </summary>
        public string GetRecentLocations()
        {
            List<Hashtable> recent = Globals.SuggestionDB?.GetRecentLocationsEx();
            return JsonConvert.SerializeObject(recent ?? new List<Hashtable>());
        }

        /// <summary>
        /// The suggestions as JSON: all of them, or with bAll false only as many as the toolbar
        /// offers (MaxSuggestedLocations).
        /// </summary>
        public string GetSuggestedLocations(bool bAll)
        {
            // Example: with five suggestions and MaxSuggestedLocations of 3, passing bAll false
            // serializes the first three in their stored order.
            IEnumerable<Hashtable> suggestions = Suggestions ?? new Hashtable[0];
            if (!bAll)
            {
                suggestions = suggestions.Take(ConfigFileReader.MaxSuggestedLocations);
            }
            return JsonConvert.SerializeObject(suggestions.ToList());
        }

        /// <summary>
        /// The folders quick file and send use: the ones the user picked, otherwise the
        /// highlighted (or first) suggestion, read from the server.
        /// </summary>
        private FilingLocations GetTargetLocations()
        {
            // Folders picked by the user or a plug-in win over any suggestion, and no server call
            // is made then.
            if (m_oSelectedFolders.Count > 0)
                return m_oSelectedFolders;

            Hashtable suggestion;
            lock (m_oSuggestionLock)
            {
                // The highlighted suggestion counts only while it has a moniker; otherwise the
                // first array entry is used. So after RemoveSuggestion drops the highlight, the
                // first remaining suggestion becomes the target.
                suggestion = m_htSuggestion?[CONSTANTS.Moniker] != null ? m_htSuggestion : m_arSuggestions?.FirstOrDefault();
            }
            string sMoniker = suggestion?[CONSTANTS.Moniker]?.ToString();
            if (string.IsNullOrEmpty(sMoniker))
                return null;

            // The moniker selects which server's client is asked; a missing client or folder
            // yields null, which QuickFile treats as no online location.
            IiClientV2 restClient = ConnectionMgr.GetRestClientByObjectID(sMoniker);
            if (restClient == null)
                return null;
            string err = "";
            restClient.GetFolder(new WObject(null, sMoniker), out IWFolder folder, ref err);
            if (folder == null)
                return null;
            var locations = new FilingLocations();
            locations.Add(folder as WFolder);
            return locations;
        }

        /// <summary>
        /// Shared by the suggestion and search presenters: a picked WFolder becomes the only online
        /// target, because SetFilingLocation with a reset empties both selections first. Anything
        /// that is not a WFolder is ignored.
        /// </summary>
        private void UseLocation(IWObject location, string sLocationText)
        {
            WFolder folder = location as WFolder;
            if (folder == null)
                return;
            SetFilingLocation(sLocationText, true);
            m_oSelectedFolders.Add(folder);
            CheckFileToCheckBox();
        }

        #endregion

        #region Actions

        /// <summary>
        /// The toolbar button files without a plug-in profile.
        /// </summary>
        public void idQuickFile_Click(object sender, EventArgs e)
        {
            QuickFile(null);
        }

        /// <summary>
        /// Files the explorer's selection (or a sent message) to the target folders without a
        /// dialog. An unsent message is only marked "File to", so it is filed when it is sent.
        /// </summary>
        private void QuickFile(IWEnumerableProfile profile)
        {
            // A failure while resolving the target is logged and ends the quick file, so a server
            // error does not escape into the click handler.
            FilingLocations locations;
            try
            {
                locations = GetTargetLocations();
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.AppException, ex, "EmmTaskPaneUserControl.QuickFile");
                return;
            }
            // Offline folders alone are enough to file, because GetTargetLocations never looks at
            // them.
            if ((locations == null || locations.Count == 0) && m_oSelectedOfflineFolders.Count == 0)
            {
                Log.Info("EmmTaskPaneUserControl.QuickFile: no filing location");
                return;
            }
            // Checked only after a target is known, so an unsent message without any target is
            // left unmarked.
            if (IsUnsentMessage())
            {
                CheckFileToCheckBox();
                return;
            }
            // Analytics are tracked only when FileTo reports success.
            if (FileTo(locations, m_oSelectedOfflineFolders, profile))
            {
                m_oSegmentLogging.Track("Quick File Triggered");
            }
        }

        /// <summary>
        /// Files the explorer's selection, or this window's message, to the online locations and
        /// the offline folders with the toolbar's options. Returns false when nothing was filed
        /// (no location, the user cancelled, or an error).
        /// </summary>
        internal bool FileTo(FilingLocations locations, List<TagItems> offlineFolders, IWEnumerableProfile profile)
        {
            try
            {
                // Online and offline targets are independent; either one alone is enough to build
                // a request.
                bool bOnline = locations != null && locations.Count > 0;
                bool bOffline = offlineFolders != null && offlineFolders.Count > 0;
                if (!bOnline && !bOffline)
                    return false;

                // The explorer is the source when this toolbar has one; a mail window wraps its
                // message in an OutlookItem instead.
                object source = (object)(m_oExplorerWrapper?.Explorer as Outlook.Explorer) ?? new OutlookItem(m_oMailItemWrapper?.MailItem);
                string sPrimaryMoniker = locations?.PrimaryLocation?.Moniker;
                // Server-side filing is decided from the primary online location's moniker.
                bool bSSF = ServerSettings.GetServerSideFilingFlagFromObjectID(sPrimaryMoniker);
                var request = new CFilingRequest(source, this, bSSF);
                // Only Delete, Private, Print and Rename come from the toolbar; the three other
                // GetFilingOptions flags are passed as false.
                request.SetFilingOptions(GlobalFunctions.GetFilingOptions(Delete, Private, Print, false, false, false, Rename));
                request.Profile = profile;
                if (bOnline)
                {
                    request.AddItemsToFilingRequest(ConnectionMgr.GetRestClientByObjectID(sPrimaryMoniker), locations);
                }
                // Offline folders are filed only when the online step was not cancelled. They are
                // passed as one semicolon-separated ObjID string with no client or online
                // locations, so ids A and B become "A;B".
                if (!request.UserCancelled && bOffline)
                {
                    request.AddItemsToFilingRequest(null, null, string.Join(";", offlineFolders.Select(tag => tag.ObjID)));
                }
                // Success here means the user did not cancel; errors go to the catch below and
                // also return false.
                return !request.UserCancelled;
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.AppException, ex, "EmmTaskPaneUserControl.FileTo");
                return false;
            }
        }

        /// <summary>
        /// In an explorer this files the current selected item; in a mail window it files this
        /// window's message, with the inspector as the invoker. Neither path passes an event id, so
        /// no analytics event is tracked from here.
        /// </summary>
        public void BrowseSelectOrFile()
        {
            if (m_eContext == ControlContext.Explorer)
            {
                var explorer = m_oExplorerWrapper?.Explorer as Outlook.Explorer;
                if (explorer == null)
                    return;
                ShowBrowseAndFileDialog(explorer, ExplorerWrapper.GetCurrentSelectedItem(explorer), null);
            }
            else if (m_oMailItemWrapper != null)
            {
                ShowBrowseAndFileDialog(m_oMailItemWrapper.Inspector, new OutlookItem(m_oMailItemWrapper.MailItem), null);
            }
        }

        /// <summary>
        /// Opens the filing dialog for the explorer's selection or the inspector's item. For an
        /// unsent message the locations picked become this toolbar's "File to" location.
        /// </summary>
        internal void ShowBrowseAndFileDialog(object invoker, OutlookItem item, string sEventId)
        {
            if (item == null)
                return;
            var explorer = invoker as Outlook.Explorer;
            // An inspector has no selection, so it counts as one item.
            int nSelected = explorer?.Selection?.Count ?? 1;
            using (var dialog = new FilingLocationsDialog(item, explorer != null, nSelected))
            {
                var helper = new FilingHelper(dialog, FilingDialogModes.FilingDialog, invoker, this, true);
                FilingEvents filingEvent = helper.Execute();
                // The picked locations are tracked only when the dialog ended in filing and the
                // caller supplied an event id.
                if (filingEvent == FilingEvents.File && !string.IsNullOrEmpty(sEventId))
                {
                    m_oSegmentLogging.Track(sEventId, dialog.GetSelectedLocations());
                }
            }
        }

        /// <summary>
        /// Toggles secure send; the flat button style is the only visible sign that it is on. The
        /// click is ignored when the message does not support it.
        /// </summary>
        public void M_idSecureSend_Click(object sender, EventArgs e)
        {
            if (m_oMailItemWrapper == null || !MailItemWrapper.IsSecureSendSupported(m_oMailItemWrapper.MailItem))
                return;
            SecureSend = !SecureSend;
            m_btnSecureSend.FlatStyle = SecureSend ? FlatStyle.Flat : FlatStyle.Standard;
        }

        /// <summary>
        /// Set for a mail window whose message is to be sent securely (as share links).
        /// </summary>
        internal bool SecureSend { get; private set; }

        /// <summary>
        /// Rebuilds the menu on each click: one submenu per attachment to save it as a new document
        /// or as a new version, then Save all attachments when there is at least one entry.
        /// </summary>
        public void ShowSaveAttachmentMenu()
        {
            // In an explorer the selection is passed, in a mail window the message;
            // MyMailHanlder.Create is given either one.
            object source = m_eContext == ControlContext.Explorer ? (object)(m_oExplorerWrapper?.Explorer as Outlook.Explorer)?.Selection
                                                                  : m_oMailItemWrapper?.MailItem;
            if (source == null)
                return;
            var handler = MyMailHanlder.Create(source);
            List<string> attachments = handler.Attachments();
            m_menu.Items.Clear();
            if (attachments != null)
            {
                foreach (string name in attachments)
                {
                    var item = new ToolStripMenuItem(name);
                    // Each menu item's handlers capture their own copy of the name.
                    string attachmentName = name;
                    item.DropDownItems.Add("Save as new document", null, (s, e) => { object doc = null; handler.SaveAsDocument(attachmentName, ref doc); });
                    item.DropDownItems.Add("Save as new version", null, (s, e) => handler.SaveAsNewVersion(attachmentName));
                    m_menu.Items.Add(item);
                }
            }
            // With no attachments the menu stays empty, and ShowMenuBelow then shows nothing.
            if (m_menu.Items.Count > 0)
            {
                m_menu.Items.Add(new ToolStripSeparator());
                m_menu.Items.Add("Save all attachments", null, (s, e) => handler.SaveAllAttachments());
            }
            ShowMenuBelow(m_btnSaveAttachments);
        }

        public void ShowSuggestionAndRecentLocations()
        {
            // The presenter is created on first use and kept, so its selection handler is attached
            // only once; the suggestions and recent locations are refreshed on every show.
            if (m_oSuggestionPresenter == null)
            {
                // The view calls back through these string commands: GoToLocation opens a location
                // and RemoveSuggestion drops a suggestion.
                var commands = new Func<string, bool>[] { GoToLocation, RemoveSuggestion };
                m_oSuggestionPresenter = WFilingSuggestionPresenter.CreateInstance(commands) as WFilingSuggestionPresenter;
                if (m_oSuggestionPresenter == null)
                    return;
                m_oSuggestionPresenter.ViewOwner = this;
                m_oSuggestionPresenter.ObjectSelected += (s, e) =>
                {
                    UseLocation(m_oSuggestionPresenter.SelectedWObject, m_oSuggestionPresenter.SelectedLocation);
                    m_oSuggestionPresenter.ShowView(false);
                };
            }
            m_oSuggestionPresenter.SuggestedLocations = Suggestions;
            m_oSuggestionPresenter.RecentLocations = Globals.SuggestionDB?.GetRecentLocationsEx()?.ToArray();
            // The popup opens at the bottom-left corner of the location box, in screen
            // coordinates.
            m_oSuggestionPresenter.SetViewLocation(m_txtLocation.PointToScreen(new Point(0, m_txtLocation.Height)));
            m_oSuggestionPresenter.ShowView(true);
        }

        /// <summary>
        /// Opens the location (a folder or workspace id) in the explorer's work pane.
        /// </summary>
        private bool GoToLocation(string sLocationID)
        {
            // A mail-window toolbar has no explorer, so it falls back to the current explorer.
            ExplorerWrapper explorerWrapper = m_oExplorerWrapper ?? ActiveExplorers.CurrentExplorerWrapper;
            if (explorerWrapper == null || string.IsNullOrEmpty(sLocationID))
                return false;
            explorerWrapper.ShowWorkPane(sLocationID);
            return true;
        }

        /// <summary>
        /// Drops a suggestion (by moniker) from this toolbar's suggestions.
        /// </summary>
        private bool RemoveSuggestion(string sMoniker)
        {
            if (string.IsNullOrEmpty(sMoniker))
                return false;
            lock (m_oSuggestionLock)
            {
                if (m_arSuggestions == null)
                    return false;
                int nBefore = m_arSuggestions.Length;
                // Keeps every entry whose moniker differs; entries without a moniker compare as
                // null and are kept. For example, four suggestions of which two have moniker M
                // leave two and return true, while no match returns false.
                m_arSuggestions = m_arSuggestions.Where(ht => ht?[CONSTANTS.Moniker]?.ToString() != sMoniker).ToArray();
                // The highlight is cleared too, so GetTargetLocations falls back to the first
                // remaining suggestion.
                if (m_htSuggestion?[CONSTANTS.Moniker]?.ToString() == sMoniker)
                    m_htSuggestion = null;
                return m_arSuggestions.Length != nBefore;
            }
        }

        public void ShowRecentSearchs()
        {
            m_menu.Items.Clear();
            // The list that is read follows the current search preference.
            string key = Preferences.FilingLocationsDialog.SearchForWorkspaces ? RecentWorkspaceSearchesKey : RecentFolderSearchesKey;
            string[] searches = RegistryHandler.ReadRecentSearches(key);
            if (searches != null)
            {
                // Empty registry entries are skipped. Each item captures its own query and, when
                // clicked, searches with the stored database and the language chosen last at that
                // moment.
                foreach (string search in searches.Where(x => !string.IsNullOrEmpty(x)))
                {
                    string query = search;
                    m_menu.Items.Add(query, null, (s, e) => DoWorkspaceSearch(query, Preferences.EmmTaskPaneUserControl.UserSelectedDB, new LanguageMenu().GetLastSelectedLanguage()));
                }
            }
            ShowMenuBelow(m_btnRecentSearches);
        }

        /// <summary>
        /// Lists every language of LanguageMenu with the last chosen one checked; a click stores
        /// the choice, which later searches read.
        /// </summary>
        public void ShowLanguage()
        {
            var languageMenu = new LanguageMenu();
            string selected = languageMenu.GetLastSelectedLanguage();
            m_menu.Items.Clear();
            foreach (KeyValuePair<string, string> language in languageMenu.m_languageIDIndex)
            {
                string key = language.Key;
                var item = new ToolStripMenuItem(languageMenu.getResourceLabelForLanguageKey(key)) { Checked = key == selected };
                item.Click += (s, e) => languageMenu.StoreSelection(key);
                m_menu.Items.Add(item);
            }
            ShowMenuBelow(m_btnLanguage);
        }

        /// <summary>
        /// Two exclusive entries switch searches between workspaces and folders; the check marks
        /// show the preference as it was when the menu opened.
        /// </summary>
        public void ShowSearchOptions()
        {
            m_menu.Items.Clear();
            bool bWorkspaces = Preferences.FilingLocationsDialog.SearchForWorkspaces;
            var workspaces = new ToolStripMenuItem(daldaTia.Common.Properties.LocalizableResources.WorkspaceLabel) { Checked = bWorkspaces };
            workspaces.Click += (s, e) => Preferences.FilingLocationsDialog.SearchForWorkspaces = true;
            var folders = new ToolStripMenuItem(daldaTia.Common.Properties.LocalizableResources.FolderLabel) { Checked = !bWorkspaces };
            folders.Click += (s, e) => Preferences.FilingLocationsDialog.SearchForWorkspaces = false;
            m_menu.Items.Add(workspaces);
            m_menu.Items.Add(folders);
            ShowMenuBelow(m_btnSearchOptions);
        }

        public void FocusLocation()
        {
            m_txtLocation.Focus();
            m_txtLocation.SelectAll();
        }

        /// <summary>
        /// Shows the results of the last search again, or searches for the text in the location
        /// box when there was none.
        /// </summary>
        public void ShowSearchResultsDialog()
        {
            // Once a search presenter exists, the button reopens its previous results and ignores
            // the current text.
            if (m_oSearchPresenter != null)
            {
                m_oSearchPresenter.ShowView(true);
                return;
            }
            DoWorkspaceSearch(m_txtLocation.Text, Preferences.EmmTaskPaneUserControl.UserSelectedDB, new LanguageMenu().GetLastSelectedLanguage());
        }

        /// <summary>
        /// Searches workspaces named like sQuery and shows the results below the location box; the
        /// workspace or folder picked becomes the "File to" location. The query is remembered as a
        /// recent search.
        /// </summary>
        public void DoWorkspaceSearch(string sQuery, string sDatabase, string sLanguage)
        {
            // An empty query or no current server ends here, before the query is recorded.
            if (string.IsNullOrEmpty(sQuery))
                return;
            IiClientV2 restClient = ConnectionMgr.CurrentServer?.RestService;
            if (restClient == null)
                return;

            var parameters = new WWorkspaceSearchParameters();
            parameters.Add(WWorkspaceSearchAttributeID.wsaDescription, sQuery);
            if (!string.IsNullOrEmpty(sLanguage))
            {
                parameters.Add(WWorkspaceSearchAttributeID.wsaLanguage, sLanguage);
            }
            RegistryHandler.WriteToMultiString(RecentWorkspaceSearchesKey, sQuery);

            // The search presenter is made once; later searches reuse it together with its
            // selection handler.
            if (m_oSearchPresenter == null)
            {
                m_oSearchPresenter = WorkspaceSearchPresenter.CreateInstance() as WorkspaceSearchPresenter;
                if (m_oSearchPresenter == null)
                    return;
                m_oSearchPresenter.ViewOwner = this;
                m_oSearchPresenter.ObjectSelected += (s, e) =>
                {
                    UseLocation(m_oSearchPresenter.SelectedWObject, m_oSearchPresenter.SelectedLocation);
                    m_oSearchPresenter.ShowView(false);
                };
            }
            m_oSearchPresenter.SetViewLocation(m_txtLocation.PointToScreen(new Point(0, m_txtLocation.Height)));
            m_oSearchPresenter.Search(restClient, sDatabase, parameters);
        }

        /// <summary>
        /// Quick file needs a target (picked online or offline folders, or any suggestion) and
        /// items; in a mail window there are always items. Browse and save attachments need only
        /// items, and the suggestions button stays enabled.
        /// </summary>
        public void EnableControls()
        {
            bool bHasTarget = m_oSelectedFolders.Count > 0 || m_oSelectedOfflineFolders.Count > 0 || (Suggestions?.Length ?? 0) > 0;
            bool bHasItems = true;
            if (m_eContext == ControlContext.Explorer)
            {
                // Example: an explorer with nothing selected disables quick file, browse and save
                // attachments.
                bHasItems = ((m_oExplorerWrapper?.Explorer as Outlook.Explorer)?.Selection?.Count ?? 0) > 0;
            }
            m_btnQuickFile.Enabled = bHasTarget && bHasItems;
            m_btnBrowse.Enabled = bHasItems;
            m_btnSaveAttachments.Enabled = bHasItems;
            m_btnSuggestions.Enabled = true;
        }

        /// <summary>
        /// An empty menu is not shown, so callers can build it without checking for entries.
        /// </summary>
        private void ShowMenuBelow(Control control)
        {
            if (m_menu.Items.Count > 0)
            {
                m_menu.Show(control, new Point(0, control.Height));
            }
        }

        #endregion

        #region IEmmToolbarAccessor

        /// <summary>
        /// An explorer toolbar uses the explorer wrapper's handle; a mail toolbar asks the
        /// inspector for its window through IOleWindow, and IntPtr.Zero comes back when neither is
        /// available.
        /// </summary>
        public IntPtr GetParentWindow()
        {
            if (m_oExplorerWrapper != null)
                return m_oExplorerWrapper.Handle;
            IntPtr hWnd = IntPtr.Zero;
            IOleWindow oleWindow = m_oMailItemWrapper?.Inspector as IOleWindow;
            oleWindow?.GetWindow(out hWnd);
            return hWnd;
        }

        /// <summary>
        /// A plug-in action's answer: its options and destinations become the toolbar's; the
        /// selection is then filed (an unsent message is filed when it is sent).
        /// </summary>
        public void ProcessCustomAction(WActionResponse response)
        {
            // The options are applied before filing, so the FileTo call inside QuickFile reads the
            // plug-in's values from the checkboxes; the setters also store them as the user's
            // options, since m_bLoadingOptions is not set here.
            if (response == null || response.Cancel)
                return;
            if (response.FilingOptions != null)
            {
                Print = response.FilingOptions.Print;
                Delete = response.FilingOptions.Delete;
                Private = response.FilingOptions.Private;
                Rename = response.FilingOptions.Rename;
            }
            // Destinations whose server or folder cannot be resolved are skipped; the first folder
            // found names the location box.
            if (response.DestinationIDs != null && response.DestinationIDs.Count > 0)
            {
                var locations = new FilingLocations();
                IWFolder firstFolder = null;
                foreach (string sID in response.DestinationIDs)
                {
                    IiClientV2 restClient = ConnectionMgr.GetRestClientByObjectID(sID);
                    if (restClient == null)
                        continue;
                    string err = "";
                    restClient.GetFolder(new WObject(null, sID), out IWFolder folder, ref err);
                    if (folder is WFolder)
                    {
                        locations.Add(folder as WFolder);
                        firstFolder = firstFolder ?? folder;
                    }
                }
                if (locations.Count > 0)
                {
                    // SetFilingLocation resets the selection first, so the resolved set has to be
                    // assigned after it; the offline folders are cleared as a side effect.
                    SetFilingLocation(firstFolder?.Name, true);
                    m_oSelectedFolders = locations;
                    CheckFileToCheckBox();
                }
            }
            // Filing runs even without destinations, with the plug-in's profile and whatever
            // target the toolbar already had.
            QuickFile(response.FilingProfile);
        }

        /// <summary>
        /// True only for a mail-window toolbar whose message has not been sent; an explorer toolbar
        /// always gets false.
        /// </summary>
        public bool IsUnsentMessage()
        {
            Outlook.MailItem mailItem = m_oMailItemWrapper?.MailItem;
            return m_eContext == ControlContext.Inspector && mailItem != null && !mailItem.Sent;
        }

        public ControlContext GetControlContext()
        {
            return m_eContext;
        }

        /// <summary>
        /// These return the live collections, not copies, so changes made by a caller change what
        /// the toolbar files.
        /// </summary>
        public FilingLocations GetSelectedFilingLocationsOnline()
        {
            return m_oSelectedFolders;
        }

        public List<TagItems> GetSelectedFilingLocationsOffline()
        {
            return m_oSelectedOfflineFolders;
        }

        /// <summary>
        /// Never null: with no suggestions the result is an empty sequence.
        /// </summary>
        public IEnumerable<Hashtable> GetSuggestions()
        {
            return Suggestions ?? new Hashtable[0];
        }

        #endregion

        /// <summary>
        /// The presenters, menu and tooltip are not in Controls, so base.Dispose would not dispose
        /// them; the presenters are also nulled so that no disposed presenter is reused.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_oSearchPresenter?.Dispose();
                m_oSearchPresenter = null;
                m_oSuggestionPresenter?.Dispose();
                m_oSuggestionPresenter = null;
                m_menu?.Dispose();
                m_toolTip?.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
