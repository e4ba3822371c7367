/*
 * Wraps an Outlook item, reporting its kind and attachment manager eligibility, exposing its
 * attachments and saving changes back to the item.
 */
namespace teldeRa.AttachmentManager.Interfaces
{
    using Microsoft.Office.Interop.Outlook;

    public interface IOutlookItemWrapper
    {
        bool IsValidAttachmentManagerOutlookItem { get; }

        bool IsMailItem { get; }

        bool IsMeetingItem { get; }

        bool IsAppoinmentItem { get; }

        Attachments ItemAttachments { get; }

        void SaveOutlookItem();
    }
}
