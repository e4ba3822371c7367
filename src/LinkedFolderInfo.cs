/*
 * Carries filing settings as plain mutable properties with no logic; FilingProcess starts at 1 and
 * the flags start false.
 */
namespace teldeRa
{
    using daldaTia.iwObjects;

    public class LinkedFolderInfo
    {
        public bool FileAsPrivate
        {
            get;
            set;
        }

        public bool DeleteAfterFiling
        {
            get;
            set;
        }

        public int FilingProcess
        {
            get;
            set;
        } = 1;

        public bool EditMode
        {
            get;
            set;
        }

        public bool DestinationFolderChanged
        {
            get; set;
        }
    }
}
