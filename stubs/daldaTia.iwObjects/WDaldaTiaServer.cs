// Stand-in for the maker's server object model (daldaTia.iwObjects): a configured server connection over the store.
using System;
using System.Collections.Generic;
using System.Linq;
using daldaTia.IWInterfaces;
using FakeServer;

namespace daldaTia.iwObjects
{
    public class WDaldaTiaServer : IWDaldaTiaServer
    {
        private bool m_reachable = true;
        private bool m_connected;
        private string m_token;
        private WClientServer m_client;
        private WRestAgency m_agency;

        public event EventHandler ReachableChanged;
        public event EventHandler ConnectedChanged;

        public WDaldaTiaServer()
        {
            m_reachable = !string.Equals(Store.GetSetting("server.reachable"), "false", StringComparison.OrdinalIgnoreCase);
        }

        public ServerStore Store => ServerStore.Instance;

        public string Url => Store.ServerUrl;
        public string RestHostUrl => Url.TrimEnd('/');
        public string WebUrlPrefix => "/work/web";
        public string CustomerID => Store.CustomerId;

        public string LoginUserID => m_connected ? LoginUser?.user_id : null;

        public IWUser LoginUser => m_connected ? WUser.FromStore(Store.FindUser(Store.ConfiguredUserId)) : null;

        public string Token => m_connected ? m_token : null;

        public IEnumerable<string> Databases => Store.DatabaseNames;

        public bool Connected
        {
            get { return m_connected && m_reachable; }
            set
            {
                if (m_connected == value) return;
                m_connected = value;
                m_token = value ? Guid.NewGuid().ToString("N") : null;
                ConnectedChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool IsReachable
        {
            get { return m_reachable; }
            set
            {
                if (m_reachable == value) return;
                m_reachable = value;
                ReachableChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public IWEnumConnectionMode IsConnected => Connected ? IWEnumConnectionMode.WC_Connected : IWEnumConnectionMode.WC_Disconnected;

        public void AutoLogin(out int code, out string message)
        {
            AutoLogin(out code, out message, false);
        }

        public void AutoLogin(out int code, out string message, bool showUI)
        {
            if (!IsReachable)
            {
                code = 503;
                message = "Server " + Url + " is not reachable.";
                return;
            }
            string userId = Store.ConfiguredUserId;
            var user = Store.FindUser(userId);
            if (user == null)
            {
                code = 401;
                message = "User '" + userId + "' is not known to the server.";
                return;
            }
            Connected = true;
            code = 0;
            message = string.Empty;
        }

        public void Logout()
        {
            Connected = false;
        }

        public bool OwnsDatabase(string database)
        {
            return !string.IsNullOrEmpty(database) && Databases.Any(d => string.Equals(d, database, StringComparison.OrdinalIgnoreCase));
        }

        public IWSysConfig GetSysConfig() => new WSysConfig(Store);
        public IWSysConfig SysConfigurations => GetSysConfig();
        public IWCaptions Captions => new WCaptions(Store);

        public IWRestAgency RestAgency => m_agency ?? (m_agency = new WRestAgency(this));

        public IiClientV2 RestService => m_client ?? (m_client = new WClientServer(this));

        public WClientServer Client => (WClientServer)RestService;
    }

    public class WSysConfig : IWSysConfig
    {
        private readonly ServerStore m_store;

        public WSysConfig(ServerStore store)
        {
            m_store = store;
        }

        public object ValueByName(string name)
        {
            return m_store.GetSetting(name);
        }
    }

    public class WCaptions : IWCaptions
    {
        private readonly ServerStore m_store;

        public WCaptions(ServerStore store)
        {
            m_store = store;
        }

        public string GetLabelByID(WCaptionID id, string database)
        {
            string key = ObjectKinds.AttributeKey(id);
            return m_store.GetSetting("caption." + key) ?? m_store.GetSetting("caption." + id) ?? id.ToString();
        }
    }

    public class WServerMgr
    {
        private static WServerMgr s_instance;
        private readonly List<WDaldaTiaServer> m_servers = new List<WDaldaTiaServer>();
        private IWDaldaTiaServer m_preferred;

        public static WServerMgr Instance
        {
            get { return s_instance ?? (s_instance = new WServerMgr()); }
            set { s_instance = value; }
        }

        public static void Reset()
        {
            s_instance = null;
        }

        public WServerMgr()
        {
            m_servers.Add(new WDaldaTiaServer());
        }

        public event EventHandler PreferredServerChanged;

        public IList<WDaldaTiaServer> Servers => m_servers;

        public IWDaldaTiaServer PreferredServer
        {
            get { return m_preferred ?? m_servers.FirstOrDefault(); }
            set
            {
                if (ReferenceEquals(m_preferred, value)) return;
                m_preferred = value;
                PreferredServerChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public WDaldaTiaServer GetServerByDatabase(string database)
        {
            return m_servers.FirstOrDefault(s => s.OwnsDatabase(database));
        }

        public IWDaldaTiaServer GetServerByKnownObjects(IWFolder folder)
        {
            if (folder == null) return null;
            string db = string.IsNullOrEmpty(folder.Database) ? ServerStore.DatabaseOf(folder.ID) : folder.Database;
            return GetServerByDatabase(db);
        }

        public IWDaldaTiaServer GetBestMatchedServer(string database, string url, out bool exactMatch)
        {
            var byDb = GetServerByDatabase(database);
            var byUrl = GetServerByUrl(url) as WDaldaTiaServer;
            exactMatch = byDb != null && (string.IsNullOrEmpty(url) || ReferenceEquals(byDb, byUrl));
            return byDb ?? byUrl ?? PreferredServer;
        }

        public IWDaldaTiaServer GetServerByUrl(object url)
        {
            string u = url?.ToString();
            if (string.IsNullOrEmpty(u)) return null;
            return m_servers.FirstOrDefault(s => u.TrimEnd('/').StartsWith(s.Url.TrimEnd('/'), StringComparison.OrdinalIgnoreCase));
        }
    }
}
