// Stand-in for the maker's extended-MAPI wrapper (Interop.IMANMAPI): a message, read and written through the Outlook stand-in's property bag.
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Outlook;

namespace Interop.IMANMAPI
{
    // Works on the properties of an Outlook item (set through MAPIOBJECT) or of a message file
    // (LoadFromFile). The filing properties are named properties of the public-strings set, the
    // same ones the add-in reads through PropertyAccessor.
    public class MAPIExMessage : IMAPIExMessage
    {
        private const string PR_INTERNET_MESSAGE_ID = "0x1035001F";
        private const string PR_DISPLAY_TO = "0x0E04001F";
        private const string PR_DISPLAY_CC = "0x0E03001F";
        private const string PR_DISPLAY_BCC = "0x0E02001F";
        private const string FilingPrefix = PropertyHolder.PublicStrings;

        private PropertyHolder m_target;

        public object MAPIOBJECT
        {
            get { return m_target; }
            set { m_target = value as PropertyHolder ?? (value as MAPIExMessage)?.m_target; }
        }

        private PropertyHolder Target
        {
            get
            {
                if (m_target == null)
                    throw new COMException("No message is attached.");
                return m_target;
            }
        }

        private ItemClassBase Item => Target as ItemClassBase;

        private object Read(string key)
        {
            return Target.GetProp(key);
        }

        private void Write(string key, object value)
        {
            if (value == null)
                Target.DeleteProp(key);
            else
                Target.SetProp(key, value);
        }

        private DateTime ReadTime(string key)
        {
            object value = Read(key);
            return value is DateTime time ? time : DateTime.MinValue;
        }

        public string EntryId => Item?.EntryID;

        public string Subject
        {
            get { return Read(ItemClassBase.PR_SUBJECT) as string ?? string.Empty; }
            set { Write(ItemClassBase.PR_SUBJECT, value); }
        }

        public string MessageClass
        {
            get { return Read(ItemClassBase.PR_MESSAGE_CLASS) as string; }
            set { Write(ItemClassBase.PR_MESSAGE_CLASS, value); }
        }

        public string MessageId => Read(PR_INTERNET_MESSAGE_ID) as string;
        public string SenderName => Read(ItemClassBase.PR_SENDER_NAME) as string;
        public string SenderSMTPAddress => Read(ItemClassBase.PR_SENDER_SMTP_ADDRESS) as string;
        public string DisplayTo => Read(PR_DISPLAY_TO) as string;
        public string DisplayCc => Read(PR_DISPLAY_CC) as string;
        public string DisplayBcc => Read(PR_DISPLAY_BCC) as string;
        public DateTime ClientSubmitTime => ReadTime(ItemClassBase.PR_CLIENT_SUBMIT_TIME);
        public DateTime MessageDeliveryTime => ReadTime(ItemClassBase.PR_MESSAGE_DELIVERY_TIME);
        public object HasAttachments2 => Read(ItemClassBase.PR_HASATTACH) is bool has && has;

        public int IconIndex
        {
            get { return Read(ItemClassBase.PR_ICON_INDEX) is int index ? index : -1; }
            set { Write(ItemClassBase.PR_ICON_INDEX, value); }
        }

        public string FilingDocumentID
        {
            get { return Read(FilingPrefix + "FilingDocumentID") as string; }
            set { Write(FilingPrefix + "FilingDocumentID", value); }
        }

        public int FilingStatusCode
        {
            get { object value = Read(FilingPrefix + "FilingStatusCode"); return value == null ? 0 : System.Convert.ToInt32(value); }
            set { Write(FilingPrefix + "FilingStatusCode", value); }
        }

        public object FilingStatus
        {
            get { return Read(FilingPrefix + "FilingStatus"); }
            set { Write(FilingPrefix + "FilingStatus", value); }
        }

        public string FilingFolder
        {
            get { return Read(FilingPrefix + "FilingFolder") as string; }
            set { Write(FilingPrefix + "FilingFolder", value); }
        }

        public DateTime FilingDate
        {
            get { return ReadTime(FilingPrefix + "FilingDate"); }
            set { Write(FilingPrefix + "FilingDate", value); }
        }

