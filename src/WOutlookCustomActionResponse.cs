/*
 * Gives each response a fresh set of filing results: no destination IDs, an empty WFilingProfile
 * and WFilingOptions with every flag false. Callers fill these in place, since the properties have
 * no setters.
 */
using daldaTia.Work.Tools;
using System.Collections.Generic;

namespace teldeRa
{
    public class WOutlookCustomActionResponse : IOutlookActionResponse
    {
        public bool Cancel { get; set; }

        public List<string> FilingDestinationIDs { get; } = new List<string>();

        public IWFilingProfile FilingProfile { get; } = new WFilingProfile();

        public IWFilingOptions FilingOptions { get; } = new WFilingOptions();       
    }

    public class WFilingOptions : IWFilingOptions
    {
        public bool Print { get; set; }

        public bool Delete { get; set; }

        public bool Private { get; set; }

        public bool Rename { get; set; }
    }
}
