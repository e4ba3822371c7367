// Stand-in for the maker's object-model contract library (daldaTia.IWInterfaces): server and REST client contracts.
using System;
using System.Collections.Generic;

namespace daldaTia.IWInterfaces
{
    public interface IWConnector
    {
        string Url { get; }
    }

    public interface IWDaldaTiaServer : IWConnector
    {
        string RestHostUrl { get; }
        string WebUrlPrefix { get; }
        string CustomerID { get; }
        string LoginUserID { get; }
        IWUser LoginUser { get; }
        string Token { get; }
        IEnumerable<string> Databases { get; }
        bool Connected { get; }
        bool IsReachable { get; }
        IWEnumConnectionMode IsConnected { get; }
        void AutoLogin(out int code, out string message);
        void AutoLogin(out int code, out string message, bool showUI);
        IWSysConfig GetSysConfig();
        IWSysConfig SysConfigurations { get; }
        IWCaptions Captions { get; }
        IWRestAgency RestAgency { get; }
        IiClientV2 RestService { get; }
    }

    public interface IWSysConfig
    {
        object ValueByName(string name);
    }

    public interface IWCaptions
    {
        string GetLabelByID(WCaptionID id, string database);
    }

    public interface IWRestAgency
    {
        IWRestSettingAgent SettingAgent { get; }
        IWRestUserAgent UserAgent { get; }
        IWRestAnalyticsAgent AnalyticsAgent { get; }
        IWRestFolderAgent FolderAgent { get; }
    }

    public interface IWRestUserAgent
    {
        IWUser GetLoginUser();
    }

    public interface IWRestFolderAgent
    {
        IWFolder GetFolder(string database, string id);
        bool CanAddCustomFolders(string database, string id, bool flexibleFolders);
    }

    public interface IWRestAnalyticsAgent
    {
        bool Track(string eventId, IDictionary<string, object> properties);
    }

    public interface IWRestSettingAgent
    {
        IWAppFeature GetAppFeature();
        IWAppAuthInfo GetAppAuthInfo(string app, string companyIdKey, string domainKey);
    }

    public interface IWAppFeature
    {
        bool AppAuthInfo { get; }
        bool AppAuthInfoV2 { get; }
    }

    public interface IWAppAuthInfo
    {
        string Jwt { get; }
        IWAppAuthSettings Settings { get; }
    }

    public interface IWAppAuthSettings
    {
        string Domain { get; }
    }

    public interface IiClientV2
    {
        string ServerUrl { get; }
        string RestUrl { get; }
        string RestHostUrl { get; }
        string Token { get; }
        string CustomerID { get; }
        string UserID { get; }
        IWUser LoginUser { get; }
        IEnumerable<string> Databases { get; }
        int LastHttpStatusCode { get; }
        bool TokenExpired();

        int GetFolder(IWObject obj, out IWFolder folder, ref string error);
        int GetWorkspace(IWObject obj, out IWWorkspace workspace, ref string error);
        void GetDmsFolder(IWObject obj, string callerId, out IWFolder folder, ref string error);
        void GetFolderPath(IWObject obj, out string folderPath, ref string error);
        void GetFolderNameValuePairs(IWObject obj, out Dictionary<string, string> nameValuePairs, ref string error);
        void GetFolderChildren(IWObject obj, int maxCount, out IWObjects children, ref string error);
        void GetFolderChildren(IWObject obj, int maxCount, out IWObjects children, ref string error, bool foldersOnly);
        int GetWorkspaceChildren(IWObject obj, int maxCount, out IWObjects children, ref string error);
        void CreateSubFolder(IWObject parent, daldaTia.iwObjects.WFolderProfile profile, ref string subFolderId, ref string error);

        void WorkspaceSearch(IWWorkspaceSearchParameters parameters, string databases, out IWObjects results, out int totalCount, ref string error);
        void FolderSearch(daldaTia.iwObjects.WFolderSearchParameters parameters, string database, out IWObjects results, out int totalCount, ref string error);
        int SearchCustomTableEntries(WCustomAttributType field, int maxCount, int start, string searchValue, bool prefixMatch, string database,
            out IWCustomAttributes customAttributes, out int totalCount, ref string error);
        int SearchChildCustomTableEntries(WCustomAttributType field, string parentValue, int maxCount, int start, string searchValue, bool prefixMatch, string database,
            out IWCustomAttributes customAttributes, out int totalCount, ref string error);
        int SearchChildCustomTableEntries(WCustomAttributType field, string parentValue, int maxCount, int start, string searchValue, bool prefixMatch, string database,
            out IWCustomAttributes customAttributes, out int totalCount, ref string error, bool includeDisabled);

        void SearchUserBySmtpAddress(string database, string smtpAddress, out List<IWUser> users, ref string error);

        void InsertFilingFolder(string database, ref IWFilingFolder filingFolder, ref string error);
        void DeleteFilingFolder(string database, int sid, ref string error);
        void GetFilingFolders(string database, string userId, out IWObjects filingFolders, ref string error);
        void EmailFilingRequest(IWObjects requests, string database, ref string response);
    }
}
