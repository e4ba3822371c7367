using System;
using System.Linq;
using System.IO;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using pelveVioEMMCommon;
using Xunit;

namespace teldeRa.Tests
{
    /// <summary>
    /// Through the host example: the folder menu (link, edit, remove, copy and move, retry), filing
    /// errors, details and locations, the panes, plug-in actions, the ribbon's housekeeping and the
    /// automation of the filing dialog.
    /// </summary>
    public class FolderAndPaneCommandTests
    {
        public FolderAndPaneCommandTests()
        {
            TestEnvironment.Ensure();
        }

        // The browse dialog's tree opened down to Acme Corp's Drafts (ACTIVE!3), and OK.
        private static readonly string[] s_browseToDrafts = { "keys Browse for location: Right", "keys Browse for location: Down Right", "keys Browse for location: Down Down", "press OK" };

        // Inbox/Cases linked to Correspondence, then edited to Drafts, then a mail moved into it; its
        // first mail marked as failed and reprocessed.
        private static readonly Lazy<HostRun> s_linkRun = new Lazy<HostRun>(() => HostRun.Start(BackgroundWorkTests.LinkCasesToCorrespondence
            .Concat(new[] { "folders", "click idEditLinkSettings Inbox/Cases [Work]", "press Browse..." }).Concat(s_browseToDrafts)
            .Concat(new[] { "press OK", "move 4 Inbox/Cases [Work]", "folder Inbox/Cases [Work]", "select 1",
                            "call EMMUIAutomation SetMessageClass IPM.Note.WorkSite.Ems.Error", "click idReprocess", "list" }).ToArray()));

        // A mail marked as failed, then the search folder of failed mails.
        private static readonly Lazy<HostRun> s_errorRun = new Lazy<HostRun>(() => HostRun.Start("select 2",
            "call EMMUIAutomation SetMessageClass IPM.Note.WorkSite.Ems.Error", "list", "call EMMUIAutomation ShowFilingErrors", "list"));

        private static JObject Json(string text) => JObject.Parse(text);

        private static string[] Lines(HostRun run) => run.Output.Split('\n').Select(l => l.Trim()).ToArray();

        /// <summary>
        /// The folder menu's link command, answered in the link and browse dialogs, links the folder
        /// on the server and in the link table, and marks its name.
        /// </summary>
        [Fact]
        public void LinkFolderLinksIt()
        {
            HostRun run = s_linkRun.Value;
            string cases = run.EntryIdOf("Inbox/Cases [Work]");

            Assert.Contains(Json(run.ServerStore)["FilingFolders"], f => (string)f["FolderEntryId"] == cases);
            Assert.Contains("DirtyFolder", run.ServerStore);
        }

        /// <summary>
        /// After the link is edited to point at another server folder, the link table holds one row
        /// for the folder, naming the new server folder, and new mail in it is reported for the new
        /// server folder only.
        /// </summary>
        [Fact]
        public void EditedLinkNamesTheNewServerFolder()
        {
            HostRun run = s_linkRun.Value;
            string cases = run.EntryIdOf("Inbox/Cases [Work]");

            Assert.Equal("3", (string)Json(run.SuggestionDb)["LinkFolders"].Single()["m_strFolderID"]);
            var requests = Json(run.ServerStore)["FilingRequests"].Where(r => (string)r["Operation"] == "DirtyFolder" && (string)r["FolderId"] == cases)
                .Select(r => (string)r["ProjectId"]).ToArray();
            Assert.Equal(new[] { "2", "3", "3", "3" }, requests);

            // A browse cancelled while editing keeps the linked folder, so an option changed
            // afterwards is saved with it.
            HostRun cancelled = HostRun.Start(BackgroundWorkTests.LinkCasesToCorrespondence
                .Concat(new[] { "click idEditLinkSettings Inbox/Cases [Work]", "press Browse...", "press Cancel", "press File messages as private", "press OK" }).ToArray());
            JToken link = Json(cancelled.ServerStore)["FilingFolders"].Single();
            Assert.Equal("2", (string)link["FolderId"]);
            Assert.Contains("profile-shareaccess=private", link["OtherProperties"].Select(p => (string)p));

            // An edit for a mailbox whose user the server no longer knows stops at the warning, and
            // the folder keeps its link (a folder made with the suffix keeps it at the next start).
            HostRun unknownUser = HostRun.Start(new[] { "mkfolder Inbox/Matters [Work]" }
                .Concat(BackgroundWorkTests.LinkCasesToCorrespondence.Select(c => c.Replace("Inbox/Cases", "Inbox/Matters [Work]"))).ToArray());
            string store = Path.Combine(unknownUser.Folder, "server", "store.json");
            JObject data = Json(File.ReadAllText(store));
            data["Users"][0]["Email"] = "jane@elsewhere.example";
            File.WriteAllText(store, data.ToString());
            unknownUser.Again("click idEditLinkSettings Inbox/Matters [Work]", "press File messages as private", "press OK", "press OK");
            Assert.Equal("2", (string)Json(unknownUser.ServerStore)["FilingFolders"].Single()["FolderId"]);
        }

