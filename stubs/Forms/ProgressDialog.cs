// Stand-in for the maker's forms library (iwForms): small modeless progress window for long item loops.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace iwForms
{
    public enum FilingProgress_Images
    {
        FILING_ICON
    }

    public interface IProgressDialog : IDisposable
    {
        void Show(IntPtr hWindow, string message, FilingProgress_Images icon);

        void UpdateProgressDialog(int nItems, int nTotalItems);
    }

    public class ProgressDialog : Form, IProgressDialog
    {
        private readonly Label m_message;
        private readonly ProgressBar m_progress;
        private NativeWindow m_owner;

        private ProgressDialog()
        {
            m_message = new Label { Location = new Point(12, 12), Size = new Size(336, 36) };
            m_progress = new ProgressBar { Location = new Point(12, 52), Size = new Size(336, 20), Minimum = 0 };
            ClientSize = new Size(360, 86);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Controls.Add(m_message);
            Controls.Add(m_progress);
        }

        public static IProgressDialog GetInstance()
        {
            return new ProgressDialog();
        }

        public void Show(IntPtr hWindow, string message, FilingProgress_Images icon)
        {
            m_message.Text = message;
            Text = message;
            if (hWindow != IntPtr.Zero)
            {
                m_owner = new NativeWindow();
                m_owner.AssignHandle(hWindow);
                StartPosition = FormStartPosition.CenterParent;
                Show(m_owner);
            }
            else
            {
                Show();
            }
            Refresh();
        }

        public void UpdateProgressDialog(int nItems, int nTotalItems)
        {
            m_progress.Maximum = Math.Max(1, nTotalItems);
            m_progress.Value = Math.Max(0, Math.Min(nItems, m_progress.Maximum));
            m_message.Text = Text + " (" + nItems + "/" + nTotalItems + ")";
            Refresh();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_owner?.ReleaseHandle();
                m_owner = null;
            }
            base.Dispose(disposing);
        }
    }
}
