// Stand-in for the maker's object library (daldaTia.iwObjects): base of resizable forms that size themselves on load.
using System;
using System.Windows.Forms;

namespace daldaTia.iwObjects
{
    public class BaseResizableForm : Form
    {
        public BaseResizableForm()
        {
            FormBorderStyle = FormBorderStyle.Sizable;
        }

        protected string FormName
        {
            get { return Name; }
            set { Name = value; }
        }

        protected virtual void SetDefaultFormSize()
        {
        }

        protected override void OnLoad(EventArgs e)
        {
            SetDefaultFormSize();
            base.OnLoad(e);
        }
    }
}
