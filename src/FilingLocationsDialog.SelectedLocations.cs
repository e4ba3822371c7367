/*
 * Keeps the filing dialog's chosen locations in step with what the user sees, and resolves typed
 * client and matter text against custom-table searches. When focus leaves the client box, the
 * matching client attribute is stored in textBoxClient.Tag. The matter search then uses that Tag
 * to choose between a search scoped to the client and a broad one. Folders enter the selection
 * through the AddToSelectedLocations overloads (online WFolder into m_oSelectedLocationsObject,
 * offline TagItems into m_oSelectedOfflineFolders) or AddPreSelectedLocations, and leave through
 * DeleteSelectedItem; these paths also turn the file buttons on or off and, in multi-select mode,
 * log when the list view's row count and the internal collection's count differ. ShowAsFileDialog
 * and ShowAsSendAndFileDialog set DialogMode before the ShowDialog override runs
 * ConfigureMultiSelect.
 */
using DevComponents.DotNetBar;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using daldaTia.Common.Properties;
using daldaTia.Utilities;
using daldaTia.IWInterfaces;
using pelveVioEMMCommon;
using ExceptionType = daldaTia.Utilities.ExceptionType;
using daldaTia.iwObjects;
using WProfile = daldaTia.iwObjects.WProfile;
using daldaTia.IWAdminInterfaces;
using WProfiledContainer = daldaTia.iwObjects.WProfiledContainer;
using WIMNode = daldaTia.iwObjects.WIMNode;
using WFolder = daldaTia.iwObjects.WFolder;
using CPersist = daldaTia.iwObjects.CPersist;
using WClientServer = daldaTia.iwObjects.WClientServer;
using WFolders = daldaTia.iwObjects.WFolders;
using WFoldersNode = daldaTia.iwObjects.WFoldersNode;
using CPersistFoldersNode = daldaTia.iwObjects.CPersistFoldersNode;
using WIMContainerList = daldaTia.iwObjects.WIMContainerList;
using System.Linq;
using WDocument = daldaTia.iwObjects.WDocument;
using WCustomAttribute = daldaTia.iwObjects.WCustomAttribute;


namespace teldeRa
{
    public partial class FilingLocationsDialog : LocalizableFilingLocationsDialog, IFilingLocationsDialogAutomation, IFilingLocationsDialogHostCallback
    {
        /// <summary>
        /// Last filing action chosen in this dialog; Cancel_Click sets it to Cancel before it
        /// raises the filing event.
        /// </summary>
        private FilingEvents FilingEvent { get; set; }
        public bool RecentSearchItem { get; set; }
        /// <summary>
        /// Client text trimmed and cut at " &lt;"; SelectCustom1Attribute stores it even when the
        /// search finds no matching entry.
        /// </summary>
        private string ClientAlias { get; set; }
        /// <summary>
        /// Matter text trimmed and cut at " &lt;"; SelectCustom2Attribute stores it whether or not
        /// a match is found.
        /// </summary>
        private string MatterAlias { get; set; }
        /// <summary>
        /// Chooses which internal collection the count checks compare with the list view:
        /// m_oSelectedOfflineFolders when true, m_oSelectedLocationsObject when false.
        /// </summary>
        public bool IsOffSite { get; private set; }
        public bool ShowLookup { get; set; }

        private string ApproveButtonText { get; set; }
        /// <summary>
        /// When true, DeleteSelectedItem leaves the file buttons enabled even after the last
        /// selected row is removed.
        /// </summary>
        public bool AlwaysEnableFileButton { get; set; }
        public string SendAndFileButtonText { get; set; }

        /// <summary>
        /// Read by AddPreSelectedLocations; when null, no rows are pre-added.
        /// </summary>
        public FilingLocations PreSelectedFilingLocations { get; set; }
        public SelectedFilingOptions PreSelectedFilingOptions { get; set; }

