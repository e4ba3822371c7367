// Stand-in for the maker's object-model contract library (daldaTia.IWInterfaces): enumerations.
namespace daldaTia.IWInterfaces
{
    public static class iwlEnums
    {
        /// <summary>
        /// What a linked folder does with mail once it is filed: leave it in Outlook or move it.
        /// </summary>
        public enum ILK_FILING_OPTIONS : uint
        {
            ILK_LEAVE = 1,
            ILK_MOVE = 2
        }
    }

    public enum WSTypes
    {
        None = 0,
        wsTypeWorkspace = 1,
        WST_WORKSPACE = wsTypeWorkspace,
        WS_WORKSPACE = wsTypeWorkspace,
        WSTYPE_WORKSPACE = wsTypeWorkspace,
        wsTypeFolder = 2,
        WST_FOLDER = wsTypeFolder,
        WS_FOLDER = wsTypeFolder,
        OT_FOLDER = wsTypeFolder,
        Folder = wsTypeFolder,
        wsTypeSimpleFolder = 3,
        WST_FLDRSHURL = wsTypeSimpleFolder,
        WST_SEARCH_FOLDER = 4,
        WST_TAB_FOLDER = 5,
        WSTYPE_DOCUMENT = 6,
        MAIL = 7
    }

    public enum WSAccessRights
    {
        None = 0,
        wsarNoAccess = None,
        wsarReadOnly = 1,
        wsSearch = 2,
        wsWrite = 3,
        WS_READWRITE = wsWrite,
        WS_OWNER = 4
    }

    public enum WSProfileAttributeID
    {
        Database = 0,
        Description = 3,
        Name = 4,
        Author = 5,
        Operator = 6,
        WS_AttributeId_DocClass = 8,
        WSProfileAttrID_Class = WS_AttributeId_DocClass,
        WS_AttributeId_DocSubclass = 9,
        WSProfileAttrID_SubClass = WS_AttributeId_DocSubclass,
        DocModified = 10,
        WSProfileAttributeID_DocRevisionDate = DocModified,
        ATTR_ID_VERSION_LASTEDITED_DATETIME = DocModified,
        WS_INDICES_MODIFY_DATE = DocModified,
        DocCreated = 11,
        WSProfileAttributeID_DocCreationDate = DocCreated,
        ATTR_ID_DOCCREATIONDATETIME = DocCreated,
        WS_INDICES_CREATION_DATE = DocCreated,
        Security = 17,
        wspidComment = 24,
        Custom1 = 25,
        Custom2 = 26,
        Custom3 = 27,
        Custom4 = 28,
        Custom5 = 29,
        Custom6 = 30,
        Custom7 = 31,
        Custom8 = 32,
        Custom9 = 33,
        Custom10 = 34,
        Custom11 = 35,
        Custom12 = 36,
        Custom13 = 37,
        Custom14 = 38,
        Custom15 = 39,
        Custom16 = 40,
        Custom17 = 41,
        Custom18 = 42,
        Custom19 = 43,
        Custom20 = 44,
        Custom21 = 45,
        Custom22 = 46,
        Custom23 = 47,
        Custom24 = 48,
        Custom25 = 49,
        Custom26 = 50,
        Custom27 = 51,
        Custom28 = 52,
        Custom29 = 53,
        Custom30 = 54,
        DocParent = 200,
        LastUsed,
        WSProfileAttributeID_DocAccessDate = LastUsed,
        ATTR_ID_LAST_ACCESSED_DATETIME = LastUsed,
        CheckoutDate,
        WSProfileAttributeID_DocAuthorDate,
        ATTR_ID_VERSION_CREATE_DATETIME,
        WS_INDICES_CREATION_TIME,
        WS_INDICES_MODIFY_TIME,
        wspidSender,
        wspidTo
    }

    public enum WCustomAttributType
    {
        WCUST1 = 1,
        WCUST2,
        WCUST3,
        WCUST4,
        WCUST5,
        WCUST6,
        WCUST7,
        WCUST8,
        WCUST9,
        WCUST10,
        WCUST11,
        WCUST12,
        WCUST13,
        WCUST14,
        WCUST15,
        WCUST16,
        WCUST17,
        WCUST18,
        WCUST19,
        WCUST20,
        WCUST21,
        WCUST22,
        WCUST23,
        WCUST24,
        WCUST25,
        WCUST26,
        WCUST27,
        WCUST28,
        WCUST29,
        WCUST30
    }

    public enum WCaptionID
    {
        wcidCustom1 = 1,
        wcidCustom2,
        wcidCustom3,
        wcidCustom4,
        wcidCustom5,
        wcidCustom6,
        wcidCustom7,
        wcidCustom8,
        wcidCustom9,
        wcidCustom10,
        wcidCustom11,
        wcidCustom12,
        wcidCustom13,
        wcidCustom14,
        wcidCustom15,
        wcidCustom16,
        wcidCustom17,
        wcidCustom18,
        wcidCustom19,
        wcidCustom20,
        wcidCustom21,
        wcidCustom22,
        wcidCustom23,
        wcidCustom24,
        wcidCustom25,
        wcidCustom26,
        wcidCustom27,
        wcidCustom28,
        wcidCustom29,
        wcidCustom30
    }

    public enum WWorkspaceSearchAttributeID
    {
        wsaDescription = 0,
        wsaPageSize,
        wsaLanguage,
        wsaName,
        wsaCustom1 = 101,
        wsaCustom2,
        wsaCustom3,
        wsaCustom4,
        wsaCustom5,
        wsaCustom6,
        wsaCustom7,
        wsaCustom8,
        wsaCustom9,
        wsaCustom10,
        wsaCustom11,
        wsaCustom12,
        wsaCustom13,
        wsaCustom14,
        wsaCustom15,
        wsaCustom16,
        wsaCustom17,
        wsaCustom18,
        wsaCustom19,
        wsaCustom20,
        wsaCustom21,
        wsaCustom22,
        wsaCustom23,
        wsaCustom24,
        wsaCustom25,
        wsaCustom26,
        wsaCustom27,
        wsaCustom28,
        wsaCustom29,
        wsaCustom30
    }

    public enum WFolderSearchAttributeID
    {
        fsaName = 0,
        fsaPageSize
    }

    public enum WEMOperation
    {
        WEMOperation_None = 0,
        WEMOperation_MarkedFolderIsDirty
    }

    public enum IWEnumConnectionMode
    {
        WC_Disconnected = 0,
        IW_CM_OFFLINE = WC_Disconnected,
        WC_Connected = 1,
        IW_CM_ONLINE = WC_Connected,
        CONNECTION_MODE_ONLINE = WC_Connected
    }

    public enum IWEnumBrowseObjectType
    {
        BE_FOLDER = 0,
        BE_WORKSPACE,
        BE_DOCUMENT
    }

    public enum EBrowserPreloaderTypes
    {
        None = 0,
        WorkPane = 1,
        PreloadingWorkPane = WorkPane,
        TrackerPane = 2,
        PreloadTrackerPaneOnly = TrackerPane,
        eBoth = WorkPane | TrackerPane,
        PreloadWorkPaneAndTrackerPane = eBoth
    }

    public enum EnumCheckpointEnabledFeature
    {
        eCF_WORKSPACE_SEARCH_APPEAR_RANK = 1,
        eCF_WORKSPACE_SEARCH_TREE_VIEW_EXPAND
    }
}

namespace daldaTia.IWInterfaces.Enumerations
{
    internal static class NamespaceMarker
    {
    }
}
