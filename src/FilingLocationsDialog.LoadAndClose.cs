/*
 * Implements the filing dialog's load and close lifecycle and the helpers those steps use. On
 * load, OnLoad rebuilds the layout from stored preferences and sets captions, tooltips, the
 * client/matter lookup and the filing options. It then raises the plug-in host's Initialize
 * action, so custom actions can cancel the dialog or push filing options and a destination folder
 * ID. That ID is resolved through a REST client and the object cache. On closing, the host is
 * notified and the automation close event fires once; size, splitter, DPI, columns and the last
 * filing action are saved and autocomplete is detached. After an OK close the host gets a
 * GetFilingLocations action. The remaining methods browse for a folder, toggle the client/matter
 * lookup, pick a default tree node and read filing suggestions for the current mail.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.TreeListView;

using System.Linq;
using System.Drawing;
using daldaTia.Common.Utilities;
using daldaTia.Common.Utilities.Errors;
using daldaTia.Common.ResourceRepository;
using daldaTia.Utilities;
using daldaTia.IWInterfaces;
using daldaTia.iwObjects;
using daldaTia.daldaTiaTimer;
using daldaTia.Work.Tools;

using pelveVioEMMCommon;
using daldaTia.AddInCommon;
using DevComponents.DotNetBar;

namespace teldeRa
{
    public partial class FilingLocationsDialog : pelveVioEMMCommon.LocalizableFilingLocationsDialog, IFilingLocationsDialogAutomation, IFilingLocationsDialogHostCallback
    {
        /// <summary>
        /// Runs the whole setup inside one try, so any exception shows a message box, sets
        /// DialogResult to Abort and publishes the error; the exit log lines after the catch still
        /// run. The order matters: preferences are restored before columns are sized, resource
        /// strings are loaded before the title is read, and custom-action overrides are applied
        /// only after the default filing options have been set.
        /// </summary>
        private void OnLoad(object sender, EventArgs e)
        {
            daldaTia.Utilities.Log.Info("#################### FilingLocationsDialog.OnLoad.Enter ####################");
            daldaTia.Utilities.Log.TraceEnter();
            try
            {
                //Disable the Textbox, unless the custom action
                //has been registered to enable it
                EnableDisableDescriptionTextField();
                // In enhanced accessibility mode the selected-locations list drops its checkboxes;
                // the cast to the WinForms ListView exposes the CheckBoxes property.
                if (daldaTia.iwObjects.WOptionsSettings.Accessibility.Enhanced)
                {
                    ((System.Windows.Forms.ListView)lvSelectedItems).CheckBoxes = false;
                }
                // Stored dimensions are restored before ResizeColumns runs, so the columns are
                // sized against the restored window.
                RestorePreviousDimensions();
                ResizeColumns(true);
                // Leaves 10 px of room around the buttons: a 23 px button gives a 33 px holder
                // panel.
                panelButtonHolder.Height = buttonAddToSelectedLocations.Height + 10;
                SetInitialColumns();

                // Must run before DialogTitle is read on the next line.
                InitializeResourceStrings();
                this.Text = DialogTitle;

                HighlightLinkSiteWorkspace();
                RestorePreviousSettings();
                InitializeAdvTreeWorkspaceLocations();

                // This default label is replaced further down when SendAndFileButtonText is
                // non-empty.
                this.buttonSendAndFile.Text = daldaTia.Common.Properties.LocalizableResources.SendAndFileLabelWithHotKey;
                InitializeRoleValues();
                PopulateRecentSearches();

                // Filing options are added only in these two modes; any other mode skips them. In
                // send-and-file mode a visible Send Only button is widened to at least the Cancel
                // button's width.
                if (DialogMode == FilingDialogModes.SendAndFileDialog)
                {
                    AddFilingOptions(DialogMode);
                    if (buttonSendOnly.Visible && buttonSendOnly.Width < this.buttonCancel.Width)
                    {
                        buttonSendOnly.Width = this.buttonCancel.Width;
                    }
                }
                else if (DialogMode == FilingDialogModes.FilingDialog)
                {
                    AddFilingOptions(DialogMode);
                }


                if (!String.IsNullOrEmpty(SendAndFileButtonText))
                {
                    buttonSendAndFile.Text = SendAndFileButtonText;
                }
                // Keeps a short localized label from producing a button narrower than Cancel.
                if (buttonSendAndFile.Width < this.buttonCancel.Width)
                {
                    buttonSendAndFile.Width = this.buttonCancel.Width;
                }

                if (((int)custom1 >= 25 && (int)custom1 <= 36) || ((int)custom1 >= 53 && (int)custom1 <= 54))
                {
                    buttonClient.Enabled = true;
                }
                if (((int)custom2 >= 25 && (int)custom2 <= 36) || ((int)custom2 >= 53 && (int)custom2 <= 54))
                {
                    buttonMatter.Enabled = true;
                }

                // Setting these two to true unconditionally.  The two attributes used to determine this, 
                // ClientNo and MatterNoText are always true starting iWorkSite V7.
                buttonClient.Enabled = true;
                buttonMatter.Enabled = true;
                buttonFind.Enabled = true;
                buttonShowHideClientMatter.Enabled = true;
                //use button image
                buttonShowHideClientMatter.Image = new System.Drawing.Icon(teldeRa.Properties.Resources.Collapse, SystemInformation.SmallIconSize).ToBitmap();

                // The lookup starts expanded (Collapse icon, and the toggle call below passes
                // true), so the tooltip first offers to hide it.
                string toolTipShowClientMatter = String.Format(daldaTia.Common.Properties.LocalizableResources.tooltipHideClientMatter,
                                                                this.custom1Caption, this.custom2Caption);
                m_oToggleClientMatterToolTip.SetToolTip(buttonShowHideClientMatter, toolTipShowClientMatter);

                // Each select button's tooltip is the localized select label followed by that
                // field's caption, separated by one space.
                string custom1ToolTip = string.Format("{0} {1}", daldaTia.Common.Properties.LocalizableResources.labelSelect, this.custom1Caption);
                string custom2ToolTip = string.Format("{0} {1}", daldaTia.Common.Properties.LocalizableResources.labelSelect, this.custom2Caption);

                toolTip1.SetToolTip(buttonClient, custom1ToolTip);
                toolTip1.SetToolTip(buttonMatter, custom2ToolTip);
                toolTip1.SetToolTip(buttonFind, String.Format(daldaTia.Common.Properties.LocalizableResources.tooltipFindWorkspace,
                                                                daldaTia.Common.Properties.LocalizableResources.labelClientNoHotKey, daldaTia.Common.Properties.LocalizableResources.labelMatterNoHotKey));
                toolTip1.SetToolTip(buttonBrowse, daldaTia.Common.Properties.LocalizableResources.tooltipBrowseButton);
                toolTip1.SetToolTip(buttonXLanguages, daldaTia.Common.Properties.LocalizableResources.tooltipSelectSearchLangauge);
                // Autocomplete, client/matter data and search languages are prepared before the
                // lookup area is shown expanded.
                InitializeAutoComplete();
                InitializeClientMatter();
                InitializeSearchLanguages();
                ToggleClientMatterLookupDropDown(true);


                // Applies whatever PreSelectedFilingOptions holds at this point; it runs again
                // after the Initialize action so that custom-action values take effect.
                SetFilingOptions();

                AddPreSelectedLocations();

                // A stored value of -1 means there is no saved splitter position. A saved value is
                // scaled by _scalingRatio and truncated, e.g. 201 × 1.25 = 251.25 becomes 251 px.
                int upperPaneHeight = Preferences.FilingLocationsDialog.UpperPaneHeight;
                if (-1 != upperPaneHeight)
                {
                    splitMain.SplitterDistance = (int)((double)upperPaneHeight * _scalingRatio);
                }

                // Hides all six filing-option checkbox panels when filing options are turned off
                // for this dialog.
                if (DisbleFilingOptions)
                {
                    chkPanelPrint.Visible = false;
                    chkPanelFileAsPrivate.Visible = false;
                    chkPanelDeleteAfterSending.Visible = false;
                    chkPanelDocket.Visible = false;
                    chkPanelCustom.Visible = false;
                    chkPanelRename.Visible = false;
                }

                //As part of push notification, allow custom actions to update values of 
                //SelectedFilingLocations and Filing options
                WFormEventArgs eSendAndFile = CreateInitializeEventArgs();
                // Custom actions receive the current state and may cancel. On cancel the dialog
                // closes and setup stops here, so the exit trace is written directly and the exit
                // log line at the end of the method is skipped.
                WPlugInHost.ThisHost.OnAction(OutlookPlugInHost.SupportedActions.Initialize, eSendAndFile);
                if (eSendAndFile.Cancel)
                {
                    Close();
                    daldaTia.Utilities.Log.TraceExit();
                    return;
                }
                Log.Info("OnLoad Setting Filing Options");
                // Options start from the dialog's current checkbox state, so any option missing
                // from the change set keeps its current value.
                bool isSendAndFileFilingOptionDelete = false;
                bool isSendAndFileFilingOptionFileAsPrivate = false;
                bool isSendAndFileFilingOptionPrint = false;
                bool isSendAndFileFilingOptionCustomOption = false;
                bool isSendAndFileFilingOptionDocket = false;
                bool isSendAndFileFilingOptionRename = false;
                string selectedFilingLocation = "";
                GetSelectedFilingOptions(ref isSendAndFileFilingOptionDelete,
                                 ref isSendAndFileFilingOptionFileAsPrivate,
                                 ref isSendAndFileFilingOptionPrint,
                                 ref isSendAndFileFilingOptionCustomOption,
                                 ref isSendAndFileFilingOptionDocket,
                                 ref isSendAndFileFilingOptionRename);

                // An entry is applied only when its key matches and the value's runtime type
                // equals the key's declared ValueType; entries of the wrong type are ignored. When
                // a key appears more than once, the last entry wins.
                foreach (KeyValuePair<WPropertyName.PropertyNameBase, WPropertyValue> kvp in eSendAndFile.PropertyChangeSet)
                {
                    if (kvp.Key == WPropertyName.SendAndFileForm.OptionDelete &&
                        kvp.Key.ValueType == kvp.Value.GetType())
                    {
                        isSendAndFileFilingOptionDelete = (kvp.Value as WBooleanProperty).Value;
                    }
                    if (kvp.Key == WPropertyName.SendAndFileForm.OptionFileAsPrivate &&
                        kvp.Key.ValueType == kvp.Value.GetType())
                    {
                        isSendAndFileFilingOptionFileAsPrivate = (kvp.Value as WBooleanProperty).Value;
                    }
                    if (kvp.Key == WPropertyName.SendAndFileForm.OptionPrint &&
                        kvp.Key.ValueType == kvp.Value.GetType())
                    {
                        isSendAndFileFilingOptionPrint = (kvp.Value as WBooleanProperty).Value;
                    }
                    if (kvp.Key == WPropertyName.SendAndFileForm.OptionCustomOption &&
                        kvp.Key.ValueType == kvp.Value.GetType())
                    {
                        isSendAndFileFilingOptionCustomOption = (kvp.Value as WBooleanProperty).Value;
                    }
                    if (kvp.Key == WPropertyName.SendAndFileForm.OptionDocket &&
                        kvp.Key.ValueType == kvp.Value.GetType())
                    {
                        isSendAndFileFilingOptionDocket = (kvp.Value as WBooleanProperty).Value;
                    }
                    if (kvp.Key == WPropertyName.SendAndFileForm.OptionRename &&
                        kvp.Key.ValueType == kvp.Value.GetType())
                    {
                        isSendAndFileFilingOptionRename = (kvp.Value as WBooleanProperty).Value;
                    }
                    // The destination arrives as a string object ID, which is resolved to a folder
                    // below.
                    if (kvp.Key == WPropertyName.SendAndFileForm.NewFilingDestination &&
                        kvp.Key.ValueType == kvp.Value.GetType())
                    {
                        selectedFilingLocation = (kvp.Value as WStringProperty).Value;
                    }
                }
                // A new options object replaces any earlier one, so all six flags come from the
                // merged values above.
                PreSelectedFilingOptions = new SelectedFilingOptions();
                PreSelectedFilingOptions.Delete = isSendAndFileFilingOptionDelete;
                PreSelectedFilingOptions.Print = isSendAndFileFilingOptionPrint;
                PreSelectedFilingOptions.Private = isSendAndFileFilingOptionFileAsPrivate;
                PreSelectedFilingOptions.Custom = isSendAndFileFilingOptionCustomOption;
                PreSelectedFilingOptions.Docket = isSendAndFileFilingOptionDocket;
                PreSelectedFilingOptions.Rename = isSendAndFileFilingOptionRename;
                // Pushes the merged options onto the checkbox panels.
                SetFilingOptions();

                // The destination is resolved in steps: find a REST client by object ID, fetch the
                // folder through mRESTObjectCache, then check it with IsValidFolder. If any step
                // fails, newLoc stays null and the existing pre-selected locations are left
                // unchanged.
                WFolder newLoc = null;
                //SendFileWithDestination
                if (selectedFilingLocation != null && selectedFilingLocation != "")
                {
                    IWFolder folder = null;
                    daldaTia.IWInterfaces.IiClientV2 restClient = null;
                    restClient = pelveVioEMMCommon.ConnectionMgr.GetRestClientByObjectID(selectedFilingLocation);
                    if (restClient == null)
                    {
                        Log.Debug("SendFileWithDestination:: Reset Server is NULL ");
                        // With no REST client for the destination ID, the destination is ignored
                        // and loading continues with the current locations.
                    }
                    else if (!string.IsNullOrEmpty(selectedFilingLocation))
                    {
                        Log.Debug("SendFileWithDestination for " + selectedFilingLocation);
                        mRESTObjectCache.GetFolder(restClient, selectedFilingLocation, out folder);
                        if (GlobalFunctions.IsValidFolder(ref folder))
                        {
                            newLoc = (WFolder)folder;
                        }
                    }

                    // A valid destination replaces the pre-selected locations with a collection
                    // holding only that folder, which is then added with the flag set to true.
                    if (newLoc != null)
                    {
                        pelveVioEMMCommon.FilingLocations newFilingLocations = new pelveVioEMMCommon.FilingLocations();
                        newFilingLocations.Add(newLoc);
                        PreSelectedFilingLocations = newFilingLocations;

                        AddPreSelectedLocations(true);
                    }
                }
                // Multi-selection and the gear control are configured after the locations are in
                // place.
                EnableMultiSelection(MultiSelectionEnabled);
                InitializeGearControl();

                // Brings the form above other windows once setup is done.
                this.BringToFront();

                // SelectDefaultTreeViewItem can report success while the tree still shows no
                // selected node. In that case a pool thread retries up to 3 times, sleeping 300 ms
                // before each try and stopping at the first success, so it waits about 900 ms at
                // most.
                if(SelectDefaultTreeViewItem(this.m_oSelectedLocationsObject.IsEmpty) && advTreeWorkSpaceLocations.SelectedNode == null)
                {
                    Log.Info("run background task to fix selected node in tree list view.");
                    Task.Run(() =>
                    {
                        bool bRet = false;
                        int nRetryCount = 0;
                        for (; nRetryCount < 3 && !bRet; nRetryCount++)
                        {
                            Thread.Sleep(300);
                            // Sleeping on the pool thread keeps the UI free; the patch method
                            // marshals its own work back to the UI thread.
                            bRet = PatchWorkSpaceLocationsSelectedNode();
                        }

                        // The counter is incremented even on the try that succeeds, so success on
                        // the first try logs 1 attempt and three failures log 3.
                        Log.Info(string.Format("selected node glitch {0} after {1} attempts.", bRet ? "fixed" : "not fixed", nRetryCount));
                    });
                }
            }
            catch (Exception ex)
            {
                // Setup errors are reported to the user; the Abort result lets the caller tell a
                // failed load from a user cancel.
                iwMessageBox.Show(ex.Message + " " + daldaTia.Common.Properties.LocalizableResources.ContactSystemAdmin, daldaTia.Common.Properties.LocalizableResources.FilingEmails,
                              MessageBoxButtons.OK, MessageBoxIcon.Error);
                DialogResult = DialogResult.Abort;
                daldaTia.iwObjects.WProdCloudLog.PublishException(daldaTia.Utilities.ExceptionType.Native,
                    ex, "FilingLocationsDialog.OnLoad");
            }
            daldaTia.Utilities.Log.Info("#################### FilingLocationsDialog.OnLoad.Exit ####################");
            daldaTia.Utilities.Log.TraceExit();
        }

        /// <summary>
        /// Called from the background retry task. When off the UI thread it calls itself through a
        /// synchronous Invoke, so ret is set before it returns. On the UI thread it counts as
        /// success only if a default item was chosen and the tree now reports a selected node.
        /// </summary>
        private bool PatchWorkSpaceLocationsSelectedNode()
        {
            bool ret = false;
            if (InvokeRequired)
            {
                Invoke(new Action(() =>
                {
                    ret = PatchWorkSpaceLocationsSelectedNode();
                }));
            }
            else
            {
                ret = SelectDefaultTreeViewItem(this.m_oSelectedLocationsObject.IsEmpty) && advTreeWorkSpaceLocations.SelectedNode != null;
            }

            return ret;
        }

        /// <summary>
        /// The FormClosing event occurs when the form is closing and gives us a chance to do some
        /// cleanup.
        /// </summary>
        /// <param>
        /// <name>sender</name><type>System.Object</type>
        /// <description>Event Sender</description>
        /// </param>
        /// <param>
        /// <name>e</name><type>System.Windows.Forms.CancelEventArgs</type>
        /// <description>Cancel Event Object of the form closing</description>
        /// </param>
        private void LocalizableFilingLocationsDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The first try block notifies the host and automation clients, and its empty catch
            // lets the form close even if they throw. The second block saves preferences and
            // releases resources; its errors are published but never block closing.
            try
            {
                // Only a Cancel result raises the host's Close action; OK is handled in the
                // FormClosed handler instead.
                if (DialogResult == DialogResult.Cancel)
                {
                    WPlugInHost.ThisHost.OnAction(daldaTia.Work.Tools.OutlookPlugInHost.SupportedActions.Close, null);
                }
                // The flag keeps the automation close event to at most one firing per dialog
                // instance. It is set only when an automation object exists, so without one the
                // check repeats on each close attempt.
                if (!fireEMMAutomationCloseEvent)
                {
                    EMMAutomation emmAutomation = Globals.MyThisAddIn.EMMAutomationObject as EMMAutomation;
                    if(emmAutomation != null)
                    {
                        emmAutomation.FireCloseSelectFilingLocation(this);
                        fireEMMAutomationCloseEvent = true;
                    }
                }
            }
            catch
            {
                //We cannot do exception reporting from an automation client
                //but we do not want to block FilingLocationsDialog from closing either
            }
            try
            {
                // Stopping the search timers keeps their lookups from firing against a closing
                // form.
                oSearchClientTimer.Stop();
                oSearchMatterTimer.Stop();

                // A maximized window is saved as "-1" rather than its size. Otherwise four
                // space-separated numbers are saved (width, height, minimum width, minimum
                // height), e.g. "800 600 640 480".
                if (WindowState == FormWindowState.Maximized)
                {
                    Preferences.FilingLocationsDialog.Size = "-1";
                }
                else
                {
                    Preferences.FilingLocationsDialog.Size = Width + " " + Height + " " + MinimumSize.Width + " " + MinimumSize.Height;
                }

                // The splitter distance is saved together with the current DPI, which gives the
                // load step what it needs to scale the value for a different display.
                Preferences.FilingLocationsDialog.UpperPaneHeight = splitMain.SplitterDistance;
                Preferences.FilingLocationsDialog.ScaleFactor = _currentDPI;

                columnManager.StoreColumnPreferences();

                // The last filing action is saved as its integer enum value, and only when one of
                // these two configuration switches is on.
                if (ConfigFileReader.ShowApproveAsDropDown || ConfigFileReader.EnableLastFilingAction)
                {
                    Preferences.FilingLocationsDialog.LastFilingAction = (int)this.currentFilingAction;
                }
                // The null-conditional calls skip autocomplete wrappers that were never created.
                this.iAutoComplete2Custom1?.SetOptions(AutoCompleteWrapper.Options.ACO_NONE);
                this.iAutoComplete2Custom2?.SetOptions(AutoCompleteWrapper.Options.ACO_NONE);

                // Dropping the candidate lists and the text boxes' autocomplete sources releases
                // the lookup data held by the form.
                this.custom1CandidateList = null;
                this.custom2CandidateList = null;

                if(this.textBoxClient != null)
                {
                    this.textBoxClient.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.None;
                    this.textBoxClient.AutoCompleteCustomSource = null;
                    this.textBoxClient.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.None;
                }
                if (this.textBoxMatter != null)
                {
                    this.textBoxMatter.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.None;
                    this.textBoxMatter.AutoCompleteCustomSource = null;
                    this.textBoxMatter.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.None;
                }
                if (this.splitButtonBrowse != null)
                {
                    // Removing a handler through a new delegate instance works because delegates
                    // compare equal by target and method.
                    this.splitButtonBrowse.Click -= new EventHandler(SplitButtonBrowse_Click);
                    this.splitButtonBrowse.KeyUp -= new System.Windows.Forms.KeyEventHandler(SplitButtonBrowse_KeyUp);
                }
                
            }
            catch (Exception exInner)
            {
                WProdCloudLog.PublishException(ExceptionType.Native,
                    exInner, "FilingLocationsDialog.LocalizableFilingLocationsDialog_FormClosing");
            }
        }

        /// <summary>
        /// Applies a custom action's property change set the same way OnLoad does, starting from
        /// the current checkbox state. Unlike OnLoad, it does not call SetFilingOptions, it returns
        /// early when no REST client serves the destination, and it adds the resolved folder with
        /// AddPreSelectedLocations called without an argument.
        /// </summary>
        private void UpdateValuesFromCustomActions(WFormEventArgs eSendAndFile)
        {
            bool isSendAndFileFilingOptionDelete = false;
            bool isSendAndFileFilingOptionFileAsPrivate = false;
            bool isSendAndFileFilingOptionPrint = false;
            bool isSendAndFileFilingOptionCustomOption = false;
            bool isSendAndFileFilingOptionDocket = false;
            bool isSendAndFileFilingOptionRename = false;
            string selectedFilingLocation = "";
            GetSelectedFilingOptions(ref isSendAndFileFilingOptionDelete,
                                      ref isSendAndFileFilingOptionFileAsPrivate,
                                      ref isSendAndFileFilingOptionPrint,
                                      ref isSendAndFileFilingOptionCustomOption,
                                      ref isSendAndFileFilingOptionDocket,
                                      ref isSendAndFileFilingOptionRename);

            // Only entries whose key matches and whose value type equals the key's declared
            // ValueType are applied; a later entry for the same key overwrites an earlier one.
            foreach (KeyValuePair<WPropertyName.PropertyNameBase, WPropertyValue> kvp in eSendAndFile.PropertyChangeSet)
            {
                if (kvp.Key == WPropertyName.SendAndFileForm.OptionDelete &&
                    kvp.Key.ValueType == kvp.Value.GetType())
                {
                    isSendAndFileFilingOptionDelete = (kvp.Value as WBooleanProperty).Value;
                }
                if (kvp.Key == WPropertyName.SendAndFileForm.OptionFileAsPrivate &&
                    kvp.Key.ValueType == kvp.Value.GetType())
                {
                    isSendAndFileFilingOptionFileAsPrivate = (kvp.Value as WBooleanProperty).Value;
                }
                if (kvp.Key == WPropertyName.SendAndFileForm.OptionPrint &&
                    kvp.Key.ValueType == kvp.Value.GetType())
                {
                    isSendAndFileFilingOptionPrint = (kvp.Value as WBooleanProperty).Value;
                }
                if (kvp.Key == WPropertyName.SendAndFileForm.OptionCustomOption &&
                    kvp.Key.ValueType == kvp.Value.GetType())
                {
                    isSendAndFileFilingOptionCustomOption = (kvp.Value as WBooleanProperty).Value;
                }
                if (kvp.Key == WPropertyName.SendAndFileForm.OptionDocket &&
                    kvp.Key.ValueType == kvp.Value.GetType())
                {
                    isSendAndFileFilingOptionDocket = (kvp.Value as WBooleanProperty).Value;
                }
                if (kvp.Key == WPropertyName.SendAndFileForm.OptionRename &&
                    kvp.Key.ValueType == kvp.Value.GetType())
                {
                    isSendAndFileFilingOptionRename = (kvp.Value as WBooleanProperty).Value;
                }
                if (kvp.Key == WPropertyName.SendAndFileForm.NewFilingDestination &&
                    kvp.Key.ValueType == kvp.Value.GetType())
                {
                    selectedFilingLocation = (kvp.Value as WStringProperty).Value;
                }
            }
            // Replaces the pre-selected options with the merged values; applying them to the
            // checkboxes is left to the caller.
            PreSelectedFilingOptions = new SelectedFilingOptions();
            PreSelectedFilingOptions.Delete = isSendAndFileFilingOptionDelete;
            PreSelectedFilingOptions.Print = isSendAndFileFilingOptionPrint;
            PreSelectedFilingOptions.Private = isSendAndFileFilingOptionFileAsPrivate;
            PreSelectedFilingOptions.Custom = isSendAndFileFilingOptionCustomOption;
            PreSelectedFilingOptions.Docket = isSendAndFileFilingOptionDocket;
            PreSelectedFilingOptions.Rename = isSendAndFileFilingOptionRename;

            WFolder newLoc = null;
            //SendFileWithDestination
            if (selectedFilingLocation != null && selectedFilingLocation != "")
            {
                IWFolder folder = null;
                daldaTia.IWInterfaces.IiClientV2 restClient = null;
                restClient = pelveVioEMMCommon.ConnectionMgr.GetRestClientByObjectID(selectedFilingLocation);
                // Without a REST client the destination cannot be resolved, so the options set
                // above stay in place and the locations are left as they are.
                if (restClient == null)
                {
                    Log.Debug("SendFileWithDestination:: Reset Server is NULL ");
                    return;
                }
                if (!string.IsNullOrEmpty(selectedFilingLocation))
                {
                    Log.Debug("SendFileWithDestination for " + selectedFilingLocation);
                    mRESTObjectCache.GetFolder(restClient, selectedFilingLocation, out folder);
                    if (GlobalFunctions.IsValidFolder(ref folder))
                    {
                        newLoc = (WFolder)folder;
                    }
                }

                // A resolved folder becomes the only pre-selected location.
                if (newLoc != null)
                {
                    pelveVioEMMCommon.FilingLocations newFilingLocations = new pelveVioEMMCommon.FilingLocations();
                    newFilingLocations.Add(newLoc);
                    PreSelectedFilingLocations = newFilingLocations;

                    AddPreSelectedLocations();
                }
            }
            
        }
        

        /// <summary>
        ///  The FormClosed event occurs when the form completes closing.
        /// </summary>
        /// <param title="sender"><name>sender</name><type>System.Object</type>
        /// <description>Event Sender</description>
        /// </param>
        /// <param title="e"><name>e</name><type>System.EventArgs</type>
        /// <description>Event Arguments</description>
        /// </param>
        private void LocalizableFilingLocationsDialog_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Runs after the form has closed; any exception is published rather than raised.
            try
            {
                // Only a confirmed (OK) close lets custom actions check the filing destination and
                // options. Both property sets start empty, and this handler does not read them
                // afterwards.
                if (DialogResult == DialogResult.OK)
                {
                    //As part of push notification, allow custom actions to check for filing destination and filing options
                    WFormEventArgs eSendAndFile = new WFormEventArgs(new WPropertySet(), new WPropertySet());
                    WPlugInHost.ThisHost.OnAction(OutlookPlugInHost.SupportedActions.GetFilingLocations, eSendAndFile);
                }
            }
            catch (Exception ex)
            {
                daldaTia.iwObjects.WProdCloudLog.PublishException(daldaTia.Utilities.ExceptionType.Native,
                    ex, "FilingLocationDialog.LocalizableFilingLocationsDialog_FormClosed");
            }
        }

        /// <summary>
        /// This function is called when the context menu's Opening event is fired.</summary>
        private void advTreeWorkSpaceLocations_TreeContextMenu_Opening(object sender, EventArgs e)
        {
            try
            {
                // Captures the tree's selection when the context menu opens, so menu commands act
                // on the nodes that were selected at that moment.
                CurrentSelectedNodes = advTreeWorkSpaceLocations.SelectedNodes;                
            }
            catch (Exception ex)
            {
                daldaTia.iwObjects.WProdCloudLog.PublishException(daldaTia.Utilities.ExceptionType.Native,
                    ex, "FilingLocationDialog.TreeContextMenu_Opening");
            }
        }

        /// <summary>
        /// Does nothing when the folder has no workspace ID. It uses the supplied client, or else
        /// looks one up by workspace ID. A GetWorkspace return of 0 with a non-null workspace
        /// counts as success. The workspace's metadata is then copied onto the folder, and the
        /// folder's profile is cached under both the folder ID and the workspace ID, so a lookup by
        /// either ID finds the same client/matter.
        /// </summary>
        protected void GetFolderClientMatter(WFolder folder, daldaTia.IWInterfaces.IiClientV2 client = null)
        {
            string errorString = string.Empty;
            if (!string.IsNullOrEmpty(folder.Workspace_ID))
            {
                client = client != null ? client : pelveVioEMMCommon.ConnectionMgr.GetRestClientByObjectID(folder.Workspace_ID);
                if ((client != null) && (0 == client.GetWorkspace(new daldaTia.iwObjects.WObject(folder.Database, folder.Workspace_ID),
                                                                    out IWWorkspace iWSWS,
                                                                    ref errorString)))
                {
                    if (iWSWS != null)
                    {
                        folder.CopyMetaDataFrom(iWSWS);
                        IWProfile profile = folder.GetProfile();
                        mRESTObjectCache.AddClientMatter(folder.ID, profile);
                        mRESTObjectCache.AddClientMatter(iWSWS.ID, profile);
                    }
                }
            }
        }

        /// <summary>
        /// Returns right away when DoSnapConnect fails. When the browse dialog yields no WFolder,
        /// nothing changes. Otherwise the folder's client/matter is loaded and the folder is cached
        /// before it is shown. With multi-selection the folder goes straight to the selected list;
        /// without it, the tree is rebuilt so the browsed node holds just this folder.
        /// </summary>
        protected bool BrowseWorkSiteLocation()
        {
            Log.TraceEnter();
            bool ret = false;
            try
            {
                if (!DoSnapConnect())
                    return ret;
                CBrowseFolder browseOutlookFolderDialog = new CBrowseFolder(this.Handle);

                WFolder folder = browseOutlookFolderDialog.BrowseLocationsEx(Win32Window, false, true) as WFolder;
                if (folder != null)
                {
                    GetFolderClientMatter(folder);
                    mRESTObjectCache.AddFolder(folder.ID, folder);

                    if (MultiSelectionEnabled)
                    {
                        AddToSelectedLocations(folder);
                    }
                    else
                    {
                        // The tree is cleared and the browsed-location node is added before the
                        // tree is reinitialized. Any child already under that node is removed
                        // before the new folder is added, so the node keeps only the latest
                        // browsed folder.
                        ClearAdvTreeWorkSpaceLocations();
                        advTreeWorkSpaceLocations.AddBrowsedLocationNode(daldaTia.Common.Properties.LocalizableResources.labelBrowsedLocation);
                        InitializeAdvTreeWorkspaceLocations();
                        if (advTreeWorkSpaceLocations.BrowsedLocationNode.Nodes.Count != 0)
                            advTreeWorkSpaceLocations.BrowsedLocationNode.Nodes.RemoveAt(0);
                        advTreeWorkSpaceLocations.BrowsedLocationNode.Visible = true;
                        IWorkspaceLocationsNode newNode = AddNewNode(advTreeWorkSpaceLocations.BrowsedLocationNode, folder, true, true);

                        // Selects the new node, gives the tree focus and records the selection
                        // before AddSelectedNodes, which works from CurrentSelectedNodes.
                        if (advTreeWorkSpaceLocations.Nodes.Count > 0)
                        {
                            advTreeWorkSpaceLocations.SelectedNode = newNode;
                            advTreeWorkSpaceLocations.SelectTree();
                            CurrentSelectedNodes = advTreeWorkSpaceLocations.SelectedNodes;
                            AddSelectedNodes();
                        }
                    }
                    // Both branches mark the selection as coming from a browse.
                    m_eLocationsSelectedFrom = LocationsSelectedFrom.Browsed;
                }                                
            }
            catch (Exception ex)
            {
                daldaTia.iwObjects.WProdCloudLog.PublishException(daldaTia.Utilities.ExceptionType.Native,
                    ex, "FilingLocationsDialog.BrowseWorkSiteLocation");
            }
            Log.TraceExit();
            return ret;
        }

        /// <summary>
        /// Shows the lookup group and moves focus to the client text box. The old button image is
        /// disposed after it is replaced, so its bitmap is released. RemoveAll clears the previous
        /// tooltip text before the hide text is set. The tree is then resized to the panel width
        /// less its padding.
        /// </summary>
        private void ExpandClientMatterLookup()
        {
            try
            {
                grpClientMatter.Visible = true;
                textBoxClient.Focus();
                buttonShowHideClientMatter.AccessibleName = daldaTia.Common.Properties.LocalizableResources.tooltipHideClientMatter;

                Image oldImage = buttonShowHideClientMatter.Image;
                //use button image
                buttonShowHideClientMatter.Image = new System.Drawing.Icon(teldeRa.Properties.Resources.Collapse, SystemInformation.SmallIconSize).ToBitmap();
                this.SafeDispose(oldImage);

                m_oToggleClientMatterToolTip.RemoveAll();
                string toolTipHideClientMatter = String.Format(daldaTia.Common.Properties.LocalizableResources.tooltipHideClientMatter,
                                                                this.custom1Caption, this.custom2Caption);
                m_oToggleClientMatterToolTip.SetToolTip(buttonShowHideClientMatter, toolTipHideClientMatter);

                var width = splitMain.Panel1.Width - splitMain.Panel1.Padding.Left - splitMain.Panel1.Padding.Right;
                // The tree takes the panel height less 1 px, or less the multi-selection notice
                // when that panel is visible: a 400 px panel and a 30 px notice give 370 px.
                var height = splitMain.Panel1.Height - 1;
                if (panelMultiSelectionDisabled.Visible)
                    height = splitMain.Panel1.Height - panelMultiSelectionDisabled.Height;
                advTreeWorkSpaceLocations.AsControl().Size = new Size(width, height);
            }
            catch (Exception ex)
            {
                daldaTia.iwObjects.WProdCloudLog.PublishException(daldaTia.Utilities.ExceptionType.Native,
                    ex, "FilingLocationDialog.ExpandClientMatterLookup");
            }
        }

        /// <summary>
        /// Mirrors ExpandClientMatterLookup with the Expand icon and the show tooltip text. Focus
        /// moves to the toggle button because the client text box is now hidden.
        /// </summary>
        private void CollapseClientMatterLookup()
        {
            try
            {
                grpClientMatter.Visible = false;
                buttonShowHideClientMatter.AccessibleName = daldaTia.Common.Properties.LocalizableResources.tooltipShowClientMatter;
                buttonShowHideClientMatter.Focus();
                Image oldImage = buttonShowHideClientMatter.Image;
                //use button image
                buttonShowHideClientMatter.Image = new System.Drawing.Icon(teldeRa.Properties.Resources.Expand, SystemInformation.SmallIconSize).ToBitmap();
                this.SafeDispose(oldImage);

                m_oToggleClientMatterToolTip.RemoveAll();
                string toolTipShowClientMatter = String.Format(daldaTia.Common.Properties.LocalizableResources.tooltipShowClientMatter,
                                                                this.custom1Caption, this.custom2Caption);
                m_oToggleClientMatterToolTip.SetToolTip(buttonShowHideClientMatter, toolTipShowClientMatter);

                var width = splitMain.Panel1.Width - splitMain.Panel1.Padding.Left - splitMain.Panel1.Padding.Right;
                var height = splitMain.Panel1.Height - 1;
                if (panelMultiSelectionDisabled.Visible)
                    height = splitMain.Panel1.Height - panelMultiSelectionDisabled.Height;
                advTreeWorkSpaceLocations.AsControl().Size = new Size(width, height);
            }
            catch (Exception ex)
            {
                daldaTia.iwObjects.WProdCloudLog.PublishException(daldaTia.Utilities.ExceptionType.Native,
                    ex, "FilingLocationDialog.CollapseClientMatterLookup");
            }
        }

        /// <summary>
        /// The node is added through Invoke on the tree control, so this method can be called from
        /// a thread other than the UI thread. The node uses the last image in the image list as its
        /// icon.
        /// </summary>
        public void PopulateNoResultsFound()
        {
            try
            {
                string noresultsFound = daldaTia.Common.Properties.LocalizableResources.NoResultsFound;
                Bitmap noResultFoundIcon = new System.Drawing.Icon(teldeRa.Properties.Resources.Warning, SystemInformation.SmallIconSize).ToBitmap();
                noResultFoundIcon.MakeTransparent();
                IWorkspaceLocationsNode folderTreeNode = advTreeWorkSpaceLocations.CreateNode(noresultsFound, imageIndex: imageListAllImages.Images.Count - 1);
                advTreeWorkSpaceLocations.AsControl().Invoke((MethodInvoker)delegate
                {
                    advTreeWorkSpaceLocations.Nodes.Add(folderTreeNode);
                });
            }
            catch (Exception ex)
            {
                daldaTia.iwObjects.WProdCloudLog.PublishException(daldaTia.Utilities.ExceptionType.Native,
                    ex, "FilingLocationDialog.PopulateNoResultsFound");
            }
        }

        /// <summary>
        /// Acts only when the search box control exists and the tree has at least one node. A top
        /// node with no children is selected itself. Otherwise its first child is selected when the
        /// search box is MultiLevel, and the top node when it is not.
        /// </summary>
        public void SelectVisibleNode()
        {
            try
            {
                if (sendAndFileSearchBoxControl1 != null)
                {
                    if (0 < advTreeWorkSpaceLocations.Nodes.Count)
                    {
                        IWorkspaceLocationsNode vNode = advTreeWorkSpaceLocations.Nodes[0];
                        if (null != vNode)
                        {
                            if (0 >= vNode.Nodes.Count)
                            {
                                advTreeWorkSpaceLocations.SelectNode(vNode);
                            }
                            else
                            {
                                if (sendAndFileSearchBoxControl1.MultiLevel == true)
                                {
                                    IWorkspaceLocationsNode cNode = vNode.Nodes[0];
                                    advTreeWorkSpaceLocations.SelectNode(cNode);
                                }
                                else
                                {
                                    advTreeWorkSpaceLocations.SelectNode(vNode);
                                }
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                daldaTia.iwObjects.WProdCloudLog.PublishException(daldaTia.Utilities.ExceptionType.Native,
                    ex, "FilingLocationsDialog.SelectVisibleNode");
            }
        }

        /// <summary>
        /// Returns true when a node was already selected or one could be chosen. With no selection,
        /// it tries in order: the first browsed location, the top node (if it is not the
        /// suggested-locations node and is selectable), the first suggestion, then the first recent
        /// location. Only the suggestion choice can add to the selected locations, and only when
        /// the caller asks. On an exception it returns the current ret value.
        /// </summary>
        public bool SelectDefaultTreeViewItem(bool bAddToSelectedLocations = false)
        {
            Log.TraceEnter();
            bool ret = true;
            bool addToSelectedLocations = false;
            try
            {
                if (advTreeWorkSpaceLocations.SelectedNode == null)
                {
                    // Assumes failure until one of the candidates below is found.
                    ret = false;
                    //Dont select suggested locations node, as it might happen that a search operation
                    // is in progress and the _bSuggestedLocationsAdded member variable has not been set
                    if (advTreeWorkSpaceLocations.BrowsedLocationNode.Visible && advTreeWorkSpaceLocations.BrowsedLocationNode.Nodes != null && advTreeWorkSpaceLocations.BrowsedLocationNode.Nodes.Count > 0)
                    {
                        advTreeWorkSpaceLocations.SelectedNode = advTreeWorkSpaceLocations.BrowsedLocationNode.Nodes[0];
                        ret = true;
                    }
                    else if (advTreeWorkSpaceLocations.Nodes != null && advTreeWorkSpaceLocations.Nodes.Count > 0 && advTreeWorkSpaceLocations.Nodes[0].Name != advTreeWorkSpaceLocations.SuggestedLocationsNode.Name && advTreeWorkSpaceLocations.Nodes[0].Selectable)
                    {
                        advTreeWorkSpaceLocations.SelectedNode = advTreeWorkSpaceLocations.Nodes[0];
                        ret = true;
                    }
                    else if (advTreeWorkSpaceLocations.SuggestedLocationsNode != null && advTreeWorkSpaceLocations.SuggestedLocationsNode.Nodes != null && advTreeWorkSpaceLocations.SuggestedLocationsNode.Nodes.Count > 0)
                    {
                        advTreeWorkSpaceLocations.SelectedNode = advTreeWorkSpaceLocations.SuggestedLocationsNode.Nodes[0];
                        ret = true;
                        addToSelectedLocations = true;
                    }
                    else if (advTreeWorkSpaceLocations.RecentLocationsNode != null && advTreeWorkSpaceLocations.RecentLocationsNode.Nodes != null && advTreeWorkSpaceLocations.RecentLocationsNode.Nodes.Count > 0)
                    {
                        advTreeWorkSpaceLocations.SelectedNode = advTreeWorkSpaceLocations.RecentLocationsNode.Nodes[0];
                        ret = true;
                    }
                }

                // Runs even when a node was already selected, so focus and CurrentSelectedNodes
                // are refreshed in that case too.
                if (ret)
                {
                    advTreeWorkSpaceLocations.SelectTree();
                    advTreeWorkSpaceLocations.FocusTree();
                    CurrentSelectedNodes = advTreeWorkSpaceLocations.SelectedNodes;
                    // With multi-selection the suggestion is added to the selected list; otherwise
                    // the send-and-file button is enabled, but only when it is visible.
                    if (bAddToSelectedLocations && addToSelectedLocations)
                    {
                        if (MultiSelectionEnabled)
                        {
                            AddSelectedNodes(true);
                        }
                        else if (buttonSendAndFile.Visible)
                        {
                            buttonSendAndFile.Enabled = true;
                        }
                    }
                }
                
            }
            catch (Exception ex)
            {
                daldaTia.iwObjects.WProdCloudLog.PublishException(daldaTia.Utilities.ExceptionType.Native,
                    ex, "FilingLocationDialog.SelectDefaultTreeViewItem");
            }
            Log.TraceExit();
            return ret;
        }

        /// <summary>
        /// Returns an empty array when there is no item being sent or filed, or when that item is
        /// not an Outlook MailItem. Otherwise it returns the suggestion database's results for the
        /// mail. The parameter table and sender filled in by reference are not passed on to the
        /// caller.
        /// </summary>
        public System.Collections.Hashtable[] GetFilingSuggestionsAll()
        {
            System.Collections.Hashtable htParameters = new System.Collections.Hashtable();
            string strSender = string.Empty;
            System.Collections.Hashtable[] aHashtables = new System.Collections.Hashtable[] { };
            if (oMailBeingSentOrFiled?.InternalItem is Microsoft.Office.Interop.Outlook.MailItem)
            {
                Microsoft.Office.Interop.Outlook.MailItem mailItem = oMailBeingSentOrFiled.InternalItem as Microsoft.Office.Interop.Outlook.MailItem;
                aHashtables = Globals.SuggestionDB.GetFilingSuggestion(mailItem, ref htParameters, ref strSender);
            }
            return aHashtables;
        }

    }
}
