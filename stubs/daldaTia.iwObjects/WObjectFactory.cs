// Stand-in for the maker's server object model (daldaTia.iwObjects): factories and helpers over the store.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using daldaTia.IWInterfaces;
using FakeServer;

namespace daldaTia.iwObjects
{
    public static class WObjectFactory
    {
        public static WWorkspaceFactory Workspace { get; set; } = new WWorkspaceFactory();

        public static WFolder FromStore(StoreFolder f)
        {
            if (f == null) return null;
            WFolder folder;
            if (f.IsWorkspace)
            {
                folder = new WWorkspace();
            }
            else if (string.Equals(f.FolderType, "shortcut", StringComparison.OrdinalIgnoreCase))
            {
                folder = new WFolderShortcut { TargetID = f.TargetId };
            }
            else
            {
                folder = new WFolder();
            }
            folder.Load(f);
            return folder;
        }

        public static IWObject FromStoreId(string id)
        {
            var f = ServerStore.Instance.GetFolder(id);
            if (f != null) return FromStore(f);
            var d = ServerStore.Instance.GetDocument(id);
            return d == null ? null : new WDocument(d);
        }
    }

    public class WWorkspaceFactory
    {
        public IWFolder GetDefaultEmailFolder(string workspaceId)
        {
            var store = ServerStore.Instance;
            var ws = store.GetFolder(workspaceId);
            if (ws == null) return null;
            if (!ws.IsWorkspace && !string.IsNullOrEmpty(ws.WorkspaceId))
            {
                ws = store.GetFolder(ws.WorkspaceId) ?? ws;
            }
            var children = store.GetChildren(ws.Id);
            var folder = children.FirstOrDefault(c => !string.IsNullOrEmpty(c.EmailAddress) && c.FolderType != "tab" && c.FolderType != "search");
            return WObjectFactory.FromStore(folder);
        }
    }

    public static class WObjectUtils
    {
        public static WFolderUtils Folders { get; set; } = new WFolderUtils();
    }

    public class WFolderUtils
    {
        public string GetFolderPath(IWFolder folder)
        {
            if (folder == null) return null;
            string path = ServerStore.Instance.GetFolderPath(folder.ID);
            return string.IsNullOrEmpty(path) ? folder.Name : path;
        }
    }

    public class WProfile : IWProfile, IWEnumerableProfile
    {
        private readonly Dictionary<object, object> m_values = new Dictionary<object, object>();
        private readonly Dictionary<string, object> m_byKey = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public object this[WSProfileAttributeID id]
        {
            get { return GetAttributeValueByID(id); }
            set
            {
                m_values[id] = value;
                m_byKey[ObjectKinds.AttributeKey(id)] = value;
            }
        }

        internal void SetByKey(string key, object value)
        {
            m_byKey[key] = value;
        }

        public object GetAttributeValueByID(WSProfileAttributeID attributeID)
        {
            object v;
            if (m_values.TryGetValue(attributeID, out v)) return v;
            return m_byKey.TryGetValue(ObjectKinds.AttributeKey(attributeID), out v) ? v : null;
        }

        public static IWEnumerableProfile Create(object source)
        {
            var profile = new WProfile();
            if (source == null) return profile;
            if (source is IEnumerable<DictionaryEntry>)
            {
                foreach (DictionaryEntry e in (IEnumerable<DictionaryEntry>)source) profile.Put(e.Key, e.Value);
                return profile;
            }
            if (source is IDictionary)
            {
                foreach (DictionaryEntry e in (IDictionary)source) profile.Put(e.Key, e.Value);
                return profile;
            }
            var getter = source.GetType().GetMethod("GetAttributeValueByID", new[] { typeof(WSProfileAttributeID) });
            if (getter != null)
            {
                foreach (WSProfileAttributeID id in Enum.GetValues(typeof(WSProfileAttributeID)))
                {
                    object v = getter.Invoke(source, new object[] { id });
                    if (v != null) profile[id] = v;
                }
            }
            return profile;
        }

        private void Put(object key, object value)
        {
            if (key is WSProfileAttributeID)
            {
                this[(WSProfileAttributeID)key] = value;
            }
            else if (key != null)
            {
                m_values[key] = value;
                m_byKey[ObjectKinds.AttributeKey(key)] = value;
            }
        }

        public IEnumerator<DictionaryEntry> GetEnumerator()
        {
            return m_values.Select(kv => new DictionaryEntry(kv.Key, kv.Value)).ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
