// Stand-in for the maker's server object model (daldaTia.iwObjects): objects, folders, workspaces, documents.
using System;
using System.Collections.Generic;
using daldaTia.IWInterfaces;
using FakeServer;
using Newtonsoft.Json.Linq;

namespace daldaTia.iwObjects
{
    public class WObjectBase
    {
        public virtual string ID { get; set; }
        public virtual string Database { get; set; }
    }

    public class WObject : WObjectBase, IWObject
    {
        public WObject()
        {
        }

        public WObject(object database, object moniker)
        {
            string db = database?.ToString();
            string id = moniker?.ToString();
            if (!string.IsNullOrEmpty(id) && id.IndexOf('!') < 0 && !string.IsNullOrEmpty(db))
            {
                id = db + "!" + id;
            }
            ID = id;
            Database = string.IsNullOrEmpty(db) ? ServerStore.DatabaseOf(id) : db;
        }

        public virtual WSTypes ObjectType { get; set; } = ObjectKinds.Folder;

        public override string ID
        {
            get { return base.ID; }
            set
            {
                base.ID = value;
                if (string.IsNullOrEmpty(Database)) Database = ServerStore.DatabaseOf(value);
            }
        }

        public override string ToString()
        {
            return ID;
        }
    }

    public static class ObjectKinds
    {
        public static readonly WSTypes Workspace = WSTypes.WST_WORKSPACE;
        public static readonly WSTypes Folder = WSTypes.WST_FOLDER;
        public static readonly WSTypes SearchFolder = WSTypes.WST_SEARCH_FOLDER;
        public static readonly WSTypes TabFolder = WSTypes.WST_TAB_FOLDER;
        public static readonly WSTypes Shortcut = WSTypes.WST_FLDRSHURL;
        public static readonly WSTypes Mail = WSTypes.MAIL;

        public static string Category(WSTypes type)
        {
            switch (type)
            {
                case WSTypes.wsTypeWorkspace: return "workspace";
                case WSTypes.WST_SEARCH_FOLDER: return "search";
                case WSTypes.WST_TAB_FOLDER: return "tab";
                case WSTypes.wsTypeSimpleFolder: return "shortcut";
                case WSTypes.WSTYPE_DOCUMENT:
                case WSTypes.MAIL: return "document";
                case WSTypes.wsTypeFolder: return "folder";
                default: return "none";
            }
        }

        public static WSTypes FromFolderType(StoreFolder f)
        {
            if (f.IsWorkspace) return Workspace;
            switch ((f.FolderType ?? string.Empty).ToLowerInvariant())
            {
                case "search": return SearchFolder;
                case "shortcut": return Shortcut;
                default: return Folder;
            }
        }

        public static string AttributeKey(object attributeId)
        {
            string n = (attributeId?.ToString() ?? string.Empty).ToLowerInvariant();
            var m = System.Text.RegularExpressions.Regex.Match(n, @"cust\D*(\d+)");
            if (m.Success) return "custom" + m.Groups[1].Value;
            if (n.Contains("subclass")) return "subclass";
            if (n.Contains("class")) return "class";
            if (n.Contains("creat") || n.Contains("authordate")) return "created";
            if (n.Contains("modif") || n.Contains("revision") || n.Contains("lastedited")) return "modified";
            if (n.Contains("access") || n.Contains("lastused")) return "accessed";
            if (n.Contains("checkout")) return "checkout";
            if (n.Contains("parent")) return "parent";
            if (n.Contains("sender")) return "sender";
            if (n.EndsWith("to")) return "to";
            if (n.Contains("comment")) return "comment";
            if (n.Contains("security")) return "security";
            if (n.Contains("author")) return "author";
            if (n.Contains("description")) return "description";
            return n;
        }
    }

    // A folder is also the filing folder a folder copy or move files into (a plain folder: no Outlook side, no link record).
    public class WFolder : WObject, IWFolder, IWFilingFolder
    {
        private readonly Dictionary<string, object> m_attributes = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        private IWWorkspace m_workspace;

        public WFolder()
        {
        }

        public WFolder(object database, object moniker) : base(database, moniker)
        {
        }

        public string Name { get; set; }
        public string Description { get; set; }
        public string Parent_ID { get; set; }
        public string Workspace_ID { get; set; }
        public string Workspace_Name { get; set; }
        public string Folder_Type { get; set; } = "regular";
        public string View_Type { get; set; }
        public bool Is_Hidden { get; set; }
        public bool Has_SubFolders { get; set; }
        public WSAccessRights EffectiveRights { get; set; } = WSAccessRights.WS_READWRITE;
        public string Owner { get; set; }
        public string DefaultSecurity { get; set; }
        public string EmailAddress { get; set; }
        public DateTime Created { get; set; }
        public DateTime Modified { get; set; }

