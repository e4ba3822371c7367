using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using pelveVioEMMCommon;
using Xunit;

namespace teldeRa.Tests
{
    /// <summary>
    /// Filing done for the add-in: the server's sent-items filer (jobs 10 and 32), and the
    /// suggestion history fed by filing from the explorer (jobs 12, 18-20).
    /// </summary>
    public class ServerFilingTests
    {
        public ServerFilingTests()
        {
            TestEnvironment.Ensure();
        }

        /// <summary>
        /// The host run with Send and File asked for on every send (ForceFileOnSend=1).
        /// </summary>
        private static HostRun StartWithFileOnSend(params string[] commands)
        {
            string settings = Path.Combine(Directory.CreateDirectory(TestEnvironment.Folder).FullName, "serverfiling.settings");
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

        private static bool HasDocument(HostRun run, string folderId, string name)
        {
            return JObject.Parse(run.ServerStore)["Documents"].Any(d => (string)d["FolderId"] == folderId && (string)d["Name"] == name);
        }

        /// <summary>
        /// Jobs 10 and 32: the Send-and-File dialog adds the suggested location of the second mail
        /// to the same person, and the server's filer files both sent mails into that folder when
        /// the add-in asks for the inbox and sent-items filer.
        /// </summary>
        [Fact]
        public void SentAndFiledMailsAreFiledByTheServer()
        {
            HostRun run = StartWithFileOnSend("send anna.berg@client.example|Harbour invoice|Hello",
                "call EMMAutomation SendFileWithDestination ACTIVE!3",
                "send anna.berg@client.example|Harbour invoice 2|Hello again", "call EMMAutomation SendFile",
                "call EMMUIAutomation RunInboxAndSentItemsFiler");

            Assert.True(HasDocument(run, "ACTIVE!3", "[Work:ACTIVE!3] Harbour invoice"), run.ServerStore);
            Assert.True(HasDocument(run, "ACTIVE!3", "[Work:ACTIVE!3] Harbour invoice 2"), run.ServerStore);
        }

        /// <summary>
        /// Jobs 12 and 20: a mail filed from the explorer enters the suggestion history once, and
        /// the next mail of its sender is suggested the same folder.
        /// </summary>
        [Fact]
        public void MailFiledFromTheExplorerFeedsTheSuggestions()
        {
            HostRun run = HostRun.Start("select 1", "call EMMUIAutomation RightClick_FileSelectedEmails ACTIVE!3",
                "select 3", "call EMMAutomation GetSuggestedLocations");

            Assert.Contains("=> <locations><location><moniker>ACTIVE!3</moniker>", run.Output);
            JObject db = JObject.Parse(File.ReadAllText(Path.Combine(run.Folder, "suggestions", "SuggestionDB.json")));
            Assert.Single(db["History"]);
        }
    }
}
