/*
 * Contract for a service that puts an Outlook item's attachments into the order of a given
 * AttachmentInfo sequence.
 */
using teldeRa.AttachmentManager.Services;
using System.Collections.Generic;

namespace teldeRa.AttachmentManager.Interfaces
{
    public interface IAttachmentReorderService
    {
        void ReorderAttachments(IOutlookItemWrapper outlookItemWrapper, IEnumerable<AttachmentInfo> attachments);
    }
}
