/*
 * Sets up the footer of the filing dialog and restores its saved state. AddFilingOptions reads a
 * bitmask from the configuration to decide which option checkboxes to show: delete, private,
 * print, approve, docket and rename. In dropdown mode it swaps the plain send buttons for a split
 * button, and ResizeDialog then widens the form to fit. The field currentFilingAction is shared:
 * RestorePreviousSettings, EnableSplitButton and DisableSplitButton set it, the menu click handler
 * overwrites it, and HandleSplitButtonEvent dispatches on it. AddFilingOptions uses the tooltip
 * fields that InitializeResourceStrings fills, so that method must run first for those tooltips to
 * carry text.
 */
using teldeRa.Properties;

namespace teldeRa
{
    using DevComponents.AdvTree;
    using DevComponents.DotNetBar;
    using daldaTia.Common.Properties;
    using daldaTia.Commands;
    using daldaTia.iwCommandUtilities;
    using daldaTia.iwObjects;
    using daldaTia.iwRestClient;
    using daldaTia.Utilities;
    using iManEMM;
    using pelveVioEMMCommon;
    using pelveVioEMMCommonObjects;
    using pelveVioFiling;
    using daldaTia.IWInterfaces;
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Globalization;
    using System.Linq;
    using System.Runtime.InteropServices;
    using Com.daldaTia.iwAddinExtension;

    /// <summary>
    /// FilingLocationsDialog
    /// </summary>
    #region  Base Class
    public partial class FilingLocationsDialog : LocalizableFilingLocationsDialog, IFilingLocationsDialogAutomation, IFilingLocationsDialogHostCallback

