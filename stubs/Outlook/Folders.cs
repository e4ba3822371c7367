// Stand-in for the Outlook object model (Microsoft.Office.Interop.Outlook): stores, folders and their item lists.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
    public class FolderClass : PropertyHolder, Folder
    {
        internal const string PR_DISPLAY_NAME = "0x3001001F";
        internal const string PR_CONTENT_COUNT = "0x36020003";
        internal const string PR_CONTAINER_CLASS = "0x3613001F";

        internal readonly NameSpaceClass Ns;
        internal readonly StoreClass StoreClass;
        internal object ParentObject;
        internal readonly List<ItemClassBase> ItemList = new List<ItemClassBase>();
        // The folder's associated (hidden) messages, as extended MAPI sees them.
        internal readonly List<ItemClassBase> HiddenItems = new List<ItemClassBase>();
        private readonly FoldersClass m_folders;
        private readonly ItemsClass m_items;
        private string m_name;
        private stdole.StdPicture m_icon;

        internal FolderClass(NameSpaceClass ns, StoreClass store, object parent, string name, OlItemType defaultItemType)
        {
            Ns = ns;
            StoreClass = store;
            ParentObject = parent;
            m_name = name;
            DefaultItemType = defaultItemType;
            EntryID = ns.NewEntryID(store.StoreID + FolderPath);
            m_folders = new FoldersClass(ns, this);
            m_items = new ItemsClass(this);
            Props["0x300B0102"] = NewSearchKey();
            ns.Register(EntryID, this);
        }

        public Application Application => Ns.App;
        public dynamic Parent => ParentObject;
        public string EntryID { get; private set; }
        public string StoreID => StoreClass.StoreID;
        public Store Store => StoreClass;
        public Folders Folders => m_folders;
        internal FoldersClass FolderList => m_folders;
        public Items Items => m_items;
        public OlItemType DefaultItemType { get; private set; }
        public string DefaultMessageClass => ItemClassBase.MessageClassOf(DefaultItemType);
        public PropertyAccessor PropertyAccessor => new PropertyAccessorClass(this);
        /// <summary>
        /// MAPIOBJECT returns this folder object itself, whereas Outlook gives the underlying MAPI
        /// IMAPIFolder as a COM IUnknown.
        /// </summary>
        public dynamic MAPIOBJECT => this;
        /// <summary>
        /// This stub gives a calendar view for appointment folders and a table view for every other
        /// kind. The view is built anew on each read and holds nothing but its view type. Outlook
        /// returns the folder's actual current view, which can be of other types, such as a card or
        /// timeline view, and has the full set of View members.
        /// </summary>
        public View CurrentView => new ViewClass(DefaultItemType == OlItemType.olAppointmentItem ? OlViewType.olCalendarView : OlViewType.olTableView);

        public string Name
        {
            get { return m_name; }
            set
            {
                m_name = value;
                (ParentObject as FolderClass)?.FolderList.RaiseChange(this);
            }
        }

        public string FolderPath => ParentObject is FolderClass parent ? parent.FolderPath + "\\" + Name : "\\\\" + Name;
        public string FullFolderPath => FolderPath;

        // The items the folder shows; a search folder computes them.
        internal virtual IList<ItemClassBase> Contents => ItemList;

        internal bool IsWithin(FolderClass ancestor)
        {
            for (FolderClass f = this; f != null; f = f.ParentObject as FolderClass)
            {
                if (f == ancestor)
                    return true;
            }
            return false;
        }

        internal void AddItem(ItemClassBase item)
        {
            item.Folder = this;
            item.TargetFolder = null;
            ItemList.Add(item);
            m_items.RaiseAdd(item);
        }

        internal void RemoveItem(ItemClassBase item)
        {
            if (!ItemList.Remove(item))
                return;
            item.Folder = null;
            Ns.App.ItemLeftFolder(item);
            m_items.RaiseRemove();
        }

        internal void ItemChanged(ItemClassBase item)
        {
            m_items.RaiseChange(item);
        }

        internal IEnumerable<FolderClass> SelfAndDescendants()
        {
            yield return this;
            foreach (FolderClass child in m_folders.List.ToList())
            {
                foreach (FolderClass f in child.SelfAndDescendants())
                    yield return f;
            }
        }

        // Deleting moves the folder under Deleted Items; deleting it there removes it for good.
        // The root and the default folders cannot be deleted.
        public void Delete()
        {
            var parent = ParentObject as FolderClass;
            if (parent == null || StoreClass.IsDefaultFolder(this))
                throw new COMException("Cannot delete this folder.");
            FolderClass deleted = StoreClass.DefaultFolder(OlDefaultFolders.olFolderDeletedItems);
            if (deleted == null || parent.IsWithin(deleted))
            {
                HardDelete();
            }
            else
            {
                parent.FolderList.Detach(this);
                deleted.FolderList.Attach(this);
            }
        }

        // Removes the folder, its subfolders and their items for good.
        internal void HardDelete()
        {
            (ParentObject as FolderClass)?.FolderList.Detach(this);
            foreach (FolderClass f in SelfAndDescendants())
            {
                foreach (ItemClassBase item in f.ItemList.Concat(f.HiddenItems))
                    Ns.Unregister(item.EntryID);
                Ns.Unregister(f.EntryID);
            }
        }

        public void SetCustomIcon(stdole.StdPicture Picture)
        {
            // The picture is kept for any folder, including default ones; Outlook raises an error
            // when a custom icon is set on a default folder such as Inbox.
            m_icon = Picture;
        }

        public stdole.StdPicture GetCustomIcon()
        {
            return m_icon;
        }

        internal override bool TryGetComputed(string key, out object value)
        {
            switch (key)
            {
                case PR_DISPLAY_NAME: value = Name; return true;
                case PR_CONTENT_COUNT: value = Contents.Count; return true;
                case PR_CONTAINER_CLASS: value = DefaultItemType == OlItemType.olMailItem ? "IPF.Note" : "IPF." + DefaultMessageClass.Substring(4); return true;
                case ItemClassBase.PR_ENTRYID: value = HexToBytes(EntryID); return true;
            }
            value = null;
            return false;
        }

        internal override void SetProp(string key, object value)
        {
            if (key == PR_DISPLAY_NAME)
                Name = (string)value;
            else
                base.SetProp(key, value);
        }
    }

    // A saved search: the items of the scope folders that match the filter, computed when read.
    internal sealed class SearchFolderClass : FolderClass
    {
        private readonly List<FolderClass> m_scope;
        private readonly bool m_subFolders;
        private readonly Func<ItemClassBase, bool> m_match;

        public SearchFolderClass(NameSpaceClass ns, StoreClass store, FolderClass parent, string name, List<FolderClass> scope, bool subFolders, Func<ItemClassBase, bool> match)
            : base(ns, store, parent, name, OlItemType.olMailItem)
        {
            m_scope = scope;
            m_subFolders = subFolders;
            m_match = match;
        }

        internal override IList<ItemClassBase> Contents
        {
            get
            {
                IEnumerable<FolderClass> folders = m_subFolders ? m_scope.SelectMany(f => f.SelfAndDescendants()) : m_scope;
                return folders.Distinct().Where(f => !(f is SearchFolderClass)).SelectMany(f => f.ItemList).Where(m_match).ToList();
            }
        }
    }

    internal sealed class FoldersClass : Folders
    {
        private readonly NameSpaceClass m_ns;
        private readonly object m_owner;
        internal readonly List<FolderClass> List = new List<FolderClass>();
        private FoldersEvents_FolderAddEventHandler m_folderAdd;
        private FoldersEvents_FolderChangeEventHandler m_folderChange;
        private FoldersEvents_FolderRemoveEventHandler m_folderRemove;

        public FoldersClass(NameSpaceClass ns, object owner)
        {
            m_ns = ns;
            m_owner = owner;
        }

        public int Count => List.Count;

        public MAPIFolder this[dynamic Index]
        {
            get
            {
                object index = Index;
                if (index is string name)
                {
                    FolderClass found = List.FirstOrDefault(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
                    if (found == null)
                        throw new COMException("The folder \"" + name + "\" was not found.");
                    return found;
                }
                return List[Convert.ToInt32(index) - 1];
            }
        }

        // Type is an OlDefaultFolders value naming the kind of items; by default the parent's kind.
        public MAPIFolder Add(string Name, dynamic Type = null)
        {
            var owner = m_owner as FolderClass;
            if (owner == null)
                throw new COMException("Folders cannot be added here.");
            if (List.Any(f => string.Equals(f.Name, Name, StringComparison.OrdinalIgnoreCase)))
                throw new COMException("Cannot create the folder. A folder named \"" + Name + "\" already exists.");
            object type = Type;
            OlItemType itemType = owner.DefaultItemType;
            if (type is OlDefaultFolders || type is int)
                itemType = StoreClass.ItemTypeOf((OlDefaultFolders)Convert.ToInt32(type));
            var folder = new FolderClass(m_ns, owner.StoreClass, owner, Name, itemType);
            Attach(folder);
            return folder;
        }

        internal void Attach(FolderClass folder)
        {
            folder.ParentObject = m_owner;
            List.Add(folder);
            m_folderAdd?.Invoke(folder);
        }

        internal void Detach(FolderClass folder)
        {
            if (List.Remove(folder))
                m_folderRemove?.Invoke();
        }

        internal void RaiseChange(FolderClass folder)
        {
            m_folderChange?.Invoke(folder);
        }

        public IEnumerator GetEnumerator()
        {
            return List.ToList().GetEnumerator();
        }

        public event FoldersEvents_FolderAddEventHandler FolderAdd { add { m_folderAdd += value; } remove { m_folderAdd -= value; } }
        public event FoldersEvents_FolderChangeEventHandler FolderChange { add { m_folderChange += value; } remove { m_folderChange -= value; } }
        public event FoldersEvents_FolderRemoveEventHandler FolderRemove { add { m_folderRemove += value; } remove { m_folderRemove -= value; } }
    }

    internal sealed class ItemsClass : Items
    {
        private readonly FolderClass m_folder;

        public ItemsClass(FolderClass folder)
        {
            m_folder = folder;
        }

        public int Count => m_folder.Contents.Count;

        public dynamic this[dynamic Index]
        {
            get
            {
                object index = Index;
                IList<ItemClassBase> items = m_folder.Contents;
                if (index is string subject)
                    return items.FirstOrDefault(i => string.Equals(i.Subject, subject, StringComparison.OrdinalIgnoreCase));
                return items[Convert.ToInt32(index) - 1];
            }
        }

        // Type is an OlItemType or a message class; the new item is stored here when saved.
        public dynamic Add(dynamic Type = null)
        {
            object type = Type;
            string messageClass = type is string s ? s
                : type is OlItemType || type is int ? ItemClassBase.MessageClassOf((OlItemType)Convert.ToInt32(type))
                : m_folder.DefaultMessageClass;
            ItemClassBase item = ItemClassBase.Create(m_folder.Ns, messageClass);
            item.TargetFolder = m_folder;
            return item;
        }

        internal void RaiseAdd(object item) => ItemAdd?.Invoke(item);
        internal void RaiseChange(object item) => ItemChange?.Invoke(item);
        internal void RaiseRemove() => ItemRemove?.Invoke();

        public IEnumerator GetEnumerator()
        {
            return m_folder.Contents.ToList().GetEnumerator();
        }

        public event ItemsEvents_ItemAddEventHandler ItemAdd;
        public event ItemsEvents_ItemChangeEventHandler ItemChange;
        public event ItemsEvents_ItemRemoveEventHandler ItemRemove;
    }

    internal sealed class ViewClass : View
    {
        public ViewClass(OlViewType type)
        {
            ViewType = type;
        }

        public OlViewType ViewType { get; private set; }
    }

    public class StoreClass : Store
    {
        private readonly NameSpaceClass m_ns;
        private readonly FolderClass m_root;
        private readonly FolderClass m_searchRoot;
        private readonly Dictionary<OlDefaultFolders, FolderClass> m_defaults = new Dictionary<OlDefaultFolders, FolderClass>();

        // A store holds a root folder (named after the store) with the default mail folders under it.
        internal StoreClass(NameSpaceClass ns, string displayName, OlExchangeStoreType storeType, string ownerAddress)
        {
            m_ns = ns;
            DisplayName = displayName;
            OwnerAddress = ownerAddress;
            ExchangeStoreType = storeType;
            StoreID = ns.NewEntryID(displayName);
            m_root = new FolderClass(ns, this, ns, displayName, OlItemType.olMailItem);
            m_searchRoot = new FolderClass(ns, this, m_root, "Finder", OlItemType.olMailItem);
            // A store here gets only these five default folders, so GetDefaultFolder for calendar,
            // contacts, tasks, notes or journal throws. An Outlook mailbox normally has those
            // folders as well.
            AddDefault(OlDefaultFolders.olFolderInbox, "Inbox");
            AddDefault(OlDefaultFolders.olFolderSentMail, "Sent Items");
            AddDefault(OlDefaultFolders.olFolderDeletedItems, "Deleted Items");
            AddDefault(OlDefaultFolders.olFolderDrafts, "Drafts");
            AddDefault(OlDefaultFolders.olFolderOutbox, "Outbox");
        }

        private void AddDefault(OlDefaultFolders type, string name)
        {
            var folder = (FolderClass)m_root.Folders.Add(name, type);
            m_defaults[type] = folder;
        }

        internal NameSpaceClass Ns => m_ns;
        public string DisplayName { get; private set; }
        public string StoreID { get; private set; }
        /// <summary>
        /// ExchangeStoreType can be set in this stub; in Outlook this property is read-only.
        /// </summary>
        public OlExchangeStoreType ExchangeStoreType { get; set; }
        internal FolderClass Root => m_root;
        internal string OwnerAddress { get; private set; }

        public MAPIFolder GetRootFolder()
        {
            return m_root;
        }

        public MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType)
        {
            FolderClass folder = DefaultFolder(FolderType);
            if (folder == null)
                throw new COMException("The store has no default folder of type " + FolderType + ".");
            return folder;
        }

        public Folders GetSearchFolders()
        {
            return m_searchRoot.Folders;
        }

        internal FolderClass SearchRoot => m_searchRoot;

        internal FolderClass DefaultFolder(OlDefaultFolders type)
        {
            FolderClass folder;
            return m_defaults.TryGetValue(type, out folder) ? folder : null;
        }

        internal bool IsDefaultFolder(FolderClass folder)
        {
            return m_defaults.ContainsValue(folder);
        }

        // Where a new item goes when it is saved without a folder: Drafts for messages.
        internal FolderClass DefaultFolderFor(ItemClassBase item)
        {
            foreach (var pair in m_defaults)
            {
                if (pair.Value.DefaultItemType != OlItemType.olMailItem && item.MessageClass.StartsWith(pair.Value.DefaultMessageClass, StringComparison.OrdinalIgnoreCase))
                    return pair.Value;
            }
            return DefaultFolder(OlDefaultFolders.olFolderDrafts);
        }

        internal IEnumerable<ItemClassBase> AllItems()
        {
            return m_root.SelfAndDescendants().Where(f => !(f is SearchFolderClass)).SelectMany(f => f.ItemList);
        }

        internal static OlItemType ItemTypeOf(OlDefaultFolders type)
        {
            switch (type)
            {
                case OlDefaultFolders.olFolderCalendar: return OlItemType.olAppointmentItem;
                case OlDefaultFolders.olFolderContacts: return OlItemType.olContactItem;
                case OlDefaultFolders.olFolderJournal: return OlItemType.olJournalItem;
                case OlDefaultFolders.olFolderNotes: return OlItemType.olNoteItem;
                case OlDefaultFolders.olFolderTasks: return OlItemType.olTaskItem;
                default: return OlItemType.olMailItem;
            }
        }
    }

    internal sealed class StoresClass : Stores
    {
        private readonly NameSpaceClass m_ns;
        internal readonly List<StoreClass> List = new List<StoreClass>();

        public StoresClass(NameSpaceClass ns)
        {
            m_ns = ns;
        }

        public NameSpace Session => m_ns;
        public int Count => List.Count;

        public Store this[dynamic Index]
        {
            get
            {
                object index = Index;
                if (index is string name)
                    return List.First(s => string.Equals(s.DisplayName, name, StringComparison.OrdinalIgnoreCase));
                return List[Convert.ToInt32(index) - 1];
            }
        }

        public IEnumerator GetEnumerator()
        {
            return List.ToList().GetEnumerator();
        }
    }
}
