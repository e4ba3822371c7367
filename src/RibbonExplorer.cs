using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Newtonsoft.Json;
using Microsoft.Office.Core;
using Outlook = Microsoft.Office.Interop.Outlook;
using daldaTia.IWInterfaces;
using daldaTia.iwObjects;
using daldaTia.iwCommands;
using daldaTia.Utilities;
using daldaTia.Common.Properties;
using pelveVioEMMCommon;

namespace teldeRa
{
    /// <summary>
    /// The ribbon and context-menu callbacks of the explorer and the mail windows. Each callback
    /// hands the work to the class that does it (the explorer wrapper, the toolbar, the linked
    /// folder and attachment helpers). The control's Context is the window the ribbon belongs to;
    /// with no control (calls from automation) the active window is used. The add-in creates one
    /// instance, which Instance returns.
    /// </summary>
    public class RibbonExplorer : IRibbonExtensibility
    {
        private static RibbonExplorer s_instance;

        /// <summary>
        /// Set while a retry of a folder's failed filings runs; RetryFiling clears it.
        /// </summary>
        public static bool m_bRetryFilingIsRunning = false;

        private object m_ribbonUI;

        public RibbonExplorer()
        {
            s_instance = this;
        }

        public static RibbonExplorer Instance
        {
            get { return s_instance; }
        }

        /// <summary>
        /// The ribbon's onLoad callback: keeps the ribbon object so controls can be invalidated.
        /// </summary>
        public void Ribbon_Load(object ribbonUI)
        {
            m_ribbonUI = ribbonUI;
        }

        public void InvalidateControl(string controlId)
        {
            if (m_ribbonUI != null)
            {
                ((dynamic)m_ribbonUI).InvalidateControl(controlId);
            }
        }

        /// <summary>
        /// The ribbon XML (src/Ribbon.xml) of the explorer or of the mail windows, with the
        /// plug-ins' right-click actions in the mail context menus; null for other windows.
        /// </summary>
        public string GetCustomUI(string RibbonID)
        {
            int index = RibbonID == "Microsoft.Outlook.Explorer" ? 0 : RibbonID.StartsWith("Microsoft.Outlook.Mail.", StringComparison.Ordinal) ? 1 : -1;
            if (index < 0)
                return null;
            using (Stream stream = typeof(RibbonExplorer).Assembly.GetManifestResourceStream("teldeRa.Ribbon.xml"))
            {
                return XDocument.Load(stream).Root.Elements().ElementAt(index).ToString()
                    .Replace("<!--MessageContextMenu-->", CustomRightClickActionHandler.GetMessageContextMenuXML())
                    .Replace("<!--MessageContextMenuMultiselect-->", CustomRightClickActionHandler.GetMessageContextMenuMultiselectXML());
            }
        }

        /// <summary>
        /// The labels the add-in's resources hold.
        /// </summary>
        public string GetLabel(IRibbonControl control)
        {
            switch (control.Id)
            {
                case "idWorkPaneIcon": return LocalizableResources.labelFilingTaskPane;
                case "idTrackerPaneIcon": return LocalizableResources.labelTrackerPaneTitle;
                case "idProperties": return LocalizableResources.labelProperties;
                case "idGoTodaldaTia": return LocalizableResources.labelGotodaldaTiaFolder;
                case "idWhereFiled": return LocalizableResources.FilingLocationsLabel;
                default: return LocalizableResources.daldaTiaLabel;
            }
        }

        /// <summary>
        /// The ribbon's images; a plug-in action's image is named "g" and the action's id.
        /// </summary>
        public stdole.IPictureDisp GetImage(string imageID)
        {
            return imageID.StartsWith("g", StringComparison.Ordinal) ? CustomRightClickActionHandler.GetCustomActionIcon(imageID) : GlobalFunctions.getImages(imageID);
        }

        #region Folder checks

