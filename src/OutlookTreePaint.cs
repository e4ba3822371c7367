using System;
using System.Collections.Generic;
using System.Linq;

using daldaTia.IWInterfaces;
using daldaTia.iwObjects;
using daldaTia.Utilities;
using pelveVioEMMCommon;

using Outlook = Microsoft.Office.Interop.Outlook;

namespace teldeRa
{
    /// <summary>
    /// Paints the linked-folder icon on the Outlook folders that are linked to server folders. One
    /// painter exists per process, made by Initialize; it keeps the set of linked folders read from
    /// the suggestion database's link table and the queue of finished link jobs. The painting
    /// methods run on the Outlook UI thread (the start timer, or NotifyWindow's posted messages);
    /// the set and the queue may be changed from any thread.
    /// </summary>
    public class OutlookTreePaint
    {
        private const string LinkedIconID = "FolderWorksite";

        private static OutlookTreePaint s_instance = null;
        private static volatile bool s_bStartupCompleted = false;
        private static readonly object s_queueLock = new object();
        // Jobs may finish before the painter exists, so the queue does not belong to the instance.
        private static readonly Queue<LinkedFolderJobInfo> s_paintQueue = new Queue<LinkedFolderJobInfo>();
        private static stdole.StdPicture s_linkedIcon = null;

        private readonly Outlook.NameSpace m_namespace;
        private readonly object m_lock = new object();
        private readonly List<CLinkFolder> m_folders = new List<CLinkFolder>();
        // Entry IDs of the folders that carry the icon now, so an unlinked folder can be cleared.
        private readonly HashSet<string> m_paintedEntryIDs = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        private OutlookTreePaint(Outlook.NameSpace ns)
        {
            m_namespace = ns;
        }

        public static bool IsInitialized
        {
            get { return s_instance != null; }
        }

        /// <summary>
        /// True once Initialize has read the link table and painted the folders, also when that
        /// failed, so the threads that wait for it are not held for ever.
        /// </summary>
        public static bool StartupCompleted
        {
            get { return s_bStartupCompleted; }
        }

        /// <summary>
        /// The set of linked folders. Before Initialize the set has no painter behind it, so changes
        /// are dropped; Initialize then reads them from the link table.
        /// </summary>
        public static LinkedFoldersSet Folders
        {
            get { return new LinkedFoldersSet(s_instance); }
        }

        public static void Initialize(Outlook.NameSpace ns)
        {
            Log.TraceEnter();
            try
            {
                if (s_instance != null || ns == null)
                {
                    return;
                }
                OutlookTreePaint painter = new OutlookTreePaint(ns);
                s_instance = painter;
                painter.LoadFromDatabase();
                painter.PaintAll();
                ProcessPaintQueue();
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.ERROR, ex, "OutlookTreePaint::Initialize");
            }
            finally
            {
                s_bStartupCompleted = true;
                Log.TraceExit();
            }
        }

