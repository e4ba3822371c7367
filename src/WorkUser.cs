/*
 * Resolves a WorkSite user id for the owner of a mailbox store, or for the default store owner, by
 * matching an SMTP address against users returned by a user search. GetWorkSiteUser first gets the
 * store owner's address from the store entry id through the active MAPI session. If that address
 * equals the logged-in client user's email, it returns that user's id without searching. Otherwise
 * both public methods search through the given client, or through the current server's REST
 * service when the client is null. They take the first returned user whose email, user_id or id
 * matches the address ignoring case, preferring user_id over id.
 */
using daldaTia.iwObjects;
using daldaTia.Utilities;
using pelveVioEMMCommon;
using System;
using System.Collections.Generic;
using IWInterfaces = daldaTia.IWInterfaces;

namespace teldeRa
{
    public static class WorkUser
    {
        // returns the login user's worksite user id if the email address belongs to the login user
        private static string GetCachedWorkUserId(string sCurrentUserEmailAddress, IWInterfaces.IiClientV2 clt)
        {
            if (!string.IsNullOrEmpty(sCurrentUserEmailAddress))
            {
                // get logged in current user email and userid
                var loggedInEmail = clt?.LoginUser?.email;
                // Falls back to id when user_id is null or empty; for example, user_id "" and id
                // "X" yields "X".
                var loggedInUserId = !string.IsNullOrEmpty(clt?.LoginUser?.user_id) ? clt?.LoginUser?.user_id : clt?.LoginUser?.id;

                // Both sides are lower-cased with the invariant culture, so the match ignores
                // case. The id and the email must both be non-empty, otherwise null is returned
                // and the caller goes on to search.
                if (!string.IsNullOrEmpty(loggedInUserId) && !string.IsNullOrEmpty(loggedInEmail) && loggedInEmail.ToLowerInvariant() == sCurrentUserEmailAddress.ToLowerInvariant())
                {
                    return loggedInUserId;
                }
            }

            // Null is also returned for an empty address, which sends GetWorkSiteUser to the
            // search path.
            return null;
        }

        public static string GetWorkSiteUser(string sStoreid, IWInterfaces.IiClientV2 clt)
        {
            // Stays empty when there is no MAPI session, no address, no search result or no
            // matching user, so callers read an empty string as "not found".
            string sWorkUserId = "";
            string sWorkingEmailAddress = "";

            try
            {
                // Without a MAPI session nothing is looked up, and the method returns an empty
                // string after logging an error with an empty address.
                if (MAPISession.MXSession != null)
                {
                    // get store owner email address
                    sWorkingEmailAddress = MAPISession.GetStoreOwnerSmtpFromEntryId(MAPISession.MXSession, sStoreid);

                    // if email address matches current login user's email, use login user to avoid user search
                    string cachedWorkUserId = GetCachedWorkUserId(sWorkingEmailAddress, clt);
                    if (!string.IsNullOrEmpty(cachedWorkUserId))
                    {
                        return cachedWorkUserId;
                    }

                    List<IWInterfaces.IWUser> users = null;
                    string szErrorCode = string.Empty;

                    if (!string.IsNullOrEmpty(sWorkingEmailAddress))
                    {
                        // If CurrentServer or RestService is null, the null-conditional call is
                        // skipped, users stays null and the result remains empty.
                        if (clt != null)
                            clt.SearchUserBySmtpAddress(string.Empty, sWorkingEmailAddress, out users, ref szErrorCode);
                        else
                            ConnectionMgr.CurrentServer?.RestService?.SearchUserBySmtpAddress(string.Empty, sWorkingEmailAddress, out users, ref szErrorCode);

                        if (users != null && users.Count > 0)
                        {
                            foreach (IWInterfaces.IWUser user in users)
                            {
                                // A user matches when any one of the three fields equals the
                                // address; the break below keeps the first match in list order.
                                if (string.Compare(user.email, sWorkingEmailAddress, StringComparison.OrdinalIgnoreCase) == 0 || string.Compare(user.user_id, sWorkingEmailAddress, StringComparison.OrdinalIgnoreCase) == 0 || string.Compare(user.id, sWorkingEmailAddress, StringComparison.OrdinalIgnoreCase) == 0)
                                {
                                    // prioritize user_id over id because saving use worksite_user_id as creator user_id requires user_id prefix
                                    if (!string.IsNullOrEmpty(user.user_id))
                                    {
                                        sWorkUserId = user.user_id;
                                    }
                                    else
                                    {
                                        sWorkUserId = user.id;
                                    }
                                    Log.Debug("GetWorkSiteUser - get worksite user '" + sWorkUserId + "'", 0);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is swallowed. The returned value is whatever was assigned before
                // the throw, normally empty.
                WProdCloudLog.PublishException(ExceptionType.ERROR, ex, "GetWorkSiteUser");
            }

            // Reached on the not-found and exception paths only; a cached login-user id returns
            // earlier and is not logged here.
            if (string.IsNullOrEmpty(sWorkUserId))
            {
                Log.Error("GetWorkSiteUser - Could not find a worksite user for " + sWorkingEmailAddress);
            }

            return sWorkUserId;
        }

        // use the login user's worksite user
        public static string GetLoginWorkSiteUser(IWInterfaces.IiClientV2 clt)
        {
            string sWorkUserId = "";
            string sWorkingEmailAddress = "";

            List<IWInterfaces.IWUser> users = null;
            string szErrorCode = string.Empty;

            try
            {
                // There is no cached login-user shortcut and no empty-address check here; the
                // search runs directly with the default store owner's address.
                sWorkingEmailAddress = MAPISession.DefaultStoreOwnerSmtpAddress;

                if (clt != null)
                    clt.SearchUserBySmtpAddress(string.Empty, sWorkingEmailAddress, out users, ref szErrorCode);
                else
                    ConnectionMgr.CurrentServer?.RestService?.SearchUserBySmtpAddress(string.Empty, sWorkingEmailAddress, out users, ref szErrorCode);

                if (users != null && users.Count > 0)
                {
                    foreach (IWInterfaces.IWUser user in users)
                    {
                        if (string.Compare(user.email, sWorkingEmailAddress, StringComparison.OrdinalIgnoreCase) == 0 || string.Compare(user.user_id, sWorkingEmailAddress, StringComparison.OrdinalIgnoreCase) == 0 || string.Compare(user.id, sWorkingEmailAddress, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            // prioritize user_id over id because saving use worksite_user_id as creator user_id requires user_id prefix
                            if (!string.IsNullOrEmpty(user.user_id))
                            {
                                sWorkUserId = user.user_id;
                            }
                            else
                            {
                                sWorkUserId = user.id;
                            }
                            Log.Info("GetLoginWorkSiteUser - Using login user as worksite user " + sWorkUserId);
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.ERROR, ex, "GetLoginWorkSiteUser");
            }

            // Unlike GetWorkSiteUser, an empty result is returned without an error log.
            return sWorkUserId;
        }
    }
}
