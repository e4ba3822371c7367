// Stand-in for the maker's object library (daldaTia.iwObjects): message box helper over the WinForms message box.
using System.Drawing;
using System.Windows.Forms;

namespace daldaTia.iwObjects
{
    public class iwMessageBox
    {
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons)
        {
            return MessageBox.Show(text, caption, buttons);
        }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(text, caption, buttons, icon);
        }

        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            if (owner == null)
                return MessageBox.Show(text, caption, buttons, icon);
            return MessageBox.Show(owner, text, caption, buttons, icon);
        }

        public static DialogResult Show(string text, string caption, string dontShowAgainText, string okText, string cancelText, ref bool dontShowAgain)
        {
            using (var form = new Form())
            {
                var label = new Label { Text = text, Location = new Point(12, 12), Size = new Size(376, 60) };
                var check = new CheckBox { Text = dontShowAgainText, Location = new Point(12, 78), AutoSize = true, Checked = dontShowAgain };
                var ok = new Button { Text = okText, DialogResult = DialogResult.OK, Location = new Point(232, 108), Size = new Size(75, 25) };
                var cancel = new Button { Text = cancelText, DialogResult = DialogResult.Cancel, Location = new Point(313, 108), Size = new Size(75, 25) };
                form.Text = caption;
                form.ClientSize = new Size(400, 144);
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.MaximizeBox = false;
                form.MinimizeBox = false;
                form.ShowInTaskbar = false;
                form.StartPosition = FormStartPosition.CenterScreen;
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                form.Controls.AddRange(new Control[] { label, check, ok, cancel });

                DialogResult result = form.ShowDialog();
                dontShowAgain = check.Checked;
                return result;
            }
        }
    }
}
