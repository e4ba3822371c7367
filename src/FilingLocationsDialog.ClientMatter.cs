/*
 * Drives the client and matter lookup part of a filing-locations dialog and its keyboard handling.
 * Typing in the client or matter box restarts a timer. When the timer fires, its handler reads the
 * shell autocomplete drop-down state, queries the current server's REST service through
 * GetCustom1Attributes or GetCustom2Attributes, and loads the "Name <Description>" results into a
 * candidate list that feeds a COM autocomplete object bound to that box. InitializeAutoComplete
 * has to run before InitializeClientMatter, because the latter binds the COM objects the former
 * creates. ProcessCmdKey replaces Tab and Shift+Tab with a cycle over the 1-based m_ControlIndices
 * table and maps Ctrl and Alt shortcuts to dialog actions.
 */
using DevComponents.DotNetBar;
using daldaTia.AddInCommon;
using daldaTia.CommandUtilities;
using daldaTia.Common.LocalizableRes;
using daldaTia.IWInterfaces;
using daldaTia.IWInterfaces.CloudImport;
using daldaTia.Utilities;
using daldaTia.WorkTools.Common.LocalizableRes;
using daldaTia.iwObjects;
using pelveVioEMMCommonObjects;
using pelveVioEMMRes;
using pelveVioEMMCommon;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.TreeListView;
using Microsoft.Win32;
using System.Globalization;
using System.Windows;
using Clipboard = System.Windows.Forms.Clipboard;
using Cursor = System.Windows.Forms.Cursor;
using Cursors = System.Windows.Forms.Cursors;
using Message = System.Windows.Forms.Message;
using Thread = System.Threading.Thread;
using WCommandUtilities;

namespace teldeRa
{
    public partial class FilingLocationsDialog : LocalizableFilingLocationsDialog, IFilingLocationsDialogAutomation, IFilingLocationsDialogHostCallback
    {
        /// <summary>
        /// Removes the sorting support from tree and column headers.
        /// </summary>
        public void RemoveSortingSupport()
        {
            // Any exception is logged rather than thrown, so a failure partway through can leave
            // only some columns unsortable.
            try
            {
                // ToArray takes a snapshot of the columns before the loop changes each header.
                // Every header gets sorting turned off and its direction cleared, so no column
                // keeps a direction from an earlier sort.
                foreach (var header in advTreeWorkSpaceLocations.Columns.ToArray())
                {
                    header.SortingEnabled = false;
                    header.SortDirection = EWorkspaceLocationsSortDirection.None;
                }

                // The column manager may be absent. When it is present, its flag is turned off as
                // well so sorting stays disabled through it too.
                if (columnManager != null)
                {
                    columnManager.IsSortingEnabled = false;
                }

                // Redraws the tree so the cleared sort state shows at once.
                advTreeWorkSpaceLocations.RefreshTree();
            }
            catch (Exception oException)
            {
                WProdCloudLog.PublishException(ExceptionType.Error, oException, "FilingLocationDialog.RemoveSortingSupport");
            }
        }

        private void ShowClientLookup()
        {
            IWCommand oCommand = null;
            IWContextItems contextItems = null;
            try
            {
                return;
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.Error, ex, @"FilingLocationsDialog.ShowClientLookup");
            }
            finally
            {
                if (contextItems != null && Marshal.IsComObject(contextItems))
                {
                    Marshal.ReleaseComObject(contextItems);
                }
                if (oCommand != null && Marshal.IsComObject(oCommand))
                {
                    Marshal.ReleaseComObject(oCommand);
                }
            }
        }

        private void item_Click(object sender, EventArgs e)
        {
            // The direct cast throws for a sender that is not a ButtonItem, so the null check
            // below only covers a null sender.
            var _recentItem = (DevComponents.DotNetBar.ButtonItem)sender;
            if (_recentItem != null)
            {
                // The Tag's text is the search term when a Tag is set; otherwise the button
                // caption is used. For example, a button with Text "Smith" and no Tag searches for
                // "Smith". RecentSearchItem then marks that the current search came from a
                // recent-search button.
                this.sendAndFileSearchBoxControl1.SetRecentSearch(_recentItem.Tag?.ToString() ?? _recentItem.Text, false);
                this.RecentSearchItem = true;
            }
        }

