/*
 * Exposes the filing dialog's current choices to callers: the selected folders, either as folder
 * objects or as key/value tables, and the filing-option flags read from the option buttons. Those
 * values are packed into property-set event args for the form's initialize and OK events, with
 * recent and suggested locations turned into a flat XML string. It also removes suggestion nodes
 * from the locations tree, hands column changes to the column manager, and tears the form down.
 * Teardown unhooks every handler, disposes images, controls and timers, and releases the COM
 * autocomplete objects, once per instance.
 */
using daldaTia;
using daldaTia.IWInterfaces;
using daldaTia.iwObjects;
using daldaTia.Utilities;
using daldaTia.Work.Tools;
using pelveVioEMMCommon;
using pelveVioEMMCommonObjects;
using pelveVioEMMRes;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Timers;
using System.Windows.Forms;
using System.Windows.Forms.TreeListView;

namespace teldeRa
{
    public partial class FilingLocationsDialog : LocalizableFilingLocationsDialog, daldaTia.IWInterfaces.IFilingLocationsDialogAutomation, daldaTia.IWInterfaces.IFilingLocationsDialogHostCallback
    {
        /// <summary>
        /// The args are passed by ref, so a handler can replace the whole args object seen by the
        /// caller, not only change its fields.
        /// </summary>
        public delegate void FilingDialogEventDelegate(ref FilingDialogEventArgs EventArgs);

        /// <summary>
        /// Members are distinct bits (1, 2, 4) with Cancel as zero.
        /// </summary>
        public enum UserAction
        {
            Cancel = 0x0,
            SendOnly = 0x1,
            SendAndFile = 0x2,
            File = 0x4
        }

        private delegate void InvokeCloseCallback();

        public ISelectedFilingOptions CustomFilingOptions { get; set; }

        public bool DisbleFilingOptions { get; set; }

        private bool IsInvokedFromExplorer { get; set; }

        private enum enumBrowseOptions
        {
            BrowseLocations = 0x0,
            BrowseLocationsGroups = 0x1
        }

        /// <summary>
        /// Cancel is 0x1770 (6000) and each following member counts up by one, so
        /// SendFileDeleteAndPrint is 6008. Docket restarts the count at 0x1393 (5011), making
        /// FileToMultiple 5012.
        /// </summary>
        public enum enumFilingOptions
        {
            Cancel = 0x1770,
            SendOnlyAndSkipFiling,
            SendAndFile,
            DeleteAfterSending,
            FileAsPrivate,
            SendFileAndPrint,
            SendFileApprove,
            SendFileDeleteApprove,
            SendFileDeleteAndPrint,
            Docket = 0x1393,
            FileToMultiple
        }

        #region Overrides

        /// <summary>
        /// Returns whatever folder list the selected-locations object holds; nothing is copied or
        /// filtered here.
        /// </summary>
        public List<IWFolder> GetSelectedFolders()
        {
            return m_oSelectedLocationsObject.GetSelectedFolders();
        }

        /// <summary>
        /// Builds one table per selected location. If any location throws, for example on a null
        /// Workspace, the error is logged and the tables built so far are still returned, so the
        /// result can be shorter than the selection.
        /// </summary>
        public List<Hashtable> GetSelectedFolders2()
        {
            var retObj = new List<Hashtable>();
            try
            {
                foreach (var locInfo in m_oSelectedLocationsObject.LocationObjects)
                {
                    // These key names must match the lookups in PrepareXmlFromHashtable. A
                    // mismatched key is not an error there; it just produces an empty element.
                    var folderInfo = new Hashtable
                    {
                        ["FolderPath"] = locInfo.FolderPath,
                        ["FolderName"] = locInfo.FolderName,
                        ["WorkspaceName"] = locInfo.Workspace.Name,
                        ["Client"] = locInfo.Client,
                        ["Matter"] = locInfo.Matter,
                        ["Database"] = locInfo.Database,
                        ["Moniker"] = locInfo.Moniker
                    };

                    retObj.Add(folderInfo);
                }
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.Error, ex, "FilingLocationDialog.GetSelectedFolders2");
            }
            return retObj;
        }