        /// <summary>
        /// Folders of archive mailboxes are not watched for new subfolders.
        /// </summary>
        public static bool IsAllowedStoreID(Outlook.Folder folder)
        {
            if (folder == null)
                return false;
            string sStoreID = folder.StoreID;
            return GlobalFunctions.IsPrimaryMailbox(sStoreID) || !GlobalFunctions.IsArchiveMailbox(sStoreID);
        }

        /// <summary>
        /// True for a folder that holds e-mail.
        /// </summary>
        public static bool IsDefaultMessageClass(Outlook.MAPIFolder folder)
        {
            return folder != null && folder.DefaultItemType == Outlook.OlItemType.olMailItem;
        }

        #endregion

        #region Windows and panes

        private static ExplorerWrapper GetExplorerWrapper(IRibbonControl control)
        {
            Outlook.Explorer explorer = control?.Context as Outlook.Explorer;
            if (explorer != null)
                return ActiveExplorers.GetExplorerWrapper(explorer);
            return ActiveExplorers.CurrentExplorerWrapper;
        }

        /// <summary>
        /// The toolbar of the control's window; without a control, the active mail window's
        /// toolbar when a mail window is active, otherwise the current explorer's.
        /// </summary>
        public EmmTaskPaneUserControl GetEmmTaskPane(IRibbonControl control)
        {
            object window = control?.Context ?? ActiveWindow.GetActiveWindow();
            Outlook.Inspector inspector = window as Outlook.Inspector;
            if (inspector != null)
            {
                MailItemWrapper mailItemWrapper = InspectorManager.GetMailItemWrapper(inspector.CurrentItem);
                if (mailItemWrapper?.UserControl != null)
                    return mailItemWrapper.UserControl;
            }
            Outlook.Explorer explorer = window as Outlook.Explorer;
            ExplorerWrapper explorerWrapper = explorer != null ? ActiveExplorers.GetExplorerWrapper(explorer) : ActiveExplorers.CurrentExplorerWrapper;
            return explorerWrapper?.UserControl;
        }

        /// <summary>
        /// Brings every explorer's toolbar up to date with the connection and selection.
        /// </summary>
        public void EnableControls()
        {
            ActiveExplorers explorers = ActiveExplorers.Instance;
            if (explorers == null)
                return;
            foreach (KeyValuePair<int, ExplorerWrapper> entry in explorers)
            {
                entry.Value.UserControl?.EnableControls();
            }
        }

        public void ShowWorkPane(IRibbonControl control)
        {
            GetExplorerWrapper(control)?.ShowWorkPane(null);
        }

        public void OnShowTrackerPane(IRibbonControl control)
        {
            ShowTrackerPane(control, true);
        }

        /// <summary>
        /// Shows the tracker pane; with bShow false nothing is shown.
        /// </summary>
        public void ShowTrackerPane(IRibbonControl control, bool bShow)
        {
            if (bShow)
            {
                GetExplorerWrapper(control)?.ShowTrackerPane();
            }
        }

        /// <summary>
        /// Shows the filing details of the selected e-mail and returns what the details pane
        /// returned for it.
        /// </summary>
        public string ShowProperties(IRibbonControl control)
        {
            return GetExplorerWrapper(control)?.ShowFilingDetailsPane();
        }

        /// <summary>
        /// Switches the work pane between docked and floating; a closed work pane is opened.
        /// </summary>
        public void OnChangeViewButton(IRibbonControl control)
        {
            ExplorerWrapper explorerWrapper = GetExplorerWrapper(control);
            if (explorerWrapper?.WorkPaneMgr == null)
                return;
            if (explorerWrapper.WorkPaneMgr.IsWorkPaneOpen())
                explorerWrapper.WorkPaneMgr.ToggleWorkPaneDockedState();
            else
                explorerWrapper.ShowWorkPane(null);
        }

