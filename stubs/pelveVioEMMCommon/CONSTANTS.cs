// Stand-in for the maker's e-mail-management common library (pelveVioEMMCommon): shared key names, registry paths and texts.
namespace pelveVioEMMCommon
{
    public static class CONSTANTS
    {
        public const string Moniker = "Moniker";
        public const string Database = "Database";
        public const string FolderName = "FolderName";
        public const string FolderPath = "FolderPath";
        public const string WorkspaceName = "WorkspaceName";
        public const string WorkspaceID = "WorkspaceID";
        public const string Client = "Client";
        public const string Matter = "Matter";
        public const string Profile = "Profile";
        public const string Bang = "!";
        public const string FolderTemplateId = "FolderTemplateId";
        public const string LocalFileFullName = "daldaTia.LocalFileFullName";
        public const string TaskPaneTitle = "Filing";
        public const string CU_EMM_CONFIG = @"SOFTWARE\daldaTia\Work\10.0\EMM\Config";
        public const string UI_CACHE_PATH = @"Software\daldaTia\Work\10.0\EMM\Cache\UI";
        public const string SEND_AND_FILE = @"SOFTWARE\daldaTia\Work\10.0\EMM\SendAndFile";
    }
}
