// Stand-in for the maker's server object model (daldaTia.iwObjects): object lists and linked-folder records.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using daldaTia.IWInterfaces;
using FakeServer;

namespace daldaTia.iwObjects
{
    public class WObjects : IWObjects
    {
        private readonly List<IWObject> m_items = new List<IWObject>();

        public WObjects()
        {
        }

        public WObjects(IEnumerable items)
        {
            if (items != null)
            {
                foreach (object o in items) AddItem(o as IWObject);
            }
        }

        public WObjects(IWFilingFolder[] folders) : this((IEnumerable)folders)
        {
        }

        public int Count => m_items.Count;

        public IWObject Item(int i)
        {
            return i >= 0 && i < m_items.Count ? m_items[i] : null;
        }

        public void AddItem(IWObject item)
        {
            if (item != null) m_items.Add(item);
        }

        public void AppendWObjects(IWObjects objects)
        {
            if (objects == null) return;
            foreach (IWObject o in objects) AddItem(o);
        }

        public void Clear()
        {
            m_items.Clear();
        }

        public IWObjects Filter(WSTypes type)
        {
            string category = ObjectKinds.Category(type);
            var result = new WObjects();
            foreach (IWObject wo in m_items)
            {
                string have = ObjectKinds.Category(wo.ObjectType);
                bool match = have == category || (category == "folder" && (have == "search" || have == "tab"));
                if (match) result.m_items.Add(wo);
            }
            return result;
        }

        public void Sort(IComparer comparer)
        {
            if (comparer != null) m_items.Sort((a, b) => comparer.Compare(a, b));
        }

        public IEnumerator<IWObject> GetEnumerator()
        {
            return m_items.ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return m_items.GetEnumerator();
        }
    }

    public class WFilingFolder : WObjectBase, IWFilingFolder
    {
        public WFilingFolder()
        {
        }

        internal WFilingFolder(StoreFilingFolder r)
        {
            sid = r.Sid;
            Database = r.Database;
            folder_id = r.FolderId;
            folder_name = r.FolderName;
            folder_entryid = r.FolderEntryId;
            store_entryid = r.StoreEntryId;
            filing_option = r.FilingOption;
            mailbox_owner = r.MailboxOwner;
            enabled = r.Enabled;
            other_properties.AddRange(r.OtherProperties);
            ID = r.Database + "!" + r.FolderId;
        }

        public object ServerName { get; set; }
        public int sid { get; set; }
        public string folder_id { get; set; }
        public string folder_name { get; set; }
        public string folder_entryid { get; set; }
        public string store_entryid { get; set; }
        public long filing_option { get; set; }
        public string mailbox_owner { get; set; }
        public bool enabled { get; set; } = true;
        public WOtherProperties other_properties { get; } = new WOtherProperties();

        IWPropertyList IWFilingFolder.other_properties => other_properties;

        public WSTypes ObjectType => WSTypes.wsTypeFolder;

    }

    public class WOtherProperties : List<string>, IWPropertyList
    {
        public void AddItem(string value)
        {
            Add(value);
        }
    }
}
