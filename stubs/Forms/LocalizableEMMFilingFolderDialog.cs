// Stand-in for the maker's e-mail-management common library (pelveVioEMMCommon): designer base form of the link-folder dialog.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace pelveVioEMMCommon
{
    public class LocalizableEMMFilingFolderDialog : Form
    {
        protected PictureBox pictureBox1;
        protected Label lblPath;
        protected TextBox txtPath;
        protected Button btnBrowse;
        protected CheckBox chkPrivate;
        protected CheckBox chkMove;
        protected CheckBox chkMapSubFolders;
        protected Button btnOK;
        protected Button btnCancel;

        public LocalizableEMMFilingFolderDialog()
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

        private void InitializeComponent()
        {
            pictureBox1 = new PictureBox();
            lblPath = new Label();
            txtPath = new TextBox();
            btnBrowse = new Button();
            chkPrivate = new CheckBox();
            chkMove = new CheckBox();
            chkMapSubFolders = new CheckBox();
            btnOK = new Button();
            btnCancel = new Button();
            SuspendLayout();

            pictureBox1.Name = "pictureBox1";
            pictureBox1.Location = new Point(12, 14);
            pictureBox1.Size = new Size(16, 16);
            pictureBox1.SizeMode = PictureBoxSizeMode.StretchImage;

            lblPath.Name = "lblPath";
            lblPath.Text = "File messages in this folder to:";
            lblPath.Location = new Point(34, 14);
            lblPath.AutoSize = true;

            txtPath.Name = "txtPath";
            txtPath.ReadOnly = true;
            txtPath.Location = new Point(12, 38);
            txtPath.Size = new Size(330, 23);
            txtPath.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

            btnBrowse.Name = "btnBrowse";
            btnBrowse.Text = "Browse...";
            btnBrowse.Location = new Point(348, 37);
            btnBrowse.Size = new Size(80, 25);
            btnBrowse.Anchor = AnchorStyles.Top | AnchorStyles.Right;

            chkPrivate.Name = "chkPrivate";
            chkPrivate.Text = "File messages as private";
            chkPrivate.Location = new Point(12, 72);
            chkPrivate.AutoSize = true;

            chkMove.Name = "chkMove";
            chkMove.Text = "Leave messages in Outlook after filing";
            chkMove.Location = new Point(12, 96);
            chkMove.AutoSize = true;

            chkMapSubFolders.Name = "chkMapSubFolders";
            chkMapSubFolders.Text = "Link subfolders too";
            chkMapSubFolders.Location = new Point(12, 120);
            chkMapSubFolders.AutoSize = true;

            btnOK.Name = "btnOK";
            btnOK.Text = "OK";
            btnOK.DialogResult = DialogResult.OK;
            btnOK.Location = new Point(272, 152);
            btnOK.Size = new Size(75, 25);
            btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

            btnCancel.Name = "btnCancel";
            btnCancel.Text = "Cancel";
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new Point(353, 152);
            btnCancel.Size = new Size(75, 25);
            btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

            AcceptButton = btnOK;
            CancelButton = btnCancel;
            ClientSize = new Size(440, 188);
            Controls.Add(pictureBox1);
            Controls.Add(lblPath);
            Controls.Add(txtPath);
            Controls.Add(btnBrowse);
            Controls.Add(chkPrivate);
            Controls.Add(chkMove);
            Controls.Add(chkMapSubFolders);
            Controls.Add(btnOK);
            Controls.Add(btnCancel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Name = "EMMFilingFolderDialog";
            Text = "Link folder";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
