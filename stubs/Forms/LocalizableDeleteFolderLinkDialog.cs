// Stand-in for the maker's e-mail-management common library (pelveVioEMMCommon): designer base form of the remove-folder-link dialog.
using System.Drawing;
using System.Windows.Forms;

namespace pelveVioEMMCommon
{
    public class LocalizableDeleteFolderLinkDialog : Form
    {
        protected Label lblMessage;
        protected CheckBox chkSubfolders;
        protected Button btnYes;
        protected Button btnNo;

        public LocalizableDeleteFolderLinkDialog()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            lblMessage = new Label();
            chkSubfolders = new CheckBox();
            btnYes = new Button();
            btnNo = new Button();
            SuspendLayout();

            lblMessage.Name = "lblMessage";
            lblMessage.Text = "Remove the link between this Outlook folder and its filing location?";
            lblMessage.Location = new Point(12, 12);
            lblMessage.Size = new Size(356, 36);

            chkSubfolders.Name = "chkSubfolders";
            chkSubfolders.Text = "Also remove the links of its subfolders";
            chkSubfolders.Location = new Point(12, 54);
            chkSubfolders.AutoSize = true;

            btnYes.Name = "btnYes";
            btnYes.Text = "Yes";
            btnYes.DialogResult = DialogResult.Yes;
            btnYes.Location = new Point(212, 88);
            btnYes.Size = new Size(75, 25);

            btnNo.Name = "btnNo";
            btnNo.Text = "No";
            btnNo.DialogResult = DialogResult.No;
            btnNo.Location = new Point(293, 88);
            btnNo.Size = new Size(75, 25);

            AcceptButton = btnYes;
            CancelButton = btnNo;
            ClientSize = new Size(380, 124);
            Controls.Add(lblMessage);
            Controls.Add(chkSubfolders);
            Controls.Add(btnYes);
            Controls.Add(btnNo);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Name = "DeleteFolderLinkDialog";
            Text = "Remove folder link";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
