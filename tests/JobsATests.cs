using System;
using System.IO;
using System.Linq;
using daldaTia.IWInterfaces;
using daldaTia.iwObjects;
using FakeServer;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Win32;
using pelveVioEMMCommon;
using Xunit;

namespace teldeRa.Tests
{
    /// <summary>
    /// Jobs 2-4 and 6-9: the suggestion-database upgrade, the panes and linked folders at start-up,
    /// the offline filing timer, and the cloud link service (activation, link table refresh, link
    /// jobs and their icons). The migration, the start-up panes and the timer run in the host; the
    /// linked-folder jobs run here, as the host can't name a folder by its entry id.
    /// </summary>
    public class JobsATests
    {
        public JobsATests()
        {
            TestEnvironment.Ensure();
        }

        private const string Caption = "Inbox - jsmith@example.com - Outlook";

        private static readonly string s_workFolder = Path.Combine(TestEnvironment.Folder, "work");

        // One host run for jobs 2, 3 and 6: the lock file is from an older version, both panes
        // were open when Outlook last closed, the settings reopen them "same as on exit", and the
        // offline timer ticks every second.
        private static readonly Lazy<HostRun> s_hostRun = new Lazy<HostRun>(() =>
        {
            foreach (string key in new[] { @"SOFTWARE\daldaTia\Work\10.0\EMM\WorkPane\OpenStatus", @"SOFTWARE\daldaTia\Work\10.0\Tracker\Pane\OpenStatus" })
            {
                using (RegistryKey k = Registry.CurrentUser.CreateSubKey(key))
                {
                    k.SetValue(Caption, 1, RegistryValueKind.DWord);
                    k.Flush();
                }
            }
            string bin = Path.GetDirectoryName(typeof(HostRun).Assembly.Location);
            string settings = Path.Combine(TestEnvironment.Folder, "jobsA.settings");
            Directory.CreateDirectory(s_workFolder);
            File.WriteAllText(Path.Combine(s_workFolder, "imanEFSDB.sdf.lock"), "version=0.9");
            File.WriteAllText(settings, File.ReadAllText(Path.Combine(bin, ConfigFileReader.SettingsFileName)) + "\nWorkFolder=" + s_workFolder +
                "\nShowWorkPaneOnStartup=SAME_AS_ON_EXIT\nShowTrackerPaneOnStartup=SAME_AS_ON_EXIT\nShowWorkPaneDelay=1\nOfflineFilingInterval=1\n");
            Environment.SetEnvironmentVariable(ConfigFileReader.SettingsFileVariable, settings);
            // Two "list"s give the one-second start timer and offline timer time to tick.
            try { return HostRun.Start("list", "list", "call EMMUIAutomation WorkPaneState"); }
            finally { Environment.SetEnvironmentVariable(ConfigFileReader.SettingsFileVariable, null); }
        });

        // The linked-folder jobs share one Outlook, as the tree painter binds to one namespace.
        private static readonly ApplicationClass s_outlook = new ApplicationClass("Jane Smith", "jsmith@example.com", "Jane Smith");

        // Job 4's start-up: a folder linked in an earlier session (on the server and in the link
        // table), then the first start-up tick's two steps.
        private static readonly Lazy<MAPIFolder> s_linkedAtStartup = new Lazy<MAPIFolder>(() =>
        {
            MAPIFolder folder = NewFolder();
            ServerLink(folder, "6");
            Globals.SuggestionDB.InsertLinkFolder(folder.EntryID, folder.StoreID, folder.Name, "6", "ACTIVE", 0);
            OutlookTreePaint.Initialize(s_outlook.Session);
            OutlookFolderSubscriptions.SubscribeAllAsync(s_outlook.Session);
            return folder;
        });

        /// <summary>
        /// The add-in's session with s_outlook, logged in.
        /// </summary>
        private static void Session()
        {
            OutlookApplication.Initialize(s_outlook);
            MAPISession.Initialize(s_outlook);
            if (Globals.SuggestionDB == null)
                Globals.SuggestionDB = new iwovEFSWrapper();
            ConnectionMgr.Login();
        }

