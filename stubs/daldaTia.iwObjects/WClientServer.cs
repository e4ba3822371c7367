// Stand-in for the maker's REST client of the document server (IiClientV2), answering from the in-process store.
using System;
using System.Collections.Generic;
using System.Linq;
using daldaTia.IWInterfaces;
using FakeServer;
using Newtonsoft.Json;

namespace daldaTia.iwObjects
{
    public class WClientServer : IiClientV2
    {
        public WClientServer(WDaldaTiaServer server)
        {
            Server = server;
        }

        public WDaldaTiaServer Server { get; }

        private ServerStore Store => ServerStore.Instance;

        public string ServerUrl => Server.Url;
        public string RestUrl => Server.RestHostUrl + "/api/v2/customers/" + Server.CustomerID;
        public string RestHostUrl => Server.RestHostUrl;
        public string Token => Server.Token;
        public string CustomerID => Server.CustomerID;
        public string UserID => Server.LoginUser?.user_id;
        public IWUser LoginUser => Server.LoginUser;
        public IEnumerable<string> Databases => Server.Databases;
        public int LastHttpStatusCode { get; private set; } = 200;

        public bool TokenExpired()
        {
            return !Server.Connected;
        }

        private bool Ready(ref string error)
        {
            if (!Server.IsReachable)
            {
                LastHttpStatusCode = 503;
                error = "Server not reachable";
                return false;
            }
            if (!Server.Connected)
            {
                LastHttpStatusCode = 401;
                error = "Not logged in";
                return false;
            }
            LastHttpStatusCode = 200;
            return true;
        }

        private int NotFound(string what, ref string error)
        {
            LastHttpStatusCode = 404;
            error = "Not found: " + what;
            return 404;
        }

        private StoreFolder Lookup(IWObject obj)
        {
            if (obj == null || string.IsNullOrEmpty(obj.ID)) return null;
            if (obj.ID.IndexOf('@') > 0 && obj.ID.IndexOf('!') < 0)
            {
                return Store.FindFolderByEmail(obj.ID);
            }
            return Store.GetFolder(obj.Database, obj.ID);
        }

        private static WObjects ToObjects(IEnumerable<StoreFolder> folders)
        {
            var result = new WObjects();
            foreach (var f in folders) result.AddItem(WObjectFactory.FromStore(f));
            return result;
        }

        public int GetFolder(IWObject obj, out IWFolder folder, ref string error)
        {
            folder = null;
            if (!Ready(ref error)) return LastHttpStatusCode;
            var f = Lookup(obj);
            if (f == null) return NotFound(obj?.ID, ref error);
            folder = WObjectFactory.FromStore(f);
            return 0;
        }

        public int GetWorkspace(IWObject obj, out IWWorkspace workspace, ref string error)
        {
            workspace = null;
            if (!Ready(ref error)) return LastHttpStatusCode;
            var f = Lookup(obj);
            if (f != null && !f.IsWorkspace) f = Store.GetFolder(f.WorkspaceId);
            if (f == null) return NotFound(obj?.ID, ref error);
            workspace = WObjectFactory.FromStore(f) as IWWorkspace;
            return 0;
        }

        public void GetDmsFolder(IWObject obj, string callerId, out IWFolder folder, ref string error)
        {
            GetFolder(obj, out folder, ref error);
        }

        public void GetFolderPath(IWObject obj, out string folderPath, ref string error)
        {
            folderPath = null;
            if (!Ready(ref error)) return;
            var f = Lookup(obj);
            if (f == null)
            {
                NotFound(obj?.ID, ref error);
                return;
            }
            folderPath = Store.GetFolderPath(f.Id);
        }

        public void GetFolderNameValuePairs(IWObject obj, out Dictionary<string, string> nameValuePairs, ref string error)
        {
            nameValuePairs = null;
            if (!Ready(ref error)) return;
            var f = Lookup(obj);
            if (f == null)
            {
                NotFound(obj?.ID, ref error);
                return;
            }
            var ws = f.IsWorkspace ? f : Store.GetFolder(f.WorkspaceId);
            nameValuePairs = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                { "id", f.Id },
                { "database", f.Database },
                { "name", f.Name },
                { "description", f.Description ?? string.Empty },
                { "owner", f.Owner ?? string.Empty },
                { "folder_type", f.FolderType ?? string.Empty },
                { "workspace_id", ws?.Id ?? string.Empty },
                { "workspace_name", ws?.Name ?? string.Empty },
                { "path", Store.GetFolderPath(f.Id) }
            };
            foreach (var kv in f.Attributes) nameValuePairs[kv.Key] = kv.Value;
        }

        public void GetFolderChildren(IWObject obj, int maxCount, out IWObjects children, ref string error)
        {
            GetFolderChildren(obj, maxCount, out children, ref error, false);
        }

