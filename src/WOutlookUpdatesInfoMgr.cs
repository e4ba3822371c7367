/*
 * Outlook variant of the updates info manager that adds, finds and removes the task pane
 * announcing installed updates. GetControl creates one info control lazily and keeps it in
 * _infoBar. AddCustomTaskPane puts that control into the task pane collection, titled with
 * localized text and bound to the current explorer. GetCustomTaskPane finds the pane again by its
 * control, and RemoveCutomTaskPane removes it and drops the cached control. When experiment
 * features are enabled, the title gets a leading run of spaces and the pane's icon gets a wider
 * left margin.
 */
namespace teldeRa
{
    using System.Resources;
    using System.Runtime.CompilerServices;
    using Com.daldaTia.iwAddinExtension;
    using Com.daldaTia.WorkOfficeAddIn;
    using daldaTia.Common.Properties;
    using daldaTia.IWInterfaces;
    using Microsoft.Office.Tools;
    using Microsoft.Office.Interop.Outlook;
    using System.Windows.Forms;
    using Timer = System.Windows.Forms.Timer;
    using iwForms;

    public class WOutlookUpdatesInfoMgr : WUpdatesInfoMgr
    {
        /// <summary>
        /// Lets subclasses derive without setting the experiment flag here.
        /// </summary>
        protected WOutlookUpdatesInfoMgr()
        {
        }

        private WOutlookUpdatesInfoMgr(bool experimentFeaturesEnabled)
        {
            _bExperimentFeaturesEnabled = experimentFeaturesEnabled;
        }

        /// <summary>
        /// Both constructors are non-public, so code outside the hierarchy must build instances
        /// through this factory.
        /// </summary>
        public static WOutlookUpdatesInfoMgr CreateInstance(bool experimentFeaturesEnabled)
        {
            return new WOutlookUpdatesInfoMgr(experimentFeaturesEnabled);
        }

        /// <summary>
        /// Simple default implementation to create IWUpdatesInfoControl object
        /// </summary>
        /// <param name="taskPane"></param>
        /// <returns></returns>
        protected override IWUpdatesInfoControl GetControl(CustomTaskPane taskPane)
        {
            // The taskPane argument is ignored. The control is created once and reused until
            // RemoveCutomTaskPane clears _infoBar.
            return _infoBar ?? (_infoBar = WUpdatesInfoControl.CreateInstance());
        }

        /// <summary>
        /// Finds the task pane that hosts the IWUpdatesInfoControl object
        /// </summary>
        /// <returns></returns>
        protected override CustomTaskPane GetCustomTaskPane()
        {
            // The collection comes back as object and is cast here, so an override of
            // GetCustomTaskPaneCollection must return a CustomTaskPaneCollection.
            foreach (CustomTaskPane taskPane in (CustomTaskPaneCollection)GetCustomTaskPaneCollection())
            {
                // A pane matches only if its control has exactly one child and is itself an
                // IWUpdatesInfoControl. The first match wins, and null means no such pane exists.
                if (taskPane.Control.Controls.Count == 1)
                {
                    if (taskPane.Control is IWUpdatesInfoControl)
                    {
                        return taskPane;
                    }
                }
            }

            return null;
        }

        protected override object AddCustomTaskPane()
        {
            // With no current explorer wrapper this is null, and null is passed to Add as the
            // window.
            object activeExplorer = ActiveExplorers.CurrentExplorerWrapper?.Explorer;

            // Passing null is harmless because GetControl ignores its argument; an existing cached
            // control is reused.
            var ctrl = GetControl(null).AsControl();
            CustomTaskPane taskPane = ((CustomTaskPaneCollection)GetCustomTaskPaneCollection()).Add(ctrl, PreviewPlaceWhiteSpace(_bExperimentFeaturesEnabled) + LocalizableResources.UPDATES_INSTALLED, activeExplorer);

            SetTaskPaneLayout(taskPane, _bExperimentFeaturesEnabled);

            return taskPane;
        }

        protected override void RemoveCutomTaskPane()
        {
            CustomTaskPaneCollection collection = (CustomTaskPaneCollection)GetCustomTaskPaneCollection();
            CustomTaskPane taskPane = GetCustomTaskPane();
            if (taskPane != null)
            {
                // Clearing the cache after removal makes the next add create a fresh control. If
                // no pane was found, the cached control is kept.
                collection.Remove(taskPane);
                _infoBar = null;
            }
        }

        /// <summary>
        /// Virtual so a subclass can supply another collection object.
        /// </summary>
        protected virtual object GetCustomTaskPaneCollection()
        {
            return CustomTaskPanes.Instance;
        }

        private static void SetTaskPaneLayout(CustomTaskPane taskPane, bool bExperimentFeaturesEnabled)
        {
            if (!bExperimentFeaturesEnabled)
            {
                return;
            }

            if (taskPane == null)
            {
                return;
            }

            // Each check returns quietly when the expected panel or picture box is absent, leaving
            // the pane's layout unchanged.
            var containerPanel = taskPane.Control.Controls[0] as TableLayoutPanel;
            if (containerPanel == null)
            {
                return;
            }

            var pictureBox = containerPanel.Controls[0] as PictureBox;
            if (pictureBox == null)
            {
                return;
            }

            // For example, if GetScaleFactor returns 120, scalingFactor is 1.25 and the extra
            // margin is (int)55.0 = 55 pixels. At 144 it becomes 66 pixels, and the int cast
            // truncates any fraction.
            double scalingFactor = iwForms.Utils.GetScaleFactor() / 96d;

            int taskPaneIconLeftMarginInPixels = (int)(44d * scalingFactor);

            // The extra space is added to the existing left margin; top, right and bottom stay as
            // they were.
            pictureBox.Margin = new Padding(
                pictureBox.Margin.Left + taskPaneIconLeftMarginInPixels,
                pictureBox.Margin.Top,
                pictureBox.Margin.Right,
                pictureBox.Margin.Bottom);
        }

        /// <summary>
        /// With the flag off the title has no prefix; with it on, a fixed run of spaces is put
        /// before the localized title.
        /// </summary>
        private static string PreviewPlaceWhiteSpace(bool bPreviewPlaceVisible)
        {
            if (!bPreviewPlaceVisible)
            {
                return "";
            }

            return "              ";
        }
    }
}
