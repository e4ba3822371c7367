// Stand-in for the document-management server: the in-process store, kept as a JSON file in a folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace FakeServer
{
    public class ServerStore
    {
        public const string FolderVariable = "TELDERA_SERVER_DIR";
        public const string UserVariable = "TELDERA_SERVER_USER";
        public const string StoreFileName = "store.json";
        public const string SeedFileName = "seed.json";

        private static readonly object s_instanceLock = new object();
        private static ServerStore s_instance;

        private readonly object m_lock = new object();
        private StoreData m_data;


        public static ServerStore Instance
        {
            get
            {
                lock (s_instanceLock)
                {
                    if (s_instance == null)
                    {
                        s_instance = new ServerStore(DefaultFolder());
                    }
                    return s_instance;
                }
            }
        }

        public static ServerStore Open(string folder)
        {
            lock (s_instanceLock)
            {
                s_instance = new ServerStore(folder);
                return s_instance;
            }
        }

        public static string DefaultFolder()
        {
            string folder = Environment.GetEnvironmentVariable(FolderVariable);
            return string.IsNullOrEmpty(folder) ? Path.Combine(Path.GetTempPath(), "TelderaServer") : folder;
        }

        public string Folder { get; }
        public string DocumentsFolder => Path.Combine(Folder, "documents");
        public string StoreFile => Path.Combine(Folder, StoreFileName);

        public ServerStore(string folder)
        {
            Folder = folder;
            Directory.CreateDirectory(folder);
            Directory.CreateDirectory(DocumentsFolder);
            if (File.Exists(StoreFile))
            {
                m_data = JsonConvert.DeserializeObject<StoreData>(File.ReadAllText(StoreFile)) ?? new StoreData();
            }
            else
            {
                m_data = ReadSeed();
                Save();
            }
        }

        private static StoreData ReadSeed()
        {
            string seed = Path.Combine(Path.GetDirectoryName(typeof(ServerStore).Assembly.Location) ?? AppDomain.CurrentDomain.BaseDirectory, SeedFileName);
            if (!File.Exists(seed))
            {
                seed = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, SeedFileName);
            }
            var data = File.Exists(seed) ? JsonConvert.DeserializeObject<StoreData>(File.ReadAllText(seed)) : null;
            data = data ?? new StoreData();
            foreach (var f in data.Folders)
            {
                if (f.Created == default(DateTime)) f.Created = DateTime.Now;
                if (f.Modified == default(DateTime)) f.Modified = f.Created;
            }
            return data;
        }

        public void Save()
        {
            lock (m_lock)
            {
                string tmp = StoreFile + ".tmp";
                File.WriteAllText(tmp, JsonConvert.SerializeObject(m_data, Formatting.Indented));
                if (File.Exists(StoreFile)) File.Delete(StoreFile);
                File.Move(tmp, StoreFile);
            }
        }

        private T Read<T>(Func<StoreData, T> f)
        {
            lock (m_lock) return f(m_data);
        }

        private T Write<T>(Func<StoreData, T> f)
        {
            lock (m_lock)
            {
                T r = f(m_data);
                Save();
                return r;
            }
        }

        // ---- server identity and settings ----

        public string ServerUrl => Read(d => d.ServerUrl ?? "http://localhost");
        public string CustomerId => Read(d => d.CustomerId ?? "1");

        public string ConfiguredUserId
        {
            get
            {
                string u = Environment.GetEnvironmentVariable(UserVariable);
                return string.IsNullOrEmpty(u) ? Read(d => d.LoginUserId) : u;
            }
        }

        public IList<string> DatabaseNames => Read(d => d.Databases.Select(x => x.Name).ToList());

        public string GetSetting(string name) => Read(d => d.Settings.TryGetValue(name, out var v) ? v : null);

        public string NewId(string database)
        {
            return Write(d => database + "!" + (d.NextId++).ToString());
        }

        public static string DatabaseOf(string id)
        {
            if (string.IsNullOrEmpty(id)) return null;
            int i = id.IndexOf('!');
            return i > 0 ? id.Substring(0, i) : null;
        }

        // ---- users ----

        public StoreUser FindUser(string idOrUserIdOrEmail)
        {
            if (string.IsNullOrEmpty(idOrUserIdOrEmail)) return null;
            return Read(d => d.Users.FirstOrDefault(u =>
                string.Equals(u.UserId, idOrUserIdOrEmail, StringComparison.OrdinalIgnoreCase) ||
                string.Equals(u.Id, idOrUserIdOrEmail, StringComparison.OrdinalIgnoreCase) ||
                string.Equals(u.Email, idOrUserIdOrEmail, StringComparison.OrdinalIgnoreCase)));
        }

        public List<StoreUser> FindUsersByEmail(string email)
        {
            return Read(d => d.Users.Where(u => string.Equals(u.Email, email, StringComparison.OrdinalIgnoreCase)).ToList());
        }

        // ---- folders and workspaces ----

        public StoreFolder GetFolder(string id)
        {
            if (string.IsNullOrEmpty(id)) return null;
            return Read(d => d.Folders.FirstOrDefault(f => string.Equals(f.Id, id, StringComparison.OrdinalIgnoreCase)));
        }

        public StoreFolder GetFolder(string database, string id)
        {
            if (!string.IsNullOrEmpty(id) && id.IndexOf('!') < 0 && !string.IsNullOrEmpty(database))
            {
                id = database + "!" + id;
            }
            return GetFolder(id);
        }

        public StoreFolder FindFolderByEmail(string email)
        {
            if (string.IsNullOrEmpty(email)) return null;
            return Read(d => d.Folders.FirstOrDefault(f => string.Equals(f.EmailAddress, email, StringComparison.OrdinalIgnoreCase)));
        }

        public List<StoreFolder> GetChildren(string parentId)
        {
            return Read(d => d.Folders.Where(f => !f.Hidden && string.Equals(f.ParentId, parentId, StringComparison.OrdinalIgnoreCase))
                .OrderBy(f => f.Name, StringComparer.OrdinalIgnoreCase).ToList());
        }

        public bool HasChildren(string parentId)
        {
            return Read(d => d.Folders.Any(f => !f.Hidden && string.Equals(f.ParentId, parentId, StringComparison.OrdinalIgnoreCase)));
        }

        public string GetFolderPath(string id)
        {
            return Read(d =>
            {
                var parts = new List<string>();
                var f = d.Folders.FirstOrDefault(x => string.Equals(x.Id, id, StringComparison.OrdinalIgnoreCase));
                int guard = 0;
                while (f != null && guard++ < 64)
                {
                    parts.Insert(0, f.Name);
                    string parent = f.ParentId;
                    f = string.IsNullOrEmpty(parent) ? null : d.Folders.FirstOrDefault(x => string.Equals(x.Id, parent, StringComparison.OrdinalIgnoreCase));
                }
                return string.Join("\\", parts);
            });
        }

        public List<StoreFolder> SearchWorkspaces(IEnumerable<string> databases, IDictionary<string, string> criteria, int max)
        {
            var dbs = new HashSet<string>(databases ?? Enumerable.Empty<string>(), StringComparer.OrdinalIgnoreCase);
            return Read(d => d.Folders.Where(f => f.IsWorkspace && !f.Hidden && (dbs.Count == 0 || dbs.Contains(f.Database))
                    && criteria.All(c => Matches(f, c.Key, c.Value)))
                .OrderBy(f => f.Name, StringComparer.OrdinalIgnoreCase)
                .Take(max > 0 ? max : int.MaxValue).ToList());
        }

        public List<StoreFolder> SearchFolders(IEnumerable<string> databases, IDictionary<string, string> criteria, int max)
        {
            var dbs = new HashSet<string>(databases ?? Enumerable.Empty<string>(), StringComparer.OrdinalIgnoreCase);
            return Read(d => d.Folders.Where(f => !f.IsWorkspace && !f.Hidden && (dbs.Count == 0 || dbs.Contains(f.Database))
                    && criteria.All(c => Matches(f, c.Key, c.Value)))
                .OrderBy(f => f.Name, StringComparer.OrdinalIgnoreCase)
                .Take(max > 0 ? max : int.MaxValue).ToList());
        }

        private static bool Matches(StoreFolder f, string key, string value)
        {
            if (string.IsNullOrEmpty(value)) return true;
            string have;
            if (string.Equals(key, "name", StringComparison.OrdinalIgnoreCase))
            {
                return Contains(f.Name, value);
            }
            if (string.Equals(key, "description", StringComparison.OrdinalIgnoreCase))
            {
                return Contains(f.Name, value) || Contains(f.Description, value);
            }
            return f.Attributes.TryGetValue(key, out have) && Contains(have, value);
        }

        private static bool Contains(string text, string part)
        {
            return text != null && text.IndexOf(part.Trim('*', ' '), StringComparison.OrdinalIgnoreCase) >= 0;
        }

        public StoreFolder CreateFolder(string parentId, string name, string description, string owner, string defaultSecurity)
        {
            var parent = GetFolder(parentId);
            if (parent == null) return null;
            string id = NewId(parent.Database);
            var folder = new StoreFolder
            {
                Id = id,
                Database = parent.Database,
                Name = name,
                Description = description,
                ParentId = parent.Id,
                WorkspaceId = parent.IsWorkspace ? parent.Id : parent.WorkspaceId,
                FolderType = "regular",
                Owner = owner ?? ConfiguredUserId,
                Rights = "WS_OWNER",
                DefaultSecurity = defaultSecurity,
                Created = DateTime.Now,
                Modified = DateTime.Now
            };
            Write(d => { d.Folders.Add(folder); return folder; });
            return folder;
        }

        public StoreFolder AddFolder(StoreFolder folder)
        {
            if (string.IsNullOrEmpty(folder.Id)) folder.Id = NewId(folder.Database);
            if (folder.Created == default(DateTime)) folder.Created = DateTime.Now;
            folder.Modified = DateTime.Now;
            return Write(d => { d.Folders.Add(folder); return folder; });
        }

        // ---- documents ----

        public StoreDocument AddDocument(string folderId, string sourceFile, string name, string docClass, string author, string description, IDictionary<string, string> attributes = null)
        {
            var folder = GetFolder(folderId);
            if (folder == null) throw new ArgumentException("No such folder: " + folderId);
            string id = NewId(folder.Database);
            string ext = Path.GetExtension(sourceFile ?? string.Empty).TrimStart('.');
            string file = id.Replace('!', '_') + (ext.Length > 0 ? "." + ext : string.Empty);
            long size = 0;
            if (!string.IsNullOrEmpty(sourceFile) && File.Exists(sourceFile))
            {
                File.Copy(sourceFile, Path.Combine(DocumentsFolder, file), true);
                size = new FileInfo(sourceFile).Length;
            }
            var doc = new StoreDocument
            {
                Id = id,
                Database = folder.Database,
                FolderId = folder.Id,
                Name = string.IsNullOrEmpty(name) ? Path.GetFileNameWithoutExtension(sourceFile) : name,
                Description = string.IsNullOrEmpty(description) ? name : description,
                Class = string.IsNullOrEmpty(docClass) ? (string.Equals(ext, "msg", StringComparison.OrdinalIgnoreCase) ? "E-MAIL" : "DOC") : docClass,
                Author = author ?? ConfiguredUserId,
                DefaultSecurity = folder.DefaultSecurity ?? "inherit",
                Extension = ext,
                FileName = file,
                Size = size,
                Created = DateTime.Now,
                Modified = DateTime.Now
            };
            if (attributes != null)
            {
                foreach (var kv in attributes) doc.Attributes[kv.Key] = kv.Value;
            }
            return Write(d => { d.Documents.Add(doc); return doc; });
        }

        public StoreDocument GetDocument(string id)
        {
            if (string.IsNullOrEmpty(id)) return null;
            return Read(d => d.Documents.FirstOrDefault(x => string.Equals(x.Id, id, StringComparison.OrdinalIgnoreCase)));
        }

        public List<StoreDocument> GetDocuments(string folderId)
        {
            return Read(d => d.Documents.Where(x => string.Equals(x.FolderId, folderId, StringComparison.OrdinalIgnoreCase)).ToList());
        }

        public List<StoreDocument> AllDocuments => Read(d => d.Documents.ToList());

        public string GetDocumentFile(StoreDocument doc)
        {
            return doc == null || string.IsNullOrEmpty(doc.FileName) ? null : Path.Combine(DocumentsFolder, doc.FileName);
        }

        public StoreDocument AddVersion(string documentId, string sourceFile)
        {
            var doc = GetDocument(documentId);
            if (doc == null) return null;
            lock (m_lock)
            {
                doc.Version++;
                string file = doc.Id.Replace('!', '_') + "_v" + doc.Version + (string.IsNullOrEmpty(doc.Extension) ? string.Empty : "." + doc.Extension);
                File.Copy(sourceFile, Path.Combine(DocumentsFolder, file), true);
                doc.FileName = file;
                doc.Size = new FileInfo(sourceFile).Length;
                doc.Modified = DateTime.Now;
                Save();
            }
            return doc;
        }

        // ---- linked folders (per user) ----

        public StoreFilingFolder InsertFilingFolder(StoreFilingFolder record)
        {
            return Write(d =>
            {
                d.FilingFolders.RemoveAll(x => string.Equals(x.UserId, record.UserId, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(x.FolderEntryId, record.FolderEntryId, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(x.Database, record.Database, StringComparison.OrdinalIgnoreCase));
                record.Sid = d.FilingFolders.Count == 0 ? 1 : d.FilingFolders.Max(x => x.Sid) + 1;
                d.FilingFolders.Add(record);
                return record;
            });
        }

        public List<StoreFilingFolder> GetFilingFolders(string userId, string database)
        {
            return Read(d => d.FilingFolders.Where(x => string.Equals(x.UserId, userId, StringComparison.OrdinalIgnoreCase)
                && (string.IsNullOrEmpty(database) || string.Equals(x.Database, database, StringComparison.OrdinalIgnoreCase))).ToList());
        }

        public bool DeleteFilingFolder(string database, int sid)
        {
            return Write(d => d.FilingFolders.RemoveAll(x => x.Sid == sid
                && (string.IsNullOrEmpty(database) || string.Equals(x.Database, database, StringComparison.OrdinalIgnoreCase))) > 0);
        }

        // ---- client/matter lookup tables ----

        public List<StoreCustomEntry> SearchCustomEntries(string field, string database, string parent, string text, int max)
        {
            return Read(d => d.CustomEntries.Where(x => string.Equals(x.Field, field, StringComparison.OrdinalIgnoreCase)
                    && (string.IsNullOrEmpty(database) || string.Equals(x.Database, database, StringComparison.OrdinalIgnoreCase))
                    && (parent == null || string.Equals(x.Parent, parent, StringComparison.OrdinalIgnoreCase))
                    && (string.IsNullOrEmpty(text) || Contains(x.Name, text) || Contains(x.Description, text)))
                .OrderBy(x => x.Name, StringComparer.OrdinalIgnoreCase)
                .Take(max > 0 ? max : int.MaxValue).ToList());
        }

        // ---- server-side filing requests, analytics ----

        public void AddFilingRequest(StoreFilingRequest request) => Write(d => { d.FilingRequests.Add(request); return request; });

        public List<StoreFilingRequest> FilingRequests => Read(d => d.FilingRequests.ToList());

        public void AddAnalyticsEvent(string eventId, IDictionary<string, object> properties)
        {
            var e = new StoreAnalyticsEvent { EventId = eventId, When = DateTime.Now };
            if (properties != null)
            {
                foreach (var kv in properties) e.Properties[kv.Key] = Convert.ToString(kv.Value);
            }
            Write(d => { d.AnalyticsEvents.Add(e); return e; });
        }

        public List<StoreAnalyticsEvent> AnalyticsEvents => Read(d => d.AnalyticsEvents.ToList());

        // ---- cloud e-mail management ----

        public StoreCloudUser GetCloudUser(string userId)
        {
            return Read(d => d.CloudUsers.FirstOrDefault(x => string.Equals(x.UserId, userId, StringComparison.OrdinalIgnoreCase)));
        }

        public StoreCloudUser SaveCloudUser(string userId, Action<StoreCloudUser> change)
        {
            return Write(d =>
            {
                var u = d.CloudUsers.FirstOrDefault(x => string.Equals(x.UserId, userId, StringComparison.OrdinalIgnoreCase));
                if (u == null)
                {
                    u = new StoreCloudUser { UserId = userId };
                    d.CloudUsers.Add(u);
                }
                change(u);
                return u;
            });
        }

        public StoreCloudJob AddCloudJob(string kind, string mailboxId, string target)
        {
            return Write(d =>
            {
                var job = new StoreCloudJob { JobId = Guid.NewGuid().ToString("N"), Kind = kind, MailboxId = mailboxId, Target = target, Status = 0, Created = DateTime.Now };
                d.CloudJobs.Add(job);
                return job;
            });
        }

        public StoreCloudJob GetCloudJob(string jobId)
        {
            return Read(d => d.CloudJobs.FirstOrDefault(x => x.JobId == jobId));
        }

        public StoreCloudLink SaveCloudLink(StoreCloudLink link)
        {
            return Write(d =>
            {
                d.CloudLinks.RemoveAll(x => string.Equals(x.MailboxId, link.MailboxId, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(x.GraphId, link.GraphId, StringComparison.OrdinalIgnoreCase));
                d.CloudLinks.Add(link);
                return link;
            });
        }

        public StoreCloudLink GetCloudLink(string mailboxId, string graphId)
        {
            return Read(d => d.CloudLinks.FirstOrDefault(x => string.Equals(x.MailboxId, mailboxId, StringComparison.OrdinalIgnoreCase)
                && string.Equals(x.GraphId, graphId, StringComparison.OrdinalIgnoreCase)));
        }

        public List<StoreCloudLink> GetCloudLinks(string mailboxId)
        {
            return Read(d => d.CloudLinks.Where(x => string.Equals(x.MailboxId, mailboxId, StringComparison.OrdinalIgnoreCase)).ToList());
        }

        public bool DeleteCloudLink(string mailboxId, string graphId)
        {
            return Write(d => d.CloudLinks.RemoveAll(x => string.Equals(x.MailboxId, mailboxId, StringComparison.OrdinalIgnoreCase)
                && string.Equals(x.GraphId, graphId, StringComparison.OrdinalIgnoreCase)) > 0);
        }
    }
}
