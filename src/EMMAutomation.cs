/*
 * Exposes the filing add-in to COM callers (the code's own comments name VBA) as an automation
 * object. It has two groups of members. Some read or change state that does not need a dialog: the
 * current explorer's task pane, the suggestion database, and quick filing. The rest forward to a
 * filing-locations dialog held in m_currentDlgObj. That field is set by
 * FireOpenSelectFilingLocation and cleared by FireCloseSelectFilingLocation, so between those two
 * calls the dialog members act on that dialog; outside them they return early with a default
 * value. Location lists go back to the caller as XML strings built by PrepareXmlFromHashtable, and
 * many members swallow exceptions and return defaults instead of throwing across COM.
 */
using DevComponents.DotNetBar.Metro;
using daldaTia.IWInterfaces;
using daldaTia.iwObjects;
using daldaTia.Utilities;
using pelveVioEMMCommon;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using IWFolder = daldaTia.IWInterfaces.IWFolder;


namespace teldeRa
{
    /// <summary>
    /// Registers the class for COM under a fixed CLSID and ProgID. ClassInterfaceType.None means
    /// callers see only IEMMAutomation as the default interface, and events are sourced through
    /// IEMMAutomationEvents. Deriving from StandardOleMarshalObject makes calls from other
    /// apartments go through the standard OLE marshaler, so they reach this object through a proxy
    /// rather than being called directly on the caller's thread.
    /// </summary>
    [Guid("12898505-7C1A-4A2C-85E1-1857575F8228") ]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("teldeRa.EMMAutomation")]
    [ComVisible(true)]
    [ComSourceInterfaces(typeof(IEMMAutomationEvents))]
    [ComDefaultInterface(typeof(IEMMAutomation))]
    public class EMMAutomation : System.Runtime.InteropServices.StandardOleMarshalObject, IEMMAutomation, ISelectFilingLocation
    {
        #region EventHandlerDeclarations
        /// <summary>
        /// The delegate types are hidden from COM; COM clients receive the events below through the
        /// IEMMAutomationEvents source interface, which matches them by event name.
        /// </summary>
        [ComVisible(false)]
        public delegate void OnOpenSelectFilingLocationDialogHandler(object sender);
        
        [ComVisible(false)]
        public delegate void OnCloseSelectFilingLocationDialogHandler(object sender);
        
        [ComVisible(false)]
        public delegate void OnOpenBrowseAndFileDialogHandler(object sender);
        
        [ComVisible(false)]
        public delegate void OnCloseBrowseAndFileDialogHandler(object sender);

        [ComVisible(false)]
        public delegate void OnSearchCompletedHandler(object sender);
        #endregion
        /// <summary>
        /// Every event is raised with this automation object as the sender, not the dialog that
        /// triggered it.
        /// </summary>
        public event OnOpenSelectFilingLocationDialogHandler OnOpenSelectFilingLocationDialog;        
        public event OnCloseSelectFilingLocationDialogHandler OnCloseSelectFilingLocationDialog;
        public event OnOpenBrowseAndFileDialogHandler OnOpenBrowseAndFileDialog;        
        public event OnCloseBrowseAndFileDialogHandler OnCloseBrowseAndFileDialog;

        public event OnSearchCompletedHandler OnSearchCompleted;

        /// <summary>
        /// Holds the dialog that is currently open, or null. Every dialog-facing member checks it
        /// before use, so calls made while no dialog is open are ignored or return a default.
        /// </summary>
        protected IFilingLocationsDialogAutomation m_currentDlgObj;

        /// <summary>
        /// Both titles come from localizable resources, so caption matching in the Fire methods
        /// compares against the text of the current UI language.
        /// </summary>
        private string BrowseAndFileDialogText => daldaTia.Common.Properties.LocalizableResources.labelBrowseAndFile;
        private string SelectLocationsDialogText => daldaTia.Common.Properties.LocalizableResources.DialogTitle;

        public EMMAutomation()
        {
        }
        /// <summary>
        /// This function is used to get the suggestion text of the current explorer's task pane.
        /// </summary>
        /// <returns>string: can be empty string or the suggestion text</returns>
        public string GetHighlightedSuggestion()
        {
            // Starts as an empty string, so a missing task pane or any exception (for example no
            // current explorer) yields "" rather than null.
            string sSuggestionText = "";
            try
            {
                EmmTaskPaneUserControl oEMMTaskPane = ActiveExplorers.CurrentExplorerWrapper.UserControl;
                if (oEMMTaskPane != null)
                    sSuggestionText = oEMMTaskPane.SuggestionText;
            }
            catch { }
            return sSuggestionText;
        }
        public void ignore_user_email_for_suggestions(string emailAddress)
        {
            try
            {
                // Any failure in the suggestion database is swallowed, so the caller gets no sign
                // that the address was not recorded.
                Globals.SuggestionDB.ignore_user_email_for_suggestions(emailAddress);
            }
            catch { }
        }

        public string GetRecentLocations()
        {
            List<Hashtable> htRecentLocations = null;

            // No try block here, so an exception from the suggestion database reaches the COM
            // caller. A null list still produces "<locations></locations>".
            htRecentLocations = Globals.SuggestionDB.GetRecentLocationsEx();
            return PrepareXmlFromHashtable(htRecentLocations);
        }

        public string GetSuggestedLocations()
        {
            Hashtable[] htSuggestedFilingLocations = null;                     
            // Uses the array overload, so when the task pane has no suggestions (null) the result
            // is "" rather than an empty locations element.
            htSuggestedFilingLocations = ActiveExplorers.CurrentExplorerWrapper.UserControl.Suggestions;
            return PrepareXmlFromHashtable(htSuggestedFilingLocations);      
        }

        /**
         * @params: None
         * @brief: Returns list of Suggested Filing Locations for the Current opened MessageWindow 
         * @return: string        
         * **/
        public string GetSuggestedLocationsForCurrentMessageWindow()
        {            
            // A missing inspector or toolbar makes the whole chain null, and the array overload
            // then returns "".
            Hashtable[] htSuggestedFilingLocations = InspectorManager.GetActiveInspectorWrapper()?.EMMToolbar?.Suggestions;
            return PrepareXmlFromHashtable(htSuggestedFilingLocations);           
        }

        /// <summary>
        /// The getter has no try block, so a missing current explorer throws to the caller, while
        /// the setter swallows the same failure and does nothing. Delete, Print and Rename below
        /// follow the same pattern.
        /// </summary>
        public bool Private
        {
            get
            {
                return ActiveExplorers.CurrentExplorerWrapper.Private;
            }
            set
            {
                try
                {
                    ActiveExplorers.CurrentExplorerWrapper.Private = value;
                }
                catch { }
            }
        }

        public bool Delete
        {
            get
            {
                return ActiveExplorers.CurrentExplorerWrapper.Delete;
            }
            set
            {
                try
                {
                    ActiveExplorers.CurrentExplorerWrapper.Delete = value;
                }
                catch { }
            }
        }
        public bool Print
        {
            get
            {
                return ActiveExplorers.CurrentExplorerWrapper.Print;
            }
            set
            {
                try
                {
                    ActiveExplorers.CurrentExplorerWrapper.Print = value;
                }
                catch { }
            }
        }
        public bool Rename
        {
            get
            {
                return ActiveExplorers.CurrentExplorerWrapper.Rename;
            }
            set
            {
                try
                {
                    ActiveExplorers.CurrentExplorerWrapper.Rename = value;
                }
                catch { }
            }
        }

        public void File(object destination)
        {
            try
            {
                var explorer = ActiveExplorers.CurrentExplorerWrapper;
                if (explorer == null)
                    return;
                // With no destination, the task pane's quick-file click handler is invoked
                // directly with null sender and event arguments; otherwise the ribbon files to the
                // given destination.
                if (destination == null)
                {
                    explorer.UserControl.idQuickFile_Click(null, null);
                }
                else
                {
                    RibbonExplorer.Instance.FileToFolder(destination);
                }
            }
            catch { }
        }

        public string Properties()
        {
            string xml = null;
            try
            {
                // Returns null both when no explorer is active and when ShowProperties throws, so
                // callers cannot tell the two cases apart.
                if (ActiveExplorers.CurrentExplorerWrapper == null)
                    return null;

                xml = RibbonExplorer.Instance.ShowProperties(null);
            }
            catch { }
            return xml;
        }
        public void ClearSuggestions()
        {
            try
            {
                // Resets the whole suggestion history, not a single entry; DeleteSelectedLocations
                // also calls this when it receives a null array.
                Globals.SuggestionDB.ResetFullHistory();
            }
            catch (Exception) { }
        }

        /// <summary>
        ///     Use to pass the List of hashtable to the external application to consume it
        /// </summary>
        /// <param name="htParams">List<Hashtable>: each Hashtable contain the location information</param>
        /// <returns>string: the locations as XML</returns>
        protected string PrepareXmlFromHashtable(List<Hashtable> htParams)
        {
            // Builds one location element per non-null entry, with nine child elements in a fixed
            // order. For example, an entry holding only Moniker "M1" gives
            // <location><moniker>M1</moniker><foldername></foldername>… through
            // <database></database></location>. A null list gives "<locations></locations>", and
            // null entries are skipped.
            string xml = string.Empty;

            try
            {
                xml = "<locations>";

                if (htParams != null)
                {
                    StringBuilder sbXml = new StringBuilder(xml);

                    foreach (Hashtable currentEntry in htParams)
                    {
                        if (currentEntry != null)
                        {
                            // A missing key gives null through the ?. operator, and string.Format
                            // prints null as nothing, so absent fields become empty elements
                            // rather than being left out. Values are escaped before insertion so
                            // that markup characters in names do not break the XML.
                            sbXml.Append(string.Format("<location><moniker>{0}</moniker>", currentEntry["Moniker"]?.ToString().XmlEscaped()));
                            sbXml.Append(string.Format("<foldername>{0}</foldername>", currentEntry["FolderName"]?.ToString().XmlEscaped()));
                            sbXml.Append(string.Format("<folderpath>{0}</folderpath>", currentEntry["FolderPath"]?.ToString().XmlEscaped()));
                            sbXml.Append(string.Format("<workspacename>{0}</workspacename>", currentEntry["WorkspaceName"]?.ToString().XmlEscaped()));
                            sbXml.Append(string.Format("<client>{0}</client>", currentEntry["Client"]?.ToString().XmlEscaped()));
                            sbXml.Append(string.Format("<matter>{0}</matter>", currentEntry["Matter"]?.ToString().XmlEscaped()));
                            sbXml.Append(string.Format("<clientDescription>{0}</clientDescription>", currentEntry["ClientDescription"]?.ToString().XmlEscaped()));
                            sbXml.Append(string.Format("<matterDescription>{0}</matterDescription>", currentEntry["MatterDescription"]?.ToString().XmlEscaped()));
                            sbXml.Append(string.Format("<database>{0}</database></location>", currentEntry["Database"]?.ToString().XmlEscaped()));
                        }
                    }
                    xml = sbXml.ToString();
                }
                xml = xml + "</locations>";
            }
            catch { }
            return xml;
        }

        /// <summary>
        /// Unlike the list overload, a null array returns "" instead of
        /// "&lt;locations&gt;&lt;/locations&gt;". A non-null array is copied into a list and
        /// formatted by the list overload.
        /// </summary>
        protected string PrepareXmlFromHashtable(Hashtable[] htParams)
        {
            string xml = string.Empty;

            if (htParams != null)
            {
                try
                {
                    List<Hashtable> l = new List<Hashtable>(htParams);
                    xml = PrepareXmlFromHashtable(l);
                }
                catch { }
            }
            return xml;
        }

        public void SetFilingOptions(bool delete, bool print, bool fileAsPrivate, bool custom, bool docket, bool bRename)
        {
            // Without an open dialog the options are dropped; with one, the full set of six flags
            // replaces any earlier pre-selection and is then applied to the dialog.
            if (m_currentDlgObj == null)
                return;

            SelectedFilingOptions oPreSelectedFilingOptions = new SelectedFilingOptions
            {
                Delete = delete,
                Print = print,
                Private = fileAsPrivate,
                Custom = custom,
                Docket = docket,
                Rename = bRename
            };

            m_currentDlgObj.PreSelectedFilingOptions = oPreSelectedFilingOptions;
            m_currentDlgObj.SetFilingOptions();
        }

        public void GetFilingOptions(ref bool delete, ref bool print, ref bool fileAsPrivate, ref bool custom, ref bool docket, ref bool Rename)
        {
            // When no dialog is open the ref arguments are left exactly as the caller passed them.
            if (m_currentDlgObj == null)
                return;

            // The dialog method takes fileAsPrivate before print, so the arguments are passed in
            // that order and each ref is still filled into the matching parameter of this method.
            m_currentDlgObj.GetSelectedFilingOptions(ref delete, ref fileAsPrivate, ref print, ref custom, ref docket, ref Rename);
        }

        public void SendFile()
        {
            if (m_currentDlgObj == null)
                return;

            m_currentDlgObj.SendFile();
        }

        /// <summary>
        /// Retrieves the folder for the given destination object
        /// </summary>
        /// <param name="destObj">IWObject identifying the folder</param>
        /// <returns>return WFolder without meta data, or null if not valid</returns>
        protected virtual WFolder GetFolderFromString(IWObject destObj)
        {
            WFolder wFolder = null;
            IWFolder folder = null;
            IiClientV2 restClient = null;

            if (destObj != null && !string.IsNullOrEmpty(destObj.ID))
            {
                restClient = ConnectionMgr.GetRestClientByObjectID(destObj);
                if (restClient != null)
                {
                    Log.Debug("GetFolderFromString for " + destObj.ID);
                    string erroMessage = "";
                    restClient.GetFolder(destObj, out folder, ref erroMessage);
                    if (GlobalFunctions.IsValidFolder(ref folder))
                    {
                        wFolder = (WFolder)folder;
                    }
                }
            }
            return wFolder;
        }

        protected virtual FilingLocations GetNewFilingLocations()
        {
            return new FilingLocations();
        }

        protected virtual IiClientV2 GetRestClientFromObjectID(IWObject destObj)
        {
            return ConnectionMgr.GetRestClientByObjectID(destObj);
        }

        /// <summary>
        /// Resolves a folder ID through the REST client that serves it. It then fetches the
        /// folder's workspace using the folder's database and workspace ID and copies that
        /// workspace's metadata onto the folder, so, unlike GetFolderFromString, the result carries
        /// workspace metadata. Exceptions are logged. If GetWorkspace or CopyMetaDataFrom throws
        /// after the folder was assigned, that folder is still returned, without metadata.
        /// </summary>
        private WFolder GetFolderFromId(string strFolderID)
        {
            WFolder folder = null;
            try
            {
                IWFolder o;
                if (!string.IsNullOrEmpty(strFolderID))
                {
                    IiClientV2 restClient = ConnectionMgr.GetRestClientByObjectID(strFolderID);
                    if (restClient != null)
                    {
                        Log.Debug("GetFolderFromId - " + strFolderID);
                        string erroMessage = "";
                        restClient.GetFolder(new WObject(null, strFolderID), out o, ref erroMessage);
                        if (GlobalFunctions.IsValidFolder(ref o))
                        {
                            folder = (WFolder)o;
                            string message = null;
                            restClient.GetWorkspace(new WObject(folder.Database, folder.GetWorkspaceID()), out IWWorkspace s, ref message);
                            folder.CopyMetaDataFrom(s);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.ERROR, ex, "GetFolderFromId");
            }
            return folder;
        }

        /// <summary>
        /// Files to multiple locations
        /// </summary>
        /// <param name="destinations"></param>
        public void SendFileWithDestinationMultiple(Object[] destinations)
        {
            // Nothing happens without an open dialog or with a null array. Each element is either
            // a WFolder used as is or a string; elements of any other type are ignored.
            if (m_currentDlgObj == null || destinations == null)
                return;

            FilingLocations oSelectedLocations = new FilingLocations();

            foreach (Object destination in destinations)
            {
                WFolder wFolder = null;

                // In off-site mode a WFolder element is still collected here, but the block after
                // the loop does not apply the collected list in that mode, so such folders are not
                // filed.
                if (destination is WFolder)
                {
                    wFolder = destination as WFolder;
                }
                else
                {
                    //Second check for string as destination
                    string strFolderID = destination as string;
                    if (strFolderID != null)
                    {
                        // Off-site, the string is treated as a moniker and looked up among current
                        // suggestions and recent locations instead of through the REST service.
                        // When no match is found, a null TagItems is passed on.
                        if (m_currentDlgObj.IsOffSite)
                        {
                            TagItems tagItem = GetTagItems(strFolderID);
                            m_currentDlgObj.AddToOfflineLocations(tagItem);
                        }
                        else
                            wFolder = GetFolderFromId(strFolderID);
                    }
                }

                if (wFolder != null)
                    oSelectedLocations.Add(wFolder);
            }

            //Now activate File button and click it
            try
            {
                // Only online mode hands the resolved folders to the dialog as pre-selected
                // locations; off-site mode relies on the offline locations added in the loop.
                if (!m_currentDlgObj.IsOffSite)
                {
                    m_currentDlgObj.PreSelectedFilingLocations = oSelectedLocations;
                    m_currentDlgObj.AddPreSelectedLocations(false);
                }

                // The File button is forced on and SendFile runs even when no destination
                // resolved, leaving the outcome to the dialog's current selection.
                m_currentDlgObj.AlwaysEnableFileButton = true;
                m_currentDlgObj.SendFile();
            }
            catch { }
        }
        /// <summary>
        /// To delete the locations of the suggested locations (but not for recent locations)
        /// </summary>
        /// <param name="locations">Array of locations (monikers)</param>
        public void DeleteSelectedLocations(object[] locations)
        {
            // With no open dialog nothing is deleted, not even for a null array. A null array
            // clears the whole suggestion history, while a non-null array passes only its string
            // elements (monikers) to the dialog and skips the others.
            if (m_currentDlgObj == null) 
                return;
            try
            {
                if (locations == null)
                {
                    ClearSuggestions();
                    return;
                }

                List<String> oLocList = new List<String>();

                foreach (object loc in locations)
                    if (loc is string)
                        oLocList.Add(loc as string);
                
                m_currentDlgObj.DeleteSelectedLocations(oLocList);
            }
            catch { }
        }

        /// <summary>
        /// Looks up a moniker first in the open dialog's filing suggestions and then in the
        /// database's recent locations. The first match wins, so a suggestion shadows a recent
        /// location that has the same moniker, and null is returned when neither list contains it.
        /// </summary>
        private TagItems GetTagItems(string sMoniker)
        {
            TagItems tagItems = null;
            Hashtable[] suggestions = m_currentDlgObj?.GetFilingSuggestions();
            if (suggestions != null)
            {
                for (int i = 0; i < suggestions?.Length; i++)
                {
                    Hashtable suggestion = suggestions[i];
                    if (suggestion != null)
                    {
                        // Matching is an exact, case-sensitive string comparison of the stored
                        // moniker with sMoniker.
                        if (suggestion.Contains(CONSTANTS.Moniker) && suggestion[CONSTANTS.Moniker].ToString() == sMoniker)
                        {
                            tagItems = new TagItems(new HashTableParser(suggestion));
                            return tagItems;
                        }
                    }
                }
            }
            // Both the database and its result may be null; the null-conditional Count then makes
            // the comparison false, so the loop does not run.
            List<Hashtable> recentLocations = Globals.SuggestionDB?.GetRecentLocationsEx();
            for (var i = 0; i < recentLocations?.Count; i++)
            {
                var recentLocation = recentLocations[i];
                if (recentLocation is Hashtable recentLocationHash && recentLocation != null && recentLocation.Contains(CONSTANTS.Moniker) && recentLocation[CONSTANTS.Moniker].ToString() == sMoniker)
                {
                    tagItems = new TagItems(new HashTableParser(recentLocationHash));
                    return tagItems;
                }
            }
            return tagItems;
        }

        public void SendFileWithDestination(Object destination)
        {
            if (m_currentDlgObj == null)
                return;

            WFolder wFolder = null;

            // Unlike the multiple-destination version, a WFolder passed here is applied as a
            // pre-selected location even in off-site mode, because the block below does not check
            // IsOffSite. This resolution step is outside the try, so an exception from GetTagItems
            // reaches the caller.
            if (destination is WFolder)
                wFolder = destination as WFolder;
            else
            {
                //Second check for string as destination
                string strFolderID = destination as string;
                if (strFolderID != null)
                {
                    if (m_currentDlgObj.IsOffSite)
                    {
                        TagItems tagItem = GetTagItems(strFolderID);
                        m_currentDlgObj.AddToOfflineLocations(tagItem);
                    }
                    else
                        wFolder = GetFolderFromId(strFolderID);
                }
            }
            try
            {
                FilingLocations oSelectedLocations = new FilingLocations(); ;
                if (wFolder != null)
                {
                    oSelectedLocations.Add(wFolder);
                    m_currentDlgObj.PreSelectedFilingLocations = oSelectedLocations;
                    m_currentDlgObj.AddPreSelectedLocations(false);
                }
                // As in the multiple version, the File button is forced on and SendFile is clicked
                // whether or not a folder was resolved.
                m_currentDlgObj.AlwaysEnableFileButton = true;
                m_currentDlgObj.SendFile();
            }
            catch { }
        }

        /// <summary>
        /// SendOnly, Cancel and Browse each forward one action to the open dialog and do nothing
        /// when no dialog is open.
        /// </summary>
        public void SendOnly()
        {
            if (m_currentDlgObj == null)
                return;

            m_currentDlgObj.SendOnly();
        }

        public void Cancel()
        {
            if (m_currentDlgObj == null)
                return;

            m_currentDlgObj.Cancel();
        }
		
        public void Browse()
        {
            if (m_currentDlgObj == null)
                return;

            m_currentDlgObj.ClickOnBrowse();
        }

        /// <summary>
        /// The search database is set on the shared search box control before the search starts, so
        /// the search targets it. The result is the dialog's tree items joined with "; ", for
        /// example items "A" and "B" give "A; B", read right after RunWorkspaceSearch returns.
        /// IsSearchRunning and GetResultList can be used to read the list again later.
        /// </summary>
        public string RunWorkspaceSearch(string workspaceName, string selectedDatabase)
        {
            if (m_currentDlgObj == null)
                return "";

            SendAndFileSearchBoxControl.SetSearchDatabase(selectedDatabase);
            m_currentDlgObj.RunWorkspaceSearch(workspaceName);
            return string.Join("; ", m_currentDlgObj.GetTreeItemsList());
        }

        public bool IsSearchRunning()
        {
            // Reports false when no dialog is open, which the caller cannot tell apart from a
            // finished search.
            return m_currentDlgObj?.IsSearchInProgress ?? false;
        }

        public string GetResultList()
        {
            // Returns "" without a dialog, whereas GetResultsTable returns null in the same case.
            if (m_currentDlgObj == null)
                return "";

            return string.Join("; ", m_currentDlgObj.GetTreeItemsList());
        }

        public string GetResultsTable()
        {
            return m_currentDlgObj?.GetTreeContentsAsXML();
        }

        public string RunFolderSearch(string folderName, string selectedDatabase)
        {
            if (m_currentDlgObj == null)
                return "";

            SendAndFileSearchBoxControl.SetSearchDatabase(selectedDatabase);
            m_currentDlgObj.RunFolderSearch(folderName);
            return string.Join("; ", m_currentDlgObj.GetTreeItemsList());
        }

        /// <summary>
        /// Reads the same database list as GetRecentLocations, but returns null unless a dialog is
        /// open.
        /// </summary>
        public string GetRecentLocationsEx()
        {
            if (m_currentDlgObj == null)
                return null;

            List<Hashtable> htRecentLocations = null;

            htRecentLocations = Globals.SuggestionDB.GetRecentLocationsEx();
            return PrepareXmlFromHashtable(htRecentLocations);
        }

        public string GetSuggestedLocationsEx()
        {
            List<Hashtable> htSuggestedFilingLocations = null;
            if (m_currentDlgObj == null)
                return null;

            // A null suggestion array becomes an empty list, so the result is
            // "<locations></locations>". In the same case GetSuggestedLocations, which uses the
            // array overload, returns "".
            Hashtable[] vFilingSuggestions = m_currentDlgObj.GetFilingSuggestions();

            htSuggestedFilingLocations = vFilingSuggestions != null ? new List<Hashtable>(vFilingSuggestions) : new List<Hashtable>();
            return PrepareXmlFromHashtable(htSuggestedFilingLocations);
        }

        /// <summary>
        /// AddColumn takes an attribute ID, while RemoveColumn and MoveColumn take column
        /// positions. All three are silently ignored when no dialog is open.
        /// </summary>
        public void AddColumn(int attributeID)
        {
            m_currentDlgObj?.AddColumn(attributeID);
        }

        public void RemoveColumn(int index)
        {
            m_currentDlgObj?.RemoveColumn(index);
        }

        public void MoveColumn(int originalIndex, int newIndex)
        {
            m_currentDlgObj?.MoveColumn(originalIndex, newIndex);
        }

        /// <summary>
        ///   Fires OpenSelectFilingLocation event
        /// </summary>
        /// <param name="sender"> Object - the filing locations dialog that is opened </param>
        public bool FireOpenSelectFilingLocation(object sender)
        {
            // Returns true only when the caption matches one of the two localized titles and the
            // matching event was raised; the browse-and-file title is checked first. If sender
            // does not implement IFilingLocationsDialogAutomation, the cast throws before the
            // field is assigned, so the previous dialog stays current and false is returned.
            bool bVal = false;
            try
            {
                // The dialog passed in becomes the target of every later dialog call on this
                // object, even when its caption matches neither known title and no event is
                // raised, until the dialog closes.
                m_currentDlgObj = (IFilingLocationsDialogAutomation)sender;
                if (m_currentDlgObj.GetDlgCaption() == BrowseAndFileDialogText)
                {
                    OnOpenBrowseAndFileDialog?.Invoke(this);
                    bVal = true;
                }
                else if (m_currentDlgObj.GetDlgCaption() == SelectLocationsDialogText)
                {
                    OnOpenSelectFilingLocationDialog?.Invoke(this);
                    bVal = true;
                }
            }
            catch { }
            return bVal;
        }

        /// <summary>
        ///   Fires CloseSelectFilingLocation event
        /// </summary>
        /// <param name="sender"> Object - the filing locations dialog that is closed </param>
        public void FireCloseSelectFilingLocation(object sender)
        {
            try
            {              
                // Uses the stored dialog rather than sender. The two checks are separate ifs, so a
                // caption equal to both titles would raise both events. If no dialog is stored,
                // the null reference is caught and no event is raised.
                if (m_currentDlgObj.GetDlgCaption() == BrowseAndFileDialogText)
                {
                    OnCloseBrowseAndFileDialog?.Invoke(this);
                }
                if (m_currentDlgObj.GetDlgCaption() == SelectLocationsDialogText)
                {
                    OnCloseSelectFilingLocationDialog?.Invoke(this);
                }
                // Clearing the field ends the period in which dialog-facing calls act; any later
                // call returns early until the next open.
                m_currentDlgObj = null;
            }
            catch { }
        }

        /// <summary>
        /// The sender argument is not used. Handler exceptions are swallowed so that they do not
        /// reach the code that reported the search.
        /// </summary>
        public void FireOnSearchCompleted(object sender)
        {
            try
            {
                OnSearchCompleted?.Invoke(this);
            }
            catch { }
        }

        public bool AddToFilingSuggestions(Object[] destinations, bool bPrivate, Object[] sMailEntryIDs)
        {
            bool bRetVal = false;
            try
            {
                // Both arrays must be non-null and non-empty; otherwise the method returns false
                // without touching Outlook or the database.
                if ((destinations == null) || (destinations.Length == 0) || (sMailEntryIDs == null) || (sMailEntryIDs.Length == 0))
                    return bRetVal;

                List<LocationInfo> oLocations = new List<LocationInfo>(10);

                // The foreach casts each element to string, so a non-string destination throws,
                // and the outer catch logs it and returns false.
                foreach (string strDestinationId in destinations)
                {
                    WFolder wFolder = null;
                    // Destinations resolve through GetFolderFromId, so they carry workspace
                    // metadata; IDs that do not resolve are skipped.
                    wFolder = GetFolderFromId(strDestinationId);

                    if (wFolder != null)
                    {
                        LocationInfo oLocationInfo = new LocationInfo(wFolder);
                        oLocations.Add(oLocationInfo);
                    }
                }

                //If there is no folders to add, return with false value
                if (oLocations.Count == 0)
                    return bRetVal;

                Microsoft.Office.Interop.Outlook.Application oOutlookApp = OutlookApplication.Instance;
                if (oOutlookApp != null)
                {
                    // Entry IDs are resolved through the MAPI namespace of the running Outlook
                    // instance. If no instance is available the method returns false even though
                    // folders were found.
                    Microsoft.Office.Interop.Outlook.NameSpace oNamespace = oOutlookApp.GetNamespace("MAPI");

                    foreach (string strEntryId in sMailEntryIDs)
                    {
                        try
                        {
                            if (string.IsNullOrEmpty(strEntryId)) continue;

                            var oMeeting = oNamespace.GetItemFromID(strEntryId, null);
                            // Only mail items get suggestions; other items such as calendar items are skipped.

                            if (oMeeting is Microsoft.Office.Interop.Outlook.MailItem)
                            {
                                Microsoft.Office.Interop.Outlook.MailItem objMailItem = oMeeting as Microsoft.Office.Interop.Outlook.MailItem;
                                if (objMailItem != null)
                                {
                                    Globals.SuggestionDB?.AddToFilingSuggestions(oLocations, objMailItem, bPrivate);
                                }
                                // Returns true once any entry ID resolves to a mail item, even
                                // when the suggestion database is null and nothing was stored. For
                                // example, with IDs "", an appointment and a mail item, the first
                                // two are skipped and the result is true.
                                bRetVal = true;
                            }
                        }
                        // Since this method is called from VBA code running in message class events,
                        // an item may fail to be processed; the failure is logged and the next item is processed.
                        catch (Exception exInner)
                        {
                            daldaTia.Utilities.Log.Error("Exception when processing EntryID = " + strEntryId);
                            WProdCloudLog.PublishException(ExceptionType.ERROR, exInner, "AddToFilingSuggestions1");
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.ERROR, ex, "AddToFilingSuggestions");
            }
            return bRetVal;
        }

        public int GetButtonState(string id)
        {
            // Returns 0 when no dialog is open, the same value the dialog may return for a real
            // state, so 0 alone does not prove that a dialog exists.
            return m_currentDlgObj?.GetButtonState(id) ?? 0;
        }
    }
}
