using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using daldaTia.Work.Tools;
using FakeServer;
using Microsoft.Office.Interop.Outlook;
using pelveVioEMMCommon;
using Xunit;

namespace teldeRa.Tests
{
    /// <summary>
    /// Jobs 28-42: folder jobs run here (dialogs pressed by Drive), the rest in the host.
    /// </summary>
    public class JobsDTests
    {
        private const string Mapi = "http://schemas.microsoft.com/mapi/string/{00020329-0000-0000-C000-000000000046}/";

        public JobsDTests()
        {
            TestEnvironment.Ensure();
        }

        private static ApplicationClass NewOutlook()
        {
            var outlook = new ApplicationClass("Jane Smith", "jsmith@example.com", "Jane Smith");
            OutlookApplication.Initialize(outlook);
            MAPISession.Initialize(outlook);
            if (RibbonExplorer.Instance == null) new RibbonExplorer();
            if (Globals.SuggestionDB == null) Globals.SuggestionDB = new iwovEFSWrapper();
            ConnectionMgr.Login();
            return outlook;
        }

        private static Folder NewFolder(ApplicationClass outlook, int mails = 0)
        {
            var folder = (Folder)outlook.Session.GetDefaultFolder(OlDefaultFolders.olFolderInbox).Folders.Add("Cases " + Guid.NewGuid().ToString("N").Substring(0, 8));
            for (int i = 0; i < mails; i++)
                ((MailItemClass)folder.Items.Add(OlItemType.olMailItem)).Save();
            return folder;
        }

        // Acts on this thread's modal dialogs as they come up, one step each (form name or caption); an
        // unexpected dialog is closed after 3 s; stops when done and no dialog is open.
        internal static void Drive(params Tuple<string, Action<Form>>[] steps)
        {
            var queue = new Queue<Tuple<string, Action<Form>>>(steps);
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            int misses = 0;
            timer.Tick += (s, e) =>
            {
                Form top = System.Windows.Forms.Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f.Modal);
                if (top == null && queue.Count == 0)
                    timer.Stop();
                else if (top != null && queue.Count > 0 && (top.Name == queue.Peek().Item1 || top.Text == queue.Peek().Item1))
                    top.BeginInvoke(queue.Dequeue().Item2, top);
                else if (top != null && ++misses > 30)
                    top.Close();
            };
            timer.Start();
        }

        internal static Tuple<string, Action<Form>> Step(string form, Action<Form> act) => Tuple.Create(form, act);

        internal static Action<Form> Press(string button) => f => ((Button)f.Controls.Find(button, true)[0]).PerformClick();

        // Picks a server folder in the browse dialog, opening the tree along the ids.
        private static Action<Form> Pick(params string[] path) => f =>
        {
            var tree = (TreeView)f.Controls.Find("treeLocations", true)[0];
            TreeNode node = null;
            foreach (string id in path)
            {
                node = (node?.Nodes ?? tree.Nodes).Find(id, false)[0];
                node.Expand();
            }
            tree.SelectedNode = node;
            Press("buttonOK")(f);
        };

        private static StoreFilingFolder LinkOf(Folder f) => ServerStore.Instance.GetFilingFolders("jsmith", null).SingleOrDefault(l => l.FolderEntryId == f.EntryID);

        private static void Link(Folder folder, string workspace, string target)
        {
            Drive(Step("EMMFilingFolderDialog", Press("btnBrowse")), Step("Browse for location", Pick("ACTIVE", workspace, target)),
                  Step("EMMFilingFolderDialog", Press("btnOK")));
            new EMMUIAutomation().CreateLinkFolder(folder.EntryID);
        }

