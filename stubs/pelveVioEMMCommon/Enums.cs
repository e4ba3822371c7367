// Stand-in for the maker's e-mail-management common library (pelveVioEMMCommon): enumerations of the filing UI and database.
namespace pelveVioEMMCommon
{
    public enum DatabaseType
    {
        SuggestionDB
    }

    public enum FilingDialogControlState
    {
        ENABLED,
        DISABLED,
        HIDDEN
    }

    public enum FilingOptions
    {
        eFilingOptionOriginalDelete = 0x1,
        eFilingOptionMarkPrivate = 0x2,
        eFilingOptionOneCopyPerFolder = 0x4,
        eFilingOptionRequestApproval = 0x8,
        eFilingOptionDocket = 0x10,
        eFilingOptionCreateTask = 0x20,
        eFilingOptionRenameFileNames = 0x40
    }

    public enum FilingToolBarFilingOptions
    {
        ShouldDeleteMask = 0x1,
        IsPrivateMask = 0x2,
        ShouldPrintMask = 0x4,
        ShouldOpenForApproveMask = 0x8,
        ShouldDocketMask = 0x10
    }

    public enum IconsBitmapIndex
    {
        Database,
        Workspace,
        Folder,
        SearchFolder,
        TabFolder,
        Shortcut,
        Document
    }

    public enum ListViewCheckBoxIndex
    {
        UN_CHECKED
    }

    public enum ListViewImageIndex
    {
        SELECTED_LOCATION_IMAGE_INDEX
    }

    public enum LocationsSelectedFrom
    {
        NOT_SET,
        None,
        NotSelectedOne,
        MatchSuggestion,
        LoveSuggestion,
        Suggestions,
        SuggestedList,
        RecentOrPinned,
        RecentLocation,
        Recents,
        SearchResults,
        NewWorkspace,
        ExistingWorkSpace,
        NewLocation,
        BrowsePath,
        Browsed,
        MembersShip,
        Library,
        ExpandButton
    }
}
