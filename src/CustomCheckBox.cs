using System;
using System.Windows.Forms;

namespace teldeRa
{
    class CustomCheckBox : CheckBox
    {
        protected override void OnGotFocus(EventArgs e)
        {
            // Focus is mapped onto the enter and hover events so keyboard focus gets the same
            // highlight as the mouse.
            base.OnGotFocus(e); //to raise native event.

            OnEnter(e);
            OnMouseEnter(e);
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e); //to raise native event.

            OnLeave(e);
            base.OnMouseLeave(e);
        }

        /// <summary>
        /// Keeps the hover look while the box has focus; losing focus raises the leave event
        /// directly through the base class.
        /// </summary>
        protected override void OnMouseLeave(EventArgs eventargs)
        {
            //to not raise MouseLeave event if check box has focus.
            if (!Focused)
            {
                base.OnMouseLeave(eventargs);
            }
        }
    }
}
