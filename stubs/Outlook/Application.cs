// Stand-in for the Outlook object model (Microsoft.Office.Interop.Outlook): the application, its session (NameSpace) and search.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

// The host example does Outlook's part: it fills the stores and moves the focus between windows.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("host")]

namespace Microsoft.Office.Interop.Outlook
{
    // The in-memory Outlook a host program starts: one mailbox store with the default mail
    // folders and one explorer on the Inbox.
    public class ApplicationClass : Application
    {
        private readonly NameSpaceClass m_session;
        internal readonly ExplorersClass ExplorerList;
        internal readonly InspectorsClass InspectorList;
        private object m_activeWindow;
        private ApplicationEvents_11_QuitEventHandler m_quit;

        public ApplicationClass(string userName, string userAddress, string storeDisplayName)
        {
            ExplorerList = new ExplorersClass(this);
            InspectorList = new InspectorsClass(this);
            m_session = new NameSpaceClass(this, userName, userAddress);
            m_session.AddStore(storeDisplayName);
            // The Inbox explorer is the active window while the add-ins start; the host shows it after.
            SetActiveWindow(ExplorerList.Add(m_session.DefaultStoreClass.DefaultFolder(OlDefaultFolders.olFolderInbox)));
        }

        public Application Application => this;
        public NameSpace Session => m_session;
        public NameSpaceClass SessionClass => m_session;
        /// <summary>
        /// Fixed in this stub, whereas Outlook reports the version actually installed.
        /// </summary>
        public string Version => "16.0.0.0";
        public Explorers Explorers => ExplorerList;
        public Inspectors Inspectors => InspectorList;

        // The items PrintOut was called on, in order.
        public List<object> PrintedItems { get; } = new List<object>();

        public event ApplicationEvents_11_ItemSendEventHandler ItemSend;

        event ApplicationEvents_11_QuitEventHandler ApplicationEvents_11_Event.Quit { add { m_quit += value; } remove { m_quit -= value; } }

        public Explorer ActiveExplorer()
        {
            return m_activeWindow as Explorer ?? ExplorerList.List.LastOrDefault();
        }

        public Inspector ActiveInspector()
        {
            return m_activeWindow as Inspector ?? InspectorList.List.LastOrDefault();
        }

        public dynamic ActiveWindow()
        {
            return m_activeWindow;
        }

        public NameSpace GetNamespace(string Type)
        {
            // The Type argument is ignored here and the one session comes back for any value;
            // Outlook supports only "MAPI" as the type.
            return m_session;
        }

        public dynamic CreateItem(OlItemType ItemType)
        {
            return ItemClassBase.Create(m_session, ItemClassBase.MessageClassOf(ItemType));
        }

        public Search AdvancedSearch(string Scope, dynamic Filter = null, dynamic SearchSubFolders = null, dynamic Tag = null)
        {
            // Nothing is searched here and no AdvancedSearchComplete event is raised, so items are
            // matched only by the search folder that Save builds; Outlook runs the search in the
            // background and raises AdvancedSearchComplete when it is done.
            object subFolders = SearchSubFolders;
            return new SearchClass(m_session, Scope, Filter as string ?? string.Empty, subFolders is bool b && b, Tag as string);
        }

        // Quitting closes the inspectors and explorers, then raises Quit.
        public void Quit()
        {
            foreach (InspectorClass inspector in InspectorList.List.ToList())
                inspector.CloseWindow();
            foreach (ExplorerClass explorer in ExplorerList.List.ToList())
                explorer.Close();
            m_quit?.Invoke();
        }

        internal void RaiseItemSend(object item, ref bool cancel)
        {
            ItemSend?.Invoke(item, ref cancel);
        }

        internal void SetActiveWindow(object window)
        {
            if (ReferenceEquals(window, m_activeWindow))
                return;
            object previous = m_activeWindow;
            m_activeWindow = window;
            (previous as ExplorerClass)?.RaiseDeactivate();
            (previous as InspectorClass)?.RaiseDeactivate();
            (window as ExplorerClass)?.RaiseActivate();
            (window as InspectorClass)?.RaiseActivate();
        }

        internal void WindowClosed(object window)
        {
            if (!ReferenceEquals(window, m_activeWindow))
                return;
            m_activeWindow = null;
            object next = (object)ExplorerList.List.LastOrDefault() ?? InspectorList.List.LastOrDefault();
            if (next != null)
                SetActiveWindow(next);
        }

