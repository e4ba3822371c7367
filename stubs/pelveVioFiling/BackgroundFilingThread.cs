// Stand-in for the maker's background filing library (pelveVioFiling): runs queued filing tasks again and reports the filed folders.
using System;
using System.Collections.Generic;
using System.Linq;
using daldaTia.IWInterfaces;
using pelveVioEMMCommon;

namespace pelveVioFiling
{
    public class BackgroundFilingThread
    {
        public static bool m_bIsThreadRunning => FilingEngine.IsRunning;

        public static event EventHandler<IWFolder> OnFilingCompleted;

        public void ProcessTasks(List<IFilingTasks> listTasks, FilingTaskAdditionalInfo addiInfo)
        {
            var folders = new List<IWFolder>();
            FilingEngine.Enter();
            try
            {
                foreach (IFilingTasks tasks in listTasks ?? new List<IFilingTasks>())
                {
                    foreach (IFilingTask task in tasks)
                    {
                        IEnumerable<IFilingTask> open = task is FilingTask known ? new[] { known } : FilingTaskTable.SelectPending(task.EMailEntryId, null);
                        foreach (FilingTask queued in open.OfType<FilingTask>())
                        {
                            folders.AddRange(Refile(queued.TaskId).Folders);
                        }
                    }
                }
            }
            finally
            {
                FilingEngine.Leave();
            }
            FilingEngine.PublishResults(folders);
        }

        internal static FilingOutcome Refile(int taskId)
        {
            FilingTaskRow row = FilingTaskTable.Get(taskId);
            if (row == null)
            {
                return new FilingOutcome { Error = "No such filing task." };
            }
            object item = FilingEngine.FindItem(row.EMailEntryId, row.StoreEntryId);
            if (item == null)
            {
                var missing = new FilingOutcome { Error = "The e-mail of the filing task was not found." };
                FilingTaskTable.SetResult(taskId, FilingTaskRow.Failed, null, missing.Error);
                return missing;
            }
            return FilingEngine.FileAndRecord(item, row.Monikers, row.FilingOptions, null, taskId, row.Attributes);
        }

        internal static void RaiseFilingCompleted(IWFolder folder)
        {
            OnFilingCompleted?.Invoke(null, folder);
        }
    }
}
