/*
 * Watches one Outlook folder that is linked to a server folder and tells the server when new items
 * arrive. The constructor records the folder, its link data and entry ID and hooks the folder's
 * ItemAdd event; CleanUp unhooks it. Each ItemAdd passes a time throttle, then
 * NotifyMarkedFolderIsDirtyFilingRequest either sends an email filing request built by
 * CreateFilingRequest or posts a folder notification on a background task, depending on
 * configuration.
 */
using Microsoft.Office.Interop.Outlook;
using System;
using pelveVioEMMCommon;
using System.Diagnostics;
using daldaTia.Utilities;
using System.Timers;
using System.Threading.Tasks;

using daldaTia.IWInterfaces;
using daldaTia.iwObjects;
using Exception = System.Exception;

namespace teldeRa
{
    public class MarkedFolders
    {
        #region Members
        private Microsoft.Office.Interop.Outlook.MAPIFolder _outlookFolder = null; // outlook folder pointer
        /// <summary>
        /// Kept in a field so the Items object whose event is hooked stays referenced for this
        /// object's lifetime; CleanUp drops it.
        /// </summary>
        private Microsoft.Office.Interop.Outlook.Items _items = null; // Outlook items for ItemAdd event registration
        private CLinkFolder _FolderMap = null;
        /// <summary>
        /// Time of the last notification sent; it starts at DateTime's default value, so the first
        /// event always sends.
        /// </summary>
        private DateTime _previousTicks;
        #endregion

        public MarkedFolders(MAPIFolder folder, CLinkFolder map)
        {
            _outlookFolder = folder;
            _FolderMap = map;
            EntryiD = folder.EntryID;
            _items = folder.Items;
            _items.ItemAdd += _items_ItemAdd;
        }

        /// <summary>
        /// Builds the link from the filing folder's ID and database plus the Outlook folder's entry
        /// and store IDs, then runs the main constructor.
        /// </summary>
        public MarkedFolders(MAPIFolder folder, IWFilingFolder filingFolder)
            : this(folder, new CLinkFolder { m_strFolderID = filingFolder.folder_id, m_strDatabase = ((IWObject)filingFolder).Database, m_strFolderEntryID = folder.EntryID, m_strStoreEntryID = folder.StoreID })
        {
        }

        /// <summary>
        /// Unhooks ItemAdd before dropping the Items reference; afterwards the notify method does
        /// nothing, because the folder field is null.
        /// </summary>
        public void CleanUp()
        {
            if (_items != null)
            {
                _items.ItemAdd -= _items_ItemAdd;
                _items = null;
            }
            _outlookFolder = null;
        }

        #region Methods
        public void _items_ItemAdd(object Item) // Outlook Event Handler ItemAdd to ensure a filing request is sent when a new item is added to a marked folder
        {
            Log.Debug("**Begin _items_ItemAdd()",0);
            // Elapsed time is measured from the last notification, not the last event: with events
            // at 0, 100 and 200 ms, the first and third send and the second is skipped.
            long lTicks = System.DateTime.Now.Ticks - _previousTicks.Ticks;
            // A tick is 100 ns, so 10,000,000 ticks make a second and 10,000 a millisecond;
            // together the two checks send whenever more than 150 ms have passed.
            long lTotalSeconds = lTicks / 10000000;
            bool bNotifyDirtyFolder = false;

            if (lTotalSeconds > 0)
            {
                bNotifyDirtyFolder = true;
            }
            else
            {
                long lMilliseconds = lTicks / 10000;
                if (lMilliseconds > 150)
                {
                    bNotifyDirtyFolder = true;
                }
            }

            if (bNotifyDirtyFolder)
            {
                NotifyMarkedFolderIsDirtyFilingRequest();
                _previousTicks = System.DateTime.Now;
            }

            Log.Debug("**End _items_ItemAdd()",0);
        }

