/*
 * Wraps a MAPI message to detect replies and forwards and to switch a filed message's class to the
 * matching reply or forward variant, resetting its icon. The constructor settles the email type
 * once: an unknown type is inferred from the subject and the last-verb property, with replies
 * tested before forwards. UpdateForwardReplyIcon then acts only on filed messages, using the
 * stored type or, if that is still unknown, the new subject. The two Update methods write the
 * class and icon and then save.
 */
using daldaTia.iwObjects;
using daldaTia.Utilities;
using System;
using Interop.IMANMAPI;

namespace teldeRa
{
    public class WMailItemMapi : IWMailItem
    {
        /// <summary>
        /// Fixed after construction; eUnknown remains when neither test matches or the message is
        /// null.
        /// </summary>
        private readonly Emailtype etype;
        readonly MAPIExMessage mxMessage;

        protected WMailItemMapi(MAPIExMessage mxMessage, Emailtype etype)
        {
            this.etype = etype;
            this.mxMessage = mxMessage;
            if (mxMessage != null && this.etype == Emailtype.eUnknown)
            {
                var subject = mxMessage.Subject;
                // Replies win over forwards: a subject starting "RE:" is a reply even if the last
                // verb was Forward.
                if (IsRepliedTo(subject))
                {
                    this.etype = Emailtype.eReply;
                }
                else if (IsForwarded(subject))
                {
                    this.etype = Emailtype.eForward;
                }
            }
        }
        
        public static IWMailItem CreateInstance(MAPIExMessage mxMessage, Emailtype etype)
        {
            return new WMailItemMapi(mxMessage, etype);
        }

        public bool IsForwarded(string sNewSubject)
        {
            // A null subject becomes empty so the StartsWith calls below do not throw.
            if (sNewSubject == null)
                sNewSubject = string.Empty;

            // Any one of three tests is enough; the "FW:" test uppercases the subject first, so
            // "fw:" also matches.
            return (
                (LastVerbExecuted == 104) || // 104: Forward
                (sNewSubject.StartsWith(GlobalFunctions.LocalizedForwardPrefix(), StringComparison.CurrentCultureIgnoreCase) == true) || // LocalizedForwardPrefix
                (sNewSubject.ToUpperInvariant().StartsWith("FW:") == true) // English
                );
        }

        public bool IsRepliedTo(string sNewSubject)
        {
            var lastVerb = LastVerbExecuted;

            if (sNewSubject == null)
                sNewSubject = string.Empty;

            return (
                (lastVerb == 102) || // 102: Reply
                (lastVerb == 103) || // 103: ReplyAll
                (sNewSubject.StartsWith(GlobalFunctions.LocalizedReplyPrefix(), StringComparison.CurrentCultureIgnoreCase) == true) || // LocalizedReplyPrefix
                (sNewSubject.ToUpperInvariant().StartsWith("RE:") == true) // English
                );            
        }

        /// <summary>
        /// Any failure reading the property, including a null message, gives -1, which matches no
        /// verb code.
        /// </summary>
        protected int LastVerbExecuted
        {
            get
            {
                int nLastVerb = -1;

                try
                {
                    nLastVerb = mxMessage.GetLongProp(0x10810003); // PR_LAST_VERB_EXECUTED
                }
                catch
                {
                }
                return nLastVerb;
            }
        }

