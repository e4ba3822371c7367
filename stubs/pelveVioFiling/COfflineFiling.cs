// Stand-in for the maker's e-mail-management common library (pelveVioEMMCommon): files the requests queued while offline (folder copies and e-mails).
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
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
                        // The folder's own progress shows at the bottom right of the screen while it is filed.
                        Rectangle area = Screen.PrimaryScreen.WorkingArea;
                        var progress = new teldeRa.FolderProgressDialog(new teldeRa.RECT { Left = area.Left, Top = area.Top, Right = area.Right, Bottom = area.Bottom });
                        progress.Show();
                        Application.DoEvents();
                        if (new teldeRa.CClientSideFoldersCopy(info).Execute() && !info.m_bCopy)
                        {
                            teldeRa.GlobalFunctions.DeleteOutlookFolder(info);
                        }
                        progress.Close();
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
