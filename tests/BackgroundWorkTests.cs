using System.IO;
using System.Linq;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Xunit;

namespace teldeRa.Tests
{
    /// <summary>
    /// Through the host example: the suggestion-database upgrade, the panes and linked folders at the
    /// next start, offline filing, the new-mail notification of linked folders, and the cloud link
    /// service (activation, link table refresh, link jobs).
    /// </summary>
    public class BackgroundWorkTests
    {
        public BackgroundWorkTests()
        {
            TestEnvironment.Ensure();
        }

        /// <summary>
        /// The folder menu's link command on Inbox/Cases, answered as a user: Browse, the tree opened
        /// down to Acme Corp's Correspondence (ACTIVE!2), OK, OK.
        /// </summary>
        internal static readonly string[] LinkCasesToCorrespondence =
        {
            "click idLinkTodaldaTia Inbox/Cases", "press Browse...", "keys Browse for location: Right", "keys Browse for location: Down Right", "keys Browse for location: Down", "press OK", "press OK"
        };

        // Inbox/Cases linked and a mail moved into it; at the next start, two resyncs of it by
        // automation, then another mail.
        private static readonly System.Lazy<HostRun> s_linkedRun = new System.Lazy<HostRun>(() =>
        {
            HostRun run = HostRun.Start(LinkCasesToCorrespondence.Concat(new[] { "move 1 Inbox/Cases [Work]", "folders" }).ToArray());
            string resync = "call EMMUIAutomation RunMappedFolderProcess " + run.EntryIdOf("Inbox/Cases [Work]");
            return run.Again("wait 8", resync, resync, "move 4 Inbox/Cases");
        });

        /// <summary>
        /// The server's requests of each session (from Outlook's start to its exit), in order.
        /// </summary>
        private static string[][] Sessions(HostRun run)
        {
            string requests = string.Join(" ", Json(run.ServerStore)["FilingRequests"].Select(r => (string)r["Operation"] + ":" + (string)r["FolderId"] + ":" + (string)r["ProjectId"]));
            return requests.Split(new[] { "OutlookStartup::" }, System.StringSplitOptions.RemoveEmptyEntries).Select(t => t.Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries)).ToArray();
        }

        // With the cloud link service switched on and the Inbox linked there from elsewhere, the
        // first link of Inbox/Cases enrols the mailbox, and once it is activated Inbox/Cases is
        // linked, then Inbox/Matters, which is unlinked again. The session's output is kept; the
        // run's is that of the next start.
        private static readonly System.Lazy<System.Tuple<HostRun, string>> s_cloudRun = new System.Lazy<System.Tuple<HostRun, string>>(() =>
        {
            HostRun run = new HostRun().With("CheckForCloudEMEnabled=true").Again("folders");
            new FakeServer.ServerStore(Path.Combine(run.Folder, "server")).SaveCloudLink(new FakeServer.StoreCloudLink
            {
                MailboxId = "jsmith@example.com", MailFolderEntryId = run.EntryIdOf("Inbox"), GraphId = "inbox", TargetFolderId = "ACTIVE!5"
            });
            run.Again(LinkCasesToCorrespondence.Concat(new[] { "wait 20" }).Concat(LinkCasesToCorrespondence)
                .Concat(new[] { "mkfolder Inbox/Matters", "press Yes", "keys Browse for location: Right", "keys Browse for location: Down Right",
                                "keys Browse for location: Down Down", "press OK", "press OK",
                                "wait 8", "click idUnLinkFromdaldaTia Inbox/Matters", "wait 8", "folders" }).ToArray());
            string session = run.Output;
            return System.Tuple.Create(run.Again("wait 8", "folders"), session);
        });

        // True when the folders command shows the folder's custom icon.
        private static bool HasIcon(string output, string path)
        {
            return output.Split('\n').Any(l => l.StartsWith(path + "\t") && l.TrimEnd().EndsWith("\ticon"));
        }

        private static JObject Json(string text) => JObject.Parse(text);

        /// <summary>
        /// A lock file from an older version makes the start-up migration update the luggage tags
        /// (its progress dialog runs and closes) and rewrite the lock file at version 1.0. The SQL
        /// Server Compact migration of a legacy file can't run here (Windows only).
        /// </summary>
        [Fact]
        public void MigrationUpdatesTheTagsOfAnOlderDatabaseAndItsLockFile()
        {
            var run = new HostRun();
            string workFolder = Directory.CreateDirectory(Path.Combine(run.Folder, "work")).FullName;
            File.WriteAllText(Path.Combine(workFolder, "imanEFSDB.sdf.lock"), "version=0.9");
            run.With("WorkFolder=" + workFolder).Again("list");

            Assert.Contains("MigrateSuggestionProgressDialog LuggageTagUpdate result: True", run.Log);
            Assert.Equal("version=1.0", File.ReadAllText(Path.Combine(workFolder, "imanEFSDB.sdf.lock")));
        }

