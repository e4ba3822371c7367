/*
 * Exercises registry-backed settings in the current user's hive: default reads, the
 * recent-searches list, the print and folder-sort preferences, pane state, and the stored grid
 * columns. Construction runs TestEnvironment.Ensure and then Clean. Dispose cleans again and
 * restores the two ConfigFileReader statics that tests overwrite. Each test therefore starts with
 * its values missing and leaves none behind. Clean removes the whole test subkey, but under the
 * shared Config, view, cache, toolbar and pane-status keys it deletes only the named values, so
 * other values there stay.
 */
using System;
using System.Linq;
using daldaTia.APP;
using Microsoft.Win32;
using pelveVioEMMCommon;
using teldeRa;
using Xunit;
using WSProfileAttributeID = daldaTia.IWInterfaces.WSProfileAttributeID;

namespace teldeRa.Tests
{
    /// <summary>Registry-backed rules: RegistryHandler, Preferences and the stored grid columns.</summary>
    public class RegistryRulesTests : IDisposable
    {
        /// <summary>
        /// TestKey is the only key Clean deletes as a whole tree; the other keys below hold add-in
        /// settings, so only the values these tests write are removed from them.
        /// </summary>
        private const string TestKey = @"SOFTWARE\daldaTia\Work\10.0\EMM\Tests";
        private const string Config = @"SOFTWARE\daldaTia\Work\10.0\EMM\Config";
        private const string View = @"SOFTWARE\daldaTia\Work\10.0\EMM\WorkspaceView";
        private const string UiCache = @"Software\daldaTia\Work\10.0\EMM\Cache\UI";
        /// <summary>
        /// Clean deletes the TestsRecent value under this key, the name the recent-searches test
        /// passes to WriteToMultiString and ReadRecentSearches.
        /// </summary>
        private const string Toolbar = RegistryHandler.HKCU_EMM + "FilingToolbar";
        /// <summary>
        /// Used as the window title and as the value name under both pane-status keys, so Clean can
        /// remove exactly what the pane test stored.
        /// </summary>
        private const string Title = "Tests - Inbox";
        /// <summary>
        /// Captured at construction so Dispose can restore the statics that the filing-option and
        /// recent-search tests assign.
        /// </summary>
        private readonly int m_filingOptions = ConfigFileReader.FilingToolBarDefaultFilingOptions;
        private readonly int m_maxRecent = ConfigFileReader.MaxRecentSearches;

        public RegistryRulesTests()
        {
            // The call forces TestEnvironment's static constructor to run, which sets the
            // directory variables before any code under test first reads them.
            TestEnvironment.Ensure();
            // Cleaning before the test as well means values left by an aborted earlier run cannot
            // change the defaults a test expects.
            Clean();
        }

        public void Dispose()
        {
            Clean();
            ConfigFileReader.FilingToolBarDefaultFilingOptions = m_filingOptions;
            ConfigFileReader.MaxRecentSearches = m_maxRecent;
        }

        // The Mono registry outlives the test run, so every value a test writes is removed.
        private static void Clean()
        {
            // Passing false makes a missing key a no-op instead of an exception.
            Registry.CurrentUser.DeleteSubKeyTree(TestKey, false);
            Delete(Config, "PrintOption", "FoldersSortOrder");
            Delete(View, "Columns", "ColumnWidths", "Column1Width");
            Delete(UiCache, "WorkPaneDialogWidth");
            Delete(Toolbar, "TestsRecent");
            Delete(RegistryHandler.CU_EMM_WORKPANEOPENSTATUS, Title);
            Delete(RegistryHandler.CU_EMM_TRACKERPANEOPENSTATUS, Title);
        }

        private static void Delete(string key, params string[] names)
        {
            // OpenSubKey returns null when the key does not exist; the null-conditional call then
            // skips every delete, and a using block disposes nothing for null.
            using (RegistryKey k = Registry.CurrentUser.OpenSubKey(key, true))
                foreach (string name in names)
                    k?.DeleteValue(name, false);
        }

        [Fact]
        public void AMissingKeyOrValueReadsAsTheDefault()
        {
            // Three routes to the default: a missing key under a real hive, a null hive, and a
            // string read.
            Assert.Equal(7, RegistryHandler.ReadDWORDValue(Registry.CurrentUser, TestKey, "Count", 7));
            Assert.Equal(7, RegistryHandler.ReadDWORDValue(null, TestKey, "Count", 7));
            Assert.Equal("none", RegistryHandler.GetStringValue(TestKey, "Name", "none"));
        }