    #endregion
    {
        #region Variables
        #endregion Variables

        #region Methods
        /// <summary>
        /// Adds the filing options (options like delete original, rename filename etc) to the dialog.
        /// </summary>
        #region filing dialog
        private void AddFilingOptions(FilingDialogModes DialogMode)
        {
            // Each option is one bit of this value: 1 delete, 2 file as private, 4 print, 8
            // approve and 16 docket. For example, 13 (1+4+8) shows delete, print and approve but
            // hides private and docket. Each masked result is an int, and later checks treat any
            // value above zero as on.
            int nDisplayFilingOptions = ConfigFileReader.FilingToolBarDisplayFilingOptions;
            var bShowDeleteOption = nDisplayFilingOptions & 1;
            var bShowFileasPrivateOption = nDisplayFilingOptions & 2;
            var bPrintOption = nDisplayFilingOptions & 4;
            var bDisplayApprove = nDisplayFilingOptions & 8;
            var bshowDocketNumberForSendAndFile = nDisplayFilingOptions & 16;
            // Any positive value offers the rename option, unless
            // isRenameChangeDescriptionSupported turns it off further down.
            int nShowCustomFilingOption = ConfigFileReader.DisplayRenameOnFiling;
            // The same caption labels the approve menu item and is stored in ApproveButtonText,
            // which EnableSplitButton later puts on the split button.
            string labelCaption = LocalizableResources.SendFileApproveLabel;
            try
            {
                //Send
                if (DialogMode == FilingDialogModes.SendAndFileDialog && ConfigFileReader.ShowSendOnly)
                {
                    // The Send Only button appears only in send-and-file mode when ShowSendOnly is
                    // configured.
                    buttonSendOnly.Visible = true;
                    buttonSendOnly.Text = LocalizableResources.SendOnlyLabel;
                }

                //Send & File
                if (ConfigFileReader.ShowSendAndFile)
                {
                    buttonSendAndFile.Visible = true;
                    // The plain filing dialog reuses the send-and-file button as its File button.
                    if (DialogMode == FilingDialogModes.FilingDialog)
                    {
                        buttonSendAndFile.Text = LocalizableResources.FileButtonText;
                    }
                    else
                    {
                        buttonSendAndFile.Text = LocalizableResources.SendAndFileLabel;
                    }
                }

                // This block runs after the two button blocks above, so its Visible = false
                // overrides them. In dropdown mode, one split button with a menu replaces both
                // plain buttons.
                if (FilingDialogModes.SendAndFileDialog == DialogMode && ConfigFileReader.ShowApproveAsDropDown)
                {
                    buttonSendOnly.Visible = false;
                    buttonSendAndFile.Visible = false;
                    panelSplitButtonHolder.Visible = true;
                    splitButtonSendAndFile.Text = LocalizableResources.SendAndFileLabel;
                    splitButtonSendAndFile.SplitMenuStrip = contextMenuStripSendAndFileDropDown;

                    // These bitmaps go on the menu items. EnableSplitButton and DisableSplitButton
                    // copy a menu item's Image onto the split button, so they depend on these
                    // being set first.
                    Bitmap sendOnlyImage = new Icon(Resources.send_email, SystemInformation.SmallIconSize).ToBitmap();
                    Bitmap sendandfileImage = new Icon(Resources.send_filing, SystemInformation.SmallIconSize).ToBitmap();
                    Bitmap sendfileapproveImage = new Icon(Resources.daldaTia, SystemInformation.SmallIconSize).ToBitmap();
                    toolStripMenuItemSendOnly.Image = sendOnlyImage;
                    toolStripMenuItemSendAndFile.Image = sendandfileImage;
                    toolStripMenuItemSendFileApprove.Image = sendfileapproveImage;
                    toolStripMenuItemSendOnly.ToolTipText = LocalizableResources.tooltipSendOnly;
                    toolStripMenuItemSendAndFile.ToolTipText = LocalizableResources.tooltipSendAndFile;
                    toolStripMenuItemSendFileApprove.ToolTipText = LocalizableResources.SendFileApproveTooltip;
                    // toolStripMenuItem_Click casts each Tag straight back to enumFilingOptions,
                    // so every item that uses that handler needs an enum value here.
                    toolStripMenuItemSendOnly.Tag = FilingLocationsDialog.enumFilingOptions.SendOnlyAndSkipFiling;
                    toolStripMenuItemSendAndFile.Tag = FilingLocationsDialog.enumFilingOptions.SendAndFile;
                    toolStripMenuItemSendFileApprove.Tag = FilingLocationsDialog.enumFilingOptions.SendFileApprove;
                    toolStripMenuItemSendOnly.Click += toolStripMenuItem_Click;
                    toolStripMenuItemSendAndFile.Click += toolStripMenuItem_Click;
                    toolStripMenuItemSendFileApprove.Click += toolStripMenuItem_Click;
                    toolStripMenuItemSendOnly.Text = LocalizableResources.SendOnlyLabel;
                    toolStripMenuItemSendAndFile.Text = LocalizableResources.SendAndFileLabel;
                    toolStripMenuItemSendFileApprove.Text = labelCaption;
                    ApproveButtonText = labelCaption;
                    // The split button starts on Send Only. The file actions are disabled while no
                    // filing location is selected.
                    DisableSplitButton();
                    // Approve is already offered as a dropdown menu item, so the flag is cleared
                    // to keep the separate approve checkbox below hidden.
                    bDisplayApprove = 0;
                }

                //Show docket option
                if (bshowDocketNumberForSendAndFile > 0 && chkPanelDocket != null)
                {
                    // The docket checkbox is shown only when bit 16 is set and its panel exists.
                    chkPanelDocket.Visible = true;
                    Bitmap annotateimage = new Icon(Resources.daldaTia, SystemInformation.SmallIconSize).ToBitmap();
                    annotateimage.MakeTransparent();
                    chkImageDocket.BackgroundImage = annotateimage;
                    toolTip1.SetToolTip(btDocket, LocalizableResources.tooltipDocket);
                    toolTip1.SetToolTip(chkImageDocket, LocalizableResources.tooltipDocket);
                    chkImageDocket.AccessibleName = LocalizableResources.tooltipDocket;
                }
                else
                {
                    // When the option is off, the panel is hidden only if it exists, but the
                    // button and image are hidden regardless. ResizeDialog checks
                    // chkImageDocket.Visible, not the panel, when it works out the docket width.
                    if (chkPanelDocket != null)
                    {
                        chkPanelDocket.Visible = false;
                    }
                    btDocket.Visible = false;
                    chkImageDocket.Visible = false;
                }

                //Show approve option
                if (bDisplayApprove > 0 && chkPanelCustom != null)
                {
                    // Bit 8 shows the approve checkbox, unless dropdown mode has already cleared
                    // the flag.
                    chkPanelCustom.Visible = true;
                    Bitmap annotateimage = new Icon(Resources.daldaTia, SystemInformation.SmallIconSize).ToBitmap();
                    annotateimage.MakeTransparent();
                    chkImageCustom.BackgroundImage = annotateimage;
                    toolTip1.SetToolTip(btCustom, LocalizableResources.SendFileApproveLabel);
                    toolTip1.SetToolTip(chkImageCustom, LocalizableResources.SendFileApproveTooltip);
                    chkImageCustom.AccessibleName = LocalizableResources.SendFileApproveTooltip;
                }
                else
                {
                    if (chkPanelCustom != null)
                    {
                        chkPanelCustom.Visible = false;
                    }

                    btCustom.Visible = false;
                    chkImageCustom.Visible = false;
                }

                // Rename is supported everywhere except send-and-file mode when both
                // ClientSideSendAndFile and EnableOldChangeDescription are on.
                bool isRenameChangeDescriptionSupported = true;
                if (FilingDialogModes.SendAndFileDialog == DialogMode && ConfigFileReader.ClientSideSendAndFile && ConfigFileReader.EnableOldChangeDescription)
                {
                    isRenameChangeDescriptionSupported = false;
                }
                //Show rename filing option
                if (isRenameChangeDescriptionSupported && nShowCustomFilingOption > 0 && chkPanelRename != null)
                {
                    // Rename shows only if it is supported here, DisplayRenameOnFiling is positive
                    // and its panel exists.
                    chkPanelRename.Visible = true;
                    Bitmap annotateimage = new Icon(Resources.Rename, SystemInformation.SmallIconSize).ToBitmap();
                    annotateimage.MakeTransparent();
                    chkImageRename.BackgroundImage = annotateimage;
                    toolTip1.SetToolTip(btRename, LocalizableResources.tooltipFileRename);
                    toolTip1.SetToolTip(chkImageRename, LocalizableResources.tooltipFileRename);
                }
                else
                {
                    if (chkPanelRename != null)
                    {
                        chkPanelRename.Visible = false;
                    }

                    btRename.Visible = false;
                    chkImageRename.Visible = false;
                }

                //Show Print option
                if (bPrintOption > 0 && chkPanelPrint != null)
                {
                    // Unlike the docket, approve and rename blocks, print has no else branch. When
                    // bit 4 is clear, the panel keeps whatever Visible state it already had. The
                    // private and delete blocks below work the same way.
                    chkPanelPrint.Visible = true;
                    Bitmap annotateimage = new Icon(Resources.Print, SystemInformation.SmallIconSize).ToBitmap();
                    annotateimage.MakeTransparent();
                    chkImagePrint.BackgroundImage = annotateimage;
                    //Setting the tooltip for Print and Send
                    toolTip1.SetToolTip(btPrint, tooltipFilePrint);
                    toolTip1.SetToolTip(chkImagePrint, tooltipFilePrint);
                }

                //Show file as private option
                if (bShowFileasPrivateOption > 0 && chkPanelFileAsPrivate != null)
                {
                    // Bit 2 shows the file-as-private option. Its tooltip text comes from
                    // tooltipFileAsPrivate, which InitializeResourceStrings fills.
                    chkPanelFileAsPrivate.Visible = true;
                    Bitmap fileAsPrivateimage = new Icon(Resources.Private, SystemInformation.SmallIconSize).ToBitmap();
                    fileAsPrivateimage.MakeTransparent();
                    chkImageFileAsPrivate.BackgroundImage = fileAsPrivateimage;
                    //Setting the tooltip for File as private
                    toolTip1.SetToolTip(btFileAsPrivate, tooltipFileAsPrivate);
                    toolTip1.SetToolTip(chkImageFileAsPrivate, tooltipFileAsPrivate);
                }

                //Show Delete option
                if (bShowDeleteOption > 0 && chkPanelDeleteAfterSending != null)
                {
                    chkPanelDeleteAfterSending.Visible = true;
                    Bitmap deleteimage = new Icon(Resources.Delete, SystemInformation.SmallIconSize).ToBitmap();
                    // This image makes gray pixels transparent, while the other option images use
                    // the parameterless MakeTransparent overload.
                    deleteimage.MakeTransparent(System.Drawing.Color.Gray);
                    chkImageDeleteAfterSending.BackgroundImage = deleteimage;
                    //Setting the tooltip for Delete after sending
                    toolTip1.SetToolTip(btDeleteAfterSending, tooltipFileDelete);
                    toolTip1.SetToolTip(chkImageDeleteAfterSending, tooltipFileDelete);
                }

                // ResizeDialog reads the Visible flags set above, so it has to run after every
                // option has been decided.
                ResizeDialog();
            }
            catch (Exception exception)
            {
                // Any failure is logged and not rethrown. The dialog then opens with whatever
                // options were set before the exception.
                WProdCloudLog.PublishException(ExceptionType.UNKNOWN, exception, "FilingLocationsDialog.AddFilingOptions");
            }
        }

        /// <summary>
        /// Resizes the filing dialog.
        /// </summary>
        private void ResizeDialog()
        {
            // In German and French the layout has to be different, so we are increasing the width of the flowLayoutFooterOptions

            int width = originalFlowLayOutFooterOptionsWidth;

            // The width starts from originalFlowLayOutFooterOptionsWidth. For fr-FR, fr-CA and
            // de-DE it gets an extra 150 pixels for their longer labels. A null Culture skips this
            // step.
            if ((null != LocalizableResources.Culture) &&
                    ((LocalizableResources.Culture.Name == "fr-FR") ||
                     (LocalizableResources.Culture.Name == "fr-CA") ||
                     LocalizableResources.Culture.Name == "de-DE"))
            {
                // As the strings are longer in German and French let's increase the flowLayoutFooterOptions
                width += 150;
            }

            if (!chkPanelFileAsPrivate.Visible)
            {
                // Each hidden option frees its own width plus 10 pixels of spacing. For example, a
                // start of 750 with a hidden 100-pixel private panel leaves 640. The delete panel
                // is not counted in this calculation.
                width -= chkPanelFileAsPrivate.Width + 10;
            }

            if (!chkPanelPrint.Visible)
            {
                width -= chkPanelPrint.Width + 10;
            }

            if (!chkPanelRename.Visible)
            {
                width -= chkPanelRename.Width + 10;
            }

            if (!chkPanelCustom.Visible)
            {
                width -= chkPanelCustom.Width + 10;
            }

            // The docket option is measured by its image control, not by chkPanelDocket.
            if (!chkImageDocket.Visible)
            {
                width -= chkImageDocket.Width + 10;
            }

            // The form only ever grows. If the needed width is 640 and the flow layout is 600
            // wide, the form widens by 40; if the needed width is 600 or less, the form stays as
            // it is.
            if (width > flowLayoutFooterOptions.Width)
            {
                this.Width += width - flowLayoutFooterOptions.Width;
            }
        }

        /// <summary>
        /// Enable Split button and sets the correct action based on last filing action performed.
        /// </summary>
        private void EnableSplitButton()
        {
            try
            {
                if (splitButtonSendAndFile != null)
                {
                    // The configured default action comes first. A negative value leaves
                    // currentFilingAction unchanged, and so does a value that matches no enum
                    // member in the branches below.
                    FilingLocationsDialog.enumFilingOptions enumStoredFilingActions = (FilingLocationsDialog.enumFilingOptions)pelveVioEMMCommon.ConfigFileReader.DefaultFilingAction;
                    if (enumStoredFilingActions >= 0)
                    {
                        currentFilingAction = enumStoredFilingActions;
                    }

                    if (pelveVioEMMCommon.ConfigFileReader.EnableLastFilingAction)
                    {
                        // When EnableLastFilingAction is on, a non-negative saved last action
                        // replaces the default. For example, a default of SendAndFile combined
                        // with a saved -1 still ends up as SendAndFile.
                        enumStoredFilingActions = (FilingLocationsDialog.enumFilingOptions)Preferences.FilingLocationsDialog.LastFilingAction;
                        if (enumStoredFilingActions >= 0)
                        {
                            currentFilingAction = enumStoredFilingActions;
                        }
                    }

                    // All three menu items are re-enabled here, which undoes DisableSplitButton.
                    // The split button's text, image and tooltip then follow currentFilingAction.
                    // Any other action, such as FileToMultiple, leaves the split button as it was.
                    toolStripMenuItemSendOnly.Enabled = true;
                    toolStripMenuItemSendAndFile.Enabled = true;
                    toolStripMenuItemSendFileApprove.Enabled = true;
                    if (currentFilingAction == FilingLocationsDialog.enumFilingOptions.SendOnlyAndSkipFiling)
                    {
                        splitButtonSendAndFile.Text = LocalizableResources.SendOnlyLabel;
                        splitButtonSendAndFile.Image = toolStripMenuItemSendOnly.Image;
                        toolTip1.SetToolTip(this.splitButtonSendAndFile, LocalizableResources.tooltipSendOnly);
                    }
                    else if (currentFilingAction == FilingLocationsDialog.enumFilingOptions.SendAndFile)
                    {
                        splitButtonSendAndFile.Text = LocalizableResources.SendAndFileLabel;
                        splitButtonSendAndFile.Image = toolStripMenuItemSendAndFile.Image;
                        toolTip1.SetToolTip(this.splitButtonSendAndFile, LocalizableResources.tooltipSendAndFile);
                    }
                    else if (currentFilingAction == FilingLocationsDialog.enumFilingOptions.SendFileApprove)
                    {
                        // The approve action shows ApproveButtonText, which AddFilingOptions sets,
                        // rather than a fixed resource string.
                        splitButtonSendAndFile.Text = ApproveButtonText;
                        splitButtonSendAndFile.Image = toolStripMenuItemSendFileApprove.Image;
                        toolTip1.SetToolTip(this.splitButtonSendAndFile, LocalizableResources.SendFileApproveTooltip);
                    }
                }
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.UNKNOWN, ex, "FilingLocationsDialog.EnableSplitButton");
            }
        }

