/*
 * Wraps Outlook and filing objects behind the add-in's own interfaces. WActionResponse copies a
 * filing response into plain properties, and WFolderCache keeps folders it has looked up, keyed by
 * moniker. WMailItem wraps an Outlook MailItem and decides whether it is a reply or a forward.
 * Once the item is filed, it rewrites the item's message class to the matching reply or forward
 * variant. Filing state is read first from the item's own properties. If that fails, the same
 * message is opened by entry ID and store ID through a separate MAPI session, and those MAPI
 * objects are detached afterwards. Most failures are swallowed or published to the cloud log
 * rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using daldaTia.IWInterfaces;
using daldaTia.iwObjects;
using daldaTia.iwRestObject;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;
using Microsoft.VisualStudio.Tools.Applications.Runtime;
using MAPIObjects;
using Microsoft.Office.Core;
using Outlook = Microsoft.Office.Interop.Outlook;
using daldaTia.Utilities;
using daldaTia.Work.Tools;
using daldaTia.Work.Outlook.VstoAddIn.Properties;
using daldaTia.Common.Properties;
using Interop.IMANMAPI;
using iWCommandMgr;
using Microsoft.Office.Tools.Common;
using pelveVioEMMCommon;
using dgSupport;
using TaskPanelActionHandler;
using ARDGUtilityCommon;

namespace teldeRa
{
    public class WActionResponse : IWActionResponse
    {
        public bool Cancel { get; private set; }
        public IWEnumerableProfile FilingProfile { get; private set; }
        public List<string> DestinationIDs { get; private set; }
        public ISelectedFilingOptions FilingOptions { get; private set; }

        /// <summary>
        /// A null response becomes a cancelled response whose other properties stay null. A
        /// non-null response must carry non-null FilingDestinationIDs and FilingOptions, because
        /// both are dereferenced below.
        /// </summary>
        public WActionResponse( IOutlookActionResponse response )
        {
            if ( null == response )
            {
                Cancel = true;
                return;
            }

            Cancel = response.Cancel;
            FilingProfile = WProfile.Create( response.FilingProfile );
            // The destination IDs are copied into a new list, so later changes to the response's
            // collection do not show here.
            DestinationIDs = new List<string>( response.FilingDestinationIDs );
            FilingOptions = new SelectedFilingOptions
            {
                Print = response.FilingOptions.Print,
                Delete = response.FilingOptions.Delete,
                Private = response.FilingOptions.Private,
                Rename = response.FilingOptions.Rename
            };
        }
    }

    public class WFolderCache
    {
        /// <summary>
        /// A cache hit returns at once. On a miss, the REST client chosen by the moniker fetches
        /// the folder, and the folder is cached only when that call returns 0 and yields a non-null
        /// folder. Failed lookups are not cached and are retried on each call. The error text is
        /// discarded, and an empty or null moniker returns null.
        /// </summary>
        public IWFolder GetFolder( string sMoniker )
        {
            string sError = null;
            IWFolder folder = null;
            if ( !string.IsNullOrEmpty( sMoniker ) )
            {                
                if ( !locationCache.TryGetValue( sMoniker, out folder ) )
                {
                    var restClient = ConnectionMgr.GetRestClientByObjectID(sMoniker);
                    if (restClient != null && restClient.GetFolder(new WObject(null, sMoniker), out folder, ref sError) == 0 && folder != null)
                        locationCache?.Add(sMoniker, folder);
                }
            }
            return folder;
        }

        /// <summary>
        /// Keys use the default case-sensitive string comparer, so monikers that differ only in
        /// case are cached separately.
        /// </summary>
        protected Dictionary<string, IWFolder> locationCache = new Dictionary<string, IWFolder>();
    }

    public class WMailItem : IWMailItem
    {
        private readonly MailItem m_oMailItem;
        private Emailtype m_emailtype;

        /// <summary>
        /// The object is cast with "as", so anything that is not a MailItem leaves the wrapped item
        /// null. When no type is given, it is inferred from the subject, and reply is tested before
        /// forward. For example, "RE: FW: x" becomes a reply.
        /// </summary>
        protected WMailItem( object Outlook_MailItem, Emailtype etype )
        {
            m_emailtype = etype;
                m_oMailItem = Outlook_MailItem as MailItem;

            if ( m_oMailItem != null && Emailtype.eNoType == m_emailtype )
            {
                string outSubject = m_oMailItem.Subject;
                if ( IsRepliedTo( outSubject ) )
                    m_emailtype = Emailtype.eReply;
                else if ( IsForwarded( outSubject ) )
                    m_emailtype = Emailtype.eForward;
            }
        }

        public static IWMailItem CreateInstance( object Outlook_MailItem, Emailtype etype )
        {
            return new WMailItem( Outlook_MailItem, etype );
        }

        public string FilingDocumentId
        {
            get
            {
                // Returns an empty string when there is no item or the property read throws. It
                // returns null when the property holds something other than a string.
                string sref = "";
                try
                {
                    if ( null != m_oMailItem)
                        sref = m_oMailItem.PropertyAccessor.GetProperty(Constants.filingDocumentID) as string;
                }
                catch {}
                return sref;
            }
        }

        // Used only for Unit testing on the workstation
        public string GetFilingDocIdFromMapi()
        {
            Log.TraceEnter();
            string sref = null;
            MAPIExMessage messageOnMAPISession = null;
            MAPIExStore MXStore = null;
            try
            {
                // The lookup needs both the entry ID and the parent store ID. Any failure while
                // opening the message leaves the result null.
                string outlookEntryID = m_oMailItem?.EntryID;
                string outlookStoreID = m_oMailItem?.Parent?.StoreID;
                if (!string.IsNullOrEmpty(outlookEntryID) && !string.IsNullOrEmpty(outlookStoreID))
                {
                    MXStore = MAPISession.MXSession?.OpenStore(outlookStoreID);
                    messageOnMAPISession = MXStore?.OpenMessage(outlookEntryID);
                    sref = messageOnMAPISession?.FilingDocumentID;
                }
            }
            catch { }
            finally
            {
                // Detaching runs in finally whether or not the lookup succeeded. A detach error is
                // published without an alert and is not rethrown.
                try
                {
                    messageOnMAPISession?.Detach();
                    MXStore?.Detach();
                }
                catch ( System.Exception ex )
                {
                    WProdCloudLog.PublishException( ExceptionType.eNoAlert , ex, ex.Message );
                }
            }
            Log.TraceExit();
            return sref;
        }

        protected bool IsFiled()
        {
            // Only a status code of exactly 2 counts. A null code compares false.
            return ( 2 == GetFilingStatusCode() );
        }

        protected int? GetFilingStatusCode()
        {
            // First check the filing status code on the mail item
            int? filingStatusCode = SafeGetProperty( Constants.filingStatusCode ) as int?;
            // Falls back to MAPI when the property is missing, throws, is not an int, or holds the
            // unknown-status constant. For example, an absent property gives null from
            // SafeGetProperty, and the MAPI lookup runs.
            if ( null == filingStatusCode || Constants.constLastEmailUnknown == filingStatusCode )
            {
                filingStatusCode = GetFilingStatusCodeFromMapi();
            }
            return filingStatusCode;
        }

        public bool UpdateForwardReplyIcon( string sNewSubject )
        {
            Log.TraceEnter();
            // Returns true even when nothing was changed. It returns false only when an exception
            // escapes, such as a null message class. The type set at construction wins; the new
            // subject is consulted only when the type is still unknown.
            bool bRet = true;
            try
            {
                if ( null != m_oMailItem && IsFiled() )
                {
                    // update the message 
                    if ( Emailtype.eReply == m_emailtype )
                    {
                        // Reply / Reply to All
                        UpdateMessageClassOnReply();
                    }
                    else if ( Emailtype.eForward == m_emailtype )
                    {
                        UpdateMessageClassOnForward();
                    }
                    else
                    {
                        // type unknown, check the subject
                        if ( IsRepliedTo( sNewSubject ) )
                        {
                            UpdateMessageClassOnReply();
                        }
                        else if ( IsForwarded( sNewSubject ) )
                        {
                            UpdateMessageClassOnForward();
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.eNoAlert, ex, ex.Message);
                bRet = false;
            }
            Log.TraceExit();
            return bRet;
        }

        protected void UpdateMessageClassOnForward()
        {
            /*
             * M-f-M-S
                IPM.Note.WorkSite.Ems.Sent.Fw
                IPM.Note.WorkSite.Ems.Sent.Fw.EAS
                
                M-f--S
                IPM.Note.WorkSite.Ems.Filed.Fw
                IPM.Note.WorkSite.Ems.Filed.Fw.EAS
                
                default
                IPM.Note.WorkSite.Ems.Sent
                IPM.Note.WorkSite.Ems.Filed
                */
            string sMessageClass = m_oMailItem.MessageClass;
            // Maps the message class two ways: a ".EAS" suffix picks the EAS variant, and
            // containing the Sent constant picks Sent; anything else gets the Filed variant. For
            // example, a class ending in ".EAS" that contains the Sent constant becomes the Sent
            // forward EAS class.
            if ( sMessageClass.EndsWith( ".EAS" ) )
            {
                // FW:- EAS mail
                if ( sMessageClass.Contains( Constants.constTypeNameEmsSent ) )
                {
                    m_oMailItem.MessageClass = Constants.constTypeNameEmsSentFwEas;
                }
                else
                {
                    m_oMailItem.MessageClass = Constants.constTypeNameEmsFiledFwEas;
                }
            }
            else if ( sMessageClass.Contains( Constants.constTypeNameEmsSent ) )
            {
                m_oMailItem.MessageClass = Constants.constTypeNameEmsSentFw;
            }
            else
            {
                m_oMailItem.MessageClass = Constants.constTypeNameEmsFiledFw;
            }
            // The icon index is reset and the item saved, so the class change and the reset are
            // persisted together. This requires a non-null item; the public caller checks that
            // first.
            m_oMailItem.PropertyAccessor.SetProperty( Constants.filingIconIndex, Constants.constIconIndexUninitialized );
            m_oMailItem.Save();
        }

        protected void UpdateMessageClassOnReply()
        {
            /*
                M-R--S
                IPM.Note.WorkSite.Ems.Filed.Re
                IPM.Note.WorkSite.Ems.Filed.Re.EAS

                M-R-M-S
                IPM.Note.WorkSite.Ems.Sent.Re
                IPM.Note.WorkSite.Ems.Sent.Re.EAS


                default
                IPM.Note.WorkSite.Ems.Sent
                IPM.Note.WorkSite.Ems.Filed
                */
            string sMessageClass = m_oMailItem.MessageClass;
            // Same two-way mapping as the forward case, producing the reply variants instead.
            if ( sMessageClass.EndsWith(".EAS") )
            {
                // RE:- EAS mail
                if (sMessageClass.Contains(Constants.constTypeNameEmsSent))
                {
                    m_oMailItem.MessageClass = Constants.constTypeNameEmsSentReEas;
                }
                else
                {
                    m_oMailItem.MessageClass = Constants.constTypeNameEmsFiledReEas;
                }
            }
            else if ( sMessageClass.Contains( Constants.constTypeNameEmsSent) )
            {
                m_oMailItem.MessageClass =Constants.constTypeNameEmsSentRe;
            }
            else
            {
                m_oMailItem.MessageClass = Constants.constTypeNameEmsFiledRe;
            }
            
            m_oMailItem.PropertyAccessor.SetProperty( Constants.filingIconIndex, Constants.constIconIndexUninitialized );
            m_oMailItem.Save();
        }

        protected void ClearIconIndex()
        {
            // Resets only the icon index, leaving the message class unchanged. It assumes the
            // wrapped item is not null.
            m_oMailItem.PropertyAccessor.SetProperty( Constants.filingIconIndex, Constants.constIconIndexUninitialized );
            m_oMailItem.Save();
        }

        public bool IsForwarded( string sNewSubject )
        {
            // A null subject is treated as empty. The localized prefix test uses the
            // culture-sensitive, case-sensitive StartsWith, while "FW:" is matched without regard
            // to case.
            if (null == sNewSubject)
                sNewSubject = "";

            // can't rely on LastVerb. It doesn't update in New / send sequence
            return Constants.constMsgActionForward == LastVerbExecuted ||
                sNewSubject.StartsWith( LocalizableResources.outFW) ||
                sNewSubject.ToUpperInvariant().StartsWith("FW:");
        }

        public bool IsRepliedTo( string sNewSubject )
        {
            // A last verb of either reply or reply-all counts. The subject tests mirror
            // IsForwarded, with the RE prefixes.
            int nLastVerbExecuted = LastVerbExecuted;

            if (null == sNewSubject)
                sNewSubject = "";

            return Constants.constMsgActionReply == nLastVerbExecuted ||
                Constants.constMsgActionReplyToAll == nLastVerbExecuted ||
                sNewSubject.StartsWith( LocalizableResources.outRE ) ||
                sNewSubject.ToUpperInvariant().StartsWith("RE:");

        }

        protected int LastVerbExecuted
        {
            get
            {
                // Outlook didn't release the property on the mailItem so defaulting the value to -1
                object outputData = SafeGetProperty(Constants.mapiLastVerbExecuted);
                // Any value that is not a boxed int, including null from a failed read, yields the
                // no-action constant.
                int nLastVerbExecuted = (outputData is int) ? (int)outputData : Constants.constMsgActionMsgNone;  // if value not set return none.
                return nLastVerbExecuted;
            }
        }

        private object SafeGetProperty( string sProperty )
        {
            object outputData = null;
            try
            {
                // Any exception from the accessor yields null, including the
                // NullReferenceException raised when no item is wrapped.
                outputData = m_oMailItem.PropertyAccessor.GetProperty( sProperty );
            }
            catch { }
            return outputData;
        }

        protected int? GetFilingStatusCodeFromMapi()
        {
            Log.TraceEnter();
            int? filingStatusCode = null;
            MAPIExMessage messageOnMAPISession = null;
            MAPIExStore MXStore = null;
            try
            {
                string outlookEntryID = m_oMailItem?.EntryID;
                string outlookStoreID = m_oMailItem?.Parent?.StoreID;
                // Returns null when either ID is missing, no MAPI session exists, or opening the
                // store or message fails.
                if (!string.IsNullOrEmpty(outlookEntryID) && !string.IsNullOrEmpty(outlookStoreID))
                {
                    MXStore = MAPISession.MXSession?.OpenStore(outlookStoreID);
                    messageOnMAPISession = MXStore?.OpenMessage(outlookEntryID);
                    filingStatusCode = messageOnMAPISession?.FilingStatusCode;
                }
            }
            catch { }
            finally
            {
                try
                {
                    // Detaching happens here so the MAPI objects are released even after a
                    // failure; errors here are only published.
                    messageOnMAPISession?.Detach();
                    MXStore?.Detach();
                }
                catch ( System.Exception ex )
                {
                    WProdCloudLog.PublishException( ExceptionType.eNoAlert , ex, ex.Message );
                }
            }
            Log.TraceExit();
            return filingStatusCode;
        }
    }
}
