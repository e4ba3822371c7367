/*
 * Adapts an Outlook Attachment to IOutlookAttachmentWrapper, passing SaveAsFile straight through
 * to Outlook.
 */
using Microsoft.Office.Interop.Outlook;

namespace teldeRa
{
    public class OutlookAttachmentWrapper : IOutlookAttachmentWrapper
    {
        private readonly Attachment m_attachment;

        public OutlookAttachmentWrapper()
        {
        }
        public OutlookAttachmentWrapper(Attachment attachment)
        {
            m_attachment = attachment;
        }

        public void SaveAsFile(string path)
        {
            m_attachment.SaveAsFile(path);
        }
    }
}
