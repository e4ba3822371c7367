using pelveVioEMMCommon;

namespace teldeRa
{
    /// <summary>
    /// Process-wide holders: the add-in object, the suggestion database and the automation add-in
    /// object. ThisAddIn sets the first when it is created.
    /// </summary>
    public static class Globals
    {
        public static ThisAddIn ThisAddIn { get; internal set; }

        public static iwovEFSWrapper SuggestionDB { get; set; }

        public static MyThisAddIn MyThisAddIn { get; set; }
    }
}
