// Stand-in for the maker's background filing library (pelveVioFiling): files an Outlook item and its attachments as documents into server folders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using daldaTia.IWInterfaces;
using daldaTia.iwObjects;
using FakeServer;
using Microsoft.Office.Interop.Outlook;
using Newtonsoft.Json;
using pelveVioEMMCommon;

namespace pelveVioFiling
{
    internal class FilingOutcome
    {
        public bool Success { get; set; }
        public bool Offline { get; set; }
        public string Error { get; set; }
        public List<string> DocumentIds { get; } = new List<string>();
        public List<IWFolder> Folders { get; } = new List<IWFolder>();
        public List<string> FolderPaths { get; } = new List<string>();
    }

    internal static class FilingEngine
    {
        public const string FiledMessageClass = "IPM.Note.WorkSite.Ems.Filed";

        private static int s_nRunning;

        public static bool IsRunning => Volatile.Read(ref s_nRunning) > 0;

        public static void Enter()
        {
            Interlocked.Increment(ref s_nRunning);
        }

        public static void Leave()
        {
            Interlocked.Decrement(ref s_nRunning);
        }

        public static List<string> ParseMonikers(string monikers)
        {
            return (monikers ?? string.Empty).Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(m => m.Trim()).Where(m => m.Length > 0).ToList();
        }

        public static FilingOutcome FileAndRecord(object item, IList<string> monikers, int filingOptions, IiClientV2 client, int taskId, Dictionary<string, string> profile)
        {
            MailFields fields = MailFields.Read(item);
            if (taskId <= 0)
            {
                taskId = FilingTaskTable.FindOpen(fields.EntryID, monikers);
            }
            if (taskId <= 0)
            {
                taskId = FilingTaskTable.Add(fields, monikers, filingOptions, FilingTaskRow.Pending, profile);
            }
            FilingOutcome outcome = FileItem(item, fields, monikers, filingOptions, client, profile);
            string status = outcome.Success ? FilingTaskRow.Filed : (outcome.Offline ? FilingTaskRow.Pending : FilingTaskRow.Failed);
            FilingTaskTable.SetResult(taskId, status, outcome.DocumentIds, outcome.Error);

            lock (teldeRa.ExplorerWrapper.s_revertMsgIconLock)
            {
                if (outcome.Success)
                {
                    string folder = outcome.FolderPaths.FirstOrDefault() ?? string.Empty;
                    if (outcome.FolderPaths.Count > 1)
                    {
                        folder += " (+" + (outcome.FolderPaths.Count - 1) + ")";
                    }
                    // The item keeps the locations it was filed to (read by the filing-locations menu).
                    var stamp = new Interop.IMANMAPI.MAPIExMessage { MAPIOBJECT = ((dynamic)item).MAPIOBJECT };
                    stamp.FilingLocations = string.Join(",", ParseMonikers(stamp.FilingLocations).Union(monikers, StringComparer.OrdinalIgnoreCase));
                    stamp.SaveChanges();
                    teldeRa.ExplorerWrapper.s_arrMailItemFiledList.Add(new ItemFiledInfo
                    {
                        m_strEntryid = fields.EntryID,
                        m_storeid = fields.StoreID,
                        m_docid = outcome.DocumentIds.FirstOrDefault(),
                        m_filingfolder = folder,
                        m_filingStatusCode = 0,
                        m_messageclass = FiledMessageClass,
                        m_filingDate = DateTime.Now,
                        m_bDelete = (filingOptions & (int)FilingOptions.eFilingOptionOriginalDelete) != 0
                    });
                }
                else if (!outcome.Offline && !string.IsNullOrEmpty(fields.EntryID))
                {
                    teldeRa.ExplorerWrapper.s_arrMailItemErrorList.Add(fields.EntryID);
                }
            }
            return outcome;
        }