        /// <summary>
        /// Yes in the remove dialog deletes the link and restores the folder's name; a name that
        /// holds the suffix elsewhere than at its end is left as it is.
        /// </summary>
        [Fact]
        public void RemoveLinkRemovesIt()
        {
            string[] linkOldCases = BackgroundWorkTests.LinkCasesToCorrespondence.Select(c => c.Replace("Inbox/Cases", "Inbox/Cases [Work] old")).ToArray();
            HostRun run = HostRun.Start(BackgroundWorkTests.LinkCasesToCorrespondence.Concat(new[] { "click idUnLinkFromdaldaTia Inbox/Cases [Work]", "press Yes", "mkfolder Inbox/Cases [Work] old" })
                .Concat(linkOldCases).Concat(new[] { "click idUnLinkFromdaldaTia Inbox/Cases [Work] old", "press Yes", "folders" }).ToArray());

            Assert.Contains(Lines(run), l => l.StartsWith("Inbox/Cases\t"));
            Assert.Contains(Lines(run), l => l.StartsWith("Inbox/Cases [Work] old\t"));
            Assert.Empty(Json(run.ServerStore)["FilingFolders"]);
            Assert.Empty(Json(run.SuggestionDb)["LinkFolders"]);
        }

        /// <summary>
        /// Copying a folder into a server folder files its mails and keeps it; moving it files them
        /// and removes the emptied folder.
        /// </summary>
        [Fact]
        public void CopyKeepsAndMoveRemovesTheFolder()
        {
            HostRun run = HostRun.Start(new[] { "click idCopyTodaldaTia Inbox/Cases" }.Concat(s_browseToDrafts)
                .Concat(new[] { "wait 3", "folders", "click idMoveTodaldaTia Inbox/Cases" }).Concat(s_browseToDrafts).Concat(new[] { "wait 3", "folders" }).ToArray());

            Assert.Equal(2, Json(run.ServerStore)["Documents"].Count(d => (string)d["Name"] == "Minutes of the Harbour project meeting"));
            string[] listings = run.Output.Split(new[] { "ok folders" }, StringSplitOptions.None);
            Assert.Contains("Inbox/Cases\t", listings[0]);
            Assert.DoesNotContain("Inbox/Cases\t", listings[1]);
        }

        /// <summary>
        /// Retry Filing on Sent Items flags a sent mail whose filing failed and asks for the server's
        /// sent-items filer, which files it.
        /// </summary>
        [Fact]
        public void RetryFilingFilesTheFailedSentMail()
        {
            HostRun run = new HostRun().With("ForceFileOnSend=1").Again("send anna.berg@client.example|Harbour invoice|Hello",
                "call EMMAutomation SendFileWithDestination ACTIVE!3", "folder Sent Items", "select 1",
                "call EMMUIAutomation SetMessageClass IPM.Note.WorkSite.Ems.Error", "click idRetryFiling Sent Items", "wait 3", "list");

            Assert.Contains(Json(run.ServerStore)["Documents"], d => (string)d["Name"] == "[Work:ACTIVE!3] Harbour invoice" && (string)d["FolderId"] == "ACTIVE!3");
            Assert.Contains("1\tIPM.Note.WorkSite.Ems.Filed\t[Work:ACTIVE!3] Harbour invoice", run.Output);
        }

        /// <summary>
        /// Show Filing Errors opens the search folder of failed mails; in a linked folder, a failed
        /// mail's Clear Error and Reprocess clears its mark and has the folder filed again.
        /// </summary>
        [Fact]
        public void FilingErrorsAreShownAndReprocessed()
        {
            string listing = s_errorRun.Value.Output.Substring(s_errorRun.Value.Output.LastIndexOf("ok call"));
            Assert.Contains("1\tIPM.Note.WorkSite.Ems.Error\tHearing date moved to January", listing);
            Assert.DoesNotContain("Lunch", listing);

            HostRun run = s_linkRun.Value;
            Assert.Contains("1\tIPM.Note\tMinutes of the Harbour project meeting", run.Output.Substring(run.Output.LastIndexOf("ok click")));
        }