        // Job 28: link dialog, Browse, OK: server, suggestion db and folder name show the link.
        [Fact]
        public void CreateLinkFolderLinksIt() => Ui.Run(() =>
        {
            Folder folder = NewFolder(NewOutlook());
            Link(folder, "ACTIVE!1", "ACTIVE!2");
            Assert.Equal("2", LinkOf(folder)?.FolderId);
            Assert.EndsWith(ConfigFileReader.FolderSuffix, folder.Name);
            Assert.Contains(Globals.SuggestionDB.GetLinkFolders("ACTIVE"), l => l.m_strFolderEntryID == folder.EntryID);
        });

        // Job 29: editing a link with "file as private" on rewrites it so.
        [Fact]
        public void EditLinkedFolderRewritesIt() => Ui.Run(() =>
        {
            Folder folder = NewFolder(NewOutlook());
            Link(folder, "ACTIVE!4", "ACTIVE!5");
            Drive(Step("EMMFilingFolderDialog", f => { ((CheckBox)f.Controls.Find("chkPrivate", true)[0]).Checked = true; Press("btnOK")(f); }));
            new EMMUIAutomation().OnEditLinkedFolder(folder.EntryID);
            Assert.Equal("5", LinkOf(folder)?.FolderId);
            Assert.Contains("profile-shareaccess=private", LinkOf(folder).OtherProperties);
        });

        // Job 30: Yes in the remove dialog deletes the link and restores the name.
        [Fact]
        public void RemoveLinkFolderRemovesIt() => Ui.Run(() =>
        {
            Folder folder = NewFolder(NewOutlook());
            string name = folder.Name;
            Link(folder, "ACTIVE!1", "ACTIVE!3");
            Drive(Step("DeleteFolderLinkDialog", Press("btnYes")));
            new EMMUIAutomation().RemoveLinkFolder(folder.EntryID);
            Assert.Null(LinkOf(folder));
            Assert.Equal(name, folder.Name);
        });

        // Job 31: the offline filer files a copied folder's mails and keeps them; a moved folder's mails are filed and the folder goes.
        [Fact]
        public void CopyKeepsAndMoveRemovesTheFolder() => Ui.Run(() =>
        {
            ApplicationClass outlook = NewOutlook();
            Folder copied = NewFolder(outlook, 2), moved = NewFolder(outlook, 2);
            int before = ServerStore.Instance.GetDocuments("ACTIVE!3").Count;
            Func<bool> done = () => ((daldaTia.IWInterfaces.IWThread)Ui.Field(typeof(OfflineFilingHandler), "s_bgOfflineThread")).ThreadState.HasFlag(System.Threading.ThreadState.Stopped);
            Drive(Step("Browse for location", Pick("ACTIVE", "ACTIVE!1", "ACTIVE!3")));
            new EMMUIAutomation().OnCopyFolder(copied.EntryID);
            Assert.True(Ui.WaitFor(done), "copy not run");
            Drive(Step("Browse for location", Pick("ACTIVE", "ACTIVE!1", "ACTIVE!3")));
            new EMMUIAutomation().OnMoveFolder(moved.EntryID);
            Assert.True(Ui.WaitFor(done), "move not run");
            Assert.Equal(before + 4, ServerStore.Instance.GetDocuments("ACTIVE!3").Count);
            Assert.Equal(2, copied.Items.Count);
            var inbox = outlook.Session.GetDefaultFolder(OlDefaultFolders.olFolderInbox).Folders.Cast<Folder>().Select(f => f.EntryID).ToList();
            Assert.Contains(copied.EntryID, inbox);
            Assert.DoesNotContain(moved.EntryID, inbox);
        });

