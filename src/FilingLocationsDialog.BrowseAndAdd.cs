/*
 * Builds the browse-and-add part of the filing locations dialog. ReplaceDummyControls swaps
 * designer placeholders for the real search box, the workspace tree and, when configured, the
 * send-and-file and browse split buttons, then wires their events. The browse split button either
 * opens the location browser or runs an external location-groups COM command.
 * GetEnableBrowseLocationGroups creates that command once and keeps it in
 * m_oBrowseLocationGroupsCmd, and the command's context items carry folder email addresses back to
 * be looked up and added. Tree double-clicks and context-menu items feed AddSelectedNodes, which
 * turns each selected node's tag into a folder or workspace, validates it and adds it to the
 * selection. Most event handlers catch and publish exceptions instead of letting them reach the
 * form.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Diagnostics;
using System.Windows.Forms;
using System.Windows.Forms.TreeListView;
using daldaTia.IWInterfaces;
using pelveVioEMMCommon;
using daldaTia.Utilities;
using daldaTia.IManExportMessages;
using iwForms;
using daldaTia.iwObjects;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Globalization;
using iwEnums = daldaTia.IWInterfaces.Enumerations;
using iwObjects = daldaTia.iwObjects;
using System.Linq;
using pelveVioEMMCommonObjects;

namespace teldeRa
{
    /// <summary>
    /// Filing locations dialog
    /// </summary>
    public partial class FilingLocationsDialog : LocalizableFilingLocationsDialog, IFilingLocationsDialogAutomation, IFilingLocationsDialogHostCallback
    {
        /// <summary>
        /// replaces the dummy controls with actual controls
        /// </summary>
        private void ReplaceDummyControls()
        {
            Log.TraceEnter();
            try
            {
                // Layout stays suspended while the placeholders are swapped, so the panels are
                // laid out once at ResumeLayout with every replacement control already in place.
                this.SuspendLayout();

                // SetTabIndices runs first because each swap below reads the placeholder's
                // TabIndex and then overwrites the m_ControlIndices entry under that index with
                // the replacement control.
                SetTabIndices();

                // replace dummy controls for objects that were not intialized in the designer file.
                int lItemIndex = this.panelSearchBoxHolder.Controls.IndexOf(this.sendAndFileSearchBoxControl1_Dummy);
                // Each swap follows the same steps. It reads the placeholder's position in its
                // parent's Controls collection and its TabIndex, then removes it and adds the real
                // control. SetChildIndex restores that position so docking and z-order stay as
                // designed. Finally the TabIndex is copied and the control is recorded in
                // m_ControlIndices under it.
                int lTabIndex = ((Control)this.sendAndFileSearchBoxControl1_Dummy).TabIndex;
                this.panelSearchBoxHolder.Controls.Remove(this.sendAndFileSearchBoxControl1_Dummy);

                this.sendAndFileSearchBoxControl1 = new SendAndFileSearchBoxControl();
                this.panelSearchBoxHolder.Controls.Add(this.sendAndFileSearchBoxControl1);
                this.panelSearchBoxHolder.Controls.SetChildIndex(this.sendAndFileSearchBoxControl1, lItemIndex);

                this.sendAndFileSearchBoxControl1.TabIndex = lTabIndex;
                this.m_ControlIndices[lTabIndex] = this.sendAndFileSearchBoxControl1;

                this.sendAndFileSearchBoxControl1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
                this.sendAndFileSearchBoxControl1.BorderStyle = BorderStyle.FixedSingle;
                this.sendAndFileSearchBoxControl1.Font = new Font("Segoe UI", 9F);
                this.sendAndFileSearchBoxControl1.Location = new Point(0, 0);
                this.sendAndFileSearchBoxControl1.Margin = new Padding(14, 16, 14, 16);
                this.sendAndFileSearchBoxControl1.MultiLevel = false;
                this.sendAndFileSearchBoxControl1.Name = "sendAndFileSearchBoxControl1";
                // The search box is sized to fill its holder panel exactly, and because its Anchor
                // includes Left and Right it widens with the panel afterwards.
                this.sendAndFileSearchBoxControl1.Width = this.panelSearchBoxHolder.Width;
                this.sendAndFileSearchBoxControl1.Height = this.panelSearchBoxHolder.Height;
                this.sendAndFileSearchBoxControl1.UserSelected = false;

                lItemIndex = this.splitMain.Panel1.Controls.IndexOf(this.advTreeWorkSpaceLocations_Dummy);
                lTabIndex = ((Control)this.advTreeWorkSpaceLocations_Dummy).TabIndex;
                this.splitMain.Panel1.Controls.Remove((Control)this.advTreeWorkSpaceLocations_Dummy);

                // The tree comes from a factory and is added through AddToControls, so the
                // underlying Control is reached through AsControl for its child index, tab index,
                // anchor and size.
                this.advTreeWorkSpaceLocations = WorkspaceLocationsUserControl.CreateInstance();
                this.advTreeWorkSpaceLocations.AddToControls(this.splitMain.Panel1.Controls);
                Control lNewTreeControl = this.advTreeWorkSpaceLocations.AsControl();
                this.splitMain.Panel1.Controls.SetChildIndex(lNewTreeControl, lItemIndex);
                lNewTreeControl.TabIndex = lTabIndex;
                this.m_ControlIndices[lTabIndex] = lNewTreeControl;
                lNewTreeControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

                // Set the size by accounting for the panel padding.
                lNewTreeControl.Name = "advTreeWorkSpaceLocations";
                // Width excludes the panel's horizontal padding and height is one pixel short of
                // the panel. For example, a 300 by 400 panel with 5-pixel left and right padding
                // gives a tree of 290 by 399.
                lNewTreeControl.Size = new Size(this.splitMain.Panel1.Width - this.splitMain.Panel1.Padding.Left -
                                                                this.splitMain.Panel1.Padding.Right, this.splitMain.Panel1.Height - 1);
                // MultiSelectionEnabled drives both drag-and-drop and multi-select, so a
                // single-selection dialog gets neither behaviour.
                this.advTreeWorkSpaceLocations.DragDropEnabled = MultiSelectionEnabled;
                this.advTreeWorkSpaceLocations.MultiSelect = MultiSelectionEnabled;
                // These handlers route tree input into this dialog. A mouse-down sets the context
                // menu for the pressed node, and a double-click either adds the selected nodes or
                // runs the default operation.
                this.advTreeWorkSpaceLocations.BeforeExpand += new EventHandler<IWorkspaceLocationsNode>(this.advTreeWorkSpaceLocations_BeforeExpand);
                this.advTreeWorkSpaceLocations.TreeContextMenuOpening += new EventHandler(this.advTreeWorkSpaceLocations_TreeContextMenu_Opening);
                this.advTreeWorkSpaceLocations.TreeKeyUp += new KeyEventHandler(this.advTreeWorkSpaceLocations_KeyUp);
                this.advTreeWorkSpaceLocations.TreeMouseClick += new MouseEventHandler(this.advTreeWorkSpaceLocations_MouseClick);
                this.advTreeWorkSpaceLocations.NodeDoubleClick += new EventHandler<IWorkspaceLocationsNode>(this.advTreeWorkSpaceLocations_NodeDoubleClick);
                this.advTreeWorkSpaceLocations.NodeMouseDown += new EventHandler<IWorkspaceLocationsNode>(this.advTreeWorkSpaceLocations_NodeMouseDown);
                this.advTreeWorkSpaceLocations.NodeMouseLeave += new EventHandler<IWorkspaceLocationsNode>(this.advTreeWorkSpaceLocations_NodeMouseLeave);
                this.advTreeWorkSpaceLocations.NodeMouseHover += new EventHandler<IWorkspaceLocationsNode>(this.advTreeWorkSpaceLocations_NodeMouseHover);

                // setup send & file - split button control

                if (ConfigFileReader.ShowApproveAsDropDown)
                {
                    // Size this split button
                    this.panelSplitButtonHolder.Size = new Size(200, this.buttonSendOnly.Height);
                    // The holder starts 200 pixels wide at the height of the Send Only button, and
                    // AutoSize then lets it grow to fit the localized split-button text.
                    this.panelSplitButtonHolder.AutoSize = true;

                    // replace dummy controls for objects that were not intialized in the designer file.
                    lItemIndex = this.panelSplitButtonHolder.Controls.IndexOf(splitButtonSendAndFile_Dummy);
                    lTabIndex = ((Control)splitButtonSendAndFile_Dummy).TabIndex;
                    this.panelSplitButtonHolder.Controls.Remove(this.splitButtonSendAndFile_Dummy);

                    this.splitButtonSendAndFile = new SplitButton();
                    this.panelSplitButtonHolder.Controls.Add(this.splitButtonSendAndFile);
                    this.panelSplitButtonHolder.Controls.SetChildIndex(this.splitButtonSendAndFile, lItemIndex);
                    this.splitButtonSendAndFile.TabIndex = lTabIndex;
                    this.m_ControlIndices[lTabIndex] = this.splitButtonSendAndFile;

                    // The send-and-file split button is created only when ShowApproveAsDropDown is
                    // set; otherwise the placeholder stays in its panel and splitButtonSendAndFile
                    // is not assigned here.
                    this.splitButtonSendAndFile.Visible = true;
                    this.splitButtonSendAndFile.AutoSize = true;
                    this.splitButtonSendAndFile.ImageAlign = ContentAlignment.MiddleLeft;
                    this.splitButtonSendAndFile.TextImageRelation = TextImageRelation.ImageBeforeText;
                    this.splitButtonSendAndFile.Dock = DockStyle.Fill;
                    this.splitButtonSendAndFile.Margin = new Padding(0, 0, 0, 0);
                    this.splitButtonSendAndFile.Name = "splitButtonSendAndFile";
                    this.splitButtonSendAndFile.Text = daldaTia.Common.Properties.LocalizableResources.SendAndFileLabelWithHotKey;
                    this.splitButtonSendAndFile.UseVisualStyleBackColor = true;
                    this.splitButtonSendAndFile.Enabled = true;
                    this.splitButtonSendAndFile.Click += new System.EventHandler(this.SplitButton_Click);
                    this.splitButtonSendAndFile.KeyUp += new System.Windows.Forms.KeyEventHandler(this.SplitButton_KeyUp);
                }

                // GetEnableBrowseLocationGroups also creates and caches the location-groups
                // command on its first call, so whenever the browse split button is built,
                // m_oBrowseLocationGroupsCmd is already set. If the ProgID is empty or cannot be
                // loaded, this branch is skipped and the plain Browse button stays in the layout.
                if (GetEnableBrowseLocationGroups())
                {
                    // replace dummy controls for objects that were not intialized in the designer file.
                    lItemIndex = this.panelBrowseButtonHolder.Controls.IndexOf(splitButtonBrowse_Dummy);
                    lTabIndex = ((Control)splitButtonBrowse_Dummy).TabIndex;
                    this.panelBrowseButtonHolder.AutoSize = true;

                    this.panelBrowseButtonHolder.Controls.Remove(splitButtonBrowse_Dummy);

                    this.splitButtonBrowse = new SplitButton();
                    this.panelBrowseButtonHolder.Controls.Add(this.splitButtonBrowse);
                    this.panelBrowseButtonHolder.Controls.SetChildIndex(this.splitButtonBrowse, lItemIndex);
                    this.splitButtonBrowse.TabIndex = lTabIndex;
                    this.splitButtonBrowse.ImageAlign = ContentAlignment.MiddleLeft;
                    this.splitButtonBrowse.TextImageRelation = TextImageRelation.ImageBeforeText;
                    this.splitButtonBrowse.Dock = DockStyle.Fill;
                    this.splitButtonBrowse.Margin = new Padding(0, 0, 0, 0);
                    this.splitButtonBrowse.Name = "splitButtonBrowse";
                    this.splitButtonBrowse.Text = daldaTia.Common.Properties.LocalizableResources.labelBrowse;
                    this.splitButtonBrowse.UseVisualStyleBackColor = true;
                    this.splitButtonBrowse.Visible = true;
                    this.splitButtonBrowse.Enabled = true;
                    // Clicking the main part of the split button browses locations directly, while
                    // its drop-down part shows this menu with the Locations and Location Groups
                    // entries. Closing the menu stamps m_oBrowseDialogCloseTimeStamp, which the
                    // KeyUp handler checks.
                    this.splitButtonBrowse.SplitMenuStrip = contextMenuStripBrowseLocationsDropDown;
                    this.contextMenuStripBrowseLocationsDropDown.Closed += ContextMenuStripBrowseLocationsDropDown_Closed;

                    this.toolStripMenuItemBrowseLocation.Text = daldaTia.Common.Properties.LocalizableResources.Locations;
                    this.toolStripMenuItemBrowseLocation.ToolTipText = daldaTia.Common.Properties.LocalizableResources.Locations;
                    try
                    {
                        // The command's own MenuText and Screentip label the groups entry. If
                        // reading either one throws, the localized Location Groups text is used
                        // for it instead.
                        this.toolStripMenuItemBrowseLocationsGroup.Text = (string)this.m_oBrowseLocationGroupsCmd.MenuText;
                    }
                    catch
                    {
                        this.toolStripMenuItemBrowseLocationsGroup.Text = daldaTia.Common.Properties.LocalizableResources.LocationGroups;
                    }

                    try
                    {
                        this.toolStripMenuItemBrowseLocationsGroup.ToolTipText = (string)this.m_oBrowseLocationGroupsCmd.Screentip;
                    }
                    catch
                    {
                        this.toolStripMenuItemBrowseLocationsGroup.ToolTipText = daldaTia.Common.Properties.LocalizableResources.LocationGroups;
                    }

                    // Each menu item carries its enumBrowseOptions value in Tag, so the one shared
                    // Click handler can tell which browse to run.
                    toolStripMenuItemBrowseLocation.Tag = enumBrowseOptions.BrowseLocations;
                    toolStripMenuItemBrowseLocationsGroup.Tag = enumBrowseOptions.BrowseLocationsGroups;

                    toolStripMenuItemBrowseLocation.Click += ToolStripMenuItemBrowse_Click;
                    toolStripMenuItemBrowseLocationsGroup.Click += ToolStripMenuItemBrowse_Click;

                    this.panelBrowseButtonHolder.Visible = true;
                    this.panelBrowseButtonHolder.Enabled = true;
                    this.splitButtonBrowse.Click += new System.EventHandler(this.SplitButtonBrowse_Click);

                    this.splitButtonBrowse.KeyUp += new System.Windows.Forms.KeyEventHandler(this.SplitButtonBrowse_KeyUp);

                    //Reconfigure the position of the button
                    lItemIndex = this.tableLayoutMain.Controls.IndexOf(this.buttonBrowse);
                    // The old Browse button is taken out of tableLayoutMain, and the holder panel
                    // takes its child index, location and margin. The button's tab index now maps
                    // to the split button in m_ControlIndices, so tab order is unchanged.
                    lTabIndex = buttonBrowse.TabIndex;
                    Point oButtonBrowseLocation = buttonBrowse.Location;
                    Padding oButtonBrowsePadding = buttonBrowse.Margin;
                    this.tableLayoutMain.Controls.Remove(buttonBrowse);
                    this.tableLayoutMain.Controls.Add(this.panelBrowseButtonHolder);
                    this.tableLayoutMain.Controls.SetChildIndex(this.panelBrowseButtonHolder, lItemIndex);
                    this.panelBrowseButtonHolder.Location = oButtonBrowseLocation;
                    this.panelBrowseButtonHolder.Margin = oButtonBrowsePadding;
                    this.panelBrowseButtonHolder.Anchor = AnchorStyles.Bottom;
                    this.m_ControlIndices[lTabIndex] = this.splitButtonBrowse;
                }

                this.ResumeLayout();
            }
            catch (Exception oEx)
            {
                // An exception during the swaps is published as critical, and the dialog keeps
                // whichever controls were swapped before the failure.
                WProdCloudLog.PublishException(ExceptionType.ErrorCritical, oEx, "FilingLocationsDialog.ReplaceDummyControls");
            }

            Log.TraceExit();
        }

        private void ContextMenuStripBrowseLocationsDropDown_Closed(object sender, ToolStripDropDownClosedEventArgs e)
        {
            // The close time lets SplitButtonBrowse_KeyUp ignore a key released just after the
            // drop-down menu closes.
            m_oBrowseDialogCloseTimeStamp = DateTime.Now;
        }

        private void ToolStripMenuItemBrowse_Click(object sender, EventArgs e)
        {
            try
            {
                // The sender is cast directly and its Tag unboxed to enumBrowseOptions; any
                // exception from either step is published by the catch below. A value matching
                // neither case does nothing.
                ToolStripMenuItem oToolStripMenuItem = (ToolStripMenuItem)sender;
                if (oToolStripMenuItem != null)
                {
                    enumBrowseOptions enumBrowseOption = (enumBrowseOptions)oToolStripMenuItem.Tag;
                    switch (enumBrowseOption)
                    {
                        case enumBrowseOptions.BrowseLocations:
                            BrowseWorkSiteLocation();
                            break;
                        case enumBrowseOptions.BrowseLocationsGroups:
                            InvokeBrowseGroupsCommand();
                            break;
                    }
                }
            }
            catch (Exception oEx)
            {
                WProdCloudLog.PublishException(ExceptionType.ErrorCritical, oEx, "FilingLocationsDialog.ToolStripMenuItemBrowse_Click");
            }
        }

        private void InvokeBrowseGroupsCommand()
        {
            // Runs the groups command in mode 0 and then reads its results back from the same
            // context-items collection. The results are a Refresh flag and an array of folder
            // email addresses, and each address is resolved to a folder and added to the
            // selection.
            IWContextItems oContextItems = null;
            try
            {
                if (m_oBrowseLocationGroupsCmd == null)
                {
                    Log.Warn("m_oBrowseLocationGroupsCmd is null");
                    return;
                }
                
                // The context items carry the inputs to the command and are also where Execute
                // leaves its results. Here the inputs are InvokeMode 0 and this form's window
                // handle under ParentWindow.
                oContextItems = ObjectsCreator.CreateWContextItems();
                oContextItems.Add("BrowseGroupCmd.InvokeMode", 0);
                oContextItems.Add("ParentWindow", this.Handle);
                m_oBrowseLocationGroupsCmd.Initialize(oContextItems);
                m_oBrowseLocationGroupsCmd.Execute();

                bool bFilingLocationsChanged = false;
                try
                {
                    //Check if cmd returned any Filing locations
                    bFilingLocationsChanged = (bool)oContextItems.ItemByName("BrowseGroupCmd.Refresh").Object;
                }
                catch { }

                // ItemByName can throw when an entry is absent, and the empty catch leaves the
                // flag false. A missing Refresh entry is therefore treated the same as a cancel,
                // and nothing is added.
                if (!bFilingLocationsChanged)
                {
                    //If no filing locations returned by command
                    Log.Info("BrowseGroupsCommand cancelled");
                    return;
                }
                
                //If any filing location returned
                Array locations = null;
                // A missing SelectedFilingLocations entry, or one whose value is not an Array,
                // leaves locations null, so the method logs an error and returns.
                try
                {
                    locations = oContextItems.ItemByName("BrowseGroupCmd.SelectedFilingLocations").Object as Array;
                }
                catch { }

                if (locations == null)
                {
                    Log.Error("Could not find a valid BrowseGroupCmd.SelectedFilingLocations");
                    return;
                }

                //Finally process each location
                int count = locations.GetLength(0);
                // Only the first dimension of the array is walked. An empty array is logged as an
                // error and nothing is added.
                if (0 >= count)
                {
                    Log.Error("No location found in BrowseGroupCmd.SelectedFilingLocations");
                    return;
                }

                for (int i = 0; i < count; i++)
                {
                    string emailAddress = string.Empty;
                    try
                    {
                        // An entry that is not a string becomes null through the as cast and is
                        // skipped like an empty one, so one bad entry does not stop the remaining
                        // addresses.
                        emailAddress = locations.GetValue(i) as string; //gets email address
                    }
                    catch (Exception) { continue; } // skip to next, try another location

                    if (string.IsNullOrEmpty(emailAddress))
                    {
                        continue;
                    }

                    //parse out folder objectid from email address
                    string databaseId = string.Empty;
                    // The address must parse to both a non-empty database id and a non-zero folder
                    // id; otherwise it is logged as invalid and skipped.
                    int folderId = 0;
                    if (!EMMUtilities.GetFolderIdFromEmailAddress(emailAddress, ref databaseId, ref folderId) ||
                        string.IsNullOrEmpty(databaseId) || folderId == 0)
                    {
                        Log.Warn("Invalid folder email address: " + emailAddress);
                        continue;
                    }

                    //Get the proper rest client
                    IiClientV2 client = ConnectionMgr.GetRestClientByObjectID(emailAddress);
                    IWFolder wFolder;
                    mRESTObjectCache.GetFolder(client, emailAddress, out wFolder);
                    if (wFolder == null)
                    {
                        Log.Error(string.Format("Error: Invalid folder id {0} for database {1}", folderId, databaseId));
                        continue;
                    }

                    // Valid folders are added in array order, so three good addresses lead to
                    // three AddFolderToSelection calls.
                    AddFolderToSelection(wFolder);
                }

            }
            catch (Exception oEx)
            {
                WProdCloudLog.PublishException(ExceptionType.ErrorCritical, oEx, "FilingLocationsDialog.InvokeBrowseGroupsCommand");
            }
            finally
            {
                // The context-items object is released in finally, whether the command ran,
                // returned early or threw. Release happens only when it is a COM object.
                if (oContextItems != null && Marshal.IsComObject(oContextItems))
                {
                    Marshal.ReleaseComObject(oContextItems);
                }
            }
        }

        private void InvokeBrowseGroupsCommand(ListView.SelectedListViewItemCollection selectedItems)
        {
            // Mode 1 sends the command the email addresses of the chosen list-view items and reads
            // nothing back afterwards.
            IWContextItems oContextItems = null;
            try
            {
                if (m_oBrowseLocationGroupsCmd == null)
                {
                    Log.Warn("m_oBrowseLocationGroupsCmd is null");
                    return;
                }

                // If more list items are selected than there are entries in
                // m_oSelectedLocationsObject, an error is logged and the command does not run.
                if (selectedItems.Count > m_oSelectedLocationsObject.Count)
                {
                    Log.Error("Count of selected locations don't match");
                    return;
                }

                List<string> email_addresses = new List<string>();
                foreach (ListViewItem lvi in selectedItems)
                {
                    string email_address = "";
                    // A LocationInfo tag with a folder gives the address from that folder, while a
                    // LocationInfo without a folder is skipped. A TagItems tag gives the address
                    // from the tag. Any other tag, or an empty address, adds nothing to the list.
                    var li = lvi.Tag as LocationInfo;
                    if (li != null)
                    {
                        var folder = li.Folder;
                        if (folder == null)
                        {
                            continue;
                        }
                        email_address = EMMUtilities.GetFolderEmailAddress(folder, false, true);
                    }
                    else
                    {
                        var tag = lvi.Tag as TagItems;
                        if (tag != null)
                        {
                            email_address = EMMUtilities.GetFolderEmailAddressFromTag(tag, false, true);
                        }
                    }
                    if (!string.IsNullOrEmpty(email_address))
                    {
                        email_addresses.Add(email_address);
                    }
                }

                // When no address was collected, the context items are never created and the
                // command is not run.
                if (email_addresses.Count == 0)
                {
                    return;
                }

                oContextItems = ObjectsCreator.CreateWContextItems();
                oContextItems.Add("BrowseGroupCmd.InvokeMode", 1);
                // The addresses go in as a string array under the same SelectedFilingLocations key
                // that mode 0 reads its results from.
                oContextItems.Add("BrowseGroupCmd.SelectedFilingLocations", email_addresses.ToArray());
                oContextItems.Add("ParentWindow", this.Handle);
                m_oBrowseLocationGroupsCmd.Initialize(oContextItems);
                m_oBrowseLocationGroupsCmd.Execute();
            }
            catch (Exception oEx)
            {
                WProdCloudLog.PublishException(ExceptionType.ErrorCritical, oEx, "FilingLocationsDialog.InvokeBrowseGroupsCommand");
            }
            finally
            {
                if (oContextItems != null && Marshal.IsComObject(oContextItems))
                {
                    Marshal.ReleaseComObject(oContextItems);
                }
            }
        }

        private void SplitButtonBrowse_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                // A key released within 100 ms of the browse drop-down closing is ignored, so the
                // key that closed the menu does not also start a browse. With the menu closed at
                // time t, a key-up at t+80 ms returns here, while one at t+150 ms is handled.
                if (DateTime.Now <= m_oBrowseDialogCloseTimeStamp.AddMilliseconds(100))
                {
                    return;
                }

                // Only Enter and Space count as a press of the button; every other key does
                // nothing.
                if (Keys.Return == e.KeyCode || Keys.Space == e.KeyCode)
                {                    
                    BrowseWorkSiteLocation();
                }
            }
            catch (Exception oEx)
            {
                WProdCloudLog.PublishException(ExceptionType.ErrorCritical, oEx, "FilingLocationsDialog.SplitButtonBrowse_KeyUp");
            }
        }

        private void SplitButtonBrowse_Click(object sender, EventArgs e)
        {
            try
            {
                BrowseWorkSiteLocation();
            }
            catch (Exception oEx)
            {
                WProdCloudLog.PublishException(ExceptionType.ErrorCritical, oEx, "FilingLocationsDialog.SplitButtonBrowse_Click");
            }
        }

        private bool GetEnableBrowseLocationGroups()
        {
            bool enable = false;
            try
            {
                if (m_oBrowseLocationGroupsCmd != null)
                {
                    // A command created by an earlier call is reused, so the ProgID lookup and
                    // instance creation happen at most once per dialog.
                    return true;
                }
                Type oProgIdType = null;
                string sProgId = Preferences.FilingLocationsDialog.BrowseLocationGroupsProgId;
                if (!string.IsNullOrEmpty(sProgId))
                {
                    // Because throwOnError is true, an unregistered ProgID throws instead of
                    // returning null, and the catch turns that into false with a non-critical log.
                    // An empty preference leaves the type null, so the result stays false.
                    oProgIdType = Type.GetTypeFromProgID(sProgId, true);
                }
                
                if (null != oProgIdType)
                {
                    object oObjectToRelease = Activator.CreateInstance(oProgIdType);
                    // The feature is enabled only when the created object implements IWCommand;
                    // any other object leaves the field null and the result false.
                    m_oBrowseLocationGroupsCmd = oObjectToRelease as IWCommand;
                    enable = m_oBrowseLocationGroupsCmd != null;
                }
            }
            catch (Exception oEx)
            {
                enable = false;
                WProdCloudLog.PublishException(ExceptionType.ErrorNonCritical, oEx, "FilingLocationsDialog.GetEnableBrowseLocationGroups");
            }
            return enable;
        }

        private void advTreeWorkSpaceLocations_NodeMouseDown(object sender, IWorkspaceLocationsNode node)
        {
            // Each mouse-down on a node sets the tree's context menu for that node.
            SetTreeContextMenu(node);
        }
        private void advTreeWorkSpaceLocations_NodeDoubleClick(object sender, IWorkspaceLocationsNode node)
        {
            try
            {
                // With multi-select on, a double-click adds the selected nodes with error messages
                // shown. With it off, the double-click runs the dialog's default operation
                // instead.
                if (MultiSelectionEnabled)
                {
                    AddSelectedNodes(false);
                }
                else
                {
                    DoDefaultOperation();
                }
            }
            catch (Exception oEx)
            {
                WProdCloudLog.PublishException(ExceptionType.ErrorCritical, oEx, "FilingLocationsDialog.advTreeWorkSpaceLocations_NodeDoubleClick");
            }
        }

        private void DoDefaultOperation()
        {
            try
            {
                // Only the filing and send-and-file modes have a default operation, which is the
                // same as clicking Send and File with a null sender and null arguments. Any other
                // mode logs and does nothing.
                if (FilingDialogModes.FilingDialog == DialogMode || FilingDialogModes.SendAndFileDialog == DialogMode)
                {
                    SendAndFile_Click(null, null);
                }
                else
                {
                    Log.Debug("Invalid dialog mode. Cannot perform default operation");
                }
            }
            catch (Exception oEx)
            {
                WProdCloudLog.PublishException(ExceptionType.ErrorCritical, oEx, "FilingLocationsDialog.DoDefaultOperation");
            }
        }

        private void TreeContextMenu_RemoveSuggestion(object sender, EventArgs e)
        {
            try
            {
                ToolStripMenuItem ctxItem = (ToolStripMenuItem)sender;
                // The handler needs a menu item, a current node selection and a mail being sent or
                // filed. The item's name, compared case-insensitively, must then identify the
                // remove-suggestion entry.
                if (ctxItem == null || CurrentSelectedNodes == null || oMailBeingSentOrFiled == null)
                {
                    return;
                }
                if (0 != string.Compare("CtxItemRemoveSuggestion", ctxItem.Name, true, CultureInfo.InvariantCulture))
                {
                    return;
                }

                DialogResult res = iwMessageBox.Show(daldaTia.Common.Properties.LocalizableResources.txtDeleteSuggestion,
                                                     daldaTia.Common.Properties.LocalizableResources.daldaTiaLabel,
                                                     MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                // Only Yes continues; No or Cancel leaves both the suggestion database and the
                // tree unchanged.
                if (res == DialogResult.No || res == DialogResult.Cancel)
                {
                    return;
                }

                // The first pass walks a ToArray copy of the selection. It removes each node's
                // object id from the suggestion database and collects that node. Nodes with a null
                // tag are neither removed nor collected.
                ArrayList markedForDeletion = new ArrayList(CurrentSelectedNodes.Count);
                foreach (IWorkspaceLocationsNode node in CurrentSelectedNodes.ToArray())
                {
                    TagItems tagItems = (TagItems)node.Tag;
                    if (tagItems != null)
                    {
                        Globals.SuggestionDB.RemoveSuggestion(tagItems.ObjID);
                        markedForDeletion.Add(node);
                    }
                }

                // The second pass takes each collected node out of the Suggested Locations branch
                // or, if it is not there, out of the Recent Locations branch. A node found in
                // neither branch stays in the tree even though its suggestion was removed.
                foreach (object obj in markedForDeletion)
                {
                    if (advTreeWorkSpaceLocations.SuggestedLocationsNode.Nodes.Contains(obj as IWorkspaceLocationsNode))
                    {
                        advTreeWorkSpaceLocations.SuggestedLocationsNode.Nodes.Remove(obj as IWorkspaceLocationsNode);
                    }
                    else if (advTreeWorkSpaceLocations.RecentLocationsNode.Nodes.Contains(obj as IWorkspaceLocationsNode))
                    {
                        advTreeWorkSpaceLocations.RecentLocationsNode.Nodes.Remove(obj as IWorkspaceLocationsNode);
                    }
                }
            }
            catch (Exception oEx)
            {
                WProdCloudLog.PublishException(ExceptionType.ErrorCritical, oEx, "TreeContextMenu_RemoveSuggestion");
            }
        }

        /// <summary>
        /// Add selected nodes if tree context is clicked
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void TreeContextMenu_Click(object sender, EventArgs e)
        {
            try
            {
                ToolStripMenuItem ctxQuickItem = (ToolStripMenuItem)sender;
                // Only the item named CtxItemAddToSelection, compared case-insensitively, adds the
                // current selection, and it does so with error messages shown.
                if (ctxQuickItem != null && this.CurrentSelectedNodes != null &&
                     0 == string.Compare("CtxItemAddToSelection", ctxQuickItem.Name, true, CultureInfo.InvariantCulture))
                {
                    AddSelectedNodes();
                }
            }
            catch (Exception oEx)
            {
                WProdCloudLog.PublishException(ExceptionType.ErrorCritical, oEx, "TreeContextMenu_Click");
            }
        }

        private string GetIDFromNode(IWorkspaceLocationsNode node)
        {
            // A null node, or a tag that is not TagItems, yields null. AddSelectedNodes uses the
            // returned id as the key for its server lookups.
            TagItems titems = node?.Tag as TagItems;
            return titems?.ObjID;
        }

        protected System.Threading.Tasks.Task AddSelectedNodesAsynch(bool suppressErrorMessage = false)
        {
            Log.TraceEnter();
            System.Threading.Tasks.Task oTask = null;

            // More than four selected nodes are handed from a thread-pool task to the UI thread,
            // under a wait cursor. Four or fewer run synchronously on the calling thread, and then
            // the returned task is null, so callers must check for null before awaiting.
            if (CurrentSelectedNodes != null && CurrentSelectedNodes.Count > 4)
            {
                this.Cursor = Cursors.WaitCursor;

                oTask = System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    // Invoke blocks the worker until AddSelectedNodes has finished on the UI
                    // thread, and its return value is dropped. This path always passes false, so
                    // the caller's suppressErrorMessage applies only to the synchronous path.
                    // BeginInvoke then queues the cursor reset without waiting for it.
                    this.Invoke(new Action(() => AddSelectedNodes(false)));
                    this.BeginInvoke(new Action(() =>
                    {
                        this.Cursor = Cursors.Default;
                    }));
                });
            }
            else
            {
                AddSelectedNodes(suppressErrorMessage);
            }

            Log.TraceExit();
            return oTask;
        }

        protected virtual bool AddSelectedNodes(bool suppressErrorMessage = false)
        {
            Log.TraceEnter();
            bool suggestionAdded = false;
            try
            {
                if (CurrentSelectedNodes != null)
                {
                    // More than four nodes counts as a multi-selection: five nodes set
                    // MultiSelection, four do not. In that case per-node validation runs quietly,
                    // with operationMessage passed by ref to the validators. If it is non-empty
                    // after the loop, it is shown in one details box.
                    bool MultiSelection = CurrentSelectedNodes.Count > 4;
                    string operationMessage = string.Empty;
                    // The loop walks a ToArray copy of the selection, handling nodes in that
                    // order.
                    foreach (IWorkspaceLocationsNode node in CurrentSelectedNodes.ToArray())
                    {
                        var database = GetIDFromNode(node);
                        // When a node's server is reachable but the connect fails, the method
                        // returns false at once. Later nodes are skipped and no summary box is
                        // shown, though nodes added earlier stay added.
                        if (IsServerReachable(database) && !DoSnapConnect(database))
                        {
                            return false;
                        }

                        var tagData = ((TagItems)node.Tag).GetTagData(IsOffSite, mRESTObjectCache);

                        // Without tag data, an off-site session still adds the raw tag, using the
                        // node's name as its folder path. Online, the node's expander is hidden
                        // and an error may be shown. In both online cases the loop stops at this
                        // node, whether or not the user chose Cancel.
                        if (tagData == null)
                        {
                            if (IsOffSite)
                            {
                                TagItems tag = (TagItems)node.Tag;
                                tag.FullFolderPath = node.Name;
                                suggestionAdded = AddToSelectedLocations(tag);
                                continue;
                            }
                            node.ExpandVisibility = EWorkspaceLocationsNodeExpandVisibility.Hidden;

                            if (!suppressErrorMessage)
                            {
                                if (DialogResult.Cancel == ShowValidationErrorMessage(daldaTia.Common.Properties.LocalizableResources.InvalidFilingLocation,
                                    MultiSelection, ref operationMessage, MessageBoxIcon.Error))
                                {
                                    break;
                                }
                            }
                            Log.Error("Tagdata is null.");
                            break;
                        }

                        // The work object must be either a folder or a workspace; anything else is
                        // skipped with a warning.
                        var wFolder = tagData.WorkObject as WFolder;
                        var wFolderNewWS = tagData.WorkObject as WWorkspace;

                        bool isWorkspace = wFolderNewWS != null;

                        if (wFolder == null && wFolderNewWS == null)
                        {
                            Log.Warn("Folder object is null");
                            continue;
                        }

                        // For send-and-file, the node is skipped when the server's configuration
                        // has neither im.email.domain nor Email Domain set. If no server is found
                        // for the moniker, this check is passed over and processing continues.
                        if (this.DialogMode == FilingDialogModes.SendAndFileDialog)
                        {
                            IWDaldaTiaServer wServer = null;
                            wServer = ConnectionMgr.GetServerByID(tagData.Moniker);
                            if (wServer != null)
                            {
                                var sysConfig = wServer.SysConfigurations;
                                var domain = sysConfig?.ValueByName("im.email.domain")?.ToString();
                                if (string.IsNullOrEmpty(domain))
                                {
                                    domain = sysConfig?.ValueByName("Email Domain")?.ToString();
                                }
                                if (string.IsNullOrEmpty(domain))
                                {
                                    Log.Warn("server side email filing is not supported for this server.");
                                    continue;
                                }
                            }
                        }

                        // A folder shortcut resolves to its target's moniker, so the target folder
                        // is the one validated. A workspace uses the moniker from the tag data.
                        var moniker = wFolder != null ? wFolder.GetTargetMonikerIfFolderShortcut() : tagData.Moniker;

                        WFolder validFolder = null;
                        // Off site no validation runs, so validFolder stays null and the node is
                        // skipped below. Only the null-tag-data path above adds items while off
                        // site.
                        if (!IsOffSite)
                        {
                            bool cancelOperation;
                            ValidateOnlineFolder(moniker, ref validFolder, ref operationMessage, out cancelOperation, suppressErrorMessage || MultiSelection, isWorkspace);

                            // Cancelling during validation stops the whole loop, and nodes already
                            // added stay added.
                            if (cancelOperation)
                            {
                                break;
                            }

                            // A folder that failed validation stays null and is skipped below.
                            ((IWFolder)validFolder)?.CopyMetaDataFrom((IWFolder)wFolder);

                            // The validated folder first takes metadata from the tree's folder
                            // object. It then takes metadata from the workspace for a workspace
                            // node, or from its parent through the cache otherwise.
                            if (wFolderNewWS != null)
                            {
                                ((IWFolder)validFolder)?.CopyMetaDataFrom((IWFolder)wFolderNewWS);
                            }
                            else
                            {
                                validFolder?.CopyMetaDataFromParent(this.mRESTObjectCache);
                            }
                        }

                        if (validFolder == null)
                        {
                            Log.Warn("Validate folder returned null object");
                            continue;
                        }
                        else
                        {
                            // A folder that passed validation is still dropped when
                            // IsOperationAllowed rejects it.
                            if (!IsOperationAllowed(validFolder))
                            {
                                Log.Warn("Operation is not allowed for selected folder");
                                continue;
                            }
                        }

                        TagItems oTagItem = (TagItems)node.Tag;
                        if (oTagItem != null)
                        {
                            // The selection source is overwritten for each node that reaches this
                            // point, so after the loop it reflects the last such node.
                            this.m_eLocationsSelectedFrom = oTagItem.SELECTED_FROM;
                        }
                        // suggestionAdded is overwritten by every add, so the method returns the
                        // result of the last AddToSelectedLocations call, or false if none ran.
                        suggestionAdded = AddToSelectedLocations(validFolder);
                    }
                    // The combined message appears only when all four hold: errors are not
                    // suppressed, more than four nodes were selected, some message was recorded
                    // and the dialog is visible.
                    if (!suppressErrorMessage & MultiSelection && !string.IsNullOrEmpty(operationMessage) && this.Visible)
                    {
                        ShowDetailsErrorBox(this.Win32Window, daldaTia.Common.Properties.LocalizableResources.msgLocationsCouldNotBeResolved, operationMessage);
                    }
                }
            }
            catch (Exception oEx)
            {
                WProdCloudLog.PublishException(ExceptionType.ErrorCritical, oEx, "FilingLocationsDialog.AddSelectedNodes");
            }
            Log.TraceExit();

            return suggestionAdded;
        }

        /// <summary>
        /// Shows custom error box
        /// </summary>
        /// <param name="window">IWin32Window</param>
        /// <param name="message">message</param>
        /// <param name="details">details</param>
        /// <returns>dialog result</returns>
        protected DialogResult ShowDetailsErrorBox(IWin32Window window, string message, string details)
        {
            // When the error box is a Form it is centered on the given owner window, and the
            // button the user pressed is returned.
            IfiwErrorBox2 oMessageBox = iwErrorBox.CreateInstance2();
            var formBox = oMessageBox as Form;
            if (formBox != null)
            {
                formBox.StartPosition = FormStartPosition.CenterParent;
            }

            return oMessageBox.ShowForm(window, message, details);
        }

        protected virtual IWin32Window Win32Window
        {
            get
            {
                // Each access wraps this form's handle in a new NativeWindow that serves as the
                // IWin32Window owner for message boxes.
                NativeWindow nw = new NativeWindow();
                nw.AssignHandle(this.Handle);
                return nw;
            }
        }

        /// <summary> Determines whether the server is reachable. </summary>
        /// <param name="objectID">The object identifier.</param>
        /// <returns>
        ///   <c>true</c> if server is reachable; otherwise, <c>false</c>.
        /// </returns>
        private bool IsServerReachable(string objectID = null)
        {
            bool reachable = false;
            // A null or empty id counts as unreachable without any lookup. Otherwise the server
            // found by that id must exist and report IsReachable.
            var server = !string.IsNullOrEmpty(objectID) ? (WDaldaTiaServer)pelveVioEMMCommon.ConnectionMgr.GetServerByID(objectID) : null;
            if (server != null && server.IsReachable)
            {
                reachable = true;
            }
            return reachable;
        }

    }
}