        public bool UpdateForwardReplyIcon(string sNewSubject)
        {
            Log.TraceEnter();

            if (mxMessage == null)
            {
                Log.TraceExit("MailItem is null");
                return false;
            }

            var result = true;
            try
            {
                // Unfiled messages are left alone and the method still returns true; false comes
                // only from a null message or an exception.
                if (IsFiled() || this.IsFiledMessageClass())
                {
                    switch (etype)
                    {
                        case Emailtype.eReply:
                            UpdateMessageClassOnReply();
                            break;
                        case Emailtype.eForward:
                            UpdateMessageClassOnForward();
                            break;
                        // With no stored type the new subject decides, e.g. "RE: x" takes the
                        // reply path; if neither test matches, nothing changes.
                        default:
                            if (IsRepliedTo(sNewSubject) == true)
                                UpdateMessageClassOnReply();
                            else if (IsForwarded(sNewSubject) == true)
                                UpdateMessageClassOnForward();
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                WProdCloudLog.PublishException(ExceptionType.INFO, e, e.Message);
                result = false;
            }

            Log.TraceExit();

            return result;
        }

        protected bool IsFiled()
        {
            return (mxMessage.FilingStatusCode == 2); // Current document was filed in the document manager
        }

        protected bool IsFiledMessageClass()
        {
            var result = false;
            try
            {
                var messageClass = mxMessage.MessageClass;
                // A class containing the first marker already matches, and that includes the
                // suffixed reply, forward and EAS forms listed after it. A null class throws, is
                // logged and gives false.
                result = messageClass.Contains("IPM.Note.WorkSite.Ems.Filed") ||
                    messageClass.Contains("IPM.Note.WorkSite.Ems.Filed.Re") ||
                    messageClass.Contains("IPM.Note.WorkSite.Ems.Filed.Fw") ||
                    messageClass.Contains("IPM.Note.WorkSite.Ems.Filed.Re.EAS") ||
                    messageClass.Contains("IPM.Note.WorkSite.Ems.Filed.Fw.EAS");
            }
            catch(Exception e)
            {
                WProdCloudLog.PublishException(ExceptionType.INFO, e, e.Message);                
            }

            return result;
        }

        /// <summary>
        /// Keeps the EAS suffix and the Sent-versus-Filed branch of the current class while
        /// switching to the reply form. For example, a class ending in ".Filed.Fw.EAS" becomes the
        /// Filed reply EAS class. Anything without the Sent marker ends up in the Filed family.
        /// </summary>
        protected void UpdateMessageClassOnReply()
        {
            var currentClass = mxMessage.MessageClass;
            if (currentClass.EndsWith(".EAS"))
            {
                if (currentClass.Contains(@"IPM.Note.WorkSite.Ems.Sent"))
                {
                    mxMessage.MessageClass = @"IPM.Note.WorkSite.Ems.Sent.Re.EAS";
                }
                else
                {
                    mxMessage.MessageClass = @"IPM.Note.WorkSite.Ems.Filed.Re.EAS";
                }
            }
            else if (currentClass.Contains(@"IPM.Note.WorkSite.Ems.Sent"))
            {
                mxMessage.MessageClass = @"IPM.Note.WorkSite.Ems.Sent.Re";
            }
            else
            {
                mxMessage.MessageClass = @"IPM.Note.WorkSite.Ems.Filed.Re";
            }
            mxMessage.IconIndex = -1; //Reset the filed icon on the MapiMessage
            // Commits the class and icon changes made above in one save.
            mxMessage.SaveChanges();
        }

        /// <summary>
        /// Mirrors the reply version with forward classes; the EAS and Sent branches are chosen the
        /// same way.
        /// </summary>
        protected void UpdateMessageClassOnForward()
        {
            var currentClass = mxMessage.MessageClass;
            if (currentClass.EndsWith(".EAS"))
            {
                if (currentClass.Contains(@"IPM.Note.WorkSite.Ems.Sent"))
                {
                    mxMessage.MessageClass = @"IPM.Note.WorkSite.Ems.Sent.Fw.EAS";
                }
                else
                {
                    mxMessage.MessageClass = @"IPM.Note.WorkSite.Ems.Filed.Fw.EAS";
                }
            }
            else if (currentClass.Contains(@"IPM.Note.WorkSite.Ems.Sent"))
            {
                mxMessage.MessageClass = @"IPM.Note.WorkSite.Ems.Sent.Fw";
            }
            else
            {
                mxMessage.MessageClass = @"IPM.Note.WorkSite.Ems.Filed.Fw";
            }
            mxMessage.IconIndex = -1; //Reset the filed icon on the MapiMessage
            mxMessage.SaveChanges();
        }

        public string FilingDocumentId
        {
            get
            {
                // Returns an empty string when reading the ID fails, whereas
                // GetFilingDocIdFromMapi returns null in that case.
                var docId = string.Empty;

                try
                {
                    docId = mxMessage.FilingDocumentID;
                }
                catch
                {
                }

                return docId;
            }
        }
        public string GetFilingDocIdFromMapi()
        {
            string docId = null;

            try
            {
                docId = mxMessage.FilingDocumentID;
            }
            catch
            {
            }

            return docId;
        }
    }
}
