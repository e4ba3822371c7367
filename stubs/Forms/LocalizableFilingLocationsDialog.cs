// Stand-in for the maker's e-mail-management common library (pelveVioEMMCommon): designer base form of the filing dialog.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace pelveVioEMMCommon
{
    public class LocalizableFilingLocationsDialog : Form
    {
        private IContainer components;

        protected Panel panelHeader;
        protected GroupBox grpClientMatter;
        protected Label lblClient;
        protected TextBox textBoxClient;
        protected Button buttonClient;
        protected Label lblMatter;
        protected TextBox textBoxMatter;
        protected Button buttonMatter;
        protected GroupBox groupBoxEmailDescription;
        protected TextBox textBoxEmailDescription;
        protected Label labelEmailDescriptionNumOfChars;
        protected Panel panelSearchBoxHolder;
        protected Control sendAndFileSearchBoxControl1_Dummy;
        protected Button buttonFind;
        protected Button buttonShowHideClientMatter;
        protected DevComponents.DotNetBar.ButtonX buttonXLanguages;
        protected Panel panelSeparator;

        protected TableLayoutPanel tableLayoutMain;
        protected SplitContainer splitMain;
        protected Control advTreeWorkSpaceLocations_Dummy;
        protected Control loadingIndicator;
        protected Panel panelMultiSelectionDisabled;
        protected CheckBox checkboxMultiSelectionDisabled;
        protected SplitContainer splitContainerLowerPane;
        protected Panel panelButtonHolder;
        protected Button buttonAddToSelectedLocations;
        protected CheckBox checkboxMultiSelectionEnabled;
        protected daldaTia.APP.CustomListView lvSelectedItems;
        protected ColumnHeader hdrColumn1;
        protected ColumnHeader hdrColumn2;

        protected FlowLayoutPanel flowLayoutFooterOptions;
        protected Panel chkPanelDeleteAfterSending;
        protected PictureBox chkImageDeleteAfterSending;
        protected CheckBox btDeleteAfterSending;
        protected Panel chkPanelFileAsPrivate;
        protected PictureBox chkImageFileAsPrivate;
        protected CheckBox btFileAsPrivate;
        protected Panel chkPanelPrint;
        protected PictureBox chkImagePrint;
        protected CheckBox btPrint;
        protected Panel chkPanelDocket;
        protected PictureBox chkImageDocket;
        protected CheckBox btDocket;
        protected Panel chkPanelCustom;
        protected PictureBox chkImageCustom;
        protected CheckBox btCustom;
        protected Panel chkPanelRename;
        protected PictureBox chkImageRename;
        protected CheckBox btRename;

        protected Button buttonBrowse;
        protected Panel panelBrowseButtonHolder;
        protected Control splitButtonBrowse_Dummy;
        protected Button buttonSendAndFile;
        protected Panel panelSplitButtonHolder;
        protected Control splitButtonSendAndFile_Dummy;
        protected Button buttonSendOnly;
        protected Button buttonCancel;

        protected ContextMenuStrip contextMenuSelectedItems;
        protected ContextMenuStrip contextMenuStripBrowseLocationsDropDown;
        protected ToolStripMenuItem toolStripMenuItemBrowseLocation;
        protected ToolStripMenuItem toolStripMenuItemBrowseLocationsGroup;
        protected ContextMenuStrip contextMenuStripSendAndFileDropDown;
        protected ToolStripMenuItem toolStripMenuItemSendAndFile;
        protected ToolStripMenuItem toolStripMenuItemSendFileApprove;
        protected ToolStripMenuItem toolStripMenuItemSendOnly;

        protected ImageList imageListAllImages;
        protected ImageList imageListSelectedLocations;
        protected ToolTip toolTip1;

        public LocalizableFilingLocationsDialog()
        {
            InitializeComponent();
        }

        protected void SafeDispose(IDisposable obj)
        {
            try
            {
                obj?.Dispose();
            }
            catch
            {
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                SafeDispose(components);
                if (panelBrowseButtonHolder != null && panelBrowseButtonHolder.Parent == null)
                    SafeDispose(panelBrowseButtonHolder);
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();

            panelHeader = new Panel();
            grpClientMatter = new GroupBox();
            lblClient = new Label();
            textBoxClient = new TextBox();
            buttonClient = new Button();
            lblMatter = new Label();
            textBoxMatter = new TextBox();
            buttonMatter = new Button();
            groupBoxEmailDescription = new GroupBox();
            textBoxEmailDescription = new TextBox();
            labelEmailDescriptionNumOfChars = new Label();
            panelSearchBoxHolder = new Panel();
            sendAndFileSearchBoxControl1_Dummy = new Panel();
            buttonFind = new Button();
            buttonShowHideClientMatter = new Button();
            buttonXLanguages = new DevComponents.DotNetBar.ButtonX();
            panelSeparator = new Panel();

            tableLayoutMain = new TableLayoutPanel();
            splitMain = new SplitContainer();
            advTreeWorkSpaceLocations_Dummy = new Panel();
            loadingIndicator = new Label();
            panelMultiSelectionDisabled = new Panel();
            checkboxMultiSelectionDisabled = new CheckBox();
            splitContainerLowerPane = new SplitContainer();
            panelButtonHolder = new Panel();
            buttonAddToSelectedLocations = new Button();
            checkboxMultiSelectionEnabled = new CheckBox();
            lvSelectedItems = new daldaTia.APP.CustomListView();
            hdrColumn1 = new ColumnHeader();
            hdrColumn2 = new ColumnHeader();

            flowLayoutFooterOptions = new FlowLayoutPanel();
            chkPanelDeleteAfterSending = new Panel();
            chkImageDeleteAfterSending = new PictureBox();
            btDeleteAfterSending = new CheckBox();
            chkPanelFileAsPrivate = new Panel();
            chkImageFileAsPrivate = new PictureBox();
            btFileAsPrivate = new CheckBox();
            chkPanelPrint = new Panel();
            chkImagePrint = new PictureBox();
            btPrint = new CheckBox();
            chkPanelDocket = new Panel();
            chkImageDocket = new PictureBox();
            btDocket = new CheckBox();
            chkPanelCustom = new Panel();
            chkImageCustom = new PictureBox();
            btCustom = new CheckBox();
            chkPanelRename = new Panel();
            chkImageRename = new PictureBox();
            btRename = new CheckBox();

            buttonBrowse = new Button();
            panelBrowseButtonHolder = new Panel();
            splitButtonBrowse_Dummy = new Panel();
            buttonSendAndFile = new Button();
            panelSplitButtonHolder = new Panel();
            splitButtonSendAndFile_Dummy = new Panel();
            buttonSendOnly = new Button();
            buttonCancel = new Button();

            contextMenuSelectedItems = new ContextMenuStrip(components);
            contextMenuStripBrowseLocationsDropDown = new ContextMenuStrip(components);
            toolStripMenuItemBrowseLocation = new ToolStripMenuItem();
            toolStripMenuItemBrowseLocationsGroup = new ToolStripMenuItem();
            contextMenuStripSendAndFileDropDown = new ContextMenuStrip(components);
            toolStripMenuItemSendAndFile = new ToolStripMenuItem();
            toolStripMenuItemSendFileApprove = new ToolStripMenuItem();
            toolStripMenuItemSendOnly = new ToolStripMenuItem();

            imageListAllImages = new ImageList(components);
            imageListSelectedLocations = new ImageList(components);
            toolTip1 = new ToolTip(components);

            SuspendLayout();

            // Header: client/matter lookup, e-mail description, search box and its buttons.
            lblClient.Name = "lblClient";
            lblClient.Text = "Client:";
            lblClient.Location = new Point(10, 22);
            lblClient.Size = new Size(60, 20);
            textBoxClient.Name = "textBoxClient";
            textBoxClient.Location = new Point(72, 19);
            textBoxClient.Size = new Size(160, 23);
            buttonClient.Name = "buttonClient";
            buttonClient.Text = "...";
            buttonClient.Location = new Point(236, 18);
            buttonClient.Size = new Size(28, 25);
            lblMatter.Name = "lblMatter";
            lblMatter.Text = "Matter:";
            lblMatter.Location = new Point(276, 22);
            lblMatter.Size = new Size(60, 20);
            textBoxMatter.Name = "textBoxMatter";
            textBoxMatter.Location = new Point(338, 19);
            textBoxMatter.Size = new Size(160, 23);
            buttonMatter.Name = "buttonMatter";
            buttonMatter.Text = "...";
            buttonMatter.Location = new Point(502, 18);
            buttonMatter.Size = new Size(28, 25);
            grpClientMatter.Name = "grpClientMatter";
            grpClientMatter.Text = "Client / Matter";
            grpClientMatter.Dock = DockStyle.Top;
            grpClientMatter.Size = new Size(620, 52);
            grpClientMatter.Visible = false;
            grpClientMatter.Controls.Add(lblClient);
            grpClientMatter.Controls.Add(textBoxClient);
            grpClientMatter.Controls.Add(buttonClient);
            grpClientMatter.Controls.Add(lblMatter);
            grpClientMatter.Controls.Add(textBoxMatter);
            grpClientMatter.Controls.Add(buttonMatter);

            textBoxEmailDescription.Name = "textBoxEmailDescription";
            textBoxEmailDescription.Location = new Point(10, 20);
            textBoxEmailDescription.Size = new Size(520, 23);
            textBoxEmailDescription.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            labelEmailDescriptionNumOfChars.Name = "labelEmailDescriptionNumOfChars";
            labelEmailDescriptionNumOfChars.Location = new Point(540, 23);
            labelEmailDescriptionNumOfChars.Size = new Size(70, 20);
            labelEmailDescriptionNumOfChars.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            groupBoxEmailDescription.Name = "groupBoxEmailDescription";
            groupBoxEmailDescription.Text = "Description";
            groupBoxEmailDescription.Dock = DockStyle.Top;
            groupBoxEmailDescription.Size = new Size(620, 52);
            groupBoxEmailDescription.Controls.Add(textBoxEmailDescription);
            groupBoxEmailDescription.Controls.Add(labelEmailDescriptionNumOfChars);

            sendAndFileSearchBoxControl1_Dummy.Name = "sendAndFileSearchBoxControl1_Dummy";
            sendAndFileSearchBoxControl1_Dummy.Dock = DockStyle.Fill;
            panelSearchBoxHolder.Name = "panelSearchBoxHolder";
            panelSearchBoxHolder.Location = new Point(10, 6);
            panelSearchBoxHolder.Size = new Size(440, 26);
            panelSearchBoxHolder.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            panelSearchBoxHolder.Controls.Add(sendAndFileSearchBoxControl1_Dummy);
            buttonFind.Name = "buttonFind";
            buttonFind.Text = "Find";
            buttonFind.Location = new Point(456, 6);
            buttonFind.Size = new Size(75, 26);
            buttonFind.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            buttonXLanguages.Name = "buttonXLanguages";
            buttonXLanguages.Location = new Point(537, 6);
            buttonXLanguages.Size = new Size(26, 26);
            buttonXLanguages.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            buttonShowHideClientMatter.Name = "buttonShowHideClientMatter";
            buttonShowHideClientMatter.Location = new Point(567, 6);
            buttonShowHideClientMatter.Size = new Size(26, 26);
            buttonShowHideClientMatter.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            var panelSearchRow = new Panel();
            panelSearchRow.Name = "panelSearchRow";
            panelSearchRow.Dock = DockStyle.Top;
            panelSearchRow.Size = new Size(620, 38);
            panelSearchRow.Controls.Add(panelSearchBoxHolder);
            panelSearchRow.Controls.Add(buttonFind);
            panelSearchRow.Controls.Add(buttonXLanguages);
            panelSearchRow.Controls.Add(buttonShowHideClientMatter);

            panelHeader.Name = "panelHeader";
            panelHeader.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            panelHeader.Margin = new Padding(0);
            panelHeader.Size = new Size(620, 142);
            panelHeader.AutoSize = true;
            panelHeader.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            panelHeader.Controls.Add(groupBoxEmailDescription);
            panelHeader.Controls.Add(panelSearchRow);
            panelHeader.Controls.Add(grpClientMatter);

            panelSeparator.Name = "panelSeparator";
            panelSeparator.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            panelSeparator.Margin = new Padding(0);
            panelSeparator.Size = new Size(620, 1);
            panelSeparator.BackColor = SystemColors.ControlDark;

            // Upper pane: the locations tree (replaced at run time), the loading indicator and
            // the multi-selection switch shown when multi-selection is off.
            advTreeWorkSpaceLocations_Dummy.Name = "advTreeWorkSpaceLocations_Dummy";
            advTreeWorkSpaceLocations_Dummy.Dock = DockStyle.Fill;
            loadingIndicator.Name = "loadingIndicator";
            loadingIndicator.Text = "Loading...";
            loadingIndicator.AutoSize = true;
            loadingIndicator.Location = new Point(12, 12);
            loadingIndicator.Visible = false;
            checkboxMultiSelectionDisabled.Name = "checkboxMultiSelectionDisabled";
            checkboxMultiSelectionDisabled.Dock = DockStyle.Fill;
            panelMultiSelectionDisabled.Name = "panelMultiSelectionDisabled";
            panelMultiSelectionDisabled.Dock = DockStyle.Bottom;
            panelMultiSelectionDisabled.Height = 26;
            panelMultiSelectionDisabled.Controls.Add(checkboxMultiSelectionDisabled);
            splitMain.Name = "splitMain";
            splitMain.Dock = DockStyle.Fill;
            splitMain.Orientation = Orientation.Horizontal;
            splitMain.Panel1.Padding = new Padding(10, 0, 10, 0);
            splitMain.Panel1.Controls.Add(loadingIndicator);
            splitMain.Panel1.Controls.Add(advTreeWorkSpaceLocations_Dummy);
            splitMain.Panel1.Controls.Add(panelMultiSelectionDisabled);

            // Lower pane: the add button and the selected-locations list.
            buttonAddToSelectedLocations.Name = "buttonAddToSelectedLocations";
            buttonAddToSelectedLocations.Text = "Add";
            buttonAddToSelectedLocations.Location = new Point(10, 4);
            buttonAddToSelectedLocations.Size = new Size(90, 26);
            buttonAddToSelectedLocations.TextImageRelation = TextImageRelation.ImageBeforeText;
            checkboxMultiSelectionEnabled.Name = "checkboxMultiSelectionEnabled";
            checkboxMultiSelectionEnabled.Location = new Point(110, 6);
            checkboxMultiSelectionEnabled.AutoSize = true;
            panelButtonHolder.Name = "panelButtonHolder";
            panelButtonHolder.Dock = DockStyle.Fill;
            panelButtonHolder.Size = new Size(614, 34);
            panelButtonHolder.Controls.Add(buttonAddToSelectedLocations);
            panelButtonHolder.Controls.Add(checkboxMultiSelectionEnabled);

            hdrColumn1.Text = "Filing locations";
            hdrColumn1.Width = 300;
            hdrColumn2.Text = "";
            hdrColumn2.Width = 200;
            lvSelectedItems.Name = "lvSelectedItems";
            lvSelectedItems.Dock = DockStyle.Fill;
            lvSelectedItems.View = View.Details;
            lvSelectedItems.FullRowSelect = true;
            lvSelectedItems.HideSelection = false;
            lvSelectedItems.AllowDrop = true;
            // Only the first column: the profile columns follow it in the tree's order.
            lvSelectedItems.Columns.Add(hdrColumn1);
            lvSelectedItems.ContextMenuStrip = contextMenuSelectedItems;
            contextMenuSelectedItems.Name = "contextMenuSelectedItems";

            splitContainerLowerPane.Name = "splitContainerLowerPane";
            splitContainerLowerPane.Dock = DockStyle.Fill;
            splitContainerLowerPane.Orientation = Orientation.Horizontal;
            splitContainerLowerPane.FixedPanel = FixedPanel.Panel1;
            splitContainerLowerPane.IsSplitterFixed = true;
            splitContainerLowerPane.Panel1.Controls.Add(panelButtonHolder);
            splitContainerLowerPane.Panel2.Controls.Add(lvSelectedItems);
            splitMain.Panel2.Controls.Add(splitContainerLowerPane);

            // Footer: one panel per filing option, each with an image and a check box.
            AddFilingOption(chkPanelDeleteAfterSending, chkImageDeleteAfterSending, btDeleteAfterSending, "DeleteAfterSending", "Delete");
            AddFilingOption(chkPanelFileAsPrivate, chkImageFileAsPrivate, btFileAsPrivate, "FileAsPrivate", "Private");
            AddFilingOption(chkPanelPrint, chkImagePrint, btPrint, "Print", "Print");
            AddFilingOption(chkPanelDocket, chkImageDocket, btDocket, "Docket", "Docket");
            AddFilingOption(chkPanelCustom, chkImageCustom, btCustom, "Custom", "Approve");
            AddFilingOption(chkPanelRename, chkImageRename, btRename, "Rename", "Rename");
            flowLayoutFooterOptions.Name = "flowLayoutFooterOptions";
            flowLayoutFooterOptions.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            flowLayoutFooterOptions.Size = new Size(608, 28);
            flowLayoutFooterOptions.Margin = new Padding(6, 2, 6, 2);
            flowLayoutFooterOptions.WrapContents = false;
            flowLayoutFooterOptions.Controls.AddRange(new Control[]
            {
                chkPanelDeleteAfterSending, chkPanelFileAsPrivate, chkPanelPrint, chkPanelDocket, chkPanelCustom, chkPanelRename
            });

            // Bottom row: browse, send-and-file, send only and cancel.
            buttonBrowse.Name = "buttonBrowse";
            buttonBrowse.Text = "Browse...";
            buttonBrowse.Size = new Size(90, 26);
            buttonBrowse.Margin = new Padding(10, 6, 3, 8);
            buttonBrowse.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            splitButtonBrowse_Dummy.Name = "splitButtonBrowse_Dummy";
            splitButtonBrowse_Dummy.Dock = DockStyle.Fill;
            panelBrowseButtonHolder.Name = "panelBrowseButtonHolder";
            panelBrowseButtonHolder.Size = new Size(110, 26);
            panelBrowseButtonHolder.Visible = false;
            panelBrowseButtonHolder.Controls.Add(splitButtonBrowse_Dummy);
            buttonSendAndFile.Name = "buttonSendAndFile";
            buttonSendAndFile.Text = "Send and File";
            buttonSendAndFile.Size = new Size(110, 26);
            buttonSendAndFile.Margin = new Padding(3, 6, 3, 8);
            buttonSendAndFile.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            splitButtonSendAndFile_Dummy.Name = "splitButtonSendAndFile_Dummy";
            splitButtonSendAndFile_Dummy.Dock = DockStyle.Fill;
            panelSplitButtonHolder.Name = "panelSplitButtonHolder";
            panelSplitButtonHolder.Size = new Size(0, 26);
            panelSplitButtonHolder.Visible = false;
            panelSplitButtonHolder.Margin = new Padding(3, 6, 3, 8);
            panelSplitButtonHolder.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            panelSplitButtonHolder.Controls.Add(splitButtonSendAndFile_Dummy);
            buttonSendOnly.Name = "buttonSendOnly";
            buttonSendOnly.Text = "Send Only";
            buttonSendOnly.Size = new Size(90, 26);
            buttonSendOnly.Margin = new Padding(3, 6, 3, 8);
            buttonSendOnly.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Text = "Cancel";
            buttonCancel.Size = new Size(90, 26);
            buttonCancel.Margin = new Padding(3, 6, 10, 8);
            buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

            toolStripMenuItemBrowseLocation.Name = "toolStripMenuItemBrowseLocation";
            toolStripMenuItemBrowseLocation.Text = "Locations";
            toolStripMenuItemBrowseLocationsGroup.Name = "toolStripMenuItemBrowseLocationsGroup";
            toolStripMenuItemBrowseLocationsGroup.Text = "Location groups";
            contextMenuStripBrowseLocationsDropDown.Name = "contextMenuStripBrowseLocationsDropDown";
            contextMenuStripBrowseLocationsDropDown.Items.AddRange(new ToolStripItem[]
            {
                toolStripMenuItemBrowseLocation, toolStripMenuItemBrowseLocationsGroup
            });
            toolStripMenuItemSendAndFile.Name = "toolStripMenuItemSendAndFile";
            toolStripMenuItemSendAndFile.Text = "Send and File";
            toolStripMenuItemSendFileApprove.Name = "toolStripMenuItemSendFileApprove";
            toolStripMenuItemSendFileApprove.Text = "Send, File and Approve";
            toolStripMenuItemSendOnly.Name = "toolStripMenuItemSendOnly";
            toolStripMenuItemSendOnly.Text = "Send Only";
            contextMenuStripSendAndFileDropDown.Name = "contextMenuStripSendAndFileDropDown";
            contextMenuStripSendAndFileDropDown.Items.AddRange(new ToolStripItem[]
            {
                toolStripMenuItemSendAndFile, toolStripMenuItemSendFileApprove, toolStripMenuItemSendOnly
            });

            imageListAllImages.ColorDepth = ColorDepth.Depth32Bit;
            imageListAllImages.ImageSize = new Size(16, 16);
            imageListSelectedLocations.ColorDepth = ColorDepth.Depth32Bit;
            imageListSelectedLocations.ImageSize = new Size(16, 16);

            // Main table: header, separator, split pane and footer span all columns; the bottom
            // row holds the buttons, with a stretching column after the browse button.
            tableLayoutMain.Name = "tableLayoutMain";
            tableLayoutMain.Dock = DockStyle.Fill;
            tableLayoutMain.ColumnCount = 6;
            tableLayoutMain.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            tableLayoutMain.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutMain.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            tableLayoutMain.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            tableLayoutMain.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            tableLayoutMain.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            tableLayoutMain.RowCount = 5;
            tableLayoutMain.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            tableLayoutMain.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            tableLayoutMain.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutMain.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            tableLayoutMain.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            tableLayoutMain.Controls.Add(panelHeader, 0, 0);
            tableLayoutMain.SetColumnSpan(panelHeader, 6);
            tableLayoutMain.Controls.Add(panelSeparator, 0, 1);
            tableLayoutMain.SetColumnSpan(panelSeparator, 6);
            tableLayoutMain.Controls.Add(splitMain, 0, 2);
            tableLayoutMain.SetColumnSpan(splitMain, 6);
            tableLayoutMain.Controls.Add(flowLayoutFooterOptions, 0, 3);
            tableLayoutMain.SetColumnSpan(flowLayoutFooterOptions, 6);
            tableLayoutMain.Controls.Add(buttonBrowse, 0, 4);
            tableLayoutMain.Controls.Add(buttonSendAndFile, 2, 4);
            tableLayoutMain.Controls.Add(panelSplitButtonHolder, 3, 4);
            tableLayoutMain.Controls.Add(buttonSendOnly, 4, 4);
            tableLayoutMain.Controls.Add(buttonCancel, 5, 4);

            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(620, 600);
            Font = new Font("Segoe UI", 9F);
            Name = "FilingLocationsDialog";
            Text = "File";
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            MinimizeBox = false;
            KeyPreview = true;
            Controls.Add(tableLayoutMain);

            ResumeLayout(false);
            PerformLayout();

            if (splitMain.Height > 120)
                splitMain.SplitterDistance = splitMain.Height * 3 / 5;
            if (splitContainerLowerPane.Height > 68)
                splitContainerLowerPane.SplitterDistance = 34;
        }

        private static void AddFilingOption(Panel panel, PictureBox image, CheckBox box, string name, string text)
        {
            image.Name = "chkImage" + name;
            image.Location = new Point(0, 5);
            image.Size = new Size(16, 16);
            image.BackgroundImageLayout = ImageLayout.Stretch;
            image.TabStop = false;
            box.Name = "bt" + name;
            box.Text = text;
            box.AutoSize = true;
            box.Location = new Point(20, 3);
            panel.Name = "chkPanel" + name;
            panel.Size = new Size(90, 26);
            panel.Margin = new Padding(0, 0, 10, 0);
            panel.Controls.Add(image);
            panel.Controls.Add(box);
        }
    }
}
