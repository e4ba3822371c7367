using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FakeServer;
using Microsoft.Office.Interop.Outlook;
using pelveVioEMMCommon;
using Xunit;
using Application = System.Windows.Forms.Application;
using Timer = System.Windows.Forms.Timer;

namespace teldeRa.Tests
{
    /// <summary>
    /// Jobs 10-16: Send and File, secure send, suggestions in the explorer and in message windows,
    /// the offer to link a new folder, and the marks on filed items.
    /// </summary>
    public class JobsBTests
    {
        public JobsBTests()
        {
            TestEnvironment.Ensure();
        }

        /// <summary>
        /// The host run with the settings an administrator sets to have Send and File asked for
        /// on every send (ForceFileOnSend=1).
        /// </summary>
        private static HostRun StartWithFileOnSend(params string[] commands)
        {
            string settings = Path.Combine(Directory.CreateDirectory(TestEnvironment.Folder).FullName, "fileonsend.settings");
            File.WriteAllText(settings, File.ReadAllText(ConfigFileReader.SettingsFilePath) + Environment.NewLine + "ForceFileOnSend=1" + Environment.NewLine);
            Environment.SetEnvironmentVariable(ConfigFileReader.SettingsFileVariable, settings);
            try
            {
                return HostRun.Start(commands);
            }
            finally
            {
                Environment.SetEnvironmentVariable(ConfigFileReader.SettingsFileVariable, null);
            }
        }

        /// <summary>
        /// Job 10: a sent mail goes through ItemSend to the Send-and-File dialog; the location
        /// chosen there tags the subject, adds the folder address and is remembered.
        /// (Where the sent copy is kept depends on the remembered "delete" option, so it is not read.)
        /// </summary>
        [Fact]
        public void SendAndFileTagsTheSentMailAndRemembersTheLocation()
        {
            HostRun run = StartWithFileOnSend("send client@acme.example|Contract terms|Hello", "call EMMAutomation SendFileWithDestination ACTIVE!2");

            // The suggestion history keeps the mail as it went out: tagged subject, folder address.
            string history = File.ReadAllText(Path.Combine(run.Folder, "suggestions", "SuggestionDB.json"));
            Assert.Contains("\"Subject\": \"[work:active!2] contract terms\"", history);
            Assert.Contains("\"active-2@work.example\"", history);
        }

        /// <summary>
        /// Job 12: selecting a mail from someone the user filed to before suggests that location.
        /// </summary>
        [Fact]
        public void SelectingAMailSuggestsWhereMailOfItsSenderWasFiled()
        {
            HostRun run = StartWithFileOnSend("send anna.berg@client.example|Harbour invoice|Hello",
                "call EMMAutomation SendFileWithDestination ACTIVE!3", "select 1", "call EMMAutomation GetSuggestedLocations");

            Assert.Contains("=> <locations><location><moniker>ACTIVE!3</moniker>", run.Output);
        }

        /// <summary>
        /// Job 13: a mail opened in its own window gets the toolbar, which suggests a location.
        /// </summary>
        [Fact]
        public void AMessageWindowSuggestsALocation()
        {
            HostRun run = StartWithFileOnSend("send anna.berg@client.example|Harbour invoice|Hello",
                "call EMMAutomation SendFileWithDestination ACTIVE!3", "open 3", "call EMMAutomation GetSuggestedLocationsForCurrentMessageWindow");

            Assert.Contains("=> <locations><location><moniker>ACTIVE!3</moniker>", run.Output);
        }

        /// <summary>
        /// Job 16: a mail filed with "delete after filing" gets the filed class and is moved to
        /// Deleted Items.
        /// </summary>
        [Fact]
        public void AFiledMailIsMarkedFiledAndDeletedWhenAsked()
        {
            bool deleteBefore = Preferences.FilingOptions.DeleteOptionChecked;
            try
            {
                HostRun run = HostRun.Start("select 2", "call EMMUIAutomation ShowBrowseAndFile",
                    "call EMMAutomation SetFilingOptions true false false false false false",
                    "call EMMAutomation SendFileWithDestination ACTIVE!3", "folder Deleted Items", "list");

                Assert.Contains("1\tIPM.Note.WorkSite.Ems.Filed\tHearing date moved to January", run.Output);
            }
            finally
            {
                // The dialog remembers the option in the user's registry; put it back.
                Preferences.FilingOptions.DeleteOptionChecked = deleteBefore;
            }
        }