        // Job 32: a retry flags a failed sent-items mail and asks for the inbox/sent filer.
        [Fact]
        public void RetryFilingRequeuesFailedMails() => Ui.Run(() =>
        {
            Folder folder = NewFolder(NewOutlook(), 1);
            var mail = (MailItem)folder.Items[1];
            mail.MessageClass = "IPM.Note.WorkSite.Ems.Error";
            mail.PropertyAccessor.SetProperty(Mapi + "ProcessSentFiler", "TRUE");
            mail.Save();
            Func<int> requests = () => ServerStore.Instance.FilingRequests.Count(r => r.Operation.StartsWith("InboxAndSent"));
            int before = requests();
            new EMMUIAutomation().OnFolderRetryFiling(folder.EntryID);
            Assert.True(Ui.WaitFor(() => !RibbonExplorer.m_bRetryFilingIsRunning), "retry still running");
            Assert.Equal("TRUE", mail.PropertyAccessor.GetProperty(Mapi + "RetryFiling"));
            Assert.Equal(before + 1, requests());
        });

        // Job 35: the filing-locations menu lists where the selected mail was filed.
        [Fact]
        public void FilingLocationsMenuListsTheFolder() => Ui.Run(() =>
        {
            ApplicationClass outlook = NewOutlook();
            Folder folder = NewFolder(outlook, 1);
            var locations = new FilingLocations();
            locations.Add(new daldaTia.iwObjects.WFolder { ID = "ACTIVE!2", Database = "ACTIVE" });
            Assert.True(new CFilingRequest(folder, null, false).AddItemsToFilingRequest(ConnectionMgr.CurrentServer.RestService, locations));
            Explorer explorer = outlook.ActiveExplorer();
            explorer.CurrentFolder = folder;
            explorer.AddToSelection(folder.Items[1]);
            string menu = new EMMUIAutomation().GetFilingLocationsXml(explorer.Selection);
            Assert.Contains("tag =\"ACTIVE!2\"", menu);
            Assert.Contains("Acme Corp - Contract Review\\Correspondence", menu);
        });

        // A plug-in with one right-click action, counting its runs.
        public class RecordingPlugIn : IOutlookPlugIn, IOutlookUIButton
        {
            public static int Executed;
            public List<IOutlookUIButton> Buttons => new List<IOutlookUIButton> { this };
            public void OnStartup(object o) { } public void OnShutdown() { }
            public void OnAction(OutlookPlugInHost.SupportedActions a, daldaTia.iwObjects.WFormEventArgs e) { }
            public string Name => "Send to records"; public string Tooltip => Name; public System.Drawing.Icon Icon => null;
            public OutlookUIButtonType ButtonType => OutlookUIButtonType.Button; public string InsertBeforeOnMessageContextMenu => null;
            public OutlookUIButtonContext ButtonContext => OutlookUIButtonContext.MessageContextMenu;
            public bool GetEnabled(IOutlookUIContext c) => true;
            public IOutlookActionResponse Execute(IOutlookUIContext c) { Executed++; return null; }
        }

        // Job 39: a plug-in's action is on the right-click menu and runs when clicked.
        [Fact]
        public void PlugInActionOnRightClickMenuRuns()
        {
            OutlookPlugInHost.PlugInTypeNames = () => new[] { typeof(RecordingPlugIn).AssemblyQualifiedName };
            PluginLoader.LoadPlugIns();
            string xml = CustomRightClickActionHandler.GetMessageContextMenuXML();
            Assert.Contains("id=\"idCustomAction1\"", xml);
            Assert.Equal("Send to records", CustomRightClickActionHandler.GetCustomActionDisplayName("idCustomAction1"));
            CustomRightClickActionHandler.OnClickCustomAction("idCustomAction1");
            Assert.Equal(1, RecordingPlugIn.Executed);
        }

        // Job 42, and job 33's repair: set the error class, then clear the error icon.
        [Fact]
        public void SetMessageClassAndClearErrorIcons() => Ui.Run(() =>
        {
            ApplicationClass outlook = NewOutlook();
            Folder folder = NewFolder(outlook, 2);
            Explorer explorer = outlook.ActiveExplorer();
            explorer.CurrentFolder = folder;
            explorer.AddToSelection(folder.Items[2]);
            new EMMUIAutomation().SetMessageClass("IPM.Note.WorkSite.Ems.Error");
            Assert.Equal("IPM.Note.WorkSite.Ems.Error", ((MailItem)folder.Items[2]).MessageClass);
            Assert.True(ExplorerWrapper.ClearErrorIconsOnSelection(explorer.Selection));
            Assert.Equal("IPM.Note", ((MailItem)folder.Items[2]).MessageClass);
        });