        private void SendFileDialog_Activated(object sender, EventArgs e)
        {
            try
            {
                Log.TraceEnter();
                // Runs on every activation of the dialog. A positive DisableDefaultSuggestion
                // setting skips the default selection entirely; zero or a negative value lets it
                // run.
                if (0 < ConfigFileReader.DisableDefaultSuggestion)
                {
                    return;
                }

                // In send-only mode no filing location is chosen, so no default is selected.
                // Otherwise a default tree node is selected, and when none ends up selected, focus
                // moves to the search box so the user can type a location at once.
                if (currentFilingAction != enumFilingOptions.SendOnlyAndSkipFiling)
                {
                    SelectDefaultTreeViewItem(false);
                    if (this.advTreeWorkSpaceLocations.SelectedNode == null && this.sendAndFileSearchBoxControl1 != null)
                    {
                        this.sendAndFileSearchBoxControl1.FocusSearchTextBox();
                    }
                }
            }
            catch (Exception oException)
            {
                WProdCloudLog.PublishException(ExceptionType.Error, oException, "SendFileDialog_Activated");
            }
            Log.TraceExit();
        }

        private void buttonFind_Click(object sender, EventArgs e)
        {
            DoWorkSpaceSearch();
        }

        /// <summary>
        /// Returns the selected database only when exactly one is chosen, judged by the absence of
        /// a comma. For example, "DB1" returns "DB1", while "DB1,DB2" and an empty string both
        /// return null, and that null is passed on as the database argument of the searches below.
        /// </summary>
        protected string GetSingleSelectedDatabase()
        {
            string paramDatabase = this.sendAndFileSearchBoxControl1.GetSelectedDatabases();
            if (!string.IsNullOrEmpty(paramDatabase) && !paramDatabase.Contains(","))
            {
                return paramDatabase;
            }
           
            return null;
        }

        /// <summary>
        /// Appends matter entries to oResultList as "Name &lt;Description&gt;" strings and never
        /// clears the list first. When DoSnapConnect reports no connection, it returns at once and
        /// the list is left as it was.
        /// </summary>
        protected void GetCustom2Attributes(string sClient, string sMatter, WCustomAttributType childSearchField, ref List<string> oResultList)
        {
            Log.TraceEnter();
            //connect with defaults if not connected already
            if (!DoSnapConnect())
            {
                return;
            }
            try
            {
                // Both inputs may carry a description in the same shape this method produces.
                // Everything from the first " <" onward is dropped, so "1001 <Acme Corp>" becomes
                // "1001". A null client or matter throws here; the exception is caught and logged,
                // and nothing is added.
                sClient = sClient.Trim();
                sMatter = sMatter.Trim();
                int iPosition = sClient.IndexOf(" <", StringComparison.InvariantCulture);
                if (0 <= iPosition)
                {
                    sClient = sClient.Substring(0, iPosition);
                    sClient = sClient.Trim();
                }
                iPosition = sMatter.IndexOf(" <", StringComparison.InvariantCulture);
                if (0 <= iPosition)
                {
                    sMatter = sMatter.Substring(0, iPosition);
                    sMatter = sMatter.Trim();
                }
                // The configured result limit is capped at 9999: a setting of 20000 becomes 9999,
                // while 500 stays 500.
                int maxClientMatterSearchResults = ConfigFileReader.MaxClientMatterSearchResults;
                if (9999 < maxClientMatterSearchResults)
                {
                    maxClientMatterSearchResults = 9999;
                }
                IWCustomAttributes customItems = null;
                int iErrorNo = -1;
                string sErr = string.Empty;
                // With no current server or no REST service, the null-conditional calls are
                // skipped, customItems stays null and no entries are added.
                IiClientV2 oAtt = ConnectionMgr.CurrentServer?.RestService;

                // A child search field looks up entries under the given client, passing both the
                // client and the matter text. Any other field searches on the matter text alone
                // and ignores the client.
                if (childSearchField.IsChildSearchField())
                {
                    oAtt?.SearchChildCustomTableEntries(childSearchField, sClient, maxClientMatterSearchResults, 0, sMatter, true, this.GetSingleSelectedDatabase(), out customItems, out iErrorNo, ref sErr);
                }
                else
                    oAtt?.SearchCustomTableEntries(childSearchField, maxClientMatterSearchResults, 0, sMatter, true, this.GetSingleSelectedDatabase(),  out customItems, out iErrorNo, ref sErr);

                if (customItems != null)
                {
                    for (int i = 0; i < customItems.Count; i++)
                    {
                        // Items that are not WCustomAttribute are skipped. Each other item becomes
                        // one "Name <Description>" line, the shape that the " <" stripping above
                        // expects back.
                        WCustomAttribute item = customItems.ItemByIndex(i) as WCustomAttribute;
                        if (item != null)
                        {
                            string sMatterInfo;
                            sMatterInfo = string.Format("{0} <{1}>", item.Name, item.Description);
                            oResultList.Add(sMatterInfo);
                        }
                    }
                }
            }
            catch (Exception oException)
            {
                WProdCloudLog.PublishException(ExceptionType.Error, oException, @"FilingLocationsDialog.GetCustom2Attributes");
            }
            Log.TraceExit();
        }

