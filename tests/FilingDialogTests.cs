using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Tools;
using Microsoft.Win32;
using pelveVioEMMCommon;
using Xunit;
using Application = System.Windows.Forms.Application;
using Exception = System.Exception;
using Timer = System.Windows.Forms.Timer;

namespace teldeRa.Tests
{
    /// <summary>
    /// The Browse-and-File dialog as the user sees it and as a calling program drives it.
    /// </summary>
    public class FilingDialogTests
    {
        private const string View = @"SOFTWARE\daldaTia\Work\10.0\EMM\WorkspaceView";

        public FilingDialogTests()
        {
            TestEnvironment.Ensure();
        }

        /// <summary>
        /// Opens Browse and File on a selected mail once per step, as the explorer's toolbar does
        /// (the dialog shown through FilingHelper), with the automation object a calling program
        /// gets; each step acts on the open dialog, which is then cancelled unless the step closed
        /// it. The dialog settings the steps change are put back afterwards.
        /// </summary>
        private static void InBrowseAndFile(params Action<FilingLocationsDialog, IEMMAutomation>[] steps)
        {
            bool multiSelection = Preferences.FilingLocationsDialog.EnableMultiSelection;
            bool clientMatter = Preferences.FilingLocationsDialog.EnableClientMatterDropDown;
            Ui.Run(() =>
            {
                var outlook = new ApplicationClass("Jane Smith", "jsmith@example.com", "Jane Smith");
                OutlookApplication.Initialize(outlook);
                MAPISession.Initialize(outlook);
                if (RibbonExplorer.Instance == null) new RibbonExplorer();
                if (Globals.SuggestionDB == null) Globals.SuggestionDB = new iwovEFSWrapper();
                ConnectionMgr.Login();
                var automation = (MyThisAddIn)new ThisAddIn(outlook, new CustomTaskPaneCollectionClass(() => outlook.ActiveWindow())).RequestComAddInAutomationService();
                var emm = (IEMMAutomation)automation.EMMAutomationObject;
                var mail = (MailItemClass)outlook.Session.GetDefaultFolder(OlDefaultFolders.olFolderInbox).Items.Add(OlItemType.olMailItem);
                mail.Subject = "Dialog test " + Guid.NewGuid().ToString("N");
                mail.Sent = true;
                mail.Save();
                Explorer explorer = outlook.ActiveExplorer();
                explorer.AddToSelection(mail);
                try
                {
                    foreach (var step in steps)
                    {
                        Exception failure = null;
                        bool ran = false;
                        var timer = new Timer { Interval = 200 };
                        timer.Tick += (s, e) =>
                        {
                            FilingLocationsDialog dialog = Application.OpenForms.OfType<FilingLocationsDialog>().FirstOrDefault(f => f.Visible);
                            if (dialog == null)
                                return;
                            timer.Stop();
                            ran = true;
                            try { step(dialog, emm); }
                            catch (Exception ex) { failure = ex; }
                            if (dialog.DialogResult == DialogResult.None)
                                emm.Cancel();
                        };
                        timer.Start();
                        using (var dialog = new FilingLocationsDialog(ExplorerWrapper.GetCurrentSelectedItem(explorer), true, 1))
                            new FilingHelper(dialog, FilingDialogModes.FilingDialog, explorer).Execute();
                        timer.Dispose();
                        Assert.True(ran, "the Browse-and-File dialog did not open");
                        if (failure != null)
                            throw new Exception(failure.Message, failure);
                    }
                }
                finally
                {
                    Preferences.FilingLocationsDialog.EnableMultiSelection = multiSelection;
                    Preferences.FilingLocationsDialog.EnableClientMatterDropDown = clientMatter;
                }
            });
        }

        private static T Find<T>(Control form, string name) where T : class
        {
            return form.Controls.Find(name, true).FirstOrDefault() as T;
        }

        // Searches for the Globex workspace and waits for its node.
        private static IWorkspaceLocationsNode SearchGlobex(FilingLocationsDialog dialog, IEMMAutomation emm)
        {
            var tree = Find<IWorkspaceLocationsUserControl>(dialog, "advTreeWorkSpaceLocations");
            emm.RunWorkspaceSearch("Globex", "ACTIVE");
            Assert.True(Ui.WaitFor(() => tree.Nodes.ToArray().Any(n => n.Text == "Globex - Litigation")), "Globex not found");
            return tree.Nodes.ToArray().First(n => n.Text == "Globex - Litigation");
        }