        /// <summary>
        /// Each flag is reset to false and set only when its button is both visible and checked. A
        /// hidden button therefore counts as off even if it was left checked. Rename is filled in
        /// here, but neither event-args builder below adds it to a property set.
        /// </summary>
        public void GetSelectedFilingOptions(ref bool Delete, ref bool Private, ref bool Print, ref bool Approve, ref bool Docket, ref bool Rename)
        {
            Delete = false;
            if (btDeleteAfterSending.Visible && btDeleteAfterSending.Checked)
                Delete = true;
            Private = false;
            if (btFileAsPrivate.Visible && btFileAsPrivate.Checked)
                Private = true;
            Print = false;
            if (btPrint.Visible && btPrint.Checked)
                Print = true;
            Approve = false;
            // Approve has a second route: with btCustom hidden or unchecked, it is still true when
            // currentFilingAction is SendFileApprove.
            if (btCustom.Visible && btCustom.Checked)
                Approve = true;
            else if (enumFilingOptions.SendFileApprove == currentFilingAction)
                Approve = true;
            Docket = false;
            if (btDocket.Visible && btDocket.Checked)
                Docket = true;
            Rename = false;
            if (btRename.Visible && btRename.Checked)
                Rename = true;
        }

        /// <summary>
        /// Unlike GetSelectedFilingOptions, this reads Checked alone and ignores whether the button
        /// is visible.
        /// </summary>
        public bool DeleteAfterFiling()
        {
            return btDeleteAfterSending.Checked;
        }