        /// <summary>
        /// The work pane and the tracker pane, opened from the ribbon and left open when Outlook
        /// closed, open again at the next start ("same as on exit").
        /// </summary>
        [Fact]
        public void PanesLeftOpenOpenAgainAtTheNextStart()
        {
            foreach (string key in new[] { @"SOFTWARE\daldaTia\Work\10.0\EMM\WorkPane\OpenStatus", @"SOFTWARE\daldaTia\Work\10.0\Tracker\Pane\OpenStatus" })
            {
                Registry.CurrentUser.CreateSubKey(key).DeleteValue("Inbox - jsmith@example.com - Outlook", false);
            }
            HostRun run = new HostRun().With("ShowWorkPaneOnStartup=SAME_AS_ON_EXIT", "ShowTrackerPaneOnStartup=SAME_AS_ON_EXIT", "ShowWorkPaneDelay=1")
                .Again("call EMMUIAutomation WorkPaneState", "click idWorkPaneIcon", "click idTrackerPaneIcon");
            Assert.Contains("=> 0", run.Output);

            run.Again("wait 3", "call EMMUIAutomation WorkPaneState");

            Assert.Contains("=> 1", run.Output);
            Assert.Equal(2, run.Log.Split('\n').Count(l => l.Contains("ENTER TrackerPane..ctor")));
        }

        /// <summary>
        /// A folder linked in an earlier session is painted and watched at the next start: after two
        /// resyncs (one request each, and no second watcher left behind) new mail in it is reported
        /// once.
        /// </summary>
        [Fact]
        public void LinkedFoldersArePaintedAndWatchedAtTheNextStart()
        {
            HostRun run = s_linkedRun.Value;
            string cases = Json(run.SuggestionDb)["LinkFolders"].Single()["m_strFolderEntryID"].ToString();

            Assert.Contains("OutlookTreePaint::LoadFromDatabase - linked folders: 1", run.Log);
            Assert.Equal(3, Sessions(run)[1].Count(r => r == "DirtyFolder:" + cases + ":2"));
        }

        /// <summary>
        /// Linking a folder, and new mail in it, each make the server hold a dirty-folder request for
        /// that Outlook folder and its server folder.
        /// </summary>
        [Fact]
        public void NewMailInALinkedFolderIsReportedToTheServer()
        {
            HostRun run = s_linkedRun.Value;
            string cases = Json(run.SuggestionDb)["LinkFolders"].Single()["m_strFolderEntryID"].ToString();

            Assert.Equal(2, Sessions(run)[0].Count(r => r == "DirtyFolder:" + cases + ":2"));
        }

        /// <summary>
        /// A mail filed while the server is unreachable, to the recent location added in Browse and
        /// File, is queued, and filed at the next start.
        /// </summary>
        [Fact]
        public void MailFiledOfflineIsFiledAtTheNextStart()
        {
            HostRun run = HostRun.Start("select 1", "call EMMUIAutomation FileSelectedEmailToFolder ACTIVE!3", "server offline",
                "select 2", "call EMMUIAutomation ShowBrowseAndFile", "press labelAddToFilingLocations", "press FileButtonText");
            System.Func<bool> filed = () => Json(run.ServerStore)["Documents"].Any(d => (string)d["Name"] == "Hearing date moved to January");
            Assert.False(filed(), "filed while offline");

            run.Again("wait 10");

            Assert.True(filed(), run.Log);
        }

        /// <summary>
        /// With the cloud service on, the first link enrols the mailbox the service didn't know, then
        /// activates the user.
        /// </summary>
        [Fact]
        public void FirstCloudLinkEnrolsTheMailboxAndActivatesTheUser()
        {
            JObject store = Json(s_cloudRun.Value.Item1.ServerStore);
            JToken user = store["CloudUsers"].Single();
            Assert.True((bool)user["Enrolled"] && (bool)user["Activated"], user.ToString());
            Assert.Equal("jsmith@example.com", (string)user["MailboxId"]);
            Assert.Equal(new[] { "enroll", "activate" }, store["CloudJobs"].Select(j => (string)j["Kind"]).Take(2));
        }

        /// <summary>
        /// After the activation the local link table is refreshed from the cloud service, so the
        /// folder linked there from elsewhere is in it.
        /// </summary>
        [Fact]
        public void CloudLinksComeIntoTheLinkTable()
        {
            HostRun run = s_cloudRun.Value.Item1;
            Assert.Contains(Json(run.SuggestionDb)["LinkFolders"], l => (string)l["m_strFolderEntryID"] == run.EntryIdOf("Inbox") && (string)l["m_strFolderID"] == "5");
        }

        /// <summary>
        /// The cloud link is tracked as a job, and its folder is painted once the job is done; it
        /// keeps its icon when another folder's unlink job finishes, and at the next start. Remove
        /// Link removes both the link on the service and the folder's row.
        /// </summary>
        [Fact]
        public void CloudLinkJobIsTrackedUntilDoneAndUnlinkRemovesTheLink()
        {
            HostRun run = s_cloudRun.Value.Item1;
            string session = s_cloudRun.Value.Item2;
            JObject store = Json(run.ServerStore);
            Assert.Contains(store["CloudJobs"], j => (string)j["Kind"] == "link" && (string)j["Target"] == "ACTIVE!2");
            Assert.True(HasIcon(session, "Inbox/Cases") && !HasIcon(session, "Inbox/Matters"), session);
            Assert.True(HasIcon(run.Output, "Inbox/Cases"), run.Output);
            string matters = run.EntryIdOf("Inbox/Matters");
            Assert.DoesNotContain(store["CloudLinks"], l => (string)l["MailFolderEntryId"] == matters);
            Assert.DoesNotContain(Json(run.SuggestionDb)["LinkFolders"], l => (string)l["m_strFolderEntryID"] == matters);
        }
    }
}
