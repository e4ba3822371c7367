// Stand-in for the maker's e-mail-management common library (pelveVioEMMCommon): the local filing database (history, suggestions, recent locations, linked folders, folder requests).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using pelveVioFiling;

namespace pelveVioEMMCommon
{
    public class iwovEFSWrapper : IEFSWrapper
    {
        public void Initialize(string defaultStoreOwnerSmtpAddress, object session)
        {
            string owner = MailFields.NormalizeAddress(defaultStoreOwnerSmtpAddress);
            LocalFilingDb.Write(d => d.OwnerAddress = owner);
        }

        public static void Shutdown()
        {
            LocalFilingDb.Close();
        }

        // ---- suggestions ----

        public Hashtable[] GetFilingSuggestionUsingSubject(string subject, ref Hashtable oSuggestion, ref string sFolderPath)
        {
            string key = MailFields.NormalizeSubject(subject);
            if (key.Length == 0)
            {
                return new Hashtable[0];
            }
            return Suggest(h => h.Subject == key ? 1 : 0, ref oSuggestion, ref sFolderPath);
        }

        public Hashtable[] GetFilingSuggestionUsingConversation(string conversationIndex, ref Hashtable oSuggestion, ref string sFolderPath)
        {
            string key = MailFields.ConversationKey(conversationIndex);
            if (key.Length == 0)
            {
                return new Hashtable[0];
            }
            return Suggest(h => h.Conversation == key ? 1 : 0, ref oSuggestion, ref sFolderPath);
        }

        public Hashtable[] GetFilingSuggestionUsingActors(object actors, ref Hashtable oSuggestion, ref string sFolderPath)
        {
            var wanted = new HashSet<string>(MailFields.ParseActors(actors));
            LocalFilingDb.Read(d =>
            {
                wanted.Remove(d.OwnerAddress ?? string.Empty);
                wanted.ExceptWith(d.IgnoredAddresses);
                return 0;
            });
            if (wanted.Count == 0)
            {
                return new Hashtable[0];
            }
            return Suggest(h => h.Actors.Count(wanted.Contains), ref oSuggestion, ref sFolderPath);
        }

        public Hashtable[] GetFilingSuggestion(object mailItem, ref Hashtable htSuggestion, ref string sFolderPath)
        {
            MailFields fields = MailFields.Read(mailItem);
            Hashtable[] results = GetFilingSuggestionUsingSubject(fields.Subject, ref htSuggestion, ref sFolderPath);
            if (results.Length == 0)
            {
                results = GetFilingSuggestionUsingConversation(fields.ConversationIndex, ref htSuggestion, ref sFolderPath);
            }
            if (results.Length == 0)
            {
                results = GetFilingSuggestionUsingActors(string.Join(";", fields.Actors), ref htSuggestion, ref sFolderPath);
            }
            return results;
        }

        private static Hashtable[] Suggest(Func<HistoryRow, int> score, ref Hashtable oSuggestion, ref string sFolderPath)
        {
            Hashtable[] results = LocalFilingDb.Read(d =>
            {
                var totals = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
                var latest = new Dictionary<string, DateTime>(StringComparer.OrdinalIgnoreCase);
                foreach (HistoryRow row in d.History)
                {
                    int s = score(row);
                    if (s <= 0 || string.IsNullOrEmpty(row.Moniker))
                    {
                        continue;
                    }
                    totals.TryGetValue(row.Moniker, out int total);
                    totals[row.Moniker] = total + s;
                    if (!latest.TryGetValue(row.Moniker, out DateTime when) || row.FiledAt > when)
                    {
                        latest[row.Moniker] = row.FiledAt;
                    }
                }
                return totals.Keys
                    .OrderByDescending(m => totals[m]).ThenByDescending(m => latest[m])
                    .Select(m => FindLocation(d, m) ?? new LocationRow { Moniker = m, Database = DatabaseOf(m) })
                    .Select(ToHashtable).ToArray();
            });
            if (results.Length > 0)
            {
                if (oSuggestion == null)
                {
                    oSuggestion = new Hashtable();
                }
                oSuggestion.Clear();
                foreach (DictionaryEntry entry in results[0])
                {
                    oSuggestion[entry.Key] = entry.Value;
                }
                sFolderPath = results[0][CONSTANTS.FolderPath] as string;
            }
            return results;
        }

