/*
 * Contract for a connector that links Outlook MAPI folders to filing folders. It creates, edits,
 * deletes, syncs and retries linked folders, and lists or looks them up. It also reports dirty
 * folders, whether a link is still in process, and which LinkFolderConnectorEnum kind it is.
 */
namespace teldeRa
{
    using System.Collections.Generic;
    using daldaTia.IWInterfaces;

    public interface ILinkFolderConnector
    {
        bool CreateLinkedFolder(IfiwEMMFilingFolderForm dlg, object objMAPIFolder);

        void EditLinkedFolder(object objMAPIFolder);

        object DeleteLinkedFolder(object objMAPIFolder);

        IWObjects GetAllLinkedFolders(IiClientV2 clt, bool bRemoteServer = false);

        IWFilingFolder GetWorkLinkedFolder(object folder);

        bool SyncALinkedFolder(object objMAPIFolder);

        bool NotifyDirtyFolderRequest(IWFilingFolder wFilingFolder);

        LinkFolderConnectorEnum GetLinkFolderConnector();

        void RetryFiling(List<object> listFolders);

        bool CheckLinkedFolderInProcess(object objMAPIFolder);
    }
}