        [Fact]
        public void RecentSearchesMoveToTopWithoutDuplicatesAndKeepTheConfiguredMaximum()
        {
            ConfigFileReader.MaxRecentSearches = 3;
            // A list that was never written reads as one empty string, not as an empty array.
            Assert.Equal(new[] { "" }, RegistryHandler.ReadRecentSearches("TestsRecent"));

            RegistryHandler.WriteToMultiString("TestsRecent", "Alpha");
            RegistryHandler.WriteToMultiString("TestsRecent", "beta/x/");     // trailing slash trimmed, '/' becomes '\'
            Assert.Equal(new[] { @"beta\x", "Alpha" }, RegistryHandler.ReadRecentSearches("TestsRecent"));
            RegistryHandler.WriteToMultiString("TestsRecent", "ALPHA");       // found ignoring case: moved, stored casing kept
            RegistryHandler.WriteToMultiString("TestsRecent", "");            // ignored
            Assert.Equal(new[] { "Alpha", @"beta\x" }, RegistryHandler.ReadRecentSearches("TestsRecent"));
            // Trace at the maximum of 3: after c the list is c, Alpha, beta\x; writing d drops
            // beta\x to give d, c, Alpha; moving alpha up then reorders without dropping anything.
            RegistryHandler.WriteToMultiString("TestsRecent", "c");
            RegistryHandler.WriteToMultiString("TestsRecent", "d");           // at the maximum the oldest falls off
            Assert.Equal(new[] { "d", "c", "Alpha" }, RegistryHandler.ReadRecentSearches("TestsRecent"));
            RegistryHandler.WriteToMultiString("TestsRecent", "alpha");       // last one moved up at the maximum
            Assert.Equal(new[] { "Alpha", "d", "c" }, RegistryHandler.ReadRecentSearches("TestsRecent"));
        }

        [Fact]
        public void FilingOptionIsStoredOnlyWhenItDiffersFromTheConfiguredDefault()
        {
            // With a default of 0 the print bit is clear, so an unset value reads as unchecked.
            ConfigFileReader.FilingToolBarDefaultFilingOptions = 0;
            Assert.False(Preferences.FilingOptions.PrintOptionChecked);
            Preferences.FilingOptions.PrintOptionChecked = true;
            Assert.True(Preferences.FilingOptions.PrintOptionChecked);
            // -1 is a sentinel that tells a missing value apart from a stored 0 or 1.
            Assert.Equal(1, RegistryHandler.ReadDWORDValue(Registry.CurrentUser, Config, "PrintOption", -1));
            Preferences.FilingOptions.PrintOptionChecked = false;                 // back to the default: value removed
            Assert.Equal(-1, RegistryHandler.ReadDWORDValue(Registry.CurrentUser, Config, "PrintOption", -1));

            ConfigFileReader.FilingToolBarDefaultFilingOptions = (int)FilingToolBarFilingOptions.ShouldPrintMask;
            Assert.True(Preferences.FilingOptions.PrintOptionChecked);            // default from the mask bit
            Preferences.FilingOptions.PrintOptionChecked = false;
            Assert.False(Preferences.FilingOptions.PrintOptionChecked);
            // False now differs from the mask default, so it is written as 0 rather than removed.
            Assert.Equal(0, RegistryHandler.ReadDWORDValue(Registry.CurrentUser, Config, "PrintOption", -1));
        }

        [Fact]
        public void FoldersSortOrderIsUnsetForMinusOneOrAnyOtherNumber()
        {
            // Null is the unset state, read when the value is missing.
            Assert.Null(Preferences.FilingLocationsDialog.FoldersSortOrder);
            Preferences.FilingLocationsDialog.FoldersSortOrder = true;
            Assert.True(Preferences.FilingLocationsDialog.FoldersSortOrder);
            Preferences.FilingLocationsDialog.FoldersSortOrder = false;
            Assert.False(Preferences.FilingLocationsDialog.FoldersSortOrder);
            Preferences.FilingLocationsDialog.FoldersSortOrder = null;
            // Setting null stores -1 rather than deleting the value, so the read returns -1 and
            // not the fallback 5.
            Assert.Equal(-1, RegistryHandler.ReadDWORDValue(Registry.CurrentUser, Config, "FoldersSortOrder", 5));
            Assert.Null(Preferences.FilingLocationsDialog.FoldersSortOrder);
            // A stored number the preference does not map reads back as null, just like -1.
            RegistryHandler.SetDWORDValue(Registry.CurrentUser, Config, "FoldersSortOrder", 7);
            Assert.Null(Preferences.FilingLocationsDialog.FoldersSortOrder);
        }