        /// <summary>
        /// Show Filing Details of a filed (and kept) mail returns its server properties.
        /// </summary>
        [Fact]
        public void ShowFilingDetailsReturnsProperties()
        {
            bool deleteBefore = Preferences.FilingOptions.DeleteOptionChecked;
            Preferences.FilingOptions.DeleteOptionChecked = false;
            try
            {
                HostRun run = HostRun.Start("select 1", "call EMMUIAutomation FileSelectedEmailToFolder ACTIVE!3",
                                            "call EMMUIAutomation ShowFilingDetails");
                Assert.Contains("\"filing_location\": \"Acme Corp - Contract Review\\\\Drafts\"", run.Output);
                Assert.Contains("\"sender\": \"anna.berg@client.example\"", run.Output);
            }
            finally
            {
                Preferences.FilingOptions.DeleteOptionChecked = deleteBefore;
            }
        }

        /// <summary>
        /// The filing-locations menu of a filed mail lists where it was filed; a location of it, in
        /// the menu as last opened, opens the work pane there.
        /// </summary>
        [Fact]
        public void FilingLocationsMenuListsTheFolderAndGoesThere()
        {
            HostRun run = HostRun.Start("select 2", "call EMMUIAutomation FileSelectedEmailToFolder ACTIVE!3", "call EMMUIAutomation FileSelectedEmailToFolder ACTIVE!5",
                                        "select 3", "call EMMUIAutomation FileSelectedEmailToFolder ACTIVE!6", "select 2", "click idWhereFiled",
                                        "select 3", "click idWhereFiled", "click gotoLocation0", "call EMMUIAutomation GetWorkPaneURL");

            Assert.Contains("menu\tgotoLocation1\t&2 Globex - Litigation\\Emails", run.Output);
            Assert.Contains("menu\tgotoLocation0\t&1 Globex - Litigation\\Pleadings", run.Output);
            Assert.Contains("&start=ACTIVE!6", run.Output);
        }

        /// <summary>
        /// The work pane opens docked at the file picker, then floats.
        /// </summary>
        [Fact]
        public void WorkPaneOpensDockedThenFloats()
        {
            HostRun run = HostRun.Start("click idWorkPaneIcon", "call EMMUIAutomation GetWorkPaneURL",
                                        "call EMMUIAutomation UnDockDaldaTiaWork", "call EMMUIAutomation WorkPaneState");
            Assert.Contains("=> http://dms.local/work/web/dialogs/file-picker/?mode=emm", run.Output);
            Assert.StartsWith("=> 2", run.Output.Substring(run.Output.LastIndexOf("=> ")));
        }

        /// <summary>
        /// Filing refreshes the open work pane's view of that folder.
        /// </summary>
        [Fact]
        public void FilingRefreshesTheWorkPane()
        {
            HostRun run = HostRun.Start("call EMMUIAutomation ShowDaldaTiaWork", "select 1",
                                        "call EMMUIAutomation FileSelectedEmailToFolder ACTIVE!3");
            Assert.Contains("RefreshFolderContent: ACTIVE!3", run.Log);
        }

        /// <summary>
        /// The ribbon's tracker button opens the tracker pane.
        /// </summary>
        [Fact]
        public void TrackerButtonOpensTheTrackerPane()
        {
            HostRun run = HostRun.Start("click idTrackerPaneIcon");
            Assert.Contains("ENTER TrackerPane..ctor", run.Log);
        }

        /// <summary>
        /// A plug-in with an action on the right-click menu and two on the explorer's toolbar,
        /// which say when they run.
        /// </summary>
        public class RecordingPlugIn : daldaTia.Work.Tools.IOutlookPlugIn
        {
            public System.Collections.Generic.List<daldaTia.Work.Tools.IOutlookUIButton> Buttons => new System.Collections.Generic.List<daldaTia.Work.Tools.IOutlookUIButton>
            {
                new RecordingAction("Send to records", daldaTia.Work.Tools.OutlookUIButtonType.Button, daldaTia.Work.Tools.OutlookUIButtonContext.MessageContextMenu),
                new RecordingAction("File to records", daldaTia.Work.Tools.OutlookUIButtonType.MenuItem, daldaTia.Work.Tools.OutlookUIButtonContext.Explorer),
                new RecordingAction("Archive thread", daldaTia.Work.Tools.OutlookUIButtonType.MenuItem, daldaTia.Work.Tools.OutlookUIButtonContext.Explorer)
            };
            public void OnStartup(object o) { }
            public void OnShutdown() { }
            public void OnAction(daldaTia.Work.Tools.OutlookPlugInHost.SupportedActions a, daldaTia.iwObjects.WFormEventArgs e) { }
        }