        public void GetFolderChildren(IWObject obj, int maxCount, out IWObjects children, ref string error, bool foldersOnly)
        {
            children = null;
            if (!Ready(ref error)) return;
            var f = Lookup(obj);
            if (f == null)
            {
                NotFound(obj?.ID, ref error);
                return;
            }
            var list = Store.GetChildren(f.Id).AsEnumerable();
            if (foldersOnly) list = list.Where(c => c.FolderType != "search" && c.FolderType != "shortcut");
            if (maxCount > 0) list = list.Take(maxCount);
            children = ToObjects(list);
        }

        public int GetWorkspaceChildren(IWObject obj, int maxCount, out IWObjects children, ref string error)
        {
            GetFolderChildren(obj, maxCount, out children, ref error, false);
            return children == null ? LastHttpStatusCode : 0;
        }

        public void CreateSubFolder(IWObject parent, WFolderProfile profile, ref string subFolderId, ref string error)
        {
            if (!Ready(ref error)) return;
            var p = Lookup(parent);
            if (p == null)
            {
                NotFound(parent?.ID, ref error);
                return;
            }
            WSAccessRights rights;
            Enum.TryParse(p.Rights ?? string.Empty, true, out rights);
            if (rights != WSAccessRights.wsWrite && rights != WSAccessRights.WS_OWNER)
            {
                LastHttpStatusCode = 403;
                error = "No write access to " + p.Name;
                return;
            }
            string name = profile?.Name?.ToString();
            if (string.IsNullOrEmpty(name))
            {
                LastHttpStatusCode = 400;
                error = "A folder name is required";
                return;
            }
            var created = Store.CreateFolder(p.Id, name, profile.Description?.ToString(), profile.Owner?.ToString() ?? UserID, profile.DefaultSecurity);
            LastHttpStatusCode = 200;
            subFolderId = created.Id;
        }

