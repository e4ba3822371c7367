using System;
using System.Linq;
using System.Threading;
using daldaTia.iwObjects;
using FakeServer;
using Microsoft.Office.Interop.Outlook;
using pelveVioEMMCommon;
using Xunit;

namespace teldeRa.Tests
{
    /// <summary>
    /// Jobs that run without a full start of the add-in: the dirty-folder notification of linked
    /// folders (job 15) and the steps that link, re-link and resync a folder (jobs 28, 29, 32).
    /// </summary>
    public class JobTests
    {
        public JobTests()
        {
            TestEnvironment.Ensure();
        }

        private static ApplicationClass NewOutlook()
        {
            return new ApplicationClass("Jane Smith", "jsmith@example.com", "Jane Smith");
        }

        private static MAPIFolder NewFolder(ApplicationClass outlook)
        {
            return outlook.Session.GetDefaultFolder(OlDefaultFolders.olFolderInbox).Folders.Add("Cases " + Guid.NewGuid().ToString("N"));
        }

        private static void NewMail(MAPIFolder folder)
        {
            var mail = (MailItemClass)folder.Items.Add(OlItemType.olMailItem);
            mail.Subject = "New mail";
            mail.Save();
        }

        private static CLinkFolder Link(MAPIFolder folder, string serverFolderId)
        {
            return new CLinkFolder { m_strFolderID = serverFolderId, m_strDatabase = "ACTIVE", m_strFolderEntryID = folder.EntryID, m_strStoreEntryID = folder.StoreID, m_strFolderName = folder.Name };
        }

        private static WFilingFolder FilingFolder(MAPIFolder folder, string serverFolderId)
        {
            return new WFilingFolder { Database = "ACTIVE", ID = "ACTIVE!" + serverFolderId, folder_id = serverFolderId, folder_entryid = folder.EntryID, store_entryid = folder.StoreID, folder_name = folder.Name };
        }

        /// <summary>
        /// The dirty-folder requests the server holds for an Outlook folder (and server folder).
        /// </summary>
        private static int DirtyRequests(MAPIFolder folder, string serverFolderId = null)
        {
            return ServerStore.Instance.FilingRequests.Count(r => r.Operation == "DirtyFolder" && r.FolderId == folder.EntryID
                && (serverFolderId == null || r.ProjectId == serverFolderId));
        }

        /// <summary>
        /// Job 15: mail added to a watched linked folder makes the server hold a dirty-folder
        /// request for that Outlook folder and its server folder.
        /// </summary>
        [Fact]
        public void NewMailInALinkedFolderSendsADirtyFolderRequest()
        {
            MAPIFolder cases = NewFolder(NewOutlook());
            var watch = new MarkedFolders(cases, Link(cases, "2"));
            try
            {
                NewMail(cases);

                Assert.True(Ui.WaitFor(() => DirtyRequests(cases) > 0), "no dirty-folder request");
                StoreFilingRequest request = ServerStore.Instance.FilingRequests.Single(r => r.Operation == "DirtyFolder" && r.FolderId == cases.EntryID);
                Assert.Equal("2", request.ProjectId);
                Assert.Equal("ACTIVE", request.Database);
                Assert.Equal(cases.StoreID, request.MailboxId);
            }
            finally
            {
                watch.CleanUp();
            }
        }

        /// <summary>
        /// Job 29 (edit a link): the edit re-subscribes the folder with UpdateMarkedFolder. After
        /// that, new mail must be reported for the new server folder only, not for the old one.
        /// </summary>
        [Fact]
        public void AfterALinkIsEditedNewMailIsNotReportedForTheOldServerFolder()
        {
            MAPIFolder cases = NewFolder(NewOutlook());
            OutlookFolderSubscriptions.Subscribe(cases, FilingFolder(cases, "2"));
            Assert.True(Ui.WaitFor(() => DirtyRequests(cases, "2") == 1), "linking sends no request");

            OutlookFolderSubscriptions.UpdateMarkedFolder(cases, FilingFolder(cases, "5"));
            Assert.True(Ui.WaitFor(() => DirtyRequests(cases, "5") == 1), "re-linking sends no request");

            Thread.Sleep(200); // past the 150 ms debounce of the first notification
            NewMail(cases);

            Assert.True(Ui.WaitFor(() => DirtyRequests(cases, "5") == 2), "new mail not reported for the new server folder");
            Thread.Sleep(300);
            Assert.Equal(1, DirtyRequests(cases, "2"));
        }

        /// <summary>
        /// Job 15 by automation (RunMappedFolderProcess, also used by the retry of job 32) on a
        /// linked folder that is not watched: each call sends one request, and must not leave the
        /// folder watched more than once. One new mail afterwards gives at most one request.
        /// </summary>
        [Fact]
        public void ResyncByAutomationDoesNotMultiplyLaterNotifications()
        {
            ApplicationClass outlook = NewOutlook();
            MAPIFolder cases = NewFolder(outlook);
            OutlookApplication.Initialize(outlook);
            if (Globals.SuggestionDB == null)
                Globals.SuggestionDB = new iwovEFSWrapper();
            Globals.SuggestionDB.InsertLinkFolder(Link(cases, "2"));
            var automation = new EMMUIAutomation();

            automation.RunMappedFolderProcess(cases.EntryID);
            automation.RunMappedFolderProcess(cases.EntryID);
            Assert.True(Ui.WaitFor(() => DirtyRequests(cases) == 2), "each resync should send one request");

            Thread.Sleep(200); // past the 150 ms debounce
            NewMail(cases);

            Ui.WaitFor(() => DirtyRequests(cases) > 3, 1000);
            Assert.InRange(DirtyRequests(cases) - 2, 0, 1);
        }
    }
}
