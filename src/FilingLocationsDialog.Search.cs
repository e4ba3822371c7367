/*
 * Fills the dialog's workspace-locations tree with filing suggestions, recent locations and search
 * results, and checks a chosen folder before an item is filed to it. Suggestions and recents come
 * from the suggestion database and are placed under their group nodes, up to configured limits.
 * Each workspace or folder search first cancels the previous one through the shared Cts. It then
 * runs the REST query on a background task and clears and refills the tree on the control's thread
 * through Invoke. Finally it caches the results and raises the search-completed event, while
 * SearchInProgress and IsSuggestionsShowing tell the search and fill code whether to proceed.
 * Validation looks up a folder ID through the object cache, swaps in a workspace's default email
 * folder or a shortcut's target, and checks save rights; problems go either to a message box or
 * into appended error text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using daldaTia.Common.Properties;
using daldaTia.IWInterfaces;
using daldaTia.iwObjects;
using daldaTia.Utilities;
using pelveVioEMMCommon;
using Microsoft.Office.Interop.Outlook;
using DataTable = System.Data.DataTable;
using Exception = System.Exception;
using LogType = daldaTia.Utilities.LogType;
using MailItem = Microsoft.Office.Interop.Outlook.MailItem;
using OlObjectClass = Microsoft.Office.Interop.Outlook.OlObjectClass;
using Window = System.Windows.Window;

namespace teldeRa
{
    #region Class FilingLocationsDialog

    public partial class FilingLocationsDialog : LocalizableFilingLocationsDialog, IFilingLocationsDialogAutomation, IFilingLocationsDialogHostCallback
    {
        #region Methods Area

        #region Public Methods

        /// <summary>
        /// Returns an empty array when the item being sent or filed is not a mail item; otherwise
        /// it returns whatever the suggestion database returns, which may be null. The document
        /// properties and comments filled in by the database call are discarded. A longer result is
        /// cut to the configured maximum, keeping database order; for example, 12 suggestions with
        /// a maximum of 5 keep the first 5.
        /// </summary>
        public virtual Hashtable[] GetFilingSuggestions()
        {
            Hashtable htEmailDocProperties = new Hashtable();
            string sComments = string.Empty;
            Hashtable[] oArHt = new Hashtable[0];

            if (oMailBeingSentOrFiled.InternalItem is MailItem)
            {
                MailItem item = oMailBeingSentOrFiled.InternalItem as MailItem;
                oArHt = Globals.SuggestionDB.GetFilingSuggestion(item, ref htEmailDocProperties, ref sComments);
                if (oArHt != null && oArHt.Length > ConfigFileReader.MaxSuggestedLocations)
                {
                    Array.Resize(ref oArHt, ConfigFileReader.MaxSuggestedLocations);
                }
            }

            return oArHt;
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Adds each usable suggestion as a child of the tree's suggested-locations node and
        /// expands that node when anything was added. Failures while reading one entry's folder
        /// path are logged and that entry still gets added; any other failure is logged and stops
        /// the fill, leaving the nodes already added in place.
        /// </summary>
        private void PopulateFilingSuggestions()
        {
            try
            {
                int maxSuggestions = ConfigFileReader.MaxSuggestedLocations;
                Hashtable[] suggestionsArray = GetFilingSuggestionsAll();

                if (suggestionsArray != null)
                {
                    int suggestionsAdded = 0;
                    for (int i = 0; i < suggestionsArray.Length; ++i)
                    {
                        Hashtable htSpecificLocation = suggestionsArray[i];
                        if (htSpecificLocation != null)
                        {
                            // The parser exposes the entry's moniker, database, workspace, folder
                            // name and profile; the same parser also seeds the node's tag.
                            HashTableParser parser = new HashTableParser(htSpecificLocation);

                            // Entries without a moniker are skipped and do not count toward the
                            // maximum.
                            if (!string.IsNullOrEmpty(parser.Moniker))
                            {
                                IconsBitmapIndex imgIndex = IconsBitmapIndex.Folder;
                                string location = "";
                                // Default label: with no workspace name, database "DB1" and folder
                                // "Mail" give "DB1\Mail"; with workspace "W1" the label becomes
                                // "W1\...\Mail". The icon is Folder on both paths.
                                if (string.IsNullOrEmpty(parser.WorkspaceName))
                                {
                                    location = string.Format(@"{0}\{1}", parser.Database, parser.FolderName);
                                }
                                else
                                {
                                    location = string.Format(@"{0}\...\{1}", parser.WorkspaceName, parser.FolderName);
                                    imgIndex = IconsBitmapIndex.Folder;
                                }
                                string sFolderPath = string.Empty;
                                try
                                {
                                    // A Hashtable returns null for a missing key, so ToString
                                    // throws here; the exception is logged and the default label
                                    // above is kept.
                                    sFolderPath = htSpecificLocation[s_strFolderPath].ToString();
                                }
                                catch (Exception e)
                                {
                                    WProdCloudLog.PublishException(ExceptionType.errNormal, e, "SendFileDialog.PopulateFilingSuggestions2");
                                }

                                // A stored folder path, when present, replaces the label built
                                // from database, workspace and folder names.
                                if (!string.IsNullOrEmpty(sFolderPath))
                                    location = sFolderPath;

                                TagItems tagItem = new TagItems(parser);
                                // The tag records that this node came from suggestions, so later
                                // handling of the selected node can tell where it was picked.
                                tagItem.SELECTED_FROM = LocationsSelectedFrom.Suggestions;

                               
                                AddLocation(advTreeWorkSpaceLocations.SuggestedLocationsNode, location, parser.Profile, tagItem, imgIndex);
                                ++suggestionsAdded;

                                // The counter is at least 1 after the first add, so a configured
                                // maximum of zero or less never matches and every usable entry is
                                // added.
                                if (suggestionsAdded == maxSuggestions)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }

                // Expanding only when at least one child exists keeps an empty suggestions group
                // collapsed.
                if (advTreeWorkSpaceLocations.SuggestedLocationsNode != null &&
                    advTreeWorkSpaceLocations.SuggestedLocationsNode.Nodes != null &&
                    advTreeWorkSpaceLocations.SuggestedLocationsNode.Nodes.Count > 0)
                {
                    advTreeWorkSpaceLocations.SuggestedLocationsNode.Expand();
                }
            }
            catch (Exception e)
            {
                WProdCloudLog.PublishException(ExceptionType.errNormal, e, "FilingLocationsDialog.PopulateFilingSuggestions2");
            }
        }

        /// <summary>
        /// Opens help by handing the help command the active window handle and the help file name
        /// through context items, then running it.
        /// </summary>
        private void ShowHelp()
        {
            WHelpCmd oHelpCmd = new WHelpCmd();
            WContextItems contextItems = new WContextItems();
            contextItems.Add("ActiveWindowHWnd", ActiveWindow.GetActiveWindowHandle());
            contextItems.Add("daldaTia.HelpFileName", "Filing_an_Email_to_Multiple_Locations.html");
            oHelpCmd.Initialize(contextItems);
            oHelpCmd.Execute();
        }

        /// <summary>
        /// Builds one tree node for a workspace or folder and attaches it under parentNode, or at
        /// the root when parentNode is null. Returns null when the object is a folder search result
        /// without a workspace ID, or when anything throws before the node is created; callers
        /// check for null before using the node.
        /// </summary>
        private IWorkspaceLocationsNode AddNewNode(IWorkspaceLocationsNode parentNode, IWObject wObject, bool bShowProfile, bool bIsFolderSearchResult = false, bool bSearchResult = false)
        {
            IWorkspaceLocationsNode newNode = null;
            try
            {
                string name = string.Empty;
                bool hasSubFolders = true;
                // For ordinary nodes the label is the object's name. An object that is neither a
                // workspace nor a folder type keeps an empty name and is assumed to have
                // subfolders.
                if (!bIsFolderSearchResult)
                {
                    if (wObject.ObjectType == WSTypes.wsTypeWorkspace)
                    {
                        var workspace = wObject as WWorkspace;
                        name = workspace.Name;
                        hasSubFolders = workspace.Has_SubFolders;
                    }
                    else if (wObject.ObjectType == WSTypes.wsTypeFolder || WSTypes.wsTypeSimpleFolder == wObject.ObjectType)
                    {
                        var folder = wObject as WFolder;
                        name = folder.Name;
                        // Simple folders are always shown as having children, whatever their
                        // subfolder flag says.
                        hasSubFolders = (WSTypes.wsTypeSimpleFolder == wObject.ObjectType) || folder.Has_SubFolders;
                    }
                }
                else
                {
                    var folder = wObject as WFolder;
                    // Folder search results need an owning workspace; one with no Workspace_ID
                    // gets no node at all. Its label is the abbreviated path rather than the bare
                    // name, so results from different workspaces can be told apart.
                    if (string.IsNullOrEmpty(folder.Workspace_ID))
                    {
                        return null;
                    }
                    name = folder.AbbreviatedPath();
                    hasSubFolders = true;
                }

                TagItems tagItem = new TagItems(wObject);
                // Origin rule: search results are marked SearchResults, and so are children
                // expanded beneath a search-result node. Anything else, including a root node with
                // no parent, is marked ExpandButton.
                if (bIsFolderSearchResult || bSearchResult)
                {
                    tagItem.SELECTED_FROM = LocationsSelectedFrom.SearchResults;
                }
                else
                {
                    // If the parent's Tag is not a TagItems the cast throws; the exception is
                    // logged and the method returns null.
                    TagItems parentTag = (TagItems)parentNode?.Tag;
                    if (parentTag != null && parentTag.SELECTED_FROM == LocationsSelectedFrom.SearchResults)
                    {
                        tagItem.SELECTED_FROM = LocationsSelectedFrom.SearchResults;
                    }
                    else
                    {
                        tagItem.SELECTED_FROM = LocationsSelectedFrom.ExpandButton;
                    }
                }
                // The third argument is 1 or 0 depending on whether subfolders are expected.
                // Folder search results always get the plain Folder icon; other objects get an
                // icon chosen from the object itself.
                newNode = advTreeWorkSpaceLocations.CreateNode(name, tagItem, hasSubFolders ? 1 : 0, wObject.IsSelectableContainer(), bIsFolderSearchResult ? (int)IconsBitmapIndex.Folder : EMMUtilities.GetImageIndexFromFolder(wObject));
                if (bShowProfile)
                {
                    IWFolder folder = (wObject as IWFolder);
                    if (folder != null)
                    {
                        // Profile columns are filled only when requested and only for objects that
                        // are IWFolder; workspaces that are not IWFolder get none.
                        advTreeWorkSpaceLocations.PopulateProfileColumns(newNode, folder.GetProfile());
                    }
                }
                // Root additions are marshalled through the tree control's Invoke, because the
                // search code calls this from result handlers; child additions are made directly
                // on the calling thread.
                if (parentNode == null)
                {
                    advTreeWorkSpaceLocations.AsControl().Invoke((MethodInvoker)(() => {
                        advTreeWorkSpaceLocations.Nodes.Add(newNode);
                    }));
                }
                else
                {
                    parentNode.Nodes.Add(newNode);
                }
            }
            catch (Exception e)
            {
                // After a failure past node creation, the node already created is still returned
                // even if it was never attached to the tree.
                WProdCloudLog.PublishException(ExceptionType.errNormal, e, "FilingLocationsDialog.AddClientMatterLocations");
            }
            return newNode;
        }

        /// <summary>
        /// Adds a suggested or recent location as a selectable node that is marked as having
        /// children and shows the given icon. Profile columns are filled even when parentNode is
        /// null and the node is not attached; failures are logged and not rethrown.
        /// </summary>
        private void AddLocation(IWorkspaceLocationsNode parentNode, string location, IWProfile profile,
                                  TagItems items, IconsBitmapIndex imgIndex)
        {
            try
            {
                IWorkspaceLocationsNode newNode = advTreeWorkSpaceLocations.CreateNode(location, items, 1, true, (int)imgIndex);
                if (parentNode != null)
                {
                    parentNode.Nodes.Add(newNode);
                }
                advTreeWorkSpaceLocations.PopulateProfileColumns(newNode, profile);
            }
            catch (Exception e)
            {
                WProdCloudLog.PublishException(ExceptionType.errNormal, e, "FilingLocationsDialog.AddSuggestedLocations");
            }
        }

        /// <summary>
        /// Adds recent locations from the suggestion database under the tree's recent-locations
        /// node, up to the configured maximum, and expands that node when it has children. A null
        /// list makes the loop throw; that exception is logged by the outer handler and nothing
        /// more is added.
        /// </summary>
        public void PopulateRecentLocations()
        {
            try
            {
                int maxIndex = ConfigFileReader.MaxRecentLocations;
                List<Hashtable> oRecents = Globals.SuggestionDB.GetRecentLocationsEx();
                
                int addedCount = 0;
                for (int i = 0; i < oRecents.Count; ++i)
                {
                    Hashtable htSpecificLocation = oRecents[i];

                    if (htSpecificLocation != null)
                    {
                        HashTableParser parser = new HashTableParser(htSpecificLocation);
                        // Only an empty moniker is skipped here; the comparison does not treat a
                        // null moniker as empty.
                        if (parser.Moniker != "")
                        {
                            IconsBitmapIndex imgIndex = IconsBitmapIndex.Folder;
                            string location = "";
                            if (string.IsNullOrEmpty(parser.WorkspaceName))
                            {
                                location = string.Format(@"{0}\{1}", parser.Database, parser.FolderName);
                            }
                            else
                            {
                                location = string.Format(@"{0}\...\{1}", parser.WorkspaceName, parser.FolderName);
                                imgIndex = IconsBitmapIndex.Folder;
                            }

                            string sFolderPath = string.Empty;
                            try
                            {
                                // Unlike the suggestions fill, a missing folder path is ignored
                                // without logging, and the label built above is kept.
                                sFolderPath = htSpecificLocation[s_strFolderPath].ToString();
                            }
                            catch
                            {
                            }

                            if (!string.IsNullOrEmpty(sFolderPath))
                                location = sFolderPath;

                            TagItems tagItems = new TagItems(parser);
                            tagItems.SELECTED_FROM = LocationsSelectedFrom.Recents;
                            AddLocation(advTreeWorkSpaceLocations.RecentLocationsNode, location, parser.Profile, tagItems, imgIndex);

                            ++addedCount;
                            // As with suggestions, a maximum of zero or less is never reached, so
                            // every usable recent entry is added.
                            if (addedCount == maxIndex)
                            {
                                break;
                            }
                        }
                    }
                }

                if (advTreeWorkSpaceLocations.RecentLocationsNode != null &&
                    advTreeWorkSpaceLocations.RecentLocationsNode.Nodes != null &&
                    advTreeWorkSpaceLocations.RecentLocationsNode.Nodes.Count > 0)
                {
                    advTreeWorkSpaceLocations.RecentLocationsNode.Expand();
                }
            }
            catch (Exception e)
            {
                WProdCloudLog.PublishException(ExceptionType.errNormal, e, "FilingLocationsDialog.PopulateRecentLocations");
            }
        }

        /// <summary>
        /// Asks the connection manager for a quick connection check, optionally for a specific
        /// object ID. IsOffSite is set to the opposite of the result, so every search that calls
        /// this also refreshes the offline flag before it proceeds.
        /// </summary>
        protected virtual bool DoSnapConnect(string objectID = null)
        {
            Log.TraceEnter(LogType.pelveVioFiling);

            var snap = ConnectionMgr.SnapConnect(objectID, false);
            var conn = snap;
            
            IsOffSite = !conn;
            Log.Debug("IsConnected: " + snap, LogType.pelveVioFiling);
            Log.TraceExit(LogType.pelveVioFiling);
            return conn;
        }

        /// <summary>
        /// Returns the REST client of the current server, or null when no server is current. A
        /// search started then throws inside its task and lands in that task's general handler,
        /// which logs it.
        /// </summary>
        protected virtual IiClientV2 GetMyThisAddInClient()
        {
            return ConnectionMgr.CurrentServer?.RestService;
        }

        /// <summary>
        /// Runs on the indicator's own thread through Invoke, so background search tasks may call
        /// it. When shown, the indicator is centred on its parent and then raised 20 pixels if it
        /// is far enough from the top; for example, Top 150 becomes 130, while Top 15 stays 15.
        /// </summary>
        protected virtual void ShowHideLoadingIndicator(bool visible)
        {
            loadingIndicator.Invoke((MethodInvoker)(()=> {
                loadingIndicator.Visible = visible;
                if (visible)
                {
                    var loadingCtrl = loadingIndicator;
                    loadingCtrl.CenterOnParent();
                    if (loadingCtrl.Top > 20)
                        loadingCtrl.Top = loadingCtrl.Top - 20;
                }
            }));
        }

        /// <summary>
        /// Adds each workspace in the result as a root node with profile columns and then turns on
        /// column sorting. An empty or null result shows the no-results state instead. The loop
        /// stops early when the token is cancelled or the suggestions view is showing, and sorting
        /// is still enabled for whatever was added.
        /// </summary>
        protected virtual void PopulateWorkspaceResultsInList(IWObjects oWorkspaces, bool bMultiLevel,
            CancellationToken ct)
        {
            if (oWorkspaces == null || oWorkspaces.Count == 0)
            {
                PopulateNoResultsFound();
                return;
            }

            for (int i = 0; i < oWorkspaces.Count; ++i)
            {
                // A newer search cancels this token, so the loop stops adding stale results part
                // way.
                if (ct.IsCancellationRequested)
                    break;

                WWorkspace oWorkspace = oWorkspaces.Item(i) as WWorkspace;

                if (oWorkspace != null)
                {
                    // If suggestions are showing, search results must not be mixed into that view,
                    // so filling stops.
                    if (IsSuggestionsShowing)
                    {
                        break;
                    }
                    // bMultiLevel is passed as the folder-search-result flag. In multi-level mode
                    // each node is therefore labelled with its abbreviated path, gets the plain
                    // Folder icon, and is skipped when it has no workspace ID.
                    var newNode = AddNewNode(null, oWorkspace, true, bMultiLevel, true);
                    if (newNode != null)
                        newNode.Visible = !IsSuggestionsShowing;
                }
            }
            AddSortingSupport();
        }

        /// <summary>
        /// Starts a background workspace search by description in the given database and returns
        /// its task. Returns an already completed task when offline, or null if setup throws before
        /// the task is created. The returned task ends Canceled when a newer search cancels it
        /// after the REST call returns.
        /// </summary>
        public virtual Task SearchWorkspaces(string workspaceName, bool bMultiLevel, string strDabase)
        {
            Task workspaceSearchTask = null;
            Log.TraceEnter(LogType.pelveVioFiling);

            // Cancelling first means any running search is stopped even when this call then finds
            // the connection down and returns early.
            Cts?.Cancel();

            if (!DoSnapConnect()) return Task.FromResult<object>(null);

            try
            {
                var oWSSearchParams = new WWorkspaceSearchParameters();
                if (oWSSearchParams != null)
                {
                    oWSSearchParams.Add(WWorkspaceSearchAttributeID.wsaDescription, workspaceName);
                    // Results are requested in pages of 1000, and the language filter is added
                    // only when a language is selected in the language menu.
                    oWSSearchParams.Add(WWorkspaceSearchAttributeID.wsaPageSize, "1000");
                    if (!string.IsNullOrEmpty(mLanguageMenu.SelectedLanguage))
                    {
                        oWSSearchParams.Add(WWorkspaceSearchAttributeID.wsaLanguage, mLanguageMenu.SelectedLanguage);
                    }
                    IWObjects oWorkspaces = null;
                    int nTotalCount = -1;

                    string sJSON = string.Empty;

                    // The indicator, the in-progress flag and the shared Cts are all set before
                    // the task starts; a later search replaces Cts and cancels this token.
                    ShowHideLoadingIndicator(true);
                    SearchInProgress = true;
                    var cts = new CancellationTokenSource();
                    Cts = cts;
                    var token = cts.Token;
                    workspaceSearchTask = Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            // The REST call runs synchronously on the background task and fills
                            // oWorkspaces and nTotalCount through out parameters.
                            GetMyThisAddInClient().WorkspaceSearch(oWSSearchParams, strDabase, out oWorkspaces, out nTotalCount, ref sJSON);
                            // Checking after the call discards results that arrive after a newer
                            // search has already cancelled this one.
                            token.ThrowIfCancellationRequested();
                            ShowHideLoadingIndicator(false);
                            // Clearing and filling happen in one Invoke on the tree control, so
                            // the tree is never left cleared but unfilled between two marshalled
                            // calls.
                            if (!IsSuggestionsShowing)
                            {
                                advTreeWorkSpaceLocations.AsControl().Invoke((MethodInvoker)(() =>
                                {
                                    ClearAdvTreeWorkSpaceLocations();
                                    PopulateWorkspaceResultsInList(oWorkspaces, bMultiLevel, token);
                                }
                                    ));
                            }
                            // Results are cached and the completed event is raised even when the
                            // suggestions view kept them from being shown.
                            mRESTObjectCache.AddFolders(oWorkspaces);
                            FireOnSearchCompletedEvent();
                        }
                        catch (OperationCanceledException)
                        {
                            // Rethrowing lets the task end Canceled; the finally block still
                            // clears SearchInProgress, but the Cts reset and dispose below do not
                            // run on this path.
                            throw;
                        }
                        catch (Exception e)
                        {
                            ShowHideLoadingIndicator(false);
                            WProdCloudLog.PublishException(ExceptionType.errNormal, e, "FilingLocationsDialog.SearchWorkspaces");
                        }
                        finally
                        {
                            // Also reached when a search was cancelled, so the flag can be reset
                            // by an old search while a newer one is running.
                            SearchInProgress = false;
                        }
                        // If we have reset the outer cts then set it to null.
                        if (cts == Cts)
                            Cts = null;

                        cts.Dispose();
                    }, token);
                }
            }
            catch (Exception e)
            {
                // Only setup failures before the task starts reach here; they are logged as fatal
                // and the method returns null.
                WProdCloudLog.PublishException(ExceptionType.errFatal, e, "FilingLocationsDialog.SearchWorkspaces");
            }
            Log.TraceExit(LogType.pelveVioFiling);
            return workspaceSearchTask;
        }

        /// <summary>
        /// Runs the client/matter workspace search. The two values are sent under the search
        /// attributes named by the configured browse-and-file fields, and an empty value adds no
        /// criterion. Apart from that it follows the same cancel, connect-check, background search
        /// and fill sequence as the description search, always filling the tree in single-level
        /// mode.
        /// </summary>
        protected Task SearchWorkspaces(string sClient, string sMatter)
        {
            Task workspaceSearchTask = null;
            Log.TraceEnter(LogType.pelveVioFiling);

            Cts?.Cancel();

            if (!DoSnapConnect()) return Task.FromResult<object>(null);

            try
            {
                var oWSSearchParams = new WWorkspaceSearchParameters();
                if (oWSSearchParams != null)
                {
                    if (!string.IsNullOrEmpty(sClient))
                    {
                        oWSSearchParams.Add(ConfigFileReader.BrowseAndFileSearchField1.ToWWorkspaceSearchAttributeID(), sClient);
                    }

                    if (!string.IsNullOrEmpty(sMatter))
                    {
                        oWSSearchParams.Add(ConfigFileReader.BrowseAndFileSearchField2.ToWWorkspaceSearchAttributeID(), sMatter);
                    }

                    oWSSearchParams.Add(WWorkspaceSearchAttributeID.wsaPageSize, "1000");
                    if (!string.IsNullOrEmpty(mLanguageMenu.SelectedLanguage))
                    {
                        oWSSearchParams.Add(WWorkspaceSearchAttributeID.wsaLanguage, mLanguageMenu.SelectedLanguage);
                    }
                    IWObjects oWorkspaces = null;
                    int nTotalCount = -1;

                    string sJSON = string.Empty;

                    ShowHideLoadingIndicator(true);
                    SearchInProgress = true;
                    var cts = new CancellationTokenSource();
                    Cts = cts;
                    var token = cts.Token;
                    // The selected databases are read from the search box control here, on the
                    // calling thread, before the background task starts.
                    var strDatabases = sendAndFileSearchBoxControl1.GetSelectedDatabases();
                    workspaceSearchTask = Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            GetMyThisAddInClient().WorkspaceSearch(oWSSearchParams, strDatabases, out oWorkspaces, out nTotalCount, ref sJSON);
                            token.ThrowIfCancellationRequested();
                            token.ThrowIfCancellationRequested();
                            ShowHideLoadingIndicator(false);
                            if (!IsSuggestionsShowing)
                            {
                                advTreeWorkSpaceLocations.AsControl().Invoke((MethodInvoker)(() =>
                                {
                                    ClearAdvTreeWorkSpaceLocations();
                                    PopulateWorkspaceResultsInList(oWorkspaces, false, token);
                                }
                                    ));
                            }
                            mRESTObjectCache.AddFolders(oWorkspaces);
                            FireOnSearchCompletedEvent();
                        }
                        catch (OperationCanceledException)
                        {
                            throw;
                        }
                        catch (Exception e)
                        {
                            ShowHideLoadingIndicator(false);
                            WProdCloudLog.PublishException(ExceptionType.errNormal, e, "FilingLocationsDialog.SearchWorkspaces");
                        }
                        finally
                        {
                            SearchInProgress = false;
                        }
                        // If we have reset the outer cts then set it to null.
                        if (cts == Cts)
                            Cts = null;

                        cts.Dispose();
                    }, token);
                }
            }
            catch (Exception e)
            {
                WProdCloudLog.PublishException(ExceptionType.errFatal, e, "FilingLocationsDialog.SearchWorkspaces");
            }
            Log.TraceExit(LogType.pelveVioFiling);
            return workspaceSearchTask;
        }

        /// <summary>
        /// Adds each folder in the result as a root node labelled with its abbreviated path and
        /// showing profile columns, then turns on sorting. A null or empty result shows the
        /// no-results state. Because every folder is treated as a search result, folders without a
        /// workspace ID are left out.
        /// </summary>
        protected virtual void ShowFolderResults(IWObjects oFolders, CancellationToken token)
        {
            if (oFolders == null || oFolders.Count == 0)
            {
                PopulateNoResultsFound();
                return;
            }

            for (int i = 0; i < oFolders.Count; ++i)
            {
                if (token.IsCancellationRequested)
                    break;

                WFolder oFolder = oFolders.Item(i) as WFolder;
                if (oFolder != null)
                {
                    if (IsSuggestionsShowing)
                    {
                        break;
                    }
                    var newNode = AddNewNode(null, oFolder, true, true);
                    if (newNode != null)
                        newNode.Visible = !IsSuggestionsShowing;
                }
            }
            AddSortingSupport();
        }

        /// <summary>
        /// Does nothing when the add-in or its automation object is missing or is not an
        /// EMMAutomation. The search tasks call this from their background thread.
        /// </summary>
        private void FireOnSearchCompletedEvent()
        {
            (Globals.MyThisAddIn?.EMMAutomationObject as EMMAutomation)?.FireOnSearchCompleted(this);
        }

        /// <summary>
        /// Starts a background folder search by name in the given database and returns its task. It
        /// uses the same cancellation, connection check, indicator and cleanup rules as the
        /// workspace searches, but it adds no language filter and shows the results with
        /// ShowFolderResults.
        /// </summary>
        public virtual Task SearchFolders(string folderName, string strDatabase)
        {
            Task folderSearchTask = null;
            Log.TraceEnter(LogType.pelveVioFiling);
            Cts?.Cancel();
            if (!DoSnapConnect()) return Task.FromResult<object>(null);

            try
            {
                var oFolderSearchParams = new WFolderSearchParameters();
                if (oFolderSearchParams != null)
                {
                    // The name criterion is always added, even when folderName is empty, and
                    // results come in pages of 1000.
                    oFolderSearchParams.Add(WFolderSearchAttributeID.fsaName, folderName);
                    oFolderSearchParams.Add(WFolderSearchAttributeID.fsaPageSize, "1000");
                    IWObjects oFolders = null;
                    int nTotalCount = -1;

                    string sJSON = string.Empty;

                    ShowHideLoadingIndicator(true);

                    SearchInProgress = true;

                    var cts = new CancellationTokenSource();
                    Cts = cts;
                    var token = cts.Token;
                    folderSearchTask = Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            GetMyThisAddInClient().FolderSearch(oFolderSearchParams, strDatabase, out oFolders, out nTotalCount, ref sJSON);
                            token.ThrowIfCancellationRequested();
                            ShowHideLoadingIndicator(false);
                            if (!IsSuggestionsShowing)
                            {
                                advTreeWorkSpaceLocations.AsControl().Invoke((MethodInvoker)(() =>
                                {
                                    ClearAdvTreeWorkSpaceLocations();
                                    ShowFolderResults(oFolders, token);
                                }
                                    ));
                            }

                            mRESTObjectCache.AddFolders(oFolders);
                            FireOnSearchCompletedEvent();
                        }
                        catch (OperationCanceledException)
                        {
                            throw;
                        }
                        catch (Exception e)
                        {
                            ShowHideLoadingIndicator(false);
                            WProdCloudLog.PublishException(ExceptionType.errNormal, e, "FilingLocationsDialog.SearchFolders");
                        }
                        finally
                        {
                            SearchInProgress = false;
                        }
                        // If we have reset the outer cts then set it to null.
                        if (cts == Cts)
                            Cts = null;

                        cts.Dispose();
                    }, token);
                }
            }
            catch (Exception e)
            {
                WProdCloudLog.PublishException(ExceptionType.errFatal, e, "FilingLocationsDialog.SearchFolders");
            }
            Log.TraceExit(LogType.pelveVioFiling);
            return folderSearchTask;
        }

        /// <summary>
        /// Clears IsSuggestionsShowing, so search results filled right after this call are not
        /// blocked by the suggestions checks. It then disposes every node and image in the tree and
        /// turns sorting off. Failures are logged and not rethrown.
        /// </summary>
        public void ClearAdvTreeWorkSpaceLocations()
        {
            try
            {
                IsSuggestionsShowing = false;
                advTreeWorkSpaceLocations.DisposeAllNodesAndImages();
                RemoveSortingSupport();
            }
            catch (Exception e)
            {
                WProdCloudLog.PublishException(ExceptionType.errNormal, e, "FilingLocationDialog.ClearAdvTreeWorkSpaceLocations");
            }
        }

        private void ShowMatterLookup()
        {

        }

        private void InitializeRoleValues()
        {
        }
        #endregion Public Methods

        #endregion Methods Area

        #region Private Variables

        /// <summary>
        /// Looks up a workspace or folder through the REST object cache, using the REST client that
        /// owns the given ID. Returns null when no client serves that ID or when the cache yields
        /// nothing; the flag decides which of the two cache lookups is used.
        /// </summary>
        protected IWFolder GetFolderFromID(string ID, bool IsWorkspace = false)
        {
            IWFolder iwf = null;
            IiClientV2 restClient = null;
                       
            restClient = ConnectionMgr.GetRestClientByObjectID(ID);
            if (restClient != null)
            {
                if (IsWorkspace)
                {
                    mRESTObjectCache.GetWorkspace(restClient, ID, out iwf);
                }
                else
                {
                    mRESTObjectCache.GetFolder(restClient, ID, out iwf);
                }
            }
            
            return iwf;
        }

        /// <summary>
        /// Finds the default email folder of the workspace with the given ID and returns true only
        /// when it was fetched. When no usable default exists and a workspace is given, the user is
        /// told; userCancelled becomes true only if that message returns Cancel. Exceptions are
        /// logged with their own message and give false.
        /// </summary>
        protected bool TryGetDefaultEmailFolder(string sFolderIDToValidate, IWFolder selectedWorkspace,
            bool suppressErrorMessage,
            ref string errorDetails,
            out IWFolder defaultEmailFolder, out bool userCancelled)
        {
            defaultEmailFolder = null;
            userCancelled = false;
            try
            {
                // Get defalult email folder id
                IWFolder defaultFolder = WObjectFactory.Workspace.GetDefaultEmailFolder(sFolderIDToValidate);
                // A default folder without a database or an ID cannot be fetched by the agent
                // below, so it is treated the same as no default folder at all.
                if (defaultFolder == null || string.IsNullOrEmpty(defaultFolder.Database) ||
                    string.IsNullOrEmpty(defaultFolder.ID))
                {
                    if (selectedWorkspace != null)
                    {
                        // The message template receives the configured default email folder name
                        // and the workspace name twice.
                        string message = String.Format(LocalizableResources.DefaultEmailFolderNotFound, ServerSettings.DefaultEmailFolder,
                                                        selectedWorkspace.Name, selectedWorkspace.Name); 
                        userCancelled = DialogResult.Cancel == ShowValidationErrorMessage(message,
                                                        suppressErrorMessage, ref errorDetails,
                                                        MessageBoxIcon.Warning);
                    }
                }
                else
                {                   
                    // The folder is fetched again through its server's folder agent by database
                    // and ID. Any null along that chain leaves the result null, and the method
                    // then returns false.
                    defaultEmailFolder = defaultFolder?.Server?.RestAgency?.FolderAgent?.GetFolder(defaultFolder.Database, defaultFolder.ID);
                }
            }
            catch (Exception exp)
            {
                WProdCloudLog.PublishException(ExceptionType.errNormal, exp, exp.Message);
            }
            return defaultEmailFolder != null;
        }

        /// <summary>
        /// A folder is valid only when it resolves to a plain folder on which the user may save; a
        /// workspace is replaced by its default email folder and a shortcut by its target before
        /// the rights check.
        /// </summary>
        protected bool ValidateOnlineFolder(string sFolderIDToValidate, ref WFolder selectedFolder,
            ref string errorDetails, out bool userCancelled, 
            bool suppressErrorMessage = false,
            bool IsWorkspace = false)
        {
            bool result = false;
            userCancelled = false;
            try
            {
                //Get IWFolder
                selectedFolder = null;
                // selectedFolder is reset first so that every failing path leaves it null. An
                // empty ID returns false without showing any message.
                if (!string.IsNullOrEmpty(sFolderIDToValidate))
                {
                    IWFolder currentFolder = GetFolderFromID(sFolderIDToValidate, IsWorkspace);
                    // No folder in the cache or no client for the ID is reported as an access
                    // error.
                    if (currentFolder == null)
                    {
                        userCancelled =
                            DialogResult.Cancel ==
                            ShowValidationErrorMessage(LocalizableResources.FolderAccessError, suppressErrorMessage, ref errorDetails,
                                MessageBoxIcon.Warning);
                    }
                    else
                    {
                        bool canCheckRights = true;
                        if (WSTypes.wsTypeWorkspace == currentFolder.WSType) //workspace
                        {
                            // A workspace is replaced by its default email folder through the out
                            // argument. When that fails, currentFolder is null and canCheckRights
                            // is false, so the rights check is skipped.
                            canCheckRights = TryGetDefaultEmailFolder(sFolderIDToValidate, currentFolder, suppressErrorMessage,
                                ref errorDetails,
                                out currentFolder, out userCancelled);
                        }
                        else if (WSTypes.wsTypeSimpleFolder == currentFolder.WSType || String.Compare(currentFolder.Folder_Type, "search", StringComparison.InvariantCulture) == 0) //shortcuts
                        {
                            //try to resolve the shortcut
                            IWFolderShortcut oShortcut = currentFolder as IWFolderShortcut;
                            // A simple folder or a folder whose type is exactly "search"
                            // (case-sensitive) is handled as a shortcut. One that is not an
                            // IWFolderShortcut fails validation silently, with no message.
                            if (oShortcut == null)
                            {
                                canCheckRights = false;
                            }
                            else
                            {
                                // The resolved target goes on to the rights check; for example, a
                                // shortcut that resolves to a workspace fails below as an invalid
                                // filing location, because only the folder type is accepted there.
                                var oResolved = oShortcut.Resolve() as WFolder;
                                if (oResolved != null)
                                    currentFolder = oResolved;
                                else
                                {
                                    userCancelled =
                                        DialogResult.Cancel ==
                                        ShowValidationErrorMessage(String.Format(LocalizableResources.ResolveShortcutError,
                                            oShortcut.Name), suppressErrorMessage, ref errorDetails,
                                            MessageBoxIcon.Warning);
                                    canCheckRights = false;
                                }
                            }
                        }
                        if (canCheckRights)
                        {
                            //now check rights on currentFolder
                            if (WSTypes.wsTypeFolder == currentFolder.WSType)
                            {
                                var rights = currentFolder.EffectiveRights;
                                // Only no access and read-only count as no right to save; full
                                // and combined rights include the right to save.
                                if (WSAccessRights.wsarNoAccess == rights ||
                                    WSAccessRights.wsarReadOnly == rights)
                                {
                                    //no rights to save
                                    string message = String.Format(LocalizableResources.FolderPermissionWarningMessage,
                                        currentFolder.Name);
                                    userCancelled =
                                        DialogResult.Cancel ==
                                        ShowValidationErrorMessage(message, suppressErrorMessage, ref errorDetails,
                                            MessageBoxIcon.Warning);
                                }
                                else
                                {
                                    // Success is the only path that sets selectedFolder and
                                    // returns true.
                                    selectedFolder = currentFolder as WFolder;
                                    result = true;
                                }
                            }
                            else
                            {
                                //invalid filing location
                                userCancelled =
                                    DialogResult.Cancel ==
                                    ShowValidationErrorMessage(LocalizableResources.InvalidFilingLocation, suppressErrorMessage,
                                        ref errorDetails,
                                        MessageBoxIcon.Error);
                            }
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                WProdCloudLog.PublishException(ExceptionType.errNormal, exp, "FilingLocationsDialog.ValidateOnlineFolder");
            }
            return result;
        }

        protected virtual DialogResult ShowValidationErrorMessage(string message, bool suppressErrorMessage, ref string errorDetails, MessageBoxIcon icon)
        {
            // errorDetails must not be null because its Length is read. With suppression, a first
            // message is added as " > message" plus a line break. Each later message gets one more
            // line break first, so entries are separated by an empty line.
            string startString = (errorDetails.Length > 0) ? Environment.NewLine : string.Empty;
            if (suppressErrorMessage)
            {
                // Returning OK when suppressed means callers never see a cancel, so userCancelled
                // stays false and validation can continue to collect messages.
                errorDetails += startString + " > " + message + Environment.NewLine;
                return DialogResult.OK;
            }
            // Otherwise the user chooses OK or Cancel in a message box owned by the dialog's
            // window, and the caller treats Cancel as the user cancelling.
            return iwMessageBox.Show(Win32Window, message,
               LocalizableResources.daldaTiaLabel,
               MessageBoxButtons.OKCancel,
               icon);
        }

        //Client matters
        private void DoWorkSpaceSearch()
        {
            // Handles a client/matter search: the tree is cleared, then either restored to its
            // initial state when both boxes are empty, or a background client/matter search is
            // started.
            bool bEmptySearch = false;
            try
            {
                ClearAdvTreeWorkSpaceLocations();

                // Get client/matter search text
                string sClientSearchText = textBoxClient.Text.Trim();
                string sMatterSearchText = textBoxMatter.Text.Trim();
                // Whitespace-only input counts as empty after trimming and restores the initial
                // tree instead of searching.
                if (string.IsNullOrEmpty(sClientSearchText) && string.IsNullOrEmpty(sMatterSearchText))
                {
                    bEmptySearch = true;
                    InitializeAdvTreeWorkspaceLocations();                    
                }
                else
                {
                    this.Cursor = Cursors.WaitCursor;
                    if (!string.IsNullOrEmpty(sClientSearchText))
                    {
                        // Everything from the first " <" is dropped, so a value such as "Name
                        // <code>" is searched as "Name". A value without that marker is searched
                        // as typed.
                        int nLength = sClientSearchText.IndexOf(" <", StringComparison.InvariantCulture);
                        if (0 <= nLength)
                        {
                            sClientSearchText = sClientSearchText.Substring(0, nLength);
                        }
                    }

                    if (!string.IsNullOrEmpty(sMatterSearchText))
                    {
                        int nLength = sMatterSearchText.IndexOf(" <", StringComparison.InvariantCulture);
                        if (0 <= nLength)
                        {
                            sMatterSearchText = sMatterSearchText.Substring(0, nLength);
                        }
                    }

                    // The returned task is not awaited, so the finally block below runs before the
                    // results arrive.
                    SearchWorkspaces(sClientSearchText, sMatterSearchText);
                }      
            }
            catch (Exception e)
            {
                // Errors here are logged and also shown to the user in a warning box.
                WProdCloudLog.PublishException(ExceptionType.errNormal, e, "FilingLocationsDialog.buttonFind_click()");
                iwMessageBox.Show(e.Message, LocalizableResources.daldaTiaLabel, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            finally
            {
                // Selection of the first node and sorting are skipped after an empty search;
                // otherwise they apply to whatever nodes the tree holds when this block runs.
                if (!bEmptySearch && advTreeWorkSpaceLocations != null && advTreeWorkSpaceLocations.Nodes != null && advTreeWorkSpaceLocations.Nodes.Count > 0)
                {
                    advTreeWorkSpaceLocations.SelectedNode = advTreeWorkSpaceLocations.Nodes[0];
                    advTreeWorkSpaceLocations.Nodes.Sort();
                }
              
                // The saved currentCursor is restored on every path, including after the wait
                // cursor set for a search.
                this.Cursor = currentCursor;
            }
        }

        /// <summary>
        /// Turns on sorting for every tree column with no direction selected, enables sorting in
        /// the column manager when one exists, and redraws the tree. The search fills call this
        /// after adding their nodes; failures are logged and not rethrown.
        /// </summary>
        public void AddSortingSupport()
        {
            try
            {
                // The loop runs over a copy of the column list made by ToArray.
                foreach (var column in advTreeWorkSpaceLocations.Columns.ToArray())
                {
                    column.SortingEnabled = true;
                    column.SortDirection = EWorkspaceLocationsSortDirection.None;
                }

                if (columnManager != null)
                {
                    columnManager.IsSortingEnabled = true;
                }

                advTreeWorkSpaceLocations.RefreshTree();
            }
            catch (Exception e)
            {
                WProdCloudLog.PublishException(ExceptionType.errNormal, e, "FilingLocationDialog.AddSortingSupport");
            }
        }

        #endregion Private Variables

    }
    #endregion Class FilingLocationsDialog
}
