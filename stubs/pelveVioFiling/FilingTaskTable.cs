// Stand-in for the maker's background filing library (pelveVioFiling): the filing-task table kept in the local filing database.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using pelveVioEMMCommon;

namespace pelveVioFiling
{
    internal static class FilingTaskTable
    {
        public static int Add(MailFields fields, IEnumerable<string> monikers, int filingOptions, string status, Dictionary<string, string> attributes)
        {
            return LocalFilingDb.Write(d =>
            {
                var row = new FilingTaskRow
                {
                    TaskId = d.NextId++,
                    EMailEntryId = fields.EntryID,
                    SearchKey = fields.SearchKey,
                    StoreEntryId = fields.StoreID,
                    Subject = fields.Subject,
                    Monikers = monikers.ToList(),
                    FilingOptions = filingOptions,
                    Attributes = attributes ?? new Dictionary<string, string>(),
                    SentItem = fields.Sent,
                    Status = status,
                    Created = DateTime.Now
                };
                d.Tasks.Add(row);
                return row.TaskId;
            });
        }

        public static int FindOpen(string entryId, IEnumerable<string> monikers)
        {
            if (string.IsNullOrEmpty(entryId))
            {
                return 0;
            }
            var wanted = new HashSet<string>(monikers, StringComparer.OrdinalIgnoreCase);
            return LocalFilingDb.Read(d => d.Tasks.Where(t => t.Status != FilingTaskRow.Filed
                    && string.Equals(t.EMailEntryId, entryId, StringComparison.OrdinalIgnoreCase)
                    && wanted.SetEquals(t.Monikers))
                .Select(t => t.TaskId).FirstOrDefault());
        }

        public static FilingTaskRow Get(int taskId)
        {
            return LocalFilingDb.Read(d => d.Tasks.FirstOrDefault(t => t.TaskId == taskId));
        }

        public static void SetResult(int taskId, string status, IEnumerable<string> documentIds, string error)
        {
            LocalFilingDb.Write(d =>
            {
                FilingTaskRow row = d.Tasks.FirstOrDefault(t => t.TaskId == taskId);
                if (row != null)
                {
                    row.Status = status;
                    row.DocumentIds = documentIds?.ToList() ?? new List<string>();
                    row.Error = error;
                    row.FiledAt = status == FilingTaskRow.Filed ? DateTime.Now : (DateTime?)null;
                }
                return row;
            });
        }

        public static void SetEntryId(int taskId, string entryId)
        {
            LocalFilingDb.Write(d =>
            {
                FilingTaskRow row = d.Tasks.FirstOrDefault(t => t.TaskId == taskId);
                if (row != null)
                {
                    row.EMailEntryId = entryId;
                }
                return row;
            });
        }

        public static IFilingTasks SelectPending(string entryId, string searchKey)
        {
            return LocalFilingDb.Read(d => new FilingTasks(d.Tasks.Where(t => t.Status != FilingTaskRow.Filed &&
                ((!string.IsNullOrEmpty(entryId) && string.Equals(t.EMailEntryId, entryId, StringComparison.OrdinalIgnoreCase)) ||
                 (!string.IsNullOrEmpty(searchKey) && string.Equals(t.SearchKey, searchKey, StringComparison.OrdinalIgnoreCase))))
                .Select(t => new FilingTask(t.TaskId, t.EMailEntryId))));
        }

        public static List<FilingTaskRow> QueuedForOffline(int nLastRequestID, bool bSentItemsOnly)
        {
            return LocalFilingDb.Read(d => d.Tasks.Where(t => t.Status == FilingTaskRow.Pending &&
                (nLastRequestID <= 0 || t.TaskId <= nLastRequestID) && (!bSentItemsOnly || t.SentItem)).ToList());
        }
    }

    internal class FilingTask : IFilingTask
    {
        private string m_sEntryId;

        public FilingTask(int taskId, string entryId)
        {
            TaskId = taskId;
            m_sEntryId = entryId;
        }

        public int TaskId { get; }

        public string EMailEntryId
        {
            get
            {
                return m_sEntryId;
            }
            set
            {
                m_sEntryId = value;
                FilingTaskTable.SetEntryId(TaskId, value);
            }
        }
    }

    internal class FilingTasks : IFilingTasks
    {
        private readonly List<IFilingTask> m_tasks;

        public FilingTasks(IEnumerable<IFilingTask> tasks)
        {
            m_tasks = tasks.ToList();
        }

        public int Count => m_tasks.Count;

        public IEnumerator<IFilingTask> GetEnumerator()
        {
            return m_tasks.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
