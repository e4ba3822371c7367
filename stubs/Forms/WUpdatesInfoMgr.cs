// Stand-in for the maker's forms library (iwForms): base of the manager that shows and removes the updates-info task pane.
using System;
using System.Windows.Forms;
using Microsoft.Office.Tools;
using daldaTia.IWInterfaces;

namespace iwForms
{
    public abstract class WUpdatesInfoMgr : IDisposable
    {
        protected IWUpdatesInfoControl _infoBar;

        protected bool _bExperimentFeaturesEnabled;

        private bool m_disposed;

        protected abstract IWUpdatesInfoControl GetControl(CustomTaskPane taskPane);

        protected abstract CustomTaskPane GetCustomTaskPane();

        protected abstract object AddCustomTaskPane();

        protected abstract void RemoveCutomTaskPane();

        public void Dispose()
        {
            if (m_disposed)
                return;
            m_disposed = true;
            RemoveCutomTaskPane();
            (_infoBar as Control)?.Dispose();
            _infoBar = null;
        }
    }
}
