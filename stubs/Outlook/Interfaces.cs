// Stand-in for the Outlook object model (Microsoft.Office.Interop.Outlook): the interfaces, events and enums the add-in uses.
using System.Collections;

namespace Microsoft.Office.Interop.Outlook
{
    public delegate void ApplicationEvents_11_ItemSendEventHandler(object Item, ref bool Cancel);
    public delegate void ApplicationEvents_11_QuitEventHandler();
    public delegate void ExplorersEvents_NewExplorerEventHandler(Explorer Explorer);
    public delegate void InspectorsEvents_NewInspectorEventHandler(Inspector Inspector);
    public delegate void ExplorerEvents_10_ActivateEventHandler();
    public delegate void ExplorerEvents_10_DeactivateEventHandler();
    public delegate void ExplorerEvents_10_CloseEventHandler();
    public delegate void ExplorerEvents_10_SelectionChangeEventHandler();
    public delegate void ExplorerEvents_10_FolderSwitchEventHandler();
    public delegate void ExplorerEvents_10_BeforeFolderSwitchEventHandler(object NewFolder, ref bool Cancel);
    public delegate void ExplorerEvents_10_AttachmentSelectionChangeEventHandler();
    public delegate void ExplorerEvents_10_InlineResponseEventHandler(object Item);
    public delegate void ExplorerEvents_10_InlineResponseCloseEventHandler();
    public delegate void InspectorEvents_10_ActivateEventHandler();
    public delegate void InspectorEvents_10_DeactivateEventHandler();
    public delegate void InspectorEvents_10_CloseEventHandler();
    public delegate void ItemsEvents_ItemAddEventHandler(object Item);
    public delegate void ItemsEvents_ItemChangeEventHandler(object Item);
    public delegate void ItemsEvents_ItemRemoveEventHandler();
    public delegate void FoldersEvents_FolderAddEventHandler(MAPIFolder Folder);
    public delegate void FoldersEvents_FolderChangeEventHandler(MAPIFolder Folder);
    public delegate void FoldersEvents_FolderRemoveEventHandler();
    public delegate void ItemEvents_10_PropertyChangeEventHandler(string Name);
    public delegate void ItemEvents_10_AttachmentAddEventHandler(Attachment Attachment);
    public delegate void ItemEvents_10_AttachmentRemoveEventHandler(Attachment Attachment);
    public delegate void ItemEvents_10_SendEventHandler(ref bool Cancel);
    public delegate void ItemEvents_10_OpenEventHandler(ref bool Cancel);
    public delegate void ItemEvents_10_CloseEventHandler(ref bool Cancel);
    public delegate void ItemEvents_10_WriteEventHandler(ref bool Cancel);

    public interface ApplicationEvents_11_Event
    {
        /// <summary>
        /// Outlook's ApplicationEvents_11_Event has many more events, such as NewMailEx, Startup
        /// and Reminder; this stub declares only ItemSend and Quit.
        /// </summary>
        event ApplicationEvents_11_ItemSendEventHandler ItemSend;
        event ApplicationEvents_11_QuitEventHandler Quit;
    }

    public interface Application : ApplicationEvents_11_Event
    {
        Application Application { get; }
        NameSpace Session { get; }
        string Version { get; }
        Explorers Explorers { get; }
        Inspectors Inspectors { get; }
        Explorer ActiveExplorer();
        Inspector ActiveInspector();
        dynamic ActiveWindow();
        NameSpace GetNamespace(string Type);
        dynamic CreateItem(OlItemType ItemType);
        Search AdvancedSearch(string Scope, dynamic Filter = null, dynamic SearchSubFolders = null, dynamic Tag = null);
        new void Quit();
    }

