// Stand-in for the Outlook object model (Microsoft.Office.Interop.Outlook): the item classes (mail, meeting, appointment...).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
    // What every item class shares. Each concrete class implements exactly one item interface.
    public abstract class ItemClassBase : PropertyHolder, ItemEvents_10_Event
    {
        internal const string PR_MESSAGE_CLASS = "0x001A001F";
        internal const string PR_SUBJECT = "0x0037001F";
        internal const string PR_BODY = "0x1000001F";
        internal const string PR_SENDER_NAME = "0x0C1A001F";
        internal const string PR_SENDER_EMAIL_ADDRESS = "0x0C1F001F";
        internal const string PR_SENDER_ADDRTYPE = "0x0C1E001F";
        internal const string PR_SENDER_SMTP_ADDRESS = "0x39FE001F";
        internal const string PR_CLIENT_SUBMIT_TIME = "0x00390040";
        internal const string PR_MESSAGE_DELIVERY_TIME = "0x0E060040";
        internal const string PR_CREATION_TIME = "0x30070040";
        internal const string PR_LAST_MODIFICATION_TIME = "0x30080040";
        internal const string PR_CONVERSATION_INDEX = "0x00710102";
        internal const string PR_CONVERSATION_TOPIC = "0x0070001F";
        internal const string PR_SENSITIVITY = "0x00360003";
        internal const string PR_MESSAGE_FLAGS = "0x0E070003";
        internal const string PR_SEARCH_KEY = "0x300B0102";
        internal const string PR_ENTRYID = "0x0FFF0102";
        internal const string PR_DISPLAY_TO = "0x0E04001F";
        internal const string PR_DISPLAY_CC = "0x0E03001F";
        internal const string PR_DISPLAY_BCC = "0x0E02001F";
        internal const string PR_DELETE_AFTER_SUBMIT = "0x0E01000B";
        internal const string PR_ICON_INDEX = "0x10800003";
        internal const string PR_HASATTACH = "0x0E1B000B";
        internal const int MSGFLAG_READ = 1;
        internal const int MSGFLAG_UNSENT = 8;

        internal readonly NameSpaceClass Ns;
        internal FolderClass Folder;
        internal FolderClass TargetFolder;
        internal bool Hidden;
        internal InspectorClass OpenInspector;
        internal readonly List<string> UserPropertyNames = new List<string>();
        private readonly RecipientsClass m_recipients;
        private readonly AttachmentsClass m_attachments;
        private MAPIFolder m_saveSentFolder;
        private Account m_sendUsingAccount;

        private ItemEvents_10_PropertyChangeEventHandler m_propertyChange;
        private ItemEvents_10_AttachmentAddEventHandler m_attachmentAdd;
        private ItemEvents_10_AttachmentRemoveEventHandler m_attachmentRemove;
        private ItemEvents_10_OpenEventHandler m_open;
        private ItemEvents_10_CloseEventHandler m_close;
        private ItemEvents_10_WriteEventHandler m_write;
        private ItemEvents_10_SendEventHandler m_send;

        protected ItemClassBase(NameSpaceClass ns, string messageClass)
        {
            Ns = ns;
            EntryID = ns.NewEntryID();
            m_recipients = new RecipientsClass(this);
            m_attachments = new AttachmentsClass(this);
            DateTime now = DateTime.Now;
            Props[PR_MESSAGE_CLASS] = messageClass;
            Props[PR_CREATION_TIME] = now;
            Props[PR_LAST_MODIFICATION_TIME] = now;
            Props[PR_SEARCH_KEY] = NewSearchKey();
            Props[PR_MESSAGE_FLAGS] = MSGFLAG_UNSENT | MSGFLAG_READ;
            Props[PR_SENSITIVITY] = 0;
            var index = new byte[22];
            index[0] = 1;
            Array.Copy(BitConverter.GetBytes(now.ToFileTimeUtc()), 3, index, 1, 5);
            Array.Copy(Guid.NewGuid().ToByteArray(), 0, index, 6, 16);
            Props[PR_CONVERSATION_INDEX] = index;
            ns.Register(EntryID, this);
        }

        // Gives the item the entry ID derived from the key (a mail a host loads from a file), the same at every start.
        internal void DeriveEntryID(string key)
        {
            Ns.Unregister(EntryID);
            EntryID = Ns.NewEntryID(key);
            Ns.Register(EntryID, this);
        }

        // Creates the item class that matches a message class, as Outlook opens a message.
        internal static ItemClassBase Create(NameSpaceClass ns, string messageClass)
        {
            string mc = messageClass ?? "IPM.Note";
            bool Is(string prefix) => mc.StartsWith(prefix, StringComparison.OrdinalIgnoreCase);
            if (Is("IPM.Appointment")) return new AppointmentItemClass(ns, mc);
            if (Is("IPM.Contact")) return new ContactItemClass(ns, mc);
            if (Is("IPM.DistList")) return new DistListItemClass(ns, mc);
            if (Is("IPM.Document")) return new DocumentItemClass(ns, mc);
            if (Is("IPM.Activity")) return new JournalItemClass(ns, mc);
            if (Is("IPM.Schedule.Meeting")) return new MeetingItemClass(ns, mc);
            if (Is("IPM.StickyNote")) return new NoteItemClass(ns, mc);
            if (Is("IPM.Post")) return new PostItemClass(ns, mc);
            if (Is("IPM.Remote")) return new RemoteItemClass(ns, mc);
            if (Is("REPORT.")) return new ReportItemClass(ns, mc);
            if (Is("IPM.TaskRequest.Accept")) return new TaskRequestAcceptItemClass(ns, mc);
            if (Is("IPM.TaskRequest.Decline")) return new TaskRequestDeclineItemClass(ns, mc);
            if (Is("IPM.TaskRequest.Update")) return new TaskRequestUpdateItemClass(ns, mc);
            if (Is("IPM.TaskRequest")) return new TaskRequestItemClass(ns, mc);
            if (Is("IPM.Task")) return new TaskItemClass(ns, mc);
            return new MailItemClass(ns, mc);
        }

        internal static string MessageClassOf(OlItemType type)
        {
            switch (type)
            {
                case OlItemType.olAppointmentItem: return "IPM.Appointment";
                case OlItemType.olContactItem: return "IPM.Contact";
                case OlItemType.olTaskItem: return "IPM.Task";
                case OlItemType.olJournalItem: return "IPM.Activity";
                case OlItemType.olNoteItem: return "IPM.StickyNote";
                case OlItemType.olPostItem: return "IPM.Post";
                case OlItemType.olDistributionListItem: return "IPM.DistList";
                default: return "IPM.Note";
            }
        }

        public Application Application => Ns.App;
        public string EntryID { get; private set; }
        /// <summary>
        /// Outlook returns the underlying extended-MAPI message object here; this stub returns the
        /// item itself.
        /// </summary>
        public dynamic MAPIOBJECT => this;
        public PropertyAccessor PropertyAccessor => new PropertyAccessorClass(this);
        public Attachments Attachments => m_attachments;
        public UserProperties UserProperties => new UserPropertiesClass(this);
        public Recipients Recipients => m_recipients;
        internal RecipientsClass RecipientList => m_recipients;
        internal AttachmentsClass AttachmentList => m_attachments;

        public dynamic Parent => (object)Folder ?? TargetFolder;

        public string MessageClass
        {
            get { return Get<string>(PR_MESSAGE_CLASS); }
            set { Change(PR_MESSAGE_CLASS, value, nameof(MessageClass)); }
        }

        public string Subject
        {
            get { return Get(PR_SUBJECT, string.Empty); }
            set { Change(PR_SUBJECT, value, nameof(Subject)); }
        }

        public string Body
        {
            get { return Get(PR_BODY, string.Empty); }
            set { Change(PR_BODY, value, nameof(Body)); }
        }


        /// <summary>
        /// Outlook's SenderName, SenderEmailAddress and SenderEmailType are read-only. This stub
        /// also lets them be set, and Send uses that to fill them in.
        /// </summary>
        public string SenderName
        {
            get { return Get(PR_SENDER_NAME, string.Empty); }
            set { Change(PR_SENDER_NAME, value, nameof(SenderName)); }
        }

        public string SenderEmailAddress
        {
            get { return Get(PR_SENDER_EMAIL_ADDRESS, string.Empty); }
            set { Change(PR_SENDER_EMAIL_ADDRESS, value, nameof(SenderEmailAddress)); }
        }

        public string SenderEmailType
        {
            get { return Get(PR_SENDER_ADDRTYPE, string.Empty); }
            set { Change(PR_SENDER_ADDRTYPE, value, nameof(SenderEmailType)); }
        }

        public AddressEntry Sender
        {
            get
            {
                if (string.IsNullOrEmpty(SenderEmailAddress))
                    return null;
                return new AddressEntryClass(SenderName, SenderEmailAddress, SenderEmailType, GetProp(PR_SENDER_SMTP_ADDRESS) as string);
            }
        }

        public Account SendUsingAccount
        {
            get { return m_sendUsingAccount ?? Ns.Accounts[1]; }
            set { m_sendUsingAccount = value; }
        }

        /// <summary>
        /// Outlook's Sent is read-only. Here it can also be set, which only switches the unsent bit
        /// in the message flags.
        /// </summary>
        public bool Sent
        {
            get { return (Get(PR_MESSAGE_FLAGS, 0) & MSGFLAG_UNSENT) == 0; }
            set { Props[PR_MESSAGE_FLAGS] = value ? Get(PR_MESSAGE_FLAGS, 0) & ~MSGFLAG_UNSENT : Get(PR_MESSAGE_FLAGS, 0) | MSGFLAG_UNSENT; }
        }

        public bool UnRead
        {
            get { return (Get(PR_MESSAGE_FLAGS, 0) & MSGFLAG_READ) == 0; }
            set { Props[PR_MESSAGE_FLAGS] = value ? Get(PR_MESSAGE_FLAGS, 0) & ~MSGFLAG_READ : Get(PR_MESSAGE_FLAGS, 0) | MSGFLAG_READ; }
        }

        // Outlook gives 1 January 4501 for a time that is not set.
        public DateTime SentOn
        {
            // Outlook's SentOn and ReceivedTime are read-only. This stub also accepts a value,
            // which raises PropertyChange like the other setters.
            get { return Get(PR_CLIENT_SUBMIT_TIME, new DateTime(4501, 1, 1)); }
            set { Change(PR_CLIENT_SUBMIT_TIME, value, nameof(SentOn)); }
        }

        public DateTime ReceivedTime
        {
            get { return Get(PR_MESSAGE_DELIVERY_TIME, new DateTime(4501, 1, 1)); }
            set { Change(PR_MESSAGE_DELIVERY_TIME, value, nameof(ReceivedTime)); }
        }

        public OlSensitivity Sensitivity
        {
            get { return (OlSensitivity)Get(PR_SENSITIVITY, 0); }
            set { Change(PR_SENSITIVITY, (int)value, nameof(Sensitivity)); }
        }

        public string ConversationIndex => BytesToHex(Get<byte[]>(PR_CONVERSATION_INDEX));

        internal string ConversationTopic => Get<string>(PR_CONVERSATION_TOPIC) ?? Subject;

        // The conversation is named by the GUID part of the conversation index.
        public string ConversationID
        {
            get
            {
                byte[] index = Get<byte[]>(PR_CONVERSATION_INDEX);
                if (index != null && index.Length >= 22)
                    return BytesToHex(index.Skip(6).Take(16).ToArray());
                return BytesToHex(System.Security.Cryptography.MD5.Create().ComputeHash(System.Text.Encoding.UTF8.GetBytes(ConversationTopic)));
            }
        }

        public string To
        {
            get { return m_recipients.Display(OlMailRecipientType.olTo); }
            set { m_recipients.Replace(OlMailRecipientType.olTo, value); OnChanged(nameof(To)); }
        }

        public string CC
        {
            get { return m_recipients.Display(OlMailRecipientType.olCC); }
            set { m_recipients.Replace(OlMailRecipientType.olCC, value); OnChanged(nameof(CC)); }
        }

        public string BCC
        {
            get { return m_recipients.Display(OlMailRecipientType.olBCC); }
            set { m_recipients.Replace(OlMailRecipientType.olBCC, value); OnChanged(nameof(BCC)); }
        }

        public MAPIFolder SaveSentMessageFolder
        {
            get { return m_saveSentFolder ?? Ns.DefaultStoreClass.DefaultFolder(OlDefaultFolders.olFolderSentMail); }
            set { m_saveSentFolder = value; }
        }

        public bool DeleteAfterSubmit
        {
            get { return Get(PR_DELETE_AFTER_SUBMIT, false); }
            set { SetProp(PR_DELETE_AFTER_SUBMIT, value); }
        }

        public Inspector GetInspector => OpenInspector ?? Ns.App.InspectorList.Add(this);

        internal override bool TryGetComputed(string key, out object value)
        {
            switch (key)
            {
                case PR_ENTRYID: value = HexToBytes(EntryID); return true;
                case PR_DISPLAY_TO: value = To; return true;
                case PR_DISPLAY_CC: value = CC; return true;
                case PR_DISPLAY_BCC: value = BCC; return true;
                case PR_HASATTACH: value = m_attachments.Count > 0; return true;
                case PR_SENDER_SMTP_ADDRESS:
                    if (!Props.ContainsKey(key) && string.Equals(SenderEmailType, "SMTP", StringComparison.OrdinalIgnoreCase))
                    {
                        value = SenderEmailAddress;
                        return true;
                    }
                    break;
            }
            value = null;
            return false;
        }

        private void Change(string key, object value, string name)
        {
            SetProp(key, value);
            OnChanged(name);
        }

        private void OnChanged(string name)
        {
            m_propertyChange?.Invoke(name);
        }

        internal void RaiseAttachmentAdd(Attachment attachment) => m_attachmentAdd?.Invoke(attachment);
        internal void RaiseAttachmentRemove(Attachment attachment) => m_attachmentRemove?.Invoke(attachment);

        internal bool RaiseOpen()
        {
            bool cancel = false;
            m_open?.Invoke(ref cancel);
            return !cancel;
        }

        internal bool RaiseClose()
        {
            bool cancel = false;
            m_close?.Invoke(ref cancel);
            return !cancel;
        }

        // A new item is stored in the folder it was created for (Drafts by default) when first saved.
        public void Save()
        {
            bool cancel = false;
            m_write?.Invoke(ref cancel);
            if (cancel)
                return;
            Props[PR_LAST_MODIFICATION_TIME] = DateTime.Now;
            if (Folder == null)
                (TargetFolder ?? Ns.DefaultStoreClass.DefaultFolderFor(this)).AddItem(this);
            else
                Folder.ItemChanged(this);
        }

        public void SaveAs(string Path, dynamic Type = null)
        {
            object type = Type;
            OlSaveAsType saveAs = type is OlSaveAsType t ? t : type is int i ? (OlSaveAsType)i : OlSaveAsType.olMSG;
            // Outlook writes RTF, Word and HTML files for these types. Here all four write the
            // same plain text, and every other type, vCard and iCalendar included, writes the JSON
            // item file.
            if (saveAs == OlSaveAsType.olTXT || saveAs == OlSaveAsType.olRTF || saveAs == OlSaveAsType.olDoc || saveAs == OlSaveAsType.olHTML)
                File.WriteAllText(Path, ItemFile.ToText(this));
            else
                ItemFile.Write(this, Path);
        }

        // Deleting moves the item to Deleted Items; deleting it there removes it for good.
        public void Delete()
        {
            OpenInspector?.CloseWindow();
            if (Folder == null)
            {
                Ns.Unregister(EntryID);
                return;
            }
            FolderClass deleted = Folder.StoreClass.DefaultFolder(OlDefaultFolders.olFolderDeletedItems);
            if (Hidden || deleted == null || Folder.IsWithin(deleted))
            {
                if (Hidden)
                    Folder.HiddenItems.Remove(this);
                else
                    Folder.RemoveItem(this);
                Folder = null;
                Ns.Unregister(EntryID);
            }
            else
            {
                Move(deleted);
            }
        }

        public dynamic Move(MAPIFolder DestFldr)
        {
            var dest = (FolderClass)DestFldr;
            if (Folder == dest)
                return this;
            Folder?.RemoveItem(this);
            dest.AddItem(this);
            return this;
        }

        // The copy is a new item (new entry ID) in the same folder.
        public dynamic Copy()
        {
            ItemClassBase copy = Create(Ns, MessageClass);
            foreach (var pair in Props)
            {
                if (pair.Key != PR_SEARCH_KEY)
                    copy.Props[pair.Key] = pair.Value;
            }
            copy.UserPropertyNames.AddRange(UserPropertyNames);
            foreach (RecipientClass recipient in m_recipients.List)
                copy.m_recipients.AddRecipient(recipient.Name, recipient.Address, recipient.Type);
            foreach (AttachmentClass attachment in m_attachments.List)
                copy.m_attachments.AddCopy(attachment);
            copy.TargetFolder = Folder ?? TargetFolder;
            if (Folder != null)
                Folder.AddItem(copy);
            return copy;
        }

        /// <summary>
        /// Modal is ignored here; Outlook shows a modal window when it is true.
        /// </summary>
        public void Display(dynamic Modal = null)
        {
            if (OpenInspector == null && !RaiseOpen())
                return;
            ((InspectorClass)GetInspector).Display();
        }

        public void Close(OlInspectorClose SaveMode)
        {
            // Outlook asks the user whether to save for olPromptForSave. This stub never asks and,
            // as with olDiscard, does not save.
            if (SaveMode == OlInspectorClose.olSave)
                Save();
            if (!RaiseClose())
                return;
            OpenInspector?.CloseWindow();
        }

        /// <summary>
        /// Nothing is printed as Outlook would; the item is only recorded in the application's
        /// PrintedItems.
        /// </summary>
        public void PrintOut()
        {
            Ns.App.PrintedItems.Add(this);
        }

        // Sending raises the item's Send event and Application.ItemSend; either may cancel. A sent
        // mail goes to its Sent Items folder (or is dropped when DeleteAfterSubmit is set).
        public void Send()
        {
            bool cancel = false;
            m_send?.Invoke(ref cancel);
            if (cancel)
                return;
            Ns.App.RaiseItemSend(this, ref cancel);
            if (cancel)
                return;
            if (string.IsNullOrEmpty(SenderEmailAddress))
            {
                Account account = SendUsingAccount;
                SenderName = account.DisplayName;
                SenderEmailAddress = account.SmtpAddress;
                SenderEmailType = "SMTP";
            }
            // Outlook puts the mail in the Outbox and its transport sends it later. Here the mail
            // is marked sent and filed in Sent Items at once.
            DateTime now = DateTime.Now;
            SentOn = now;
            ReceivedTime = now;
            Sent = true;
            UnRead = false;
            OpenInspector?.CloseWindow();
            Folder?.RemoveItem(this);
            Folder = null;
            if (DeleteAfterSubmit)
                Ns.Unregister(EntryID);
            else
                ((FolderClass)SaveSentMessageFolder).AddItem(this);
        }

        event ItemEvents_10_PropertyChangeEventHandler ItemEvents_10_Event.PropertyChange { add { m_propertyChange += value; } remove { m_propertyChange -= value; } }
        event ItemEvents_10_AttachmentAddEventHandler ItemEvents_10_Event.AttachmentAdd { add { m_attachmentAdd += value; } remove { m_attachmentAdd -= value; } }
        event ItemEvents_10_AttachmentRemoveEventHandler ItemEvents_10_Event.AttachmentRemove { add { m_attachmentRemove += value; } remove { m_attachmentRemove -= value; } }
        event ItemEvents_10_OpenEventHandler ItemEvents_10_Event.Open { add { m_open += value; } remove { m_open -= value; } }
        event ItemEvents_10_CloseEventHandler ItemEvents_10_Event.Close { add { m_close += value; } remove { m_close -= value; } }
        event ItemEvents_10_WriteEventHandler ItemEvents_10_Event.Write { add { m_write += value; } remove { m_write -= value; } }
        event ItemEvents_10_SendEventHandler ItemEvents_10_Event.Send { add { m_send += value; } remove { m_send -= value; } }
    }

    public class MailItemClass : ItemClassBase, MailItem
    {
        public MailItemClass(NameSpaceClass ns, string messageClass = "IPM.Note") : base(ns, messageClass) { }
    }

    public class MeetingItemClass : ItemClassBase, MeetingItem
    {
        public MeetingItemClass(NameSpaceClass ns, string messageClass = "IPM.Schedule.Meeting.Request") : base(ns, messageClass) { }
    }

    public class AppointmentItemClass : ItemClassBase, AppointmentItem
    {
        public AppointmentItemClass(NameSpaceClass ns, string messageClass = "IPM.Appointment") : base(ns, messageClass) { }
    }

    public class PostItemClass : ItemClassBase, PostItem
    {
        public PostItemClass(NameSpaceClass ns, string messageClass = "IPM.Post") : base(ns, messageClass) { }
    }

    public class ContactItemClass : ItemClassBase, ContactItem
    {
        public ContactItemClass(NameSpaceClass ns, string messageClass = "IPM.Contact") : base(ns, messageClass) { }
    }

    public class DistListItemClass : ItemClassBase, DistListItem
    {
        public DistListItemClass(NameSpaceClass ns, string messageClass = "IPM.DistList") : base(ns, messageClass) { }
    }

    public class DocumentItemClass : ItemClassBase, DocumentItem
    {
        public DocumentItemClass(NameSpaceClass ns, string messageClass = "IPM.Document") : base(ns, messageClass) { }
    }

    public class JournalItemClass : ItemClassBase, JournalItem
    {
        public JournalItemClass(NameSpaceClass ns, string messageClass = "IPM.Activity") : base(ns, messageClass) { }
    }

    public class NoteItemClass : ItemClassBase, NoteItem
    {
        public NoteItemClass(NameSpaceClass ns, string messageClass = "IPM.StickyNote") : base(ns, messageClass) { }
    }

    public class RemoteItemClass : ItemClassBase, RemoteItem
    {
        public RemoteItemClass(NameSpaceClass ns, string messageClass = "IPM.Remote") : base(ns, messageClass) { }
    }

    public class ReportItemClass : ItemClassBase, ReportItem
    {
        public ReportItemClass(NameSpaceClass ns, string messageClass = "REPORT.IPM.Note.NDR") : base(ns, messageClass) { }
    }

    public class TaskItemClass : ItemClassBase, TaskItem
    {
        public TaskItemClass(NameSpaceClass ns, string messageClass = "IPM.Task") : base(ns, messageClass) { }
    }

    public class TaskRequestItemClass : ItemClassBase, TaskRequestItem
    {
        public TaskRequestItemClass(NameSpaceClass ns, string messageClass = "IPM.TaskRequest") : base(ns, messageClass) { }
    }

    public class TaskRequestAcceptItemClass : ItemClassBase, TaskRequestAcceptItem
    {
        public TaskRequestAcceptItemClass(NameSpaceClass ns, string messageClass = "IPM.TaskRequest.Accept") : base(ns, messageClass) { }
    }

    public class TaskRequestDeclineItemClass : ItemClassBase, TaskRequestDeclineItem
    {
        public TaskRequestDeclineItemClass(NameSpaceClass ns, string messageClass = "IPM.TaskRequest.Decline") : base(ns, messageClass) { }
    }

    public class TaskRequestUpdateItemClass : ItemClassBase, TaskRequestUpdateItem
    {
        public TaskRequestUpdateItemClass(NameSpaceClass ns, string messageClass = "IPM.TaskRequest.Update") : base(ns, messageClass) { }
    }

    internal sealed class RecipientClass : Recipient
    {
        public RecipientClass(string name, string address, int type)
        {
            Name = name;
            Address = address;
            Type = type;
        }

        public string Name { get; private set; }
        public string Address { get; private set; }
        public int Type { get; set; }
        public bool Resolved { get; private set; }

        // A recipient resolves when it has an e-mail address.
        public bool Resolve()
        {
            // Outlook looks the name up in its address books. This stub only checks that the
            // address is non-empty and contains '@'.
            Resolved = !string.IsNullOrEmpty(Address) && Address.Contains("@");
            return Resolved;
        }
    }

    internal sealed class RecipientsClass : Recipients
    {
        private readonly ItemClassBase m_item;
        internal readonly List<RecipientClass> List = new List<RecipientClass>();

        public RecipientsClass(ItemClassBase item)
        {
            m_item = item;
        }

        public int Count => List.Count;
        public Recipient this[dynamic Index] => List[Convert.ToInt32((object)Index) - 1];

        // Accepts "address", "Name <address>" or a plain name.
        public Recipient Add(string Name)
        {
            string name = Name.Trim();
            string address = name;
            int open = name.IndexOf('<');
            int close = name.IndexOf('>');
            if (open >= 0 && close > open)
            {
                address = name.Substring(open + 1, close - open - 1).Trim();
                name = name.Substring(0, open).Trim().Trim('"');
                if (name.Length == 0)
                    name = address;
            }
            return AddRecipient(name, address, (int)OlMailRecipientType.olTo);
        }

        internal RecipientClass AddRecipient(string name, string address, int type)
        {
            var recipient = new RecipientClass(name, address, type);
            recipient.Resolve();
            List.Add(recipient);
            return recipient;
        }

        internal string Display(OlMailRecipientType type)
        {
            return string.Join("; ", List.Where(r => r.Type == (int)type).Select(r => r.Name));
        }

        internal void Replace(OlMailRecipientType type, string value)
        {
            List.RemoveAll(r => r.Type == (int)type);
            foreach (string part in (value ?? string.Empty).Split(';'))
            {
                if (part.Trim().Length > 0)
                    Add(part).Type = (int)type;
            }
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            return List.ToList().GetEnumerator();
        }
    }

    internal sealed class AddressEntryClass : PropertyHolder, ExchangeUser
    {
        private readonly string m_smtp;

        public AddressEntryClass(string name, string address, string type, string smtpAddress)
        {
            Name = name;
            Address = address;
            Type = string.IsNullOrEmpty(type) ? "SMTP" : type;
            m_smtp = smtpAddress ?? (Type == "SMTP" ? address : null);
        }

        public string Name { get; private set; }
        public string Address { get; private set; }
        public string Type { get; private set; }
        public string PrimarySmtpAddress => m_smtp;
        public PropertyAccessor PropertyAccessor => new PropertyAccessorClass(this);

        /// <summary>
        /// Outlook reports more entry kinds, such as distribution lists, contacts and remote users.
        /// This stub gives an Exchange user only for type "EX" and an SMTP entry for every other
        /// type.
        /// </summary>
        public OlAddressEntryUserType AddressEntryUserType =>
            Type == "EX" ? OlAddressEntryUserType.olExchangeUserAddressEntry : OlAddressEntryUserType.olSmtpAddressEntry;

        public ExchangeUser GetExchangeUser()
        {
            return Type == "EX" ? this : null;
        }

        internal override bool TryGetComputed(string key, out object value)
        {
            switch (key)
            {
                case "0x39FE001F": value = m_smtp; return m_smtp != null;
                case "0x3003001F": value = Address; return true;
                case "0x3001001F": value = Name; return true;
                case "0x3002001F": value = Type; return true;
            }
            value = null;
            return false;
        }
    }

    internal sealed class AccountClass : Account
    {
        public AccountClass(string displayName, string smtpAddress)
        {
            DisplayName = displayName;
            SmtpAddress = smtpAddress;
        }

        public string DisplayName { get; private set; }
        public string SmtpAddress { get; private set; }
        /// <summary>
        /// This value is fixed in the stub: every account reports olExchange, whereas Outlook gives
        /// each account its own type, such as IMAP or POP3.
        /// </summary>
        public OlAccountType AccountType => OlAccountType.olExchange;
    }

    internal sealed class AccountsClass : Accounts
    {
        internal readonly List<Account> List = new List<Account>();
        public int Count => List.Count;
        public Account this[dynamic Index] => List[Convert.ToInt32((object)Index) - 1];
        public System.Collections.IEnumerator GetEnumerator() => List.GetEnumerator();
    }
}
