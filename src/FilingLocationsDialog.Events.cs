/*
 * Connects the filing-locations dialog's controls to their handlers and implements many of those
 * handlers: toggles for the image check boxes, focus borders, keyboard shortcuts on the buttons
 * and the selected-items list, and folder selection. AddEvents runs the subscriptions. The image
 * controls each flip a matching bt* option button and report the change through NotifyClients.
 * AddFolderToSelection validates a folder, checks its type with IsOperationAllowed and checks that
 * it has a workspace before AddToSelectedLocations adds it. GetSelectedPelveVioFolder turns a tree
 * node's tag into a filing path, folder and root workspace, using mRESTObjectCache when the tag
 * holds no object. Many handlers publish exceptions to WProdCloudLog instead of letting them
 * escape.
 */
using DevComponents.DotNetBar;
using daldaTia;
using daldaTia.IWInterfaces;
using daldaTia.iwObjects;
using daldaTia.Utilities;
using pelveVioEMMCommon;
using System;
using System.Windows.Forms;

namespace teldeRa
{
    public partial class FilingLocationsDialog : LocalizableFilingLocationsDialog, IFilingLocationsDialogAutomation,IFilingLocationsDialogHostCallback
    {
        /// <summary>
        /// Adds the folder object to selected locations
        /// </summary>
        /// <param name="oFolderToAdd"></param>
        private void AddFolderToSelection(IWFolder oFolderToAdd)
        {
            // Any exception is published to the cloud log and not rethrown, so a failure leaves
            // the selection as it was and the user sees nothing.
            try
            {
                // A null folder returns at once without logging.
                if (null != oFolderToAdd)
                {
                    bool bCancelOperation = false;
                    string szErrorMessage = string.Empty;
                    // oValidatedFolder is filled only by ValidateOnlineFolder. bCancelOperation
                    // and szErrorMessage are not read again in this method.
                    WFolder oValidatedFolder = null;

                    // When IsOffSite is true, validation is skipped and oValidatedFolder stays
                    // null. The null check below then returns, so in offline mode this method
                    // never adds a folder.
                    if(!IsOffSite)
                    {
                        //this would validate the folders as well
                        ValidateOnlineFolder(oFolderToAdd.ID, ref oValidatedFolder, ref szErrorMessage, out bCancelOperation, false, false);
                    }

                    // This covers both the offline case and a validation that produced no folder.
                    if (null == oValidatedFolder)
                    {
                        Log.Warn("Validate folder returned null object");
                        return;
                    }

                    // Workspace and document objects are rejected here, as IsOperationAllowed
                    // decides.
                    if(!IsOperationAllowed(oValidatedFolder))
                    {
                        Log.Warn("Operation is not allowed for slected folder");
                        return;
                    }

                    // A validated folder without a workspace is not added.
                    IWWorkspace oRootWorkspace = oValidatedFolder.Workspace;
                    if (null == oRootWorkspace)
                    {
                        Log.Warn("Workspace for selected folder is null");
                        return;
                    }

                    // This is reached only after all three checks pass. It adds the validated
                    // object, not the oFolderToAdd passed in.
                    AddToSelectedLocations(oValidatedFolder);
                }
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.ExceptionTypeAll, ex, "FilingLocationsDialog.AddFolderToSelection");
            }
        }



        /// <summary>
        /// Checks whether the operation is allowed for the given object.
        /// </summary>
        /// <param name="inputObject">Daldatia workspace/folder object.</param>
        /// <returns>Returns true if the object is set and not of an excluded type, otherwise false.</returns>
        private bool IsOperationAllowed(daldaTia.IWInterfaces.IWObject inputObject = null)
        {
            // The result defaults to false, so a null argument, or an exception while reading
            // ObjectType, yields false.
            bool bIsOperationAllowed = false;
            try
            {
                // For example, a folder whose ObjectType is neither WSTYPE_WORKSPACE nor
                // WSTYPE_DOCUMENT returns true, and a workspace returns false. Every other object
                // type counts as allowed.
                if (null != inputObject && daldaTia.IWInterfaces.WSTypes.WSTYPE_WORKSPACE != inputObject.ObjectType
                    && daldaTia.IWInterfaces.WSTypes.WSTYPE_DOCUMENT != inputObject.ObjectType)
                {
                    bIsOperationAllowed = true;
                }
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.ExceptionTypeAll, ex, "FilingLocationsDialog.IsOperationAllowed");
            }

