using System;
using System.Collections.Generic;
using System.IO;
using teldeRa.AttachmentManager.Interfaces;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace teldeRa.AttachmentManager.Models
{
    /// <summary>
    /// One attachment of an Outlook item as the Attachment Manager shows it. The editable name is
    /// the display name without its extension; the extension stays fixed.
    /// </summary>
    public class OutlookAttachment : IAttachment
    {
        public OutlookAttachment(Outlook.Attachment attachment)
        {
            AttachmentObject = attachment;
            DisplayName = attachment.DisplayName ?? string.Empty;
            FileName = attachment.FileName ?? string.Empty;
            Extension = Path.GetExtension(FileName.Length > 0 ? FileName : DisplayName);
            EditableDisplayName = Extension.Length > 0 && DisplayName.EndsWith(Extension, StringComparison.OrdinalIgnoreCase)
                ? DisplayName.Substring(0, DisplayName.Length - Extension.Length)
                : DisplayName;
        }

        public object AttachmentObject { get; set; }

        public string DisplayName { get; }

        public string EditableDisplayName { get; set; }

        public string FileName { get; set; }

        public string Extension { get; }

        /// <summary>
        /// The item's attachments in their current order, or an empty list for an item the manager
        /// doesn't handle.
        /// </summary>
        public static List<IAttachment> FromItem(IOutlookItemWrapper outlookItemWrapper)
        {
            var attachments = new List<IAttachment>();
            if (outlookItemWrapper == null || !outlookItemWrapper.IsValidAttachmentManagerOutlookItem)
            {
                return attachments;
            }

            Outlook.Attachments itemAttachments = outlookItemWrapper.ItemAttachments;
            for (int i = 1; i <= itemAttachments.Count; i++)
            {
                attachments.Add(new OutlookAttachment(itemAttachments[i]));
            }
            return attachments;
        }
    }
}
