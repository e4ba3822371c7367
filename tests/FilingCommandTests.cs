using System;
using System.IO;
using System.Linq;
using System.Reflection;
using daldaTia.IWInterfaces;
using daldaTia.iwCommands;
using daldaTia.iwObjects;
using FakeServer;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using Newtonsoft.Json.Linq;
using pelveVioEMMCommon;
using teldeRa.AttachmentManager.Models;
using teldeRa.AttachmentManager.ViewModels;
using teldeRa.AttachmentManager.Views.Helpers;
using Xunit;

namespace teldeRa.Tests
{
    /// <summary>
    /// Log in, the filing dialog, quick file, filing to a folder, location search, the File-To
    /// location, suggestions, attachments to and from the server, the Attachment Manager.
    /// </summary>
    public class FilingCommandTests
    {
        private const string Budget = "Budget review for the Harbour project";

        // Filing from a mail window: mail 3 through Browse and File to ACTIVE!5, mail 1 opened and
        // quick-filed to its suggestion, then the suggestion history cleared.
        private static readonly Lazy<HostRun> s_inspectorRun = new Lazy<HostRun>(() => Start(
            "open 3", "call EMMUIAutomation ShowBrowseAndFile", "call EMMAutomation SendFileWithDestination ACTIVE!5",
            "open 1", "call EMMUIAutomation GetSuggestedFilingLocations", "call EMMUIAutomation QuickFile",
            "call EMMAutomation ClearSuggestions", "call EMMAutomation GetRecentLocations"));

        // Filing from the explorer: File-To location and quick file, Browse and File with a search,
        // the right-click filing to a folder. (Commands sent while the host starts run at once.)
        private static readonly Lazy<HostRun> s_explorerRun = new Lazy<HostRun>(() => Start(
            "list", "select 4", "call EMMUIAutomation SetFilingLocation ACTIVE!6", "call EMMUIAutomation QuickFile",
            "select 2", "call EMMUIAutomation Ribbon_ShowBrowseAndFile", "call EMMAutomation RunWorkspaceSearch Globex ACTIVE",
            "call EMMAutomation GetResultList", "call EMMAutomation SendFileWithDestination ACTIVE!2",
            "select 3", "call EMMUIAutomation RightClick_FileSelectedEmails ACTIVE!3"));

        // Filing options as the user left them (the registry is shared): none, so no mail is
        // removed from the Inbox and the mail numbers stay.
        private static HostRun Start(params string[] commands)
        {
            SelectedFilingOptions.Store(false, false, false, false);
            return HostRun.Start(commands);
        }

        public FilingCommandTests()
        {
            TestEnvironment.Ensure();
        }

        /// <summary>The Connect automation call logs the user in.</summary>
        [Fact]
        public void ConnectHostLogsIn()
        {
            ConnectionMgr.Logout();
            Assert.False(ConnectionMgr.IsCurrentServerConnected());
            if (RibbonExplorer.Instance == null)
                new RibbonExplorer();
            new EMMUIAutomation().ConnectHost();
            Assert.True(ConnectionMgr.IsCurrentServerConnected());
            Assert.False(string.IsNullOrEmpty(ConnectionMgr.GetToken()));
            ConnectionMgr.Logout();
        }

        /// <summary>Browse and File from the ribbon files the explorer's selection.</summary>
        [Fact]
        public void BrowseAndFileFilesTheSelection()
        {
            Assert.True(s_explorerRun.Value.HasDocument("ACTIVE!2", "Hearing date moved to January"), s_explorerRun.Value.Output);

            // A folder the user owns, as one the user created, is a recent location that takes mail
            // too.
            HostRun owned = new HostRun();
            string folderId = new ServerStore(Path.Combine(owned.Folder, "server")).CreateFolder("ACTIVE!1", "Board minutes", null, null, null).Id;
            owned.Again("select 1", "call EMMUIAutomation FileSelectedEmailToFolder " + folderId, "select 2", "call EMMUIAutomation ShowBrowseAndFile",
                        "press labelAddToFilingLocations", "press FileButtonText");
            Assert.True(owned.HasDocument(folderId, "Hearing date moved to January"), owned.Output);
        }

        /// <summary>Quick File in a mail window files the mail to its suggestion.</summary>
        [Fact]
        public void QuickFileFilesToTheSuggestion()
        {
            HostRun run = s_inspectorRun.Value;
            Assert.True(run.HasDocument("ACTIVE!5", "RE: " + Budget), run.Output);
            Assert.True(run.HasDocument("ACTIVE!5", Budget), run.Output);
        }

        /// <summary>The right-click action files the selection to the named folder.</summary>
        [Fact]
        public void RightClickFilesToTheNamedFolder()
        {
            Assert.True(s_explorerRun.Value.HasDocument("ACTIVE!3", "RE: " + Budget), s_explorerRun.Value.Output);
        }

        /// <summary>A workspace search in the open filing dialog lists the workspace.</summary>
        [Fact]
        public void WorkspaceSearchListsTheWorkspace()
        {
            Assert.Contains("=> Globex - Litigation", s_explorerRun.Value.Output);
        }