        /// <summary>
        /// It disables the Send and File and enables Send Only. Also sets the action to Send Only.
        /// </summary>
        private void DisableSplitButton()
        {
            try
            {
                if (splitButtonSendAndFile != null)
                {
                    // The action is forced to Send Only whether or not any locations are selected.
                    currentFilingAction = FilingLocationsDialog.enumFilingOptions.SendOnlyAndSkipFiling;
                    toolStripMenuItemSendOnly.Enabled = true;
                    // The file items are disabled only when no location is selected. Otherwise
                    // they keep their current Enabled state, and EnableSplitButton is what turns
                    // them back on.
                    if (this.m_oSelectedLocationsObject.IsEmpty)
                    {
                        toolStripMenuItemSendAndFile.Enabled = false;
                        toolStripMenuItemSendFileApprove.Enabled = false;
                    }
                    splitButtonSendAndFile.Text = LocalizableResources.SendOnlyLabel;
                    splitButtonSendAndFile.Image = toolStripMenuItemSendOnly.Image;
                    toolTip1.SetToolTip(this.splitButtonSendAndFile, LocalizableResources.tooltipSendOnly);
                }
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.UNKNOWN, ex, "FilingLocationsDialog.DisableSplitButton");
            }
        }
        #endregion
        /// <summary>
        /// Checked changed event of the filing option buttons.
        /// </summary>

        #region FilingDialog
        private void FilingOptionCheckedChanged(object sender, EventArgs args)
        {
        }
        #endregion
        /// <summary>
        /// Click handler of the send and file drop-down menu items.
        /// </summary>
        public void toolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {

                // A direct cast is used, so a sender that is not a ToolStripMenuItem throws and
                // lands in the catch. A null sender gets past the cast and is stopped by the null
                // check.
                ToolStripMenuItem toolStripItem = (ToolStripMenuItem)sender;
                if (toolStripItem != null)
                {
                    // The item's Tag becomes the current action, so the split button's later
                    // clicks repeat this choice.
                    currentFilingAction = (FilingLocationsDialog.enumFilingOptions)toolStripItem.Tag;
                    //don't set last filing action here.
                    //HandleSplitButtonEvent() calls SendAndFile_Click() or SendOnly_Click() to additionaly handle the button click 
                    HandleSplitButtonEvent(sender, e);
                }
            }
            catch (Exception exception)
            {
                WProdCloudLog.PublishException(ExceptionType.UNKNOWN, exception, "FilingLocationsDiaolg.toolStripMenuItem_Click");
            }
        }

        /// <summary>
        /// Performs the action currently selected in the send and file split button.
        /// </summary>
        private void HandleSplitButtonEvent(object sender, EventArgs e)
        {
            try
            {
                // The action set by the menu, the stored preference or DisableSplitButton decides
                // which handler runs.
                switch (currentFilingAction)
                {
                    case FilingLocationsDialog.enumFilingOptions.SendOnlyAndSkipFiling:
                        SendOnly_Click(sender, e);
                        break;
                    case FilingLocationsDialog.enumFilingOptions.SendAndFile:
                        SendAndFile_Click(sender, e);
                        break;
                    // Approve and send-and-file both go through SendAndFile_Click.
                    case FilingLocationsDialog.enumFilingOptions.SendFileApprove:
                        SendAndFile_Click(sender, e);
                        break;
                    // Any other value, for example FileToMultiple from the plain filing mode, only
                    // logs a warning and sends nothing.
                    default:
                        daldaTia.Utilities.Log.Warn("Invalid filing option");
                        break;
                }
            }
            catch (Exception exception)
            {
                WProdCloudLog.PublishException(ExceptionType.UNKNOWN, exception, "FilingLocationsDialog.HandleSplitButtonEvent");
            }
        }

        /// <summary>
        /// We need this just to fix Browse and File Minimum Win Filing dialog height and width.
        /// </summary>
        private void RestorePreviousDimensions()
        {
            try
            {
                // The splitter is placed at the height of the button panel before any saved size
                // is applied.
                this.splitContainerLowerPane.SplitterDistance = this.panelButtonHolder.Height;

                // The saved value is either four space-separated integers (detailed width,
                // detailed height, minimum width, minimum height) or "-1" for a maximized window.
                string sDimensions = Preferences.FilingLocationsDialog.Size;

                if (!string.IsNullOrEmpty(sDimensions))
                {
                    string[] dimensions = sDimensions.Split(' ');

                    // Each number is multiplied by _scalingRatio. For example, "800 600 500 400"
                    // at a ratio of 1.5 sets the minimum size to 750x600 and the window to
                    // 1200x900. The window size is applied only when the minimum width is not
                    // larger than the detailed width. A string with any other number of parts is
                    // ignored.
                    if (dimensions.GetLength(0) == 4)
                    {
                        // restoring back to the size where user left off last time.
                        var detailedWidth = (int)(Convert.ToInt32(dimensions[0]) * _scalingRatio);
                        var detailedHeight = (int)(Convert.ToInt32(dimensions[1]) * _scalingRatio);
                        var width = (int)(Convert.ToInt32(dimensions[2]) * _scalingRatio);
                        var height = (int)(Convert.ToInt32(dimensions[3]) * _scalingRatio);
                        this.MinimumSize = new Size(width, height);
                        if (this.MinimumSize.Width <= detailedWidth)
                        {
                            this.Width = detailedWidth;
                            this.Height = detailedHeight;
                        }
                    }
                    else if ("-1" == sDimensions)
                    {
                        // The value "-1" restores a maximized window instead of a size.
                        this.WindowState = FormWindowState.Maximized;
                    }
                }
                else
                {
                    // With no saved value, the minimum size comes from m_nMinWidth and
                    // m_nMinHeight, scaled by the same ratio.
                    this.MinimumSize = new System.Drawing.Size((int)(this.m_nMinWidth * _scalingRatio), (int)(this.m_nMinHeight * _scalingRatio));
                }
            }
            catch (Exception ex)
            {
                // A non-numeric part makes Convert.ToInt32 throw. The exception is caught here,
                // and the form keeps its current size.
                WProdCloudLog.PublishException(ExceptionType.UNKNOWN, ex, "FilingLocationDialog.RestorePreviousDimensions");
            }
        }

        /// <summary>
        /// For read time captions.
        /// </summary>
        private void ReadCustomCaptionsFromDatabase()
        {
            try
            {
                // Both captions come from the preferred server's labels for the two configured
                // search fields. A missing server or caption table leaves them null, and the
                // format below then yields just "-".
                this.custom1Caption = WServerMgr.Instance.PreferredServer?.Captions?.GetLabelByID(ConfigFileReader.BrowseAndFileSearchField1.ToEnumCaptionID(), null);
                this.custom2Caption = WServerMgr.Instance.PreferredServer?.Captions?.GetLabelByID(ConfigFileReader.BrowseAndFileSearchField2.ToEnumCaptionID(), null);

                var captions = string.Format("{0}-{1}", custom1Caption, custom2Caption);
                grpClientMatter.Text = captions;

                string firstCaption = "";
                string hotKeyStringFirstCaption = string.Empty;
                //Setting up the keyboard navigation of first caption client
                {
                    // The first caption's mnemonic goes at index 0. For "Department" (any case) it
                    // goes at index 5, the sixth character. The chosen character is also stored as
                    // the client hot key.
                    if (!string.IsNullOrEmpty(custom1Caption) && (custom1Caption.Length > 0))
                    {
                        int index = 0;
                        if (string.Equals(custom1Caption, "Department", StringComparison.OrdinalIgnoreCase))
                        {
                            index = 5;
                        }
                        //Alt+d
                        hotKeyStringFirstCaption = System.Convert.ToString(custom1Caption[index]);
                        firstCaption = custom1Caption.Insert(index, "&");
                        clientHotKey = EMMUtilities.GetKeyCodeFromCharacter.Invoke(hotKeyStringFirstCaption[0]);
                    }
                }
                string secondCaption = "";
                //Setting up the keyboard navigation of second caption matter
                {
                    // The matter mnemonic is the first character that differs, ignoring case, from
                    // the client hot key. For example, with client "Client" (C) and matter "Case",
                    // index 0 matches, so the result is "C&ase". "Project" forces index 3 once the
                    // loop reaches a differing character.
                    if (!string.IsNullOrEmpty(custom2Caption) && custom2Caption.Length > 1)
                    {
                        int index = 0;
                        for (; index < custom2Caption.Length; index++)
                        {
                            if (string.Compare(custom2Caption[index].ToString(), hotKeyStringFirstCaption, true, CultureInfo.InvariantCulture) != 0)
                            {
                                if (string.Equals(custom2Caption, "Project", StringComparison.OrdinalIgnoreCase))
                                {
                                    index = 3;
                                }
                                // Only a differing character assigns matterHotKey. If every
                                // character matches the client hot key, the loop ends at index ==
                                // Length, "&" is appended at the end, and matterHotKey keeps its
                                // earlier value.
                                matterHotKey = EMMUtilities.GetKeyCodeFromCharacter.Invoke(custom2Caption[index]);
                                break;
                            }
                        }
                        // A one-character or empty second caption skips this step, so
                        // secondCaption stays an empty string.
                        secondCaption = custom2Caption.Insert(index, "&");
                    }
                }
                lblClient.Text = firstCaption;
                lblMatter.Text = secondCaption;
                // The accessible name reads as "caption,Alt+key", using whatever matterHotKey
                // holds.
                this.textBoxMatter.AccessibleName = $"{custom2Caption},Alt+{matterHotKey.ToString()}";

                advTreeWorkSpaceLocations.FirstColumnHeader.Text = LocalizableResources.LocationsLabel;
                hdrColumn1.Text = LocalizableResources.FilingLocationsLabel;
                // The second column header shows the combined "first-second" caption text, the
                // same text as the group box.
                hdrColumn2.Text = captions;
            }
            catch (Exception exception)
            {
                WProdCloudLog.PublishException(ExceptionType.UNKNOWN, exception, "FilingLocationsDialog.ReadCustomCaptionsFromDatabase");
            }
        }


        public int getScaleFactor()
        {
            double flScaleFactor = 0;
            // The result is the horizontal DPI cut to an int, such as 96 at 100% scaling or 144 at
            // 150%, not a ratio. It returns 0 when no Graphics object is created.
            Graphics currentGraphics = this.CreateGraphics();
            if (currentGraphics != null)
            {
                flScaleFactor = currentGraphics.DpiX;
                currentGraphics.Dispose();
            }
            return (int)flScaleFactor;

        }

        /// <summary>
        /// Restore the previous settings from registry
        /// </summary>
        private void RestorePreviousSettings()
        {
            // Get the stored filing action from registry.
            if (FilingDialogModes.FilingDialog == DialogMode)
            {
                // needed during the window show, set this to default, so the panel visiblity logic hold good
                currentFilingAction = FilingLocationsDialog.enumFilingOptions.FileToMultiple;
            }
            else
            {
                // In send-and-file mode the precedence is the same as in EnableSplitButton: the
                // configured default comes first, then a non-negative saved last action if that
                // feature is enabled. Negative values leave currentFilingAction unchanged. The
                // plain filing dialog always uses FileToMultiple instead.
                FilingLocationsDialog.enumFilingOptions enumStoredFilingActions = (FilingLocationsDialog.enumFilingOptions)pelveVioEMMCommon.ConfigFileReader.DefaultFilingAction;
                if (enumStoredFilingActions >= 0)
                {
                    currentFilingAction = enumStoredFilingActions;
                }

                if (pelveVioEMMCommon.ConfigFileReader.EnableLastFilingAction)
                {
                    enumStoredFilingActions = (FilingLocationsDialog.enumFilingOptions)Preferences.FilingLocationsDialog.LastFilingAction;
                    if (enumStoredFilingActions >= 0)
                    {
                        currentFilingAction = enumStoredFilingActions;
                    }
                }
            }
        }

        /// <summary>
        /// Sets the filing options in the filing dialog based on the SelectedFilingOptions object in the message.
        /// </summary>
        public void SetFilingOptions()
        {
            // Options passed in with the message take precedence over the stored
            // SelectedFilingOptions.
            SelectedFilingOptions FilingOptions = (null != this.PreSelectedFilingOptions) ?
                this.PreSelectedFilingOptions : SelectedFilingOptions.Get();
            btPrint.Checked = FilingOptions.Print;
            // A positive AlwaysPrivateForEmails forces private to checked and disables both
            // private controls, so the user cannot clear it.
            btFileAsPrivate.Checked = FilingOptions.Private || (ConfigFileReader.AlwaysPrivateForEmails > 0);
            btFileAsPrivate.Enabled = (ConfigFileReader.AlwaysPrivateForEmails <= 0);
            chkImageFileAsPrivate.Enabled = (ConfigFileReader.AlwaysPrivateForEmails <= 0);
            btDeleteAfterSending.Checked = FilingOptions.Delete;
            btCustom.Checked = FilingOptions.Custom;
            btDocket.Checked = FilingOptions.Docket;
            btRename.Checked = FilingOptions.Rename;
            // CustomFilingOptions overrides print, private, delete and rename, including the
            // forced private check from above. Custom and docket keep the values set above.
            if (this.CustomFilingOptions != null)
            {
                btPrint.Checked = this.CustomFilingOptions.Print;
                btFileAsPrivate.Checked = this.CustomFilingOptions.Private;
                btDeleteAfterSending.Checked = this.CustomFilingOptions.Delete;
                btRename.Checked = this.CustomFilingOptions.Rename;
            }
        }

        private void InitializeResourceStrings()
        {
            try
            {
                buttonBrowse.Text = LocalizableResources.labelBrowse;
                buttonFind.Text = LocalizableResources.labelFind;
                buttonClient.Text = LocalizableResources.labelEllipsis;
                buttonMatter.Text = LocalizableResources.labelEllipsis;
                buttonAddToSelectedLocations.Text = LocalizableResources.labelAddToFilingLocations;
                buttonCancel.Text = LocalizableResources.labelCancel;

                // The title is set only in filing mode, and only when a mail item is present: sent
                // mail gets the browse-and-file title, and unsent mail gets the select-locations
                // title.
                if (FilingDialogModes.FilingDialog == DialogMode)
                {
                    if (this.oMailBeingSentOrFiled != null)
                    {
                        if (this.oMailBeingSentOrFiled.Sent)
                        {
                            this.DialogTitle = LocalizableResources.labelBrowseAndFile;
                        }
                        else
                        {
                            this.DialogTitle = LocalizableResources.labelSelectLocations;
                        }
                    }

                    // When opened from the explorer the plain tooltips are used, and otherwise the
                    // read-email-window versions. These fields are read later by AddFilingOptions.
                    if (this.IsInvokedFromExplorer)
                    {
                        tooltipFileAsPrivate = LocalizableResources.tooltipFileAsPrivate;
                        tooltipFilePrint = LocalizableResources.tooltipFilePrint;
                        tooltipFileDelete = LocalizableResources.tooltipFileDelete;
                    }
                    else
                    {
                        tooltipFileAsPrivate = LocalizableResources.tooltipFileAsPrivate_ReadEmailWindow;
                        tooltipFilePrint = LocalizableResources.tooltipFilePrint_ReadEmailWindow;
                        tooltipFileDelete = LocalizableResources.tooltipFileDelete_ReadEmailWindow;
                    }
                }
                else if (FilingDialogModes.SendAndFileDialog == DialogMode)
                {
                    // Send-and-file mode uses the compose-window print tooltip with the
                    // read-window private and delete tooltips. Any other mode leaves all three
                    // fields as they were.
                    tooltipFileAsPrivate = LocalizableResources.tooltipFileAsPrivate_ReadEmailWindow;
                    tooltipFilePrint = LocalizableResources.tooltipFilePrint_ComposeWindow;
                    tooltipFileDelete = LocalizableResources.tooltipFileDelete_ReadEmailWindow;
                }
            }
            catch (Exception exception)
            {
                WProdCloudLog.PublishException(ExceptionType.UNKNOWN, exception, "FilingLocationsDialog.InitializeResourceStrings");
            }
        }

        /// <summary>
        /// This function retrieves the recent searches lst.
        /// </summary>
        /// <returns>Array of strings containing the recent searches.</returns>
        private string[] GetRecentSearches()
        {
            string KeyName = "RecentWorkspaceSearches";
            // Folder searches are used only when the search box exists and is not in workspace
            // mode. A null search box falls back to workspace searches.
            if (this.sendAndFileSearchBoxControl1 != null && !this.sendAndFileSearchBoxControl1.SEARCHWORKSPACE)
            {
                KeyName = "RecentFolderSearches";
            }
            return RegistryHandler.ReadRecentSearches(KeyName);
        }

        /// <summary>
        /// Initializes the Filing Locations Advanced Tree Control.
        /// </summary>
        public void InitializeAdvTreeWorkspaceLocations()
        {
            daldaTia.Utilities.Log.TraceEnter(0);
            // This flag is set before the try block, so it stays true even if building the tree
            // fails.
            IsSuggestionsShowing = true;
            try
            {
                // Initialize the Advanced TreeView Control
                this.advTreeWorkSpaceLocations.Initialize();

                // Populate the treeview with the suggested locations.
                this.advTreeWorkSpaceLocations.AddSuggestedLocationsNode(LocalizableResources.SuggestedLocations);
                // The suggestions node has to exist before it is filled, so the add call comes
                // first, and the recent-locations pair follows the same order.
                PopulateFilingSuggestions();

                // Add and populate the recent locations in the treeview control.
                this.advTreeWorkSpaceLocations.AddRecentLocationsNode(LocalizableResources.RecentLocations);
                // Recent locations are filled after the suggestions, under their own node.
                PopulateRecentLocations();

                // Select an item in the tree view control.
                if (this.advTreeWorkSpaceLocations.BrowsedLocationNode.Visible &&
                    this.advTreeWorkSpaceLocations.BrowsedLocationNode.Nodes != null &&
                    this.advTreeWorkSpaceLocations.BrowsedLocationNode.Nodes.Count > 0)
                {
                    // A default item is selected only when the browsed-locations node is visible
                    // and has at least one child.
                    SelectDefaultTreeViewItem(true);
                }
            }
            catch (Exception exception)
            {
                WProdCloudLog.PublishException(ExceptionType.UNKNOWN, exception, "FilingLocationsDialog.InitializeAdvTreeWorkspaceLocations");
            }
            // The catch block does not rethrow, so the trace exit is recorded on both the normal
            // path and the failure path.
            daldaTia.Utilities.Log.TraceExit(0);
        }
        #endregion
    }
}
