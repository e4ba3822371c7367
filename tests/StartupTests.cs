using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using FakeServer;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Tools;
using Newtonsoft.Json.Linq;
using pelveVioEMMCommon;
using Xunit;
using Exception = System.Exception;

namespace teldeRa.Tests
{
    /// <summary>
    /// Runs a body on its own STA thread with a WinForms synchronization context, as Outlook's UI
    /// thread is, and pumps messages while waiting for a condition.
    /// </summary>
    internal static class Ui
    {
        public static void Run(Action body)
        {
            Exception failure = null;
            var thread = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                // Mono's WinForms context posts through one control, made by the first thread that
                // used it (an earlier test's): this thread makes it anew, as Outlook's UI thread has it.
                var invokeControl = new Control();
                invokeControl.CreateControl();
                typeof(WindowsFormsSynchronizationContext).GetField("invoke_control", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, invokeControl);
                try { body(); }
                catch (Exception ex) { failure = ex; }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            if (failure != null)
                throw new TargetInvocationException(failure.Message, failure);
        }

        /// <summary>
        /// Polls (pumping messages) until the condition holds or the time is up; returns the last result.
        /// </summary>
        public static bool WaitFor(Func<bool> condition, int milliseconds = 5000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (!condition())
            {
                if (DateTime.Now > end)
                    return false;
                if (SynchronizationContext.Current is WindowsFormsSynchronizationContext)
                    System.Windows.Forms.Application.DoEvents();
                Thread.Sleep(20);
            }
            return true;
        }

        public static object Field(Type type, string name)
        {
            return type.GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        }
    }

    public class StartupTests
    {
        public StartupTests()
        {
            TestEnvironment.Ensure();
        }

        /// <summary>
        /// Outlook starts the add-in as the host does, a selected mail is filed through the
        /// automation object, then Outlook quits.
        /// </summary>
        [Fact]
        public void StartsAsOutlookStartsItFilesThroughAutomationAndShutsDownCleanly()
        {
            Ui.Run(() =>
            {
                var outlook = new ApplicationClass("Jane Smith", "jsmith@example.com", "Jane Smith");
                var inbox = (Folder)outlook.Session.GetDefaultFolder(OlDefaultFolders.olFolderInbox);
                var mail = (MailItemClass)inbox.Items.Add(OlItemType.olMailItem);
                mail.Subject = "Startup test " + Guid.NewGuid().ToString("N");
                mail.SenderEmailAddress = "anna.berg@client.example";
                mail.Sent = true;
                mail.Save();

                // As the host (and VSTO) does: ribbon, automation object, then Startup.
                var panes = new CustomTaskPaneCollectionClass(() => outlook.ActiveWindow());
                var addIn = new ThisAddIn(outlook, panes);
                addIn.CreateRibbonExtensibilityObject();
                var automation = (MyThisAddIn)addIn.RequestComAddInAutomationService();
                addIn.Startup();
                try
                {
                    // The explorer is wrapped and has its filing toolbar pane.
                    Explorer explorer = outlook.ActiveExplorer();
                    ExplorerWrapper wrapper = ActiveExplorers.GetExplorerWrapper(explorer);
                    Assert.NotNull(wrapper);
                    Assert.Same(wrapper, ActiveExplorers.CurrentExplorerWrapper);
                    CustomTaskPane pane = Assert.Single(panes, p => p.Control is EmmTaskPaneUserControl);
                    Assert.Same(explorer, pane.Window);
                    Assert.Same(wrapper.UserControl, pane.Control);

                    // The suggestion database is open for the mailbox owner.
                    Assert.NotNull(Globals.SuggestionDB);
                    string db = Path.Combine(TestEnvironment.Folder, "suggestions", "SuggestionDB.json");
                    Assert.True(File.Exists(db), db);
                    Assert.Equal("jsmith@example.com", (string)JObject.Parse(File.ReadAllText(db))["OwnerAddress"]);

                    // The automation object answers.
                    Assert.StartsWith("<locations>", ((IEMMAutomation)automation.EMMAutomationObject).GetRecentLocations());

                    // LoginOnStartup=1 in the settings: the user gets logged in; the suggestion
                    // worker runs.
                    Assert.True(Ui.WaitFor(ConnectionMgr.IsCurrentServerConnected), "not logged in after start-up");
                    Assert.True(SuggestionThread()?.IsAlive, "suggestion thread not running");

                    // The selected mail filed to a server folder through EMMUIAutomation.
                    explorer.AddToSelection(mail);
                    ((IEMMUIAutomation)automation.EMMUIAutomationObject).FileSelectedEmailToFolder("ACTIVE!3");
                    Assert.True(Ui.WaitFor(() => ServerStore.Instance.GetDocuments("ACTIVE!3").Any(d => d.Name == mail.Subject)),
                        "the selected mail was not filed to ACTIVE!3");
                }
                catch
                {
                    outlook.Quit();
                    addIn.Shutdown();
                    throw;
                }

                // Outlook quits, then VSTO calls Shutdown.
                DateTime quitAt = DateTime.Now.AddSeconds(-1);
                outlook.Quit();
                addIn.Shutdown();

                Assert.Equal(0, ActiveExplorers.Count);
                Assert.False(ConnectionMgr.IsCurrentServerConnected(), "still logged in");
                Assert.Null(MAPISession.MXSession);
                Assert.True(SuggestionThread().Join(3000), "suggestion thread still running");
                var offlineTimer = (TimerPlus)Ui.Field(typeof(OfflineFilingHandler), "m_oEMailFilingTimer");
                Assert.False(offlineTimer.Enabled, "offline filing timer still running");
                string stored = RegistryHandler.GetStringValue(GlobalFunctions.CU_EMM, "LastShutdownTime", "");
                Assert.True(DateTime.TryParse(stored, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime shutdownAt), "LastShutdownTime: '" + stored + "'");
                Assert.InRange(shutdownAt, quitAt, DateTime.Now.AddSeconds(1));
            });
        }

        private static Thread SuggestionThread()
        {
            return (Thread)Ui.Field(typeof(BackgroundSuggestionThread), "s_bgsThread");
        }
    }
}
