/*
 * Holds the Outlook MAPI namespace and an extended MAPI session opened alongside it, and resolves
 * SMTP addresses of store owners and the current user. Initialize must run first. It stores the
 * namespace, logs the extended session on, caches the default store owner's address and hooks
 * logoff before shutdown. Store-owner lookups are cached per store entry ID, and only non-empty
 * results are cached.
 */
using System;
using System.Collections.Generic;
using Microsoft.Office.Interop.Outlook;

namespace teldeRa
{
    public static class MAPISession
    {
        private static Microsoft.Office.Interop.Outlook.NameSpace m_oNamespace = null;

        public static string DefaultStoreOwnerSmtpAddress { get; private set; } = string.Empty;

        private static Dictionary<string, string> m_StoreIdSmtp = new Dictionary<string, string>();

        public static bool IsExchangeOnlineMode { get; private set; } = false;

        public static string m_sCurrentUser { get; private set; } = "";

        public static void Initialize(object OutlookApplication)
        {
            // OutlookApplication must be an Outlook Application; anything else makes the cast null
            // and this call throws.
            Microsoft.Office.Interop.Outlook.NameSpace oNamespace = (OutlookApplication as Microsoft.Office.Interop.Outlook.Application).GetNamespace("MAPI");
            if (OlExchangeConnectionMode.olOnline == oNamespace.ExchangeConnectionMode)
            {
                IsExchangeOnlineMode = true;
            }

            // Assigned before the default-store lookup, because that lookup falls back to the
            // namespace's current user.
            m_oNamespace = oNamespace;
            string sDefaultStoreID = oNamespace.DefaultStore.StoreID;

            MXSession = ObjectsCreator.CreateMAPISession.Invoke();
            MXSession.Logon(null, null, true);
            MXSession.RegisterMessageClassIcons();

            DefaultStoreOwnerSmtpAddress = GetStoreOwnerSmtpFromEntryId(
                MXSession, 
                sDefaultStoreID);

            //to shutdown outlook MAPI session with document explorer wnd prior closure
            ShutdownHandler.BeforeUnload += OnShutdown;
        }

        private static void OnShutdown()
        {
            if (MXSession != null)
            {
                try
                {
                    // Logoff errors are ignored and the session is cleared anyway, so a repeated
                    // shutdown call does nothing.
                    MXSession.Logoff();
                }
                catch 
                {
                    // ignore failures on logoff
                }
                MXSession = null;
            }
        }

        public static Interop.IMANMAPI.IMAPIExSession MXSession { get; private set; } = null;

        public static string GetStoreOwnerSmtpFromEntryId(
            Interop.IMANMAPI.IMAPIExSession spSession,
            string storeEntryid)
        {
            if (m_StoreIdSmtp.ContainsKey(storeEntryid))
            {
                return m_StoreIdSmtp[storeEntryid];
            }

            // The extended session is tried first, then the namespace's current user address, with
            // exceptions from both swallowed. If both miss, the last value is returned, which may
            // be empty or null, and is not cached, so later calls try again.
            string storeSmtp = String.Empty;
            try
            {
                storeSmtp = spSession?.GetStoreOwnerSmtpFromEntryId(storeEntryid);
                if (!String.IsNullOrEmpty(storeSmtp))
                {
                    m_StoreIdSmtp[storeEntryid] = storeSmtp;
                    return storeSmtp;
                }
            }
            catch
            {
            }

            try
            {
                storeSmtp = m_oNamespace?.CurrentUser?.Address;
                if (!String.IsNullOrEmpty(storeSmtp))
                {
                    m_StoreIdSmtp[storeEntryid] = storeSmtp;
                    return storeSmtp;
                }
            }
            catch
            {
            }

            return storeSmtp;
        }

        public static string GetStoreOwnerSmtpFromEntryId(string storeEntryid)
        {
            // Reads only the cache filled by the other overload; a store never resolved yields "".
            if (m_StoreIdSmtp.ContainsKey(storeEntryid))
            {
                return m_StoreIdSmtp[storeEntryid];
            }
            return "";
        }

        public static string GetCurrentUserSMTPAddress()
        {
            string sCurrentUser = String.Empty;

            Microsoft.Office.Interop.Outlook.Accounts accounts = m_oNamespace?.Accounts;

            if (accounts != null)
            {
                // Accounts is a 1-based COM collection. The first Exchange account's address is
                // returned and kept in m_sCurrentUser; with none, "" is returned and
                // m_sCurrentUser is left as it was.
                for (int i = 1; i <= accounts.Count; i++)
                {
                    Microsoft.Office.Interop.Outlook.Account account = accounts[i];
                    if (account.AccountType == Microsoft.Office.Interop.Outlook.OlAccountType.olExchange)
                    {
                        sCurrentUser = account.SmtpAddress;
                        m_sCurrentUser = sCurrentUser;
                        break;
                    }
                }
            }

            return sCurrentUser;
        }

        public static object GetNamespace()
        {
            return m_oNamespace;
        }
    }
}