        /// <summary>
        /// Sets or clears the linked icon of one folder.
        /// </summary>
        public static void SetLinkedFolderIcon(Outlook.MAPIFolder folder, bool bLinked)
        {
            if (folder == null)
            {
                return;
            }
            try
            {
                folder.SetCustomIcon(bLinked ? LinkedIcon : null);
                s_instance?.MarkPainted(folder.EntryID, bLinked);
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.ERROR, ex, "OutlookTreePaint::SetLinkedFolderIcon");
            }
        }

        /// <summary>
        /// Queues a finished link job; its folder is painted at the next ProcessPaintQueue or
        /// UpdateIcons.
        /// </summary>
        public static void AddToPaintQueue(LinkedFolderJobInfo job)
        {
            if (job == null)
            {
                return;
            }
            lock (s_queueLock)
            {
                s_paintQueue.Enqueue(job);
            }
        }

        /// <summary>
        /// Paints the folders of the queued jobs: a link job sets the icon and adds its link, an
        /// unlink job clears it, and any other job gives the folder the icon its entry in the link
        /// set calls for.
        /// </summary>
        public static void ProcessPaintQueue()
        {
            OutlookTreePaint painter = s_instance;
            if (painter == null)
            {
                return;
            }
            while (true)
            {
                LinkedFolderJobInfo job;
                lock (s_queueLock)
                {
                    if (s_paintQueue.Count == 0)
                    {
                        break;
                    }
                    job = s_paintQueue.Dequeue();
                }
                try
                {
                    Outlook.MAPIFolder folder = job.MAPIFolder ?? painter.FindFolder(job.MAPIFolderID, null);
                    if (folder == null)
                    {
                        Log.Debug("OutlookTreePaint::ProcessPaintQueue - folder not found: " + job.MAPIFolderID);
                        continue;
                    }
                    bool bLinked;
                    switch (job.JobType)
                    {
                        case LINKED_FOLDER_JOBTYPE.LINK_FOLDER:
                            bLinked = true;
                            painter.AddLink(job.FilingFolder);
                            break;
                        case LINKED_FOLDER_JOBTYPE.UNLINK_FOLDER:
                            bLinked = false;
                            break;
                        default:
                            bLinked = painter.HasFolder(string.IsNullOrEmpty(job.MAPIFolderID) ? folder.EntryID : job.MAPIFolderID);
                            break;
                    }
                    SetLinkedFolderIcon(folder, bLinked);
                }
                catch (Exception ex)
                {
                    WProdCloudLog.PublishException(ExceptionType.ERROR, ex, "OutlookTreePaint::ProcessPaintQueue");
                }
            }
        }

        /// <summary>
        /// Reads the link table again and repaints: linked folders get the icon, folders that lost
        /// their link lose it, and the queued jobs are painted last.
        /// </summary>
        public static void UpdateIcons()
        {
            OutlookTreePaint painter = s_instance;
            if (painter == null)
            {
                return;
            }
            try
            {
                painter.LoadFromDatabase();
                painter.PaintAll();
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.ERROR, ex, "OutlookTreePaint::UpdateIcons");
            }
            ProcessPaintQueue();
        }

        public void Add(CLinkFolder folder)
        {
            if (folder == null || string.IsNullOrEmpty(folder.m_strFolderEntryID))
            {
                return;
            }
            lock (m_lock)
            {
                m_folders.RemoveAll(f => IsSameEntryID(f.m_strFolderEntryID, folder.m_strFolderEntryID)
                    && string.Equals(f.m_strDatabase, folder.m_strDatabase, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(f.m_strFolderID, folder.m_strFolderID, StringComparison.OrdinalIgnoreCase));
                m_folders.Add(folder);
            }
        }

        /// <summary>
        /// A finished cloud link job carries its link: the folder's entry in the set and its row in
        /// the link table name it, as a direct link's do.
        /// </summary>
        private void AddLink(IWFilingFolder link)
        {
            if (link == null)
            {
                return;
            }
            RemoveAllMatching(link.folder_entryid);
            Add(new CLinkFolder
            {
                m_strFolderID = link.folder_id,
                m_iServerSid = link.sid,
                m_strDatabase = link.Database,
                m_strStoreEntryID = link.store_entryid,
                m_strFolderEntryID = link.folder_entryid,
                m_strFolderName = link.folder_name
            });
            Globals.SuggestionDB?.UpdateLinkFolder(link.folder_entryid, link.store_entryid, link.folder_name, link.folder_id, link.Database, link.sid);
        }

        public void RemoveAllMatching(string sEntryID)
        {
            if (string.IsNullOrEmpty(sEntryID))
            {
                return;
            }
            lock (m_lock)
            {
                m_folders.RemoveAll(f => IsSameEntryID(f.m_strFolderEntryID, sEntryID));
            }
        }

        public int FolderCount
        {
            get
            {
                lock (m_lock)
                {
                    return m_folders.Count;
                }
            }
        }

        public bool HasFolder(string sEntryID)
        {
            if (string.IsNullOrEmpty(sEntryID))
            {
                return false;
            }
            lock (m_lock)
            {
                return m_folders.Any(f => IsSameEntryID(f.m_strFolderEntryID, sEntryID));
            }
        }

        private static stdole.StdPicture LinkedIcon
        {
            get
            {
                if (s_linkedIcon == null)
                {
                    s_linkedIcon = GlobalFunctions.getImages(LinkedIconID) as stdole.StdPicture;
                }
                return s_linkedIcon;
            }
        }

        private static bool IsSameEntryID(string sLeft, string sRight)
        {
            return string.Equals(sLeft, sRight, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Replaces the set with the rows of the link table. Without a suggestion database the set
        /// is left as it is.
        /// </summary>
        private void LoadFromDatabase()
        {
            iwovEFSWrapper oSuggestionDB = Globals.SuggestionDB;
            if (oSuggestionDB == null)
            {
                Log.Debug("OutlookTreePaint::LoadFromDatabase - no suggestion database");
                return;
            }
            List<CLinkFolder> oLinkFolders = oSuggestionDB.GetLinkFolders("*") ?? new List<CLinkFolder>();
            lock (m_lock)
            {
                m_folders.Clear();
                m_folders.AddRange(oLinkFolders.Where(f => f != null && !string.IsNullOrEmpty(f.m_strFolderEntryID)));
            }
            Log.Debug("OutlookTreePaint::LoadFromDatabase - linked folders: " + oLinkFolders.Count);
        }

        /// <summary>
        /// Gives every folder of the set the icon and clears it from the folders painted before that
        /// are no longer in the set. Folders this profile cannot open are skipped.
        /// </summary>
        private void PaintAll()
        {
            List<CLinkFolder> oLinked;
            List<string> oNoLongerLinked;
            lock (m_lock)
            {
                oLinked = m_folders.ToList();
                oNoLongerLinked = m_paintedEntryIDs.Where(id => !m_folders.Any(f => IsSameEntryID(f.m_strFolderEntryID, id))).ToList();
            }

            var oDone = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (CLinkFolder link in oLinked)
            {
                if (!oDone.Add(link.m_strFolderEntryID))
                {
                    continue;
                }
                Outlook.MAPIFolder folder = FindFolder(link.m_strFolderEntryID, link.m_strStoreEntryID);
                if (folder != null)
                {
                    SetLinkedFolderIcon(folder, true);
                }
            }

            foreach (string sEntryID in oNoLongerLinked)
            {
                Outlook.MAPIFolder folder = FindFolder(sEntryID, null);
                if (folder != null)
                {
                    SetLinkedFolderIcon(folder, false);
                }
                else
                {
                    MarkPainted(sEntryID, false);
                }
            }
        }

        private Outlook.MAPIFolder FindFolder(string sEntryID, string sStoreID)
        {
            if (string.IsNullOrEmpty(sEntryID) || m_namespace == null)
            {
                return null;
            }
            try
            {
                if (string.IsNullOrEmpty(sStoreID))
                {
                    return m_namespace.GetFolderFromID(sEntryID);
                }
                return m_namespace.GetFolderFromID(sEntryID, sStoreID);
            }
            catch (Exception ex)
            {
                Log.Debug("OutlookTreePaint::FindFolder - " + sEntryID + ": " + ex.Message);
                return null;
            }
        }

        private void MarkPainted(string sEntryID, bool bLinked)
        {
            if (string.IsNullOrEmpty(sEntryID))
            {
                return;
            }
            lock (m_lock)
            {
                if (bLinked)
                {
                    m_paintedEntryIDs.Add(sEntryID);
                }
                else
                {
                    m_paintedEntryIDs.Remove(sEntryID);
                }
            }
        }
    }
}