        /// <summary>
        /// Appends client entries for the given search field to oResultList as "Name
        /// &lt;Description&gt;" strings, and returns without changing the list when DoSnapConnect
        /// fails.
        /// </summary>
        protected void GetCustom1Attributes(string sClient, WCustomAttributType searchField, ref List<string> oResultList)
        {
            Log.TraceEnter();
            //connect with defaults if not connected already
            if (!DoSnapConnect())
            {
                return;
            }
            try
            {
                // TrimStart removes any leading '<' and space characters, so " <1001" becomes
                // "1001". Unlike in GetCustom2Attributes, a trailing " <Description>" part is not
                // removed here.
                sClient = sClient.TrimStart("< ".ToCharArray());
             
                // Same 9999 cap on the result count as in the matter search.
                int maxClientMatterSearchResults = ConfigFileReader.MaxClientMatterSearchResults;
                if (9999 < maxClientMatterSearchResults)
                {
                    maxClientMatterSearchResults = 9999;
                }

                IWCustomAttributes customItems = null;
                int iErrorNo = -1;
                string sErr = string.Empty;
                IiClientV2 client = ConnectionMgr.CurrentServer?.RestService;
                // The client text is the only search term. A missing server or REST service skips
                // the call and leaves customItems null.
                client?.SearchCustomTableEntries(searchField, maxClientMatterSearchResults, 0, sClient, true, this.GetSingleSelectedDatabase(), out customItems, out iErrorNo, ref sErr);

                if (customItems != null)
                {
                    for (int i = 0; i < customItems.Count; i++)
                    {
                        WCustomAttribute item = customItems.ItemByIndex(i) as WCustomAttribute;
                        if (item != null)
                        {                            
                            string sClientInfo;
                            sClientInfo = string.Format("{0} <{1}>", item.Name, item.Description);                           
                            oResultList.Add(sClientInfo);
                        }
                    }
                }
            }
            catch (Exception oException)
            {
                WProdCloudLog.PublishException(ExceptionType.Error, oException, @"FilingLocationsDialog.GetCustom1Attributes");
            }
            Log.TraceExit();
        }
        private void InitializeSearchLanguages()
        {
        }

        private void InitializeClientMatter()
        {
            Log.TraceEnter();
            try
            {
                // Both candidate lists start empty, so nothing is suggested before the first
                // search. Any exception, including a null COM object when InitializeAutoComplete
                // has not run or has failed, is logged and leaves the boxes without shell
                // autocomplete.
                this.custom1CandidateList = new CandidateList(new List<string>().ToArray());
                this.custom2CandidateList = new CandidateList(new List<string>().ToArray());

                // Built-in WinForms autocomplete is turned off so only the COM autocomplete object
                // drives the drop-down. The options make it suggest in a drop-down, let the up and
                // down keys open the list, and show every candidate without filtering by the typed
                // prefix, so server results that do not start with the typed text still appear.
                this.textBoxClient.AutoCompleteMode = AutoCompleteMode.None;
                this.iAutoComplete2Custom1.SetOptions((uint)AutoCompleteWrapper.ACO.AUTOSUGGEST | (uint)AutoCompleteWrapper.ACO.UPDOWNKEYDROPSLIST | (uint)AutoCompleteWrapper.ACO.NOPREFIXFILTERING);
                System.Runtime.InteropServices.ComTypes.IEnumString enum1 = custom1CandidateList;
                // Init binds the COM object to the text box's window handle; reading Handle
                // creates that handle if it does not exist yet. The candidate list serves the
                // suggestions through IEnumString.
                this.iAutoComplete2Custom1.Init(new HandleRef(this.textBoxClient, this.textBoxClient.Handle), enum1, string.Empty, string.Empty);

                // The matter box gets the same setup with its own COM object and its own candidate
                // list.
                this.textBoxMatter.AutoCompleteMode = AutoCompleteMode.None;
                this.iAutoComplete2Custom2.SetOptions((uint)AutoCompleteWrapper.ACO.AUTOSUGGEST | (uint)AutoCompleteWrapper.ACO.UPDOWNKEYDROPSLIST | (uint)AutoCompleteWrapper.ACO.NOPREFIXFILTERING);
                System.Runtime.InteropServices.ComTypes.IEnumString enum2 = custom2CandidateList;
                this.iAutoComplete2Custom2.Init(new HandleRef(this.textBoxMatter, this.textBoxMatter.Handle), enum2, string.Empty, string.Empty);
            }
            catch (Exception oEx)
            {
                WProdCloudLog.PublishException(ExceptionType.Error, oEx, @"FilingLocationsDialog.InitializeClientMatter");
            }
            Log.TraceExit();
        }
        private void InitializeAutoComplete()
        {
            Log.TraceEnter();
            try
            {
                // Creates two separate COM objects from the same CLSID, one for the client box and
                // one for the matter box, because Init binds each object to a single text box.
                object iCLSID_AutoComplete = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("{00BB2763-6A77-11D0-A535-00C04FD7D062}")));

