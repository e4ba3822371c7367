// Stand-in for the maker's object library (daldaTia.iwObjects): error box showing a message with expandable details.
using System;
using System.Drawing;
using System.Windows.Forms;
using daldaTia.IWInterfaces;

namespace daldaTia.iwObjects
{
    public class iwErrorBox
    {
        public static IfiwErrorBox2 CreateInstance2()
        {
            return new ErrorBoxForm();
        }

        public static void Show(Exception e, string source)
        {
            Show(e, source, null, false);
        }

        public static void Show(Exception e, string source, IWin32Window owner, bool showDetails)
        {
            using (var box = new ErrorBoxForm())
            {
                string details = (string.IsNullOrEmpty(source) ? "" : source + Environment.NewLine) + (e != null ? e.ToString() : "");
                box.ShowDetails(showDetails);
                box.ShowForm(owner, e != null ? e.Message : source, details);
            }
        }
    }

    internal class ErrorBoxForm : Form, IfiwErrorBox2
    {
        private readonly Label m_message;
        private readonly TextBox m_details;
        private readonly Button m_toggle;

        public ErrorBoxForm()
        {
            m_message = new Label { Location = new Point(12, 12), Size = new Size(416, 48), Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right };
            m_details = new TextBox
            {
                Multiline = true,
                ReadOnly = true,
                ScrollBars = ScrollBars.Both,
                Location = new Point(12, 100),
                Size = new Size(416, 150),
                Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                Visible = false
            };
            m_toggle = new Button { Text = "Details >>", Location = new Point(12, 66), Size = new Size(90, 25) };
            m_toggle.Click += (s, e) => ShowDetails(!m_details.Visible);
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(353, 66), Size = new Size(75, 25), Anchor = AnchorStyles.Top | AnchorStyles.Right };

            Text = "Error";
            ClientSize = new Size(440, 100);
            FormBorderStyle = FormBorderStyle.Sizable;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            AcceptButton = ok;
            CancelButton = ok;
            Controls.AddRange(new Control[] { m_message, m_toggle, ok, m_details });
        }

        public DialogResult ShowForm(IWin32Window window, string message, string details)
        {
            m_message.Text = message;
            m_details.Text = details;
            m_toggle.Enabled = !string.IsNullOrEmpty(details);
            return window == null ? ShowDialog() : ShowDialog(window);
        }

        internal void ShowDetails(bool show)
        {
            m_details.Visible = show;
            m_toggle.Text = show ? "Details <<" : "Details >>";
            ClientSize = new Size(ClientSize.Width, show ? 262 : 100);
        }
    }
}
