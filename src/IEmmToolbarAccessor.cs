using System;
using System.Collections;
using System.Collections.Generic;
using pelveVioEMMCommon;

namespace teldeRa
{
    /// <summary>
    /// What the custom plug-in actions may read from and do with a filing toolbar.
    /// </summary>
    public interface IEmmToolbarAccessor
    {
        IntPtr GetParentWindow();

        void ProcessCustomAction(WActionResponse response);

        bool IsUnsentMessage();

        ControlContext GetControlContext();

        FilingLocations GetSelectedFilingLocationsOnline();

        List<TagItems> GetSelectedFilingLocationsOffline();

        IEnumerable<Hashtable> GetSuggestions();

        bool Print { get; }

        bool Delete { get; }

        bool Private { get; }

        bool Rename { get; }
    }
}
