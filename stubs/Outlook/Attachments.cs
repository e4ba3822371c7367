// Stand-in for the Outlook object model (Microsoft.Office.Interop.Outlook): attachments, whose content is copied from a file or an item.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Microsoft.Office.Interop.Outlook
{
    internal sealed class AttachmentClass : PropertyHolder, Attachment
    {
        internal const string PR_ATTACH_METHOD = "0x37050003";
        internal const string PR_ATTACHMENT_HIDDEN = "0x7FFE000B";
        internal const string PR_ATTACH_LONG_FILENAME = "0x3707001F";
        internal const string PR_DISPLAY_NAME = "0x3001001F";
        internal const string PR_ATTACH_SIZE = "0x0E200003";
        internal const string PR_ATTACH_DATA_BIN = "0x37010102";

        private readonly AttachmentsClass m_owner;
        internal byte[] Data;

        public AttachmentClass(AttachmentsClass owner, string fileName, string displayName, byte[] data, OlAttachmentType type)
        {
            m_owner = owner;
            Data = data;
            Type = type;
            Props[PR_ATTACH_LONG_FILENAME] = fileName;
            Props[PR_DISPLAY_NAME] = displayName ?? fileName;
            Props[PR_ATTACH_METHOD] = type == OlAttachmentType.olEmbeddeditem ? 5 : 1;
            Props[PR_ATTACHMENT_HIDDEN] = false;
        }

        public string FileName => Get<string>(PR_ATTACH_LONG_FILENAME);
        public OlAttachmentType Type { get; private set; }
        public PropertyAccessor PropertyAccessor => new PropertyAccessorClass(this);

        public string DisplayName
        {
            get { return Get<string>(PR_DISPLAY_NAME); }
            set { Props[PR_DISPLAY_NAME] = value; }
        }

        public void SaveAsFile(string Path)
        {
            File.WriteAllBytes(Path, Data);
        }

        public void Delete()
        {
            if (m_owner.List.Remove(this))
                m_owner.Owner.RaiseAttachmentRemove(this);
        }

        internal override bool TryGetComputed(string key, out object value)
        {
            switch (key)
            {
                case PR_ATTACH_SIZE: value = Data.Length; return true;
                case PR_ATTACH_DATA_BIN: value = Data; return true;
            }
            value = null;
            return false;
        }
    }

    internal sealed class AttachmentsClass : Attachments
    {
        internal readonly ItemClassBase Owner;
        internal readonly List<AttachmentClass> List = new List<AttachmentClass>();

        public AttachmentsClass(ItemClassBase item)
        {
            Owner = item;
        }

        public dynamic Parent => Owner;
        public int Count => List.Count;

        public Attachment this[dynamic Index]
        {
            get
            {
                object index = Index;
                if (index is string name)
                    return List.FirstOrDefault(a => string.Equals(a.DisplayName, name, StringComparison.OrdinalIgnoreCase));
                return List[Convert.ToInt32(index) - 1];
            }
        }

        // Source is a file path (its content is copied) or an item (attached as an embedded item).
        public Attachment Add(dynamic Source, dynamic Type = null, dynamic Position = null, dynamic DisplayName = null)
        {
            // Type and Position are ignored in this stub, so a file is always copied in by value;
            // Outlook honours a Type such as olByReference and uses Position to place the
            // attachment in a rich-text body.
            object source = Source;
            string displayName = DisplayName is string s ? s : null;
            AttachmentClass attachment;
            if (source is ItemClassBase embedded)
            {
                string name = string.IsNullOrEmpty(embedded.Subject) ? "Untitled" : embedded.Subject;
                attachment = new AttachmentClass(this, name + ".msg", displayName ?? name, ItemFile.ToBytes(embedded), OlAttachmentType.olEmbeddeditem);
            }
            else
            {
                string path = (string)source;
                attachment = new AttachmentClass(this, Path.GetFileName(path), displayName, File.ReadAllBytes(path), OlAttachmentType.olByValue);
            }
            List.Add(attachment);
            Owner.RaiseAttachmentAdd(attachment);
            return attachment;
        }

        internal AttachmentClass AddData(string fileName, string displayName, byte[] data, OlAttachmentType type)
        {
            var attachment = new AttachmentClass(this, fileName, displayName, data, type);
            List.Add(attachment);
            return attachment;
        }

        internal void AddCopy(AttachmentClass source)
        {
            AttachmentClass copy = AddData(source.FileName, source.DisplayName, source.Data, source.Type);
            foreach (var pair in source.Props)
                copy.Props[pair.Key] = pair.Value;
        }

        public IEnumerator GetEnumerator()
        {
            return List.ToList().GetEnumerator();
        }
    }
}
