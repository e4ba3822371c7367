// Stand-in for the maker's server object model (daldaTia.iwObjects): the REST agency (settings, user, analytics, folder agents).
using System;
using System.Collections.Generic;
using daldaTia.IWInterfaces;
using FakeServer;

namespace daldaTia.iwObjects
{
    public class WRestAgency : IWRestAgency
    {
        private readonly WDaldaTiaServer m_server;

        public WRestAgency(WDaldaTiaServer server)
        {
            m_server = server;
            SettingAgent = new WRestSettingAgent(server);
            UserAgent = new WRestUserAgent(server);
            AnalyticsAgent = new WRestAnalyticsAgent();
            FolderAgent = new WRestFolderAgent(server);
        }

        public static WRestAgency CreateInstance(IiClientV2 client)
        {
            var server = (client as WClientServer)?.Server ?? (WServerMgr.Instance.PreferredServer as WDaldaTiaServer);
            return (WRestAgency)server.RestAgency;
        }

        public IWRestSettingAgent SettingAgent { get; }
        public IWRestUserAgent UserAgent { get; }
        public IWRestAnalyticsAgent AnalyticsAgent { get; }
        public IWRestFolderAgent FolderAgent { get; }
    }

    public class WRestFolderAgent : IWRestFolderAgent
    {
        private readonly WDaldaTiaServer m_server;

        public WRestFolderAgent(WDaldaTiaServer server)
        {
            m_server = server;
        }

        public IWFolder GetFolder(string database, string id)
        {
            if (!m_server.Connected) return null;
            return WObjectFactory.FromStore(ServerStore.Instance.GetFolder(database, id));
        }

        public bool CanAddCustomFolders(string database, string id, bool flexibleFolders)
        {
            var folder = GetFolder(database, id) as WFolder;
            if (folder == null) return false;
            bool canWrite = folder.EffectiveRights == WSAccessRights.wsWrite || folder.EffectiveRights == WSAccessRights.WS_OWNER;
            bool plainFolder = folder.Folder_Type != "tab" && folder.Folder_Type != "search";
            return canWrite && plainFolder && (flexibleFolders || !(folder is WWorkspace));
        }
    }

    public class WRestUserAgent : IWRestUserAgent
    {
        private readonly WDaldaTiaServer m_server;

        public WRestUserAgent(WDaldaTiaServer server)
        {
            m_server = server;
        }

        public IWUser GetLoginUser()
        {
            return m_server.LoginUser;
        }
    }

    public class WRestAnalyticsAgent : IWRestAnalyticsAgent
    {
        public bool Track(string eventId, IDictionary<string, object> properties)
        {
            if (string.IsNullOrEmpty(eventId)) return false;
            ServerStore.Instance.AddAnalyticsEvent(eventId, properties);
            return true;
        }
    }

    public class WRestSettingAgent : IWRestSettingAgent
    {
        private readonly WDaldaTiaServer m_server;

        public WRestSettingAgent(WDaldaTiaServer server)
        {
            m_server = server;
        }

        public IWAppFeature GetAppFeature()
        {
            var store = ServerStore.Instance;
            return new WAppFeature
            {
                AppAuthInfo = string.Equals(store.GetSetting("feature.AppAuthInfo"), "true", StringComparison.OrdinalIgnoreCase),
                AppAuthInfoV2 = string.Equals(store.GetSetting("feature.AppAuthInfoV2"), "true", StringComparison.OrdinalIgnoreCase)
            };
        }

        public IWAppAuthInfo GetAppAuthInfo(string app, string companyIdKey, string domainKey)
        {
            if (!m_server.Connected) return null;
            var store = ServerStore.Instance;
            string jwt = m_server.LoginUser?.share_jwt;
            return new WAppAuthInfo
            {
                Jwt = string.IsNullOrEmpty(jwt) ? m_server.Token : jwt,
                Settings = new WAppAuthSettings { Domain = store.GetSetting(domainKey ?? string.Empty) ?? store.GetSetting("share.domain") }
            };
        }
    }

    public class WAppFeature : IWAppFeature
    {
        public bool AppAuthInfo { get; set; }
        public bool AppAuthInfoV2 { get; set; }
    }

    public class WAppAuthInfo : IWAppAuthInfo
    {
        public string Jwt { get; set; }
        public IWAppAuthSettings Settings { get; set; }
    }

    public class WAppAuthSettings : IWAppAuthSettings
    {
        public string Domain { get; set; }
    }
}
