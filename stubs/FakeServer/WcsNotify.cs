// Stand-in for the maker's notification client of the communication server (WCS): each notification is recorded as a request in the document-server stand-in; the inbox and sent-items filer request runs the server's sent-items filer.
using System;
using daldaTia.IWInterfaces;
using FakeServer;

namespace pelveVioEMMCommon
{
    public static class WcsNotify
    {
        public static void OutlookStartup() => Record("OutlookStartup", null);

        public static void OutlookExit() => Record("OutlookExit", null);

        // The server files the sent mail the add-in has marked or addressed to a folder.
        public static void InboxAndSentItemsFilerRequest()
        {
            Record("InboxAndSentItemsFilerRequest", null);
            SentItemsFiler.Run();
        }

        /// <summary>
        /// Tells the server that a linked folder has new mail; false when the server is not reachable.
        /// </summary>
        public static bool Send(IWFilingFolder folder)
        {
            if (folder == null || !ConnectionMgr.IsCurrentServerReachable())
            {
                return false;
            }
            Record("DirtyFolder", folder);
            return true;
        }

        private static void Record(string operation, IWFilingFolder folder)
        {
            ServerStore.Instance.AddFilingRequest(new StoreFilingRequest
            {
                Database = folder?.Database,
                Operation = operation,
                MailboxId = folder?.store_entryid,
                FolderId = folder?.folder_entryid,
                ProjectId = folder?.folder_id,
                SubmitDate = DateTime.Now,
                User = folder?.mailbox_owner
            });
        }
    }
}