    public interface _NameSpace
    {
        Application Application { get; }
        NameSpace Session { get; }
        Recipient CurrentUser { get; }
        Folders Folders { get; }
        Stores Stores { get; }
        Store DefaultStore { get; }
        Accounts Accounts { get; }
        OlExchangeConnectionMode ExchangeConnectionMode { get; }
        dynamic MAPIOBJECT { get; }
        MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType);
        MAPIFolder GetFolderFromID(string EntryIDFolder, dynamic EntryIDStore = null);
        dynamic GetItemFromID(string EntryIDItem, dynamic EntryIDStore = null);
        Store GetStoreFromID(string ID);
        dynamic OpenSharedItem(string Path);
    }

    public interface NameSpace : _NameSpace
    {
    }

    public interface Account
    {
        string DisplayName { get; }
        string SmtpAddress { get; }
        OlAccountType AccountType { get; }
    }

    public interface Accounts : IEnumerable
    {
        int Count { get; }
        Account this[dynamic Index] { get; }
    }

    /// <summary>
    /// Outlook's AddressEntry also exposes Name, Address and Type; in this stub they exist only on
    /// the class that implements it, not on this interface.
    /// </summary>
    public interface AddressEntry
    {
        OlAddressEntryUserType AddressEntryUserType { get; }
        PropertyAccessor PropertyAccessor { get; }
        ExchangeUser GetExchangeUser();
    }

    public interface ExchangeUser : AddressEntry
    {
        string PrimarySmtpAddress { get; }
    }

    public interface Store
    {
        string DisplayName { get; }
        string StoreID { get; }
        OlExchangeStoreType ExchangeStoreType { get; }
        MAPIFolder GetRootFolder();
        MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType);
        Folders GetSearchFolders();
    }

    public interface Stores : IEnumerable
    {
        NameSpace Session { get; }
        int Count { get; }
        Store this[dynamic Index] { get; }
    }

    public interface MAPIFolder
    {
        Application Application { get; }
        dynamic Parent { get; }
        string EntryID { get; }
        string StoreID { get; }
        Store Store { get; }
        string Name { get; set; }
        string FolderPath { get; }
        string FullFolderPath { get; }
        Folders Folders { get; }
        Items Items { get; }
        OlItemType DefaultItemType { get; }
        string DefaultMessageClass { get; }
        View CurrentView { get; }
        PropertyAccessor PropertyAccessor { get; }
        dynamic MAPIOBJECT { get; }
        void Delete();
        void SetCustomIcon(stdole.StdPicture Picture);
    }

    public interface Folder : MAPIFolder
    {
    }

    public interface FoldersEvents_Event
    {
        event FoldersEvents_FolderAddEventHandler FolderAdd;
        event FoldersEvents_FolderChangeEventHandler FolderChange;
        event FoldersEvents_FolderRemoveEventHandler FolderRemove;
    }

    public interface Folders : IEnumerable, FoldersEvents_Event
    {
        int Count { get; }
        MAPIFolder this[dynamic Index] { get; }
        MAPIFolder Add(string Name, dynamic Type = null);
    }

    public interface ItemsEvents_Event
    {
        event ItemsEvents_ItemAddEventHandler ItemAdd;
        event ItemsEvents_ItemChangeEventHandler ItemChange;
        event ItemsEvents_ItemRemoveEventHandler ItemRemove;
    }

    /// <summary>
    /// Outlook's Items also has Find, Restrict, Sort, GetFirst and GetNext; none is declared here,
    /// so only indexing, enumeration, Count, Add and the three events are available.
    /// </summary>
    public interface Items : IEnumerable, ItemsEvents_Event
    {
        int Count { get; }
        dynamic this[dynamic Index] { get; }
        dynamic Add(dynamic Type = null);
    }

    public interface View
    {
        OlViewType ViewType { get; }
    }

    public interface PropertyAccessor
    {
        dynamic GetProperty(string SchemaName);
        void SetProperty(string SchemaName, dynamic Value);
        void DeleteProperty(string SchemaName);
    }

    public interface UserProperty
    {
        string Name { get; }
        dynamic Value { get; set; }
    }

    public interface UserProperties : IEnumerable
    {
        int Count { get; }
        UserProperty this[dynamic Index] { get; }
        UserProperty Add(string Name, OlUserPropertyType Type, dynamic AddToFolderFields = null, dynamic DisplayFormat = null);
        UserProperty Find(string Name, dynamic Custom = null);
    }

    public interface Recipient
    {
        string Name { get; }
        string Address { get; }
        int Type { get; set; }
        bool Resolve();
    }

    public interface Recipients : IEnumerable
    {
        int Count { get; }
        Recipient this[dynamic Index] { get; }
        Recipient Add(string Name);
    }

    public interface Attachment
    {
        OlAttachmentType Type { get; }
        string DisplayName { get; set; }
        string FileName { get; }
        PropertyAccessor PropertyAccessor { get; }
        void SaveAsFile(string Path);
        void Delete();
    }

    public interface Attachments : IEnumerable
    {
        dynamic Parent { get; }
        int Count { get; }
        Attachment this[dynamic Index] { get; }
        Attachment Add(dynamic Source, dynamic Type = null, dynamic Position = null, dynamic DisplayName = null);
    }

    public interface AttachmentSelection : IEnumerable
    {
    }

    public interface Selection : IEnumerable
    {
        dynamic Parent { get; }
        int Count { get; }
        dynamic this[dynamic Index] { get; }
        Selection GetSelection(OlSelectionContents SelectionContents);
    }

    public interface SimpleItems : IEnumerable
    {
        int Count { get; }
        dynamic this[dynamic Index] { get; }
    }

    public interface ConversationHeader
    {
        string ConversationID { get; }
        SimpleItems GetItems();
    }

    public interface Search
    {
        MAPIFolder Save(string Name);
    }

    /// <summary>
    /// Outlook's explorer events also include ViewSwitch, BeforeItemCopy and others that this stub
    /// does not declare.
    /// </summary>
    public interface ExplorerEvents_10_Event
    {
        event ExplorerEvents_10_ActivateEventHandler Activate;
        event ExplorerEvents_10_DeactivateEventHandler Deactivate;
        event ExplorerEvents_10_CloseEventHandler Close;
        event ExplorerEvents_10_SelectionChangeEventHandler SelectionChange;
        event ExplorerEvents_10_FolderSwitchEventHandler FolderSwitch;
        event ExplorerEvents_10_BeforeFolderSwitchEventHandler BeforeFolderSwitch;
        event ExplorerEvents_10_AttachmentSelectionChangeEventHandler AttachmentSelectionChange;
        event ExplorerEvents_10_InlineResponseEventHandler InlineResponse;
        event ExplorerEvents_10_InlineResponseCloseEventHandler InlineResponseClose;
    }

    public interface Explorer : ExplorerEvents_10_Event
    {
        Application Application { get; }
        string Caption { get; }
        MAPIFolder CurrentFolder { get; set; }
        Selection Selection { get; }
        AttachmentSelection AttachmentSelection { get; }
        dynamic ActiveInlineResponse { get; }
        void Display();
        new void Activate();
        new void Close();
        void AddToSelection(object Item);
        void RemoveFromSelection(object Item);
        void ClearSelection();
    }

    public interface ExplorersEvents_Event
    {
        event ExplorersEvents_NewExplorerEventHandler NewExplorer;
    }

    public interface Explorers : IEnumerable, ExplorersEvents_Event
    {
        int Count { get; }
        Explorer this[dynamic Index] { get; }
        Explorer Add(dynamic Folder, OlFolderDisplayMode DisplayMode = OlFolderDisplayMode.olFolderDisplayNormal);
    }

    public interface InspectorEvents_10_Event
    {
        event InspectorEvents_10_ActivateEventHandler Activate;
        event InspectorEvents_10_DeactivateEventHandler Deactivate;
        event InspectorEvents_10_CloseEventHandler Close;
    }

    public interface Inspector : InspectorEvents_10_Event
    {
        Application Application { get; }
        dynamic CurrentItem { get; }
        void Display(dynamic Modal = null);
        new void Activate();
        new void Close(OlInspectorClose SaveMode);
    }

    public interface InspectorsEvents_Event
    {
        event InspectorsEvents_NewInspectorEventHandler NewInspector;
    }

    public interface Inspectors : IEnumerable, InspectorsEvents_Event
    {
        Application Application { get; }
        int Count { get; }
        Inspector this[dynamic Index] { get; }
        Inspector Add(object Item);
    }

    /// <summary>
    /// Outlook's item events also include Reply, Forward, BeforeDelete and others; only these seven
    /// are declared here.
    /// </summary>
    public interface ItemEvents_10_Event
    {
        event ItemEvents_10_PropertyChangeEventHandler PropertyChange;
        event ItemEvents_10_AttachmentAddEventHandler AttachmentAdd;
        event ItemEvents_10_AttachmentRemoveEventHandler AttachmentRemove;
        event ItemEvents_10_OpenEventHandler Open;
        event ItemEvents_10_CloseEventHandler Close;
        event ItemEvents_10_WriteEventHandler Write;
        event ItemEvents_10_SendEventHandler Send;
    }

    // The members every item type shares; each item interface below adds its own.
    public interface ItemCommon
    {
        Application Application { get; }
        dynamic Parent { get; }
        string EntryID { get; }
        string MessageClass { get; set; }
        string Subject { get; set; }
        string Body { get; set; }
        PropertyAccessor PropertyAccessor { get; }
        dynamic MAPIOBJECT { get; }
        Inspector GetInspector { get; }
        void Save();
        void SaveAs(string Path, dynamic Type = null);
        void Delete();
        dynamic Move(MAPIFolder DestFldr);
        dynamic Copy();
        void Display(dynamic Modal = null);
        void PrintOut();
    }

    // Members of the item types that carry attachments, user properties and a conversation.
    public interface ItemWithAttachments : ItemCommon
    {
        Attachments Attachments { get; }
        UserProperties UserProperties { get; }
        string ConversationIndex { get; }
    }

    /// <summary>
    /// Outlook's MailItem has far more members, such as HTMLBody, Reply, Forward, UnRead and
    /// DeleteAfterSubmit; here UnRead and DeleteAfterSubmit exist only on the item class, not on
    /// this interface.
    /// </summary>
    public interface MailItem : ItemWithAttachments, ItemEvents_10_Event
    {
        string SenderName { get; }
        string SenderEmailAddress { get; }
        string SenderEmailType { get; }
        AddressEntry Sender { get; }
        Account SendUsingAccount { get; set; }
        bool Sent { get; }
        System.DateTime SentOn { get; }
        System.DateTime ReceivedTime { get; }
        Recipients Recipients { get; }
        string To { get; set; }
        string CC { get; set; }
        string BCC { get; set; }
        OlSensitivity Sensitivity { get; set; }
        MAPIFolder SaveSentMessageFolder { get; set; }
        new void Send();
        new void Close(OlInspectorClose SaveMode);
    }

    public interface MeetingItem : ItemWithAttachments, ItemEvents_10_Event
    {
        string SenderName { get; }
        string SenderEmailAddress { get; }
        bool Sent { get; }
        System.DateTime SentOn { get; }
    }

    public interface AppointmentItem : ItemWithAttachments { }

    public interface PostItem : ItemWithAttachments
    {
        string SenderName { get; }
        System.DateTime SentOn { get; }
    }

    public interface ContactItem : ItemWithAttachments { }
    public interface DistListItem : ItemWithAttachments { }
    public interface DocumentItem : ItemWithAttachments { }
    public interface JournalItem : ItemWithAttachments { }
    public interface RemoteItem : ItemWithAttachments { }
    public interface ReportItem : ItemWithAttachments { }
    public interface TaskItem : ItemWithAttachments { }
    public interface TaskRequestItem : ItemWithAttachments { }
    public interface TaskRequestAcceptItem : ItemWithAttachments { }
    public interface TaskRequestDeclineItem : ItemWithAttachments { }
    public interface TaskRequestUpdateItem : ItemWithAttachments { }
    public interface NoteItem : ItemCommon { }

    public enum OlItemType { olMailItem = 0, olAppointmentItem = 1, olContactItem = 2, olTaskItem = 3, olJournalItem = 4, olNoteItem = 5, olPostItem = 6, olDistributionListItem = 7 }
    public enum OlAttachmentType { olByValue = 1, olByReference = 4, olEmbeddeditem = 5, olOLE = 6 }
    public enum OlInspectorClose { olSave = 0, olDiscard = 1, olPromptForSave = 2 }
    public enum OlFolderDisplayMode { olFolderDisplayNormal = 0, olFolderDisplayFolderOnly = 1, olFolderDisplayNoNavigation = 2 }
    /// <summary>
    /// Outlook's OlSaveAsType also has olMHTML, which this stub lacks.
    /// </summary>
    public enum OlSaveAsType { olTXT = 0, olRTF = 1, olTemplate = 2, olMSG = 3, olDoc = 4, olHTML = 5, olVCard = 6, olVCal = 7, olICal = 8, olMSGUnicode = 9 }
    /// <summary>
    /// Outlook's OlUserPropertyType has more kinds, such as olCurrency, olKeywords and olPercent,
    /// which this stub leaves out.
    /// </summary>
    public enum OlUserPropertyType { olText = 1, olNumber = 3, olDateTime = 5, olYesNo = 6, olInteger = 20 }
    public enum OlAccountType { olExchange = 0, olImap = 1, olPop3 = 2, olHttp = 3, olEas = 4, olOtherAccount = 5 }
    /// <summary>
    /// Outlook's OlAddressEntryUserType also has kinds for distribution lists, contacts and LDAP
    /// entries; this stub lists only three.
    /// </summary>
    public enum OlAddressEntryUserType { olExchangeUserAddressEntry = 0, olExchangeRemoteUserAddressEntry = 5, olSmtpAddressEntry = 30 }
    /// <summary>
    /// This is a subset of Outlook's OlDefaultFolders; olPublicFoldersAllPublicFolders, for
    /// example, is not declared here.
    /// </summary>
    public enum OlDefaultFolders { olFolderDeletedItems = 3, olFolderOutbox = 4, olFolderSentMail = 5, olFolderInbox = 6, olFolderCalendar = 9, olFolderContacts = 10, olFolderJournal = 11, olFolderNotes = 12, olFolderTasks = 13, olFolderDrafts = 16, olFolderConflicts = 19, olFolderSyncIssues = 20, olFolderLocalFailures = 21, olFolderServerFailures = 22, olFolderJunk = 23, olFolderRssFeeds = 25, olFolderToDo = 28, olFolderManagedEmail = 29, olFolderSuggestedContacts = 30 }
    public enum OlExchangeConnectionMode { olNoExchange = 0, olOffline = 100, olCachedOffline = 200, olDisconnected = 300, olCachedDisconnected = 400, olCachedConnectedHeaders = 500, olCachedConnectedDrizzle = 600, olCachedConnectedFull = 700, olOnline = 800 }
    public enum OlExchangeStoreType { olPrimaryExchangeMailbox = 0, olExchangeMailbox = 1, olExchangePublicFolder = 2, olNotExchange = 3, olAdditionalExchangeMailbox = 4 }
    public enum OlMailRecipientType { olOriginator = 0, olTo = 1, olCC = 2, olBCC = 3 }
    /// <summary>
    /// This stub lists fewer classes than Outlook's OlObjectClass, which also covers explorers,
    /// inspectors and more meeting item kinds.
    /// </summary>
    public enum OlObjectClass { olApplication = 0, olNamespace = 1, olFolder = 2, olRecipient = 4, olAttachment = 5, olAppointment = 26, olContact = 40, olDocument = 41, olJournal = 42, olMail = 43, olNote = 44, olPost = 45, olReport = 46, olRemote = 47, olTask = 48, olTaskRequest = 49, olTaskRequestUpdate = 50, olTaskRequestAccept = 51, olTaskRequestDecline = 52, olMeetingRequest = 53, olDistributionList = 69 }
    public enum OlSelectionContents { olConversationHeaders = 1 }
    public enum OlSensitivity { olNormal = 0, olPersonal = 1, olPrivate = 2, olConfidential = 3 }
    /// <summary>
    /// Outlook's OlViewType also includes olBusinessCardView and further view kinds.
    /// </summary>
    public enum OlViewType { olTableView = 0, olCardView = 1, olCalendarView = 2, olIconView = 3, olTimelineView = 4 }
}
