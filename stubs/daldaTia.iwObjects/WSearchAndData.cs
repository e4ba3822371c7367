// Stand-in for the maker's server object model (daldaTia.iwObjects): search parameters, profiles, lookups, requests.
using System;
using System.Collections;
using System.Collections.Generic;
using daldaTia.IWInterfaces;

namespace daldaTia.iwObjects
{
    public class WFolderProfile
    {
        public object Name { get; set; }
        public object Description { get; set; }
        public object Owner { get; set; }
        public string DefaultSecurity { get; set; }
        public DateTime EditDate { get; set; }
    }

    public class WWorkspaceSearchParameters : IWWorkspaceSearchParameters, IEnumerable<KeyValuePair<WWorkspaceSearchAttributeID, string>>
    {
        private readonly Dictionary<WWorkspaceSearchAttributeID, string> m_values = new Dictionary<WWorkspaceSearchAttributeID, string>();

        public void Add(WWorkspaceSearchAttributeID id, string value)
        {
            m_values[id] = value;
        }

        public string this[WWorkspaceSearchAttributeID id] => m_values.TryGetValue(id, out var v) ? v : null;

        public IEnumerator<KeyValuePair<WWorkspaceSearchAttributeID, string>> GetEnumerator() => m_values.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class WFolderSearchParameters : IEnumerable<KeyValuePair<WFolderSearchAttributeID, string>>
    {
        private readonly Dictionary<WFolderSearchAttributeID, string> m_values = new Dictionary<WFolderSearchAttributeID, string>();

        public void Add(WFolderSearchAttributeID id, string value)
        {
            m_values[id] = value;
        }

        public string this[WFolderSearchAttributeID id] => m_values.TryGetValue(id, out var v) ? v : null;

        public IEnumerator<KeyValuePair<WFolderSearchAttributeID, string>> GetEnumerator() => m_values.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class WCustomAttribute
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string Parent { get; set; }
    }

    public class WCustomAttributes : IWCustomAttributes
    {
        private readonly List<WCustomAttribute> m_items = new List<WCustomAttribute>();

        public int Count => m_items.Count;

        public void Add(WCustomAttribute item)
        {
            m_items.Add(item);
        }

        public object ItemByIndex(int i)
        {
            return i >= 0 && i < m_items.Count ? m_items[i] : null;
        }
    }

    public class WEmailFilingProfile : IWEmailFilingProfile
    {
        public string MailboxID { get; set; }
        public string FolderID { get; set; }
        public string ProjectID { get; set; }
        public int Options { get; set; }
        public int Type { get; set; }
        public int Status { get; set; }
        public DateTime SubmitDate { get; set; }
        public string User { get; set; }
        public string Operator { get; set; }
    }

    public class WEMFilingRequest : WObjectBase, IWEMFilingRequest
    {
        public IWEmailFilingProfile EmailFilingProfile { get; } = new WEmailFilingProfile();
        public WEMOperation Operation { get; set; }
        public WSTypes ObjectType => WSTypes.None;
    }

    public class WUser : IWUser
    {
        public string id { get; set; }
        public string user_id { get; set; }
        public string email { get; set; }
        public string share_jwt { get; set; }

        internal static WUser FromStore(FakeServer.StoreUser u)
        {
            return u == null ? null : new WUser { id = u.Id, user_id = u.UserId, email = u.Email, share_jwt = u.ShareJwt };
        }
    }

    // Imported by alias in the add-in, no members used.
    public class CPersist
    {
    }

    public class CPersistFoldersNode
    {
    }

    public class WFolders : WObjects
    {
    }

    public class WFoldersNode
    {
    }

    public class WIMContainerList : WObjects
    {
    }

    public class WIMNode
    {
    }

    public class WProfiledContainer : WFolder
    {
    }
}
