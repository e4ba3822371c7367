// Stand-in for the maker's secure-share REST client (daldaTia.Share.Rest), answering from the in-process store.
using System;
using daldaTia.iwObjects;
using FakeServer;

namespace daldaTia.Share.Rest
{
    public class iwRestClient
    {
        private iwRestClient(string baseUrl)
        {
            BaseUrl = baseUrl;
        }

        public string BaseUrl { get; }

        public static iwRestClient CreateInstance(object baseUrl)
        {
            return new iwRestClient(baseUrl?.ToString());
        }

        private static bool Accepts(string jwt)
        {
            if (string.IsNullOrEmpty(jwt)) return false;
            foreach (var server in WServerMgr.Instance.Servers)
            {
                if (!server.Connected) continue;
                if (jwt == server.Token || jwt == server.LoginUser?.share_jwt) return true;
            }
            return false;
        }

        public string GetAuthToken(object jwt)
        {
            if (!Accepts(jwt?.ToString())) throw new UnauthorizedAccessException("Share service rejected the token.");
            return Guid.NewGuid().ToString("N");
        }

        public string GetMaxShareExpiryTime(object jwt)
        {
            if (!Accepts(jwt?.ToString())) throw new UnauthorizedAccessException("Share service rejected the token.");
            return ServerStore.Instance.GetSetting("share.maxExpiryTime");
        }
    }
}