        /// <summary>
        /// Shows or hides the EMM toolbar of the explorer.
        /// </summary>
        public void OnShowHideButton(IRibbonControl control)
        {
            ExplorerWrapper explorerWrapper = GetExplorerWrapper(control);
            if (explorerWrapper?.TaskPane != null)
            {
                explorerWrapper.TaskPane.Visible = !explorerWrapper.TaskPane.Visible;
            }
        }

        #endregion

        #region Server, help, about

        public void OnActionConnectServerMain(IRibbonControl control)
        {
            ConnectionMgr.Login();
        }

        public void OnHelpButton(IRibbonControl control)
        {
            WHelpCmd helpCmd = new WHelpCmd();
            WContextItems contextItems = new WContextItems();
            contextItems.Add("ActiveWindowHWnd", ActiveWindow.GetActiveWindowHandle());
            helpCmd.Initialize(contextItems);
            helpCmd.Execute();
        }

        public void OnAboutButton(IRibbonControl control)
        {
            var assembly = typeof(RibbonExplorer).Assembly.GetName();
            MessageBox.Show(Control.FromHandle(ActiveWindow.GetActiveWindowHandle()),
                            assembly.Name + " " + assembly.Version,
                            LocalizableResources.labelFilingTaskPane);
        }

        #endregion

        #region Filing

        public void ShowBrowseAndFileDialog(Outlook.Explorer explorer, OutlookItem item, EmmTaskPaneUserControl pane, string sEventId)
        {
            EmmTaskPaneUserControl toolbar = pane ?? (explorer != null ? ActiveExplorers.GetExplorerWrapper(explorer) : ActiveExplorers.CurrentExplorerWrapper)?.UserControl;
            toolbar?.ShowBrowseAndFileDialog(explorer, item, sEventId);
        }

        public void FileSelectedEmailsUsingRibbon(string sMoniker)
        {
            FileToFolder(sMoniker, WSTypes.MAIL);
        }

        /// <summary>
        /// Files the current explorer's selected e-mails to one folder, given as a server folder
        /// or by its id, with the options of the explorer's toolbar.
        /// </summary>
        public void FileToFolder(object destination, WSTypes type = WSTypes.MAIL)
        {
            EmmTaskPaneUserControl toolbar = ActiveExplorers.CurrentExplorerWrapper?.UserControl;
            if (toolbar == null || destination == null)
                return;

            IWFolder folder = destination as IWFolder;
            if (folder == null)
            {
                string sFolderID = destination.ToString();
                IiClientV2 restClient = ConnectionMgr.GetRestClientByObjectID(sFolderID);
                if (restClient == null)
                    return;
                string err = "";
                restClient.GetFolder(new WObject(null, sFolderID), out folder, ref err);
            }
            if (folder == null)
            {
                Log.Warn("RibbonExplorer.FileToFolder: folder not found");
                return;
            }
            var locations = new FilingLocations();
            locations.Add(folder as WFolder);
            toolbar.FileTo(locations, null, null);
        }

        public void OnShowFilingErrors(IRibbonControl control)
        {
            ExplorerWrapper.ShowFilingErrors(control?.Context);
        }

        #endregion

        #region Mail context menu

        /// <summary>
        /// The filing-locations menu of the selected mail (control.Context is the selection).
        /// </summary>
        public string GetFilingLocationsMenu(IRibbonControl control)
        {
            return FilingLocationsMenu.GetLocationsMenu(control);
        }

        /// <summary>
        /// A location of the filing-locations menu: the work pane opens at the folder in the Tag.
        /// </summary>
        public void OnGoToLocation(IRibbonControl control)
        {
            GetExplorerWrapper(control)?.ShowWorkPane(control.Tag);
        }

        public bool GetReprocessVisible(IRibbonControl control)
        {
            return ExplorerWrapper.IsCurrentSelectionEligibleForReprocessing(control.Context);
        }