        public string FilingLocation
        {
            get { return Read(FilingPrefix + "FilingLocation") as string; }
            set { Write(FilingPrefix + "FilingLocation", value); }
        }

        public string FilingLocations
        {
            get { return Read(FilingPrefix + "FilingLocations") as string; }
            set { Write(FilingPrefix + "FilingLocations", value); }
        }

        // The filing locations (FilingLocations, else FilingLocation) in stored order, at most maxCount.
        public string[] GetFilingLocations(int maxCount)
        {
            string locations = FilingLocations;
            if (string.IsNullOrWhiteSpace(locations))
                locations = FilingLocation ?? string.Empty;
            return locations.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(l => l.Trim())
                .Where(l => l.Length > 0)
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .Take(maxCount)
                .ToArray();
        }

        public int GetLongProp(int propTag)
        {
            string key = "0x" + propTag.ToString("X8");
            object value = Read(key);
            if (value == null)
                throw PropertyHolder.NotFound(key);
            return System.Convert.ToInt32(value);
        }

        public void SetProperty(int propTag, object value)
        {
            Write("0x" + propTag.ToString("X8"), value);
        }

        public void SetMessagePrintedFlag()
        {
            Write(FilingPrefix + "MessagePrinted", true);
        }

        public void SetCustomProp(string name, PropertySetId propertySet, string value)
        {
            Write(NamedKey(name, propertySet), value);
        }

        public void SetCustomProps(MAPIExCustomProps props)
        {
            foreach (var property in props.Properties)
                Write(property.Item1, property.Item2);
        }

        // Stores the changes: a new associated message joins its folder's hidden list, a new item
        // is saved to its folder, a stored item is reported changed.
        public void SaveChanges()
        {
            ItemClassBase item = Item;
            if (item == null)
                return;
            if (item.Hidden)
            {
                if (item.Folder == null && item.TargetFolder != null)
                {
                    item.Folder = item.TargetFolder;
                    item.TargetFolder = null;
                    item.Folder.HiddenItems.Add(item);
                }
            }
            else if (item.Folder == null)
            {
                item.Save();
            }
            else
            {
                item.Folder.ItemChanged(item);
            }
        }

        // A permanent delete removes the message for good; otherwise it goes to Deleted Items.
        public void Delete(bool permanent)
        {
            ItemClassBase item = Item;
            if (item == null)
                return;
            if (permanent && item.Folder != null)
            {
                if (item.Hidden)
                    item.Folder.HiddenItems.Remove(item);
                else
                    item.Folder.RemoveItem(item);
                item.Folder = null;
                item.Ns.Unregister(item.EntryID);
            }
            else
            {
                item.Delete();
            }
            m_target = null;
        }

        // Reads a message file written by the Outlook stand-in (MailItem.SaveAs, or an attached item).
        public void LoadFromFile(string fileName, bool readOnly)
        {
            m_target = ItemFile.ReadLoose(fileName);
        }

        public void Detach()
        {
            m_target = null;
        }

        internal static string NamedKey(string name, PropertySetId propertySet)
        {
            return (propertySet == PropertySetId.MAPIEXCustomPropPS_INTERNET_HEADERS ? PropertyHolder.InternetHeaders : PropertyHolder.PublicStrings) + name;
        }

        internal static object Convert(MAPIExDataType dataType, object value)
        {
            switch (dataType)
            {
                case MAPIExDataType.MAPIExDataType_Long: return System.Convert.ToInt32(value);
                case MAPIExDataType.MAPIExDataType_Boolean: return System.Convert.ToBoolean(value);
                case MAPIExDataType.MAPIExDataType_SysTime: return System.Convert.ToDateTime(value);
                case MAPIExDataType.MAPIExDataType_Binary: return value;
                default: return System.Convert.ToString(value);
            }
        }

        internal static ItemClassBase NewHiddenItem(FolderClass folder, string messageClass)
        {
            ItemClassBase item = ItemClassBase.Create(folder.Ns, messageClass);
            item.Hidden = true;
            item.TargetFolder = folder;
            return item;
        }
    }
}