        // To the object model a tab is a folder (ObjectType); only its WSType tells it apart.
        public WSTypes WSType => Folder_Type == "tab" ? ObjectKinds.TabFolder : ObjectType;

        public string folder_entryid { get; set; }
        public string store_entryid { get; set; }
        public string folder_name { get => Name; set => Name = value; }
        public string folder_id { get => ID?.Substring(ID.IndexOf('!') + 1); set => ID = Database + "!" + value; }
        public int sid { get; set; }
        public long filing_option { get; set; }
        public string mailbox_owner { get; set; }
        public bool enabled => true;
        public IWPropertyList other_properties { get; } = new WOtherProperties();

        public string FullPath => string.IsNullOrEmpty(ID) ? Name : ServerStore.Instance.GetFolderPath(ID);
        public string DisplayPath => FullPath;

        public IWWorkspace Workspace
        {
            get
            {
                if (m_workspace == null && !string.IsNullOrEmpty(Workspace_ID))
                {
                    m_workspace = WObjectFactory.FromStore(ServerStore.Instance.GetFolder(Workspace_ID)) as IWWorkspace;
                }
                return m_workspace;
            }
            set
            {
                m_workspace = value;
                if (value != null)
                {
                    Workspace_ID = value.ID;
                    Workspace_Name = value.Name;
                }
            }
        }

        public IWDaldaTiaServer Server => WServerMgr.Instance.GetServerByKnownObjects(this);

        internal void Load(StoreFolder f)
        {
            ID = f.Id;
            Database = f.Database;
            Name = f.Name;
            Description = f.Description;
            Parent_ID = f.ParentId;
            Workspace_ID = f.IsWorkspace ? f.Id : f.WorkspaceId;
            Folder_Type = f.FolderType ?? (f.IsWorkspace ? "workspace" : "regular");
            View_Type = f.ViewType;
            Is_Hidden = f.Hidden;
            Owner = f.Owner;
            DefaultSecurity = f.DefaultSecurity;
            EmailAddress = f.EmailAddress;
            Created = f.Created;
            Modified = f.Modified;
            ObjectType = ObjectKinds.FromFolderType(f);
            WSAccessRights rights;
            EffectiveRights = Enum.TryParse(f.Rights ?? string.Empty, true, out rights) ? rights : WSAccessRights.WS_READWRITE;
            Has_SubFolders = ServerStore.Instance.HasChildren(f.Id);
            var ws = string.IsNullOrEmpty(Workspace_ID) ? null : ServerStore.Instance.GetFolder(Workspace_ID);
            Workspace_Name = ws?.Name;
            m_attributes.Clear();
            foreach (var kv in f.Attributes)
            {
                m_attributes[kv.Key] = kv.Value;
            }
        }

        public object GetAttributeValueByID(WSProfileAttributeID attrID)
        {
            return GetAttributeValueByID((object)attrID);
        }

        public object GetAttributeValueByID(object attrID)
        {
            string key = ObjectKinds.AttributeKey(attrID);
            object value;
            if (m_attributes.TryGetValue(key, out value)) return value;
            switch (key)
            {
                case "created": return Created;
                case "modified": return Modified;
                case "author": return Owner;
                case "name": return Name;
                case "database": return Database;
                case "description": return string.IsNullOrEmpty(Description) ? Name : Description;
                case "security": return DefaultSecurity;
                case "parent": return Parent_ID;
            }
            if (key.StartsWith("custom") && !string.IsNullOrEmpty(Workspace_ID) && !string.Equals(Workspace_ID, ID, StringComparison.OrdinalIgnoreCase))
            {
                var ws = ServerStore.Instance.GetFolder(Workspace_ID);
                string v;
                if (ws != null && ws.Attributes.TryGetValue(key, out v)) return v;
            }
            return null;
        }

        public void SetAttributeByID(WSProfileAttributeID attrID, object value)
        {
            SetAttributeByID((object)attrID, value);
        }

        public void SetAttributeByID(object attrID, object value)
        {
            m_attributes[ObjectKinds.AttributeKey(attrID)] = value;
        }

        public IWProfile GetProfile()
        {
            var profile = new WProfile();
            foreach (WSProfileAttributeID id in Enum.GetValues(typeof(WSProfileAttributeID)))
            {
                object v = GetAttributeValueByID(id);
                if (v != null) profile[id] = v;
            }
            foreach (var kv in m_attributes)
            {
                profile.SetByKey(kv.Key, kv.Value);
            }
            return profile;
        }

