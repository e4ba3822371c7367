using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using pelveVioEMMCommon;
using Xunit;

namespace teldeRa.Tests
{
    /// <summary>
    /// Through the host example: Send and File and the server's filer of sent mail, secure send,
    /// suggestions in the explorer and in message windows, the offer to link a new folder, and the
    /// marks on filed items.
    /// </summary>
    public class OutlookEventTests
    {
        public OutlookEventTests()
        {
            TestEnvironment.Ensure();
        }

        /// <summary>
        /// With Send and File asked for on every send, the dialog tags the mail for the chosen
        /// folder; the second mail to the same person gets that folder as its suggestion; the
        /// server's filer files both sent mails when the add-in asks for it.
        /// </summary>
        [Fact]
        public void SentAndFiledMailsAreFiledByTheServer()
        {
            HostRun run = new HostRun().With("ForceFileOnSend=1").Again("send anna.berg@client.example|Harbour invoice|Hello",
                "call EMMAutomation SendFileWithDestination ACTIVE!3",
                "send anna.berg@client.example|Harbour invoice 2|Hello again", "call EMMAutomation SendFile",
                "call EMMUIAutomation RunInboxAndSentItemsFiler");

            Assert.True(run.HasDocument("ACTIVE!3", "[Work:ACTIVE!3] Harbour invoice"), run.ServerStore);
            Assert.True(run.HasDocument("ACTIVE!3", "[Work:ACTIVE!3] Harbour invoice 2"), run.ServerStore);
        }

        /// <summary>
        /// With secure send on in a message window, the send is held back until the message carries
        /// share links; a server document inserted then comes as a share link, and the message goes
        /// out.
        /// </summary>
        [Fact]
        public void SecureSendHoldsTheMailUntilItCarriesShareLinks()
        {
            HostRun run = new HostRun().With("EnableSendSecureMessage=1").Again("select 1",
                "call EMMUIAutomation RightClick_FileSelectedEmails ACTIVE!3",
                "compose client@acme.example|Secret terms|See the terms", "press Secure Send", "send",
                "click idInsert", "keys Insert document: Down", "press OK", "send", "folder Sent Items", "list");

            Assert.Contains("CreateSecureMessage: secure send without share links", run.Log);
            Assert.Contains("1\tIPM.Note\tSecret terms", run.Output);
        }

        /// <summary>
        /// A mail filed from the explorer enters the suggestion history once, and the next mail of
        /// its sender is suggested the same folder.
        /// </summary>
        [Fact]
        public void MailFiledFromTheExplorerFeedsTheSuggestions()
        {
            HostRun run = HostRun.Start("select 1", "call EMMUIAutomation RightClick_FileSelectedEmails ACTIVE!3",
                "select 3", "call EMMAutomation GetSuggestedLocations");

            Assert.Contains("=> <locations><location><moniker>ACTIVE!3</moniker>", run.Output);
            Assert.Single(JObject.Parse(run.SuggestionDb)["History"]);
        }

        /// <summary>
        /// A mail opened in its own window gets the toolbar, which suggests a location.
        /// </summary>
        [Fact]
        public void AMessageWindowSuggestsALocation()
        {
            HostRun run = new HostRun().With("ForceFileOnSend=1").Again("send anna.berg@client.example|Harbour invoice|Hello",
                "call EMMAutomation SendFileWithDestination ACTIVE!3", "open 3", "call EMMAutomation GetSuggestedLocationsForCurrentMessageWindow");

            Assert.Contains("=> <locations><location><moniker>ACTIVE!3</moniker>", run.Output);
        }

        /// <summary>
        /// A new folder is offered for linking; Yes, a server folder chosen in the browse dialog and
        /// OK in the link dialog link it.
        /// </summary>
        [Fact]
        public void ANewFolderIsOfferedForLinking()
        {
            HostRun run = HostRun.Start("mkfolder Inbox/Matters", "press Yes", "keys Browse for location: Right", "keys Browse for location: Down Right", "keys Browse for location: Down", "press OK", "press OK", "folders");

            Assert.Contains(JObject.Parse(run.ServerStore)["FilingFolders"], f => (string)f["FolderEntryId"] == run.EntryIdOf("Inbox/Matters [Work]") && (string)f["FolderId"] == "2");
            Assert.True(Directory.Exists(Path.Combine(run.Mailbox, "Matters")));
        }

        /// <summary>
        /// A mail filed with "delete after filing" gets the filed class and is moved to Deleted
        /// Items.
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
    }
}