        /// <summary>
        /// Resolves the client box text to one custom attribute: it searches the first configured
        /// browse-and-file field and puts the first entry that matches into textBoxClient.Tag,
        /// sometimes replacing the box text with that entry's full alias.
        /// </summary>
        protected void SelectCustom1Attribute()
        {
            try
            {
                // Cleared first so that empty text, a skipped search or no match leaves no
                // attribute from an earlier lookup; SelectCustom2Attribute reads this Tag to
                // decide how to search matters.
                textBoxClient.Tag = null;
                if (!String.IsNullOrEmpty(textBoxClient.Text))
                {
                    string currentValue = textBoxClient.Text;
                    currentValue = currentValue.Trim();
                    if (!String.IsNullOrEmpty(currentValue))
                    {
                        //In case user has placed the mouse cursor over alias; remove the name and use the alias.
                        var searchDelimiterIndex = currentValue.IndexOf(" <", StringComparison.InvariantCulture);
                        if (searchDelimiterIndex >= 0)
                        {
                            // For example "ACME <ACME CORP>" is cut to "ACME", so the search runs
                            // on the alias part only.
                            currentValue = currentValue.Substring(0, searchDelimiterIndex).Trim();
                        }

                        ClientAlias = currentValue;

                        int maxSearchSetSize = ConfigFileReader.MaxClientMatterSearchResults;
                        // Caps the result count the server is asked for: a configured 20000
                        // becomes 9999, while 500 stays 500.
                        if (9999 < maxSearchSetSize)
                        {
                            maxSearchSetSize = 9999;
                        }
                        IWCustomAttributes customAttributes = null;
                        int numMatchingNodes = -1;
                        string errMsg = string.Empty;
                        // With no current server, the search is skipped, customAttributes stays
                        // null, and the Tag stays empty.
                        IiClientV2 restService = ConnectionMgr.CurrentServer?.RestService;
                        restService?.SearchCustomTableEntries(ConfigFileReader.BrowseAndFileSearchField1, maxSearchSetSize, 0, currentValue, true, GetSingleSelectedDatabase(),
                                                                        out customAttributes, out numMatchingNodes, ref errMsg);
                        // The null check in the loop condition also covers a skipped search, so
                        // the loop simply does not run.
                        for (int i = 0; customAttributes != null && i < customAttributes.Count; ++i)
                        {
                            WCustomAttribute attribute = customAttributes.ItemByIndex(i) as WCustomAttribute;
                            if (attribute != null)
                            {
                                // Builds the same "NAME <DESCRIPTION>" shape that the delimiter
                                // code above strips, upper-cased, so it can be compared with what
                                // the box shows.
                                string theAlias = String.Format("{0} <{1}>", attribute.Name, attribute.Description).ToUpperInvariant();
                                // An exact match, ignoring case, keeps the user's text as it is
                                // and only records the attribute.
                                if (string.Compare(theAlias, textBoxClient.Text.Trim(), StringComparison.OrdinalIgnoreCase) == 0)
                                {
                                    textBoxClient.Tag = attribute;
                                    break;
                                }
                                else if (theAlias.IndexOf(textBoxClient.Text.Trim().ToUpperInvariant(), StringComparison.InvariantCulture) >= 0)
                                {
                                    textBoxClient.Text = theAlias;
                                    textBoxClient.Tag = attribute;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so focus can leave the box normally; the Tag
                // stays null if the failure came before a match.
                WProdCloudLog.PublishException(ExceptionType.L_ERROR, ex, "FilingLocationsDialog.SelectCustom1Attribute");
            }
        }

        /// <summary>
        /// Resolves the matter box text to one custom attribute, using the client attribute from
        /// textBoxClient.Tag to scope the search when one has been resolved. The match rules are
        /// the same as for the client box: an exact alias match keeps the text, and the first alias
        /// containing the text replaces it.
        /// </summary>
        protected void SelectCustom2Attribute()
        {
            try
            {
                if (!String.IsNullOrEmpty(textBoxMatter.Text))
                {
                    string currentValue = textBoxMatter.Text;
                    currentValue = currentValue.Trim();
                    if (!String.IsNullOrEmpty(currentValue))
                    {
                        //In case user has placed the mouse cursor over alias; remove the name and use the alias.
                        var searchDelimiterIndex = currentValue.IndexOf(" <", StringComparison.InvariantCulture);
                        if (searchDelimiterIndex >= 0)
                        {
                            currentValue = currentValue.Substring(0, searchDelimiterIndex).Trim();
                        }
                        MatterAlias = currentValue;
                        
                        int maxSearchSetSize = ConfigFileReader.MaxClientMatterSearchResults;
                        if (9999 < maxSearchSetSize)
                        {
                            maxSearchSetSize = 9999;
                        }
                        int numMatchingNodes = -1;
                        string errMsg = string.Empty;
                        IiClientV2 restService = ConnectionMgr.CurrentServer?.RestService;
                        // Set only by SelectCustom1Attribute, so the client must be resolved first
                        // for a client-scoped matter search.
                        var custom1Attribute = textBoxClient.Tag as WCustomAttribute;
                        if (custom1Attribute != null)
                        {

                            IWCustomAttributes customAttributes = null;
                            // When the second field is configured as a child of the client field,
                            // the search is keyed by the client's Name. Otherwise the second field
                            // is searched on its own even though a client is known.
                            if (ConfigFileReader.BrowseAndFileSearchField2.IsChildSearchField())
                            {
                                // As with the client search, a missing current server leaves
                                // customAttributes null and nothing is matched.
                                restService?.SearchChildCustomTableEntries(ConfigFileReader.BrowseAndFileSearchField2, custom1Attribute.Name, maxSearchSetSize, 0, currentValue, true,
                                                                                GetSingleSelectedDatabase(), out customAttributes, out numMatchingNodes, ref errMsg, true);
                            }
                            else
                            {
                                restService?.SearchCustomTableEntries(ConfigFileReader.BrowseAndFileSearchField2, maxSearchSetSize, 0, currentValue, true, GetSingleSelectedDatabase(),
                                                                                out customAttributes, out numMatchingNodes, ref errMsg);
                            }

                            for (int i = 0; customAttributes != null && i < customAttributes.Count; ++i)
                            {
                                WCustomAttribute attribute = customAttributes.ItemByIndex(i) as WCustomAttribute;
                                if (attribute != null)
                                {
                                    string theAlias = String.Format("{0} <{1}>", attribute.Name, attribute.Description).ToUpperInvariant();
                                    if (string.Compare(theAlias, textBoxMatter.Text.Trim(), StringComparison.OrdinalIgnoreCase) == 0)
                                    {
                                        textBoxMatter.Tag = attribute;
                                        break;
                                    }
                                    else if (theAlias.IndexOf(textBoxMatter.Text.Trim().ToUpperInvariant(), StringComparison.InvariantCulture) >= 0)
                                    {
                                        textBoxMatter.Text = theAlias;
                                        textBoxMatter.Tag = attribute;
                                        break;
                                    }
                                }
                            }
                        }
                        else
                        {
                            IWCustomAttributes customAttributes = null;
                            // With no resolved client, WCUST2 is searched with a null database
                            // argument instead of GetSingleSelectedDatabase().
                            restService?.SearchCustomTableEntries(WCustomAttributType.WCUST2, maxSearchSetSize, 0, currentValue, true, null, out customAttributes,
                                                                            out numMatchingNodes, ref errMsg);
                            if (customAttributes != null )
                            {
                                for (int i = 0; customAttributes != null && i < customAttributes.Count; ++i)
                                {
                                    WCustomAttribute attribute = customAttributes.ItemByIndex(i) as WCustomAttribute;
                                    if (attribute != null)
                                    {
                                        string theAlias = String.Format("{0} <{1}>", attribute.Name, attribute.Description).ToUpperInvariant();
                                        if (string.Compare(theAlias, textBoxMatter.Text.Trim(), StringComparison.OrdinalIgnoreCase) == 0)
                                        {
                                            textBoxMatter.Tag = attribute;
                                            break;
                                        }
                                        else if (theAlias.IndexOf(textBoxMatter.Text.Trim().ToUpperInvariant(), StringComparison.InvariantCulture) >= 0)
                                        {
                                            textBoxMatter.Text = theAlias;
                                            textBoxMatter.Tag = attribute;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.L_ERROR, ex, "FilingLocationsDialog.SelectCustom2Attribute");
            }
        }
        /// <summary>
        /// Resolution runs on Leave, so tabbing from client to matter sets the client Tag before
        /// the matter search reads it.
        /// </summary>
        private void textBoxClient_Leave(object sender, EventArgs e)
        {
            SelectCustom1Attribute();
        }

        private void textBoxMatter_Leave(object sender, EventArgs e)
        {
            SelectCustom2Attribute();
        }

        private void buttonXLanguages_Click(object sender, EventArgs e)
        {
            try
            {
                ButtonItem btn = sender as ButtonItem;
                if (btn != null)
                {
                    bool isChecked = btn.Checked;
                }

            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.L_ERROR, ex, "FilingLocationsDialog.buttonXLanguages_Click");
            }

        }

        /// <summary>
        /// Keeps the splitter's first panel at least as tall as the button holder after each
        /// resize, then lets the tree reposition its gear control to match the new size.
        /// </summary>
        private void SendFileDialog_SizeChanged(object sender, EventArgs e)
        {
            try
            {
                splitContainerLowerPane.Panel1MinSize = panelButtonHolder.Height;
                advTreeWorkSpaceLocations.UpdateGearLocation();
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.L_ERROR, ex, "FilingLocationDialog.SendFileDialog_SizeChanged");
            }
        }

        /// <summary>
        /// Sets the first list column's width from the tree's first column so the two grids line
        /// up. GridColumnManager is created over both controls before its SetInitialColumns call,
        /// and sorting support is removed last.
        /// </summary>
        private void SetInitialColumns()
        {
            lvSelectedItems.Columns[0].Width = advTreeWorkSpaceLocations.FirstColumnHeader.AbsoluteWidth;
            advTreeWorkSpaceLocations.AllowUserToReorderColumns = true;
            advTreeWorkSpaceLocations.DragDropEnabled = true;
            columnManager = new GridColumnManager(advTreeWorkSpaceLocations, lvSelectedItems);
            columnManager.SetInitialColumns();
            RemoveSortingSupport();
        }

        /// <summary>
        /// With initialState, uses the saved first-column width, or computes one when none is saved
        /// (0). Otherwise it writes back the header's current width.
        /// </summary>
        private void ResizeColumns(bool initialState)
        {
            try
            {
                int columnWidth = 0;
                if (initialState)
                {
                    columnWidth = Preferences.WorkspaceView.FirstColumnWidth;
                    if (columnWidth == 0)
                    {
                        int treeViewAvailableWidth = advTreeWorkSpaceLocations.AsControl().ClientSize.Width - SystemInformation.VerticalScrollBarWidth;
                        // Example: a client width of 1000 minus a 17-pixel scroll bar gives 983,
                        // and 65% of that rounds to 639.
                        int availableColumnWidth = Convert.ToInt32(0.65 * treeViewAvailableWidth);
                        double scaleFactor = getScaleFactor() / 96f;
                        // If getScaleFactor returns 144, scaleFactor is 1.5 and Convert.ToInt32
                        // rounds it to 2 (ties go to even), giving 639 - 20 = 619. A value of 96
                        // gives 1, so 629.
                        columnWidth = availableColumnWidth - (10 * Convert.ToInt32(scaleFactor));
                    }
                }
                else
                {
                    columnWidth = advTreeWorkSpaceLocations.FirstColumnHeader.AbsoluteWidth;
                }
                advTreeWorkSpaceLocations.FirstColumnHeader.AbsoluteWidth = columnWidth;
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.L_ERROR, ex, "FilingLocationDialog.ResizeColumns");
            }
        }

        /// <summary>
        /// Rebuilds the recent-searches menu from stored settings. A null array leaves the menu as
        /// it is. A non-empty array clears the old entries first. An empty array, or a single empty
        /// string, leads to the None entry.
        /// </summary>
        public void PopulateRecentSearches()
        {
            daldaTia.Utilities.Log.TraceEnter();
            try
            {
                // get recent searches based on settings data storage 
                string[] recentSearches = GetRecentSearches();

                if (recentSearches != null)
                {
                    // Clearing only when entries exist means an empty array adds None next to
                    // whatever the menu already holds.
                    if (recentSearches.Length > 0)
                    {
                        this.sendAndFileSearchBoxControl1.RECENT_SEARCHES.SubItems.Clear();
                    }
                    int keyLabelIndex = 0;
                    if (recentSearches.Length > 1 ||
                        (recentSearches.Length == 1 && !String.IsNullOrEmpty(recentSearches[0])))
                    {
                        foreach (string search in recentSearches)
                        {
                            ButtonItem item = new ButtonItem()
                            {
                                Name = search,
                                Tag = search,
                                Text = string.Format("&{0} {1}", Constants.ACCESS_KEY_NUMBER_MAP[keyLabelIndex++ % Constants.ACCESS_KEY_NUMBER_MAP.Length], search),
                                Tooltip = search,
                                HotTrackingStyle = eHotTrackingStyle.Default
                            };
                            this.sendAndFileSearchBoxControl1.RECENT_SEARCHES.SubItems.Add(item);
                            // Each real search item gets item_Click, and the search text is kept
                            // in both Name and Tag for that handler.
                            item.Click += new EventHandler(item_Click);
                        }
                    }
                    else
                    {
                        AddNoneMenuitem();
                    }
                }
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.L_ERROR, ex, "FilingLocationDialog.PopulateRecentSearches");
            }
            daldaTia.Utilities.Log.TraceExit();
        }

        /// <summary>
        /// Placeholder entry with no Tag and no Click handler, so choosing it runs no search.
        /// </summary>
        internal void AddNoneMenuitem()
        {
            ButtonItem noneItem = new ButtonItem()
            {
                Text = LocalizableResources.None,
                Tooltip = LocalizableResources.None,
                HotTrackingStyle = eHotTrackingStyle.None
            };
            this.sendAndFileSearchBoxControl1.RECENT_SEARCHES.SubItems.Add(noneItem);
        }

        private void HighlightLinkSiteWorkspace()
        {
            try
            {
                if (DialogMode == FilingDialogModes.FilingDialog)
                {
                    if (oMailBeingSentOrFiled != null)
                    {
                    }
                }
            }
            catch (System.Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.L_ERROR, ex, "FilingLocationsDialog.HighlightWorkspace");
            }
        }

        public void FocusTextBoxClient()
        {
            textBoxClient.Focus();
        }

        public void FocusLanguageButton()
        {
            buttonXLanguages.Focus();
        }
              

        public void FocusCancelButton()
        {
            buttonCancel.Focus();
        }

        /// <summary>
        /// Public entry point that returns the result of BrowseWorkSiteLocation unchanged.
        /// </summary>
        public bool Browse()
        {
            return BrowseWorkSiteLocation();
        }

        /// <summary>
        /// Treats a checkbox change as a delete request only when it comes within 10 ms of a list
        /// click recorded by lvSelectedItems_Click. Any other check change is undone by resetting
        /// the state image.
        /// </summary>
        private void lvSelectedItems_ItemChecked(System.Object sender, ItemCheckedEventArgs e)
        {
            try
            {
                // There is no event to track double click for checkbox. Instead we are waiting for long enough to capture
                // event multiple selection
                // My use case: I select 2 items in the list. It raises the itemcheck event for the first item. Second raise
                // happens shortly after. To know trigger source, we used Click event and subtract it with this event time.

                DateTime now = DateTime.Now;
                TimeSpan timestamp = now - _itemClickTracker;
                // Example: a click at time t followed by ItemChecked at t+3 ms deletes rows; at
                // t+50 ms the box is just reset to unchecked.
                if (timestamp.TotalMilliseconds < 10)
                {
                    // With rows selected, the whole selection is deleted rather than only the row
                    // whose box changed; with no selection, only e.Item is deleted.
                    if (lvSelectedItems.SelectedItems != null && 0 < lvSelectedItems.SelectedItems.Count)
                    {
                        foreach (ListViewItem item in lvSelectedItems.SelectedItems)
                        {
                            DeleteSelectedItem(item);
                        }
                    }
                    else
                    {
                        DeleteSelectedItem(e.Item);
                    }
                }
                else
                {
                    e.Item.StateImageIndex = (int)ListViewCheckBoxIndex.UN_CHECKED;
                }
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.L_ERROR, ex, "FilingLocationDialog.lvSelectedItems_ItemChecked");
            }
        }

        /// <summary>
        /// The row's Tag decides which collection loses the entry: a LocationInfo comes from the
        /// online selection, a TagItems from the offline one. A row with any other Tag stays in the
        /// list.
        /// </summary>
        private void DeleteSelectedItem(ListViewItem ItemToDelete)
        {
            try
            {
                LocationInfo oLocationInfo = ItemToDelete.Tag as LocationInfo;

                if (oLocationInfo != null)
                {
                    lvSelectedItems.Items.Remove(ItemToDelete);
                    m_oSelectedLocationsObject.Remove(oLocationInfo);
                }
                else
                {
                    TagItems tagItems = ItemToDelete.Tag as TagItems;
                    if (tagItems != null)
                    {
                        lvSelectedItems.Items.Remove(ItemToDelete);
                        m_oSelectedOfflineFolders.Remove(tagItems);
                    }
                }
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.L_ERROR, ex, "FilingLocationsDialog.DeleteItem");
            }
            finally
            {
                // The finally block runs even after a logged exception, so the count check and the
                // button update below always follow a delete attempt.
                if (MultiSelectionEnabled &&
                    !IsOffSite &&
                    lvSelectedItems.Items.Count != m_oSelectedLocationsObject.Count)
                {
                    daldaTia.Utilities.Log.Error("Counts in the control and internal list don't match");
                }
                if (MultiSelectionEnabled &&
                    IsOffSite &&
                    lvSelectedItems.Items.Count != m_oSelectedOfflineFolders.Count)
                {
                    daldaTia.Utilities.Log.Error("Offline: Counts in the control and internal list don't match");
                }

                // An empty list disables the plain and split file buttons, but only those that are
                // visible, unless AlwaysEnableFileButton is set.
                if (lvSelectedItems.Items.Count == 0 && !AlwaysEnableFileButton)
                {
                    if (buttonSendAndFile.Visible)
                    {
                        buttonSendAndFile.Enabled = false;
                    }
                    if ((splitButtonSendAndFile != null) && (splitButtonSendAndFile.Visible))
                    {
                        DisableSplitButton();
                    }
                }
            }
        }

        /// <summary>
        /// Raises the Cancel filing event to subscribers by ref before setting DialogResult, which
        /// closes the modal dialog. If a handler throws, the exception is logged and DialogResult
        /// is not set, so the dialog stays open.
        /// </summary>
        private void Cancel_Click(object sender, EventArgs e)
        {
            try
            {
                FilingEvent = FilingEvents.Cancel;
                if (FilingDialogEventHandlers != null)
                {
                    FilingDialogEventArgs eventArgs = new FilingDialogEventArgs
                    {
                        ActiveWindowHandle = Handle,
                        FilingEvent = FilingEvents.Cancel
                    };
                    // send event of choice to any subscriber.
                    FilingDialogEventHandlers(ref eventArgs);
                }
                this.DialogResult = DialogResult.Cancel;
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.L_ERROR, ex, "FilingLocationDialog.Cancel_Click");
            }
        }

        private void FilingLocationsDlg_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            ShowHelp();
        }

        /// <summary>
        /// Sets DialogMode before ShowDialog, so the mode is already in place when the ShowDialog
        /// override and the form's load code run. WindowWrapper serves as the owner built from the
        /// native parent handle.
        /// </summary>
        public void ShowAsFileDialog(IntPtr parent)
        {
            daldaTia.Utilities.Log.TraceEnter();
            try
            {
                this.Cursor = currentCursor;
                DialogMode = FilingDialogModes.FilingDialog;
                ShowDialog(new WindowWrapper(parent));
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.L_ERROR, ex, "FilingLocationsDialog.ShowAsFileDialog");
            }
            daldaTia.Utilities.Log.TraceExit();
        }

        /// <summary>
        /// Same sequence as ShowAsFileDialog but in SendAndFileDialog mode; errors are logged and
        /// the method returns normally.
        /// </summary>
        public void ShowAsSendAndFileDialog(IntPtr parent)
        {
            daldaTia.Utilities.Log.TraceEnter();
            try
            {
                this.Cursor = currentCursor;
                DialogMode = FilingDialogModes.SendAndFileDialog;
                ShowDialog(new WindowWrapper(parent));
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.L_ERROR, ex, "FilingLocationsDialog.ShowAsSendAndFileDialog");
            }
            daldaTia.Utilities.Log.TraceExit();
        }