        /// <summary>
        /// Clears the error marks of the selected mails of a linked folder and marks the folder
        /// dirty, so the server files them again.
        /// </summary>
        public void OnReprocess(IRibbonControl control)
        {
            if (ExplorerWrapper.ClearErrorIconsOnSelection(control.Context))
            {
                LinkFolderConnector.Instance.SyncALinkedFolder(((Outlook.Explorer)((Outlook.Selection)control.Context).Parent).CurrentFolder);
            }
        }

        public string CustomActionGetName(IRibbonControl control)
        {
            return CustomRightClickActionHandler.GetCustomActionDisplayName(control.Id);
        }

        public string CustomActionGetTooltip(IRibbonControl control)
        {
            return CustomRightClickActionHandler.GetCustomActionTooltip(control.Id);
        }

        public bool CustomActionGetEnabled(IRibbonControl control)
        {
            return CustomRightClickActionHandler.GetCustomActionEnabled(control.Id);
        }

        public string CustomActionGetMenuContents(IRibbonControl control)
        {
            return CustomRightClickActionHandler.GetMenuContents(control.Id);
        }

        public void OnClickCustomAction(IRibbonControl control)
        {
            CustomRightClickActionHandler.OnClickCustomAction(control.Id);
        }

        #endregion

        #region Attachments

        private static object GetCurrentItem(IRibbonControl control)
        {
            object window = control?.Context ?? ActiveWindow.GetActiveWindow();
            Outlook.Inspector inspector = window as Outlook.Inspector;
            if (inspector != null)
                return inspector.CurrentItem;
            Outlook.Explorer explorer = window as Outlook.Explorer ?? OutlookApplication.Instance?.ActiveExplorer();
            return ExplorerWrapper.GetCurrentSelectedItem(explorer)?.InternalItem;
        }

        /// <summary>
        /// The names of the current item's attachments, as a JSON array.
        /// </summary>
        public string GetAttachments()
        {
            object item = GetCurrentItem(null);
            if (item == null)
                return JsonConvert.SerializeObject(new string[0]);
            List<string> attachments = MyMailHanlder.Create(item).Attachments();
            return JsonConvert.SerializeObject(attachments ?? new List<string>());
        }

        /// <summary>
        /// Offers all attachments of the current item for saving at once.
        /// </summary>
        public void OnActionSelectAllAttachments(IRibbonControl control)
        {
            object item = GetCurrentItem(control);
            if (item == null)
                return;
            MyMailHanlder handler = MyMailHanlder.Create(item);
            handler.Attachments();
            handler.SaveAllAttachments();
        }

        /// <summary>
        /// Saves the attachment named in the control's Tag as a new document.
        /// </summary>
        public void OnActionSaveAsDocument(IRibbonControl control)
        {
            object item = GetCurrentItem(control);
            if (item == null || string.IsNullOrEmpty(control?.Tag))
                return;
            MyMailHanlder handler = MyMailHanlder.Create(item);
            handler.Attachments();
            object document = null;
            handler.SaveAsDocument(control.Tag, ref document);
        }

        /// <summary>
        /// Saves the attachment named in the control's Tag as a new version.
        /// </summary>
        public void OnActionSaveAsNewVersion(IRibbonControl control)
        {
            object item = GetCurrentItem(control);
            if (item == null || string.IsNullOrEmpty(control?.Tag))
                return;
            MyMailHanlder handler = MyMailHanlder.Create(item);
            handler.Attachments();
            handler.SaveAsNewVersion(control.Tag);
        }

        /// <summary>
        /// Inserts server documents into the message of the active mail window.
        /// </summary>
        public void OnInsertButton(IRibbonControl control)
        {
            object window = control?.Context ?? ActiveWindow.GetActiveInspector();
            Outlook.Inspector inspector = window as Outlook.Inspector;
            if (inspector?.CurrentItem != null)
            {
                AttachmentHandler.DoInsertAttachments(inspector.CurrentItem);
            }
        }