        public void CopyMetaDataFrom(IWFolder source)
        {
            if (source == null) return;
            var src = source as WFolder;
            if (src != null)
            {
                foreach (var kv in src.m_attributes)
                {
                    if (!m_attributes.ContainsKey(kv.Key)) m_attributes[kv.Key] = kv.Value;
                }
            }
            if (source is IWWorkspace)
            {
                Workspace = (IWWorkspace)source;
            }
            else if (string.IsNullOrEmpty(Workspace_ID) && src != null)
            {
                Workspace_ID = src.Workspace_ID;
                Workspace_Name = src.Workspace_Name;
            }
            if (string.IsNullOrEmpty(Database)) Database = source.Database;
        }

        public void CopyMetaDataFromParent(object cache)
        {
            if (string.IsNullOrEmpty(Parent_ID)) return;
            IWFolder parent = null;
            var restCache = cache as pelveVioEMMCommon.RESTObjectCache;
            if (restCache != null)
            {
                restCache.TryGetCached(Parent_ID, out parent);
            }
            if (parent == null)
            {
                parent = WObjectFactory.FromStore(ServerStore.Instance.GetFolder(Parent_ID)) as IWFolder;
            }
            CopyMetaDataFrom(parent);
        }

        public string GetWorkspaceID()
        {
            return Workspace_ID;
        }

        public bool HasSameID(object other)
        {
            string otherId = other is IWObject ? ((IWObject)other).ID : other?.ToString();
            return !string.IsNullOrEmpty(otherId) && string.Equals(ID, otherId, StringComparison.OrdinalIgnoreCase);
        }

        public static bool IsWellFormedIdString(string folderId)
        {
            if (string.IsNullOrEmpty(folderId)) return false;
            int i = folderId.IndexOf('!');
            return i > 0 && i < folderId.Length - 1 && folderId.IndexOfAny(new[] { ' ', '\t', '\r', '\n' }) < 0;
        }
    }

    public class WWorkspace : WFolder, IWWorkspace
    {
        public WWorkspace()
        {
            ObjectType = ObjectKinds.Workspace;
            Folder_Type = "workspace";
        }
    }

    public class WFolderShortcut : WFolder, IWFolderShortcut
    {
        public WFolderShortcut()
        {
            ObjectType = ObjectKinds.Shortcut;
            Folder_Type = "shortcut";
        }

        public string TargetID { get; set; }

        public IWFolder Resolve()
        {
            return WObjectFactory.FromStore(ServerStore.Instance.GetFolder(TargetID)) as IWFolder;
        }
    }

    public class WDocument : WObject, IWDocument
    {
        private readonly Dictionary<string, string> m_attributes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public WDocument()
        {
            ObjectType = ObjectKinds.Mail;
        }

        internal WDocument(StoreDocument d) : this()
        {
            ID = d.Id;
            Database = d.Database;
            Name = d.Name;
            Description = d.Description;
            Class = d.Class;
            SubClass = d.SubClass;
            AuthorName = d.Author;
            Security = d.DefaultSecurity;
            SizeInBytes = d.Size;
            Created = d.Created;
            Modified = d.Modified;
            FolderId = d.FolderId;
            FilePath = ServerStore.Instance.GetDocumentFile(d);
            Extension = d.Extension;
            foreach (var kv in d.Attributes) m_attributes[kv.Key] = kv.Value;
        }

        public string Name { get; set; }
        public string Description { get; set; }
        public object Class { get; set; }
        public object SubClass { get; set; }
        public string AuthorName { get; set; }
        public string Security { get; set; }
        public long SizeInBytes { get; set; }
        public DateTime Created { get; set; }
        public DateTime Modified { get; set; }
        public string FolderId { get; set; }
        public string FilePath { get; set; }
        public string Extension { get; set; }

        JToken IWDocument.Class => Class == null ? null : JToken.FromObject(Class);
        public JToken Author => AuthorName == null ? null : new JValue(AuthorName);
        public JToken DefaultSecurity => Security == null ? null : new JValue(Security);
        public JToken FileCreateDate => new JValue(Created);
        public JToken Size => new JValue(SizeInBytes);

        public object GetAttributeValueByID(WSProfileAttributeID attrID)
        {
            return GetAttributeValueByID((object)attrID);
        }

        public object GetAttributeValueByID(object attrID)
        {
            string key = ObjectKinds.AttributeKey(attrID);
            string v;
            if (m_attributes.TryGetValue(key, out v)) return v;
            switch (key)
            {
                case "class": return Class;
                case "subclass": return SubClass;
                case "author": return AuthorName;
                case "created": return Created;
                case "modified": return Modified;
                case "description": return Description;
                case "name": return Name;
                case "database": return Database;
                case "security": return Security;
                case "parent": return FolderId;
                case "sender": return m_attributes.TryGetValue("EmailFrom", out v) ? v : null;
                case "to": return m_attributes.TryGetValue("EmailTo", out v) ? v : null;
            }
            return null;
        }
    }
}
