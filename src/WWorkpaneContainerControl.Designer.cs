using System.Windows.Forms;
using daldaTia.Common.Properties;

namespace teldeRa    
{
    public partial class WWorkPaneContainerControl : UserControl
    {
        private iwForms.IWWorkPaneUserControl m_oControl;

        //Constructor.
        public WWorkPaneContainerControl()
        {
            InitializeComponent();
            
            Dock = System.Windows.Forms.DockStyle.Fill;

            //For logging specific
            this.Name = "browserContainerControl";
        }

        //Add Searchs controls to the container
        public void AddControl(iwForms.IWWorkPaneUserControl oControl)
        {
            Control ctrl = oControl as Control;
        
            if (ctrl != null)
            {
                m_oControl = oControl;

                Controls.Add(ctrl);
            }
        }
    
        //Remove Searchs controls from the container
        public void RemoveControl()
        {
            Control ctrl = m_oControl as Control;
        
            if (ctrl != null)
            {
                Controls.Remove(ctrl);
            }
        
            //Set to null
            m_oControl = null;
        }

        //Get Searchs controls from the container
        public virtual iwForms.IWWorkPaneUserControl GetBrowser()
        {
            return m_oControl;
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();
            // 
            // WWorkPaneContainerControl
            // 
            Name = "WWorkPaneContainerControl";
            Size = new System.Drawing.Size(237, 211);
            AccessibleName = LocalizableResources.labelFilingTaskPane;
            ResumeLayout(false);

        }

        #endregion
    }
}
