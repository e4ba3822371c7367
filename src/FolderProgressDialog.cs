/*
 * A borderless, always-on-top window shows a status message near the bottom-right corner of a
 * given rectangle, and the caller updates that message as work goes on. Holding the mouse on the
 * text and moving it drags the window, using a shared drag flag set and cleared by the press and
 * release handlers. Clicking the "X" hides the window and sets a flag that blocks later updates
 * and that the caller can read.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using daldaTia.Common.Properties;

namespace teldeRa
{
    public partial class FolderProgressDialog : Form
    {
        private RECT m_oRect;
        private bool m_bDrag;
        private bool m_bClose;

        public FolderProgressDialog(RECT oRect)
        {
            m_oRect = oRect;

            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            // Needs the form size set by InitializeComponent; e.g. Right 1000 and Width 570 give X
            // = 1000 - 590 = 410, a 20-pixel margin.
            this.Location = new System.Drawing.Point(m_oRect.Right - (this.Width + 20), m_oRect.Bottom - (this.Height + 20));
            
            // Localize the strings here
            m_idProgressText.Text = LocalizableResources.IDS_FOLDER_OPERATION_PROGRESS;

            // For moving the dialog from location to location
            m_idProgressText.MouseDown += new MouseEventHandler(m_idProgressText_MouseDown);
            m_idProgressText.MouseUp   += new MouseEventHandler(m_idProgressText_MouseUp);
            m_idProgressText.MouseMove += new MouseEventHandler(m_idProgressText_MouseMove);

            AccessibleName = Text;
            IsAccessible   = true;
        }

        private void m_idProgressText_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            try
            {
                if (m_bDrag)
                {
                    System.Drawing.Point LOC = Location;

                    // e.X and e.Y are relative to the label, so each move shifts the window by the
                    // cursor's offset inside it; a cursor at (30, 10) moves it 30 right and 10
                    // down.
                    LOC.X += e.X;
                    LOC.Y += e.Y;

                    Location = LOC;
                }
            }
            catch
            {
            }
        }
        private void m_idProgressText_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            m_bDrag = true;
        }
        private void m_idProgressText_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            m_bDrag = false;
        }

        public string ProgressInfo
        {
            get
            {
                return m_idProgressText.Text;
            }
            set
            {
                m_idProgressText.Text              = value;
                m_idProgressText.AccessibleName    = m_idProgressText.Text;
                m_idProgressText.AccessibleRole    = AccessibleRole.StaticText;
                m_idProgressText.IsAccessible      = true;
            }
        }

        internal void UpdateProgress(string str)
        {
            if (m_bClose)
            {
                return;
            }

            // Pumps pending messages, such as a click on "X", before the new text is set.
            Application.DoEvents();

            // Runs the text change on the thread that owns the form.
            Invoke((MethodInvoker)delegate
            {
                m_idProgressText.Text = str;
            });
        }

        private void m_idClose_Click(Object sender, EventArgs e)
        {
            try
            {
                m_bClose = true;
                // Hides instead of closing, so UserClosed stays readable.
                Visible = false;
            }
            catch
            {
            }
        }

        public bool UserClosed
        {
            get
            {
                return m_bClose;
            }
        }
    }
}