        public void AddToFilingSuggestions(IEnumerable<LocationInfo> locations, object mailItem, bool bPrivate = false)
        {
            if (locations == null)
            {
                return;
            }
            MailFields fields = MailFields.Read(mailItem);
            string subject = MailFields.NormalizeSubject(fields.Subject);
            string conversation = MailFields.ConversationKey(fields.ConversationIndex);
            List<string> actors = fields.Actors;
            DateTime now = DateTime.Now;
            LocalFilingDb.Write(d =>
            {
                foreach (LocationInfo location in locations.Where(l => l != null))
                {
                    LocationRow row = Upsert(d, location);
                    if (row == null)
                    {
                        continue;
                    }
                    row.LastFiled = now;
                    d.History.Add(new HistoryRow
                    {
                        Moniker = row.Moniker,
                        Subject = subject,
                        Conversation = conversation,
                        Actors = actors.ToList(),
                        Private = bPrivate,
                        FiledAt = now
                    });
                }
                return 0;
            });
        }

        public void AddFilingLocation(LocationInfo location)
        {
            if (location != null)
            {
                LocalFilingDb.Write(d => Upsert(d, location));
            }
        }

        public List<Hashtable> GetRecentLocationsEx()
        {
            return LocalFilingDb.Read(d => d.Locations.Where(l => l.LastFiled.HasValue)
                .OrderByDescending(l => l.LastFiled.Value).Select(ToHashtable).ToList());
        }

        public void RemoveSuggestion(string sMoniker)
        {
            LocalFilingDb.Write(d =>
            {
                d.History.RemoveAll(h => string.Equals(h.Moniker, sMoniker, StringComparison.OrdinalIgnoreCase));
                LocationRow row = FindLocation(d, sMoniker);
                if (row != null)
                {
                    row.LastFiled = null;
                }
                return 0;
            });
        }

        public void ResetFullHistory()
        {
            LocalFilingDb.Write(d =>
            {
                d.History.Clear();
                d.Locations.ForEach(l => l.LastFiled = null);
                return 0;
            });
        }

        public void ignore_user_email_for_suggestions(string emailAddress)
        {
            string address = MailFields.NormalizeAddress(emailAddress);
            if (address.Length == 0)
            {
                return;
            }
            LocalFilingDb.Write(d =>
            {
                if (!d.IgnoredAddresses.Contains(address))
                {
                    d.IgnoredAddresses.Add(address);
                }
                return 0;
            });
        }

        public bool IsLocationExists(string sMoniker)
        {
            return LocalFilingDb.Read(d => FindLocation(d, sMoniker) != null);
        }

        public Hashtable[] GetFolderPathsByMoniker(string[] sLocations)
        {
            if (sLocations == null)
            {
                return new Hashtable[0];
            }
            return LocalFilingDb.Read(d => sLocations.Select(m => FindLocation(d, m))
                .Where(l => l != null && !string.IsNullOrEmpty(l.FolderPath))
                .Select(ToHashtable).ToArray());
        }

        // ---- linked folders ----

        public bool InsertLinkFolder(CLinkFolder folder)
        {
            if (folder == null)
            {
                return false;
            }
            return InsertLinkFolder(folder.m_strFolderEntryID, folder.m_strStoreEntryID, folder.m_strFolderName, folder.m_strFolderID, folder.m_strDatabase, folder.m_iServerSid);
        }

        public bool InsertLinkFolder(string folderEntryId, string storeEntryId, string folderName, string folderId, string database, int sid)
        {
            if (string.IsNullOrEmpty(folderEntryId) || string.IsNullOrEmpty(folderId) || string.IsNullOrEmpty(database))
            {
                return false;
            }
            var row = new CLinkFolder
            {
                m_strFolderEntryID = folderEntryId,
                m_strStoreEntryID = storeEntryId,
                m_strFolderName = folderName,
                m_strFolderID = folderId,
                m_strDatabase = database,
                m_iServerSid = sid
            };
            return LocalFilingDb.Write(d =>
            {
                d.LinkFolders.RemoveAll(l => SameLink(l, folderEntryId, database, folderId));
                d.LinkFolders.Add(row);
                return true;
            });
        }

