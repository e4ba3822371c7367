// Stand-in for the maker's e-mail-management common library (pelveVioEMMCommon): connection manager, front door to the server.
using System;
using System.Threading.Tasks;
using daldaTia.IWInterfaces;
using daldaTia.iwObjects;
using FakeServer;

namespace pelveVioEMMCommon
{
    public static class ConnectionMgr
    {
        private static IWDaldaTiaServer s_current;
        private static WDaldaTiaServer s_hooked;
        private static bool s_lastReachable;
        private static bool s_lastConnected;

        public static event EventHandler OnServerReachableChanged;
        public static event EventHandler OnServerConnected;

        public static IWDaldaTiaServer CurrentServer
        {
            get
            {
                var server = s_current ?? WServerMgr.Instance.PreferredServer;
                Hook(server as WDaldaTiaServer);
                return server;
            }
            set
            {
                s_current = value;
                Hook(value as WDaldaTiaServer);
            }
        }

        private static void Hook(WDaldaTiaServer server)
        {
            if (server == null || ReferenceEquals(server, s_hooked)) return;
            if (s_hooked != null)
            {
                s_hooked.ReachableChanged -= Server_ReachableChanged;
                s_hooked.ConnectedChanged -= Server_ConnectedChanged;
            }
            s_hooked = server;
            server.ReachableChanged += Server_ReachableChanged;
            server.ConnectedChanged += Server_ConnectedChanged;
        }

        private static void Server_ReachableChanged(object sender, EventArgs e)
        {
            OnServerReachableChanged?.Invoke(sender, e);
        }

        private static void Server_ConnectedChanged(object sender, EventArgs e)
        {
            if (((IWDaldaTiaServer)sender).Connected) OnServerConnected?.Invoke(sender, e);
        }

        public static bool IsCurrentServerReachable()
        {
            return CurrentServer?.IsReachable == true;
        }

        public static bool IsCurrentServerConnected()
        {
            return CurrentServer?.Connected == true;
        }

        public static bool IsOnlineMode()
        {
            return IsCurrentServerReachable() && IsCurrentServerConnected();
        }

        public static void NotifyConnectivityChanged(IWDaldaTiaServer server)
        {
            if (server == null) return;
            OnServerReachableChanged?.Invoke(server, EventArgs.Empty);
            if (server.Connected) OnServerConnected?.Invoke(server, EventArgs.Empty);
        }

        public static void StoreConnectivityState()
        {
            s_lastReachable = IsCurrentServerReachable();
            s_lastConnected = IsCurrentServerConnected();
        }

        public static void CheckIfConnectivityChanged()
        {
            bool reachable = IsCurrentServerReachable();
            bool connected = IsCurrentServerConnected();
            if (reachable != s_lastReachable) OnServerReachableChanged?.Invoke(CurrentServer, EventArgs.Empty);
            if (connected && !s_lastConnected) OnServerConnected?.Invoke(CurrentServer, EventArgs.Empty);
            s_lastReachable = reachable;
            s_lastConnected = connected;
        }

        public static IWDaldaTiaServer GetServerByID(string objectId)
        {
            string db = ServerStore.DatabaseOf(objectId);
            return (IWDaldaTiaServer)WServerMgr.Instance.GetServerByDatabase(db) ?? CurrentServer;
        }

        public static IiClientV2 GetRestClientByObjectID(object objectId)
        {
            return GetServerByID(objectId?.ToString())?.RestService;
        }

        public static string GetToken()
        {
            return GetToken(false);
        }

        public static string GetToken(bool refresh)
        {
            var server = CurrentServer;
            if (server == null) return null;
            if (refresh && !server.Connected && server.IsReachable)
            {
                int code;
                string message;
                server.AutoLogin(out code, out message, false);
            }
            return server.Token;
        }

        public static bool SnapConnectToServer(IWDaldaTiaServer server, bool bSilent)
        {
            if (server == null || !server.IsReachable) return false;
            if (!server.Connected)
            {
                int code;
                string message;
                server.AutoLogin(out code, out message, !bSilent);
            }
            return server.Connected;
        }

        public static bool SnapConnect(string objectId)
        {
            return SnapConnect(objectId, true);
        }

        public static bool SnapConnect(string objectId, bool bSilent)
        {
            return SnapConnectToServer(GetServerByID(objectId), bSilent);
        }

        public static void Login()
        {
            SnapConnectToServer(CurrentServer, true);
        }

        public static void LoginAsync()
        {
            Task.Run(() => Login());
        }

        public static void Logout()
        {
            (CurrentServer as WDaldaTiaServer)?.Logout();
        }
    }
}
