using Com.daldaTia.WorkOfficeAddIn;
using daldaTia.IWInterfaces;
using pelveVioEMMCommon;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace teldeRa
{
    /// <summary>
    /// Helper class to wrap <see cref="IEmmToolbarAccessor"/> over <see cref="EmmComposeCtrl"/>
    /// </summary>
    public class EmmTaskPaneWrapper : IFilingOptionsInternal
    {
        /// <summary>
        /// Constructor for the wrapper
        /// </summary>
        /// <param name="control">An implementation of <see cref="IEmmToolbarAccessor"/></param>
        public EmmTaskPaneWrapper(IEmmToolbarAccessor control)
        {
            m_oControl = control;
        }

        /// <summary>
        /// Get the parent window
        /// </summary>
        public IntPtr ParentWindow
        {
            get
            {
                return m_oControl.GetParentWindow();
            }
        }

        /// <summary>
        /// Get the selected filing location
        /// </summary>
        /// <returns>The selected filing location from the toolbar</returns>
        public daldaTia.Work.Tools.IWFilingLocation GetSelectedLocation()
        {
            // The offline tag selection wins over the online location; only the first tag or the
            // primary folder is used.
            var location = m_oControl?.GetSelectedFilingLocationsOnline();
            var tags = m_oControl?.GetSelectedFilingLocationsOffline();
            if (tags != null && tags.Count > 0 && tags[0] != null)
            {
                return new WFilingLocation(tags[0]);
            }
            if (location != null && !location.IsEmpty && location.PrimaryLocation?.Folder != null)
            {
                return new WFilingLocation(location.PrimaryLocation.Folder);
            }
            // Null means no location has been selected.
            return null;
        }

        /// <summary>
        /// Get the custom action suggestions
        /// </summary>
        /// <returns></returns>
        public List<daldaTia.Work.Tools.IWFilingLocation> GetSuggestions()
        {
            List<daldaTia.Work.Tools.IWFilingLocation> locations = new List<daldaTia.Work.Tools.IWFilingLocation>();
            var suggestions = m_oControl?.GetSuggestions();
            if (suggestions != null)
            {
                int count = 0;
                foreach (var location in suggestions)
                {
                    locations.Add(new WFilingLocation(location));
                    // Caps the list at the configured maximum; for example, a limit of 3 returns
                    // the first 3 suggestions.
                    if (++count >= ConfigFileReader.MaxSuggestedLocations)
                    {
                        break;
                    }
                }
            }
            return locations;
        }

        /// <summary>
        /// Get the Control Context
        /// </summary>
        public ControlContext Context
        {
            get
            {
                // With no control this defaults to Explorer, which matches the CustomActionMenu
                // fallback.
                return m_oControl?.GetControlContext() ?? ControlContext.Explorer;
            }
        }

        /// <summary>
        /// Get the filing options enabled from toolbar
        /// </summary>
        /// <returns>The filing options from the toolbar</returns>
        public daldaTia.Work.Tools.IWFilingOptions GetSelectedFilingOptions()
        {
            return new WFilingOptions()
            {
                Print = m_oControl?.Print ?? false,
                Delete = m_oControl?.Delete ?? false,
                Private = m_oControl?.Private ?? false,
                Rename = m_oControl?.Rename ?? false
            };
        }
        /// <summary>
        /// Process the custom action
        /// </summary>
        /// <param name="response">Response from the object model <see cref="daldaTia.Work.Tools.IOutlookActionResponse"/></param>
        public void ProcessAction(daldaTia.Work.Tools.IOutlookActionResponse response)
        {
            // Unlike the getters above, this does not check for null and assumes a control was
            // supplied.
            m_oControl.ProcessCustomAction(new WActionResponse(response));
        }

        public bool IsUnsentMessage
        {
            get
            {
                return m_oControl.IsUnsentMessage();
            }
        }

        /// <summary>
        /// The loose coupled implementation of <see cref="IEmmToolbarAccessor"/> interface over <see cref="EmmComposeCtrl"/>
        /// </summary>
        private readonly IEmmToolbarAccessor m_oControl;
    }
}