        // Replaces the folder's row of the database: an edit may point it at another server folder.
        public bool UpdateLinkFolder(string folderEntryId, string storeEntryId, string folderName, string folderId, string database, int sid)
        {
            if (string.IsNullOrEmpty(folderEntryId) || string.IsNullOrEmpty(database))
            {
                return false;
            }
            DeleteLinkFolders(database, null, folderEntryId);
            return InsertLinkFolder(folderEntryId, storeEntryId, folderName, folderId, database, sid);
        }

        public void DeleteLinkFolders(string sDatabase, string sFolderId, string sFolderEntryId)
        {
            LocalFilingDb.Write(d => d.LinkFolders.RemoveAll(l =>
                (string.IsNullOrEmpty(sDatabase) || string.Equals(l.m_strDatabase, sDatabase, StringComparison.OrdinalIgnoreCase)) &&
                (string.IsNullOrEmpty(sFolderId) || string.Equals(l.m_strFolderID, sFolderId, StringComparison.OrdinalIgnoreCase)) &&
                (string.IsNullOrEmpty(sFolderEntryId) || string.Equals(l.m_strFolderEntryID, sFolderEntryId, StringComparison.OrdinalIgnoreCase))));
        }

        public List<CLinkFolder> GetLinkedFolder(string sOutlookFolderID)
        {
            return LocalFilingDb.Read(d => d.LinkFolders
                .Where(l => string.Equals(l.m_strFolderEntryID, sOutlookFolderID, StringComparison.OrdinalIgnoreCase))
                .Select(Copy).ToList());
        }

        public List<CLinkFolder> GetLinkFolders(string sDatabase)
        {
            bool all = string.IsNullOrEmpty(sDatabase) || sDatabase == "*";
            return LocalFilingDb.Read(d => d.LinkFolders
                .Where(l => all || string.Equals(l.m_strDatabase, sDatabase, StringComparison.OrdinalIgnoreCase))
                .Select(Copy).ToList());
        }

        // ---- folder copy/move requests and filing tasks ----

        public int InsertFolderInfo(CFolderInfo info)
        {
            int sid = LocalFilingDb.Write(d =>
            {
                var row = new FolderInfoRow
                {
                    Sid = d.NextId++,
                    OutlookFolderEntryID = info.m_sOutlookFolderEntryID,
                    StoreEntryID = info.m_sStoreEntryID,
                    WorkFolderID = info.m_sWorkFolderID,
                    Copy = info.m_bCopy
                };
                d.FolderInfos.Add(row);
                return row.Sid;
            });
            info.m_nRequestID = sid;
            return sid;
        }

        public bool UpdateFolderInfo(Hashtable transactTable)
        {
            if (transactTable == null || !transactTable.ContainsKey("FolderInfo_SID"))
            {
                return false;
            }
            int sid = Convert.ToInt32(transactTable["FolderInfo_SID"]);
            int status = transactTable.ContainsKey("TaskStatus") ? Convert.ToInt32(transactTable["TaskStatus"]) : 1;
            return LocalFilingDb.Write(d =>
            {
                FolderInfoRow row = d.FolderInfos.FirstOrDefault(f => f.Sid == sid);
                if (row == null)
                {
                    return false;
                }
                row.TaskStatus = status;
                return true;
            });
        }

        internal static List<CFolderInfo> GetPendingFolderInfos(int nLastRequestID)
        {
            return LocalFilingDb.Read(d => d.FolderInfos
                .Where(f => f.TaskStatus == 0 && (nLastRequestID <= 0 || f.Sid <= nLastRequestID))
                .Select(f => new CFolderInfo
                {
                    m_nRequestID = f.Sid,
                    m_sOutlookFolderEntryID = f.OutlookFolderEntryID,
                    m_sStoreEntryID = f.StoreEntryID,
                    m_sWorkFolderID = f.WorkFolderID,
                    m_bCopy = f.Copy
                }).ToList());
        }

