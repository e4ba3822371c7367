using System.Drawing;
using System.Windows.Forms;

namespace teldeRa
{
    /// <summary>
    /// A button with a drop-down arrow on its right side. A press on the arrow (or the Down key)
    /// opens SplitMenuStrip (or, when that is not set, the ContextMenuStrip) below the button
    /// instead of raising Click; a click elsewhere is a normal button click. With ShowSplit off
    /// it is a plain button.
    /// </summary>
    public class SplitButton : Button
    {
        private const int SplitWidth = 18;

        private bool m_bShowSplit = true;
        private bool m_bSplitClicked;

        public bool ShowSplit
        {
            get { return m_bShowSplit; }
            set
            {
                if (m_bShowSplit != value)
                {
                    m_bShowSplit = value;
                    Invalidate();
                    if (Parent != null)
                        Parent.PerformLayout();
                }
            }
        }

        public ContextMenuStrip SplitMenuStrip { get; set; }

        public SplitButton()
        {
            // Sized to its text and the arrow, and no wider: an auto-sized button that keeps its
            // earlier width would add the arrow's width again at each layout.
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
        }

        private ContextMenuStrip DropDownMenu
        {
            get { return SplitMenuStrip ?? ContextMenuStrip; }
        }

        public override Size GetPreferredSize(Size proposedSize)
        {
            Size size = base.GetPreferredSize(proposedSize);
            if (m_bShowSplit && !string.IsNullOrEmpty(Text))
            {
                size.Width += SplitWidth;
            }
            return size;
        }

        private bool IsInSplitArea(Point location)
        {
            return m_bShowSplit && location.X >= Width - SplitWidth;
        }

        protected override void OnMouseDown(MouseEventArgs mevent)
        {
            if (mevent.Button == MouseButtons.Left && IsInSplitArea(mevent.Location) && DropDownMenu != null)
            {
                m_bSplitClicked = true;
                ShowDropDown();
                return;
            }
            base.OnMouseDown(mevent);
        }

        protected override void OnMouseUp(MouseEventArgs mevent)
        {
            if (m_bSplitClicked)
            {
                // The press opened the drop-down; its release is no button click.
                m_bSplitClicked = false;
                return;
            }
            base.OnMouseUp(mevent);
        }

        // The Down key comes to OnKeyDown instead of moving the focus to the next control.
        protected override bool IsInputKey(Keys keyData)
        {
            return (m_bShowSplit && keyData == Keys.Down) || base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs kevent)
        {
            if (m_bShowSplit && kevent.KeyCode == Keys.Down && DropDownMenu != null)
            {
                ShowDropDown();
                kevent.Handled = true;
                return;
            }
            base.OnKeyDown(kevent);
        }

        private void ShowDropDown()
        {
            DropDownMenu.Show(this, new Point(0, Height));
        }

        protected override void OnPaint(PaintEventArgs pevent)
        {
            base.OnPaint(pevent);
            if (!m_bShowSplit)
                return;

            int x = Width - SplitWidth;
            Color color = Enabled ? ForeColor : SystemColors.GrayText;
            using (Pen pen = new Pen(SystemColors.ButtonShadow))
            {
                pevent.Graphics.DrawLine(pen, x, 4, x, Height - 5);
            }
            int cx = x + SplitWidth / 2;
            int cy = Height / 2;
            Point[] arrow = { new Point(cx - 3, cy - 1), new Point(cx + 4, cy - 1), new Point(cx, cy + 3) };
            using (Brush brush = new SolidBrush(color))
            {
                pevent.Graphics.FillPolygon(brush, arrow);
            }
        }
    }
}
