using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Newtonsoft.Json;
using Microsoft.Office.Core;
using Outlook = Microsoft.Office.Interop.Outlook;
using daldaTia.IWInterfaces;
using daldaTia.iwObjects;
using daldaTia.iwCommands;
using daldaTia.Utilities;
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
    public class RibbonExplorer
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
                            daldaTia.Common.Properties.LocalizableResources.labelFilingTaskPane);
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

        public void OnLinkFilingFolderEx(IRibbonControl control, Outlook.Folder folder)
        {
            LinkedFolders.LinkFolder(folder, null);
        }

        public void OnEditFilingFolder(IRibbonControl control, Outlook.Folder folder)
        {
            GlobalFunctions.EditFilingFolder(folder);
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