                // Both casts query interfaces on the one object, so the IAutoComplete2 field and
                // the drop-down field for each box refer to the same instance. The drop-down
                // interface is used later to read the list state and to reset its enumerator.
                this.iAutoComplete2Custom1 = (AutoCompleteWrapper.IAutoComplete2)iCLSID_AutoComplete;
                this.iAutoCompleteDropDownCustom1 = (AutoCompleteWrapper.IAutoCompleteDropDown)iCLSID_AutoComplete;

                object iCLSID_AutoComplete2 = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("{00BB2763-6A77-11D0-A535-00C04FD7D062}")));

                this.iAutoComplete2Custom2 = (AutoCompleteWrapper.IAutoComplete2)iCLSID_AutoComplete2;
                this.iAutoCompleteDropDownCustom2 = (AutoCompleteWrapper.IAutoCompleteDropDown)iCLSID_AutoComplete2;
            }
            catch (Exception oEx)
            {
                // On failure some of the four fields may stay unset, and InitializeClientMatter
                // then fails and logs as well.
                WProdCloudLog.PublishException(ExceptionType.Error, oEx, @"FilingLocationsDialog.InitializeAutoComplete");
            }
            Log.TraceExit();
        }

        /// <summary>
        /// Called when the client text has changed.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">EventArgs.</param>
        private void textBoxClient_TextChanged(object sender, EventArgs e)
        {
            try
            {
                // Searches are only scheduled while queryCustom1Attributes is set.
                // SearchClientTimer_Elapsed clears it after a search, and nothing in this file
                // sets it back.
                if (queryCustom1Attributes)
                {
                    string sClient = textBoxClient.Text;
                    string sMatter = textBoxMatter.Text;
                    if (!string.IsNullOrEmpty(sClient))
                    {
                        sClient = sClient.Trim();
                    }
                    if (!string.IsNullOrEmpty(sMatter))
                    {
                        sMatter = sMatter.Trim();
                    }

                    // When both boxes are empty after trimming, the workspace tree is cleared and
                    // rebuilt to its initial contents instead of running a search. Text made only
                    // of whitespace counts as empty here.
                    if (string.IsNullOrEmpty(sClient) && string.IsNullOrEmpty(sMatter))
                    {
                        this.ClearAdvTreeWorkSpaceLocations();
                        this.InitializeAdvTreeWorkspaceLocations();
                    }
                    else
                    {
                        // Stopping before starting restarts the interval on each keystroke, so the
                        // search runs only once typing has paused for the timer's full interval.
                        oSearchClientTimer.Stop();
                        oSearchClientTimer.Start();
                    }
                }
            }
            catch (Exception oException)
            {
                WProdCloudLog.PublishException(ExceptionType.Error, oException, @"FilingLocationDialog.textBoxClient_TextChanged");
            }
        }

        /// <summary>
        /// Called when the matter text has been changed.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">EventArgs.</param>
        private void textBoxMatter_TextChanged(object sender, EventArgs e)
        {
            try
            {
                // Same flow as the client handler, but gated by queryCustom2Attributes and
                // restarting the matter timer. Both handlers look at both boxes before deciding to
                // reset the tree.
                if (queryCustom2Attributes)
                {
                    string sClient = textBoxClient.Text;
                    string sMatter = textBoxMatter.Text;
                    if (!string.IsNullOrEmpty(sClient))
                    {
                        sClient = sClient.Trim();
                    }
                    if (!string.IsNullOrEmpty(sMatter))
                    {
                        sMatter = sMatter.Trim();
                    }

                    if (string.IsNullOrEmpty(sClient) && string.IsNullOrEmpty(sMatter))
                    {
                        ClearAdvTreeWorkSpaceLocations();
                        InitializeAdvTreeWorkspaceLocations();
                    }
                    else
                    {
                        oSearchMatterTimer.Stop();
                        oSearchMatterTimer.Start();
                    }
                }
            }
            catch (Exception oException)
            {
                WProdCloudLog.PublishException(ExceptionType.Error, oException, @"FilingLocationDialog.textBoxMatter_TextChanged");
            }
        }

        /// <summary>
        /// Called when the matter search timer has elapsed.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">EventArgs.</param>
        private void SearchMatterTimer_Elapsed(object sender, EventArgs e)
        {
            try
            {
                // An empty matter box clears its Tag and skips the search.
                if (string.IsNullOrEmpty(this.textBoxMatter.Text))
                {
                    this.textBoxMatter.Tag = null;
                    return;
                }
                uint responseFlags = 1;
                StringBuilder DropDownText;
                // If reading the drop-down status fails, the handler returns without searching and
                // leaves queryCustom2Attributes set, so a later text change can schedule another
                // try.
                try
                {
                    //Check if drop down is visible, if visible then if searchtext is saved earlier.
                    this.iAutoCompleteDropDownCustom2.GetDropDownStatus(out responseFlags, out DropDownText);
                }
                catch (Exception) //dradaBexCommon.com.AutoComplete :: GetDropDownStatus: 0x80004005 (E_FAIL)
                {
                    return;
                }

                // When no drop-down text is reported, the box's own text becomes the search term.
                if (DropDownText == null)
                {
                    DropDownText = new StringBuilder(this.textBoxMatter.Text);
                }

                var oResultList = new List<string>();
                                
                // Searches matter entries using the trimmed client text and the drop-down text.
                // GetCustom2Attributes strips any " <Description>" part from both.
                this.GetCustom2Attributes(textBoxClient.Text.Trim(), DropDownText.ToString(), ConfigFileReader.BrowseAndFileSearchField2, ref oResultList);

                // An empty result keeps the previous candidates instead of blanking the list.
                if (0 < oResultList.Count)
                {
                    this.custom2CandidateList.ReplaceCandidateList(oResultList.ToArray());
                }
                // ResetEnumerator makes the autocomplete object read the candidate list again. A
                // flags value of 0 means the drop-down is not visible (ACDD_VISIBLE is clear), so
                // a Down key is sent to the focused window to open the list with the new results.
                this.iAutoCompleteDropDownCustom2.ResetEnumerator();
                if (responseFlags == 0)
                {
                    System.Windows.Forms.SendKeys.SendWait("{DOWN}");
                }
                // After one completed search, textBoxMatter_TextChanged no longer schedules
                // searches.
                queryCustom2Attributes = false;
            }
            catch (Exception oException)
            {
                WProdCloudLog.PublishException(ExceptionType.Error, oException, @"FilingLocationDialog.SearchMatterTimer_Elapsed");
            }
        }

        /// <summary>
        /// Called when the client search timer has elapsed.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">EventArgs.</param>
        private void SearchClientTimer_Elapsed(object sender, EventArgs e)
        {
            try
            {
                // Mirrors SearchMatterTimer_Elapsed for the client box: an empty box clears its
                // Tag and stops here.
                if (string.IsNullOrEmpty(this.textBoxClient.Text))
                {
                    this.textBoxClient.Tag = null;
                    return;
                }

                uint responseFlags = 1;
                StringBuilder DropDownText;
                // A failed status read returns early and leaves queryCustom1Attributes still set.
                try
                {
                    //Check if drop down is visible, if visible then if searchtext is saved earlier.
                    this.iAutoCompleteDropDownCustom1.GetDropDownStatus(out responseFlags, out DropDownText);
                }
                catch (Exception) //dradaBexCommon.com.AutoComplete :: GetDropDownStatus: 0x80004005
                {
                    return;
                }

                if (DropDownText == null)
                {
                    DropDownText = new StringBuilder(this.textBoxClient.Text);
                }

                var oResultList = new List<string>();
                // Only the drop-down or box text is passed; GetCustom1Attributes trims any leading
                // '<' and spaces from it.
                this.GetCustom1Attributes(DropDownText.ToString(), ConfigFileReader.BrowseAndFileSearchField1, ref oResultList);

                if (0 < oResultList.Count)
                {
                    this.custom1CandidateList.ReplaceCandidateList(oResultList.ToArray());
                }
                // As for the matter box, the list is re-read and a closed drop-down (flags 0) is
                // opened with a Down key. After this, client text changes stop scheduling
                // searches.
                this.iAutoCompleteDropDownCustom1.ResetEnumerator();
                if (responseFlags == 0)
                {
                    System.Windows.Forms.SendKeys.SendWait("{DOWN}");
                }
                queryCustom1Attributes = false;
            }
            catch (Exception oException)
            {
                WProdCloudLog.PublishException(ExceptionType.Error, oException, @"FilingLocationDialog.SearchClientTimer_Elapsed");
            }
        }

        private void buttonMatter_Click(object sender, EventArgs e)
        {
            ShowMatterLookup();
        }

        private void buttonClient_Click(object sender, EventArgs e)
        {
            ShowClientLookup();
        }

        private void Browse_Click(object sender, EventArgs e)
        {
            BrowseWorkSiteLocation();
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Handles dialog-level keys before they reach default processing. Returning true
            // consumes the key. Branches that do not return fall through to base.ProcessCmdKey, so
            // Alt+F, Alt+D and the other Alt toggles still reach default handling after they act.
            // An exception is logged, and the key then also goes to the base handler.
            try
            {
                //switch key wise selection not on category wise which macthes new wt ui
                if (Keys.Tab == keyData)
                {
                    // m_ControlIndices is keyed 1 to Count in tab order. The search starts at the
                    // focused control's key plus one and wraps from the last key to 1; with Count
                    // 5 and key 5 focused, it starts at 1. If no listed control has focus,
                    // selectedCtlIndex stays -1 and nothing moves, but the key is still consumed.
                    int selectedCtlIndex = -1;
                    // get control index of focused control
                    foreach (var ctlIndex in m_ControlIndices)
                    {
                        if (true == IsControlFocused(ctlIndex.Value))
                        {
                            if (ctlIndex.Key == m_ControlIndices.Count)
                            {
                                selectedCtlIndex = 1;
                            }
                            else
                            {
                                selectedCtlIndex = ctlIndex.Key + 1;
                            }
                            break;
                        }
                    }

                    if (-1 != selectedCtlIndex)
                    {
                        // Tries at most Count controls and skips hidden or disabled ones. The
                        // filing grid takes focus only when it has items, and then its first row
                        // is selected. The workspace tree takes focus only when
                        // SelectDefaultTreeViewItem succeeds. Any other control simply takes
                        // focus. When a candidate is passed over, the index advances and wraps
                        // past Count back to 1.
                        for (int iCtlMax = 0; iCtlMax < m_ControlIndices.Count; iCtlMax++)
                        {
                            if (m_ControlIndices[selectedCtlIndex].Visible && m_ControlIndices[selectedCtlIndex].Enabled)
                            {
                                // Controls are matched to the two grids by full type name,
                                // ignoring case, so any other listed control of the same type
                                // would be handled as that grid.
                                String sSelectedCtlName = m_ControlIndices[selectedCtlIndex].GetType().FullName;
                                String sFilingGridCtlName = lvSelectedItems.GetType().FullName;
                                String sWorkspaceGridCtlName = advTreeWorkSpaceLocations.GetType().FullName;
                                if (0 == String.Compare(sSelectedCtlName, sFilingGridCtlName, true, CultureInfo.InvariantCulture))
                                {
                                    if (0 < lvSelectedItems.Items.Count)
                                    {
                                        lvSelectedItems.Focus();
                                        lvSelectedItems.Items[0].Selected = true;
                                        break;
                                    }
                                }
                                else if (0 == String.Compare(sSelectedCtlName, sWorkspaceGridCtlName, true, CultureInfo.InvariantCulture)) 
                                {
                                    if (this.SelectDefaultTreeViewItem())
                                    {
                                        break;
                                    }
                                }
                                else
                                {
                                    m_ControlIndices[selectedCtlIndex].Focus();
                                    break;
                                }
                            }
                            selectedCtlIndex++;
                            if (m_ControlIndices.Count < selectedCtlIndex)
                            {
                                selectedCtlIndex = 1; // repeat for first control
                            }
                        }
                    }
                    // Tab is always consumed, even when no control could take focus, so the
                    // default tab order never runs.
                    return (true); // stop futher propogation of shortcut
                }

                if ((Keys.Shift | Keys.Tab) == keyData) // Shift + Tab key combination
                {
                    // Shift+Tab runs the same search backwards. Key 1 wraps to Count, and the
                    // index steps down, wrapping below 1 back to Count; with Count 5 and key 1
                    // focused, the search starts at 5.
                    int selectedCtlIndex = -1;
                    // get control index of focused control
                    foreach (var ctlIndex in m_ControlIndices)
                    {
                        if (true == IsControlFocused(ctlIndex.Value))
                        {
                            if (1 == ctlIndex.Key)
                            {
                                selectedCtlIndex = m_ControlIndices.Count;
                            }
                            else
                            {
                                selectedCtlIndex = ctlIndex.Key - 1;
                            }
                            break;
                        }
                    }
                    if (-1 != selectedCtlIndex)
                    {
                        for (int iCtlMax = 0; iCtlMax < m_ControlIndices.Count; iCtlMax++)
                        {
                            if (m_ControlIndices[selectedCtlIndex].Visible && m_ControlIndices[selectedCtlIndex].Enabled)
                            {
                                String sSelectedCtlName = m_ControlIndices[selectedCtlIndex].GetType().FullName;
                                String sFilingGridCtlName = lvSelectedItems.GetType().FullName;
                                String sWorkspaceGridCtlName = advTreeWorkSpaceLocations.GetType().FullName;
                                if (0 == String.Compare(sSelectedCtlName, sFilingGridCtlName, true, CultureInfo.InvariantCulture))
                                {
                                    if (0 < lvSelectedItems.Items.Count)
                                    {
                                        lvSelectedItems.Focus();
                                        lvSelectedItems.Items[0].Selected = true;
                                        break;
                                    }
                                }
                                else if (0 == String.Compare(sSelectedCtlName, sWorkspaceGridCtlName, true, CultureInfo.InvariantCulture)) 
                                {
                                    if (this.SelectDefaultTreeViewItem())
                                    {
                                        break;
                                    }
                                }
                                else
                                {
                                    m_ControlIndices[selectedCtlIndex].Focus();
                                    break;
                                }
                            }
                            selectedCtlIndex--;
                            if (1 > selectedCtlIndex)
                            {
                                selectedCtlIndex = m_ControlIndices.Count; // repeat for last control
                            }
                        }
                    }
                    return (true); // stop futher propogation of shortcut
                }

                // to focus at search box
                if ((Keys.D9 | Keys.Control) == keyData)
                {
                    // Ctrl+9 focuses the search box and Ctrl+A selects its text; both keys are
                    // consumed.
                    sendAndFileSearchBoxControl1.FocusSearchTextBox();
                    return (true); // stop futher propogation of shortcut
                }
                else if ((Keys.A | Keys.Control) == keyData)
                {
                    sendAndFileSearchBoxControl1.SelectSearchTextBox();
                    return (true); // stop further propogation of shortcut
                }
                else if (keyData == (Keys.Alt | Keys.F))
                {
                    try
                    {
                        // Alt+F runs the workspace search with its own logging, then still falls
                        // through to the base handler.
                        this.DoWorkSpaceSearch();
                    }
                    catch (Exception oException)
                    {
                        WProdCloudLog.PublishException(ExceptionType.Error, oException, @"FilingLocationsDiaog.ProcessCMdKey");
                    }
                }
                else if (keyData == (Keys.Alt | Keys.D))
                {
                    // Alt+D, Alt+V, Alt+P and Alt+R each toggle their option button only while it
                    // is visible, then move focus to the matching image control.
                    if (btDeleteAfterSending.Visible == true)
                    {
                        this.btDeleteAfterSending.Checked = !this.btDeleteAfterSending.Checked;
                        this.chkImageDeleteAfterSending.Focus();
                    }
                }
                else if (keyData == (Keys.Alt | Keys.V))
                {
                    if (btFileAsPrivate.Visible == true)
                    {
                        this.btFileAsPrivate.Checked = !this.btFileAsPrivate.Checked;
                        this.chkImageFileAsPrivate.Focus();
                    }
                }
                else if (keyData == (Keys.Alt | Keys.P))
                {
                    if (btPrint.Visible == true)
                    {
                        this.btPrint.Checked = !this.btPrint.Checked;
                        this.chkImagePrint.Focus();
                    }
                }
                else if (keyData == (Keys.Alt | Keys.R))
                {
                    if (btRename.Visible == true)
                    {
                        this.btRename.Checked = !this.btRename.Checked;
                        this.chkImageRename.Focus();
                    }
                }
                else if (keyData == (Keys.Alt | Keys.Up))
                {
                    // Alt+Up collapses and Alt+Down expands the client/matter lookup, flipping
                    // ShowLookup, and each acts only when the state would change. Unlike
                    // ToggleClientMatterLookupDropDown, they neither save the preference nor clear
                    // the boxes.
                    if (this.ShowLookup)
                    {
                        this.CollapseClientMatterLookup();
                        this.ShowLookup = !this.ShowLookup;
                    }
                }
                else if (keyData == (Keys.Alt | Keys.Down))
                {
                    if (!this.ShowLookup)
                    {
                        this.ExpandClientMatterLookup();
                        this.ShowLookup = !this.ShowLookup;
                    }
                }
                else if (keyData == Keys.F2)
                {
                    // Unless IsOffSite is set, F2 opens the lookup for whichever of the client or
                    // matter boxes has focus, then returns focus to that box.
                    if (!IsOffSite)
                    {

                        if (this.textBoxClient.Focused)
                        {
                            this.ShowClientLookup();
                            this.textBoxClient.Focus();
                        }
                        else if (this.textBoxMatter.Focused)
                        {
                            this.ShowMatterLookup();
                            this.textBoxMatter.Focus();
                        }
                    }

                }
                else if (keyData == (Keys.Alt | Keys.O))
                {
                    // Alt+O acts like clicking the send-only button, and only while that button is
                    // visible.
                    if (this.buttonSendOnly.Visible)
                    {
                        this.SendOnly_Click(this.buttonSendOnly, new EventArgs());
                    }
                }
                else if ((int)keyData == ((int)Keys.Alt | (int)clientHotKey))
                {
                    // The client and matter hot keys are compared only after all the fixed
                    // shortcuts above, so a hot key equal to one of those letters, such as F, is
                    // taken by the earlier branch.
                    this.textBoxClient.Focus();
                }
                else if ((int)keyData == ((int)Keys.Alt | (int)matterHotKey))
                {
                    this.textBoxMatter.Focus();
                }
                else if (keyData == (Keys.Alt | Keys.G))
                {
                    //Since Gear icon isn't visible, calling funtion so that shortcut key is associated.
                    this.advTreeWorkSpaceLocations.ClickGearColumn();
                    // Alt+G is consumed so the base handler does not also process it.
                    return true;
                }
            }
            catch (Exception oException)
            {
                WProdCloudLog.PublishException(ExceptionType.Error, oException, "FilingLocationsDialog.ProcessCmdKey");
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        private bool IsControlFocused(Control control)
        {
            // Returns true only for a visible, enabled control that has focus. The workspace tree
            // counts as focused when one of its direct visible, enabled child controls holds
            // focus, because for a UserControl focus sits in a child; deeper descendants are not
            // checked. If the tree is not a UserControl, its own Focused flag is used.
            if (false == control.Visible ||
                false == control.Enabled)
            {
                return false;
            }
            bool retVal = false;
            if (control.Equals(advTreeWorkSpaceLocations))
            {
                UserControl userCtl = control as UserControl;
                if (null != userCtl)
                {
                    foreach (Control oCtl in userCtl.Controls)
                    {
                        if (true == oCtl.Visible &&
                            true == oCtl.Enabled &&
                            true == oCtl.Focused)
                        {
                            retVal = true;
                            break;
                        }
                    }
                }
                else
                {
                    retVal = control.Focused;
                }
            }
            else
            {
                retVal = control.Focused;
            }
            return retVal;
        }


        private void ShowHideClientMatter_Click(object sender, EventArgs e)
        {
            this.ToggleClientMatterLookupDropDown();
        }

        /// <summary>
        /// Adds the node to diaog in Workspace
        /// </summary>
        /// <param name="newNode">Workspace locations node</param>
        protected void AddNode(IWorkspaceLocationsNode newNode)
        {
            advTreeWorkSpaceLocations.Nodes.Add(newNode);
        }

        /// <summary>
        /// Gets the workspace selected nodes
        /// </summary>
        /// <returns>Selected workspace locations nodes</returns>
        protected IWorkspaceLocationsNodeCollection GetSelectedNodes()
        {
            return advTreeWorkSpaceLocations.SelectedNodes;
        }

        private void ToggleClientMatterLookupDropDown(bool initialize = false)
        {
            try
            {
                // With initialize set, ShowLookup is read from the saved preference and the lookup
                // is shown or hidden to match, without writing the preference. Otherwise
                // ShowLookup is flipped, the lookup follows it, and the new state is saved.
                if (initialize)
                {
                    this.ShowLookup = Preferences.FilingLocationsDialog.EnableClientMatterDropDown;
                    if (!this.ShowLookup)
                    {
                        this.CollapseClientMatterLookup();
                    }
                    else
                    {
                        this.ExpandClientMatterLookup();
                    }
                }
                else
                {
                    this.ShowLookup = !this.ShowLookup;
                    if (ShowLookup)
                    {
                        this.ExpandClientMatterLookup();
                    }
                    else
                    {
                        this.CollapseClientMatterLookup();
                    }
                    Preferences.FilingLocationsDialog.EnableClientMatterDropDown = ShowLookup;
                }
                // Both paths then empty the client and matter boxes. A resulting text change
                // reaches the TextChanged handlers, which reset the workspace tree if their query
                // flag is still set.
                this.textBoxClient.Text = "";
                this.textBoxMatter.Text = "";
            }
            catch (Exception oException)
            {
                WProdCloudLog.PublishException(ExceptionType.Error, oException, "FilingLocationsDialog.ToggleClientMatterLookupDropDown");
            }
        }
    }
}