        /// <summary>
        /// Fills a filing request for this folder: mailbox and folder from the Outlook store and
        /// entry IDs, project and database from the link. The author is the mailbox user for the
        /// store, falling back to the logged-in user when empty; the operator is always the
        /// logged-in user.
        /// </summary>
        private IWEMFilingRequest CreateFilingRequest(IiClientV2 oClient)
        {

            IWEMFilingRequest oFilingRequest = new WEMFilingRequest();
            IWEmailFilingProfile oProfile = oFilingRequest.EmailFilingProfile;
            oProfile.MailboxID = _outlookFolder.StoreID;
            oProfile.FolderID = _outlookFolder.EntryID;
            oProfile.ProjectID = _FolderMap.m_strFolderID;
            ((IWObject)oFilingRequest).Database = _FolderMap.m_strDatabase;

            oProfile.Options = 5;
            oProfile.Type = 2;
            oProfile.Status = -1;
            oProfile.SubmitDate = System.DateTime.Now;
            string sEmailAuthor = WorkUser.GetWorkSiteUser(_outlookFolder.StoreID, oClient);
            string sEmailOperator = WorkUser.GetLoginWorkSiteUser(oClient);
            
            if(string.IsNullOrEmpty(sEmailAuthor))
            {
                sEmailAuthor = sEmailOperator;
            }
            
            oProfile.User = sEmailAuthor;
            oProfile.Operator = sEmailOperator; 
            Log.Debug("MarkedFolder.NotifyMarkedFolderIsDirtyFilingRequest--Author: " + sEmailAuthor + " Operator: "+ sEmailOperator,0);
            oFilingRequest.Operation = WEMOperation.WEMOperation_MarkedFolderIsDirty;

            return oFilingRequest;
        }

        public virtual void NotifyMarkedFolderIsDirtyFilingRequest()
        {
            Log.Debug("*Begin NotifyMarkedFolderIsDirtyFilingRequest()",0);

            IWObjects objs = new WObjects();

            try
            {
                if (_outlookFolder != null && _FolderMap != null)
                {
                    // The client is chosen by the object ID database!folderID, so a link with
                    // database DB1 and folder 123 asks for DB1!123; with no client nothing is
                    // sent.
                    IiClientV2 oClient = pelveVioEMMCommon.ConnectionMgr.GetRestClientByObjectID(_FolderMap.m_strDatabase + '!' + _FolderMap.m_strFolderID);
                    if (oClient != null)
                    {
                        IWEMFilingRequest filingRequest = CreateFilingRequest(oClient);
                        objs.AddItem(filingRequest);
                        string strResponse = string.Empty;
                        // At most one path runs: server-side filing with mapped folders off sends
                        // the request and returns; mapped folders on sends only the folder
                        // notification; otherwise the built request is not sent.
                        if (ServerSettings.IsServerSideFilingEnabled() && !ConfigFileReader.EnableMappedFolder)
                        {
                            oClient.EmailFilingRequest(objs, _FolderMap.m_strDatabase, ref strResponse);
                            Log.Debug("EmailFilingRequest to server",0);
                            Log.Debug("*End NotifyMarkedFolderIsDirtyFilingRequest()",0);
                            return;
                        }

                        if (ConfigFileReader.EnableMappedFolder == true)
                        {
                            // Send a folder notification to IWWCS
                            WFilingFolder folder = new WFilingFolder()
                            {
                                ServerName = oClient.RestUrl
                            };
                            ((WObjectBase)folder).Database = _FolderMap.m_strDatabase;
                            folder.store_entryid = _outlookFolder.StoreID;
                            folder.folder_entryid = _outlookFolder.EntryID;
                            folder.folder_id = _FolderMap.m_strFolderID;
                            folder.folder_name = _outlookFolder.FullFolderPath; // Send FullFolderPath instead of Name
                            folder.mailbox_owner = WorkUser.GetWorkSiteUser(_outlookFolder.StoreID, oClient);
                            IWFilingFolder wFilingFolder = folder;

                            Log.Debug("DirtyFolderNotification to IWWCS",0);
                            // Started without waiting, so this method returns at once and an
                            // exception inside Send does not reach the catch below.
                            Task.Factory.StartNew(() => WcsNotify.Send(wFilingFolder));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.EXCEPTION, ex, "NotifyMarkedFolderIsDirtyFilingRequest:_items_ItemAdd");
            }
            Log.Debug("*End NotifyMarkedFolderIsDirtyFilingRequest()",0);
        }
        #endregion

        #region Properties
        public string Name { get; set; }
        public virtual string EntryiD 
        { 
            get; 
            set; 
        }
        #endregion

    }
}