        private static void ServerLink(MAPIFolder folder, string serverFolderId)
        {
            ServerStore.Instance.InsertFilingFolder(new StoreFilingFolder { UserId = "jsmith", Database = "ACTIVE", FolderId = serverFolderId, FolderName = folder.Name, FolderEntryId = folder.EntryID, StoreEntryId = folder.StoreID, MailboxOwner = "jsmith@example.com" });
        }

        /// <summary>
        /// What NotifyWindow's posted DoUpdateIcons runs on the UI thread. Mono's
        /// WindowsFormsSynchronizationContext posts to the first UI thread of the process (gone
        /// in a test process), so here no notify window is made and the test runs it.
        /// </summary>
        private static void RunPostedUpdateIcons() => OutlookTreePaint.UpdateIcons();

        private static object Icon(MAPIFolder folder) => ((FolderClass)folder).GetCustomIcon();

        private static MAPIFolder NewFolder()
        {
            return s_outlook.Session.GetDefaultFolder(OlDefaultFolders.olFolderInbox).Folders.Add("Linked " + Guid.NewGuid().ToString("N").Substring(0, 8));
        }

        /// <summary>
        /// Runs a body with the cloud link service switched on, as the settings would, and off again.
        /// </summary>
        private static void WithCloud(Action body)
        {
            string firmId = ConfigFileReader.FirmID;
            ConfigFileReader.CheckForCloudEMEnabled = true;
            LinkFolderConnector.Reset();
            try { body(); }
            finally
            {
                ConfigFileReader.CheckForCloudEMEnabled = false;
                LinkFolderConnector.Reset();
                ConfigFileReader.FirmID = firmId;
            }
        }

        /// <summary>
        /// Job 2: a lock file from an older version makes the start-up migration update the luggage
        /// tags (its progress dialog runs and closes) and rewrite the lock file at version 1.0.
        /// The SQL Server Compact migration of a legacy file can't run here (Windows only).
        /// </summary>
        [Fact]
        public void MigrationUpdatesTheTagsOfAnOlderDatabaseAndItsLockFile()
        {
            HostRun run = s_hostRun.Value;

            Assert.Contains("MigrateSuggestionProgressDialog LuggageTagUpdate result: True", run.Log);
            Assert.Equal("version=1.0", File.ReadAllText(Path.Combine(s_workFolder, "imanEFSDB.sdf.lock")));
        }

        /// <summary>
        /// Job 3: the work pane and the tracker pane, open at the last exit, open again at start-up
        /// (docked work pane); closing Outlook stores them as open again.
        /// </summary>
        [Fact]
        public void PanesOpenAtTheLastExitOpenAgainAtStartup()
        {
            HostRun run = s_hostRun.Value;

            Assert.Contains("=> 1", run.Output);
            Assert.Contains("ENTER TrackerPane..ctor", run.Log);
            Assert.True(Preferences.WorkPane.GetPreviousWorkPaneOpenStatus(Caption), "work pane not stored as open");
            Assert.True(Preferences.TrackerPane.GetPreviousTrackerPaneOpenStatus(Caption), "tracker pane not stored as open");
        }

        /// <summary>
        /// Job 4: the first start-up tick paints the folder linked in an earlier session and
        /// watches it: new mail in it makes the server hold a dirty-folder request.
        /// </summary>
        [Fact]
        public void StartupPaintsLinkedFoldersAndWatchesThemForNewMail()
        {
            Ui.Run(() =>
            {
                Session();
                MAPIFolder folder = s_linkedAtStartup.Value;
                Assert.NotNull(Icon(folder));

                var watched = (MarkedFoldersCollection)Ui.Field(typeof(OutlookFolderSubscriptions), "m_MarkedFoldersCollection");
                Assert.True(Ui.WaitFor(() => watched.Contains(folder.EntryID)), "linked folder not watched");
                var mail = (MailItemClass)folder.Items.Add(OlItemType.olMailItem);
                mail.Subject = "New mail";
                mail.Save();
                Assert.True(Ui.WaitFor(() => ServerStore.Instance.FilingRequests.Any(r => r.Operation == "DirtyFolder" && r.FolderId == folder.EntryID && r.ProjectId == "6")),
                    "no dirty-folder request");
            });
        }

