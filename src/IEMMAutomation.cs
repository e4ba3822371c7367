/*
 * Exposes the automation object's filing calls to COM. Because the interface is dual, clients can
 * bind early through the vtable or late through IDispatch, so member order and the fixed Guid must
 * stay as they are for clients already built against it.
 */
using System.Runtime.InteropServices;

namespace teldeRa
{
    /// <summary>
    /// The COM interface of EMMAutomation: suggestions, filing options and the filing dialog.
    /// </summary>
    [ComVisible(true)]
    [Guid("3E1A7C55-9B0D-4E6F-A2C8-71D4B5E0F926")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IEMMAutomation
    {
        string GetHighlightedSuggestion();

        void ignore_user_email_for_suggestions(string emailAddress);

        string GetRecentLocations();

        string GetSuggestedLocations();

        string GetSuggestedLocationsForCurrentMessageWindow();

        bool Private { get; set; }

        bool Delete { get; set; }

        bool Print { get; set; }

        bool Rename { get; set; }

        void File(object destination);

        string Properties();

        void ClearSuggestions();

        void SetFilingOptions(bool delete, bool print, bool fileAsPrivate, bool custom, bool docket, bool bRename);

        /// <summary>
        /// The ref parameters let a COM caller receive all six options in one call, in the same
        /// order SetFilingOptions takes them.
        /// </summary>
        void GetFilingOptions(ref bool delete, ref bool print, ref bool fileAsPrivate, ref bool custom, ref bool docket, ref bool Rename);

        void SendFile();

        /// <summary>
        /// Object arrays reach COM as SAFEARRAYs of VARIANTs, so script clients can pass their own
        /// arrays.
        /// </summary>
        void SendFileWithDestinationMultiple(object[] destinations);

        void DeleteSelectedLocations(object[] locations);

        void SendFileWithDestination(object destination);

        void SendOnly();

        void Cancel();

        void Browse();

        string RunWorkspaceSearch(string workspaceName, string selectedDatabase);

        bool IsSearchRunning();

        string GetResultList();

        string GetResultsTable();

        string RunFolderSearch(string folderName, string selectedDatabase);

        string GetRecentLocationsEx();

        string GetSuggestedLocationsEx();

        /// <summary>
        /// Columns are addressed by attribute id when added, and by position when removed or moved.
        /// </summary>
        void AddColumn(int attributeID);

        void RemoveColumn(int index);

        void MoveColumn(int originalIndex, int newIndex);

        bool AddToFilingSuggestions(object[] destinations, bool bPrivate, object[] sMailEntryIDs);

        int GetButtonState(string id);
    }
}
