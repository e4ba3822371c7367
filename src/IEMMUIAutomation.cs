/*
 * Lets other programs drive, through COM, the actions of the ribbon, toolbar and right-click menu.
 * As a dual interface it serves both vtable and IDispatch callers, so members keep their order and
 * the Guid stays fixed.
 */
using System.Runtime.InteropServices;

namespace teldeRa
{
    /// <summary>
    /// The COM interface of EMMUIAutomation: the ribbon and toolbar actions other programs can run.
    /// SetMyThisAddin is not part of it; the add-in calls it itself.
    /// </summary>
    [ComVisible(true)]
    [Guid("5B6C2E0D-3F8A-4C21-9E57-0B4F6A1D2C93")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IEMMUIAutomation
    {
        void ConnectHost();

        string ShowFilingDetails();

        void ChangeDaldaTiaView();

        void ShowHideEMToolbar();

        void ShowAbout();

        void ShowHelp();

        void ShowDaldaTiaWork();

        void ShowSaveAttachmentsInEMToolbar();

        string GetAttachments();

        void SelectAllAttachments();

        void SaveAttachmentNewDocument(string attachmentName);

        void SaveAttachmentNewVersion(string attachmentName);

        void ShowBrowseAndFile();

        /// <summary>
        /// The ribbon and the right-click menu each have one member that shows the browse dialog
        /// and one that files with a given moniker.
        /// </summary>
        void Ribbon_ShowBrowseAndFile();

        void Ribbon_FileSelectedEmailsUsingRibbon(string sMoniker);

        void RightClick_ShowBrowseAndFile();

        void RightClick_FileSelectedEmails(string sMoniker);

        void QuickFile();

        /// <summary>
        /// Returns a bool so the COM caller learns the outcome, unlike FileSelectedEmailToFolder,
        /// which takes the same kind of id and returns nothing.
        /// </summary>
        bool SetFilingLocation(string destinationFolderId);

        string GetRecentFilingLocations();

        string GetSuggestedFilingLocations();

        void FileSelectedEmailToFolder(string destinationFolderId);

        void InsertDaldaTiaAttachment();

        void UnDockDaldaTiaWork();

        void DockDaldaTiaWork();

        bool IsWorkPaneDocked();

        /// <summary>
        /// The attachment ids arrive as an object array, which COM marshals as a SAFEARRAY of
        /// VARIANTs.
        /// </summary>
        void AttachDaldatiaItems(object[] attachmentIds, string sAttachOption);

        void CreateLinkFolder(string entryID);

        void RemoveLinkFolder(string entryID);

        void ViewLinkFolder(string entryID);

        void OnGoToLinkedFolder(string entryID);

        string GetWorkPaneURL();

        void OnCopyFolder(string sFolderEntryID);

        void OnMoveFolder(string sFolderEntryID);

        /// <summary>
        /// The explorer and inspector variants take the same query, database and language strings.
        /// </summary>
        void DoExplorerWorkspaceSearch(string sQuery, string sDatabase, string sLanguage);

        void DoInspectorWorkspaceSearch(string sQuery, string sDatabase, string sLanguage);

        void RunInboxAndSentItemsFiler();

        void RunOfflineRequests();

        void RunMappedFolderProcess(string sFolderEntryID);

        void OnEditLinkedFolder(string sFolderEntryID);

        void ShowSearchResultsDialog();

        void ShowFilingErrors();

        string GetFilingLocationsXml(object oSelection);

        void OnFolderRetryFiling(string sFolderEntryID);

        void SetMessageClass(string sMessageClass);

        bool FileToChecked();

        string GetHighlightedSuggestion();

        int WorkPaneState();

        void SetFileToCheckState(bool bChecked);
    }
}