        /// <summary>
        /// A location found by a search and added to the lower list (multi-selection on, Enter on the
        /// node), and one handed in by a calling program (pre-selected), show each profile value
        /// under its own column.
        /// </summary>
        [Fact]
        public void ChosenLocationsShowEachValueUnderItsColumn()
        {
            string[] columns = null;
            string[][] rows = null;
            InBrowseAndFile((dialog, emm) =>
            {
                var list = Find<ListView>(dialog, "lvSelectedItems");
                var tree = Find<IWorkspaceLocationsUserControl>(dialog, "advTreeWorkSpaceLocations");
                IWorkspaceLocationsNode globex = SearchGlobex(dialog, emm);
                Find<CheckBox>(dialog, "checkboxMultiSelectionDisabled").Checked = true;
                tree.SelectedNode = globex;
                typeof(Control).GetMethod("OnKeyUp", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(Find<Control>(dialog, "advTree"), new object[] { new KeyEventArgs(Keys.Return) });
                Assert.True(Ui.WaitFor(() => list.Items.Count == 1), "the searched location was not added");
                dialog.FormClosing += (s, e) =>
                {
                    columns = list.Columns.Cast<ColumnHeader>().Select(c => c.Tag?.ToString()).ToArray();
                    rows = list.Items.Cast<ListViewItem>().Select(r => r.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(c => c.Text).ToArray()).ToArray();
                };
                emm.SendFileWithDestination("ACTIVE!2");
            });

            // Each row: the location, then one cell per column (the columns may have been changed
            // by the user; the default ones are these three).
            var expected = new[]
            {
                new Dictionary<string, string> { ["Custom1"] = "1002", ["Custom2"] = "007", ["Description"] = "Emails" },
                new Dictionary<string, string> { ["Custom1"] = "1001", ["Custom2"] = "001", ["Description"] = "Correspondence" }
            };
            Assert.Equal(2, rows.Length);
            Assert.Contains("Custom1", columns);
            for (int i = 0; i < 2; i++)
            {
                Assert.Equal(columns.Length, rows[i].Length);
                for (int c = 1; c < columns.Length; c++)
                {
                    if (expected[i].ContainsKey(columns[c]))
                        Assert.Equal(expected[i][columns[c]], rows[i][c]);
                }
            }
        }

        /// <summary>
        /// A workspace opened in the locations tree names each of its folders, the tab folder too.
        /// </summary>
        [Fact]
        public void TabFoldersAreNamedInTheTree()
        {
            string[] names = null;
            InBrowseAndFile((dialog, emm) =>
            {
                IWorkspaceLocationsNode globex = SearchGlobex(dialog, emm);
                globex.Expand();
                Ui.WaitFor(() => globex.Nodes.Count > 0);
                names = globex.Nodes.ToArray().Select(n => n.Text).ToArray();
            });

            Assert.Equal(new[] { "Acme correspondence", "Emails", "Pleadings" }, names.OrderBy(n => n));
        }

        /// <summary>
        /// The client/matter panel left open stays open in the next dialog, with the locations tree
        /// filling its pane; closed again, the next dialog opens without it.
        /// </summary>
        [Fact]
        public void TheClientMatterPanelOpensAsItWasLeft()
        {
            var seen = new List<string>();
            Action<FilingLocationsDialog, IEMMAutomation> look = (dialog, emm) =>
            {
                Control tree = Find<IWorkspaceLocationsUserControl>(dialog, "advTreeWorkSpaceLocations").AsControl();
                seen.Add(Find<GroupBox>(dialog, "grpClientMatter").Visible + " " + (tree.Width > 100 && tree.Height > 100));
            };
            Action<FilingLocationsDialog, IEMMAutomation> toggle = (dialog, emm) => Find<Button>(dialog, "buttonShowHideClientMatter").PerformClick();
            InBrowseAndFile(look + toggle, look + toggle, look);

            Assert.Equal(new[] { "False True", "True True", "False True" }, seen);
        }

        /// <summary>
        /// A calling program gets the Browse-and-File dialog's events, adds, removes and moves
        /// columns of the open dialog; the columns end in the order asked, and once the dialog is
        /// closed it no longer answers.
        /// </summary>
        [Fact]
        public void ACallerArrangesTheColumnsAndTheClosedDialogNoLongerAnswers()
        {
            DeleteStoredColumns();
            HostRun run;
            try
            {
                run = HostRun.Start("select 1", "call EMMUIAutomation ShowBrowseAndFile", "call EMMAutomation RunWorkspaceSearch Globex ACTIVE",
                                    "call EMMAutomation AddColumn 5", "call EMMAutomation RemoveColumn 3", "call EMMAutomation MoveColumn 2 1",
                                    "call EMMAutomation GetResultsTable", "call EMMAutomation Cancel", "call EMMAutomation GetResultList");
            }
            finally
            {
                DeleteStoredColumns();
            }

            int start = run.Output.IndexOf("<WorkspaceLocations>");
            int end = run.Output.IndexOf("</WorkspaceLocations>");
            Assert.True(start >= 0 && end > start, run.Output);
            XElement table = XElement.Parse(run.Output.Substring(start, end - start + "</WorkspaceLocations>".Length));
            Assert.Equal(new[] { "Custom2", "Custom1", "Author" },
                table.Element("Columns").Elements("Column").OrderBy(c => (int)c.Attribute("DisplayIndex")).Skip(1).Select(c => (string)c.Attribute("Text")));
            Assert.Equal("=>", run.Output.Split('\n').Select(l => l.Trim()).Last(l => l.StartsWith("=>")));
            Assert.Contains("event OnOpenBrowseAndFileDialog", run.Output);
            Assert.Contains("event OnCloseBrowseAndFileDialog", run.Output);
        }

        // The columns a closed dialog stores are kept in the registry, which outlives the run.
        private static void DeleteStoredColumns()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(View, true))
            {
                key?.DeleteValue("Columns", false);
                key?.DeleteValue("ColumnWidths", false);
            }
        }
    }
}