        /// <summary>
        /// Opens the Attachment Manager on the item of the active mail window
        /// (idManageAttachments, idManageAttachments1).
        /// </summary>
        public void OnManageAttachments(IRibbonControl control)
        {
            object window = control?.Context ?? ActiveWindow.GetActiveInspector();
            Outlook.Inspector inspector = window as Outlook.Inspector;
            if (inspector?.CurrentItem != null)
            {
                var wrapper = new AttachmentManager.Views.Helpers.OutlookItemWrapper(inspector.CurrentItem);
                var presenter = new AttachmentManager.AttachmentManagerWindowPresenter { ServerInstance = ConnectionMgr.CurrentServer };
                presenter.PopulateAttachments(wrapper, AttachmentManager.Models.OutlookAttachment.FromItem(wrapper));
                presenter.ShowDialog();
            }
        }

        #endregion

        #region Folder context menu

        // The folder menu's controls; control.Context is the folder.
        public void OnLinkTodaldaTia(IRibbonControl control) => OnLinkFilingFolderEx(control, control.Context as Outlook.Folder);
        public void OnEditLinkSettings(IRibbonControl control) => OnEditFilingFolder(control, control.Context as Outlook.Folder);
        public void OnGoTodaldaTia(IRibbonControl control) => OnGotodaldaTiaFolder(control, control.Context as Outlook.Folder);
        public void OnCopyTodaldaTia(IRibbonControl control) => OnFolderCopyMove(control, true, control.Context as Outlook.Folder);
        public void OnMoveTodaldaTia(IRibbonControl control) => OnFolderCopyMove(control, false, control.Context as Outlook.Folder);
        public void OnRetryFiling(IRibbonControl control) => OnFolderRetry(control, control.Context as Outlook.Folder);
        public void OnUnLinkFromdaldaTia(IRibbonControl control) => LinkFolderConnector.Instance.DeleteLinkedFolder(control.Context);

        public void OnLinkFilingFolderEx(IRibbonControl control, Outlook.Folder folder)
        {
            LinkedFolders.LinkFolder(folder, null);
        }

        public void OnEditFilingFolder(IRibbonControl control, Outlook.Folder folder)
        {
            LinkFolderConnector.Instance.EditLinkedFolder(folder);
        }

        public void OnGotodaldaTiaFolder(IRibbonControl control, Outlook.Folder folder)
        {
            GetExplorerWrapper(control)?.OnGotodaldaTiaFolder(folder);
        }

        /// <summary>
        /// Queues the filing of every e-mail of the Outlook folder into a server folder the user
        /// picks, and starts the offline filer on it: copied, or with bCopy false moved (the
        /// e-mails and then the emptied folder are removed from Outlook).
        /// </summary>
        public void OnFolderCopyMove(IRibbonControl control, bool bCopy, Outlook.Folder folder)
        {
            if (folder == null)
                return;
            CBrowseFolder browseFolder = new CBrowseFolder(ActiveWindow.GetActiveWindowHandle());
            WFolder target = browseFolder.BrowseLocations("getfolder", false, false);
            if (target == null)
                return;
            var folderInfo = new CFolderInfo { m_sOutlookFolderEntryID = folder.EntryID, m_sStoreEntryID = folder.StoreID, m_sWorkFolderID = target.ID, m_bCopy = bCopy };
            OfflineFilingHandler.StartOfflineRequests(Globals.SuggestionDB.InsertFolderInfo(folderInfo), true);
        }

        /// <summary>
        /// Files again the e-mails of the folder whose filing failed. Only one retry runs at a
        /// time.
        /// </summary>
        public void OnFolderRetry(IRibbonControl control, Outlook.Folder folder)
        {
            if (folder == null || m_bRetryFilingIsRunning)
                return;
            m_bRetryFilingIsRunning = true;
            RetryFiling.Instance.RetryFilingAsync(folder, ActiveWindow.GetActiveWindowHandle());
        }

        #endregion
    }
}
