/*
 * Shows attachment names as checkable list items and reports which are checked, whether they go as
 * new documents or as a new version, and whether new documents share one destination.
 * CreateInstance returns a plugin form when one loads, otherwise this built-in form. A caller
 * fills the list with Initialize, may restrict the choices with EnableNewVersion, shows the dialog
 * with ShowForm, and then reads UserCancelled and the choice properties before DisposeForm.
 * UpdateControls keeps the OK button and the same-destination box in line with the current choices
 * after each of these steps.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using daldaTia.iwObjects;
using daldaTia.IWInterfaces;

namespace teldeRa
{
    /// <summary>
    /// Lets the user pick which attachments of the message to save to the server, and whether as
    /// new documents (optionally all to one destination) or as a new version of a document.
    /// </summary>
    public class SaveAllAttachments : Form, IfSaveAllAttachmentsForm
    {
        /// <summary>
        /// A form loaded as a UI plugin takes precedence; the built-in form is used only when none
        /// is loaded.
        /// </summary>
        public static readonly Func<IfSaveAllAttachmentsForm> CreateInstance = (() =>
        {
            // A null result means no plugin form was loaded.
            IfSaveAllAttachmentsForm form = WUIPluginLoader.Load<IfSaveAllAttachmentsForm>();
            if (form == null)
                form = new SaveAllAttachments();

            return form;
        });

        private Label m_lblAttachments;
        private ListView m_lstAttachments;
        private RadioButton m_rbNewDocument;
        private RadioButton m_rbNewVersion;
        private CheckBox m_chkSameDestination;
        private Button m_btnOK;
        private Button m_btnCancel;

        // Set when the user confirms with OK; closing the form any other way counts as cancel.
        private bool m_bUserCancelled = true;
        // Check changes made while the list is filled are not the user's selection changes.
        private bool m_bFilling = false;

        public event EventHandler SelectionChanged;

        public SaveAllAttachments()
        {
            InitializeComponent();
        }

        public List<string> SelectedItems
        {
            get
            {
                // Builds a new list on each call, in list order, from the checked items' texts;
                // duplicate names come back as separate entries.
                var selected = new List<string>();
                foreach (ListViewItem item in m_lstAttachments.Items)
                {
                    if (item.Checked)
                        selected.Add(item.Text);
                }
                return selected;
            }
        }

        public bool SaveAsDocument
        {
            get { return m_rbNewDocument.Checked; }
        }

        /// <summary>
        /// Only new documents can share one destination.
        /// </summary>
        public bool UseSameDestination
        {
            get { return SaveAsDocument && m_chkSameDestination.Checked; }
        }

        public bool UserCancelled
        {
            get { return m_bUserCancelled; }
        }

        /// <summary>
        /// Lists the attachments, all of them selected.
        /// </summary>
        public void Initialize(List<string> attachmentList)
        {
            // Clearing the list and adding checked items both raise ItemChecked, so the flag is
            // set first. The finally block resets it even if adding an item throws.
            m_bFilling = true;
            try
            {
                m_lstAttachments.Items.Clear();
                if (attachmentList != null)
                {
                    foreach (string sName in attachmentList)
                    {
                        m_lstAttachments.Items.Add(new ListViewItem(sName) { Checked = true });
                    }
                }
            }
            finally
            {
                m_bFilling = false;
            }
            // Runs once after filling, so a null or empty list leaves OK disabled.
            UpdateControls();
        }

        /// <summary>
        /// With new versions not allowed, a chosen new version falls back to new documents.
        /// </summary>
        public void EnableNewVersion(bool enable)
        {
            m_rbNewVersion.Enabled = enable;
            if (!enable && m_rbNewVersion.Checked)
                m_rbNewDocument.Checked = true;
            UpdateControls();
        }

        public void ShowForm(IWin32Window owner)
        {
            // Reset on every showing, so a reused form whose earlier run ended with OK still
            // reports cancel unless OK is pressed again. ShowDialog blocks until the form closes.
            m_bUserCancelled = true;
            ShowDialog(owner);
        }

        public void DisposeForm()
        {
            Dispose();
        }

        /// <summary>
        /// The handlers see the first selection too, so the choices they allow hold from the start.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            OnSelectionChanged();
        }

        private void OnSelectionChanged()
        {
            // Raised only for the user's check changes and on load, never while Initialize fills
            // the list.
            SelectionChanged?.Invoke(this, EventArgs.Empty);
            UpdateControls();
        }

        private void UpdateControls()
        {
            m_chkSameDestination.Enabled = SaveAsDocument;
            // Walks every item through SelectedItems, so unchecking the last of three checked
            // items disables OK.
            m_btnOK.Enabled = SelectedItems.Count > 0;
        }

        private void m_lstAttachments_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            if (!m_bFilling)
                OnSelectionChanged();
        }

        private void m_rbNewDocument_CheckedChanged(object sender, EventArgs e)
        {
            // Checking the new-version button unchecks this one, so this single handler covers a
            // switch in either direction.
            UpdateControls();
        }

        private void m_btnOK_Click(object sender, EventArgs e)
        {
            // Cleared before Close, so the flag is already false when ShowDialog returns to
            // ShowForm's caller.
            m_bUserCancelled = false;
            DialogResult = DialogResult.OK;
            Close();
        }

        private void m_btnCancel_Click(object sender, EventArgs e)
        {
            m_bUserCancelled = true;
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// The list anchors to all four sides and grows with the form, while the options and
        /// buttons stay at the bottom. AcceptButton and CancelButton tie Enter to OK and Escape to
        /// Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            m_lblAttachments = new Label();
            m_lstAttachments = new ListView();
            m_rbNewDocument = new RadioButton();
            m_rbNewVersion = new RadioButton();
            m_chkSameDestination = new CheckBox();
            m_btnOK = new Button();
            m_btnCancel = new Button();
            SuspendLayout();

            m_lblAttachments.AutoSize = true;
            m_lblAttachments.Location = new Point(12, 12);
            m_lblAttachments.Name = "m_lblAttachments";
            m_lblAttachments.Text = "Select the attachments to save:";

            m_lstAttachments.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            m_lstAttachments.CheckBoxes = true;
            m_lstAttachments.HeaderStyle = ColumnHeaderStyle.None;
            m_lstAttachments.Columns.Add(string.Empty, 330);
            m_lstAttachments.View = View.Details;
            m_lstAttachments.FullRowSelect = true;
            m_lstAttachments.Location = new Point(12, 32);
            m_lstAttachments.Name = "m_lstAttachments";
            m_lstAttachments.Size = new Size(356, 150);
            m_lstAttachments.TabIndex = 0;
            m_lstAttachments.ItemChecked += m_lstAttachments_ItemChecked;

            m_rbNewDocument.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            m_rbNewDocument.AutoSize = true;
            m_rbNewDocument.Checked = true;
            m_rbNewDocument.Location = new Point(12, 192);
            m_rbNewDocument.Name = "m_rbNewDocument";
            m_rbNewDocument.TabIndex = 1;
            m_rbNewDocument.Text = "Save as new documents";
            m_rbNewDocument.CheckedChanged += m_rbNewDocument_CheckedChanged;

            m_chkSameDestination.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            m_chkSameDestination.AutoSize = true;
            m_chkSameDestination.Location = new Point(32, 216);
            m_chkSameDestination.Name = "m_chkSameDestination";
            m_chkSameDestination.TabIndex = 2;
            m_chkSameDestination.Text = "Use the same destination for all";

            m_rbNewVersion.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            m_rbNewVersion.AutoSize = true;
            m_rbNewVersion.Location = new Point(12, 240);
            m_rbNewVersion.Name = "m_rbNewVersion";
            m_rbNewVersion.TabIndex = 3;
            m_rbNewVersion.Text = "Save as a new version of a document";

            m_btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            m_btnOK.Location = new Point(212, 272);
            m_btnOK.Name = "m_btnOK";
            m_btnOK.Size = new Size(75, 23);
            m_btnOK.TabIndex = 4;
            m_btnOK.Text = "OK";
            m_btnOK.Click += m_btnOK_Click;

            m_btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            m_btnCancel.Location = new Point(293, 272);
            m_btnCancel.Name = "m_btnCancel";
            m_btnCancel.Size = new Size(75, 23);
            m_btnCancel.TabIndex = 5;
            m_btnCancel.Text = "Cancel";
            m_btnCancel.Click += m_btnCancel_Click;

            AcceptButton = m_btnOK;
            CancelButton = m_btnCancel;
            ClientSize = new Size(380, 307);
            Controls.Add(m_lblAttachments);
            Controls.Add(m_lstAttachments);
            Controls.Add(m_rbNewDocument);
            Controls.Add(m_chkSameDestination);
            Controls.Add(m_rbNewVersion);
            Controls.Add(m_btnOK);
            Controls.Add(m_btnCancel);
            MaximizeBox = false;
            MinimizeBox = false;
            MinimumSize = new Size(300, 280);
            Name = "SaveAllAttachments";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Save Attachments";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