        // Job 33: Show Filing Errors opens the search folder of failed mails.
        [Fact]
        public void ShowFilingErrorsOpensTheSearchFolder()
        {
            HostRun run = HostRun.Start("select 2", "call EMMUIAutomation SetMessageClass IPM.Note.WorkSite.Ems.Error",
                                        "call EMMUIAutomation ShowFilingErrors", "list");
            string listing = run.Output.Substring(run.Output.LastIndexOf("ok call"));
            Assert.Contains("1\tIPM.Note.WorkSite.Ems.Error\tHearing date moved to January", listing);
            Assert.DoesNotContain("Lunch", listing);
        }

        // Job 34: Show Filing Details of a filed (and kept) mail returns its server properties.
        [Fact]
        public void ShowFilingDetailsReturnsProperties()
        {
            Preferences.FilingOptions.DeleteOptionChecked = false;
            HostRun run = HostRun.Start("select 1", "call EMMUIAutomation FileSelectedEmailToFolder ACTIVE!3",
                                        "call EMMUIAutomation ShowFilingDetails");
            Assert.Contains("\"filing_location\": \"Acme Corp - Contract Review\\\\Drafts\"", run.Output);
            Assert.Contains("\"sender\": \"anna.berg@client.example\"", run.Output);
        }

        // Job 36: the work pane opens docked at the file picker, then floats.
        [Fact]
        public void WorkPaneOpensDockedThenFloats()
        {
            HostRun run = HostRun.Start("call EMMUIAutomation ShowDaldaTiaWork", "call EMMUIAutomation GetWorkPaneURL",
                                        "call EMMUIAutomation UnDockDaldaTiaWork", "call EMMUIAutomation WorkPaneState");
            Assert.Contains("=> http://dms.local/work/web/dialogs/file-picker/?mode=emm", run.Output);
            Assert.StartsWith("=> 2", run.Output.Substring(run.Output.LastIndexOf("=> ")));
        }

        // Job 37: filing refreshes the open work pane's view of that folder.
        [Fact]
        public void FilingRefreshesTheWorkPane()
        {
            HostRun run = HostRun.Start("call EMMUIAutomation ShowDaldaTiaWork", "select 1",
                                        "call EMMUIAutomation FileSelectedEmailToFolder ACTIVE!3");
            Assert.Contains("RefreshFolderContent: ACTIVE!3", run.Log);
        }

        // Job 40: Change View opens the work pane docked, then floats it.
        [Fact]
        public void ChangeViewOpensThenFloats()
        {
            HostRun run = HostRun.Start("call EMMUIAutomation ChangeDaldaTiaView", "call EMMUIAutomation WorkPaneState",
                                        "call EMMUIAutomation ChangeDaldaTiaView", "call EMMUIAutomation WorkPaneState");
            Assert.Equal(new[] { "=> 1", "=> 2" }, run.Output.Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith("=> ") && l.Length == 4));
        }

        // Job 41: a caller searches in the open filing dialog (reading results after) and files.
        [Fact]
        public void AutomationDrivesTheFilingDialog()
        {
            HostRun run = HostRun.Start("select 1", "call EMMUIAutomation ShowBrowseAndFile",
                                        "call EMMAutomation RunFolderSearch Correspondence ACTIVE", "call EMMAutomation GetResultList",
                                        "call EMMAutomation SendFileWithDestination ACTIVE!2");
            Assert.Contains("Acme Corp - Contract Review\\Correspondence", run.Output);
            Assert.Contains("\"FolderId\": \"ACTIVE!2\"", run.ServerStore);
        }
    }
}
