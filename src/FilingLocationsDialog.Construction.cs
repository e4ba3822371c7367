/*
 * Builds and wires up the filing-locations dialog and exposes methods that drive it the same way
 * the on-screen buttons do. The constructor records the Outlook item, the selection count and
 * whether the server is reachable. It then builds the tree's context-menu items and wires events.
 * It also works out a DPI scaling ratio against the saved preference and loads one shared image
 * list into the tree, the selected-locations list and its context menu. It sets up two one-shot
 * search timers as well. ConfigureMultiSelect and EnableDisableDescriptionTextField both read
 * DialogMode, which the constructor leaves as DialogNone. In that mode the first does nothing and
 * the second hides the description box. SendFile, SendOnly, Cancel and ClickOnBrowse call the
 * matching click handlers directly, logging any exception instead of throwing. SetTabIndices
 * numbers the focusable controls from 1 and records them in m_ControlIndices.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

using daldaTia.IWInterfaces;
using daldaTia.Utilities;
using daldaTia.iwObjects;
using daldaTia.Common.Properties;
using pelveVioEMMCommon;
using pelveVioEMMCommonObjects;

using Microsoft.Win32;

using Localization = daldaTia.Common.Properties;
using Resources = teldeRa.Properties.Resources;
using DevComponents.DotNetBar;

namespace teldeRa{
    public partial class FilingLocationsDialog : LocalizableFilingLocationsDialog, IFilingLocationsDialogAutomation, IFilingLocationsDialogHostCallback
    {

        #region FilingLocationsDialog HostCallback

        private CancellationTokenSource Cts { get; set; }

        #endregion

        public event FilingDialogEventDelegate FilingDialogEventHandlers;

        internal SendAndFileSearchBoxControl sendAndFileSearchBoxControl1;
        protected IWorkspaceLocationsUserControl advTreeWorkSpaceLocations;
        private SplitButton splitButtonSendAndFile;
        private SplitButton splitButtonBrowse;

        /// <summary>
        /// Set once in the constructor from getScaleFactor, and compared there with the DPI saved
        /// in preferences.
        /// </summary>
        private readonly int _currentDPI;
        /// <summary>
        /// Stays 1 unless the saved DPI differs from the current one; for example, saved 96 and
        /// current 144 give 144 / 96.0 = 1.5.
        /// </summary>
        private readonly double _scalingRatio = 1d;

        protected OutlookItem oMailBeingSentOrFiled;

        private bool fireEMMAutomationOpenEvent;
        private bool fireEMMAutomationCloseEvent;

        private const string CONTEXT_DELETE = "Delete";
        private const string CONTEXT_NEW_LOCATION_GROUP = "NewLocationGroup";

        private AutoCompleteWrapper.IAutoComplete2 iAutoComplete2Custom1;
        private AutoCompleteWrapper.IAutoComplete2 iAutoComplete2Custom2;
        private AutoCompleteWrapper.IAutoCompleteDropDown iAutoCompleteDropDownCustom2;
        private AutoCompleteWrapper.IAutoCompleteDropDown iAutoCompleteDropDownCustom1;
        private CandidateList custom1CandidateList;
        private CandidateList custom2CandidateList;

        /// <summary>
        /// True only when the configured value is exactly 1; any other number leaves it false.
        /// </summary>
        private readonly bool m_bShowFullPathOnMouseHover;
        protected IWorkspaceLocationsNodeCollection CurrentSelectedNodes;
        private daldaTia.IWInterfaces.IWCommand m_oBrowseLocationGroupsCmd;
        protected bool MultiSelectionEnabled;
        private readonly Cursor currentCursor;
        private Keys clientHotKey;
        private Keys matterHotKey;
        private readonly LanguageMenu mLanguageMenu;
        protected const int LARGE_SET_SIZE = 4;
        protected bool m_bAllowEmailDescriptionChange;
        /// <summary>
        /// Volatile, so a read on any thread sees the latest write; IsSearchInProgress exposes it
        /// read-only.
        /// </summary>
        protected volatile bool SearchInProgress;
        protected volatile bool IsSuggestionsShowing;
        private GridColumnManager columnManager;
        /// <summary>
        /// Captured as the constructor's first step, so it holds the footer width from the designer
        /// before any later layout change.
        /// </summary>
        private readonly int originalFlowLayOutFooterOptionsWidth;
        private bool m_bDiscardNextExpansionEvent;
        private bool m_bSendfile;
        protected bool bDisposedThisLayer;

        string DialogTitle { get; set; } = Localization.LocalizableResources.DialogTitle;

        daldaTia.IWInterfaces.WSProfileAttributeID custom1, custom2;
        string custom1Caption = Localization.LocalizableResources.labelClient,
        custom2Caption = Localization.LocalizableResources.labelMatter;
        /// <summary>
        /// Starts as send-only-and-skip-filing until something else changes it.
        /// </summary>
        enumFilingOptions currentFilingAction = enumFilingOptions.SendOnlyAndSkipFiling;

        private readonly string s_strFolderPath = "FolderPath";
        /// <summary>
        /// Limit used by the description TextChanged handler for both the beep and the "n/254"
        /// counter.
        /// </summary>
        private readonly int MAX_EMAILDESCRIPTION_CHARS = 254;

        bool queryCustom1Attributes = true;
        bool queryCustom2Attributes = true;

        private ToolTip m_oToggleClientMatterToolTip = new ToolTip();

        ToolStripMenuItem m_oTreeContextItemAddToSelection = new ToolStripMenuItem();
        ToolStripMenuItem m_oTreeContextItemRemoveSuggestion = new ToolStripMenuItem();
        ToolStripMenuItem m_oTreeContextItemGoToLocation = new ToolStripMenuItem();

        /// <summary>
        /// Given the dialog's own RESTObjectCache in the constructor, so both work from one cache.
        /// </summary>
        readonly FilingLocations m_oSelectedLocationsObject = new FilingLocations();
        readonly List<TagItems> m_oSelectedOfflineFolders = new List<TagItems>(10);

        readonly int m_nMinWidth = 602, m_nMinHeight = 593;

        public LocationsSelectedFrom m_eLocationsSelectedFrom { get; set; } = LocationsSelectedFrom.NOT_SET;
        private DateTime m_oBrowseDialogCloseTimeStamp = DateTime.Now;



        /// Implementing a SearchClientTimer and SearchMatterTimer to retrigger the Search 
        /// if user types in a key and the search happened before the keystroke had time 
        /// to register.
        private readonly System.Timers.Timer oSearchClientTimer = new System.Timers.Timer();
        private readonly System.Timers.Timer oSearchMatterTimer = new System.Timers.Timer();

    

        string tooltipFileDelete = daldaTia.Common.Properties.LocalizableResources.tooltipFileDelete;
        string tooltipFileAsPrivate = daldaTia.Common.Properties.LocalizableResources.tooltipFileAsPrivate;
        string tooltipFilePrint = daldaTia.Common.Properties.LocalizableResources.tooltipFilePrint;


        
        /// <summary>
        /// Read by ShouldShowDescriptionTextField, which hides the description field whenever more
        /// than one item is selected.
        /// </summary>
        readonly int m_iSelectionCount; // to keep track of the oOutlookItem selection count coming in the constructor.


        // Control Id to Control mapping dictionary
        readonly Dictionary<int, Control> m_ControlIndices = new Dictionary<int, Control>();

        

        DateTime _itemClickTracker = DateTime.Now;

        DateTime m_oCancelSpuriouEnterEvent = DateTime.Now;
        /// <summary>
        /// The same instance is assigned to m_oSelectedLocationsObject.RESTObjectCache in the
        /// constructor.
        /// </summary>
        private readonly RESTObjectCache mRESTObjectCache = new RESTObjectCache();

        /// <summary>
        /// Writes straight into the text box; when the text changes and the description handler is
        /// attached, TextChanged also refreshes the character counter.
        /// </summary>
        public void SetEmailDescription(string strEmailDescription)
        {
            textBoxEmailDescription.Text = strEmailDescription;
        }

        public string GetEmailDescription()
        {
            return textBoxEmailDescription.Text;
        }

        /// <summary>
        /// Read-only view of the volatile SearchInProgress flag.
        /// </summary>
        public bool IsSearchInProgress
        {
            get { return SearchInProgress; }
        }

        /// <summary>
        /// Acts only in SendAndFileDialog mode; in any other mode MultiSelectionEnabled keeps the
        /// preference value set by the constructor. In send-and-file mode it needs both the
        /// preference and UseFolderAddresses. When folder addresses are off, both multi-selection
        /// checkboxes are hidden and disabled, and EnableMultiSelection(false) is called.
        /// </summary>
        protected void ConfigureMultiSelect()
        {
            if (DialogMode == FilingDialogModes.SendAndFileDialog)
            {
                MultiSelectionEnabled = Preferences.FilingLocationsDialog.EnableMultiSelection && ConfigFileReader.UseFolderAddresses;
                if (!ConfigFileReader.UseFolderAddresses)
                {
                    checkboxMultiSelectionDisabled.Visible = false;
                    checkboxMultiSelectionEnabled.Visible = false;
                    checkboxMultiSelectionDisabled.Enabled = false;
                    checkboxMultiSelectionEnabled.Enabled = false;
                    EnableMultiSelection(false);
                }
            }
        }

        /// <summary>
        /// All five checks must pass; for example, a dialog opened from the explorer, or one with
        /// two selected items, gets false even in send-and-file mode.
        /// </summary>
        protected bool ShouldShowDescriptionTextField()
        {
            return DialogMode == FilingDialogModes.SendAndFileDialog
                && !IsInvokedFromExplorer
                && m_iSelectionCount <= 1
                && ConfigFileReader.ClientSideSendAndFile
                && ConfigFileReader.EnableOldChangeDescription;
        }

        /// <summary>
        /// On the shown path it attaches the TextChanged handler and returns early. Otherwise it
        /// shrinks panelHeader by the group box height before hiding the box. Each call repeats its
        /// step, so a second call either attaches another handler or subtracts the height again.
        /// </summary>
        protected void EnableDisableDescriptionTextField()
        {
            if (ShouldShowDescriptionTextField())
            {
                m_bAllowEmailDescriptionChange = true;
                groupBoxEmailDescription.Visible = true;
                textBoxEmailDescription.TextChanged += TextBoxEmailDescription_TextChanged;
                return;
            }
            panelHeader.Height -= groupBoxEmailDescription.Height;
            groupBoxEmailDescription.Visible = false;
        }

        #region C'tor and Initialization Function
        /// <summary>
        /// All setup runs inside one try block whose catch only logs. A failure partway leaves
        /// later steps undone, including readonly fields such as mLanguageMenu and
        /// m_bShowFullPathOnMouseHover, and the constructor still returns normally.
        /// </summary>
        public FilingLocationsDialog(OutlookItem oOutlookItem, bool bIsInvokedFromExplorer = false, int iSelectionCount = 1)
        {
            Log.Info("#################### FilingLocationsDialog.ctor.Enter ####################");
            Log.TraceEnter();
            try
            {
                originalFlowLayOutFooterOptionsWidth = flowLayoutFooterOptions.Width;

                // The existing cursor is stored before the wait cursor replaces it.
                currentCursor = this.Cursor;
                this.Cursor = Cursors.WaitCursor;
                DialogMode = FilingDialogModes.DialogNone;
                // IsOffSite is true whenever ConnectionMgr reports no connection to the current
                // server.
                IsOffSite = !ConnectionMgr.IsCurrentServerConnected();
                IsInvokedFromExplorer = bIsInvokedFromExplorer;
                oMailBeingSentOrFiled = oOutlookItem;
                m_iSelectionCount = iSelectionCount;

                // Each of the three tree menu items gets a Name, and TreeContextMenu_GoToLocation
                // identifies its item by comparing that Name.
                m_oTreeContextItemAddToSelection.Name = "CtxItemAddToSelection";
                m_oTreeContextItemAddToSelection.Text = Localization.LocalizableResources.labelAddToFilingLocations;
                m_oTreeContextItemAddToSelection.ImageIndex = 15;
                m_oTreeContextItemAddToSelection.Click += TreeContextMenu_Click;

                m_oTreeContextItemRemoveSuggestion.Name = "CtxItemRemoveSuggestion";
                m_oTreeContextItemRemoveSuggestion.Text = Localization.LocalizableResources.labelRemoveSuggestions;
                m_oTreeContextItemRemoveSuggestion.ImageIndex = 18;
                m_oTreeContextItemRemoveSuggestion.Click += TreeContextMenu_RemoveSuggestion;

                m_oTreeContextItemGoToLocation.Name = "CtxItemGoToLocation";
                m_oTreeContextItemGoToLocation.Text = Localization.LocalizableResources.labelGotodaldaTiaFolder;
                m_oTreeContextItemGoToLocation.ImageIndex = 19;
                m_oTreeContextItemGoToLocation.Click += TreeContextMenu_GoToLocation;

                checkboxMultiSelectionDisabled.Text = Localization.LocalizableResources.labelEnableMultiSelection;
                checkboxMultiSelectionEnabled.Text = Localization.LocalizableResources.labelEnableMultiSelection;

                
                // Preference value only; ConfigureMultiSelect can later turn it off in
                // send-and-file mode when folder addresses are disabled.
                MultiSelectionEnabled = Preferences.FilingLocationsDialog.EnableMultiSelection;
                Log.Debug("Multiselection: " + MultiSelectionEnabled.ToString());



                #region Replace Dummy Controls (Control Sequencing Implementation)

                ReplaceDummyControls();

                #endregion Replace Dummy Controls (Control Sequencing Implementation)

                AddEvents();


                #region Miscellaneous

                ShowLookup = false;  // initially
                _currentDPI = getScaleFactor();
                int savedDPI = Preferences.FilingLocationsDialog.ScaleFactor;
                // The ratio is left at 1 when the two values match. The double cast avoids integer
                // division: 120 / 96 would give 1, while 120 / 96.0 gives 1.25.
                if (savedDPI != _currentDPI)
                {
                    _scalingRatio = (_currentDPI / (double)savedDPI);
                }
                custom1 = ConfigFileReader.Custom1;
                custom2 = ConfigFileReader.Custom2;
                ReadCustomCaptionsFromDatabase();


                EMMUtilities.LoadTreeListImages(ref imageListAllImages);

                // Add extra image item for showing warning icon in the selected Location ListView
                imageListAllImages.Images.Add(Resources.Warning);

                // Captured once and reused for the tree menu scaling, both list-view image lists
                // and imageListSelectedLocations.
                Size imageSize = imageListAllImages.ImageSize;

                // DPI relative to the 96 baseline; for example, 144 DPI gives 1.5, and the
                // separator below becomes Math.Ceiling(1.5) = 2 pixels high.
                double scaleFactor = getScaleFactor() / 96f;
                Log.Debug("scaleFactor: " + scaleFactor.ToString());

                advTreeWorkSpaceLocations.SetTreeImageList(imageListAllImages);
                advTreeWorkSpaceLocations.SetTreeContextMenuImageList(imageListAllImages);
                advTreeWorkSpaceLocations.SetTreeContextMenuImageScalingSize(imageSize);
                advTreeWorkSpaceLocations.FirstColumnHeader.Image = new Icon(Resources.Workspace, SystemInformation.SmallIconSize).ToBitmap();

                sendAndFileSearchBoxControl1.Initialize(this);

                m_bShowFullPathOnMouseHover = pelveVioEMMCommon.ConfigFileReader.ShowFullPathOnMouseHover == 1;
                Icon = new Icon(Resources.daldaTia, SystemInformation.SmallIconSize);

                buttonXLanguages.Image = new Icon(Resources.SearchLanguages, SystemInformation.SmallIconSize).ToBitmap();
                buttonXLanguages.AccessibleName = Localization.LocalizableResources.tooltipSelectSearchLangauge;
                buttonXLanguages.ShowSubItems = false;

                mLanguageMenu = new LanguageMenu(buttonXLanguages);

                panelSeparator.Height = (int)Math.Ceiling(scaleFactor);

                buttonAddToSelectedLocations.ImageList = imageListAllImages;
                buttonAddToSelectedLocations.ImageIndex = 5;

                lvSelectedItems.SmallImageList = imageListAllImages;
                // SmallImageList and LargeImageList are the same imageListAllImages object, so
                // both ImageSize writes affect that one list.
                lvSelectedItems.SmallImageList.ImageSize = imageSize;

                lvSelectedItems.LargeImageList = imageListAllImages;
                lvSelectedItems.LargeImageList.ImageSize = imageSize;
                lvSelectedItems.ItemMouseHover += lvSelectedItems_OnMouseHover;

                lvSelectedItems.IsAccessible = true;
                lvSelectedItems.AccessibleName = Localization.LocalizableResources.IDS_USE_BACKSPACE_OR_DELETE_KEY_TO_REMOVE_SELECTION;

                imageListSelectedLocations.ImageSize = imageSize;

                // Keyed with the same CONTEXT_DELETE name that the Remove menu item uses.
                imageListSelectedLocations.Images.Add(CONTEXT_DELETE, Resources.Delete);
                imageListSelectedLocations.Images.Add("Folder", Resources.Folder);

                contextMenuSelectedItems.ImageList = imageListAllImages;
                contextMenuSelectedItems.ImageScalingSize = imageSize;

                // The new-location-group item is added only when browsing location groups is
                // enabled, so Remove is either the second item or the only one; handlers can find
                // both by their Name constants.
                if (GetEnableBrowseLocationGroups())
                {
                    ToolStripItem newLocationGroupItem = contextMenuSelectedItems.Items.Add(Localization.LocalizableResources.NewLocationGroup);
                    newLocationGroupItem.Name = CONTEXT_NEW_LOCATION_GROUP;
                    newLocationGroupItem.ImageIndex = 16;
                }
                ToolStripItem removeItem = contextMenuSelectedItems.Items.Add(Localization.LocalizableResources.Remove);
                removeItem.Name = CONTEXT_DELETE;
                removeItem.ImageIndex = 17;

                // AutoReset is false, so each Start gives one Elapsed one second later. No
                // SynchronizingObject is set, so Elapsed is raised on a thread-pool thread, not
                // the UI thread.
                oSearchClientTimer.Interval = 1000; /// 1 sec
                oSearchClientTimer.AutoReset = false;
                oSearchClientTimer.Elapsed += new System.Timers.ElapsedEventHandler(SearchClientTimer_Elapsed);

                oSearchMatterTimer.Interval = 1000; /// 1 sec
                oSearchMatterTimer.AutoReset = false;
                oSearchMatterTimer.Elapsed += new System.Timers.ElapsedEventHandler(SearchMatterTimer_Elapsed);

                // Shares the dialog's cache with the selected-locations object.
                m_oSelectedLocationsObject.RESTObjectCache = mRESTObjectCache;

                buttonXLanguages.Size = buttonShowHideClientMatter.Size;
                // Same size and Y as the show/hide button, placed one button width plus 4 pixels
                // to its left; for example, show/hide at X=500 with width 24 puts the languages
                // button at X=472.
                buttonXLanguages.Location = new System.Drawing.Point(buttonShowHideClientMatter.Location.X - (buttonXLanguages.Width+4), buttonShowHideClientMatter.Location.Y);

                #endregion Miscellaneous
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed; the Exit log lines below still run.
                WProdCloudLog.PublishException(ExceptionType.ERROR, ex, "FilingLocationsDialog");
            }

            Log.Info("#################### FilingLocationsDialog.ctor.Exit ####################");
            Log.TraceExit();


        }   // ctor first overload


        #region Context Menu Behavior function

        /// <summary>
        /// Returns silently unless a menu item raised the event and a selection exists. The name
        /// check ignores case, and only the first selected node is used. A missing explorer wrapper
        /// or work-pane manager skips the call, and a node whose Tag is not TagItems passes a null
        /// ID.
        /// </summary>
        private void TreeContextMenu_GoToLocation(object sender, EventArgs e)
        {
            try
            {
                ToolStripMenuItem oClickedMenuItem = sender as ToolStripMenuItem;
                if (oClickedMenuItem == null || CurrentSelectedNodes == null)
                {
                    return;
                }

                if (string.Compare("CtxItemGoToLocation", oClickedMenuItem.Name, true, CultureInfo.InvariantCulture) == 0)
                {
                    var currentNodes = CurrentSelectedNodes.ToArray();
                    if (currentNodes != null && currentNodes.Length > 0)
                    {
                        var node = currentNodes.First();
                        if (node != null)
                        {
                            var tagItems = node.Tag as TagItems;
                            ActiveExplorers.CurrentExplorerWrapper?.WorkPaneMgr?.ShowWorkPane(tagItems?.ObjID);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.ERROR, ex, "TreeContextMenu_GoToLocation");
            }
        }



        #endregion

        #region EMail Description Field
        /// <summary>
        /// Only warns and counts; it never truncates. For example, 254 characters gives a beep and
        /// the label "254/254", and 10 characters gives "10/254" with no beep.
        /// </summary>
        private void TextBoxEmailDescription_TextChanged(object sender, EventArgs e)
        {
            string s = textBoxEmailDescription.Text;
            if (s.Length >= MAX_EMAILDESCRIPTION_CHARS)
            {
                System.Media.SystemSounds.Beep.Play();
            }
            labelEmailDescriptionNumOfChars.Text = s.Length.ToString() + "/" + MAX_EMAILDESCRIPTION_CHARS.ToString();
        }
        #endregion

        #region "SendFile and SendOnly Function"
        /// <summary>
        /// Virtual, and runs through the same handler as a real click, with buttonSendAndFile as
        /// sender; any exception from it is logged, not rethrown.
        /// </summary>
        public virtual void SendFile()
        {
            try
            {
                SendAndFile_Click(buttonSendAndFile, new EventArgs());
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.ERROR, ex, "FilingLocationsDialog.SendFile");
            }
        }

        /// <summary>
        /// Only items tagged with LocationInfo get a tooltip. A short path containing a "\...\"
        /// segment is shown as the full FolderPath, and any other short path is shown as is.
        /// </summary>
        protected void lvSelectedItems_OnMouseHover(object sender, ListViewItemMouseHoverEventArgs args)
        {
            var item = args.Item;
            if (item != null)
            {
                var xx = item.Tag as LocationInfo;
                if (xx != null)
                {
                    if (xx.ShortFolderPath.Contains("\\...\\"))
                        item.ToolTipText = xx.FolderPath;
                    else
                        item.ToolTipText = xx.ShortFolderPath;
                }
            }
        }

        /// <summary>
        /// Same pattern as SendFile, routed through SendOnly_Click with buttonSendOnly as sender.
        /// </summary>
        public void SendOnly()
        {
            try
            {
                SendOnly_Click(buttonSendOnly, new EventArgs());
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.ERROR, ex, "FilingLocationsDialog.SendOnly");
            }
        }

        /// <summary>
        /// Routed through Cancel_Click with buttonCancel as sender, so cancelling by code takes the
        /// button's path.
        /// </summary>
        public void Cancel()
        {
            try
            {
                Cancel_Click(buttonCancel, new EventArgs());
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.ERROR, ex, "FilingLocationsDialog.Cancel");
            }
        }

        /// <summary>
        /// Routed through Browse_Click with buttonBrowse as sender; failures are logged only.
        /// </summary>
        public void ClickOnBrowse()
        {
            try
            {
                Browse_Click(buttonBrowse, new EventArgs());
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.ERROR, ex, "FilingLocationsDialog.ClickOnBrowse");
            }
        }

        /// <summary>
        /// Switches the search box to workspace search before setting the text, so the text is
        /// applied in that mode; it does nothing when the search box field is null.
        /// </summary>
        public void RunWorkspaceSearch(string workspaceName)
        {
            try
            {
                if (sendAndFileSearchBoxControl1 != null)
                {
                    sendAndFileSearchBoxControl1.EnableWorkspaceSearch();
                    sendAndFileSearchBoxControl1.SetRecentSearch(workspaceName, false);
                }
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.ERROR, ex, "FilingLocationsDialog.RunWorkspaceSearch");
            }
        }

        /// <summary>
        /// Same order as RunWorkspaceSearch, but it switches to folder search first.
        /// </summary>
        public void RunFolderSearch(string folderName)
        {
            try
            {
                if (sendAndFileSearchBoxControl1 != null)
                {
                    sendAndFileSearchBoxControl1.EnableFolderSearch();
                    sendAndFileSearchBoxControl1.SetRecentSearch(folderName, false);
                }
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.ERROR, ex, "FilingLocationsDialog.RunFolderSearch");
            }
        }

        #endregion

        #region Tab Index Handling

        /// <summary>
        /// Numbers run from 1 upward, with a post-increment after each control. The last one,
        /// buttonCancel, uses index without incrementing and so gets 24. Dictionary.Add throws on a
        /// duplicate key, so a second call fails at the first Add, is logged, and leaves the
        /// existing numbering in place.
        /// </summary>
        private void SetTabIndices()
        {
            int index = 1;

            try
            {
                m_ControlIndices.Add(index, sendAndFileSearchBoxControl1_Dummy);
                sendAndFileSearchBoxControl1_Dummy.TabStop = true;
                sendAndFileSearchBoxControl1_Dummy.TabIndex = index++;

                // buttonXLanguages
                m_ControlIndices.Add(index, buttonXLanguages);
                buttonXLanguages.TabStop = true;
                buttonXLanguages.TabIndex = index++;

                // buttonShowHideClientMatter
                m_ControlIndices.Add(index, buttonShowHideClientMatter);
                buttonShowHideClientMatter.TabStop = true;
                buttonShowHideClientMatter.TabIndex = index++;

                // textBoxClient
                m_ControlIndices.Add(index, textBoxClient);
                textBoxClient.TabStop = true;
                textBoxClient.TabIndex = index++;

                // buttonClient
                m_ControlIndices.Add(index, buttonClient);
                buttonClient.TabStop = true;
                buttonClient.TabIndex = index++;

                // textBoxMatter
                m_ControlIndices.Add(index, textBoxMatter);
                textBoxMatter.TabStop = true;
                textBoxMatter.TabIndex = index++;

                // buttonMatter
                m_ControlIndices.Add(index, buttonMatter);
                buttonMatter.TabStop = true;
                buttonMatter.TabIndex = index++;

                m_ControlIndices.Add(index, buttonFind);
                buttonFind.TabStop = true;
                buttonFind.TabIndex = index++;

                m_ControlIndices.Add(index, advTreeWorkSpaceLocations_Dummy);
                advTreeWorkSpaceLocations_Dummy.TabStop = true;
                advTreeWorkSpaceLocations_Dummy.TabIndex = index++;

                m_ControlIndices.Add(index, checkboxMultiSelectionEnabled);
                checkboxMultiSelectionEnabled.TabStop = true;
                checkboxMultiSelectionEnabled.TabIndex = index++;

                m_ControlIndices.Add(index, checkboxMultiSelectionDisabled);
                checkboxMultiSelectionDisabled.TabStop = true;
                checkboxMultiSelectionDisabled.TabIndex = index++;

                m_ControlIndices.Add(index, buttonAddToSelectedLocations);
                buttonAddToSelectedLocations.TabStop = true;
                buttonAddToSelectedLocations.TabIndex = index++;

                m_ControlIndices.Add(index, lvSelectedItems);
                lvSelectedItems.TabStop = true;
                lvSelectedItems.TabIndex = index++;

                m_ControlIndices.Add(index, buttonBrowse);
                buttonBrowse.TabStop = true;
                buttonBrowse.TabIndex = index++;

                m_ControlIndices.Add(index, chkImageDeleteAfterSending);
                btDeleteAfterSending.TabStop = true;
                btDeleteAfterSending.TabIndex = index++;

                m_ControlIndices.Add(index, chkImageFileAsPrivate);
                btFileAsPrivate.TabStop = true;
                btFileAsPrivate.TabIndex = index++;

                m_ControlIndices.Add(index, chkImagePrint);
                btPrint.TabStop = true;
                btPrint.TabIndex = index++;

                m_ControlIndices.Add(index, chkImageRename);
                btRename.TabStop = true;
                btRename.TabIndex = index++;

                m_ControlIndices.Add(index, chkImageCustom);
                btCustom.TabStop = true;
                btCustom.TabIndex = index++;

                m_ControlIndices.Add(index, chkImageDocket);
                btDocket.TabStop = true;
                btDocket.TabIndex = index++;

                m_ControlIndices.Add(index, splitButtonSendAndFile_Dummy);
                splitButtonSendAndFile_Dummy.TabStop = true;
                splitButtonSendAndFile_Dummy.TabIndex = index++;

                m_ControlIndices.Add(index, buttonSendOnly);
                buttonSendOnly.TabStop = true;
                buttonSendOnly.TabIndex = index++;

                m_ControlIndices.Add(index, buttonSendAndFile);
                buttonSendAndFile.TabStop = true;
                buttonSendAndFile.TabIndex = index++;

                m_ControlIndices.Add(index, buttonCancel);
                buttonCancel.TabStop = true;
                buttonCancel.TabIndex = index;

            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.ERROR, ex, "FilingLocationsDialog.SetTabIndices");
            }
        }

        #endregion

        #endregion C'tor and Initialization Function


    }   // FilingLocationsDialog
}   // namespace teldeRa