        // An item that leaves its folder leaves the explorers' selections too.
        internal void ItemLeftFolder(ItemClassBase item)
        {
            foreach (ExplorerClass explorer in ExplorerList.List.ToList())
                explorer.RemoveFromSelection(item);
        }
    }

    public class NameSpaceClass : NameSpace
    {
        internal readonly ApplicationClass App;
        private readonly StoresClass m_stores;
        private readonly AccountsClass m_accounts = new AccountsClass();
        private readonly Dictionary<string, object> m_byEntryID = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        private readonly string m_userName;
        private readonly string m_userAddress;

        internal NameSpaceClass(ApplicationClass app, string userName, string userAddress)
        {
            App = app;
            m_userName = userName;
            m_userAddress = userAddress;
            m_stores = new StoresClass(this);
            m_accounts.List.Add(new AccountClass(userName, userAddress));
            ExchangeConnectionMode = OlExchangeConnectionMode.olCachedConnectedFull;
            Current = this;
        }

        // The session of the running Outlook; an extended-MAPI logon opens this one.
        internal static NameSpaceClass Current { get; private set; }

        // Set once the extended-MAPI session has registered the add-in's message-class icons.
        internal bool MessageClassIconsRegistered { get; set; }

        public Application Application => App;
        public NameSpace Session => this;
        /// <summary>
        /// Returns the NameSpace itself in this stub, whereas Outlook gives the IMAPISession object
        /// of its extended-MAPI session.
        /// </summary>
        public dynamic MAPIOBJECT => this;
        public Stores Stores => m_stores;
        public Accounts Accounts => m_accounts;
        /// <summary>
        /// Settable here and fixed to olCachedConnectedFull by the constructor, whereas in Outlook
        /// this property is read-only and reflects the real connection.
        /// </summary>
        public OlExchangeConnectionMode ExchangeConnectionMode { get; set; }
        public Store DefaultStore => DefaultStoreClass;
        internal StoreClass DefaultStoreClass => m_stores.List[0];

        public Recipient CurrentUser
        {
            get
            {
                var user = new RecipientClass(m_userName, m_userAddress, (int)OlMailRecipientType.olOriginator);
                user.Resolve();
                return user;
            }
        }

        // The store roots.
        public Folders Folders
        {
            get
            {
                var folders = new FoldersClass(this, this);
                folders.List.AddRange(m_stores.List.Select(s => s.Root));
                return folders;
            }
        }

        // Adds a mailbox store (the first one added is the default store); the owner is the
        // current user unless given.
        public Store AddStore(string displayName, OlExchangeStoreType storeType = OlExchangeStoreType.olPrimaryExchangeMailbox, string ownerAddress = null)
        {
            // Outlook's NameSpace.AddStore takes the path of a .pst file, opens or creates it and
            // returns nothing; this stub instead makes an empty mailbox store from a display name
            // and returns it.
            var store = new StoreClass(this, displayName, storeType, ownerAddress ?? m_userAddress);
            m_stores.List.Add(store);
            return store;
        }

        public MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType)
        {
            return DefaultStore.GetDefaultFolder(FolderType);
        }

        public MAPIFolder GetFolderFromID(string EntryIDFolder, dynamic EntryIDStore = null)
        {
            var folder = Find(EntryIDFolder) as FolderClass;
            if (folder == null)
                throw new COMException("The folder with entry ID " + EntryIDFolder + " was not found.");
            return folder;
        }

        public dynamic GetItemFromID(string EntryIDItem, dynamic EntryIDStore = null)
        {
            var item = Find(EntryIDItem) as ItemClassBase;
            if (item == null)
                throw new COMException("The item with entry ID " + EntryIDItem + " was not found.");
            return item;
        }

        public Store GetStoreFromID(string ID)
        {
            StoreClass store = m_stores.List.FirstOrDefault(s => string.Equals(s.StoreID, ID, StringComparison.OrdinalIgnoreCase));
            if (store == null)
                throw new COMException("The store with ID " + ID + " was not found.");
            return store;
        }

        // Opens an item file written by SaveAs; the item is in no folder until moved or saved.
        public dynamic OpenSharedItem(string Path)
        {
            return ItemFile.Read(this, Path);
        }

