/*
 * Provides share-service session settings and tokens: a base URL, a JWT, feature switches from the
 * config file reader, and a maximum share expiry. GetNewShareToken tries three sources in order: a
 * fresh auto-login, the app auth path through GetShareAuthToken, and then the login user's share
 * JWT. GetShareAuthToken stores the fetched auth info and the expiry in instance state, which
 * BaseUrl, JWT and MaxShareExpiryTime read later. The constructor is protected, so instances come
 * from the replaceable CreateInstance factory.
 */
using daldaTia;
using System;
using pelveVioEMMCommon;    //for ConfigFileReader
using daldaTia.Utilities;    //log
using daldaTia.IWInterfaces;    //Server
using Newtonsoft.Json.Linq;

using daldaTia.iwObjects;
using daldaTia.Share.Client;
using System.Windows.Forms;
using iwRestClient = daldaTia.Share.Rest.iwRestClient;

namespace teldeRa
{
    public class WShareSession : daldaTia.Share.Client.IShareSession
    {
        /// <summary>
        /// Stays 0 until an auth token is fetched. It is set to -1 before each expiry query and
        /// stays -1 if that query returns empty or throws.
        /// </summary>
        long m_MaxShareExpiryTime;
        /// <summary>
        /// The initializer runs at construction, so the session keeps the server that was current
        /// then.
        /// </summary>
        private IWDaldaTiaServer Server { get; set; } = ConnectionMgr.CurrentServer;
        /// <summary>
        /// Null until GetShareAuthToken runs; it is also cleared when the auth token path yields
        /// nothing.
        /// </summary>
        private IWAppAuthInfo AppAuthInfo { get; set; } = null;

        protected WShareSession()
        { 
        }

        string IShareSession.BaseUrl
        {
            get 
            {
                // A configured server value wins; otherwise the URL is built from the app auth
                // domain.
                var baseUrl = Server?.GetSysConfig()?.ValueByName("im.share.baseUrl")?.ToString();
                if (string.IsNullOrEmpty(baseUrl))
                    baseUrl = $"https://{AppAuthInfo?.Settings?.Domain}/api/v2/";

                return baseUrl;
            }
        }

        bool IShareSession.EnableSendSecureMessage
        {
            get
            {
                return ConfigFileReader.EnableSendSecureMessage == 1;
            }
        }

        public bool Offline
        {
            get
            {
                // With no server at all this reports online.
                if (Server != null && !Server.IsReachable) { return true; }
                return false;
            }
        }

        string IShareSession.JWT
        {
            get
            {
                // The login user's share JWT is preferred, then the app auth JWT; the result is
                // null when neither is set.
                var jwt = Server?.LoginUser?.share_jwt;
                if (string.IsNullOrEmpty(jwt))
                    jwt = AppAuthInfo?.Jwt;
                return jwt;
            }
        }

        int IShareSession.MinimumAttachmentsSize
        {
            get
            {
                return ConfigFileReader.MinimumAttachmentsSize;
            }
        }

        bool IShareSession.SupportWatermark
        {
            get
            {
                return ConfigFileReader.SupportWatermark == 1;
            }
        }

        long IShareSession.MaxShareExpiryTime { get { return m_MaxShareExpiryTime; } }

        /// <summary>
        /// Settable so callers can substitute another IShareSession implementation.
        /// </summary>
        public static Func<IShareSession> CreateInstance { get; set; } = () => { return new WShareSession(); };

        string IShareSession.GetNewShareToken()
        {
            Log.TraceEnter();
            string jwt = null;

            try
            {
                // Cleared once an earlier step picks a source, so the login-user lookup runs only
                // when no earlier step was chosen.
                bool needAppAuthInfo = true;
                if (!Server.Connected)
                {
                    string strMsg;
                    int ret;
                    // The ret and strMsg results are ignored; success is judged only by Connected
                    // afterwards.
                    Server.AutoLogin(out ret, out strMsg, false);
                    if (Server.Connected)
                    {
                        // new DaldatiaServer connection!!!
                        ConnectionMgr.NotifyConnectivityChanged(Server);
                        jwt = ServerSettings.ShareSession;
                        // If ShareSession is empty, the agent path below still runs, but if it
                        // also fails the login-user lookup is skipped because this flag is already
                        // false.
                        needAppAuthInfo = false;
                    }
                }

                if (string.IsNullOrEmpty(jwt))
                {
                    var agent = Server.RestAgency.SettingAgent;
                    if (!string.IsNullOrEmpty(GetShareAuthToken(agent)))
                    {
                        // Returns the app auth JWT, not the auth token that GetShareAuthToken
                        // fetched.
                        jwt = AppAuthInfo?.Jwt;
                        needAppAuthInfo = false;
                    }
                    else
                        AppAuthInfo = null;
                }

                if (string.IsNullOrEmpty(jwt) && needAppAuthInfo)
                {
                    jwt = Server.RestAgency.UserAgent.GetLoginUser()?.share_jwt;
                }
            }
            catch (Exception ex)
            {
                // On any exception, whatever jwt was set so far is returned, possibly null.
                Log.Error("failed to get JWT token", ex);
            }
            Log.TraceExit();
            return jwt;
        }

        private string GetShareAuthToken(IWRestSettingAgent agent)
        {
            Log.TraceEnter();
            string authToken = null;

            var appFeature = agent.GetAppFeature();
            if (appFeature != null)
            {
                IWAppAuthInfo appAuthInfo = null;
                // V2 reads flat field names, the older form reads names under app_settings. If
                // neither flag is set, appAuthInfo stays null and AppAuthInfo is cleared.
                if (appFeature.AppAuthInfoV2)
                {
                    appAuthInfo = agent.GetAppAuthInfo("share", "company_id", "domain");
                }
                else if (appFeature.AppAuthInfo)
                {
                    appAuthInfo = agent.GetAppAuthInfo("share", "app_settings.company_id", "app_settings.domain");
                }

                // Assigned before validation so BaseUrl, called below, can fall back to this
                // domain.
                AppAuthInfo = appAuthInfo;
                if (!string.IsNullOrEmpty(appAuthInfo?.Jwt))
                {
                    if (!string.IsNullOrEmpty(appAuthInfo?.Settings?.Domain))
                    {
                        var sessionSettings = (this as IShareSession);
                        var iressClient = iwRestClient.CreateInstance(sessionSettings.BaseUrl);
                        // A failure here is published to the cloud log and leaves authToken null.
                        try
                        {
                            authToken = iressClient.GetAuthToken(appAuthInfo?.Jwt);
                            if (!string.IsNullOrEmpty(authToken))
                            {
                                AppAuthInfo = appAuthInfo;

                                try
                                {
                                    m_MaxShareExpiryTime = -1;
                                    var expiryTime = iressClient.GetMaxShareExpiryTime(appAuthInfo?.Jwt);
                                    if (!String.IsNullOrEmpty(expiryTime))
                                    {
                                        // A non-numeric value throws, and the empty catch leaves
                                        // the expiry at -1.
                                        m_MaxShareExpiryTime = Convert.ToInt64(expiryTime);
                                    }
                                }
                                catch { }
                            }
                        }
                        catch (Exception ex)
                        { WProdCloudLog.PublishException(ExceptionType.Rest, ex, string.Empty); }
                    }
                }
            }

            Log.TraceExit();
            return authToken;
        }
    }
}
