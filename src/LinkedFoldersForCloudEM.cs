/*
 * Connects Outlook mail folders to work folders through a cloud REST service: linking, unlinking,
 * looking up, listing, syncing and retrying filing, with failures logged rather than thrown.
 * Per-folder server calls resolve the folder's store to an owner SMTP address and turn the MAPI
 * entry ID into a Graph ID. Only then do they build a connector from the static base URL and Graph
 * token, because resolving the Graph ID can replace that token. Link and unlink responses that
 * carry a job ID are queued in LinkedFoldersList and trigger an icon paint task. Store IDs,
 * mailbox-to-store pairs and Graph IDs are cached across instances.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using daldaTia.IWInterfaces;
using daldaTia.iwObjects;
using daldaTia.Work;
using daldaTia.Work.iwRestCloudEM;
using daldaTia.iwWPF;
using daldaTia.iwCommands;
using daldaTia.Utilities;
using daldaTia.Common.Properties;
using pelveVioEMMCommon;
using Microsoft.Office.Interop.Outlook;
using Interop.IMANMAPI;
using daldaTia.Common;
using Exception = System.Exception;

namespace teldeRa
{
  /// <summary>
  /// CreateInstance is the factory; every instance shares the static base URL, Graph token and
  /// store-ID list, so state changed through one instance is seen by all.
  /// </summary>
  public class LinkedFoldersForCloudEM : ILinkFolderConnector
  {
    protected bool _bIsUserActivated;
    /// <summary>
    /// Set once the activate job reports completion; from then on IsServerConnected returns the
    /// cached _bIsUserActivated without asking again, so a user found not activated stays reported
    /// as not connected for this instance.
    /// </summary>
    private bool _oActivateJobCompleted;

    /// <summary>
    /// Writes the shared static base URL, so constructing any instance refreshes it for all others.
    /// </summary>
    public LinkedFoldersForCloudEM()
    {
      _sBaseURL = CloudEMHelper.GetBaseURL("", "");
      _bIsUserActivated = CloudEMHelper.IsUserActivated();

    }

    public static ILinkFolderConnector CreateInstance()
    {
      return new LinkedFoldersForCloudEM();
    }

    /// <summary>
    /// Fills the static Graph token if it is empty, then reports activation. Example: on a first
    /// call where the job is not completed and the user is not activated, both are queried and the
    /// base URL is re-read; once either flag is true, later calls return the cached value with no
    /// queries. Exceptions are logged and the last cached value is returned.
    /// </summary>
    public virtual bool IsServerConnected()
    {
      if (string.IsNullOrEmpty(_GraphAuthToken))
      {// to set the token after filing
          _GraphAuthToken = GlobalFunctions.GetGraphAuthToken();
      }

      // Return if the users has already activated
      if (_bIsUserActivated || _oActivateJobCompleted)
        return _bIsUserActivated;

      try
      {
        // To know Activate Job is completed
        if (CloudEMHelper.IsActivateJobCompleted())
          _oActivateJobCompleted = true;

        _bIsUserActivated = CloudEMHelper.IsUserActivated();
        _sBaseURL = CloudEMHelper.GetBaseURL("", "");
      }
      catch (Exception ex)
      {
        WProdCloudLog.PublishException(ExceptionType.Log, ex, "IsServerConnected");
      }
      return _bIsUserActivated;
    }

    public bool IsUserActivated()
    {
      return _bIsUserActivated;
    }

    /// <summary>
    /// Filled once by GetStoreIDs; while it holds any entry it is returned as-is and never re-read
    /// from Outlook.
    /// </summary>
    protected static readonly List<string> _listStoreIDs = new List<string>();
    private static string _sBaseURL = string.Empty;
    /// <summary>
    /// Passed to every connector; GetGraphID overwrites it on each cache miss, possibly with null,
    /// and IsServerConnected refills it when empty.
    /// </summary>
    private static string _GraphAuthToken = string.Empty;

    /// <summary>
    /// Steps run in order: validate inputs and connection, resolve the mailbox address, get the
    /// Graph ID (which may refresh the token), then post the link. Returns true for any non-null
    /// server result, even when no job ID came back and nothing was queued; a null result shows a
    /// warning box, and exceptions give false.
    /// </summary>
    public bool CreateLinkedFolder(IfiwEMMFilingFolderForm dlg, object objMAPIFolder)
    {
      bool bRetVal = false;
      try
      {
        Microsoft.Office.Interop.Outlook.MAPIFolder oMAPIFolder = objMAPIFolder as Microsoft.Office.Interop.Outlook.MAPIFolder;
        if (dlg == null || dlg.Folder == null || oMAPIFolder == null || IsServerConnected() == false)
        {
          WProdCloudLog.Error("LinkedFoldersForCloudEM::CreateLinkedFoldersForCloudEM - MailboxID is null or server is not connected", true);
          return bRetVal;
        }

        string sMAPIFolderID = GlobalFunctions.GetFolderEntryId(oMAPIFolder);
        string sMailboxID = GetStoreOwnerSmtpAddress(oMAPIFolder.StoreID);

        if (string.IsNullOrWhiteSpace(sMailboxID))
        {
          WProdCloudLog.Error("LinkedFoldersForCloudEM::CreateLinkedFoldersForCloudEM - MailboxID is null", true);
          return bRetVal;
        }

        string sToken = ConnectionMgr.GetToken(false);
        string sGraphID = GetGraphID(sMailboxID, sMAPIFolderID);

        // Created after GetGraphID so it uses any Graph token that call just stored.
        IWCloudEMConnector iWCloudEMConnector = WRestCloudEMConnector.CreateInstance(_sBaseURL, _GraphAuthToken);
        if (string.IsNullOrWhiteSpace(sGraphID))
        {
          WProdCloudLog.Error("LinkedFoldersForCloudEM::CreateLinkedFoldersForCloudEM - unable to get GraphID for " + sMailboxID, true);
          return bRetVal;
        }

        string sWorkFolderPath = dlg.Folder.FullPath;
        // DeleteAfterFiling is the inverse of the dialog's leave-in-Outlook choice;
        // GetFilingFolder turns it into filing_option 2 when set, 1 otherwise.
        MappedFolderInfo oMappedFolderInfo = new MappedFolderInfo
        {
          EditMode = dlg.EditMode,
          Token = sToken,
          MailboxID = sMailboxID,
          MailFolderGraphID = sGraphID,
          MailFolderID = sMAPIFolderID,
          WorkFolderID = dlg.Folder.ID,
          WorkFolderPath = sWorkFolderPath,
          FileAsPrivate = dlg.FileMessagesAsPrivate,
          DeleteAfterFiling = !dlg.LeaveMessagesInOutlookAfterFiling
        };

        object result = iWCloudEMConnector.CreateALinkedFolder(oMappedFolderInfo);
        if (result != null)
        {
          AddToQueue(oMAPIFolder, oMappedFolderInfo, result as daldaTia.Work.iwRestCloudEM.WRestResponseContracts.JobPostResponseData, sMAPIFolderID, LINKED_FOLDER_JOBTYPE.LINK_FOLDER);
          bRetVal = true;
        }
        else
          iwMessageBox.Show(LocalizableResources.W_DOC_500, LocalizableResources.daldaTiaLabel, MessageBoxButtons.OK, MessageBoxIcon.Warning);
      }
      catch (Exception ex)
      {
        WProdCloudLog.PublishException(ExceptionType.Log, ex, "LinkedFoldersForCloudEM::CreateLinkedFoldersForCloudEM");
      }
      return bRetVal;
    }

    /// <summary>
    /// Queues a job only when the response has a non-empty job ID. Unlink calls pass a null
    /// oMappedFolderInfo, so their entry has no filing folder. A paint task follows so folder icons
    /// reflect the pending job; CheckLinkedFolderInProcess reads the same list.
    /// </summary>
    private static void AddToQueue(object objMAPIFolder,
                                   MappedFolderInfo oMappedFolderInfo,
                                   daldaTia.Work.iwRestCloudEM.WRestResponseContracts.JobPostResponseData oResult,
                                   string sMAPIFolderID,
                                   LINKED_FOLDER_JOBTYPE eJobType)
    {
      Microsoft.Office.Interop.Outlook.MAPIFolder oMAPIFolder = objMAPIFolder as Microsoft.Office.Interop.Outlook.MAPIFolder;

      if (!string.IsNullOrEmpty(oResult?.JobId))
      {
        IWFilingFolder wFilingFolder = null;
        if (oMappedFolderInfo != null)
        {
          wFilingFolder = GetFilingFolder(oMappedFolderInfo);
        }
        LinkedFoldersList.Add(new LinkedFolderJobInfo
        {
          JobID = oResult.JobId,
          JobQuery = oResult.JobQuery,          
          MAPIFolder = oMAPIFolder,
          FilingFolder = wFilingFolder,
          MAPIFolderID = sMAPIFolderID,
          JobType = eJobType
        } );
        LinkedFoldersIconsTask.CreatePaintTask();
      }
    }

    /// <summary>
    /// Fetches the work folder the Outlook folder is linked to on the server and hands both to
    /// LinkedFolders.LinkFolder; a link that cannot be resolved shows a warning and stops.
    /// </summary>
    public void EditLinkedFolder(object objMAPIFolder)
    {
      try
      {
        Microsoft.Office.Interop.Outlook.MAPIFolder oMAPIFolder = objMAPIFolder as Microsoft.Office.Interop.Outlook.MAPIFolder;
        if (oMAPIFolder == null || IsServerConnected() == false)
        {
          WProdCloudLog.Error("LinkedFoldersForCloudEM::EditLinkedFolder - Object is null or server is not connected", true);
          return;
        }

        daldaTia.Work.iwRestCloudEM.WRestResponseContracts.LinkedFolderGetData oResult = GetLinkedFolderInfo(oMAPIFolder) as daldaTia.Work.iwRestCloudEM.WRestResponseContracts.LinkedFolderGetData;
        if (oResult == null || oResult.Folder == null)
        {
          iwMessageBox.Show(LocalizableResources.LabelEditLinkNotResolved, LocalizableResources.daldaTiaLabel, MessageBoxButtons.OK, MessageBoxIcon.Warning);
          WProdCloudLog.Error("EditLinkedFolder - unable to get Folder object", true);
          return;
        }

        var oLinkedFolder = oResult.Folder;
        string sTargetFolderEntryID = oLinkedFolder.Target.FolderId;
        IWFolder wFolder = null;
        string sLastToken = string.Empty;

        // The target ID is split at the first '!' to get the database, e.g. "DB!42" gives "DB".
        // Without a '!' Substring throws, the catch logs it and nothing is linked.
        IiClientV2 iiClient = ConnectionMgr.GetRestClientByObjectID(sTargetFolderEntryID);
        int nSeperator = sTargetFolderEntryID.IndexOf('!');
        string sDatabase = sTargetFolderEntryID.Substring(0, nSeperator);

        if (iiClient != null)
        {
          iiClient.GetDmsFolder(new WObject(sDatabase, sTargetFolderEntryID), "EMM.036", out wFolder, ref sLastToken);
          LinkedFolders.LinkFolder(oMAPIFolder, wFolder as WFolder);
        }
      }
      catch (Exception ex)
      {
        WProdCloudLog.PublishException(ExceptionType.Log, ex, "LinkedFoldersForCloudEM::EditLinkedFoldersForCloudEM");
      }
    }

    /// <summary>
    /// Returns the unlink job response, or null when preconditions fail or an exception occurs.
    /// Besides a connection, Outlook must be online. Success here means a non-empty JobQuery, while
    /// AddToQueue still needs a JobId to queue anything.
    /// </summary>
    public object DeleteLinkedFolder(object objMAPIFolder)
    {
      daldaTia.Work.iwRestCloudEM.WRestResponseContracts.JobPostResponseData jobPostResponseData = null;
      try
      {
        Microsoft.Office.Interop.Outlook.MAPIFolder oMAPIFolder = objMAPIFolder as Microsoft.Office.Interop.Outlook.MAPIFolder;
        if (oMAPIFolder == null || IsServerConnected() == false || GlobalFunctions.IsOutlookInOnlineMode() == false)
        {
          WProdCloudLog.Error("LinkedFoldersForCloudEM::DeleteLinkedFolder - Object is null or server is not connected", true);
          return jobPostResponseData;
        }

        string sMAPIFolderID = GlobalFunctions.GetFolderEntryId(oMAPIFolder);
        string sMailboxID = GetStoreOwnerSmtpAddress(oMAPIFolder.StoreID);

        string sToken = ConnectionMgr.GetToken(false);
        string sGraphID = GetGraphID(sMailboxID, sMAPIFolderID);

        jobPostResponseData = WRestCloudEMConnector.CreateInstance(_sBaseURL, _GraphAuthToken).UnLinkALinkedFolder(sToken, sMailboxID, sGraphID);

        if (jobPostResponseData != null && !string.IsNullOrEmpty(jobPostResponseData.JobQuery))
        {
          // Local cleanup runs only after the server accepted the unlink: suggestion entries are
          // removed, the custom icon cleared and the unlink job queued.
          DeleteLinkedFolderFromSuggestionDatabase(oMAPIFolder, sMAPIFolderID);
          oMAPIFolder.SetCustomIcon(null);
          AddToQueue(objMAPIFolder, null, jobPostResponseData, sMAPIFolderID, LINKED_FOLDER_JOBTYPE.UNLINK_FOLDER);
        }
        else
        {
          iwMessageBox.Show(LocalizableResources.W_DOC_500, LocalizableResources.daldaTiaLabel, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
      }
      catch (Exception ex)
      {
        WProdCloudLog.PublishException(ExceptionType.Log, ex, "LinkedFoldersForCloudEM::UnLinkLinkedFoldersForCloudEM");
      }
      return jobPostResponseData;
    }

    /// <summary>
    /// Asks the server for the link again to learn its work folder ID, splits it at the first '!'
    /// ("DB!42" gives database "DB" and folder "42") and deletes suggestion rows by those plus the
    /// Outlook entry ID. When no work folder ID comes back nothing is deleted; exceptions are only
    /// logged.
    /// </summary>
    protected void DeleteLinkedFolderFromSuggestionDatabase(object oMAPIFolder, string sEntryID)
    {
      Log.Debug("DeleteLinkedFolder: Deleting the mapped folder.", WMartConstants.SUGGESTION);
      try
      {
        iwovEFSWrapper oSuggestionDB = Globals.SuggestionDB;
        daldaTia.Work.iwRestCloudEM.WRestResponseContracts.LinkedFolderGetData oResult = (daldaTia.Work.iwRestCloudEM.WRestResponseContracts.LinkedFolderGetData)GetLinkedFolderInfo(oMAPIFolder);
        string workFolderId = oResult?.Folder?.Target?.FolderId;

        if (!string.IsNullOrEmpty(workFolderId))
        {
          int nSeperator = workFolderId.IndexOf('!');
          string sDatabase = workFolderId.Substring(0, nSeperator);
          string sFolderId = workFolderId.Substring(nSeperator + 1);

          oSuggestionDB.DeleteLinkFolders(sDatabase, sFolderId, sEntryID);
        }
      }
      catch (Exception ex)
      {
        WProdCloudLog.PublishException(ExceptionType.Log, ex, "LinkedFoldersForCloudEM::DeleteLinkedFolderFromSuggestionDatabase");
      }
    }

    /// <summary>
    /// Static lookup of the server's link record, returned as object holding LinkedFolderGetData or
    /// null. It does not call IsServerConnected, so it uses whatever base URL and token are
    /// currently stored.
    /// </summary>
    public static object GetLinkedFolderInfo(object objMAPIFolder)
    {
      daldaTia.Work.iwRestCloudEM.WRestResponseContracts.LinkedFolderGetData oResult = null;
      try
      {
        Microsoft.Office.Interop.Outlook.MAPIFolder oMAPIFolder = objMAPIFolder as Microsoft.Office.Interop.Outlook.MAPIFolder;
        if (oMAPIFolder == null)
        {
          return oResult;
        }

       string sMailboxID = GetStoreOwnerSmtpAddress(oMAPIFolder.StoreID);

        string sToken = ConnectionMgr.GetToken(false);
        string sMAPIFolderID = GlobalFunctions.GetFolderEntryId(oMAPIFolder);
        string sGraphID = GetGraphID(sMailboxID, sMAPIFolderID);

        oResult = WRestCloudEMConnector.CreateInstance(_sBaseURL, _GraphAuthToken).GetLinkedFolder(sToken, sMailboxID, sGraphID);
     }
      catch (Exception ex)
      {
        WProdCloudLog.PublishException(ExceptionType.Log, ex, "LinkedFoldersForCloudEM::GetLinkedFolderInfo");
      }
      return oResult;
    }

    /// <summary>
    /// Returns an empty collection when not connected, otherwise the links of every known store.
    /// </summary>
    public IWObjects GetAllLinkedFolders(IiClientV2 clt, bool bRemoteServer = false)
    {
      IWObjects listLinkedFolders = null;
      try
      {
        if (IsServerConnected() == false)
        {
          WProdCloudLog.Error("LinkedFoldersForCloudEM::GetAllLinkedFolders - server is not connected", true);
          return new WObjects();
        }

        List<string> listStoreIDs = GetStoreIDs();
        listLinkedFolders = GetAllLinkedFolders(listStoreIDs);
      }
      catch (Exception ex)
      {
        WProdCloudLog.PublishException(ExceptionType.Log, ex, "LinkedFolderConnector::GetAllLinkedFoldersFromCloudEM");
      }
      return listLinkedFolders;
    }

    /// <summary>
    /// Outlook's Stores collection is 1-based, hence i runs from 1 to Count. If nothing was added,
    /// whether by failure or no stores, the MAPI session's default store is added as a fallback,
    /// possibly null; GetAllLinkedFolders skips null or empty IDs.
    /// </summary>
    protected static List<string> GetStoreIDs()
    {
      try
      {
        if (_listStoreIDs.Count > 0)
        {
          return _listStoreIDs;
        }

        Stores stores = OutlookApplication.Instance.GetNamespace("MAPI").Stores;
        for (int i = 1; i <= stores.Count; i++)
          _listStoreIDs.Add(stores[i].StoreID);
      }
      catch (Exception ex)
      {
        WProdCloudLog.PublishException(ExceptionType.Log, ex, "LinkedFolderConnector::GetStoreIDs");
      }

      if (_listStoreIDs.Count == 0)
        _listStoreIDs.Add(MAPISession.MXSession?.DefaultStore?.EntryId);

      return _listStoreIDs;
    }

    /// <summary>
    /// Uses one token and connector for all stores and queries once per non-empty store ID. An
    /// exception stops the remaining stores, but folders gathered so far are still returned.
    /// </summary>
    protected WObjects GetAllLinkedFolders(List<string> listStoreIDs)
    {
      daldaTia.Work.iwRestCloudEM.WRestResponseContracts.SyncLinkedFoldersGetData oResult = null;
      WObjects listLinkedFolders = new WObjects();
      try
      {
        if (listStoreIDs == null || listStoreIDs.Count == 0)
          return listLinkedFolders;

        string sToken = ConnectionMgr.GetToken(false);
        IWCloudEMConnector iWCloudEMConnector = WRestCloudEMConnector.CreateInstance(_sBaseURL, _GraphAuthToken);

        foreach (string sStoreID in listStoreIDs)
        {

          if (!string.IsNullOrEmpty(sStoreID))
          {
            string sMailboxID = GetStoreOwnerSmtpAddress(sStoreID);
            oResult = GetAllLinkedFolders(iWCloudEMConnector, sToken, sMailboxID);

            Log.Info(string.Format("{0} LinkFolders Count = {1}", sMailboxID, oResult?.Folders?.Length));
            AddToLinkedFolderLists(ref listLinkedFolders, oResult);
          }
        }
      }
      catch (Exception ex)
      {
        WProdCloudLog.PublishException(ExceptionType.Log, ex, "LinkedFoldersForCloudEM::GetAllLinkedFolders");
      }
      return listLinkedFolders;
    }

    /// <summary>
    /// Null or empty results add nothing; each returned folder is converted and appended.
    /// </summary>
    protected static void AddToLinkedFolderLists(ref WObjects listLinkedFolders,
                                    daldaTia.Work.iwRestCloudEM.WRestResponseContracts.SyncLinkedFoldersGetData oResult)
    {

      if (oResult == null || oResult.Folders == null || oResult.Folders.Length == 0)
        return;

      foreach (var item in oResult.Folders)
      {
        IWFilingFolder wFilingFolder = ConvertToFilingFolder(item);
        listLinkedFolders.AddItem(wFilingFolder);
      }
    }

    /// <summary>
    /// Returns null without calling the server when mailbox or token is empty, or when the
    /// connector is null.
    /// </summary>
    protected static daldaTia.Work.iwRestCloudEM.WRestResponseContracts.SyncLinkedFoldersGetData GetAllLinkedFolders(daldaTia.Work.iwRestCloudEM.IWCloudEMConnector iWCloudEMConnector, string sToken, string sMailboxID)
    {
      daldaTia.Work.iwRestCloudEM.WRestResponseContracts.SyncLinkedFoldersGetData oResult = null;

      try
      {
        if (string.IsNullOrEmpty(sMailboxID) || string.IsNullOrEmpty(sToken))
        {
          return oResult;
        }
        oResult = iWCloudEMConnector?.GetAllLinkedFolders(sToken, sMailboxID);
      }
      catch (Exception ex)
      {
        WProdCloudLog.PublishException(ExceptionType.Log, ex, "LinkedFoldersForCloudEM::GetAllLinkedFolders");
      }
      return oResult;
    }

    /// <summary>
    /// Records the address-to-store pair in StoreEmailIDCache, which GetFilingFolder and
    /// ConvertToFilingFolder use to map a mailbox back to its store. Returns an empty string when
    /// there is no MAPI session or the lookup throws.
    /// </summary>
    private static string GetStoreOwnerSmtpAddress(string sStoreID)
    {
      string sSMTPAddress = string.Empty;
      try
      {
        if (MAPISession.MXSession != null)
        {
          sSMTPAddress = MAPISession.GetStoreOwnerSmtpFromEntryId(MAPISession.MXSession, sStoreID);
          StoreEmailIDCache.Add(sSMTPAddress, sStoreID);
        }
      }
      catch (Exception ex)
      {
        WProdCloudLog.PublishException(ExceptionType.Log, ex, "LinkedFoldersForCloudEM::GetStoreOwnerSmtpAddress");
      }
      return sSMTPAddress;
    }

    /// <summary>
    /// Looks in CacheGraphIDs by MAPI entry ID first. On a miss the hex entry ID becomes bytes,
    /// then Base64 ("0A1B" gives bytes 0x0A 0x1B, then "Chs="), and is passed with the mailbox to
    /// the Graph connector command, which writes the ID and a token into the context. Non-empty IDs
    /// are cached and the token is stored on every miss, so callers must create their connector
    /// after this call. Exceptions, such as odd-length hex, are logged and whatever ID was obtained
    /// is returned, usually empty.
    /// </summary>
    private static string GetGraphID(string sMailboxID, string sMailFolderID)
    {
      string id = string.Empty;
      try
      {
        id = CacheGraphIDs.GetGraphID(sMailFolderID);
        if (!string.IsNullOrEmpty(id))
        {
          return id;
        }

        string sDecodedEntryID = Convert.ToBase64String(HexToByteArray(sMailFolderID));

        WOutlookGraphConnectorCmd oCmd = new WOutlookGraphConnectorCmd();
        IWContextItems oCtx = new WContextItems();

        oCtx.Add("daldaTia.MailboxID", sMailboxID);
        oCtx.Add("daldaTia.MAPIEntryID", sDecodedEntryID);

        oCmd.Initialize(oCtx);
        oCmd.Execute();

        id = oCtx.ObjectByName("daldaTia.MailGraphID")?.ToString();
        if (!string.IsNullOrEmpty(id))
        {
          CacheGraphIDs.Add(sMailFolderID, id);
        }
        _GraphAuthToken = oCtx.ObjectByName("daldaTia.GraphAuthToken")?.ToString();
      }
      catch (Exception ex)
      {
        WProdCloudLog.PublishException(ExceptionType.Log, ex, "LinkedFoldersForCloudEM::GetGraphID");
      }

      return id;
    }

    /// <summary>
    /// Reads pairs of hex digits, high digit first: "1F" gives 0x1F, 31. Odd-length input throws,
    /// which GetGraphID catches.
    /// </summary>
    private static byte[] HexToByteArray(string hex)
    {
      if (hex.Length % 2 == 1)
        throw new ArgumentNullException("The binary key " + hex + " cannot have an odd number of digits");

      byte[] arr = new byte[hex.Length >> 1];

      for (int i = 0; i < hex.Length >> 1; ++i)
      {
        arr[i] = (byte)((GetHexVal(hex[i << 1]) << 4) + (GetHexVal(hex[(i << 1) + 1])));
      }

      return arr;
    }

    /// <summary>
    /// Maps by ASCII code: digits subtract 48, uppercase letters 55, lowercase letters 87, so 'B'
    /// (66) and 'b' (98) both give 11.
    /// </summary>
    private static int GetHexVal(char hex)
    {
      int val = (int)hex;
      return val - (val < 58 ? 48 : (val < 97 ? 55 : 87));
    }

    /// <summary>
    /// Builds the local record from the link just requested, before the server confirms it. The
    /// store ID comes from StoreEmailIDCache, so GetStoreOwnerSmtpAddress must already have run for
    /// that mailbox, as it does in CreateLinkedFolder. Database and folder_id are split at the
    /// first '!' and stay unset without one. On an exception the partly filled record is still
    /// returned.
    /// </summary>
    protected static IWFilingFolder GetFilingFolder(MappedFolderInfo oMappedFolderInfo)
    {
      IWFilingFolder oFilingFolder = new WFilingFolder();
      try
      {
        oFilingFolder.folder_entryid = oMappedFolderInfo.MailFolderID;
        oFilingFolder.sid = 0;
        string sWorkFolderId = oMappedFolderInfo.WorkFolderID;
        oFilingFolder.store_entryid = StoreEmailIDCache.GetStoreID(oMappedFolderInfo.MailboxID);

        int nSeperator = sWorkFolderId.IndexOf('!');
        if (nSeperator != -1)
        {
          oFilingFolder.Database = sWorkFolderId.Substring(0, nSeperator);
          oFilingFolder.folder_id = sWorkFolderId.Substring(nSeperator + 1);
        }

        oFilingFolder.filing_option = oMappedFolderInfo.DeleteAfterFiling ? 2 : 1;

        if (oMappedFolderInfo.FileAsPrivate)
        {
          oFilingFolder.other_properties.AddItem("profile-shareaccess=private");
        }
      }
      catch (Exception ex)
      {
        WProdCloudLog.PublishException(ExceptionType.Log, ex, "LinkedFoldersForCloudEM::GetFilingFolder");
      }
      return oFilingFolder;
    }

    /// <summary>
    /// Same mapping as GetFilingFolder but from a server record; a null DeleteAfterFiling or
    /// FileAsPrivate counts as false, giving filing_option 1 and no private property. A null
    /// Source, Target or Options throws inside the try and a partly filled record is returned.
    /// </summary>
    protected static IWFilingFolder ConvertToFilingFolder(daldaTia.Work.iwRestCloudEM.WRestResponseContracts.LinkedFilingFolder oLinkedFolder)
    {
      IWFilingFolder oFilingFolder = new WFilingFolder();
      try
      {
        oFilingFolder.folder_entryid = oLinkedFolder.Source.MailFolderEntryID;
        oFilingFolder.sid = 0;
        string sWorkFolderId = oLinkedFolder.Target.FolderId;
        oFilingFolder.store_entryid = StoreEmailIDCache.GetStoreID(oLinkedFolder.Source.MailboxId);

        int nSeperator = sWorkFolderId.IndexOf('!');
        if (nSeperator != -1)
        {
          oFilingFolder.Database = sWorkFolderId.Substring(0, nSeperator);
          oFilingFolder.folder_id = sWorkFolderId.Substring(nSeperator + 1);
        }

        oFilingFolder.filing_option = oLinkedFolder.Options.DeleteAfterFiling != null && (bool)oLinkedFolder.Options.DeleteAfterFiling ? 2 : 1;

        if (oLinkedFolder.Options.FileAsPrivate.HasValue && oLinkedFolder.Options.FileAsPrivate.Value)
        {
          oFilingFolder.other_properties.AddItem("profile-shareaccess=private");
        }
      }
      catch (Exception ex)
      {
        WProdCloudLog.PublishException(ExceptionType.Log, ex, "LinkedFoldersForCloudEM::ConvertToFilingFolder");
      }
      return oFilingFolder;
    }

    /// <summary>
    /// Returns null when the folder is missing, the server is not connected, no link is found or an
    /// error occurs; errors go to the local log only.
    /// </summary>
    public IWFilingFolder GetWorkLinkedFolder(object objOutlookFolder)
    {
      IWFilingFolder oFilingFolder = null;
      Folder oFolder = objOutlookFolder as Folder;
      try
      {
        if (oFolder == null || IsServerConnected() == false)
        {
          WProdCloudLog.Error("LinkedFoldersForCloudEM::GetWorkLinkedFolder - Object is null or server is not connected", true);
          return null;
        }

        daldaTia.Work.iwRestCloudEM.WRestResponseContracts.LinkedFolderGetData oResult = GetLinkedFolderInfo(oFolder) as daldaTia.Work.iwRestCloudEM.WRestResponseContracts.LinkedFolderGetData;
        if (oResult == null || oResult.Folder == null)
        {
          WProdCloudLog.Error("GetWorkLinkedFolder - unable to get Folder object", true);
          return oFilingFolder;
        }

        oFilingFolder = ConvertToFilingFolder(oResult.Folder);
      }
      catch (Exception ex)
      {
        WProdCloudLog.PublishException(ExceptionType.LocalLog, ex, "GetWorkLinkedFldr");
      }
      return oFilingFolder;
    }

    /// <summary>
    /// Returns false for a missing folder, no connection or no mailbox address; otherwise the
    /// result of PostDirtyFolderRequest.
    /// </summary>
    public bool SyncALinkedFolder(object objMAPIFolder)
    {
      bool bRetVal = false;
      try
      {
        Microsoft.Office.Interop.Outlook.MAPIFolder oMApiFolder = objMAPIFolder as Microsoft.Office.Interop.Outlook.MAPIFolder;
        if (oMApiFolder == null || IsServerConnected() == false)
        {
          WProdCloudLog.Error("LinkedFoldersForCloudEM::SyncALinkedFolder - mapiFolder is NULL or server is not connected", true);
          return bRetVal;
        }

        string sMAPIFolderID = GlobalFunctions.GetFolderEntryId(oMApiFolder);
        string sMailboxID = GetStoreOwnerSmtpAddress(oMApiFolder.StoreID);


        if (string.IsNullOrWhiteSpace(sMailboxID))
        {
          WProdCloudLog.Error("LinkedFoldersForCloudEM::SyncALinkedFolder - MailboxID is NULL", true);
          return bRetVal;
        }

        bRetVal = PostDirtyFolderRequest(sMailboxID, sMAPIFolderID);

      }
      catch (Exception ex)
      {
        WProdCloudLog.PublishException(ExceptionType.Log, ex, "LinkedFoldersForCloudEM::CreateLinkedFoldersForCloudEM");
      }
      return bRetVal;
    }

    /// <summary>
    /// DelaySync is set when Outlook runs in cached mode. As elsewhere, the Graph ID is resolved
    /// before the connector is created. Returns true for any non-null server result; empty
    /// arguments, a missing Graph ID or an exception give false.
    /// </summary>
    protected static bool PostDirtyFolderRequest(string sMailboxID, string sMailFolderID)
    {
      bool bRetVal = false;
      try
      {
        if (string.IsNullOrWhiteSpace(sMailboxID) || string.IsNullOrWhiteSpace(sMailFolderID))
        {
          return bRetVal;
        }

        bool bDelaySync = GlobalFunctions.IsOutlookInCacheMode();

        string sToken = ConnectionMgr.GetToken(false);
        string sGraphID = GetGraphID(sMailboxID, sMailFolderID);

        IWCloudEMConnector iWCloudEMConnector = WRestCloudEMConnector.CreateInstance(_sBaseURL, _GraphAuthToken);
        if (string.IsNullOrWhiteSpace(sGraphID))
        {
          WProdCloudLog.Error("LinkedFoldersForCloudEM::PostDirtyFolderRequest - unable to get GraphID for " + sMailboxID, true);
          return bRetVal;
        }

        MappedFolderInfo oMappedFolderInfo = new MappedFolderInfo
        {
          Token = sToken,
          MailboxID = sMailboxID,
          MailFolderGraphID = sGraphID,
          MailFolderID = sMailFolderID,
          DelaySync = bDelaySync
        };

        object result = iWCloudEMConnector.SyncALinkedFolder(oMappedFolderInfo);
        bRetVal = result != null;
      }
      catch (Exception ex)
      {
        WProdCloudLog.PublishException(ExceptionType.Log, ex, "LinkedFoldersForCloudEM::PostDirtyFolderRequest");
      }
      return bRetVal;
    }

    /// <summary>
    /// Serves callers that hold a filing folder instead of an Outlook folder, mapping its store
    /// entry ID to the mailbox address. Unlike SyncALinkedFolder it does not check the connection
    /// first.
    /// </summary>
    public bool NotifyDirtyFolderRequest(IWFilingFolder wFilingFolder)
    {
      if (wFilingFolder == null ||
          string.IsNullOrEmpty(wFilingFolder.folder_entryid) ||
          string.IsNullOrEmpty(wFilingFolder.store_entryid))
      {
        return false;
      }

      return PostDirtyFolderRequest(GetStoreOwnerSmtpAddress(wFilingFolder.store_entryid), wFilingFolder.folder_entryid);
    }

    public LinkFolderConnectorEnum GetLinkFolderConnector()
    {
      return LinkFolderConnectorEnum.CloudEM;
    }

    /// <summary>
    /// Sends one retry request per distinct store: three folders in two stores send two requests.
    /// Each item is cast to Folder, so an item of another type throws and the catch ends the loop
    /// after logging.
    /// </summary>
    public void RetryFiling(List<Object> listFolders)
    {
      try
      {
        List<string> listStoreIDs = new List<string>();
        string watchDogAction = "1"; //retry unmapped filings

        if (listFolders == null || listFolders.Count == 0 || IsServerConnected() == false)
        {
          WProdCloudLog.Error("LinkedFoldersForCloudEM::RetryFiling - mapiFolder is NULL or server is not connected", true);
          return;
        }

        string sToken = ConnectionMgr.GetToken(false);
        foreach (Folder item in listFolders)
        {
          if (!listStoreIDs.Contains(item.StoreID))
          {
            listStoreIDs.Add(item.StoreID);
            string sMailboxID = GetStoreOwnerSmtpAddress(item.StoreID);

            WRestCloudEMConnector.CreateInstance(_sBaseURL, _GraphAuthToken).RetryFiling(sToken, watchDogAction, sMailboxID);
          }
        }
      }
      catch (Exception ex)
      {
        WProdCloudLog.PublishException(ExceptionType.Log, ex, "LinkedFoldersForCloudEM::RetryFiling");
      }

    }


    /// <summary>
    /// Returns true and shows a warning when LinkedFoldersList reports a pending job for this
    /// folder's entry ID; non-MAPI objects and errors return false.
    /// </summary>
    public bool CheckLinkedFolderInProcess(object objMAPIFolder)
    {
      bool bInprocess = false;

      try
      {
        Microsoft.Office.Interop.Outlook.MAPIFolder oFolder = objMAPIFolder as Microsoft.Office.Interop.Outlook.MAPIFolder;
        if (oFolder == null)
        {
          return bInprocess;
        }

        if (LinkedFoldersList.IsOutlookFolderInProcess(GlobalFunctions.GetFolderEntryId(oFolder)))
        {
          Log.Info("CheckLinkedFolderInProcess - " + oFolder.Name + " is in process...");
          iwMessageBox.Show(LocalizableResources.W_DOC_400, LocalizableResources.daldaTiaLabel, MessageBoxButtons.OK, MessageBoxIcon.Warning);
          bInprocess = true;
        }
      }
      catch (Exception ex)
      {
        WProdCloudLog.PublishException(ExceptionType.Log, ex, "LinkedFoldersForCloudEM::CheckLinkedFolderInProcess");
      }

      return bInprocess;
    }

  }
}
