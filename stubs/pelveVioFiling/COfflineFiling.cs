// Stand-in for the maker's e-mail-management common library (pelveVioEMMCommon): files the requests queued while offline (folder copies and e-mails).
using System.Collections.Generic;
using daldaTia.IWInterfaces;
using pelveVioFiling;

namespace pelveVioEMMCommon
{
    public class COfflineFiling
    {
        public int m_nLastRequestID { get; set; }

        public bool SentItem { get; set; }

        public void DoWork()
        {
            var folders = new List<IWFolder>();
            FilingEngine.Enter();
            try
            {
                if (!SentItem)
                {
                    foreach (CFolderInfo info in iwovEFSWrapper.GetPendingFolderInfos(m_nLastRequestID))
                    {
                        new teldeRa.CClientSideFoldersCopy(info).Execute();
                    }
                }
                foreach (FilingTaskRow row in FilingTaskTable.QueuedForOffline(m_nLastRequestID, SentItem))
                {
                    folders.AddRange(BackgroundFilingThread.Refile(row.TaskId).Folders);
                }
            }
            finally
            {
                FilingEngine.Leave();
            }
            FilingEngine.PublishResults(folders);
        }
    }
}
