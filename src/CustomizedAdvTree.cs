/*
 * Extends the tree list control with its own keyboard handling. Enter is consumed. Page Down and
 * Page Up move the single selection by one page worked out from row height. Plain letter, digit
 * and listed punctuation keys go to subscribers of LetterKeyPressed instead of the control's
 * default typing behaviour.
 */
using daldaTia.AdvTree;
using System;
using System.Linq;
using System.Windows.Forms;

namespace teldeRa
{
    public class CustomizedAdvTree : AdvTreeList
    {
        /// <summary>
        /// Raised with the original KeyEventArgs when a plain typing key is pressed.
        /// </summary>
        public event EventHandler LetterKeyPressed;
        public CustomizedAdvTree()
        {
            // Double buffering reduces flicker while paging redraws rows.
            DoubleBuffered = true;
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            try
            {
                // Returning true marks Enter as handled, so the base never processes it.
                if (keyData == Keys.Return)
                {
                    return true;
                }
                // After custom paging the key still goes on to base.ProcessCmdKey.
                if (keyData == Keys.PageDown)
                {
                    PageDown();
                }
                else if (keyData == Keys.PageUp)
                {
                    PageUp();
                }

            }
            catch
            {
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // A negative key state is taken to mean the key is held down.
            bool bControlDown = UnManagedMethods.GetKeyState((int)Keys.ControlKey) < 0;
            bool bAltDown = UnManagedMethods.GetKeyState((int)Keys.Menu) < 0;


            // Covers letters, top-row digits, numpad digits, and two raw key values plus Divide
            // and OemBackslash.
            bool bIsLetterKey = (e.KeyCode >= Keys.A && e.KeyCode <= Keys.Z) ||
                (e.KeyCode >= Keys.D0 && e.KeyCode <= Keys.D9) ||
                (e.KeyCode >= Keys.NumPad0 && e.KeyCode <= Keys.NumPad9) ||
                (e.KeyValue == 191 || e.KeyValue == 220 || e.KeyCode == Keys.Divide || e.KeyCode == Keys.OemBackslash);

            // Further punctuation keys, treated the same as bIsLetterKey.
            bool bLetterKeyIOEMSkipped = e.KeyValue == 189 || e.KeyValue == 187 || e.KeyCode == Keys.OemOpenBrackets || e.KeyCode == Keys.OemCloseBrackets
                 || e.KeyValue == 188 || e.KeyValue == 190 || e.KeyValue == 186 || e.KeyCode == Keys.OemQuotes || e.KeyCode == Keys.Oemtilde;

            // With Ctrl or Alt held, or with no subscriber, the key takes the default path.
            // Otherwise Handled and SuppressKeyPress stop the control's own handling and the
            // character input.
            if ((!bControlDown && !bAltDown) &&
                (bIsLetterKey || bLetterKeyIOEMSkipped))
            {
                if (LetterKeyPressed != null)
                {
                    LetterKeyPressed.Invoke(this, e);
                    e.Handled = true;
                    e.SuppressKeyPress = true;
                }
            }

            base.OnKeyDown(e);
        }
        private void PageDown()
        {
            ListViewItem item;
            int itemPageSize = GetPageSize();
            // Steps from the first selected row. With row 10 selected and a page of 20, the target
            // is 29. A target at or past the count clamps to the last item.
            int newIndex = SelectedIndices[0] + itemPageSize - 1;

            if (newIndex < TopItem.ListView.Items.Count)
            {
                item = TopItem.ListView.Items[newIndex];
            }
            else
            {
                item = TopItem.ListView.Items[TopItem.ListView.Items.Count - 1];
            }

            SuspendLayout();
            bool origMulti = MultiSelect;
            // Single-select mode makes selecting the target replace the old selection. The
            // caller's mode is restored afterwards.
            MultiSelect = false;
            item.Focused = true;
            item.Selected = true;
            item.EnsureVisible();

            MultiSelect = origMulti;
            ResumeLayout();
        }

        private void PageUp()
        {
            ListViewItem item;
            int itemPageSize = GetPageSize();
            // Steps back from the top visible row, not the selection. With top row 30 and a page
            // of 20, the target is 11; a result of 0 or less goes to item 0.
            int newIndex = TopItem.Index - itemPageSize + 1;

            if (newIndex <= 0)
            {
                item = TopItem.ListView.Items[0];
            }
            else
            {
                item = TopItem.ListView.Items[newIndex];
            }

            SuspendLayout();
            bool origMulti = MultiSelect;
            MultiSelect = false;
            // Making the target the top item scrolls it to the top of the view.
            TopItem = item;
            item.Focused = true;
            item.Selected = true;
            MultiSelect = origMulti;
            ResumeLayout();
        }

        private int GetPageSize()
        {
            // Rows that fit below the top row's Y offset, minus one. For example, height 400, Y 20
            // and row height 19 give 380/19 = 20, so the page is 19.
            return ((Size.Height - TopItem.Position.Y) / TopItem.Bounds.Height) - 1;
        }
    }
}
