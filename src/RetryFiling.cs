/*
 * Resubmits failed filings for one Outlook folder on a background task. RetryFilingAsync stores
 * the window handle and starts TryRetryFiling, which sends each item one of three ways.
 * Linked-folder items get a mapped-folder retry flag, items with interactive-filing tasks in the
 * suggestion database have those tasks collected, and other error-class items may be reset for the
 * inbox or sent-items filer. The collected tasks then go to a BackgroundFilingThread in one batch,
 * dirty-folder notifications are sent, WCS is asked to run its filers, and the ribbon's running
 * flag is cleared.
 */
using daldaTia.Common.Properties;
using daldaTia.Utilities;
using daldaTia.iwObjects;
using pelveVioEMMCommon;
using pelveVioEMMCommonObjects;
using pelveVioFiling;
using Master.Interop.AddInCommon;
using Microsoft.Office.Interop.Outlook;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Constants = pelveVioEMMCommonObjects.Constants;
using Exception = System.Exception;

namespace teldeRa
{
    /// <summary>
    /// Shared through the lazily created Instance property; with a protected constructor, only
    /// subclasses can create other instances.
    /// </summary>
    public class RetryFiling
    {
        private static RetryFiling m_oRetryFiling = null;

        protected RetryFiling() { }

        public static RetryFiling Instance
        {
            get
            {
                if (m_oRetryFiling == null)
                {
                    m_oRetryFiling = new RetryFiling();
                }

                return m_oRetryFiling;
            }
        }

        /// <summary>
        /// Set by RetryFilingAsync before the task starts, and read by ProcessFilingTasks on the
        /// background thread when it builds the batch info.
        /// </summary>
        private IntPtr m_hHandle = IntPtr.Zero;

        // change the method to be async because it is a long running process and we don't want to break Outlook main thread
        public virtual Task RetryFilingAsync(object oOutlookFolder, IntPtr hHandle)
        {
            Folder oFolder = oOutlookFolder as Folder;
            m_hHandle = hHandle;
            // The returned task completes once the whole folder has been walked. Errors inside are
            // logged by TryRetryFiling and do not fault the task.
            return Task.Factory.StartNew(() =>
            {
                TryRetryFiling(oFolder);
            });
        }        

        /// <summary>
        /// Runs on the background thread. Whatever path it takes, it ends by clearing
        /// RibbonExplorer.m_bRetryFilingIsRunning, including for a null or empty folder and after a
        /// logged exception.
        /// </summary>
        protected void TryRetryFiling(object oOutlookFolder)
        {
            List<object> lstFoldersWithLinkedItems = new List<object>(10);
            List<IFilingTasks> setTasks = new List<IFilingTasks>(10);
            try
            {
                Folder oFolder = oOutlookFolder as Folder;
                // restore mapi exfolder pointer again in bg thread
                if (oFolder == null || oFolder.Items == null || oFolder.Items.Count == 0)
                {
                    RibbonExplorer.m_bRetryFilingIsRunning = false;
                    return;
                }
                Interop.IMANMAPI.IMAPIExFolder mapiFolder = 
                    (Interop.IMANMAPI.IMAPIExFolder)ObjectsCreator.CreateMAPIExFolder();
                mapiFolder.MAPIOBJECT = oFolder.MAPIOBJECT;
                // Outlook Items collections are 1-based, so indices run from Count down to 1; the
                // count is read once, when the loop starts.
                for (int i = oFolder.Items.Count; i > 0; i--)
                {
                    var oItem = oFolder.Items[i];
                    IFilingTasks oTasks = null;
                    // The wrapper is disposed at the end of each iteration. The branches are
                    // exclusive and are tried in order: linked folder, then interactive filing,
                    // then inbox or sent-items filer.
                    using (DisposableOutlookItem mailToFile = new DisposableOutlookItem(oItem))
                    {
                        if (IsThisEMailInLinkedFolder(mailToFile))
                        {
                            if (mailToFile.Parent is Folder folder)
                            {
                                if (ConfigFileReader.EnableMappedFolder)
                                {
                                    // ProcessAsLinkedFolderItem returns true unless it throws,
                                    // even for items it leaves untouched. The parent folder is
                                    // therefore added once per linked item and can appear in the
                                    // list many times.
                                    if (ProcessAsLinkedFolderItem(mailToFile))
                                    {
                                        lstFoldersWithLinkedItems.Add(folder);
                                    }
                                }
                            }
                        }
                        else if (IsThisEMailFiledByInteractiveFiling(mailToFile, ref oTasks))
                        {
                            setTasks.Add(oTasks);
                        }
                        else
                        {
                            // process as inbox filer or 'sent items' items
                            ProcessAsInboxFilerOrSentItems(mailToFile);
                        }
                    }
                }
                // process multiple tasks in one go
                ProcessFilingTasks(oFolder, setTasks);
                // send notification for dirty folders
                SendDirtyFolderNotification(lstFoldersWithLinkedItems);
                // Sent whether or not any item in the loop was actually reset.
                WcsNotify.InboxAndSentItemsFilerRequest();
            }
            catch (Exception e)
            {
                Log.PublishException(ExceptionType.Error, e, "RetryFilingAsync");
            }
            // Placed outside the try so the flag is also cleared after an exception; the early
            // return above clears it itself.
            RibbonExplorer.m_bRetryFilingIsRunning = false;
        }

