/*
 * Exposes the add-in's Outlook commands to COM callers as an automation object. Each method finds
 * the current Outlook explorer, inspector or task pane and forwards the call to ribbon, task-pane
 * or helper code. Folder-based methods take an Outlook entry ID, turn it into a folder through one
 * shared lookup, and act only when it resolves. Query methods return JSON or plain strings built
 * from the active pane or the server. They return null, an empty string or false when there is no
 * active window, item or connection.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using daldaTia.iwCommands;
using daldaTia.iwObjects;
using Newtonsoft.Json.Linq;
using Microsoft.Office.Core;
using Outlook = Microsoft.Office.Interop.Outlook;
using pelveVioEMMCommon;
using pelveVioEMMCommon.iwWQM;
using daldaTia.Utilities;
using daldaTia.IWInterfaces;
using teldeRa.Properties;
using Newtonsoft.Json;

namespace teldeRa
{
    /// <summary>
    /// Registered for COM under this GUID and ProgId; with ClassInterfaceType.None, only
    /// IEMMUIAutomation is exposed. Deriving from StandardOleMarshalObject makes the object use
    /// standard OLE marshaling instead of the free-threaded marshaler, so calls from other
    /// apartments are marshaled to the thread that created it.
    /// </summary>
    [Guid("0A98694F-18B5-48FF-9AFD-88E9D5383A6F")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IEMMUIAutomation))]
    [ProgId("teldeRa.EMMUIAutomation")]
    public class EMMUIAutomation : StandardOleMarshalObject, IEMMUIAutomation
    {
        public EMMUIAutomation() { }

        /// <summary>
        /// Stores the add-in in the shared Globals field, replacing any earlier value.
        /// </summary>
        public void SetMyThisAddin(MyThisAddIn addin)
        {
            Globals.MyThisAddIn = addin;
        }

        public void ConnectHost()
        {
            RibbonExplorer.Instance.OnActionConnectServerMain(null);
        }

        /// <summary>
        /// Returns a JSON object describing how the selected item was filed, or null. It opens the
        /// properties view first, then reads filing info from the current explorer wrapper and
        /// loads the document from the current server. A null at any step gives null, as does any
        /// exception, such as a missing sender or recipient value whose ToString call throws.
        /// </summary>
        public string ShowFilingDetails()
        {
            try
            {
                var wrapper = ActiveExplorers.CurrentExplorerWrapper;
                if (wrapper == null) return null;
                RibbonExplorer.Instance.ShowProperties(null);
                    var filingInfo = wrapper.GetFilingInfo();
                    if (filingInfo == null) return null;

                // The stored document ID is converted before lookup, while the JSON still reports
                // the unconverted m_docid under doc_id.
                var docId = GlobalFunctions.ConvertDocId(filingInfo.m_docid);
                var doc = GetDocumentInfo(new WObject(null, docId));
                
                if (doc != null)
                {
                    dynamic responseData = new JObject
                    {
                        ["filed_by"] = doc.Author,
                        ["filing_date"] = filingInfo.m_filingDate,
                        ["default_security"] = doc.DefaultSecurity,
                        ["filing_location"] = filingInfo.m_filingfolder,
                        ["doc_id"] = filingInfo.m_docid,
                        ["class"] = doc.Class,
                        ["sender"] = (doc.GetAttributeValueByID(WSProfileAttributeID.wspidSender)).ToString(),
                        ["to"] = (doc.GetAttributeValueByID(WSProfileAttributeID.wspidTo)).ToString(),
                        ["sent_date"] = doc.FileCreateDate,
                        ["file_size"] = doc.Size
                    };

                    // Comment is the only optional field; when absent it is written as an empty
                    // string, so the key is always present.
                    var comment = doc.GetAttributeValueByID(WSProfileAttributeID.wspidComment)?.ToString();
                    if (comment != null)
                    {
                        responseData["comment"] = comment;
                    }
                    else
                    {
                        responseData["comment"] = "";
                    }
                    return responseData.ToString();
                }
            }
            catch { }

            return null;
        }

        /// <summary>
        /// Runs an online-objects request for one document on the current server, passing the
        /// object both as the selected document and in the context items. Returns the first
        /// returned object if it is an IWDocument, and null otherwise, including when nothing comes
        /// back.
        /// </summary>
        private IWDocument GetDocumentInfo(IWObject wObj)
        {
            WContextItems contextItems = new WContextItems
            {
                { Constants.Const_daldaTia_SelectedWObject, wObj }
            };

            WRequestOnlineObjectsCmd requestOnlineObjectsCmd = new WRequestOnlineObjectsCmd
            {
                BrowseObjectType = IWEnumBrowseObjectType.BE_DOCUMENT,
                SelectedDoc = wObj,
                daldaTiaServer = ConnectionMgr.CurrentServer,
                ContextItems = contextItems
            };
            requestOnlineObjectsCmd.Execute();

            if (requestOnlineObjectsCmd.ReturnedObjects?.Count > 0)
            {
                return requestOnlineObjectsCmd.ReturnedObjects.Item(0) as IWDocument;
            }

            return null;
        }

        public void ChangeDaldaTiaView()
        {
            RibbonExplorer.Instance.OnChangeViewButton(null);
        }
        public void ShowHideEMToolbar()
        {
            RibbonExplorer.Instance.OnShowHideButton(null);
        }

        public void ShowAbout()
        {
            RibbonExplorer.Instance.OnAboutButton(null);
        }

        public void ShowHelp()
        {
            RibbonExplorer.Instance.OnHelpButton(null);
        }

        public void ShowDaldaTiaWork()
        {
            RibbonExplorer.Instance.ShowWorkPane(null);
        }

        public void ShowSaveAttachmentsInEMToolbar()
        {
            RibbonExplorer.Instance.GetEmmTaskPane(null).ShowSaveAttachmentMenu();
        }

        public string GetAttachments()
        {
            return RibbonExplorer.Instance.GetAttachments();
        }

        public void SelectAllAttachments()
        {
            RibbonExplorer.Instance.OnActionSelectAllAttachments(null);
        }

        /// <summary>
        /// The attachment name travels to the ribbon handler as the Tag of a MockRibbonControl;
        /// SaveAttachmentNewVersion does the same for the new-version handler.
        /// </summary>
        public void SaveAttachmentNewDocument(string attachmentName)
        {
            var mockControl = new MockRibbonControl() { Tag = attachmentName };
            RibbonExplorer.Instance.OnActionSaveAsDocument(mockControl);
        }

        public void SaveAttachmentNewVersion(string attachmentName)
        {
            var mockControl = new MockRibbonControl() { Tag = attachmentName };
            RibbonExplorer.Instance.OnActionSaveAsNewVersion(mockControl);
        }

        public void ShowBrowseAndFile()
        {
            RibbonExplorer.Instance.GetEmmTaskPane(null).BrowseSelectOrFile();
        }

        public void Ribbon_ShowBrowseAndFile()
        {
            CallBrowseAndFile("Ribbon Bar Browse And File Triggered");
        }

        /// <summary>
        /// Does nothing when no RibbonExplorer instance exists; RightClick_FileSelectedEmails makes
        /// the same call.
        /// </summary>
        public void Ribbon_FileSelectedEmailsUsingRibbon(string sMoniker)
        {
            RibbonExplorer.Instance?.FileSelectedEmailsUsingRibbon(sMoniker);
        }

        public void RightClick_ShowBrowseAndFile()
        {
            CallBrowseAndFile("Right Click Browse And File");
        }

        public void RightClick_FileSelectedEmails(string sMoniker)
        {
            RibbonExplorer.Instance?.FileSelectedEmailsUsingRibbon(sMoniker);
        }

        /// <summary>
        /// Gathers the current task pane, the active explorer and its selected item, then opens the
        /// browse-and-file dialog with eEventID as the trigger label, for example "Right Click
        /// Browse And File". Does nothing without a RibbonExplorer instance. The explorer is null
        /// when no Outlook application instance exists.
        /// </summary>
        protected void CallBrowseAndFile(string eEventID)
        {
            var ribbonExplorer = RibbonExplorer.Instance;
            if (ribbonExplorer != null)
            {
                var emmActionPane = ribbonExplorer.GetEmmTaskPane(null);
                var activeExplorer = OutlookApplication.Instance?.ActiveExplorer();
                OutlookItem item = ExplorerWrapper.GetCurrentSelectedItem(activeExplorer);
                ribbonExplorer.ShowBrowseAndFileDialog(activeExplorer, item, emmActionPane, eEventID);
            }
        }
        public void QuickFile()
        {
            RibbonExplorer.Instance.GetEmmTaskPane(null).idQuickFile_Click(null, null);
        }

        /// <summary>
        /// Points the File-To controls at one server folder. It uses the open mail inspector's pane
        /// if there is one, and the active explorer's pane otherwise; with neither, it returns
        /// false. Returns true only after the folder is found on the server and its path is
        /// resolved.
        /// </summary>
        public bool SetFilingLocation(string destinationFolderId)
        {
            var app = OutlookApplication.Instance;
            var activeExplorer = app.ActiveExplorer();
            var activeInspectorer = app.ActiveInspector();

            EmmTaskPaneUserControl emmActionPane = null;
            if (activeInspectorer != null && activeInspectorer.CurrentItem is Outlook.MailItem)
            {
                emmActionPane = InspectorManager.GetMailItemWrapper(activeInspectorer.CurrentItem as Outlook.MailItem).UserControl;
            }
            if (activeExplorer != null && emmActionPane == null)
            {
                emmActionPane = ActiveExplorers.GetExplorerWrapper(activeExplorer).UserControl;
            }

            if (emmActionPane == null)
                return false;

            // The suggestion is set before the server lookup, so it stays applied even when a
            // later check returns false.
            var suggests = new Hashtable { { CONSTANTS.Moniker, destinationFolderId } };
            emmActionPane.SetSuggestions(suggests, new[] { suggests });

            var restClient = ConnectionMgr.GetRestClientByObjectID(destinationFolderId);
            if (restClient == null)
                return false;
            string err = "";
            restClient.GetFolder(new WObject(null, destinationFolderId), out IWFolder folder, ref err);

            if (folder == null)
                return false;

            // A status of -1 from the path lookup is treated as failure.
            int retStat = new RESTObjectCache().GetFolderPath(restClient, folder, out string path, out _);

            if (retStat == -1)
                return false;

            // Checks File-To, shows the path, and replaces any offline folder choices with this
            // single online folder.
            emmActionPane.CheckFileToCheckBox();
            emmActionPane.SetFilingLocation(path);
            emmActionPane.m_oSelectedOfflineFolders.Clear();
            emmActionPane.SelectedFolders.Add(folder as WFolder);
            return true;
        }

        public string GetRecentFilingLocations()
        {
            return RibbonExplorer.Instance.GetEmmTaskPane(null).GetRecentLocations();
        }

        public string GetSuggestedFilingLocations()
        {
            return RibbonExplorer.Instance.GetEmmTaskPane(null).GetSuggestedLocations(true);
        }

        /// <summary>
        /// Files the active explorer's selection as mail into the given folder. Returns silently
        /// when there is no application, no active explorer or nothing selected.
        /// </summary>
        public void FileSelectedEmailToFolder(string destinationFolderId)
        {
            var ribbonExplorer = RibbonExplorer.Instance;
            var app = OutlookApplication.Instance;
            if (app == null)
                return;
            var explorer = app.ActiveExplorer();
            if (explorer == null)
                return;
            if (explorer.Selection.Count == 0) return;

			ribbonExplorer.FileToFolder(destinationFolderId, WSTypes.MAIL);
        }

        public void InsertDaldaTiaAttachment()
        {
            RibbonExplorer.Instance.OnInsertButton(null);
        }

        public void UnDockDaldaTiaWork()
        {
            ExplorerWrapper.ToggleCurrentExplorerWorkPaneDockedState();
        }

        public void DockDaldaTiaWork()
        {
            ExplorerWrapper.ToggleCurrentExplorerWorkPaneDockedState();
        }

        public bool IsWorkPaneDocked()
        {
            // False when there is no current explorer wrapper.
            return ActiveExplorers.CurrentExplorerWrapper?.WorkPaneMgr.IsWorkPaneDocked() ?? false;
        }

        /// <summary>
        /// Attaches server items through the work pane's message channel, one message per ID.
        /// sAttachOption is matched case-insensitively: "file" sets ctrlKey only, "both" sets
        /// ctrlKey and shiftKey, and anything else leaves both false. Nothing is sent when the work
        /// pane manager does not support automation.
        /// </summary>
        public void AttachDaldatiaItems(object[] attachmentIds, string sAttachOption)
        {
            var optionFile = (sAttachOption.ToLowerInvariant() == "file" || sAttachOption.ToLowerInvariant() == "both");
            var optionShortcut = (sAttachOption.ToLowerInvariant() == "both");

            if (ActiveExplorers.CurrentExplorerWrapper?.WorkPaneMgr is IWorkPaneMgrAutomation client)
            {
                foreach (string attachmentId in attachmentIds)
                {
                    // Each ID must contain '!', and the text before the first '!' is the database;
                    // for example, "DB!123" gives "DB". An ID without '!' makes Substring throw.
                    var dash = attachmentId.IndexOf('!');
                    var database = attachmentId.Substring(0, dash);

                    dynamic item = new JObject
                    {
                        { "id", attachmentId },
                        { "database", database }
                    };

                    var items = new JArray(item);

                    dynamic data = new JObject
                    {
                        { "items", items },
                        { "ctrlKey", optionFile },
                        { "shiftKey", optionShortcut }
                    };

                    dynamic command = new JObject
                    {
                        { "data", data },
                        { "type", "attach_items"}
                    };

                    // Before each send, the static flag is set and the last tick count is stored
                    // in milliseconds. DateTime ticks are 100 ns, so dividing by 10000 turns
                    // 10,000,000 ticks (one second) into 1000.
                    MailItemWrapper.s_ActivateDeactivateFlag = true;
                    MailItemWrapper.m_lLastTickcount = DateTime.Now.Ticks / 10000;
                    client.SendMessage(command.ToString());
                }
            }
        }

        /// <summary>
        /// Links the Outlook folder with this entry ID and throws when the ID resolves to no
        /// folder. RemoveLinkFolder and ViewLinkFolder follow the same pattern.
        /// </summary>
        public void CreateLinkFolder(string entryID)
        {
            Outlook.Folder outlookFolder = GetOutlookFolderFromEntryID(entryID);
            if (outlookFolder == null) throw new ArgumentNullException("outlool folder ("+entryID+") cannot be found");

            RibbonExplorer.Instance.OnLinkFilingFolderEx(null, outlookFolder);
        }

        public void RemoveLinkFolder(string entryID)
        {
            Outlook.Folder outlookFolder = GetOutlookFolderFromEntryID(entryID);
            if (outlookFolder == null) throw new ArgumentNullException("outlool folder (" + entryID + ") cannot be found");

            GlobalFunctions.DeleteFilingFolder(outlookFolder);
        }

        public void ViewLinkFolder(string entryID)
        {
            Outlook.Folder outlookFolder = GetOutlookFolderFromEntryID(entryID);
            if (outlookFolder == null) throw new ArgumentNullException("outlool folder (" + entryID + ") cannot be found");

            GlobalFunctions.EditFilingFolder(outlookFolder);
        }

        /// <summary>
        /// Shared lookup for the entry-ID methods. Throws ArgumentNullException for a null or empty
        /// ID. Returns null when no application instance exists or the item found is not an Outlook
        /// Folder.
        /// </summary>
        private Outlook.Folder GetOutlookFolderFromEntryID(string entryID)
        {
            if (string.IsNullOrEmpty(entryID))
            {
                throw new ArgumentNullException("entryID", "entry id cannot be null or empty!");
            }

            var app = OutlookApplication.Instance;
            return app?.Session.GetFolderFromID(entryID, Type.Missing) as Outlook.Folder;
        }

        /// <summary>
        /// Unlike the copy, move, edit and retry handlers, which do nothing when the folder is not
        /// found, this one throws ArgumentException.
        /// </summary>
        public void OnGoToLinkedFolder(string entryID)
        {
            var outlookFolder = GetOutlookFolderFromEntryID(entryID);
            if (outlookFolder != null)
            {
                RibbonExplorer.Instance.OnGotodaldaTiaFolder(null, outlookFolder);
            }
            else
            {
                throw new ArgumentException("Outlook Folder entry id cannot be found", "entryID");
            }
        }

        public string GetWorkPaneURL()
        {
            // Returns an empty string when there is no explorer wrapper, work pane manager or URL.
            return ActiveExplorers.CurrentExplorerWrapper?.WorkPaneMgr?.GetWorkPaneUrl() ?? "";
        }

        public void OnCopyFolder(string sFolderEntryID)
        {
            var outlookFolder = GetOutlookFolderFromEntryID(sFolderEntryID);
            if (outlookFolder != null)
            {
                RibbonExplorer.Instance.OnFolderCopyMove(null, true, outlookFolder);
            }
        }

        public void OnMoveFolder(string sFolderEntryID)
        {
            var outlookFolder = GetOutlookFolderFromEntryID(sFolderEntryID);
            if (outlookFolder != null)
            {
                RibbonExplorer.Instance.OnFolderCopyMove(null, false, outlookFolder);
            }
        }

        /// <summary>
        /// Searches run through the explorer's or inspector's toolbar; each does nothing when its
        /// window or toolbar is missing.
        /// </summary>
        public void DoExplorerWorkspaceSearch(string sQuery, string sDatabase, string sLanguage)
        {
            ActiveExplorers.CurrentExplorerWrapper?.EMMToolbar?.DoWorkspaceSearch(sQuery, sDatabase, sLanguage);
        }

        public void DoInspectorWorkspaceSearch(string sQuery, string sDatabase, string sLanguage)
        {
            InspectorManager.GetActiveInspectorWrapper()?.EMMToolbar?.DoWorkspaceSearch(sQuery, sDatabase, sLanguage);
        }

        public void RunInboxAndSentItemsFiler()
        {
            WcsNotify.InboxAndSentItemsFilerRequest();
        }

        public void RunOfflineRequests()
        {
            OfflineFilingHandler.StartOfflineRequests(0, true, false);
        }

        public void RunMappedFolderProcess(string sFolderEntryID)
        {
            var outlookFolder = GetOutlookFolderFromEntryID(sFolderEntryID);
            if (outlookFolder != null)
            {
                OutlookFolderSubscriptions.SendDirtyFolderNotification(outlookFolder);
            }
        }

        public void OnEditLinkedFolder(string sFolderEntryID)
        {
            var outlookFolder = GetOutlookFolderFromEntryID(sFolderEntryID);
            if (outlookFolder != null)
            {
                RibbonExplorer.Instance.OnEditFilingFolder(null, outlookFolder);
            }
        }

        public void ShowSearchResultsDialog()
        {
            RibbonExplorer.Instance.GetEmmTaskPane(null)?.ShowSearchResultsDialog();
        }

        public void ShowFilingErrors()
        {
            RibbonExplorer.Instance.OnShowFilingErrors(null);
        }

        public string GetFilingLocationsXml(object oSelection)
        {
            return FilingLocationsMenu.GetLocationsXml(oSelection);
        }

        public void OnFolderRetryFiling(string sFolderEntryID)
        {
            Outlook.Folder outlookFolder = GetOutlookFolderFromEntryID(sFolderEntryID);
            if (outlookFolder != null)
            {
                RibbonExplorer.Instance.OnFolderRetry(null, outlookFolder);
            }
        }

        /// <summary>
        /// Sets and saves the message class on each selected mail item, skipping other item types.
        /// Any exception ends the loop silently, so items already saved keep the new class.
        /// </summary>
        public void SetMessageClass(string sMessageClass)
        {
            try
            {
                var ae = OutlookApplication.Instance?.ActiveExplorer();
                Outlook.Selection selections = ae?.Selection;
                if (selections != null)
                {
                    foreach (var item in selections)
                    {
                        var selectedMail = item as Outlook.MailItem;
                        if (selectedMail != null)
                        {
                            selectedMail.MessageClass = sMessageClass;
                            selectedMail.Save();
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// False when no inspector is active or it has no toolbar.
        /// </summary>
        public bool FileToChecked()
        {
            var activeInspector = InspectorManager.GetActiveInspectorWrapper();
            if (activeInspector == null)
                return false;
            var emmControl = activeInspector.EMMToolbar;
            return emmControl != null && emmControl.FileToChecked;
        }

        /// <summary>
        /// Returns an empty string when no inspector is active.
        /// </summary>
        public string GetHighlightedSuggestion()
        {
            var activeInspector = InspectorManager.GetActiveInspectorWrapper();
            if (activeInspector == null)
                return string.Empty;
            return activeInspector.EMMToolbar.SuggestionText;
        }

        /// <summary>
        /// Open is checked before docked, so a closed pane reports 0 whatever its docked setting.
        /// </summary>
        public int WorkPaneState()
        {
            IWorkPaneMgr workPaneMgr = ActiveExplorers.CurrentExplorerWrapper.WorkPaneMgr;
            if (workPaneMgr.IsWorkPaneOpen())
            {
                if (!workPaneMgr.IsWorkPaneDocked())
                {
                    return 2; //floating
                }

                return 1; //docked
            }

            return 0; //closed
        }

        /// <summary>
        /// Does nothing without an active inspector.
        /// </summary>
        public void SetFileToCheckState(bool bChecked)
        {
            var activeInspector = InspectorManager.GetActiveInspectorWrapper();
            if (activeInspector == null)
                return;
            var emmControl = activeInspector.EMMToolbar;

            if (bChecked)
                emmControl.CheckFileToCheckBox();
            else
                emmControl.UnCheckFileToCheckBox();
        }

        /// <summary>
        /// Minimal IRibbonControl for calling ribbon handlers from code. Context and Id are never
        /// assigned and stay null, and the interface's Tag forwards to the settable public Tag.
        /// </summary>
        private class MockRibbonControl : IRibbonControl
        {
            object IRibbonControl.Context { get; }
            string IRibbonControl.Id { get; }
            string IRibbonControl.Tag => Tag;
            public string Tag { get; set; }
        }
    }
}