        /// <summary>
        /// In the toolbar's search results, a workspace whose expand a second one cut short loads
        /// its folders at its next expand.
        /// </summary>
        [Fact]
        public void ACutShortExpandLoadsAtTheNextOne()
        {
            Ui.Run(() =>
            {
                ConnectionMgr.Login();
                var presenter = (WorkspaceSearchPresenter)WorkspaceSearchPresenter.CreateInstance();
                var parameters = new WWorkspaceSearchParameters();
                parameters.Add(WWorkspaceSearchAttributeID.wsaDescription, string.Empty);
                presenter.Search(ConnectionMgr.CurrentServer.RestService, "ACTIVE", parameters);
                var view = (IWWorkspaceSearchView)typeof(WorkspaceSearchPresenter).GetProperty("View", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(presenter);
                Assert.True(Ui.WaitFor(() => view.Items.Length == 2), "the workspaces were not listed");
                MethodInfo expand = typeof(WorkspaceSearchPresenter).GetMethod("View_Expand", BindingFlags.NonPublic | BindingFlags.Instance);
                ITreeListViewItem acme = view.Items.Single(i => i.Value.StartsWith("Acme")), globex = view.Items.Single(i => i.Value.StartsWith("Globex"));
                expand.Invoke(presenter, new object[] { acme, EventArgs.Empty });
                expand.Invoke(presenter, new object[] { globex, EventArgs.Empty });
                Assert.True(Ui.WaitFor(() => globex.Items.Any(i => i.Value == "Emails")), "the second workspace did not load");
                expand.Invoke(presenter, new object[] { acme, EventArgs.Empty });
                Assert.True(Ui.WaitFor(() => acme.Items.Any(i => i.Value == "Correspondence")), "the first workspace did not load");
                presenter.Dispose();
            });
        }

        /// <summary>The File-To location set by automation is where Quick File files.</summary>
        [Fact]
        public void QuickFileUsesTheFileToLocation()
        {
            HostRun run = s_explorerRun.Value;
            Assert.Contains("=> True", run.Output);
            Assert.True(run.HasDocument("ACTIVE!6", "Lunch on Friday?"), run.Output);
        }

        /// <summary>A mail window's suggestions come from what was filed before.</summary>
        [Fact]
        public void SuggestionsComeFromFilingHistory()
        {
            Assert.Contains("\"Moniker\":\"ACTIVE!5\"", s_inspectorRun.Value.Output);
        }

        /// <summary>ClearSuggestions empties the history and the recent locations.</summary>
        [Fact]
        public void ClearSuggestionsEmptiesTheHistory()
        {
            HostRun run = s_inspectorRun.Value;
            Assert.EndsWith("=> <locations></locations>", run.Output.Split('\n').Select(l => l.Trim()).Last(l => l.StartsWith("=>")));
            JObject db = JObject.Parse(File.ReadAllText(Path.Combine(run.Folder, "suggestions", "SuggestionDB.json")));
            Assert.Empty(db["History"]);
        }

        /// <summary>
        /// A mail's attachment saved as a new document in the folder the user browses to, then as a
        /// new version of it.
        /// </summary>
        [Fact]
        public void AttachmentSavedAsDocumentThenAsVersion()
        {
            string[] browseToDrafts = { "keys Browse for location: Right", "keys Browse for location: Down Right", "keys Browse for location: Down Down", "press OK" };
            HostRun run = Start(new[] { "select 1", "call EMMUIAutomation SaveAttachmentNewDocument budget.csv" }
                .Concat(browseToDrafts).Concat(new[] { "call EMMUIAutomation SaveAttachmentNewVersion budget.csv" }).Concat(browseToDrafts).ToArray());

            JToken document = JObject.Parse(run.ServerStore)["Documents"].Single(d => (string)d["Name"] == "budget");
            Assert.Equal("ACTIVE!3", (string)document["FolderId"]);
            Assert.Equal(2, (int)document["Version"]);
        }

        /// <summary>
        /// A server document the user chooses is attached to the message being written.
        /// </summary>
        [Fact]
        public void InsertAttachesServerDocument()
        {
            HostRun run = Start("select 1", "call EMMUIAutomation RightClick_FileSelectedEmails ACTIVE!3",
                "compose client@acme.example|Agenda|See the attached", "click idInsert", "keys Insert document: Down", "press OK", "call EMMUIAutomation GetAttachments");

            Assert.Contains("=> [\"budget.csv\"]", run.Output);
        }

        /// <summary>
        /// The Attachment Manager button of a mail window reaches the window's presenter (which stops
        /// there under Mono: it can't load WPF); its view model moves the second attachment to the
        /// top, and Apply reorders the mail's attachments.
        /// </summary>
        [Fact]
        public void AttachmentManagerMovesAnAttachmentToTheTop()
        {
            HostRun run = Start("open 1", "click idManageAttachments");
            Assert.Contains("teldeRa.AttachmentManager.AttachmentManagerWindowPresenter", run.Output);

            var outlook = new ApplicationClass("Jane Smith", "jsmith@example.com", "Jane Smith");
            var mail = (MailItemClass)outlook.Session.GetDefaultFolder(OlDefaultFolders.olFolderInbox).Items.Add(OlItemType.olMailItem);
            string folder = Directory.CreateDirectory(Path.Combine(TestEnvironment.Folder, Guid.NewGuid().ToString("N"))).FullName;
            foreach (string name in new[] { "a.txt", "b.txt" })
            {
                File.WriteAllText(Path.Combine(folder, name), name);
                mail.Attachments.Add(Path.Combine(folder, name));
            }
            var wrapper = new OutlookItemWrapper(mail);
            var model = new AttachmentManagerWindowViewModel();
            model.PopulateAttachments(wrapper, OutlookAttachment.FromItem(wrapper));
            model.SelectedAttachment = model.Attachments[1];
            model.MoveToTopCommand.Execute(null);
            model.ApplyCommand.Execute(null);
            Assert.True(model.CloseRequested);
            Assert.Equal(new[] { "b.txt", "a.txt" }, mail.Attachments.Cast<Attachment>().Select(a => a.FileName));
        }
    }
}
