/*
 * Drives the filing dialog's workspace-locations tree and the buttons that finish the dialog.
 * BeforeExpand fills tree nodes lazily, from cached tag data or from REST calls, and
 * ExpandTreeNode follows a stored folder path to open and remember a deep node to highlight.
 * Keyboard, mouse, drag-drop and the Add button copy the tree selection into CurrentSelectedNodes,
 * which AddSelectedNodesAsynch or DoDefaultOperation then use. EnableMultiSelection switches the
 * layout between picking a single location and building a list of chosen locations. SendOnly_Click
 * and SendAndFile_Click turn every option button that is both visible and checked into a
 * FilingDialogEventArgs, pass it by ref to FilingDialogEventHandlers, and close the dialog with OK
 * unless they are stopped. Most handlers catch their own exceptions and publish them through
 * WProdCloudLog.
 */
using daldaTia.Common.Properties;
using daldaTia.IWInterfaces;
using daldaTia.iwObjects;
using daldaTia.Utilities;
using pelveVioEMMCommon;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
#pragma warning disable 612

namespace teldeRa
{
    public partial class FilingLocationsDialog : LocalizableFilingLocationsDialog, IFilingLocationsDialogAutomation, IFilingLocationsDialogHostCallback
    {
        #region Constructor and Destructor

        /// <summary>
        /// Recursively adds the displayable child folders of folderToExpand under nodeToExpand, and
        /// descends only into the child whose ID matches folderPathMonikers[nodeLevel]. When the
        /// path has no deeper entry, nodeToExpand becomes highlightedNode. Example with a path of 4
        /// entries, called at level 2: children are matched to entry 2, then at level 3 to entry 3,
        /// and at level 4 (4 is not greater than 4) that last node is reported. If folderToExpand
        /// is null, nothing is added and highlightedNode keeps its value.
        /// </summary>
        private void ExpandTreeNode(IWObject folderToExpand, IWorkspaceLocationsNode nodeToExpand,
                                    List<IWObject> folderPathMonikers, ref IWorkspaceLocationsNode highlightedNode, int nodeLevel = 2)
        {
            try
            {
                WObjects oSubFolders = null;
                if (folderToExpand != null)
                {
                    // Children are fetched only while the path still has an entry at nodeLevel to
                    // match against; otherwise this node is the end of the path.
                    if (folderPathMonikers.Count > nodeLevel)
                    {
                        oSubFolders = EMMUtilities.GetChildren.Invoke(folderToExpand);
                    }
                    else
                    {
                        highlightedNode = nodeToExpand;
                    }
                }

                if (oSubFolders != null && oSubFolders.Count > 0)
                {
                    for (int i = 0; i < oSubFolders.Count; i++)
                    {
                        WFolder oFolder = oSubFolders.Item(i) as WFolder;
                        // Non-folder items and folders that are not displayable are skipped, so
                        // they never get a node and can never be followed.
                        if (oFolder == null || !oFolder.IsDisplayableFolderType()) continue;
                        // Every displayable sibling gets a node, not just the one on the path, so
                        // the branch shows complete at each level it passes through.
                        IWorkspaceLocationsNode subNode = AddNewNode(nodeToExpand, oFolder, false);
                        // The ID comparison is culture-invariant and case-sensitive, so the path
                        // entry must match the folder ID exactly.
                        if (String.Compare(oFolder.ID, folderPathMonikers[nodeLevel].ID, StringComparison.InvariantCulture) == 0)
                        {
                            ExpandTreeNode(oFolder, subNode, folderPathMonikers, ref highlightedNode, nodeLevel + 1);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.iWorkException, ex, "FilingLocationDialog.ExpandTreeNode");
            }

        }

        /// <summary>
        /// Ctrl+A needs multi-select, so the tree is switched into that mode first if necessary,
        /// and only then are all selectable nodes selected.
        /// </summary>
        protected void SelectAllNodes()
        {
            if (!MultiSelectionEnabled)
            {
                EnableMultiSelection(true);
            }

            advTreeWorkSpaceLocations.SelectAllSelectableNodes();
        }
        /// <summary>
        /// Acts on key release. Comparing KeyData for equality means Enter and Ctrl+A only count
        /// when no other modifier is held.
        /// </summary>
        private void advTreeWorkSpaceLocations_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                if (Keys.Return == e.KeyData)
                {
                    // Flags the search box as user-driven and takes a snapshot of the tree
                    // selection before acting on it. In multi-select mode the nodes are queued
                    // into the selected list; in single mode the dialog's default action runs.
                    sendAndFileSearchBoxControl1.UserSelected = true;
                    CurrentSelectedNodes = advTreeWorkSpaceLocations.SelectedNodes;
                    if (MultiSelectionEnabled)
                    {
                        AddSelectedNodesAsynch(false);
                    }
                    else
                    {
                        DoDefaultOperation();
                    }
                }

                if ((Keys.A | Keys.Control) == e.KeyData)
                {
                    SelectAllNodes();
                }

                // After any key, the context menu is rebuilt from the first selected node so it
                // follows keyboard navigation.
                if (CurrentSelectedNodes.Count>0)
                    SetTreeContextMenu(CurrentSelectedNodes[0]);
            }
            catch (System.Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.iWorkException, ex, "FilingLocationDialog.advTreeWorkSpaceLocations_KeyUp");
            }
        }