        /// <summary>
        /// Both property sets get the same initialize contract. Only the original set is filled:
        /// five option flags, then recent and suggested locations as XML, then it is locked. If
        /// anything throws, the error is logged and the partly filled args are still returned.
        /// </summary>
        private WFormEventArgs CreateInitializeEventArgs()
        {
            var oFormArgs = new WFormEventArgs(new WPropertySet() { Contract = new WPropertySetContract.SendAndFileFormOnInitialize() },
                                                    new WPropertySet() { Contract = new WPropertySetContract.SendAndFileFormOnInitialize() });

            try
            {
                var Delete = false;
                var Private = false;
                var Print = false;
                var Approve = false;
                var Docket = false;
                var Rename = false;

                GetSelectedFilingOptions(ref Delete, ref Private, ref Print, ref Approve, ref Docket, ref Rename);
                oFormArgs.OriginalPropertySet.Add(WPropertyName.SendAndFileForm.OptionDelete, new WBooleanProperty(Delete));
                oFormArgs.OriginalPropertySet.Add(WPropertyName.SendAndFileForm.OptionFileAsPrivate, new WBooleanProperty(Private));
                oFormArgs.OriginalPropertySet.Add(WPropertyName.SendAndFileForm.OptionPrint, new WBooleanProperty(Print));
                oFormArgs.OriginalPropertySet.Add(WPropertyName.SendAndFileForm.OptionCustomOption, new WBooleanProperty(Approve));
                oFormArgs.OriginalPropertySet.Add(WPropertyName.SendAndFileForm.OptionDocket, new WBooleanProperty(Docket));
                //m_bSendfile should be false as this is trigger by initiateFilingLocationDialog and should be set to true only after the form is ok'ed.

                //Fetch Recent locations.
                var locationsXML = string.Empty;
                List<Hashtable> locations = null;
                // A failure in the suggestion store is swallowed and locations stays null.
                // PrepareXmlFromHashtable then yields just "<locations></locations>".
                try
                {
                    locations = Globals.SuggestionDB.GetRecentLocationsEx();
                }
                catch { }
                locationsXML = PrepareXmlFromHashtable(locations);

                oFormArgs.OriginalPropertySet.Add(WPropertyName.SendAndFileForm.RecentLocations, new WStringProperty(locationsXML));

                //Fetch Suggested locations from selected items
                locations = GetSelectedFolders2();
                locationsXML = PrepareXmlFromHashtable(locations);
                oFormArgs.OriginalPropertySet.Add(WPropertyName.SendAndFileForm.SuggestedLocations, new WStringProperty(locationsXML));

                oFormArgs.OriginalPropertySet.Lock();
                oFormArgs.PropertyChangeSet.Lock(false);
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.Error, ex, "FilingLocationDialog.CreateInitializeEventArgs");
            }
            return oFormArgs;
        }

        /// <summary>
        /// Same content as the initialize args plus OptionSendFile from m_bSendfile, and, when
        /// sending and filing, the primary destination folder's ID. Errors are logged and the args
        /// built so far are returned.
        /// </summary>
        private WFormEventArgs CreateFormOKEventArgs()
        {
            var oFormArgs = new WFormEventArgs(new WPropertySet() { Contract = new WPropertySetContract.SendAndFileFormOnOK() },
                                                new WPropertySet() { Contract = new WPropertySetContract.SendAndFileFormOnOK() });
            try
            {
                var Delete = false;
                var Private = false;
                var Print = false;
                var Approve = false;
                var Docket = false;
                var Rename = false;

                GetSelectedFilingOptions(ref Delete, ref Private, ref Print, ref Approve, ref Docket, ref Rename);
                oFormArgs.OriginalPropertySet.Add(WPropertyName.SendAndFileForm.OptionDelete, new WBooleanProperty(Delete));
                oFormArgs.OriginalPropertySet.Add(WPropertyName.SendAndFileForm.OptionFileAsPrivate, new WBooleanProperty(Private));
                oFormArgs.OriginalPropertySet.Add(WPropertyName.SendAndFileForm.OptionPrint, new WBooleanProperty(Print));
                oFormArgs.OriginalPropertySet.Add(WPropertyName.SendAndFileForm.OptionCustomOption, new WBooleanProperty(Approve));
                oFormArgs.OriginalPropertySet.Add(WPropertyName.SendAndFileForm.OptionDocket, new WBooleanProperty(Docket));
                oFormArgs.OriginalPropertySet.Add(WPropertyName.SendAndFileForm.OptionSendFile, new WBooleanProperty(this.m_bSendfile));
                //Fetch Recent locations.
                var locationsXML = string.Empty;
                List<Hashtable> locations = null;
                try
                {
                    locations = Globals.SuggestionDB.GetRecentLocationsEx();
                }
                catch { }
                locationsXML = PrepareXmlFromHashtable(locations);
                oFormArgs.OriginalPropertySet.Add(WPropertyName.SendAndFileForm.RecentLocations, new WStringProperty(locationsXML));

                //Fetch Suggested locations from selected items
                locations = GetSelectedFolders2();
                locationsXML = PrepareXmlFromHashtable(locations);
                oFormArgs.OriginalPropertySet.Add(WPropertyName.SendAndFileForm.SuggestedLocations, new WStringProperty(locationsXML));
                // FilingDestination is added only when m_bSendfile is true and the selection
                // object, its primary location and that location's folder are all non-null.
                // Otherwise the key is simply absent from the set.
                if (this.m_bSendfile)
                {
                    if (this.m_oSelectedLocationsObject != null)
                    {
                        if (m_oSelectedLocationsObject.PrimaryLocation != null && m_oSelectedLocationsObject.PrimaryLocation.Folder != null)
                        {
                            // locationsXML is reused here to hold the folder ID; the cast to
                            // IWObject is what exposes ID.
                            locationsXML = ((daldaTia.IWInterfaces.IWObject)m_oSelectedLocationsObject.PrimaryLocation.Folder).ID;
                            oFormArgs.OriginalPropertySet.Add(WPropertyName.SendAndFileForm.FilingDestination, new WStringProperty(locationsXML));
                        }
                    }
                }
                oFormArgs.OriginalPropertySet.Lock();
                oFormArgs.PropertyChangeSet.Lock(false);
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.Error, ex, "FilingLocationDialog.CreateFormOKEventArgs");
            }
            return oFormArgs;
        }
        /// <summary>
        /// Builds a flat XML string with one location element per non-null table, each holding
        /// seven child elements in a fixed order. Values pass through XmlEscaped. A missing key
        /// gives null through the ?. chain, and string.Format renders null as empty, so the element
        /// is still written, as in "&lt;client&gt;&lt;/client&gt;". A null list or an empty list
        /// both give "&lt;locations&gt;&lt;/locations&gt;".
        /// </summary>
        protected string PrepareXmlFromHashtable(List<Hashtable> htParams)
        {
            string locationsXML = string.Empty;
            locationsXML = "<locations>";

            if (htParams != null)
            {
                //Prepare the xml documnet to include all the recent locations
                StringBuilder sbLocations = new StringBuilder(locationsXML);
                foreach (Hashtable item in htParams)
                {
                    if (item != null)
                    {
                        sbLocations.Append(string.Format("<location><moniker>{0}</moniker>", item["Moniker"]?.ToString().XmlEscaped()));
                        sbLocations.Append(string.Format("<foldername>{0}</foldername>", item["FolderName"]?.ToString().XmlEscaped()));
                        sbLocations.Append(string.Format("<folderpath>{0}</folderpath>", item["FolderPath"]?.ToString().XmlEscaped()));
                        sbLocations.Append(string.Format("<workspacename>{0}</workspacename>", item["WorkspaceName"]?.ToString().XmlEscaped()));
                        sbLocations.Append(string.Format("<client>{0}</client>", item["Client"]?.ToString().XmlEscaped()));
                        sbLocations.Append(string.Format("<matter>{0}</matter>", item["Matter"]?.ToString().XmlEscaped()));
                        sbLocations.Append(string.Format("<database>{0}</database></location>", item["Database"]?.ToString().XmlEscaped()));
                    }
                }
                locationsXML = sbLocations.ToString();
            }
            locationsXML += "</locations>";
            return locationsXML;
        }

        /// <summary>
        /// Works in two passes. The first walks only the direct children of each root node, removes
        /// matching IDs from the suggestion store and collects those nodes. The second removes the
        /// collected nodes from the tree. Collecting first, over ToArray snapshots, keeps the node
        /// collections unchanged while they are being enumerated.
        /// </summary>
        public void DeleteSelectedLocations(List<string> locationIds)
        {
            try
            {
                var deleteNodes = new ArrayList();
                foreach (IWorkspaceLocationsNode rootNode in advTreeWorkSpaceLocations.Nodes.ToArray())
                {
                    foreach (IWorkspaceLocationsNode node in rootNode.Nodes.ToArray())
                    {
                        // A direct cast, so a Tag of another type throws. The catch below logs it,
                        // and the remaining nodes are neither removed from the store nor from the
                        // tree.
                        var tagItems = (TagItems)node.Tag;
                        if (tagItems != null && locationIds.Contains(tagItems.ObjID))
                        {
                            Globals.SuggestionDB.RemoveSuggestion(tagItems.ObjID);
                            deleteNodes.Add(node);
                        }
                    }
                }

                foreach (var node in deleteNodes.ToArray())
                {
                    // A node is detached only if it sits under the suggested or the recent node. A
                    // match under any other root loses its store entry but stays visible in the
                    // tree.
                    if (advTreeWorkSpaceLocations.SuggestedLocationsNode.Nodes.Contains(node as IWorkspaceLocationsNode))
                    {
                        advTreeWorkSpaceLocations.SuggestedLocationsNode.Nodes.Remove(node as IWorkspaceLocationsNode);
                    }
                    else if (advTreeWorkSpaceLocations.RecentLocationsNode.Nodes.Contains(node as IWorkspaceLocationsNode))
                    {
                        advTreeWorkSpaceLocations.RecentLocationsNode.Nodes.Remove(node as IWorkspaceLocationsNode);
                    }
                }
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.Error, ex, "DeleteSelectedLocations");
            }
        }

        /// <summary>
        /// The int is cast straight to WSProfileAttributeID and the new column gets a fixed width
        /// of 100. With no column manager, the call does nothing.
        /// </summary>
        public void AddColumn(int attributeID)
        {
            var wsAttributeID = (WSProfileAttributeID)attributeID;
            columnManager?.AddColumn(new GridColumn() { Width = 100, AttributeID = wsAttributeID });
        }

        /// <summary>
        /// Unlike AddColumn, this and MoveColumn need columnManager to be set; with it null they
        /// throw.
        /// </summary>
        public void RemoveColumn(int index)
        {
            columnManager.RemoveColumn(index);
        }

        public void MoveColumn(int originalIndex, int newIndex)
        {
            columnManager.MoveColumn(originalIndex, newIndex);
        }

        public string GetDlgCaption()
        {
            return this.Text;
        }
        private void InitializeGearControl()
        {
            advTreeWorkSpaceLocations.InitializeGearControl();
        }
        #endregion Overrides

        #region Functions

        /// <summary>
        /// Only controls whose accessibility object is a ControlAccessibleObject raise the event;
        /// for any other kind the call does nothing.
        /// </summary>
        private void NotifyClients(Control control, AccessibleEvents accEvent)
        {
            Control.ControlAccessibleObject controlAccessibleObj = control.AccessibilityObject as Control.ControlAccessibleObject;
            if (controlAccessibleObj != null)
            {
                // Notify this event to client. 
                controlAccessibleObj.NotifyClients(accEvent);
            }
        }

        /// <summary>
        /// bDisposedThisLayer makes the cleanup run once even if Dispose(true) is called again.
        /// Handlers are removed first so no event reaches a half-disposed control. Images and
        /// background images are disposed explicitly because WinForms controls do not dispose
        /// images assigned to them. base.Dispose runs on every call, including the finalizer path
        /// with disposing false.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (!bDisposedThisLayer)
                {
                    RemoveEvents();
                    SafeDispose(buttonXLanguages?.Image);
                    SafeDispose(toolStripMenuItemSendOnly?.Image);
                    SafeDispose(toolStripMenuItemSendAndFile?.Image);
                    SafeDispose(toolStripMenuItemSendFileApprove?.Image);
                    SafeDispose(chkImageDocket?.BackgroundImage);
                    SafeDispose(chkImageCustom?.BackgroundImage);
                    SafeDispose(chkImagePrint?.BackgroundImage);
                    SafeDispose(chkImageFileAsPrivate?.BackgroundImage);
                    SafeDispose(chkImageDeleteAfterSending?.BackgroundImage);
                    SafeDispose(buttonShowHideClientMatter?.Image);
                    SafeDispose(sendAndFileSearchBoxControl1);
                    // The tree is reached through AsControl; a null result is skipped by the
                    // null-conditional call.
                    advTreeWorkSpaceLocations.AsControl()?.Dispose();

                    SafeDispose(splitButtonSendAndFile);
                    SafeDispose(splitButtonBrowse);

                    //Tree Context menu items
                    SafeDispose(m_oTreeContextItemAddToSelection);
                    SafeDispose(m_oTreeContextItemRemoveSuggestion);
                    SafeDispose(m_oTreeContextItemGoToLocation);

                    SafeDispose(oSearchClientTimer);
                    SafeDispose(oSearchMatterTimer);

                    SafeDispose(this.m_oToggleClientMatterToolTip);

                    // Each COM autocomplete object gets one ReleaseComObject call, which drops one
                    // reference on its runtime callable wrapper.
                    SafeCOMRelease(iAutoComplete2Custom1);
                    SafeCOMRelease(iAutoComplete2Custom2);
                    SafeCOMRelease(iAutoCompleteDropDownCustom2);
                    SafeCOMRelease(iAutoCompleteDropDownCustom1);
                    bDisposedThisLayer = true;
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Null is skipped. Any exception, such as the ArgumentException ReleaseComObject throws
        /// for an object that is not a COM object, is swallowed so teardown continues.
        /// </summary>
        private void SafeCOMRelease(object obj)
        {
            try
            {
                if (obj != null)
                    Marshal.ReleaseComObject(obj);
            }
            catch
            {
            }
        }

        /// <summary>
        /// All unsubscriptions share one try block. The first one that throws, for example on a
        /// null control, silently skips every line after it. Only the two split buttons are
        /// null-checked beforehand.
        /// </summary>
        private void RemoveEvents()
        {
            try
            {
                textBoxEmailDescription.TextChanged -= TextBoxEmailDescription_TextChanged;
                m_oTreeContextItemAddToSelection.Click -= TreeContextMenu_Click;
                m_oTreeContextItemRemoveSuggestion.Click -= TreeContextMenu_RemoveSuggestion;
                m_oTreeContextItemGoToLocation.Click -= TreeContextMenu_GoToLocation;
                lvSelectedItems.ItemMouseHover -= lvSelectedItems_OnMouseHover;
                oSearchClientTimer.Elapsed -= SearchClientTimer_Elapsed;
                oSearchMatterTimer.Elapsed -= SearchMatterTimer_Elapsed;
                advTreeWorkSpaceLocations.NodeMouseDown -= advTreeWorkSpaceLocations_NodeMouseDown;
                advTreeWorkSpaceLocations.NodeDoubleClick -= advTreeWorkSpaceLocations_NodeDoubleClick;
                advTreeWorkSpaceLocations.BeforeExpand -= advTreeWorkSpaceLocations_BeforeExpand;
                advTreeWorkSpaceLocations.NodeMouseHover -= advTreeWorkSpaceLocations_NodeMouseHover;
                advTreeWorkSpaceLocations.TreeKeyUp -= advTreeWorkSpaceLocations_KeyUp;
                advTreeWorkSpaceLocations.TreeMouseClick -= advTreeWorkSpaceLocations_MouseClick;
                advTreeWorkSpaceLocations.NodeMouseLeave -= advTreeWorkSpaceLocations_NodeMouseLeave;
                advTreeWorkSpaceLocations.TreeContextMenuOpening -= advTreeWorkSpaceLocations_TreeContextMenu_Opening;
                // The tree also detaches its own internal handlers, after the dialog's handlers on
                // it have been removed.
                advTreeWorkSpaceLocations.RemoveEvents();
                if (splitButtonSendAndFile != null)
                {
                    splitButtonSendAndFile.Click -= SplitButton_Click;
                    splitButtonSendAndFile.KeyUp -= SplitButton_KeyUp;
                }
                contextMenuStripBrowseLocationsDropDown.Closed -= ContextMenuStripBrowseLocationsDropDown_Closed;
                toolStripMenuItemBrowseLocation.Click -= ToolStripMenuItemBrowse_Click;
                toolStripMenuItemBrowseLocationsGroup.Click -= ToolStripMenuItemBrowse_Click;
                if (splitButtonBrowse != null)
                {
                    splitButtonBrowse.Click -= SplitButtonBrowse_Click;
                    splitButtonBrowse.KeyUp -= SplitButtonBrowse_KeyUp;
                }
                buttonShowHideClientMatter.Click -= ShowHideClientMatter_Click;
                buttonXLanguages.Click -= buttonXLanguages_Click;
                buttonFind.Click -= buttonFind_Click;
                buttonFind.KeyUp -= buttonFind_KeyUp;
                textBoxClient.TextChanged -= textBoxClient_TextChanged;
                textBoxClient.Leave -= textBoxClient_Leave;
                textBoxClient.PreviewKeyDown -= textBoxClient_PreviewKeyDown;
                buttonClient.Click -= buttonClient_Click;
                buttonClient.KeyUp -= buttonClient_KeyUp;
                textBoxMatter.TextChanged -= textBoxMatter_TextChanged;
                textBoxMatter.Leave -= textBoxMatter_Leave;
                textBoxMatter.PreviewKeyDown -= textBoxMatter_PreviewKeyDown;
                buttonMatter.Click -= buttonMatter_Click;
                buttonMatter.KeyUp -= buttonMatter_KeyUp;
                buttonBrowse.Click -= Browse_Click;
                buttonSendOnly.Click -= SendOnly_Click;
                buttonSendAndFile.Click -= SendAndFile_Click;
                buttonCancel.Click -= Cancel_Click;
                this.HelpButtonClicked -= SendFileDialog_HelpButtonClicked;
                this.Activated -= SendFileDialog_Activated;
                this.FormClosing -= LocalizableFilingLocationsDialog_FormClosing;
                this.FormClosed -= LocalizableFilingLocationsDialog_FormClosed;
                this.Load -= OnLoad;
                this.Shown -= FilingLocationsDialog_Shown;
                this.SizeChanged -= SendFileDialog_SizeChanged;
                this.HelpRequested -= FilingLocationsDlg_HelpRequested;
                btFileAsPrivate.CheckedChanged -= FilingOptionCheckedChanged;
                btPrint.CheckedChanged -= FilingOptionCheckedChanged;
                btDeleteAfterSending.CheckedChanged -= FilingOptionCheckedChanged;
                btDocket.CheckedChanged -= FilingOptionCheckedChanged;
                btCustom.CheckedChanged -= FilingOptionCheckedChanged;
                contextMenuSelectedItems.Opening -= contextMenuSelectedItems_Opening;
                contextMenuSelectedItems.ItemClicked -= ContextMenuSelectedItems_ItemClicked;
                lvSelectedItems.Click -= lvSelectedItems_Click;
                lvSelectedItems.ItemChecked -= lvSelectedItems_ItemChecked;
                lvSelectedItems.KeyUp -= lvSelectedItems_KeyUp;
                buttonAddToSelectedLocations.Click -= AddToSelectedLocations_Click;
                buttonAddToSelectedLocations.KeyUp -= buttonAddToSelectedLocations_KeyUp;
                lvSelectedItems.DragEnter -= lvSelectedItems_DragEnter;
                lvSelectedItems.DragDrop -= lvSelectedItems_DragDrop;
                checkboxMultiSelectionEnabled.CheckedChanged -= checkboxMultiSelectionEnabled_CheckedChanged;
                checkboxMultiSelectionDisabled.CheckedChanged -= checkboxMultiSelectionDisabled_CheckedChanged;
                chkImageCustom.GotFocus -= Custom_GotFocus;
                chkImageCustom.LostFocus -= Custom_LostFocus;
                chkImageCustom.PreviewKeyDown -= Custom_PreviewKeyDown;
                chkImageCustom.Click -= ChkImageCustom_Click;
                chkImageDocket.GotFocus -= Docket_GotFocus;
                chkImageDocket.LostFocus -= Docket_LostFocus;
                chkImageDocket.PreviewKeyDown -= Docket_PreviewKeyDown;
                chkImageDocket.Click -= ChkImageDocket_Click;
                chkImageDeleteAfterSending.GotFocus -= DeleteAfterSending_GotFocus;
                chkImageDeleteAfterSending.LostFocus -= DeleteAfterSending_LostFocus;
                chkImageDeleteAfterSending.PreviewKeyDown -= DeleteAfterSending_PreviewKeyDown;
                chkImageDeleteAfterSending.Click -= ChkImageDeleteAfterSending_Click;
                chkImagePrint.GotFocus -= Print_GotFocus;
                chkImagePrint.LostFocus -= Print_LostFocus;
                chkImagePrint.PreviewKeyDown -= Print_PreviewKeyDown;
                chkImagePrint.Click -= ChkImagePrint_Click;
                chkImageFileAsPrivate.GotFocus -= FileAsPrivate_GotFocus;
                chkImageFileAsPrivate.LostFocus -= FileAsPrivate_LostFocus;
                chkImageFileAsPrivate.PreviewKeyDown -= FileAsPrivate_PreviewKeyDown;
                chkImageFileAsPrivate.Click -= ChkImageFileAsPrivate_Click;
                chkImageRename.GotFocus -= Rename_GotFocus;
                chkImageRename.LostFocus -= Rename_LostFocus;
                chkImageRename.PreviewKeyDown -= Rename_PreviewKeyDown;
                chkImageRename.Click -= chkImageRename_Click;
            }
            catch
            {
            }
        }

        #endregion Functions
    }
}