        private List<string> DatabaseList(string databases)
        {
            var names = (databases ?? string.Empty).Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries).Select(d => d.Trim()).ToList();
            return names.Count == 0 ? Server.Databases.ToList() : names;
        }

        public void WorkspaceSearch(IWWorkspaceSearchParameters parameters, string databases, out IWObjects results, out int totalCount, ref string error)
        {
            results = null;
            totalCount = 0;
            if (!Ready(ref error)) return;
            var criteria = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            int max = 0;
            var wp = parameters as WWorkspaceSearchParameters;
            if (wp != null)
            {
                foreach (var kv in wp)
                {
                    switch (kv.Key)
                    {
                        case WWorkspaceSearchAttributeID.wsaPageSize:
                            int.TryParse(kv.Value, out max);
                            break;
                        case WWorkspaceSearchAttributeID.wsaLanguage:
                            break;
                        case WWorkspaceSearchAttributeID.wsaDescription:
                            criteria["description"] = kv.Value;
                            break;
                        case WWorkspaceSearchAttributeID.wsaName:
                            criteria["name"] = kv.Value;
                            break;
                        default:
                            criteria[ObjectKinds.AttributeKey(kv.Key)] = kv.Value;
                            break;
                    }
                }
            }
            var all = Store.SearchWorkspaces(DatabaseList(databases), criteria, 0);
            totalCount = all.Count;
            results = ToObjects(max > 0 ? all.Take(max) : all);
            error = JsonConvert.SerializeObject(new { total = totalCount });
        }

        public void FolderSearch(WFolderSearchParameters parameters, string database, out IWObjects results, out int totalCount, ref string error)
        {
            results = null;
            totalCount = 0;
            if (!Ready(ref error)) return;
            var criteria = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            int max = 0;
            if (parameters != null)
            {
                string name = parameters[WFolderSearchAttributeID.fsaName];
                if (!string.IsNullOrEmpty(name)) criteria["name"] = name;
                int.TryParse(parameters[WFolderSearchAttributeID.fsaPageSize], out max);
            }
            var all = Store.SearchFolders(DatabaseList(database), criteria, 0);
            totalCount = all.Count;
            results = ToObjects(max > 0 ? all.Take(max) : all);
            error = JsonConvert.SerializeObject(new { total = totalCount });
        }

        private static string FieldName(WCustomAttributType field)
        {
            return "custom" + ((int)field - (int)WCustomAttributType.WCUST1 + 1);
        }

        private int SearchEntries(string field, string parent, int maxCount, int start, string searchValue, bool prefixMatch, string database,
            out IWCustomAttributes customAttributes, out int totalCount, ref string error)
        {
            customAttributes = null;
            totalCount = 0;
            if (!Ready(ref error)) return LastHttpStatusCode;
            var found = Store.SearchCustomEntries(field, database, parent, searchValue, 0);
            if (prefixMatch && !string.IsNullOrEmpty(searchValue))
            {
                string v = searchValue.Trim('*', ' ');
                found = found.Where(e => (e.Name ?? string.Empty).StartsWith(v, StringComparison.OrdinalIgnoreCase)
                    || (e.Description ?? string.Empty).StartsWith(v, StringComparison.OrdinalIgnoreCase)).ToList();
            }
            totalCount = found.Count;
            var result = new WCustomAttributes();
            foreach (var e in found.Skip(Math.Max(0, start)).Take(maxCount > 0 ? maxCount : int.MaxValue))
            {
                result.Add(new WCustomAttribute { Name = e.Name, Description = e.Description, Parent = e.Parent });
            }
            customAttributes = result;
            return 0;
        }

        public int SearchCustomTableEntries(WCustomAttributType field, int maxCount, int start, string searchValue, bool prefixMatch, string database,
            out IWCustomAttributes customAttributes, out int totalCount, ref string error)
        {
            return SearchEntries(FieldName(field), null, maxCount, start, searchValue, prefixMatch, database, out customAttributes, out totalCount, ref error);
        }

        public int SearchChildCustomTableEntries(WCustomAttributType field, string parentValue, int maxCount, int start, string searchValue, bool prefixMatch, string database,
            out IWCustomAttributes customAttributes, out int totalCount, ref string error)
        {
            return SearchEntries(FieldName(field), parentValue ?? string.Empty, maxCount, start, searchValue, prefixMatch, database, out customAttributes, out totalCount, ref error);
        }

        public int SearchChildCustomTableEntries(WCustomAttributType field, string parentValue, int maxCount, int start, string searchValue, bool prefixMatch, string database,
            out IWCustomAttributes customAttributes, out int totalCount, ref string error, bool includeDisabled)
        {
            return SearchChildCustomTableEntries(field, parentValue, maxCount, start, searchValue, prefixMatch, database, out customAttributes, out totalCount, ref error);
        }

        public void SearchUserBySmtpAddress(string database, string smtpAddress, out List<IWUser> users, ref string error)
        {
            users = null;
            if (!Ready(ref error)) return;
            users = Store.FindUsersByEmail(smtpAddress).Select(u => (IWUser)WUser.FromStore(u)).ToList();
            if (users.Count == 0) NotFound(smtpAddress, ref error);
        }

        private string NormalUser(string user)
        {
            return Store.FindUser(user)?.UserId ?? user;
        }

        public void InsertFilingFolder(string database, ref IWFilingFolder filingFolder, ref string error)
        {
            if (!Ready(ref error)) return;
            if (filingFolder == null)
            {
                LastHttpStatusCode = 400;
                error = "No filing folder";
                return;
            }
            string db = string.IsNullOrEmpty(database) ? filingFolder.Database : database;
            var record = new StoreFilingFolder
            {
                UserId = NormalUser(string.IsNullOrEmpty(filingFolder.mailbox_owner) ? UserID : filingFolder.mailbox_owner),
                Database = db,
                FolderId = filingFolder.folder_id,
                FolderName = filingFolder.folder_name,
                FolderEntryId = filingFolder.folder_entryid,
                StoreEntryId = filingFolder.store_entryid,
                FilingOption = (int)filingFolder.filing_option,
                MailboxOwner = filingFolder.mailbox_owner,
                Enabled = filingFolder.enabled
            };
            if (filingFolder.other_properties != null) record.OtherProperties.AddRange(filingFolder.other_properties);
            record = Store.InsertFilingFolder(record);
            filingFolder.sid = record.Sid;
            if (string.IsNullOrEmpty(filingFolder.Database)) filingFolder.Database = db;
            LastHttpStatusCode = 200;
        }

        public void DeleteFilingFolder(string database, int sid, ref string error)
        {
            if (!Ready(ref error)) return;
            if (!Store.DeleteFilingFolder(database, sid)) NotFound(sid.ToString(), ref error);
        }

        public void GetFilingFolders(string database, string userId, out IWObjects filingFolders, ref string error)
        {
            filingFolders = null;
            if (!Ready(ref error)) return;
            var result = new WObjects();
            foreach (var r in Store.GetFilingFolders(NormalUser(string.IsNullOrEmpty(userId) ? UserID : userId), database))
            {
                result.AddItem(new WFilingFolder(r));
            }
            filingFolders = result;
        }

        public void EmailFilingRequest(IWObjects requests, string database, ref string response)
        {
            if (!Ready(ref response)) return;
            int queued = 0;
            if (requests != null)
            {
                foreach (var o in requests)
                {
                    var request = o as IWEMFilingRequest;
                    if (request == null) continue;
                    var p = request.EmailFilingProfile;
                    Store.AddFilingRequest(new StoreFilingRequest
                    {
                        Database = database,
                        Operation = request.Operation.ToString(),
                        MailboxId = p?.MailboxID,
                        FolderId = p?.FolderID,
                        ProjectId = p?.ProjectID,
                        Options = p?.Options ?? 0,
                        Type = p?.Type ?? 0,
                        Status = p?.Status ?? 0,
                        SubmitDate = p?.SubmitDate ?? DateTime.Now,
                        User = p?.User,
                        Operator = p?.Operator
                    });
                    queued++;
                }
            }
            response = JsonConvert.SerializeObject(new { queued });
        }

        public IWDocument GetDocument(string documentId)
        {
            string error = null;
            if (!Ready(ref error)) return null;
            var d = Store.GetDocument(documentId);
            return d == null ? null : new WDocument(d);
        }
    }
}
