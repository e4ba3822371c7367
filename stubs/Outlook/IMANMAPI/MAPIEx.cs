// Stand-in for the maker's extended-MAPI wrapper (Interop.IMANMAPI), working on the Outlook stand-in's stores, folders and items.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Outlook;

namespace Interop.IMANMAPI
{
    public enum MXStoreTypes
    {
        MXStoreTypeUnknown = 0,
        MXStoreTypePrivate = 1,
        MXStoreTypeExchange = 2,
        MXStoreTypePublic = 3,
        MXStoreTypePST = 4
    }

    public enum PropertySetId
    {
        MAPIEXCustomPropPS_Public_Strings = 0,
        MAPIEXCustomPropPS_INTERNET_HEADERS = 1
    }

    public enum MAPIExDataType
    {
        MAPIExDataType_String = 0,
        MAPIExDataType_Long = 1,
        MAPIExDataType_Boolean = 2,
        MAPIExDataType_SysTime = 3,
        MAPIExDataType_Binary = 4
    }

    public interface IMAPIExSession
    {
        MAPIExStore DefaultStore { get; }
        object Stores { get; }
        void Logon(object profileName, object password, bool useDefault);
        void Logoff();
        MAPIExStore OpenStore(string storeEntryID);
        string GetStoreOwnerSmtpFromEntryId(string storeEntryID);
        void RegisterMessageClassIcons();
    }

    public interface IMAPIExStore
    {
        MAPIExMessage OpenMessage(string entryID);
        object Detach();
    }

    public interface IMAPIExFolder
    {
        object MAPIOBJECT { get; set; }
    }

    public interface IMAPIExMessage
    {
        object MAPIOBJECT { get; set; }
        string FilingFolder { get; }
        string SenderSMTPAddress { get; }
        string[] GetFilingLocations(int maxCount);
        void Detach();
    }

    public interface IMAPICollection<T> : IEnumerable<T>
    {
    }

    // The stores of a session as a typed collection.
    public class MAPICollection<T> : IMAPICollection<T>
    {
        private readonly List<T> m_items;

        private MAPICollection(IEnumerable items)
        {
            m_items = items == null ? new List<T>() : items.OfType<T>().ToList();
        }

        public static IMAPICollection<T> Create(object items)
        {
            return new MAPICollection<T>(items as IEnumerable);
        }

        public IEnumerator<T> GetEnumerator() => m_items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => m_items.GetEnumerator();
    }

    // A logon opens the session of the running Outlook (stand-in).
    public class MAPIExSession : IMAPIExSession
    {
        private NameSpaceClass m_ns;

        public void Logon(object profileName, object password, bool useDefault)
        {
            m_ns = NameSpaceClass.Current;
            if (m_ns == null)
                throw new COMException("No MAPI profile is running.");
        }

        public void Logoff()
        {
            m_ns = null;
        }

        private NameSpaceClass Session
        {
            get
            {
                if (m_ns == null)
                    throw new COMException("The MAPI session is not logged on.");
                return m_ns;
            }
        }

        public MAPIExStore DefaultStore => new MAPIExStore((StoreClass)Session.DefaultStore);

        public object Stores => Session.StoreList.Select(s => new MAPIExStore(s)).ToArray();

        // Null when the session has no store with that ID.
        public MAPIExStore OpenStore(string storeEntryID)
        {
            StoreClass store = Session.StoreList.FirstOrDefault(s => string.Equals(s.StoreID, storeEntryID, StringComparison.OrdinalIgnoreCase));
            return store == null ? null : new MAPIExStore(store);
        }

        public string GetStoreOwnerSmtpFromEntryId(string storeEntryID)
        {
            StoreClass store = Session.StoreList.FirstOrDefault(s => string.Equals(s.StoreID, storeEntryID, StringComparison.OrdinalIgnoreCase));
            return store == null ? string.Empty : store.OwnerAddress;
        }

        public void RegisterMessageClassIcons()
        {
            Session.MessageClassIconsRegistered = true;
        }
    }

    public class MAPIExStore : IMAPIExStore
    {
        private StoreClass m_store;

