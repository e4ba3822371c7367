using System;
using Microsoft.Office.Tools;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace teldeRa
{
    /// <summary>
    /// The add-in object the host loads. As VSTO does, the host first asks for the ribbon and the
    /// automation object, then calls Startup; Shutdown ends the add-in. Startup creates both itself
    /// when the host did not ask for them, because the start-up work uses the ribbon.
    /// </summary>
    public class ThisAddIn
    {
        private RibbonExplorer m_ribbon;
        private MyThisAddIn m_automation;
        private bool m_bStarted;

        public ThisAddIn(Outlook.Application application, CustomTaskPaneCollection customTaskPanes)
        {
            Application = application;
            CustomTaskPanes = customTaskPanes;
            Globals.ThisAddIn = this;
        }

        public Outlook.Application Application { get; private set; }

        public CustomTaskPaneCollection CustomTaskPanes { get; private set; }

        public object CreateRibbonExtensibilityObject()
        {
            if (m_ribbon == null)
            {
                m_ribbon = new RibbonExplorer();
            }
            return m_ribbon;
        }

        /// <summary>
        /// The object other programs reach through the COM add-in's Object property. It holds the
        /// two automation objects, EMMAutomation and EMMUIAutomation.
        /// </summary>
        public object RequestComAddInAutomationService()
        {
            if (m_automation == null)
            {
                m_automation = new MyThisAddIn(this);
            }
            return m_automation;
        }

        public void Startup()
        {
            ThisAddIn_Startup(this, EventArgs.Empty);
        }

        public void Shutdown()
        {
            ThisAddIn_Shutdown(this, EventArgs.Empty);
        }

        private void ThisAddIn_Startup(object sender, EventArgs e)
        {
            if (m_bStarted)
                return;
            m_bStarted = true;

            CreateRibbonExtensibilityObject();
            RequestComAddInAutomationService();

            OutlookApplication.Initialize(Application);
            teldeRa.CustomTaskPanes.Initialize(CustomTaskPanes);
            StartupHandler.DoStartupWork(Application);
        }

        private void ThisAddIn_Shutdown(object sender, EventArgs e)
        {
            if (!m_bStarted)
                return;
            m_bStarted = false;

            ShutdownHandler.ApplicationShutdown();
            NotifyWindow.DestroyWindow();
        }
    }
}