        /// <summary>
        /// Job 11 (the part that runs here; the Share upload is in the maker's library): with
        /// secure send switched on in a message window, the send is held back until the message
        /// carries its share links.
        /// </summary>
        [Fact]
        public void SecureSendHoldsTheMailUntilItCarriesShareLinks()
        {
            var outlook = new ApplicationClass("Jane Smith", "jsmith@example.com", "Jane Smith");
            var mail = (MailItem)outlook.CreateItem(OlItemType.olMailItem);
            mail.Display();
            CustomTaskPanes.Initialize(new Microsoft.Office.Tools.CustomTaskPaneCollectionClass(() => outlook.ActiveWindow()));
            ConfigFileReader.EnableSendSecureMessage = 1;
            var wrapper = new MailItemWrapper(mail.GetInspector);
            try
            {
                wrapper.Initialize();
                wrapper.UserControl.M_idSecureSend_Click(null, null);

                bool cancel = false;
                wrapper.CreateSecureMessage(ref cancel);
                Assert.True(cancel);

                wrapper.AttachShareFiles(mail, new[] { "http://share.dms.local/s/1" }, false);
                cancel = false;
                wrapper.CreateSecureMessage(ref cancel);
                Assert.False(cancel);
                Assert.Contains("http://share.dms.local/s/1", mail.Body);
            }
            finally
            {
                ConfigFileReader.EnableSendSecureMessage = 0;
                wrapper.Dispose();
            }
        }

        /// <summary>
        /// Job 14: a folder added right after the explorer was activated (as when the New Folder
        /// dialog closes) is offered for linking; answering Yes and choosing a server folder in
        /// the browse and link dialogs links it.
        /// </summary>
        [Fact]
        public void ANewFolderIsOfferedForLinking()
        {
            var outlook = new ApplicationClass("Jane Smith", "jsmith@example.com", "Jane Smith");
            OutlookApplication.Initialize(outlook);
            MAPISession.Initialize(outlook);
            if (Globals.SuggestionDB == null)
                Globals.SuggestionDB = new iwovEFSWrapper();
            ConnectionMgr.CurrentServer.AutoLogin(out int code, out string message);
            bool prompted = false;
            int ticks = 0;
            MAPIFolder added = null;
            Ui.Run(() =>
            {
                // Answers the dialogs as the user would: Yes to the prompt, Correspondence in the
                // browse dialog, OK in the link dialog; anything left after 10 s is cancelled.
                var answer = new Timer { Interval = 200 };
                answer.Tick += (s, e) =>
                {
                    Form form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f.Modal);
                    var tree = form?.Controls.Find("treeLocations", true).FirstOrDefault() as TreeView;
                    if (form == null)
                        return;
                    if (++ticks > 50)
                        form.DialogResult = DialogResult.Cancel;
                    else if (!prompted)
                    {
                        prompted = true;
                        form.Controls.OfType<Button>().First(b => b.Text.Replace("&", "") == "Yes").PerformClick();
                    }
                    else if (tree != null)
                    {
                        TreeNode node = tree.Nodes[0];
                        foreach (string step in new[] { "Acme Corp - Contract Review", "Correspondence" })
                        {
                            node.Expand();
                            node = node.Nodes.Cast<TreeNode>().First(n => n.Text == step);
                        }
                        tree.SelectedNode = node;
                        form.DialogResult = DialogResult.OK;
                    }
                    else
                        (form.AcceptButton as Button)?.PerformClick();
                };
                answer.Start();
                // The explorer's FolderAdd handler, right after an Activate (ExplorerWrapper_Activate).
                added = outlook.Session.GetDefaultFolder(OlDefaultFolders.olFolderInbox).Folders.Add("Cases " + Guid.NewGuid().ToString("N"));
                GlobalFunctions.s_lastExplorerActivateTick = DateTime.Now.Ticks;
                GlobalFunctions.DoAfolderAddEvent(added);
                answer.Stop();
            });

            Assert.True(prompted);
            Assert.Contains(ServerStore.Instance.GetFilingFolders("jsmith", "ACTIVE"), f => f.FolderEntryId == added.EntryID && f.FolderId == "2");
        }
    }
}