            return bIsOperationAllowed;
        }

        /// <summary>
        /// Function to setup all the events.
        /// </summary>
        private void AddEvents()
        {
            // TraceExit is logged even after an exception, because the catch does not rethrow.
            Log.TraceEnter(0);
            try
            {
                // Handlers attached through lambdas create new delegate instances, so they cannot
                // be removed later with -= and the method name. Calling AddEvents a second time
                // would attach every handler twice.
                buttonShowHideClientMatter.Click += (sender, e) => ShowHideClientMatter_Click(sender, e);

                this.buttonXLanguages.Click += buttonXLanguages_Click;

                // The Click goes through buttonFind_Click, while the KeyUp handler calls
                // DoWorkSpaceSearch directly.
                this.buttonFind.Click += (sender, e) => buttonFind_Click(sender, e);
                this.buttonFind.KeyUp += buttonFind_KeyUp;

                // Each text box gets TextChanged, Leave and PreviewKeyDown handlers. The handlers
                // themselves live elsewhere in the class.
                this.textBoxClient.TextChanged += textBoxClient_TextChanged;
                this.textBoxClient.Leave += (sender, e) => textBoxClient_Leave(sender, e);
                this.textBoxClient.PreviewKeyDown += textBoxClient_PreviewKeyDown;

                this.buttonClient.Click += (sender, e) => buttonClient_Click(sender, e);
                this.buttonClient.KeyUp += buttonClient_KeyUp;

                this.textBoxMatter.TextChanged += textBoxMatter_TextChanged;
                this.textBoxMatter.Leave += (sender, e) => textBoxMatter_Leave(sender, e);
                this.textBoxMatter.PreviewKeyDown += textBoxMatter_PreviewKeyDown;

                this.buttonMatter.Click += (sender, e) => buttonMatter_Click(sender, e);
                this.buttonMatter.KeyUp += buttonMatter_KeyUp;

                this.buttonBrowse.Click += (sender, e) => Browse_Click(sender, e);
                // Send Only, Send and File, and Cancel are attached as plain method delegates
                // rather than lambdas.
                this.buttonSendOnly.Click += new System.EventHandler(this.SendOnly_Click);
                this.buttonSendAndFile.Click += new System.EventHandler(this.SendAndFile_Click);
                this.buttonCancel.Click += new System.EventHandler(this.Cancel_Click);

                this.HelpButtonClicked += (sender, e) => SendFileDialog_HelpButtonClicked(sender, e);
                this.Activated += (sender, e) => SendFileDialog_Activated(sender, e);
                this.FormClosing += (sender, e) => LocalizableFilingLocationsDialog_FormClosing(sender, e);
                this.FormClosed += (sender, e) => LocalizableFilingLocationsDialog_FormClosed(sender, e);
                this.Load += (sender, e) => OnLoad(sender, e);
                // Shown is the only form event here attached by method group. It moves focus and
                // may fire the automation open event.
                this.Shown += FilingLocationsDialog_Shown;
                this.SizeChanged += (sender, e) => SendFileDialog_SizeChanged(sender, e);
                this.HelpRequested += (sender, e) => FilingLocationsDlg_HelpRequested(sender, e);


                // All five option buttons share FilingOptionCheckedChanged, which receives the
                // changed button as sender. Toggling one of these buttons from its image control
                // also reaches this handler through CheckedChanged.
                this.btFileAsPrivate.CheckedChanged += FilingOptionCheckedChanged;
                this.btPrint.CheckedChanged += FilingOptionCheckedChanged;
                this.btDeleteAfterSending.CheckedChanged += FilingOptionCheckedChanged;
                this.btDocket.CheckedChanged += FilingOptionCheckedChanged;
                this.btCustom.CheckedChanged += FilingOptionCheckedChanged;

                this.contextMenuSelectedItems.Opening += contextMenuSelectedItems_Opening;
                this.contextMenuSelectedItems.ItemClicked += ContextMenuSelectedItems_ItemClicked;

                this.lvSelectedItems.Click += (sender, e) => lvSelectedItems_Click(sender, e);
                // ItemChecked, KeyUp and Click on the selected-items list are separate
                // subscriptions. KeyUp handles Delete, Backspace and Ctrl+A.
                this.lvSelectedItems.ItemChecked += lvSelectedItems_ItemChecked;
                this.lvSelectedItems.KeyUp += lvSelectedItems_KeyUp;
                this.buttonAddToSelectedLocations.Click += AddToSelectedLocations_Click;
                this.buttonAddToSelectedLocations.KeyUp += buttonAddToSelectedLocations_KeyUp;

                // Drag and drop onto the selected-items list needs both DragEnter and DragDrop
                // handlers attached.
                this.lvSelectedItems.DragEnter += (sender, e) => lvSelectedItems_DragEnter(sender, e);
                this.lvSelectedItems.DragDrop += (sender, e) => lvSelectedItems_DragDrop(sender, e);

                this.checkboxMultiSelectionEnabled.CheckedChanged += checkboxMultiSelectionEnabled_CheckedChanged;
                this.checkboxMultiSelectionDisabled.CheckedChanged += checkboxMultiSelectionDisabled_CheckedChanged;

                // Each image control gets four handlers: GotFocus draws a border, LostFocus
                // removes it, and PreviewKeyDown (Return or Space) and Click both flip the
                // matching bt* button.
                this.chkImageCustom.GotFocus += new EventHandler(Custom_GotFocus);
                this.chkImageCustom.LostFocus += new EventHandler(Custom_LostFocus);
                this.chkImageCustom.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(Custom_PreviewKeyDown);
                this.chkImageCustom.Click += ChkImageCustom_Click;


                this.chkImageDocket.GotFocus += new EventHandler(Docket_GotFocus);
                this.chkImageDocket.LostFocus += new EventHandler(Docket_LostFocus);
                this.chkImageDocket.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(Docket_PreviewKeyDown);
                this.chkImageDocket.Click += ChkImageDocket_Click;

                this.chkImageDeleteAfterSending.GotFocus += new EventHandler(DeleteAfterSending_GotFocus);
                this.chkImageDeleteAfterSending.LostFocus += new EventHandler(DeleteAfterSending_LostFocus);
                this.chkImageDeleteAfterSending.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(DeleteAfterSending_PreviewKeyDown);
                this.chkImageDeleteAfterSending.Click += ChkImageDeleteAfterSending_Click;


                this.chkImagePrint.GotFocus += new EventHandler(Print_GotFocus);
                this.chkImagePrint.LostFocus += new EventHandler(Print_LostFocus);
                this.chkImagePrint.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(Print_PreviewKeyDown);
                this.chkImagePrint.Click += ChkImagePrint_Click;

                this.chkImageFileAsPrivate.GotFocus += new EventHandler(FileAsPrivate_GotFocus);
                this.chkImageFileAsPrivate.LostFocus += new EventHandler(FileAsPrivate_LostFocus);
                this.chkImageFileAsPrivate.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(FileAsPrivate_PreviewKeyDown);
                this.chkImageFileAsPrivate.Click += ChkImageFileAsPrivate_Click;

                // The rename image flips btRename, which is not among the buttons given
                // FilingOptionCheckedChanged above.
                this.chkImageRename.GotFocus += new EventHandler(Rename_GotFocus);
                this.chkImageRename.LostFocus += new EventHandler(Rename_LostFocus);
                this.chkImageRename.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(Rename_PreviewKeyDown);
                this.chkImageRename.Click += chkImageRename_Click;
                
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.ExceptionTypeAll, ex, "FilingLocationsDialog.AddEvents");
            }
            Log.TraceExit(0);
        }

        private void FilingLocationsDialog_Shown(object sender, EventArgs e)
        {
            // Stores the time the dialog was shown in m_oCancelSpuriouEnterEvent. If the
            // automation open event is fired below, that time is moved back 3 seconds first.
            this.m_oCancelSpuriouEnterEvent = System.DateTime.Now;
            // The search box gets focus only in FilingDialog mode.
            if (DialogMode == FilingDialogModes.FilingDialog)
            {
                this.sendAndFileSearchBoxControl1.Focus();
            }
            try
            {
                // fireEMMAutomationOpenEvent stays false until FireOpenSelectFilingLocation
                // returns true. A later Shown therefore tries again, and once the flag is true the
                // event is not fired again.
                if (this.fireEMMAutomationOpenEvent == false)
                {
                    // The as cast gives null when the add-in's automation object is not an
                    // EMMAutomation, and in that case nothing is fired. Exceptions in this block
                    // are swallowed without logging.
                    EMMAutomation pEmmAutomation = Globals.MyThisAddIn.EMMAutomationObject as EMMAutomation;
                    if (null != pEmmAutomation)
                    {
                        // offset time back by 3 seconds before firing the open select filing location event
                        this.m_oCancelSpuriouEnterEvent = this.m_oCancelSpuriouEnterEvent.AddSeconds(-3.0);
                        // For example, a show time of t becomes t minus 3 seconds before the event
                        // fires. The flag takes the call's return value.
                        this.fireEMMAutomationOpenEvent = pEmmAutomation.FireOpenSelectFilingLocation(this);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Return and Space follow the same path as a mouse click on the split button, both ending
        /// in HandleSplitButtonEvent.
        /// </summary>
        private void SplitButton_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                if (Keys.Return == e.KeyCode || Keys.Space == e.KeyCode)
                {
                    HandleSplitButtonEvent(sender, e);
                }
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.ExceptionTypeAll, ex, "FilingLocationsDialog.SplitButton_KeyUp");
            }
        }

        private void SplitButton_Click(object sender, EventArgs e)
        {
            try
            {
                HandleSplitButtonEvent(sender, e);
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.ExceptionTypeAll, ex, "FilingLocationsDialog.SplitButton_Click");
            }
        }

        /// <summary>
        /// Return or Space flips btDocket, and StateChange is then sent for the image control
        /// through NotifyClients. Other keys do nothing.
        /// </summary>
        private void Docket_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            if (Keys.Return == e.KeyCode || Keys.Space == e.KeyCode)
            {
                btDocket.Checked = !btDocket.Checked;
                NotifyClients(chkImageDocket, AccessibleEvents.StateChange);
            }
        }

        /// <summary>
        /// A click flips btDocket once and reports the new state, just as the keyboard path does.
        /// </summary>
        private void ChkImageDocket_Click(object sender, EventArgs e)
        {
            btDocket.Checked = !btDocket.Checked;
            NotifyClients(chkImageDocket, AccessibleEvents.StateChange);
        }

        /// <summary>
        /// Return or Space flips btCustom and reports StateChange for chkImageCustom.
        /// </summary>
        private void Custom_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            if (Keys.Return == e.KeyCode || Keys.Space == e.KeyCode)
            {
                btCustom.Checked = !btCustom.Checked;
                NotifyClients(chkImageCustom, AccessibleEvents.StateChange);
            }
        }

        /// <summary>
        /// A click on the custom image flips btCustom.
        /// </summary>
        private void ChkImageCustom_Click(object sender, EventArgs e)
        {
            btCustom.Checked = !btCustom.Checked;
            NotifyClients(chkImageCustom, AccessibleEvents.StateChange);
        }


        /// <summary>
        /// Return or Space flips btFileAsPrivate and reports StateChange for chkImageFileAsPrivate.
        /// </summary>
        private void FileAsPrivate_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            if (Keys.Return == e.KeyCode || Keys.Space == e.KeyCode)
            {
                btFileAsPrivate.Checked = !btFileAsPrivate.Checked;
                NotifyClients(chkImageFileAsPrivate, AccessibleEvents.StateChange);
            }
        }

        /// <summary>
        /// A click on the private image flips btFileAsPrivate.
        /// </summary>
        private void ChkImageFileAsPrivate_Click(object sender, EventArgs e)
        {
            btFileAsPrivate.Checked = !btFileAsPrivate.Checked;
            NotifyClients(chkImageFileAsPrivate, AccessibleEvents.StateChange);
        }

        /// <summary>
        /// A click on the rename image flips btRename and reports the new state.
        /// </summary>
        private void chkImageRename_Click(object sender, EventArgs e)
        {
            btRename.Checked = !btRename.Checked;
            NotifyClients(chkImageRename, AccessibleEvents.StateChange);
        }

        /// <summary>
        /// Return or Space flips btRename. This handler has no try/catch, like the other toggle
        /// handlers.
        /// </summary>
        private void Rename_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            if (Keys.Return == e.KeyCode || Keys.Space == e.KeyCode)
            {
                btRename.Checked = !btRename.Checked;
                NotifyClients(chkImageRename, AccessibleEvents.StateChange);
            }
        }


        /// <summary>
        /// Return or Space flips btPrint and reports StateChange for chkImagePrint.
        /// </summary>
        private void Print_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            if (Keys.Return == e.KeyCode || Keys.Space == e.KeyCode)
            {
                btPrint.Checked = !btPrint.Checked;
                NotifyClients(chkImagePrint, AccessibleEvents.StateChange);
            }
        }

        /// <summary>
        /// A click on the print image flips btPrint.
        /// </summary>
        private void ChkImagePrint_Click(object sender, EventArgs e)
        {
            btPrint.Checked = !btPrint.Checked;
            NotifyClients(chkImagePrint, AccessibleEvents.StateChange);
        }

        /// <summary>
        /// Return or Space flips btDeleteAfterSending and reports StateChange for its image.
        /// </summary>
        private void DeleteAfterSending_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            if (Keys.Return == e.KeyCode || Keys.Space == e.KeyCode)
            {
                btDeleteAfterSending.Checked = !btDeleteAfterSending.Checked;
                NotifyClients(chkImageDeleteAfterSending, AccessibleEvents.StateChange);
            }
        }

        /// <summary>
        /// A click on the delete image flips btDeleteAfterSending.
        /// </summary>
        private void ChkImageDeleteAfterSending_Click(object sender, EventArgs e)
        {
            btDeleteAfterSending.Checked = !btDeleteAfterSending.Checked;
            NotifyClients(chkImageDeleteAfterSending, AccessibleEvents.StateChange);
        }

        /// <summary>
        /// A FixedSingle border is the visual focus cue for the image control. GotFocus also sends
        /// StateChange, but LostFocus only clears the border.
        /// </summary>
        private void FileAsPrivate_GotFocus(object sender, EventArgs e)
        {
            this.chkImageFileAsPrivate.BorderStyle = BorderStyle.FixedSingle;
            NotifyClients(this.chkImageFileAsPrivate, AccessibleEvents.StateChange);
        }
        /// <summary>
        /// Resets the border to None when focus leaves.
        /// </summary>
        private void FileAsPrivate_LostFocus(object sender, EventArgs e)
        {
            this.chkImageFileAsPrivate.BorderStyle = BorderStyle.None;
        }

        /// <summary>
        /// Draws the focus border on the rename image and reports StateChange.
        /// </summary>
        private void Rename_GotFocus(object sender, EventArgs e)
        {
            this.chkImageRename.BorderStyle = BorderStyle.FixedSingle;
            NotifyClients(this.chkImageRename, AccessibleEvents.StateChange);
        }
        private void Rename_LostFocus(object sender, EventArgs e)
        {
            this.chkImageRename.BorderStyle = BorderStyle.None;
        }

        /// <summary>
        /// Draws the focus border on the print image and reports StateChange.
        /// </summary>
        private void Print_GotFocus(object sender, EventArgs e)
        {
            this.chkImagePrint.BorderStyle = BorderStyle.FixedSingle;
            NotifyClients(this.chkImagePrint, AccessibleEvents.StateChange);
        }
        private void Print_LostFocus(object sender, EventArgs e)
        {
            this.chkImagePrint.BorderStyle = BorderStyle.None;
        }
        /// <summary>
        /// Draws the focus border on the delete image and reports StateChange.
        /// </summary>
        private void DeleteAfterSending_GotFocus(object sender, EventArgs e)
        {
            this.chkImageDeleteAfterSending.BorderStyle = BorderStyle.FixedSingle;
            NotifyClients(this.chkImageDeleteAfterSending, AccessibleEvents.StateChange);
        }
        private void DeleteAfterSending_LostFocus(object sender, EventArgs e)
        {
            this.chkImageDeleteAfterSending.BorderStyle = BorderStyle.None;
        }
        /// <summary>
        /// Draws the focus border on the docket image and reports StateChange.
        /// </summary>
        private void Docket_GotFocus(object sender, EventArgs e)
        {

            this.chkImageDocket.BorderStyle = BorderStyle.FixedSingle;
            NotifyClients(this.chkImageDocket, AccessibleEvents.StateChange);

        }
        private void Docket_LostFocus(object sender, EventArgs e)
        {
            this.chkImageDocket.BorderStyle = BorderStyle.None;
        }
        /// <summary>
        /// Draws the focus border on the custom image and reports StateChange.
        /// </summary>
        private void Custom_GotFocus(object sender, EventArgs e)
        {

            this.chkImageCustom.BorderStyle = BorderStyle.FixedSingle;
            NotifyClients(this.chkImageCustom, AccessibleEvents.StateChange);

        }
        private void Custom_LostFocus(object sender, EventArgs e)
        {
            this.chkImageCustom.BorderStyle = BorderStyle.None;
        }
        /// <summary>
        /// Only Return triggers the add, not Space as on the other buttons. AddSelectedNodesAsynch
        /// is called with false, and no try/catch surrounds it.
        /// </summary>
        private void buttonAddToSelectedLocations_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                AddSelectedNodesAsynch(false);
            }
        }

        /// <summary>
        /// Delete and Backspace remove the selected entries, and Ctrl+A selects every entry. Other
        /// keys are ignored.
        /// </summary>
        private void lvSelectedItems_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.KeyCode == Keys.Delete || e.KeyCode == Keys.Back)
                {
                    // Each selected ListViewItem is passed to DeleteSelectedItem in turn.
                    foreach (ListViewItem Item in this.lvSelectedItems.SelectedItems)
                    {
                        DeleteSelectedItem(Item);
                    }
                }
                else if (e.KeyCode == Keys.A && e.Control)
                {
                    // Ctrl+A sets Selected on every item.
                    foreach (ListViewItem Item in this.lvSelectedItems.Items)
                    {
                        Item.Selected = true;
                    }
                }
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.ExceptionTypeAll, ex, "FilingLocationsDialog.lvSelectedItems_KeyUp");
            }
        }

        /// <summary>
        /// Return or Space starts the workspace search directly. An exception is published under
        /// the name buttongFind_KeyUp.
        /// </summary>
        private void buttonFind_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                if (Keys.Return == e.KeyCode || Keys.Space == e.KeyCode)
                {
                    DoWorkSpaceSearch();
                }
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.ExceptionTypeAll, ex, "FilingLocationsDialog.buttongFind_KeyUp");
            }
        }

        /// <summary>
        /// Return or Space opens the client lookup.
        /// </summary>
        private void buttonClient_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                if (Keys.Return == e.KeyCode || Keys.Space == e.KeyCode)
                {
                    ShowClientLookup();
                }
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.ExceptionTypeAll, ex, "FilingLocationsDialog.buttonClient_KeyUp");
            }
        }

        /// <summary>
        /// Return or Space opens the matter lookup.
        /// </summary>
        private void buttonMatter_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                if (Keys.Return == e.KeyCode || Keys.Space == e.KeyCode)
                {
                    ShowMatterLookup();
                }
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.ExceptionTypeAll, ex, "FilingLocationsDialog.buttonMatter_KeyUp");
            }
        }

        /// <summary>
        /// Returns the node's filing path, and may set folder and RootWorkspace through the ref
        /// parameters. If a tag carries a WorkObject and a FolderID, both values come from the tag.
        /// If it has no WorkObject, they are loaded online by moniker. In any other case the
        /// caller's values stay as they were.
        /// </summary>
        private string GetSelectedPelveVioFolder(IWorkspaceLocationsNode selectedNode, ref IWFolder folder, ref IWWorkspace RootWorkspace)
        {
            string szPath = string.Empty;
            try
            {
                if (null != selectedNode && selectedNode.Tag != null)
                {
                    // The Tag is cast to TagItems. A Tag of another type throws, the exception is
                    // published below, and the path comes back empty.
                    TagData pTagData = ((TagItems)selectedNode.Tag).GetTagData(this.IsOffSite, this.mRESTObjectCache);
                    if (null != pTagData)
                    {
                        // The tag's FilingPath is the default result. A successful online path
                        // lookup below replaces it.
                        szPath = pTagData.FilingPath;
                        if (null == pTagData.WorkObject)
                        {
                            if (!string.IsNullOrEmpty(pTagData.FolderID))
                            {
                                if (string.IsNullOrEmpty(pTagData.Moniker))
                                {
                                    // With an empty moniker only a debug line is written, and
                                    // folder and RootWorkspace keep the caller's values.
                                    Log.Debug("Folder moniker is empty");
                                }
                                else
                                {
                                    // Offline, no REST lookup happens and the tag's path is
                                    // returned.
                                    if (!IsOffSite)
                                    {
                                        try
                                        {
                                            // A failed folder lookup is logged at debug level
                                            // only. Because folder is a ref parameter, the null
                                            // check below also sees any non-null value the caller
                                            // passed in.
                                            IiClientV2 client = ConnectionMgr.GetRestClientByObjectID(pTagData.Moniker);
                                            this.mRESTObjectCache.GetFolder(client, pTagData.Moniker, out folder);
                                        }
                                        catch
                                        {
                                            Log.Debug(string.Format("Could not find folder for moniker {0}.", pTagData.Moniker));
                                        }
                                        
                                        // Get Folder Path
                                        if (null != folder)
                                        {
                                            try
                                            {
                                                IWObject objectV2;
                                                // A WObject built from the tag's database and
                                                // moniker identifies the folder, both for finding
                                                // its REST client and for the path query.
                                                objectV2 = new WObject(pTagData.Database, pTagData.Moniker);

                                                IiClientV2 client = ConnectionMgr.GetRestClientByObjectID(objectV2);
                                                // On success szPath is overwritten with the path
                                                // from the cache and RootWorkspace is set.
                                                this.mRESTObjectCache.GetFolderPath(client, objectV2, out szPath, out RootWorkspace);
                                            }
                                            catch
                                            {
                                                // If the path lookup fails, the tag's path is kept
                                                // and the folder already loaded is still returned
                                                // through the ref.
                                                Log.Debug(string.Format("Could not get folder path for moniker {0}", pTagData.Moniker));
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if (!string.IsNullOrEmpty(pTagData.FolderID))
                        {
                            // The as cast makes folder null when the cached object is not a
                            // WFolder. RootWorkspace is taken from the tag either way.
                            folder = pTagData.WorkObject as WFolder;
                            RootWorkspace = pTagData.RootWorkspace;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.ExceptionTypeAll, ex, "FilingLocationsDiaog.GetSelectedPelveVioFolder");
            }
            // Leading backslashes are removed. For example, the path "\\Client\Matter" is returned
            // as "Client\Matter", and an empty path stays empty.
            return szPath.TrimStart('\\');
        }
    }
}