        public static FilingOutcome FileItem(object item, MailFields fields, IList<string> monikers, int filingOptions, IiClientV2 client, Dictionary<string, string> profile)
        {
            var outcome = new FilingOutcome();
            if (item == null)
            {
                outcome.Error = "The item to file was not found.";
                return outcome;
            }
            if (monikers == null || monikers.Count == 0)
            {
                outcome.Error = "No filing location was given.";
                return outcome;
            }

            string tempFolder = Path.Combine(Path.GetTempPath(), "TelderaFiling", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(tempFolder);
            try
            {
                string messageFile = WriteMessageFile(fields, tempFolder);
                List<string> attachmentFiles = SaveAttachments(item, Path.Combine(tempFolder, "attachments"));
                var attributes = new Dictionary<string, string>
                {
                    { "EmailFrom", fields.From },
                    { "EmailTo", fields.To },
                    { "EmailCc", fields.Cc },
                    { "EmailSubject", fields.Subject },
                    { "EmailSentDate", fields.SentOn.ToString("o") },
                    { "EmailReceivedDate", fields.ReceivedTime.ToString("o") },
                    { "ConversationIndex", fields.ConversationIndex },
                    { "FileAsPrivate", ((filingOptions & (int)FilingOptions.eFilingOptionMarkPrivate) != 0).ToString() }
                };
                foreach (KeyValuePair<string, string> entry in profile ?? new Dictionary<string, string>())
                {
                    attributes[entry.Key] = entry.Value;
                }

                var errors = new List<string>();
                foreach (string moniker in monikers)
                {
                    IiClientV2 folderClient = client ?? ConnectionMgr.GetRestClientByObjectID(moniker);
                    if (folderClient == null)
                    {
                        outcome.Offline = true;
                        errors.Add(moniker + ": no connection to the server.");
                        continue;
                    }
                    string xml = string.Empty;
                    folderClient.GetFolder(new WObject(null, moniker), out IWFolder folder, ref xml);
                    if (folder == null)
                    {
                        outcome.Offline |= folderClient.LastHttpStatusCode != 404;
                        errors.Add(moniker + ": " + (string.IsNullOrEmpty(xml) ? "the folder was not found." : xml));
                        continue;
                    }
                    string name = string.IsNullOrEmpty(fields.Subject) ? "(no subject)" : fields.Subject;
                    StoreDocument mail = ServerStore.Instance.AddDocument(folder.ID, messageFile, name, null, null, name, attributes);
                    outcome.DocumentIds.Add(mail.Id);
                    foreach (string file in attachmentFiles)
                    {
                        string fileName = Path.GetFileName(file);
                        var attachmentAttributes = new Dictionary<string, string> { { "ParentEmailDocument", mail.Id } };
                        outcome.DocumentIds.Add(ServerStore.Instance.AddDocument(folder.ID, file, fileName, null, null, fileName, attachmentAttributes).Id);
                    }
                    outcome.Folders.Add(folder);
                    outcome.FolderPaths.Add(ServerStore.Instance.GetFolderPath(folder.ID));
                }
                outcome.Success = errors.Count == 0;
                outcome.Offline = outcome.Offline && outcome.Folders.Count == 0;
                outcome.Error = errors.Count == 0 ? null : string.Join(" ", errors);
            }
            catch (System.Exception ex)
            {
                outcome.Success = false;
                outcome.Error = ex.Message;
            }
            finally
            {
                try
                {
                    Directory.Delete(tempFolder, true);
                }
                catch (IOException)
                {
                }
            }
            return outcome;
        }

        public static object FindItem(string entryId, string storeId)
        {
            if (string.IsNullOrEmpty(entryId))
            {
                return null;
            }
            try
            {
                NameSpace session = teldeRa.OutlookApplication.Instance?.GetNamespace("MAPI");
                return session?.GetItemFromID(entryId, string.IsNullOrEmpty(storeId) ? null : storeId);
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        public static void PublishResults(IEnumerable<IWFolder> folders)
        {
            teldeRa.ExplorerWrapper.ModifyMailItemsMessageClass();
            teldeRa.ExplorerWrapper.RevertMessageIcons();
            foreach (IWFolder folder in folders.GroupBy(f => f.ID, StringComparer.OrdinalIgnoreCase).Select(g => g.First()))
            {
                BackgroundFilingThread.RaiseFilingCompleted(folder);
            }
        }

        private static string WriteMessageFile(MailFields fields, string folder)
        {
            string name = SafeFileName(string.IsNullOrEmpty(fields.Subject) ? "message" : fields.Subject) + ".msg";
            string path = Path.Combine(folder, name);
            var content = new
            {
                fields.MessageClass,
                fields.Subject,
                fields.From,
                fields.To,
                fields.Cc,
                fields.Recipients,
                fields.SentOn,
                fields.ReceivedTime,
                fields.ConversationIndex,
                fields.EntryID,
                fields.Body
            };
            File.WriteAllText(path, JsonConvert.SerializeObject(content, Formatting.Indented));
            return path;
        }

        private static List<string> SaveAttachments(object item, string folder)
        {
            var files = new List<string>();
            Attachments attachments = item is MailItem mail ? mail.Attachments : TryGetAttachments(item);
            for (int i = 1; attachments != null && i <= attachments.Count; i++)
            {
                Attachment attachment = attachments[i];
                string name = SafeFileName(string.IsNullOrEmpty(attachment.FileName) ? "attachment" + i : attachment.FileName);
                string path = Path.Combine(folder, i.ToString(), name);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                attachment.SaveAsFile(path);
                if (File.Exists(path))
                {
                    files.Add(path);
                }
            }
            return files;
        }

        private static Attachments TryGetAttachments(object item)
        {
            try
            {
                dynamic d = item;
                return (Attachments)d.Attachments;
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        private static string SafeFileName(string name)
        {
            foreach (char c in Path.GetInvalidFileNameChars().Concat(new[] { '\\', '/', ':' }))
            {
                name = name.Replace(c, '_');
            }
            return name.Length > 100 ? name.Substring(0, 100) : name;
        }
    }
}