        public class RecordingAction : daldaTia.Work.Tools.IOutlookUIButton
        {
            public RecordingAction(string name, daldaTia.Work.Tools.OutlookUIButtonType type, daldaTia.Work.Tools.OutlookUIButtonContext context)
            {
                Name = name;
                ButtonType = type;
                ButtonContext = context;
            }
            public System.Collections.Generic.List<daldaTia.Work.Tools.IOutlookUIButton> Buttons => null;
            public string Name { get; }
            public string Tooltip => Name;
            public System.Drawing.Icon Icon => null;
            public daldaTia.Work.Tools.OutlookUIButtonType ButtonType { get; }
            public string InsertBeforeOnMessageContextMenu => null;
            public daldaTia.Work.Tools.OutlookUIButtonContext ButtonContext { get; }
            public bool GetEnabled(daldaTia.Work.Tools.IOutlookUIContext c) => true;
            public daldaTia.Work.Tools.IOutlookActionResponse Execute(daldaTia.Work.Tools.IOutlookUIContext c)
            {
                Console.WriteLine("plug-in action ran: " + Name);
                return null;
            }
        }

        /// <summary>
        /// A plug-in's action is on the mail context menu and runs when clicked; on the toolbar, its
        /// first action runs from the button, the second from the drop-down arrow.
        /// </summary>
        [Fact]
        public void PlugInActionOnRightClickMenuRuns()
        {
            const string key = @"SOFTWARE\daldaTia\Work\10.0\EMM\PlugIns";
            using (RegistryKey plugIns = Registry.CurrentUser.CreateSubKey(key))
            {
                plugIns.SetValue("Outlook", typeof(RecordingPlugIn).AssemblyQualifiedName);
                plugIns.Flush();
            }
            try
            {
                HostRun run = HostRun.Start("ribbon", "select 1", "click idCustomAction1", "press File to records", "arrow File to records", "keys File to records: Down Down Return");
                Assert.Contains("ContextMenuMailItem\tidCustomAction1\tSend to records", run.Output);
                foreach (string action in new[] { "Send to records", "File to records", "Archive thread" })
                {
                    Assert.Contains("plug-in action ran: " + action, run.Output);
                }
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKey(key, false);
            }
        }

        /// <summary>
        /// Change View opens the work pane docked, then floats it; Help gives its address.
        /// </summary>
        [Fact]
        public void ChangeViewOpensThenFloatsAndHelpGivesItsAddress()
        {
            HostRun run = HostRun.Start("click idChangeView", "call EMMUIAutomation WorkPaneState",
                                        "click idChangeView", "call EMMUIAutomation WorkPaneState", "click idHelp");
            Assert.Equal(new[] { "=> 1", "=> 2" }, Lines(run).Where(l => l.StartsWith("=> ") && l.Length == 4));
            Assert.Contains("help: http://dms.local/help/", run.Output);
        }

        /// <summary>
        /// A caller searches in the open filing dialog (reading results after) and files.
        /// </summary>
        [Fact]
        public void AutomationDrivesTheFilingDialog()
        {
            HostRun run = HostRun.Start("select 1", "call EMMUIAutomation ShowBrowseAndFile",
                                        "call EMMAutomation RunFolderSearch Correspondence ACTIVE", "call EMMAutomation GetResultList",
                                        "call EMMAutomation SendFileWithDestination ACTIVE!2");
            Assert.Contains("event OnOpen", run.Output);
            Assert.Contains("Acme Corp - Contract Review\\Correspondence", run.Output);
            Assert.Contains("\"FolderId\": \"ACTIVE!2\"", run.ServerStore);
        }

        /// <summary>
        /// SetMessageClass gives the selected mail the class asked for.
        /// </summary>
        [Fact]
        public void SetMessageClassMarksTheSelection()
        {
            Assert.Contains("2\tIPM.Note.WorkSite.Ems.Error\tHearing date moved to January", s_errorRun.Value.Output);
        }
    }
}