        /// <summary>
        /// Job 6: the offline filing timer starts the processing of the queued requests on the
        /// filing queue. (Nothing can be queued offline in the host: its server stays reachable.)
        /// </summary>
        [Fact]
        public void OfflineFilingTimerStartsTheQueuedRequests()
        {
            HostRun run = s_hostRun.Value;

            Assert.Contains("StartOfflineRequests: Start processing previous Requests", run.Log);
        }

        /// <summary>
        /// Job 7: with the cloud service on, the first use of the link connector enrols and
        /// activates the user; the connector is the cloud one, and once the activate job is done
        /// the user counts as activated.
        /// </summary>
        [Fact]
        public void FirstUseOfTheLinkConnectorActivatesTheUserForCloudLinks()
        {
            Ui.Run(() => WithCloud(() =>
            {
                Session();
                ServerStore.Instance.SaveCloudUser("jsmith", u => u.Activated = false);
                Preferences.CloudEM.UserActivated = false;

                Assert.IsType<LinkedFoldersForCloudEM>(LinkFolderConnector.Instance);
                Assert.True(ServerStore.Instance.GetCloudUser("jsmith").Activated, "not activated on the server");
                Assert.True(Ui.WaitFor(() => Preferences.CloudEM.UserActivated, 15000), "activate job not seen done");
            }));
        }

        /// <summary>
        /// Job 8: a link made on the server comes into the local link table, and the folder gets
        /// the linked icon.
        /// </summary>
        [Fact]
        public void RefreshBringsServerLinksIntoTheLinkTableAndPaintsThem()
        {
            Ui.Run(() =>
            {
                Session();
                MAPIFolder startup = s_linkedAtStartup.Value;
                MAPIFolder folder = NewFolder();
                ServerLink(folder, "3");

                Assert.True(LinkedFoldersAsync.GetAllLinkedFoldersAsync().Wait(10000));

                Assert.Contains(Globals.SuggestionDB.GetLinkFolders("ACTIVE"), l => l.m_strFolderEntryID == folder.EntryID && l.m_strFolderID == "3");
                RunPostedUpdateIcons();
                Assert.NotNull(Icon(folder));
                Assert.NotNull(Icon(startup));
            });
        }

        /// <summary>
        /// Job 9: a cloud link of a folder is tracked as a job; once the job is done the folder
        /// gets the linked icon.
        /// </summary>
        [Fact]
        public void CloudLinkJobPaintsTheFolderWhenDone()
        {
            Ui.Run(() => WithCloud(() =>
            {
                Session();
                s_linkedAtStartup.Value.GetType();
                ServerStore.Instance.SaveCloudUser("jsmith", u => u.Activated = true);
                MAPIFolder folder = NewFolder();
                IfiwEMMFilingFolderForm dialog = EMMFilingFolderDialog.CreateInstance();
                string error = string.Empty;
                ConnectionMgr.GetRestClientByObjectID("ACTIVE!2").GetFolder(new WObject(null, "ACTIVE!2"), out IWFolder target, ref error);
                dialog.Folder = target;

                Assert.True(LinkFolderConnector.Instance.CreateLinkedFolder(dialog, folder));

                Assert.True(Ui.WaitFor(() => LinkedFoldersList.GetTimerInterval() == -1, 10000), "link job still tracked");
                RunPostedUpdateIcons();
                Assert.NotNull(Icon(folder));
            }));
        }
    }
}
