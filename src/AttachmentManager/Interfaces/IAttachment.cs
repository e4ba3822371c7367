/*
 * Contract for one attachment: the underlying attachment object, display names, file name and
 * extension.
 */
namespace teldeRa.AttachmentManager.Interfaces
{
    public interface IAttachment
    {
        object AttachmentObject { get; set; }
        string DisplayName { get; }
        string EditableDisplayName { get; set; }
        string FileName { get; set; }
        string Extension { get; }
    }
}