        [Fact]
        public void PaneStateIgnoresTooSmallSizesAndUntitledWindowsAndKeepsPanesApart()
        {
            Preferences.WorkPaneDialog.Width = 400;
            // 180 is rejected as too small and the earlier 400 stays; the test does not pin the
            // exact limit.
            Preferences.WorkPaneDialog.Width = 180;
            Assert.Equal(400, Preferences.WorkPaneDialog.Width);

            Preferences.WorkPane.StoreWorkPaneOpenStatus(Title, true);
            Assert.True(Preferences.WorkPane.GetPreviousWorkPaneOpenStatus(Title));
            // The same title under the tracker-pane key is still false, so the two pane keys do
            // not share entries.
            Assert.False(Preferences.TrackerPane.GetPreviousTrackerPaneOpenStatus(Title));
            // An empty title is not stored, so it reads back as the false default.
            Preferences.WorkPane.StoreWorkPaneOpenStatus("", true);
            Assert.False(Preferences.WorkPane.GetPreviousWorkPaneOpenStatus(""));
        }

        [Fact]
        public void StoredGridColumnsFallBackToDefaultsAndMissingWidthsBecome100()
        {
            // With no Columns value, the defaults come back with their own widths of 120, 120 and
            // 200.
            Assert.False(Preferences.WorkspaceView.IsGridColumnPreferenceSet());
            Assert.Equal(new[] { "Custom1:120", "Custom2:120", "Description:200" },
                Preferences.WorkspaceView.GridColumns.Select(c => c.AttributeID + ":" + c.Width));

            // The expected list pairs the three numeric IDs, in order, with the widths that remain
            // once "abc" is dropped, 150 and 90. "x" yields no column, and the third column, with
            // no width left, gets 100.
            RegistryHandler.SetStringValue(View, "Columns", "25,3,x,26");
            RegistryHandler.SetStringValue(View, "ColumnWidths", "150,abc,90");
            Assert.True(Preferences.WorkspaceView.IsGridColumnPreferenceSet());
            Assert.Equal(new[] { "Custom1:150", "Description:90", "Custom2:100" },
                Preferences.WorkspaceView.GridColumns.Select(c => c.AttributeID + ":" + c.Width));
        }

        [Fact]
        public void ColumnLayoutIsStoredOnlyOnceItDiffersFromTheDefaults()
        {
            var top = WorkspaceLocationsUserControl.CreateInstance();
            var bottom = new CustomListView();
            bottom.Columns.Add("Location", 300);
            var manager = new GridColumnManager(top, bottom);
            manager.SetInitialColumns();
            // The bottom pane has its own Location column plus the three default columns; the top
            // pane matches its count.
            Assert.Equal(4, top.Columns.Count);
            Assert.Equal(4, bottom.Columns.Count);

            manager.StoreColumnPreferences();
            // Because the layout still equals the defaults, no Columns value is written. The first
            // column's width, 300 from the bottom pane's Location header, is stored separately.
            Assert.False(Preferences.WorkspaceView.IsGridColumnPreferenceSet());   // still the defaults
            Assert.Equal(300, Preferences.WorkspaceView.FirstColumnWidth);

            manager.MoveColumn(1, 3);                                              // Custom1 to the end, in both panes
            manager.RemoveColumn(0);                                               // the first column stays
            manager.RemoveColumn(2);                                               // Custom2 from both panes
            Assert.Equal(3, top.Columns.Count);
            Assert.Equal(new[] { "Location", "Description", "Custom1" },
                bottom.Columns.Cast<System.Windows.Forms.ColumnHeader>().OrderBy(c => c.DisplayIndex).Select(c => c.Text).ToArray());
            manager.StoreColumnPreferences();                                      // saved in screen order
            Assert.True(Preferences.WorkspaceView.IsGridColumnPreferenceSet());
            // The stored list leaves out the fixed first column and keeps only Description and
            // Custom1, in display order.
            Assert.Equal(new[] { WSProfileAttributeID.Description, WSProfileAttributeID.Custom1 },
                Preferences.WorkspaceView.GridColumns.Select(c => c.AttributeID).ToArray());
        }
    }
}