        /// <summary>
        /// Does nothing when the list is null or empty or the argument is not a Folder. Otherwise
        /// it builds one FilingTaskAdditionalInfo from the folder's store and the saved window
        /// handle, and hands every collected task to a new BackgroundFilingThread.
        /// </summary>
        protected void ProcessFilingTasks(object oOutlookFolder, List<IFilingTasks> listTasks)
        {
            try
            {
                Folder oOlkFolder = oOutlookFolder as Folder;
                if (listTasks?.Count > 0 && oOlkFolder != null)
                {
                    FilingTaskAdditionalInfo addiInfo = new FilingTaskAdditionalInfo();
                    if (oOlkFolder.Store != null)
                    {
                        addiInfo.StoreType = (int)oOlkFolder.Store.ExchangeStoreType;
                    }
                    else
                    {
                        //Fallback option if oOlkFolder.Store comes out to be null, Fixes #pelveVio-65619
                        addiInfo.StoreType = (int)OlExchangeStoreType.olExchangeMailbox;
                    }
                    addiInfo.IsArchivedMailbox = GlobalFunctions.IsArchiveMailboxSelected(oOlkFolder.Store?.DisplayName);
                    addiInfo.IsExchangeOnline = MAPISession.IsExchangeOnlineMode;
                    addiInfo.Handle = m_hHandle;
                    BackgroundFilingThread exec = new BackgroundFilingThread();
                    exec.ProcessTasks(listTasks, addiInfo);
                }
            }
            catch (Exception e)
            {
                Log.PublishException(ExceptionType.Error, e, "ProcessFilingTasks");
            }
        }

