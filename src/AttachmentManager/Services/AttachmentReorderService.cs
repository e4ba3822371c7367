/*
 * Brings an Outlook item's attachments into line with the window's list of rows. It does nothing
 * for an invalid item, a null list or a list with no moves or renames. Otherwise it checks the
 * changed rows, rebuilds them through a temporary folder made for this call, and deletes that
 * folder. Each rebuilt row is pointed at its new attachment, and the item is saved only when the
 * rebuild finished without an exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using teldeRa.AttachmentManager.Interfaces;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace teldeRa.AttachmentManager.Services
{
    /// <summary>
    /// Outlook can't move or rename an attachment's file in place, so from the first attachment
    /// whose place or name changed, each is saved to a temporary file, added again under its new
    /// name in the new order (at the end of the collection), and the original is then deleted.
    /// The originals go only after every copy was added, so a failure loses nothing.
    /// </summary>
    public class AttachmentReorderService : IAttachmentReorderService
    {
        public void ReorderAttachments(IOutlookItemWrapper outlookItemWrapper, IEnumerable<AttachmentInfo> attachments)
        {
            if (outlookItemWrapper == null || !outlookItemWrapper.IsValidAttachmentManagerOutlookItem || attachments == null)
            {
                return;
            }

            List<AttachmentInfo> target = attachments.ToList();
            int first = 0;
            // Example: with OriginalIndex values 0, 1, 3, 2 and no renames, first stops at 2. The
            // two leading attachments stay where they are, and the last two are re-added after
            // them in the order 3, 2, because adding only appends.
            while (first < target.Count && target[first].OriginalIndex == first && !target[first].IsRenamed)
            {
                first++;
            }
            // With no move and no rename the item is left as it is and is not saved.
            if (first == target.Count)
            {
                return;
            }

            List<AttachmentInfo> changed = target.Skip(first).ToList();
            foreach (AttachmentInfo info in changed)
            {
                if (!(info.Attachment.AttachmentObject is Outlook.Attachment))
                {
                    throw new InvalidOperationException("The attachment '" + info.Attachment.DisplayName + "' has no Outlook attachment.");
                }
            }

            Outlook.Attachments itemAttachments = outlookItemWrapper.ItemAttachments;
            // A new GUID folder per call keeps concurrent or repeated runs from sharing files.
            string tempFolder = Path.Combine(Path.GetTempPath(), "AttachmentManager", Guid.NewGuid().ToString("N"));
            try
            {
                var originals = new List<Outlook.Attachment>();
                for (int i = 0; i < changed.Count; i++)
                {
                    AttachmentInfo info = changed[i];
                    var original = (Outlook.Attachment)info.Attachment.AttachmentObject;
                    string newDisplayName = info.NewDisplayName;
                    // An attachment that was not renamed keeps its file name. A renamed one, or
                    // one without a file name, takes the new display name with invalid characters
                    // replaced.
                    string newFileName = info.IsRenamed || string.IsNullOrEmpty(original.FileName)
                        ? ToFileName(newDisplayName)
                        : original.FileName;

                    // One subfolder per position, so two attachments with the same file name don't
                    // overwrite each other's temporary copy.
                    string folder = Path.Combine(tempFolder, i.ToString());
                    Directory.CreateDirectory(folder);
                    string path = Path.Combine(folder, newFileName);
                    original.SaveAsFile(path);

                    Outlook.Attachment added;
                    // An embedded item is opened again from its saved file through the item's
                    // session and attached as an embedded item, not as a plain file.
                    if (original.Type == Outlook.OlAttachmentType.olEmbeddeditem)
                    {
                        dynamic item = itemAttachments.Parent;
                        object embedded = item.Application.Session.OpenSharedItem(path);
                        added = itemAttachments.Add(embedded, Outlook.OlAttachmentType.olEmbeddeditem, Type.Missing, newDisplayName);
                    }
                    else
                    {
                        added = itemAttachments.Add(path, Outlook.OlAttachmentType.olByValue, Type.Missing, newDisplayName);
                    }

                    originals.Add(original);
                    // The row now refers to the new attachment, so it points at the live copy
                    // after the originals are deleted.
                    info.Attachment.AttachmentObject = added;
                    info.Attachment.FileName = added.FileName;
                }

                // Deleting only after the loop means an exception in SaveAsFile or Add leaves
                // every original in place.
                foreach (Outlook.Attachment original in originals)
                {
                    original.Delete();
                }
            }
            finally
            {
                // Failing to remove the temporary folder, for example because a file is still
                // locked, is ignored so it does not fail the reorder.
                try
                {
                    if (Directory.Exists(tempFolder))
                    {
                        Directory.Delete(tempFolder, true);
                    }
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
            }

            // An exception in the try block skips this save and reaches the caller.
            outlookItemWrapper.SaveOutlookItem();
        }

        private static string ToFileName(string name)
        {
            char[] invalid = Path.GetInvalidFileNameChars();
            return new string(name.Select(c => invalid.Contains(c) ? '_' : c).ToArray());
        }
    }
}