        // An entry ID derived from the key, the same at every start (a store from its name, a folder
        // from its store and path); a new random one without a key, or when the derived one is taken.
        internal string NewEntryID(string key = null)
        {
            if (key != null)
            {
                using (SHA256 sha = SHA256.Create())
                {
                    string id = "00000000" + BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(key))).Replace("-", string.Empty);
                    if (Find(id) == null)
                        return id;
                }
            }
            return "00000000" + Guid.NewGuid().ToString("N").ToUpperInvariant() + Guid.NewGuid().ToString("N").ToUpperInvariant();
        }

        internal void Register(string entryID, object o)
        {
            m_byEntryID[entryID] = o;
        }

        internal void Unregister(string entryID)
        {
            m_byEntryID.Remove(entryID);
        }

        internal object Find(string entryID)
        {
            object o;
            return entryID != null && m_byEntryID.TryGetValue(entryID, out o) ? o : null;
        }

        internal IEnumerable<StoreClass> StoreList => m_stores.List;
    }

    // A DASL search over folders; Save makes it a search folder of the scope's store.
    // Conditions are ("schema" OP 'value') joined by AND, with OP one of =, <>, LIKE,
    // CI_STARTSWITH, CI_PHRASEMATCH.
    internal sealed class SearchClass : Search
    {
        private static readonly Regex Condition = new Regex("\"([^\"]+)\"\\s*(CI_PHRASEMATCH|CI_STARTSWITH|LIKE|<>|=)\\s*'([^']*)'", RegexOptions.IgnoreCase);
        private readonly NameSpaceClass m_ns;
        private readonly bool m_subFolders;

        public SearchClass(NameSpaceClass ns, string scope, string filter, bool subFolders, string tag)
        {
            m_ns = ns;
            Scope = scope;
            Filter = filter;
            Tag = tag;
            m_subFolders = subFolders;
        }

        public string Scope { get; private set; }
        public string Filter { get; private set; }
        public string Tag { get; private set; }

        public MAPIFolder Save(string Name)
        {
            List<FolderClass> scope = ScopeFolders();
            StoreClass store = scope.Count > 0 ? scope[0].StoreClass : m_ns.DefaultStoreClass;
            // Only parts that fit the Condition pattern are kept, so any other syntax, such as OR
            // or NOT, is skipped, and a filter with no recognised condition matches every item
            // because All over an empty list is true; Outlook parses the full DASL syntax.
            var conditions = Condition.Matches(Filter).Cast<Match>().ToList();
            var folder = new SearchFolderClass(m_ns, store, store.SearchRoot, Name, scope, m_subFolders, item => conditions.All(c => Matches(item, c)));
            store.SearchRoot.FolderList.Attach(folder);
            return folder;
        }

        // Each scope entry is a quoted folder path: '\Store' or '\Store\Folder\Sub', or a folder of the default store.
        private List<FolderClass> ScopeFolders()
        {
            var result = new List<FolderClass>();
            foreach (string part in Scope.Split(','))
            {
                string[] names = part.Trim().Trim('\'', '"').TrimStart('\\').Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
                if (names.Length == 0)
                    continue;
                StoreClass store = m_ns.StoreList.FirstOrDefault(s => string.Equals(s.DisplayName, names[0], StringComparison.OrdinalIgnoreCase));
                FolderClass folder = store?.Root ?? m_ns.DefaultStoreClass.Root;
                foreach (string name in names.Skip(store == null ? 0 : 1))
                    folder = folder?.FolderList.List.FirstOrDefault(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
                if (folder != null)
                    result.Add(folder);
            }
            return result;
        }

        private static bool Matches(ItemClassBase item, Match condition)
        {
            string actual = Convert.ToString(item.GetProp(PropertyHolder.Key(condition.Groups[1].Value))) ?? string.Empty;
            string expected = condition.Groups[3].Value;
            switch (condition.Groups[2].Value.ToUpperInvariant())
            {
                // A plain substring test here, so "port" matches "report", whereas Outlook's
                // CI_PHRASEMATCH matches whole words or phrases.
                case "CI_PHRASEMATCH": return actual.IndexOf(expected, StringComparison.OrdinalIgnoreCase) >= 0;
                // Tests only the start of the whole value here, whereas Outlook's CI_STARTSWITH
                // also matches a prefix of a later word in the value.
                case "CI_STARTSWITH": return actual.StartsWith(expected, StringComparison.OrdinalIgnoreCase);
                case "LIKE": return Regex.IsMatch(actual, "^" + Regex.Escape(expected).Replace("%", ".*") + "$", RegexOptions.IgnoreCase);
                case "<>": return !string.Equals(actual, expected, StringComparison.OrdinalIgnoreCase);
                default: return string.Equals(actual, expected, StringComparison.OrdinalIgnoreCase);
            }
        }
    }
}
