/*
 * Contract for the attachment manager dialog: it is filled from an Outlook item and attachment
 * list, then shown, with a server instance attached.
 */
namespace teldeRa.AttachmentManager.Interfaces
{
    using daldaTia.IWInterfaces;
    using System.Collections.Generic;

    public interface IiwAttachmentManagerWindow
    {
        void PopulateAttachments(IOutlookItemWrapper outlookItemWrapper, List<IAttachment> attachments);

        bool? ShowDialog();

        IWDaldaTiaServer ServerInstance { get; set; }
    }
}