        /// <summary>
        /// Declared with new, so this override runs only when called through a
        /// FilingLocationsDialog-typed reference; a call through a base Form reference skips
        /// ConfigureMultiSelect.
        /// </summary>
        public new virtual DialogResult ShowDialog(IWin32Window owner)
        {
            ConfigureMultiSelect();
            return base.ShowDialog(owner);
        }

        private void lvSelectedItems_Click(object sender, EventArgs e)
        {
            // Timestamp read by lvSelectedItems_ItemChecked to tell a user's click from other
            // check changes.
            _itemClickTracker = DateTime.Now;
        }

        /// <summary>
        /// Stops the menu from opening when nothing is selected, so the item-click handler can rely
        /// on SelectedItems[0] existing. If the check itself throws, the menu opens with Delete
        /// disabled.
        /// </summary>
        private void contextMenuSelectedItems_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                if (0 >= lvSelectedItems.SelectedItems.Count)
                {
                    e.Cancel = true;
                    return;
                }
            }
            catch (Exception ex)
            {
                this.contextMenuSelectedItems.Items[CONTEXT_DELETE].Enabled = false;
                WProdCloudLog.PublishException(ExceptionType.L_ERROR, ex, "FilingLocationsDialog.contextMenuSelectedItems_Opening");
            }
        }

        /// <summary>
        /// Adds one subitem per configured grid column, in column order, so each row's cells follow
        /// the column order in Preferences.WorkspaceView.GridColumns. The four creation and modify
        /// date and time attributes are formatted a second time with the "d" format string.
        /// </summary>
        private void PopulateProfileColumns(ListViewItem parentItem, IWProfile profile)
        {
            foreach (GridColumn column in Preferences.WorkspaceView.GridColumns)
            {
                string value = EMMUtilities.FormatValue(profile?.GetAttributeValueByID(column.AttributeID));
                if (column.AttributeID == WSProfileAttributeID.WS_INDICES_CREATION_DATE ||
                    column.AttributeID == WSProfileAttributeID.WS_INDICES_CREATION_TIME ||
                    column.AttributeID == WSProfileAttributeID.WS_INDICES_MODIFY_DATE ||
                    column.AttributeID == WSProfileAttributeID.WS_INDICES_MODIFY_TIME)
                {
                    value = EMMUtilities.FormatValue(profile?.GetAttributeValueByID(column.AttributeID), "d");
                }
                parentItem.SubItems.Add(value);
            }
        }

        /// <summary>
        /// Adds an online folder to the selection. Single-selection mode first clears both
        /// collections and the list, so only the newest choice remains. Returns true for a new
        /// entry and also for a duplicate; returns false when the collection returns null or an
        /// exception is logged.
        /// </summary>
        private bool AddToSelectedLocations(WFolder folder)
        {
            bool bAdded = false;
            try
            {
                daldaTia.Utilities.Log.TraceEnter();
                bool bDuplicate = false;
                // If multiselection mode is OFF, clear previous selection 
                if (!MultiSelectionEnabled)
                {
                    daldaTia.Utilities.Log.Debug("SingleFiling: Clearing previous selected location(s)");
                    m_oSelectedLocationsObject.Clear();
                    m_oSelectedOfflineFolders.Clear();
                    lvSelectedItems.Items.Clear();
                }

                // Must run before Add, because the source it sets is stored with the entry and
                // also read by IsThisNewLocation in the same call.
                SetSelectedLocationFrom(folder.ID);
                daldaTia.Utilities.Log.Debug("Location selected using - " + m_eLocationsSelectedFrom.ToString());

                LocationInfo oLocationInfo = m_oSelectedLocationsObject.Add(folder, ref bDuplicate, m_eLocationsSelectedFrom, IsThisNewLocation(folder.ID));

                // A duplicate adds no row and leaves the button state unchanged, yet counts as
                // added.
                if (bDuplicate)
                {
                    bAdded = true;
                }
                else if (oLocationInfo == null)
                {
                    daldaTia.Utilities.Log.Error("Could not add location to selection");
                }
                else
                {
                    // Rows are built only in multi-select mode; in single-selection mode the
                    // collection holds the entry and the list stays empty.
                    if (MultiSelectionEnabled)
                    {
                        // Leading backslashes are stripped, so a short path such as \Client\Matter
                        // is shown as Client\Matter.
                        var subItem = oLocationInfo.ShortFolderPath.TrimStart("\\".ToCharArray());
                        ListViewItem parentItem = new ListViewItem(subItem)
                        {
                            Name = subItem,
                            ImageIndex = (int)ListViewImageIndex.SELECTED_LOCATION_IMAGE_INDEX,
                            Tag = oLocationInfo,
                            StateImageIndex = (int)ListViewCheckBoxIndex.UN_CHECKED
                        };

                        PopulateProfileColumns(parentItem, folder.GetProfile());
                        lvSelectedItems.Items.Add(parentItem);
                    }

                    // Only visible buttons are enabled, matching the disable rule in
                    // DeleteSelectedItem.
                    if (buttonSendAndFile.Visible)
                    {
                        buttonSendAndFile.Enabled = true;
                    }
                    if ((splitButtonSendAndFile != null) && (splitButtonSendAndFile.Visible))
                    {
                        EnableSplitButton();
                    }
                    bAdded = true;
                }
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.L_ERROR, ex, "FilingLocationsDialog.AddToSelectedLocations");
            }
            finally
            {
                if (MultiSelectionEnabled &&
                    !IsOffSite &&
                    lvSelectedItems.Items.Count != m_oSelectedLocationsObject.Count)
                {
                    daldaTia.Utilities.Log.Error("Counts in the control and internal list don't match");
                }
                if (MultiSelectionEnabled &&
                    IsOffSite &&
                    lvSelectedItems.Items.Count != m_oSelectedOfflineFolders.Count)
                {
                    daldaTia.Utilities.Log.Error("Offline: Counts in the control and internal list don't match");
                }
                daldaTia.Utilities.Log.TraceExit();
            }
            return bAdded;
        }

        /// <summary>
        /// Linear scan of the suggested-locations node's children by ObjID. Every child's Tag must
        /// be a TagItems, since the direct cast throws for any other type.
        /// </summary>
        protected bool IsThisFromSuggestion(string sID)
        {
            bool bFoundId = false;

            foreach (var node in advTreeWorkSpaceLocations.SuggestedLocationsNode.Nodes.ToArray())
            {
                TagItems tagItem = (TagItems)node.Tag;
                if (tagItem.ObjID == sID)
                {
                    bFoundId = true;
                    break;
                }
            }
            return bFoundId;
        }

        /// <summary>
        /// Same scan over the recent-locations node; the same rule that every Tag must be a
        /// TagItems applies.
        /// </summary>
        protected bool IsThisFromRecent(string sID)
        {
            bool bFoundId = false;
            foreach (var node in advTreeWorkSpaceLocations.RecentLocationsNode.Nodes.ToArray())
            {
                TagItems tagItem = (TagItems)node.Tag;
                if (tagItem.ObjID == sID)
                {
                    bFoundId = true;
                    break;
                }
            }
            return bFoundId;
        }

        /// <summary>
        /// Changes the source only when it is currently MembersShip. Suggestions are checked first,
        /// so an ID present in both lists is recorded as SuggestedList. Any other source is left as
        /// it was.
        /// </summary>
        protected void SetSelectedLocationFrom(string sFolderID)
        {
            if (LocationsSelectedFrom.MembersShip == m_eLocationsSelectedFrom)
            {
                if (IsThisFromSuggestion(sFolderID))
                {
                    m_eLocationsSelectedFrom = LocationsSelectedFrom.SuggestedList;
                    return;
                }
                else if (IsThisFromRecent(sFolderID))
                {
                    m_eLocationsSelectedFrom = LocationsSelectedFrom.RecentLocation;
                }
            }
        }

        /// <summary>
        /// A location counts as new only for the NewLocation, Library and MembersShip sources, and
        /// only when the suggestion database does not already know the moniker; a null database
        /// gives false. Because SetSelectedLocationFrom runs first, a membership pick found among
        /// suggestions or recents is no longer checked here.
        /// </summary>
        protected bool IsThisNewLocation(string sMoniker)
        {
            bool bIsNewLocation = false;
            if ((LocationsSelectedFrom.NewLocation == m_eLocationsSelectedFrom) ||
                (LocationsSelectedFrom.Library == m_eLocationsSelectedFrom) ||
                (LocationsSelectedFrom.MembersShip == m_eLocationsSelectedFrom))
            {
                iwovEFSWrapper wrppr = Globals.SuggestionDB;
                if (wrppr != null)
                {
                    bIsNewLocation = !wrppr.IsLocationExists(sMoniker);
                }
                // Logged for every source in the list above, whatever the database lookup
                // returned.
                daldaTia.Utilities.Log.Debug("SetSelectedLocationsForLogging - New Location is selected");
            }
            return bIsNewLocation;
        }

        /// <summary>
        /// Adds an offline location, with duplicates found by ObjID. Unlike the WFolder overload, a
        /// duplicate returns false and leaves the button state unchanged.
        /// </summary>
        private bool AddToSelectedLocations(TagItems oTagItems)
        {
            bool bAdded = false;
            bool bDuplicate = false;
            try
            {
                daldaTia.Utilities.Log.TraceEnter();
                // If multiselection mode is OFF, clear previous selection 
                if (!MultiSelectionEnabled)
                {
                    daldaTia.Utilities.Log.Debug("SingleFiling: Clearing previous selected location(s)");
                    m_oSelectedLocationsObject.Clear();
                    m_oSelectedOfflineFolders.Clear();
                    lvSelectedItems.Items.Clear();
                }

                foreach (TagItems oTagItem in m_oSelectedOfflineFolders)
                {
                    if (oTagItem.ObjID == oTagItems.ObjID)
                    {
                        bDuplicate = true;
                        break;
                    }
                }

                if (!bDuplicate)
                {
                    m_oSelectedOfflineFolders.Add(oTagItems);

                    if (MultiSelectionEnabled)
                    {
                        // Build item on the list
                        var subItem = oTagItems.FullFolderPath.TrimStart("\\".ToCharArray());
                        ListViewItem parentItem = new ListViewItem(subItem)
                        {
                            Name = subItem,
                            ImageIndex = (int)ListViewImageIndex.SELECTED_LOCATION_IMAGE_INDEX,
                            Tag = oTagItems,
                            StateImageIndex = (int)ListViewCheckBoxIndex.UN_CHECKED
                        };

                        PopulateProfileColumns(parentItem, oTagItems.Profile);

                        // Add to the list
                        lvSelectedItems.Items.Add(parentItem);
                    }

                    if (buttonSendAndFile.Visible)
                    {
                        buttonSendAndFile.Enabled = true;
                    }
                    if ((splitButtonSendAndFile != null) && (splitButtonSendAndFile.Visible))
                    {
                        EnableSplitButton();
                    }
                    bAdded = true;
                }
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.L_ERROR, ex, "FilingLocationsDialog.AddToSelectedLocations");
            }
            finally
            {
                if (MultiSelectionEnabled &&
                    !IsOffSite &&
                    lvSelectedItems.Items.Count != m_oSelectedLocationsObject.Count)
                {
                    daldaTia.Utilities.Log.Error("Counts in the control and internal list don't match");
                }
                if (MultiSelectionEnabled &&
                    IsOffSite &&
                    lvSelectedItems.Items.Count != m_oSelectedOfflineFolders.Count)
                {
                    daldaTia.Utilities.Log.Error("Offline: Counts in the control and internal list don't match");
                }
                daldaTia.Utilities.Log.TraceExit();
            }
            return bAdded;
        }

        /// <summary>
        /// Adds PreSelectedFilingLocations to the selection and the list. bShowLowerPane calls
        /// EnableMultiSelection(true) once for each newly added entry.
        /// </summary>
        public virtual void AddPreSelectedLocations(bool bShowLowerPane = false)
        {
            try
            {
                daldaTia.Utilities.Log.TraceEnter();
                if (PreSelectedFilingLocations != null)
                {
                    // Pre-selected rows show FolderPath and the configured profile columns. They
                    // are added regardless of MultiSelectionEnabled.
                    foreach (LocationInfo oLocationInfo in PreSelectedFilingLocations.LocationObjects)
                    {
                        bool bDuplicate = false;
                        m_oSelectedLocationsObject.Add(oLocationInfo, ref bDuplicate);
                        if (!bDuplicate)
                        {
                            string subItem = oLocationInfo.FolderPath;
                            ListViewItem parentItem = new ListViewItem(subItem)
                            {
                                Name = subItem,
                                ImageIndex = (int)ListViewImageIndex.SELECTED_LOCATION_IMAGE_INDEX,
                                Tag = oLocationInfo,
                                StateImageIndex = (int)ListViewCheckBoxIndex.UN_CHECKED
                            };
                            PopulateProfileColumns(parentItem, oLocationInfo.Profile);
                            lvSelectedItems.Items.Add(parentItem);
                            if (bShowLowerPane)
                            {
                                EnableMultiSelection(true);
                            }
                        }
                    }
                }

                // Checks the whole online collection, so entries selected before this call also
                // enable the buttons.
                if (!m_oSelectedLocationsObject.IsEmpty)
                {
                    if (buttonSendAndFile.Visible)
                    {
                        buttonSendAndFile.Enabled = true;
                    }
                    if ((splitButtonSendAndFile != null) && (splitButtonSendAndFile.Visible))
                    {
                        EnableSplitButton();
                    }
                }
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.L_ERROR, ex, "FilingLocationDialog.AddPreSelectedLocations");
            }
            daldaTia.Utilities.Log.TraceExit();
        }

        /// <summary>
        /// Records an offline location in the collection only: no list row is created and the
        /// buttons are not touched. Null input and an ObjID already present are ignored.
        /// </summary>
        public void AddToOfflineLocations(TagItems oTagItem)
        {
            if (oTagItem == null) return;
            bool bDuplicate = false;
            foreach (TagItems oTagItems in m_oSelectedOfflineFolders)
            {
                if (oTagItems.ObjID == oTagItem.ObjID)
                {
                    bDuplicate = true;
                    break;
                }
            }

            if (!bDuplicate)
            {
                m_oSelectedOfflineFolders.Add(oTagItem);
            }
        }

        /// <summary>
        /// Reports a button's state for automation by control name. Visible is checked before
        /// Enabled, so a hidden and disabled button reports HIDDEN, and any unknown id also reports
        /// HIDDEN. As an explicit interface member it is reachable only through
        /// IFilingLocationsDialogAutomation.
        /// </summary>
        int IFilingLocationsDialogAutomation.GetButtonState(string id)
        {
            if (id == "buttonBrowse")
            {
                if (buttonBrowse.Visible == false)
                    return (int)FilingDialogControlState.HIDDEN;
                else if (buttonBrowse.Enabled == false)
                    return (int)FilingDialogControlState.DISABLED;
                else
                    return (int)FilingDialogControlState.ENABLED;
            }
            else if (id == "buttonSendOnly")
            {
                if (buttonSendOnly.Visible == false)
                    return (int)FilingDialogControlState.HIDDEN;
                else if (buttonSendOnly.Enabled == false)
                    return (int)FilingDialogControlState.DISABLED;
                else
                    return (int)FilingDialogControlState.ENABLED;
            }
            else if (id == "buttonSendAndFile")
            {
                if (buttonSendAndFile.Visible == false)
                    return (int)FilingDialogControlState.HIDDEN;
                else if (buttonSendAndFile.Enabled == false)
                    return (int)FilingDialogControlState.DISABLED;
                else
                    return (int)FilingDialogControlState.ENABLED;
            }
            else if (id == "buttonCancel")
            {
                if (buttonCancel.Visible == false)
                    return (int)FilingDialogControlState.HIDDEN;
                else if (buttonCancel.Enabled == false)
                    return (int)FilingDialogControlState.DISABLED;
                else
                    return (int)FilingDialogControlState.ENABLED;
            }
            else
                return (int)FilingDialogControlState.HIDDEN;
        }

        /// <summary>
        /// Set by ShowAsFileDialog and ShowAsSendAndFileDialog just before the dialog is shown.
        /// </summary>
        protected FilingDialogModes DialogMode { get; set; }

        /// <summary>
        /// Checks only the first selected row: an online row with an empty moniker, or one missing
        /// from the internal collection, cancels the whole action. A first row holding TagItems
        /// skips these checks.
        /// </summary>
        private void ContextMenuSelectedItems_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            try
            {

                // Index 0 exists because contextMenuSelectedItems_Opening cancels the menu when
                // nothing is selected.
                LocationInfo oLocationInfo = lvSelectedItems.SelectedItems[0].Tag as LocationInfo;
                if (oLocationInfo != null)
                {
                    string sMoniker = oLocationInfo.Moniker;

                    if (string.IsNullOrEmpty(sMoniker))
                    {
                        daldaTia.Utilities.Log.Error("Selected item does not have a tag, or could not cast the tag to String object");
                        return;
                    }
                    if (!m_oSelectedLocationsObject.Contains(sMoniker))
                    {
                        daldaTia.Utilities.Log.Error("Selected item not found in internal list");
                        return;
                    }
                }

                if (CONTEXT_DELETE == e.ClickedItem.Name)
                {
                    // Deletes every selected row, online or offline, through DeleteSelectedItem,
                    // which also updates the button state.
                    foreach (ListViewItem item in lvSelectedItems.SelectedItems)
                    {
                        DeleteSelectedItem(item);
                    }
                }
                //CPL-19 New location groups support
                else if (CONTEXT_NEW_LOCATION_GROUP == e.ClickedItem.Name)
                {
                    // Passes the entire current selection to the group command, not just the first
                    // row.
                    InvokeBrowseGroupsCommand(lvSelectedItems.SelectedItems);
                }
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.L_ERROR, ex, "FilingLocationsDialog.ContextMenuSelectedItems_ItemClicked");
            }
        }

        /// <summary>
        /// Returns only the tree's top-level node texts, in tree order; child nodes are not
        /// included, and a null Nodes collection gives an empty list.
        /// </summary>
        public virtual List<string> GetTreeItemsList()
        {
            if (advTreeWorkSpaceLocations.Nodes == null)
            {
                return new List<string>();
            }
            List<string> contents = new List<string>();
            foreach (var node in advTreeWorkSpaceLocations.Nodes.ToArray())
            {
                contents.Add(node.Text);
            }

            return contents;
        }

        /// <summary>
        /// Returns null when the tree control is null; otherwise returns whatever the tree's own
        /// XML export returns.
        /// </summary>
        public string GetTreeContentsAsXML()
        {
            return advTreeWorkSpaceLocations?.GetTreeAsXml();
        }
    }
}
