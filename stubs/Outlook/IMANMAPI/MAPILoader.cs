// Stand-in for the maker's loader of the extended-MAPI wrapper objects (daldaTia.iwObjects.MAPILoader).
using Interop.IMANMAPI;

namespace daldaTia.iwObjects
{
    public static class MAPILoader
    {
        public static MAPIExMessage New_MAPIExMessage()
        {
            return new MAPIExMessage();
        }

        public static MAPIExStore New_MAPIExStore()
        {
            return new MAPIExStore();
        }

        public static MAPIExFolder New_MAPIExFolder()
        {
            return new MAPIExFolder();
        }

        public static MAPIExCustomProps New_MAPIExCustomProps()
        {
            return new MAPIExCustomProps();
        }
    }
}
