/*
 * Saves an attachment to a file path through an interface.
 */
namespace teldeRa
{
    public interface IOutlookAttachmentWrapper
    {
        void SaveAsFile(string path);
    }
}
