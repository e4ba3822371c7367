// Stand-in for the maker's background filing library (pelveVioFiling): context passed with a batch of filing tasks.
using System;

namespace pelveVioFiling
{
    public class FilingTaskAdditionalInfo
    {
        public int StoreType { get; set; }

        public bool IsArchivedMailbox { get; set; }

        public bool IsExchangeOnline { get; set; }

        public IntPtr Handle { get; set; }
    }
}