        /// <summary>
        /// Copies the tree selection into CurrentSelectedNodes on a click. In single-select mode it
        /// also enables the Send and File button (if shown) and the split button, because a click
        /// on a node is a complete choice.
        /// </summary>
        private void advTreeWorkSpaceLocations_MouseClick(object sender, MouseEventArgs e)
        {
            try
            {
                Log.TraceEnter();
                var oNodeOnMouseDown = advTreeWorkSpaceLocations.SelectedNode;
                if (oNodeOnMouseDown != null)
                {
                    CurrentSelectedNodes = advTreeWorkSpaceLocations.SelectedNodes;
                    if (!MultiSelectionEnabled)
                    {
                        if (buttonSendAndFile.Visible)
                            buttonSendAndFile.Enabled = true;
                        EnableSplitButton();
                    }
                }
            }
            catch (System.Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.iWorkException, ex, "FilingLocationsDialog.TreeMouseClick");
            }
            Log.TraceExit();
        }



        /// <summary>
        /// Every drag entering the selected-items list is offered as a copy, whatever the payload;
        /// DragDrop below decides what to accept.
        /// </summary>
        private void lvSelectedItems_DragEnter(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.Copy;
        }

        private void lvSelectedItems_DragDrop(object sender, DragEventArgs e)
        {
            try
            {
                // Only a WorkspaceLocationsDragDropData payload is used; any other data, or one
                // with no SelectedNodes, leaves the selection untouched.
                var dragDropData = (e.Data.GetData(typeof(WorkspaceLocationsDragDropData)) as WorkspaceLocationsDragDropData);
                var selectedNodes = dragDropData?.SelectedNodes;
                if (null != selectedNodes)
                {
                    CurrentSelectedNodes = selectedNodes;
                    AddSelectedNodesAsynch(false);
                }
            }
            catch (System.Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.iWorkException, ex, "FilingLocationDialog.lvSelectedItems_DragDrop");
            }
        }

        #endregion Constructor and Destructor

        #region Send/File Dialog General Events

        private void SendFileDialog_HelpButtonClicked(object sender, CancelEventArgs e)
        {
            ShowHelp();
        }

        /// <summary>
        /// Unchecking this box leaves multi-select mode. It writes the preference only when the
        /// value differs, switches the layout back, discards the locations chosen so far and clears
        /// the tree selection. The file button is disabled unless AlwaysEnableFileButton is set,
        /// and focus moves to the box on the single-select panel. EnableMultiSelection(true) sets
        /// Checked to true here; that change raises this handler again, which then only syncs the
        /// preference and the split button.
        /// </summary>
        private void checkboxMultiSelectionEnabled_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                if (Preferences.FilingLocationsDialog.EnableMultiSelection != checkboxMultiSelectionEnabled.Checked)
                {
                    Preferences.FilingLocationsDialog.EnableMultiSelection = checkboxMultiSelectionEnabled.Checked;
                }

                if (!checkboxMultiSelectionEnabled.Checked)
                {
                    EnableMultiSelection(false);
                    m_oSelectedLocationsObject.Clear();
                    ((ListView)lvSelectedItems).Items.Clear();
                    advTreeWorkSpaceLocations.SelectedNode = null;
                    if (buttonSendAndFile.Visible && !AlwaysEnableFileButton)
                        buttonSendAndFile.Enabled = false;
                    checkboxMultiSelectionDisabled.Focus();
                }
                // Runs on both check and uncheck, so any mode change leaves the split button
                // disabled until a new node is clicked.
                DisableSplitButton();
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.iWorkException, ex, "FilingLocationDialog.checkboxMultiSelectionEnabled_CheckedChanged");
            }
        }

        /// <summary>
        /// Checking the box on the single-select panel enters multi-select mode and starts with an
        /// empty list and no tree selection. The preference is not written here:
        /// EnableMultiSelection checks the other box, whose handler stores it. When
        /// EnableMultiSelection(false) clears this box it raises this handler with Checked false,
        /// which does nothing.
        /// </summary>
        private void checkboxMultiSelectionDisabled_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                if (checkboxMultiSelectionDisabled.Checked)
                {
                    EnableMultiSelection(true);
                    m_oSelectedLocationsObject.Clear();
                    ((ListView)lvSelectedItems).Items.Clear();
                    advTreeWorkSpaceLocations.SelectedNode = null;
                    if (buttonSendAndFile.Visible && !AlwaysEnableFileButton)
                        buttonSendAndFile.Enabled = false;
                    checkboxMultiSelectionEnabled.Focus();
                }
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.iWorkException, ex, "FilingLocationDialog.checkboxMultiSelectionDisabled_CheckedChanged");
            }
        }

        /// <summary>
        /// Rebuilds the tree's context menu for one node. It is cleared first so items from an
        /// earlier node never remain, and a node that cannot be selected gets an empty menu.
        /// </summary>
        private void SetTreeContextMenu(IWorkspaceLocationsNode selectedNode)
        {
            advTreeWorkSpaceLocations.ClearTreeContextMenu();

            if (!selectedNode.Selectable)
            {
                return;
            }

            if (this.MultiSelectionEnabled)
            {
                // "Go to location" is added only when the work pane is configured, and it is
                // enabled only in online mode. "Add to selection" is offered in every multi-select
                // case.
                if (ConfigFileReader.EnableWorkPane)
                {
                    advTreeWorkSpaceLocations.AddToTreeContextMenu(m_oTreeContextItemGoToLocation);
                    m_oTreeContextItemGoToLocation.Enabled = ConnectionMgr.IsOnlineMode();
                }
                advTreeWorkSpaceLocations.AddToTreeContextMenu(m_oTreeContextItemAddToSelection);
            }

            // Removing a suggestion is offered only for direct children of the Suggested Locations
            // group node.
            if (selectedNode?.Parent != null && selectedNode.Parent.Equals(advTreeWorkSpaceLocations.SuggestedLocationsNode))
            {
                advTreeWorkSpaceLocations.AddToTreeContextMenu(m_oTreeContextItemRemoveSuggestion);
            }

        }

        /// <summary>
        /// Applies one of the two layouts. Multi-select shows the lower pane with the
        /// selected-items list and enables drag-drop and multi-select on the tree. Single-select
        /// collapses that pane and shows panelMultiSelectionDisabled instead. MultiSelectionEnabled
        /// is assigned first because the last two tree settings in each branch copy it.
        /// </summary>
        private void EnableMultiSelection(bool bEnable)
        {
            try
            {
                if (bEnable)
                {
                    MultiSelectionEnabled = true;

                    checkboxMultiSelectionEnabled.Checked = true;
                    checkboxMultiSelectionEnabled.Visible = true;

                    panelMultiSelectionDisabled.Visible = false;

                    splitMain.Panel2Collapsed = false;
                    splitMain.Panel2.Show();

                    checkboxMultiSelectionEnabled.Visible = true;
                    splitContainerLowerPane.Visible = true;
                    ((Control)lvSelectedItems).Visible = true;

                    // In multi-select mode the tree fills Panel1 less one pixel.
                    advTreeWorkSpaceLocations.AsControl().Height = (splitMain.Panel1.Height - 1);
                    advTreeWorkSpaceLocations.DragDropEnabled = MultiSelectionEnabled;
                    advTreeWorkSpaceLocations.MultiSelect = MultiSelectionEnabled;
                }
                else
                {
                    MultiSelectionEnabled = false;

                    checkboxMultiSelectionDisabled.Checked = false;
                    checkboxMultiSelectionEnabled.Visible = false;

                    panelMultiSelectionDisabled.Visible = true;

                    splitMain.Panel2Collapsed = true;
                    splitMain.Panel2.Hide();

                    checkboxMultiSelectionEnabled.Visible = false;
                    splitContainerLowerPane.Visible = false;
                    ((Control)lvSelectedItems).Visible = false;

                    // The tree is shortened by the height of the single-select panel so the panel
                    // fits under it. Example: a Panel1 400 high and a panel 40 high give a tree
                    // 360 high.
                    advTreeWorkSpaceLocations.AsControl().Height = (splitMain.Panel1.Height - panelMultiSelectionDisabled.Height);
                    advTreeWorkSpaceLocations.DragDropEnabled = MultiSelectionEnabled;
                    advTreeWorkSpaceLocations.MultiSelect = MultiSelectionEnabled;
                }

            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.iWorkException, ex, "FilingLocationDialog.EnableMultiSelection");
            }
        }
        #endregion Send/File Dialog General Events

        #region Send/File Dialog Action Buttons Events



        /// <summary>
        /// Sends without filing. m_bSendfile is cleared, and each option is true only if its button
        /// is both visible and checked. Approve also comes from currentFilingAction being
        /// SendFileApprove. Handlers receive the args by ref and may change FilingEvent, which is
        /// copied back into the dialog's FilingEvent even when no handler is attached.
        /// </summary>
        protected void SendOnly_Click(object sender, System.EventArgs e)
        {
            try
            {
                m_bSendfile = false;

                bool bDelete = false;
                if (btDeleteAfterSending.Visible && btDeleteAfterSending.Checked)
                {
                    bDelete = true;
                }

                bool bPrivate = false;
                if (btFileAsPrivate.Visible && btFileAsPrivate.Checked)
                {
                    bPrivate = true;
                }

                bool bPrint = false;
                if (btPrint.Visible && btPrint.Checked)
                {
                    bPrint = true;
                }

                bool bApprove = false;
                if (btCustom.Visible && btCustom.Checked)
                {
                    bApprove = true;
                }
                else if (enumFilingOptions.SendFileApprove == currentFilingAction)
                {
                    bApprove = true;
                }

                bool bAcknowledge = false;
                if (btDocket.Visible && btDocket.Checked)
                {
                    bAcknowledge = true;
                }

                bool bRename = false;
                if (btRename.Visible && btRename.Checked)
                {
                    bRename = true;
                }

                FilingDialogEventArgs fileEvent = new FilingDialogEventArgs();
                if (FilingDialogEventHandlers != null)
                {
                    fileEvent.ActiveWindowHandle = Handle;
                    fileEvent.FilingEvent = FilingEvents.SendOnly;
                    fileEvent.FilingOptions.Approve = bApprove;
                    fileEvent.FilingOptions.Delete = bDelete;
                    fileEvent.FilingOptions.Docket = bAcknowledge;
                    fileEvent.FilingOptions.Print = bPrint;
                    fileEvent.FilingOptions.Private = bPrivate;
                    fileEvent.FilingOptions.Rename = bRename;
                    fileEvent.EmailDescription = string.Empty;
                    FilingDialogEventHandlers(ref fileEvent);
                }
                FilingEvent = fileEvent.FilingEvent;

                // When called off the UI thread, Close is marshalled through Invoke. On the UI
                // thread, setting DialogResult to OK ends the modal dialog.
                if (this.InvokeRequired)
                {
                    Log.Debug("Invoking automation close event handler");
                    InvokeCloseCallback invokeDelegate = new InvokeCloseCallback(Close);
                    Invoke(invokeDelegate, null);
                }
                else
                {
                    this.DialogResult = System.Windows.Forms.DialogResult.OK;
                }
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.iWorkException, ex, "FilingLocationsDialog.SendOnly_Click");
            }
        }

        /// <summary>
        /// Collects options and locations for filing, calls the handlers, and closes with OK unless
        /// a step stops it. An early return (repeated Enter, a plug-in cancel, the BCC warning, or
        /// no usable selection) leaves the method before DialogResult is set, so the dialog stays
        /// open.
        /// </summary>
        protected void SendAndFile_Click(object sender, System.EventArgs e)
        {
            Log.TraceEnter();
            var fileEvent = new FilingDialogEventArgs();

            try
            {
                m_bSendfile = true;

                DateTime oCurrentTime = DateTime.Now;
                // Ignores a second trigger within one second of the last one that was accepted.
                // Example: accepted at 10:00:00.0 and fired again at 10:00:00.6, 1 second after
                // the first is still later, so it returns. The timestamp is reset only when a
                // click gets through, so ignored repeats do not extend the window.
                if (m_oCancelSpuriouEnterEvent.AddSeconds(1) > oCurrentTime)
                {
                    Log.Debug("Cancel spurious Enter event");
                    Log.TraceExit();
                    return;
                }
                m_oCancelSpuriouEnterEvent = DateTime.Now;
                // In the send-and-file mode, plug-ins see an OK action first. A cancel from them
                // downgrades the action to send-only without filing, and their changes are
                // otherwise copied back through UpdateValuesFromCustomActions.
                if (FilingDialogModes.SendAndFileDialog == DialogMode)
                {
                    var s = this.CreateFormOKEventArgs();
                    daldaTia.Work.Tools.WPlugInHost.ThisHost.OnAction(daldaTia.Work.Tools.OutlookPlugInHost.SupportedActions.Ok, s);
                    if (s.Cancel)
                    {
                        currentFilingAction = enumFilingOptions.SendOnlyAndSkipFiling;
                        m_bSendfile = false;
                        Log.Debug("Custom Actions (PlugIn) Cancelled the event");
                        Log.TraceExit();
                        return;
                    }
                    this.UpdateValuesFromCustomActions(s);
                }

                if (ServerSettings.IsServerSideFilingEnabled())
                {
                    if (DialogResult.Cancel == SendAndFileBCCWarning.ShowBCCWarning(DialogMode))
                    {
                        return;
                    }
                }

                // In single-select mode the tree selection must first be added to the selected
                // locations. If that fails, filing stops unless AlwaysEnableFileButton allows
                // going on with no location.
                if (!MultiSelectionEnabled && !AddSelectedNodes(false))
                {
                    if (!AlwaysEnableFileButton)
                    {
                        Log.TraceExit();
                        return;
                    }
                }

                bool bDelete = false;
                if (btDeleteAfterSending.Visible && btDeleteAfterSending.Checked)
                {
                    bDelete = true;
                }

                bool bPrivate = false;
                if (btFileAsPrivate.Visible && btFileAsPrivate.Checked)
                {
                    bPrivate = true;
                }


                bool bPrint = false;
                if (btPrint.Visible && btPrint.Checked)
                {
                    bPrint = true;
                }

                bool bApprove = false;
                if (btCustom.Visible && btCustom.Checked)
                {
                    bApprove = true;
                }
                else if (enumFilingOptions.SendFileApprove == currentFilingAction)
                {
                    bApprove = true;
                }

                bool bAcknowledge = false;
                if (btDocket.Visible && btDocket.Checked)
                {
                    bAcknowledge = true;
                }

                bool bRename = false;
                if (btRename.Visible && btRename.Checked)
                {
                    bRename = true;
                }

                try
                {
                    // When sensitivity is enforced, any Outlook sensitivity other than normal
                    // forces the private option on, whatever the button says. Any exception in
                    // this check is swallowed, leaving bPrivate as the button set it.
                    if (ConfigFileReader.EnforceOutlookSensitivity)
                    {
                        if (oMailBeingSentOrFiled != null && oMailBeingSentOrFiled.InternalItem is Microsoft.Office.Interop.Outlook.MailItem)
                        {
                            var oEmail = oMailBeingSentOrFiled.InternalItem as Microsoft.Office.Interop.Outlook.MailItem;
                            if (Microsoft.Office.Interop.Outlook.OlSensitivity.olNormal != oEmail.Sensitivity)
                            {
                                bPrivate = true;
                            }
                        }
                    }
                }
                catch
                { }

                if (FilingDialogEventHandlers != null)
                {
                    fileEvent.MailItemObject = oMailBeingSentOrFiled;
                    // The primary location is taken from the chosen locations first. Only if there
                    // are none does it fall back to the first selected offline folder, and the
                    // whole offline list is then passed along.
                    if (!m_oSelectedLocationsObject.IsEmpty)
                    {
                        fileEvent.PrimaryLocationMoniker = m_oSelectedLocationsObject.PrimaryLocation.Moniker;
                    }
                    else if (0 < m_oSelectedOfflineFolders.Count)
                    {
                        var oTagItem = m_oSelectedOfflineFolders[0];
                        fileEvent.PrimaryLocationMoniker = oTagItem.ObjID;
                        fileEvent.m_oSelectedOfflineFolders = m_oSelectedOfflineFolders;
                    }

                    fileEvent.RestObjectCache = mRESTObjectCache;
                    fileEvent.SelectedLocations = m_oSelectedLocationsObject;
                    fileEvent.FilingOptions.Approve = bApprove;
                    fileEvent.FilingOptions.Delete = bDelete;
                    fileEvent.FilingOptions.Docket = bAcknowledge;
                    fileEvent.FilingOptions.Rename = bRename;
                    fileEvent.FilingOptions.Print = bPrint;
                    fileEvent.FilingOptions.Private = bPrivate;
                    // The event is File in the plain filing mode and SendAndFile in every other
                    // mode.
                    fileEvent.FilingEvent = (DialogMode == FilingDialogModes.FilingDialog) ? FilingEvents.File : FilingEvents.SendAndFile;
                    fileEvent.IsOffSite = IsOffSite;
                    fileEvent.ActiveWindowHandle = Handle;
                    fileEvent.CurrentFilingAction = currentFilingAction;
                    // The email description is sent only when changing it is allowed; otherwise
                    // the handlers receive an empty string.
                    if (m_bAllowEmailDescriptionChange)
                    {
                        fileEvent.EmailDescription = GetEmailDescription();
                    }
                    else
                    {
                        fileEvent.EmailDescription = string.Empty;
                    }

                    FilingDialogEventHandlers(ref fileEvent);
                }
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.iWorkException, ex, "FilingLocationDialog.SendAndFile_Click");
            }

            // A handler can keep the dialog open by setting FilingEvent to Cancel; any other value
            // closes it with OK, including after a caught exception.
            if (fileEvent.FilingEvent != FilingEvents.Cancel)
            {
                this.DialogResult = System.Windows.Forms.DialogResult.OK;
            }
            Log.TraceExit();
        }

        #endregion Send/File Dialog Action Buttons Events

        #region Tree Event
        /// <summary>
        /// Fills a node's children on first expansion. A node that already has children only
        /// restores a stored highlight; otherwise children are loaded from the node's tag data
        /// through the REST cache or service. The expander is hidden when there turns out to be
        /// nothing to show.
        /// </summary>
        private void advTreeWorkSpaceLocations_BeforeExpand(object sender, IWorkspaceLocationsNode node)
        {
            DateTime startTime = DateTime.Now;
            Log.Debug("Start Time:  " + startTime.ToString(CultureInfo.InvariantCulture));
            try
            {
                // One-shot flag: it is set just before the code selects a stored highlight node
                // below, and the next BeforeExpand that arrives, such as one raised by that
                // selection, is skipped and the flag cleared.
                if (m_bDiscardNextExpansionEvent)
                {
                    m_bDiscardNextExpansionEvent = false;
                    return;
                }

                var oSelectedTreeNode = node as IWorkspaceLocationsNode;
                if (oSelectedTreeNode == null) { Log.Error("Selected node is null"); return; }

                if (oSelectedTreeNode.Nodes != null && oSelectedTreeNode.Nodes.Count > 0)
                {
                    Log.Debug("Node already filled up");
                    TagItems oTagItem = oSelectedTreeNode.Tag as TagItems;

                    // For top-level nodes and children of the Suggested or Recent groups that were
                    // filled earlier, re-expanding reselects the deep folder that ExpandTreeNode
                    // found the first time.
                    if ((oSelectedTreeNode.Parent == null ||
                    oSelectedTreeNode.Parent.Equals(advTreeWorkSpaceLocations.SuggestedLocationsNode) || oSelectedTreeNode.Parent.Equals(advTreeWorkSpaceLocations.RecentLocationsNode)) &&
                    null != oTagItem && null != oTagItem.NodeToHighlightOnExpand)
                    {
                        m_bDiscardNextExpansionEvent = true;
                        advTreeWorkSpaceLocations.SelectedNode = oTagItem.NodeToHighlightOnExpand as IWorkspaceLocationsNode;
                    }
                }
                else
                {
                    // GetTagData is first tried with the cached data. If it yields nothing,
                    // DoSnapConnect is tried with the node's ID and the lookup is repeated once.
                    // If it still fails, the node is treated as having no children.
                    TagData oTagData = ((TagItems)(oSelectedTreeNode.Tag))?.GetTagData(false, mRESTObjectCache);
                    if (oTagData == null)
                    {
                        if (DoSnapConnect(GetIDFromNode(oSelectedTreeNode)))
                        {
                            oTagData = ((TagItems)(oSelectedTreeNode.Tag))?.GetTagData(false, mRESTObjectCache);
                        }

                        if (oTagData == null)
                        {
                            oSelectedTreeNode.ExpandVisibility = EWorkspaceLocationsNodeExpandVisibility.Hidden;
                            Log.Debug("Tagdata is null.");
                            return;
                        }
                    }
                    Log.Debug("GetTagData for selected node. Tag Item: " + oSelectedTreeNode.Tag?.ToString());

                    // A node whose tag has no FolderID is left as it is, with no children and its
                    // expander unchanged.
                    if (!String.IsNullOrEmpty(oTagData.FolderID))
                    {
                        Log.Debug("FolderID is valid one. get folder object...");

                        IWFolder oSelectedIMFolder = null;
                        IWWorkspace oSelectedIMWorkspace = null;
                        try
                        {
                            // Without a preloaded object the moniker is resolved as a folder
                            // through the REST client, so only the folder branch below can apply.
                            // A preloaded object may instead be a workspace.
                            if (oTagData.WorkObject == null)
                            {
                                var IwClient = ConnectionMgr.GetRestClientByObjectID(oTagData.Moniker);
                                mRESTObjectCache.GetFolder(IwClient, oTagData.Moniker, out oSelectedIMFolder);
                            }
                            else
                            {
                                oSelectedIMFolder = oTagData.WorkObject as IWFolder;
                                oSelectedIMWorkspace = oTagData.WorkObject as IWWorkspace;
                            }
                        }
                        catch (Exception oEx)
                        {
                            WProdCloudLog.PublishException(ExceptionType.iwClientException, oEx, "FilingLocationsDialog.advTreeWorkSpaceLocations_BeforeExpand");
                        }
                        if (oSelectedIMFolder != null || oSelectedIMWorkspace != null)
                        {
                            Log.Debug("Folder object is valid");

                            IWObjects oSubFolders = null;

                            if (oSelectedIMWorkspace != null)
                            {
                                Log.Debug("Object Type is workspace");

                                string vMsg = string.Empty;
                                // A workspace is registered in the cache, then up to 1000 of its
                                // children are requested. If the server or REST service is
                                // missing, oSubFolders stays null and the node is left untouched;
                                // an empty result hides the expander.
                                mRESTObjectCache.AddClientMatter(oSelectedIMWorkspace);
                                ConnectionMgr.CurrentServer?.RestService?.GetWorkspaceChildren(
                                    new WObject(oSelectedIMWorkspace.Database, oSelectedIMWorkspace.ID),
                                    1000,
                                    out oSubFolders,
                                    ref vMsg);
                                if (oSubFolders != null)
                                {
                                    if (0 >= oSubFolders.Count)
                                    {
                                        oSelectedTreeNode.ExpandVisibility = EWorkspaceLocationsNodeExpandVisibility.Hidden;
                                    }
                                    else
                                    {
                                        Log.Debug("Populating workspace folders...");
                                        for (int nIndex = 0; nIndex < oSubFolders.Count; nIndex++)
                                        {
                                            WFolder aSubFolder = oSubFolders.Item(nIndex) as WFolder;

                                            if (aSubFolder == null || !aSubFolder.IsDisplayableFolderType()) continue;
                                            AddNewNode(oSelectedTreeNode, aSubFolder, false);
                                        }
                                        Log.Debug("Done Populating workspace folders");
                                    }
                                }
                            }
                            else
                            {
                                try
                                {
                                    // For top-level nodes and direct children of the Suggested,
                                    // Recent or Browsed groups that carry a RootFolder, the
                                    // children of that root are listed rather than those of the
                                    // folder itself. FolderPath is then used to open the tree down
                                    // to the folder. Any failure here is swallowed and treated as
                                    // no subfolders.
                                    if ((null == oSelectedTreeNode.Parent ||
                                        oSelectedTreeNode.Parent.Equals(advTreeWorkSpaceLocations.SuggestedLocationsNode) ||
                                        oSelectedTreeNode.Parent.Equals(advTreeWorkSpaceLocations.RecentLocationsNode) ||
                                        oSelectedTreeNode.Parent.Equals(advTreeWorkSpaceLocations.BrowsedLocationNode)) &&
                                        null != oTagData.RootFolder)
                                    {
                                        oSubFolders = EMMUtilities.GetChildren.Invoke(oTagData.RootFolder);
                                    }
                                    else
                                    {
                                        oSubFolders = EMMUtilities.GetChildren.Invoke(oSelectedIMFolder);
                                    }
                                }
                                catch { }

                                if (oSubFolders == null)
                                {
                                    Log.Debug("Subfolders is null");
                                }
                                else
                                {
                                    Log.Debug("Got subfolders");
                                    if (0 >= oSubFolders.Count)
                                    {
                                        oSelectedTreeNode.ExpandVisibility = EWorkspaceLocationsNodeExpandVisibility.Hidden;
                                    }
                                    else
                                    {
                                        // Sorting happens only when the preference has a value;
                                        // its bool is handed to NameComparer unchanged. With no
                                        // value the server order is kept.
                                        bool? oNodeSortOrder = Preferences.FilingLocationsDialog.FoldersSortOrder;
                                        if (oNodeSortOrder.HasValue)
                                        {
                                            Log.Debug("FoldersSortOrder is '" + oNodeSortOrder.Value + "'; let's sort the folders list");
                                            oSubFolders.Sort(new NameComparer(oNodeSortOrder.Value));
                                        }

                                        Log.Debug("Populating subfolders..");
                                        advTreeWorkSpaceLocations.SuspendTreeLayout();

                                        IWObject expandedFolder = null;
                                        IWorkspaceLocationsNode expandedNode = null;
                                        // The expander is hidden first and shown again only once a
                                        // displayable child is added, so a folder whose children
                                        // are all filtered out ends up without one. Tree layout is
                                        // suspended while the nodes are added.
                                        oSelectedTreeNode.ExpandVisibility = EWorkspaceLocationsNodeExpandVisibility.Hidden;

                                        for (int nIndex = 0; nIndex < oSubFolders.Count; nIndex++)
                                        {
                                            WFolder aSubFolder = oSubFolders.Item(nIndex) as WFolder;
                                            if (aSubFolder == null || !aSubFolder.IsDisplayableFolderType()) continue;
                                            var subNode = AddNewNode(oSelectedTreeNode, aSubFolder, false);
                                            oSelectedTreeNode.ExpandVisibility = EWorkspaceLocationsNodeExpandVisibility.Visible;

                                            // Looks for the child that matches FolderPath entry 1.
                                            // That folder and its node seed ExpandTreeNode, which
                                            // continues from entry 2 downward.
                                            if (oTagData.FolderPath != null && aSubFolder.HasSameID(oTagData.FolderPath[1]))
                                            {
                                                expandedNode = subNode;
                                                expandedFolder = aSubFolder;
                                            }
                                        }

                                        // The deepest node reached along FolderPath is stored on
                                        // this node's TagItems, so a later expansion can reselect
                                        // it through the branch near the top of this method.
                                        IWorkspaceLocationsNode highlightedNode = null;
                                        ExpandTreeNode(expandedFolder, expandedNode, oTagData.FolderPath, ref highlightedNode);
                                        if (highlightedNode != null)
                                        {
                                            ((TagItems)oSelectedTreeNode.Tag).NodeToHighlightOnExpand = highlightedNode;
                                        }

                                        advTreeWorkSpaceLocations.ResumeTreeLayout();
                                        DateTime endTime = DateTime.Now;
                                        TimeSpan t = endTime - startTime;
                                        Log.Debug("End Time:  " + endTime.ToString(CultureInfo.InvariantCulture) + ". Time span: " + t.ToString());
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.iWorkException, ex, "FilingLocationDialog.advTreeWorkSpaceLocations_BeforeExpand");
            }
        }



        #endregion
        #region Get Filing Location

        /// <summary>
        /// Returns the list held by the selected-locations object, or null when that object does
        /// not exist.
        /// </summary>
        public virtual List<LocationInfo> GetSelectedLocations()
        {
            return m_oSelectedLocationsObject?.LocationObjects;
        }
        #endregion



        #region Tree Tooltip
        /// <summary>
        /// Sets the hover tooltip for a node. With full paths enabled, the text returned by
        /// GetSelectedPelveVioFolder for the node under the mouse is used as is. Otherwise the text
        /// is built from the folder or workspace objects, or from the node's tag when no folder can
        /// be resolved.
        /// </summary>
        private void advTreeWorkSpaceLocations_NodeMouseHover(object sender, IWorkspaceLocationsNode node)
        {
            try
            {
                var sMsg = "";
                IWFolder oIMFolder = null;
                IWWorkspace oIMWorkspace = null;
                if (m_bShowFullPathOnMouseHover)
                {
                    // Give the user some context on where this node lives within the WorkSite tree.
                    sMsg = GetSelectedPelveVioFolder(advTreeWorkSpaceLocations.MouseOverNode, ref oIMFolder, ref oIMWorkspace);
                }
                else
                {
                    GetSelectedPelveVioFolder(node, ref oIMFolder, ref oIMWorkspace);
                    // A workspace is used in place of the folder when only a workspace came back;
                    // the cast yields null if it is not an IWFolder.
                    if ((oIMFolder == null) && (oIMWorkspace != null))
                    {
                        oIMFolder = oIMWorkspace as IWFolder;
                    }

                    // With no folder object, the tooltip comes from TagItems: database, workspace
                    // and folder lines, or just the node text when the tag is of another type.
                    if (oIMFolder == null)
                    {
                        if (node != null)
                        {
                            TagItems oTagItem = node.Tag as TagItems;
                            if (oTagItem == null)
                            {
                                sMsg = node.Text;
                            }
                            else
                            {
                                var sb = new StringBuilder();

                                sb.Append(sMsg)
                                    .Append(LocalizableResources.DatabaseLabel).Append(": ").Append(oTagItem.Database).Append("\r\n")
                                    .Append(LocalizableResources.WorkspaceLabel).Append(": ").Append(oTagItem.WorkspaceName).Append("\r\n")
                                    .Append(LocalizableResources.FolderLabel).Append(": ").Append(oTagItem.FolderName).Append("\r\n");
                                sMsg = sb.ToString();
                            }
                        }
                    }
                    else if (WSTypes.WS_WORKSPACE == oIMFolder.ObjectType)
                    {
                        sMsg = String.Format("{0}: {1}\r\n{2}: {3}\r\n", LocalizableResources.DatabaseLabel, oIMFolder.Database, LocalizableResources.WorkspaceLabel, oIMWorkspace != null ? oIMWorkspace.Name : "");
                    }
                    else
                    {
                        sMsg = String.Format("{0}: {1}\r\n{2}: {3}\r\n{4}: {5}\r\n",
                            LocalizableResources.DatabaseLabel, oIMFolder.Database,
                            LocalizableResources.WorkspaceLabel, oIMWorkspace != null ? oIMWorkspace.Name : "",
                            LocalizableResources.FolderLabel, oIMFolder.Name);
                    }
                }

                advTreeWorkSpaceLocations.SetTreeTooltip(toolTip1, sMsg);
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.iWorkException, ex, "FilingLocationsDialog.advTreeWorkSpaceLocations_NodeMouseHover");
            }
        }

        /// <summary>
        /// Clears the tooltip text when the mouse leaves a node, so it does not stay with the node
        /// that is no longer under the pointer.
        /// </summary>
        private void advTreeWorkSpaceLocations_NodeMouseLeave(object sender, IWorkspaceLocationsNode node)
        {
            try
            {
                advTreeWorkSpaceLocations.SetTreeTooltip(toolTip1, "");
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.iWorkException, ex, "FilingLocationDialog.advTreeWorkSpaceLocations_NodeMouseLeave");
            }
        }

        #endregion

        #region Client and Matter Entry Event

        /// <summary>
        /// The Add button queues the current tree selection into the selected-locations list
        /// without waiting for it to finish.
        /// </summary>
        private void AddToSelectedLocations_Click(object sender, System.EventArgs e)
        {
            try
            {
                AddSelectedNodesAsynch(false);
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.iWorkException, ex, "FilingLocationDialog.AddToSelectedLocations_Click");
            }
        }

        /// <summary>
        /// Up, Down and Tab clear queryCustom1Attributes, and any other key except Return sets it.
        /// Return first commits the current client attribute through SelectCustom1Attribute, then
        /// runs the workspace search.
        /// </summary>
        private void textBoxClient_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            try
            {
                if ((e.KeyCode == Keys.Up) || (e.KeyCode == Keys.Down) || (e.KeyCode == Keys.Tab))
                {
                    queryCustom1Attributes = false;
                }
                else if (e.KeyCode == Keys.Return)
                {
                    SelectCustom1Attribute();
                    DoWorkSpaceSearch();
                }
                else
                {
                    queryCustom1Attributes = true;
                }
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.iWorkException, ex, "FilingLocationDialog.textBoxClient_PreviewKeyDown");
            }
        }

        /// <summary>
        /// Same scheme for the matter box: navigation keys clear queryCustom2Attributes, any other
        /// key except Return sets it, and Return commits through SelectCustom2Attribute before
        /// searching.
        /// </summary>
        private void textBoxMatter_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            try
            {
                if ((e.KeyCode == Keys.Up) || (e.KeyCode == Keys.Down) || (e.KeyCode == Keys.Tab))
                {
                    queryCustom2Attributes = false;
                }
                else if (e.KeyCode == Keys.Return)
                {
                    SelectCustom2Attribute();
                    DoWorkSpaceSearch();
                }
                else
                {
                    queryCustom2Attributes = true;
                }
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.iWorkException, ex, "FilingLocationDialog.textBoxMatter_PreviewKeyDown");
            }
        }
        #endregion Client and Matter Entry Events
    }
}
#pragma warning restore 612
