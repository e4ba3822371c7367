using System;
using System.Collections.Generic;

namespace teldeRa
{
    /// <summary>
    /// The filing toolbar as the custom plug-in actions see it.
    /// </summary>
    public interface IFilingOptionsInternal
    {
        ControlContext Context { get; }

        List<daldaTia.Work.Tools.IWFilingLocation> GetSuggestions();

        daldaTia.Work.Tools.IWFilingLocation GetSelectedLocation();

        daldaTia.Work.Tools.IWFilingOptions GetSelectedFilingOptions();

        IntPtr ParentWindow { get; }

        bool IsUnsentMessage { get; }

        void ProcessAction(daldaTia.Work.Tools.IOutlookActionResponse response);
    }
}