        /// <summary>
        /// Only items with the error message class checked below qualify. The inbox-filer property
        /// must also be missing, empty or "FALSE" in any letter case; any other value leaves the
        /// item untouched.
        /// </summary>
        protected void ProcessAsInboxFilerOrSentItems(object oItem)
        {
            try
            {
                DisposableOutlookItem oEmail = oItem as DisposableOutlookItem;
                if (oEmail != null)
                {
                    if (oEmail.MessageClass == "IPM.Note.WorkSite.Ems.Error")
                    {
                        var oPropAccessor = oEmail.GetPropertyAccessorWrapper();
                        if (oPropAccessor == null)
                        {
                            return;
                        }
                        string sProcessedByInboxFiler = oPropAccessor.SafeGetProperty(Constants.sProcessInboxFiler)?.ToString();
                        if (string.IsNullOrEmpty(sProcessedByInboxFiler) || sProcessedByInboxFiler.ToUpper() == "FALSE")
                        {
                            bool bResubmit = false;
                            string sProcessSentFiler = oPropAccessor.SafeGetProperty(Constants.sProcessSentFiler)?.ToString();
                            // The sent-filer property decides which rule applies. When it is
                            // present, the item is resubmitted only if client-side send-and-file
                            // is configured and the value is "TRUE". When it is absent, the item
                            // is resubmitted only if the inbox filer is enabled. For example, a
                            // value of "true" with ClientSideSendAndFile off leaves bResubmit
                            // false.
                            if (!string.IsNullOrEmpty(sProcessSentFiler))
                            {
                                if (ConfigFileReader.ClientSideSendAndFile
                                    && sProcessSentFiler.ToUpper() == "TRUE")
                                {
                                    bResubmit = true;
                                }
                            }
                            else if (ConfigFileReader.EnableInboxFiler)
                            {
                                bResubmit = true;
                            }

                            if (bResubmit)
                            {
                                // The old filing status is removed before the retry flag is set,
                                // and Save persists both changes to the item.
                                oPropAccessor.SafeDeleteProperty(Constants.sfilingStatus);
                                oPropAccessor.SetProperty(Constants.sRetryFiling, "TRUE");
                                oEmail.Save();
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.PublishException(ExceptionType.Error, e, "ProcessAsInboxFilerOrSentItems");
            }
        }

        /// <summary>
        /// Looks up interactive-filing tasks by entry ID or search key and returns them through
        /// oTasks. The lookup runs only when both keys are non-empty. Returns true exactly when
        /// oTasks holds at least one task, even if a later step threw and was logged.
        /// </summary>
        protected bool IsThisEMailFiledByInteractiveFiling(object oItem, ref IFilingTasks oTasks)
        {
            oTasks = null;
            try
            {
                DisposableOutlookItem oEmail = oItem as DisposableOutlookItem;
                if (oEmail != null)
                {
                    if (!string.IsNullOrEmpty(oEmail.EntryID) && !string.IsNullOrEmpty(oEmail.SearchKey))
                    {
                        oTasks = 
                            SuggestionDb.GetSuggestionDb()?.SelectTasksByEntryIdOrSearchKey(oEmail.EntryID, oEmail.SearchKey);
                    }
                    if (oTasks?.Count > 0)
                    {
                        string sEntryId = oEmail.EntryID;

                        foreach (IFilingTask task in oTasks)
                        {
                            // this is to fix the bug where typically in an offline IMAP account, the interactive filing marked an item as complete.
                            // the filing status when the interactive filing completed was not written back almost all the time, this is because 
                            // the async addEmailAttachment filing request hasn't returned yet when we get the status notification back from WCS
                            // so we get false negative status updates which erroneously mark the email as incomplete.
                            // Also, MAPI entry id is not great for mailbox based IMAP account, since item can be moved across folder (e.g. drag and drop to different folder).
                            // However, even that will NOT cause any harm to outlook view because outlook view always uses IWTBSResult.status to determine the status icon.
                            // the worst is that the email's entry ID has changed, but since its status is complete, and WcsSuggestions.WcsSuggestionsComplete is called, 
                            // it will get the real EMailEntryId.
                            if (string.Compare(sEntryId, task.EMailEntryId, StringComparison.OrdinalIgnoreCase) != 0)
                            {
                                task.EMailEntryId = sEntryId;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.PublishException(ExceptionType.Error, e, "IsThisEMailFiledByInteractiveFiling");
            }
            return (oTasks?.Count > 0);
        }


        /// <summary>
        /// Returns true only when the item is a DisposableOutlookItem whose parent is a Folder
        /// reporting itself as linked. There is no try/catch here, so an exception from
        /// IsLinkedFolder propagates to the caller.
        /// </summary>
        protected bool IsThisEMailInLinkedFolder(object oItem)
        {
            bool isLinkedFolderItem = false;
            DisposableOutlookItem oEmail = oItem as DisposableOutlookItem;
            if (oEmail != null)
            {
                Folder folder = oEmail?.Parent as Folder;
                if (folder != null)
                {
                    if (folder.IsLinkedFolder())
                    {
                        isLinkedFolderItem = true;
                    }
                }
            }

            return isLinkedFolderItem;
        }

        /// <returns>
        /// return whether the action is successful.
        /// </returns>
        protected bool ProcessAsLinkedFolderItem(object oItem)
        {
            // Starts true, so an item that is not an error-class email, or that has no property
            // accessor, still counts as success; only a caught exception turns it false.
            bool isAllOk = true;
            try
            {
                DisposableOutlookItem oEmail = oItem as DisposableOutlookItem;
                if (oEmail != null)
                {
                    if (oEmail.MessageClass == "IPM.Note.WorkSite.Ems.Error")
                    {
                        var oPropAccessor = oEmail.GetPropertyAccessorWrapper();
                        if (oPropAccessor != null)
                        {
                            // Unlike the inbox path, no filing status is removed and no
                            // configuration or existing property is checked before the flag is set
                            // and saved.
                            oPropAccessor.SetProperty(Constants.sRetryFilingMappedFolder, "TRUE");
                            oEmail.Save();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                isAllOk = false;
                Log.PublishException(ExceptionType.Error, e, "ProcessAsLinkedFolderItem");
            }
            return isAllOk;

        }

        /// <summary>
        /// A single try surrounds the whole loop, so an exception for one folder skips the
        /// notifications for all folders after it; the error is logged, not rethrown.
        /// </summary>
        protected void SendDirtyFolderNotification(List<object> listFolders)
        {
            try
            {
                foreach (object folder in listFolders)
                {
                    OutlookFolderSubscriptions.SendDirtyFolderNotification(folder);
                }
            }

            catch (Exception e)
            {
                Log.PublishException(ExceptionType.Error, e, "SendDirtyFolderNotification");
            }
        }
    }
}