        public MAPIExStore()
        {
        }

        internal MAPIExStore(StoreClass store)
        {
            m_store = store;
        }

        private StoreClass Store
        {
            get
            {
                if (m_store == null)
                    throw new COMException("The store is not open.");
                return m_store;
            }
        }

        public string EntryId => Store.StoreID;

        public MXStoreTypes StoreType
        {
            get
            {
                switch (Store.ExchangeStoreType)
                {
                    case OlExchangeStoreType.olPrimaryExchangeMailbox: return MXStoreTypes.MXStoreTypePrivate;
                    case OlExchangeStoreType.olExchangeMailbox:
                    case OlExchangeStoreType.olAdditionalExchangeMailbox: return MXStoreTypes.MXStoreTypeExchange;
                    case OlExchangeStoreType.olExchangePublicFolder: return MXStoreTypes.MXStoreTypePublic;
                    default: return MXStoreTypes.MXStoreTypePST;
                }
            }
        }

        // Null when the store holds no message with that entry ID (associated messages included).
        public MAPIExMessage OpenMessage(string entryID)
        {
            var item = Store.Ns.Find(entryID) as ItemClassBase;
            if (item == null || item.Folder?.StoreClass != Store)
                return null;
            return new MAPIExMessage { MAPIOBJECT = item };
        }

        public MAPIExFolder OpenFolder(object folderEntryID)
        {
            var folder = Store.Ns.Find(folderEntryID as string) as FolderClass;
            if (folder == null || folder.StoreClass != Store)
                return null;
            return new MAPIExFolder { MAPIOBJECT = folder };
        }

        public object Detach()
        {
            m_store = null;
            return null;
        }
    }

    public class MAPIExFolder : IMAPIExFolder
    {
        private FolderClass m_folder;

        // The Outlook folder (its MAPIOBJECT) this wrapper works on.
        public object MAPIOBJECT
        {
            get { return m_folder; }
            set { m_folder = value as FolderClass ?? (value as MAPIExFolder)?.m_folder; }
        }

        private FolderClass Folder
        {
            get
            {
                if (m_folder == null)
                    throw new COMException("No folder is attached.");
                return m_folder;
            }
        }

        public int ItemCount => Folder.Items.Count;

        // The folder's entry ID as the server knows it; the stand-in has one ID per folder.
        public string PublicFolderEntryId => Folder.EntryID;

        // The first associated message of the class; with create, a new one (stored on SaveChanges).
        public MAPIExMessage FindAssociatedMessage(string messageClass, bool create)
        {
            ItemClassBase item = Folder.HiddenItems.FirstOrDefault(i => string.Equals(i.MessageClass, messageClass, StringComparison.OrdinalIgnoreCase));
            if (item != null)
                return new MAPIExMessage { MAPIOBJECT = item };
            return create ? CreateAssociatedMessage(messageClass) : null;
        }

        public MAPIExMessage CreateAssociatedMessage(string messageClass)
        {
            return new MAPIExMessage { MAPIOBJECT = MAPIExMessage.NewHiddenItem(Folder, messageClass) };
        }

        // An array of MAPIExMessage, or null when the folder has none of that class.
        public object GetAllAssociatedMessages(string messageClass)
        {
            MAPIExMessage[] messages = Folder.HiddenItems
                .Where(i => string.Equals(i.MessageClass, messageClass, StringComparison.OrdinalIgnoreCase))
                .Select(i => new MAPIExMessage { MAPIOBJECT = i })
                .ToArray();
            return messages.Length == 0 ? null : messages;
        }

        // Deletes the folder for good, as extended MAPI does.
        public void DeleteFolder()
        {
            Folder.HardDelete();
            m_folder = null;
        }
    }

    public class MAPIExCustomProps
    {
        internal readonly List<Tuple<string, object>> Properties = new List<Tuple<string, object>>();

        public void Add(string name, PropertySetId propertySet, MAPIExDataType dataType, object value)
        {
            Properties.Add(Tuple.Create(MAPIExMessage.NamedKey(name, propertySet), MAPIExMessage.Convert(dataType, value)));
        }
    }
}