        public IFilingTasks SelectTasksByEntryIdOrSearchKey(string entryID, string searchKey)
        {
            return FilingTaskTable.SelectPending(entryID, searchKey);
        }

        // ---- helpers ----

        private static LocationRow Upsert(LocalFilingData d, LocationInfo location)
        {
            string moniker = location.Moniker;
            if (string.IsNullOrEmpty(moniker))
            {
                moniker = Convert.ToString(location.Folder?.ID);
            }
            if (string.IsNullOrEmpty(moniker))
            {
                return null;
            }
            LocationRow row = FindLocation(d, moniker);
            if (row == null)
            {
                row = new LocationRow { Moniker = moniker };
                d.Locations.Add(row);
            }
            row.Database = FirstNonEmpty(location.Database, Convert.ToString(location.Folder?.Database), row.Database, DatabaseOf(moniker));
            row.FolderName = FirstNonEmpty(location.FolderName, Convert.ToString(location.Folder?.Name), row.FolderName);
            row.FolderPath = FirstNonEmpty(location.FolderPath, row.FolderPath, location.ShortFolderPath);
            row.WorkspaceName = FirstNonEmpty(location.Workspace?.Name, Convert.ToString(location.Folder?.Workspace_Name), row.WorkspaceName);
            row.WorkspaceID = FirstNonEmpty(location.Workspace?.ID, Convert.ToString(location.Folder?.Workspace_ID), row.WorkspaceID);
            row.Client = FirstNonEmpty(location.Client, row.Client);
            row.Matter = FirstNonEmpty(location.Matter, row.Matter);
            return row;
        }

        private static LocationRow FindLocation(LocalFilingData d, string moniker)
        {
            if (string.IsNullOrEmpty(moniker))
            {
                return null;
            }
            return d.Locations.FirstOrDefault(l => string.Equals(l.Moniker, moniker.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        private static Hashtable ToHashtable(LocationRow row)
        {
            return new Hashtable
            {
                { CONSTANTS.Moniker, row.Moniker ?? string.Empty },
                { CONSTANTS.Database, row.Database ?? string.Empty },
                { CONSTANTS.FolderName, row.FolderName ?? string.Empty },
                { CONSTANTS.FolderPath, row.FolderPath ?? string.Empty },
                { CONSTANTS.WorkspaceName, row.WorkspaceName ?? string.Empty },
                { CONSTANTS.WorkspaceID, row.WorkspaceID ?? string.Empty },
                { CONSTANTS.Client, row.Client ?? string.Empty },
                { CONSTANTS.Matter, row.Matter ?? string.Empty }
            };
        }

        private static string DatabaseOf(string moniker)
        {
            int i = moniker?.IndexOf('!') ?? -1;
            return i > 0 ? moniker.Substring(0, i) : string.Empty;
        }

        private static string FirstNonEmpty(params string[] values)
        {
            return values.FirstOrDefault(v => !string.IsNullOrEmpty(v));
        }

        private static bool SameLink(CLinkFolder l, string folderEntryId, string database, string folderId)
        {
            return string.Equals(l.m_strFolderEntryID, folderEntryId, StringComparison.OrdinalIgnoreCase)
                && string.Equals(l.m_strDatabase, database, StringComparison.OrdinalIgnoreCase)
                && string.Equals(l.m_strFolderID, folderId, StringComparison.OrdinalIgnoreCase);
        }

        private static CLinkFolder Copy(CLinkFolder l)
        {
            return new CLinkFolder
            {
                m_strFolderEntryID = l.m_strFolderEntryID,
                m_strStoreEntryID = l.m_strStoreEntryID,
                m_strFolderName = l.m_strFolderName,
                m_strFolderID = l.m_strFolderID,
                m_strDatabase = l.m_strDatabase,
                m_iServerSid = l.m_iServerSid
            };
        }
    }
}
