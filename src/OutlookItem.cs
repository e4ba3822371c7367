/*
 * Wraps one Outlook COM item, which may be any of sixteen interop item types, behind a single
 * class so callers can read identifiers, folders, sender data and properties, or save and delete
 * it, without checking its type. The constructor detects the type once, stores it in m_ItemType
 * and fills the one matching typed field. Most members then switch on m_ItemType after
 * ValidOutlookItem confirms that field is set, while the identifier and folder members re-test the
 * raw object with a chain of as casts. Getters mostly publish failures through WProdCloudLog and
 * fall back to an empty string, null, false or a default value, but Save rethrows and several
 * folder members let COM errors through. Appointment folder access goes through
 * InternalAppointmentItem, which can substitute the item's parent appointment, and Destroy
 * releases the COM reference only for mail items.
 */
using System;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Win32;
using System.Diagnostics;
using System.Runtime.InteropServices;

using daldaTia;
using daldaTia.iwObjects;
using daldaTia.Utilities;
using Interop.IMANMAPI;

namespace teldeRa
{
    /// <summary>
    /// This class is a wrapper on top of existing Outlook classes to do various stuff
    /// </summary>
    /// 
    public class OutlookItem
    {
        /// <summary>
        /// The object passed to the constructor, kept untyped. IsMail and the cast-chain members
        /// such as EntryID, StoreID, Parent and GetFolderFromID test this field directly rather
        /// than reading m_ItemType. The typed fields below are this same reference seen through an
        /// interop interface, because an as cast keeps reference identity.
        /// </summary>
        protected object m_outlookitem;

        /// <summary>
        /// At most one of these sixteen typed fields is non-null after construction, because
        /// DetermineItemType fills only the first interface the object matches and then returns.
        /// Switch-based members read the field for m_ItemType without their own null check and rely
        /// on ValidOutlookItem for that. The cast-chain getters also write these fields, but they
        /// test the same object in the same order as DetermineItemType, so the detected field gets
        /// the same reference again and the earlier fields stay null.
        /// </summary>
        protected MailItem m_MailItem;
        protected AppointmentItem m_AppointmentItem;
        protected ContactItem m_ContactItem;
        protected DistListItem m_DistListItem;
        protected DocumentItem m_DocumentItem;
        protected JournalItem m_JournalItem;
        protected MeetingItem m_MeetingItem;
        protected NoteItem m_NoteItem;
        protected PostItem m_PostItem;
        protected RemoteItem m_RemoteItem;
        protected ReportItem m_ReportItem;
        protected TaskItem m_TaskItem;
        protected TaskRequestAcceptItem m_TaskRequestAcceptItem;
        protected TaskRequestDeclineItem m_TaskRequestDeclineItem;
        protected TaskRequestItem m_TaskRequestItem;
        protected TaskRequestUpdateItem m_TaskRequestUpdateItem;

        /// <summary>
        /// This class assigns it only in the constructor. It is eNone when the object is null,
        /// matches none of the tested interfaces, or a test throws. Every switch-based member takes
        /// its default branch for eNone, so it returns its fallback value after ValidOutlookItem
        /// has logged an error.
        /// </summary>
        protected OutlookItemType m_ItemType;

        /// <summary>
        /// Type detection runs immediately, so a null or unrecognised object is accepted without an
        /// exception and simply yields Type == eNone.
        /// </summary>
        public OutlookItem(object outlookitem)
        {
            m_outlookitem = outlookitem;
            // This must come after m_outlookitem is assigned, because DetermineItemType reads that
            // field. As a side effect it also fills the matching typed field.
            m_ItemType = DetermineItemType();
        }


        /// <summary>
        /// Releases the COM reference only through m_MailItem, so it has an effect only for mail
        /// items; the typed fields of other kinds are left untouched. Because m_MailItem is the
        /// same reference the constructor received, the caller's wrapper is released too. Once its
        /// count reaches zero, any later call through it throws InvalidComObjectException. The
        /// field is not cleared, so ValidOutlookItem still reports true afterwards.
        /// </summary>
        public void Destroy()
        {
           
                if (m_MailItem != null)
                    Marshal.ReleaseComObject(m_MailItem);



        }

        /// <summary>
        /// Reports the type chosen at construction. It is not re-evaluated, even after Destroy or
        /// Delete.
        /// </summary>
        public OutlookItemType Type { get { return m_ItemType; } }

        /// <summary>
        /// Maps the raw object to an OutlookItemType by testing each interop interface in a fixed
        /// order, storing the cast reference in the matching field and returning at the first
        /// match. The order decides the result if an object answers to more than one interface, and
        /// the cast chains in the getters below follow the same order. Example: an object that
        /// passes the MailItem test sets m_MailItem and returns eMailItem, and no later interface
        /// is queried.
        /// </summary>
        OutlookItemType DetermineItemType()
        {
            try
            {
                // A null object skips every test and drops through to eNone.
                if (m_outlookitem != null)
                {
                    if (m_outlookitem is MailItem)
                    {
                        m_MailItem = m_outlookitem as MailItem;
                        return OutlookItemType.eMailItem;
                    }
                    if (m_outlookitem is AppointmentItem)
                    {
                        m_AppointmentItem = m_outlookitem as AppointmentItem;
                        return OutlookItemType.eAppointmentItem;
                    }
                    if (m_outlookitem is ContactItem)
                    {
                        m_ContactItem = m_outlookitem as ContactItem;
                        return OutlookItemType.eContactItem;
                    }
                    if (m_outlookitem is DistListItem)
                    {
                        m_DistListItem = m_outlookitem as DistListItem;
                        return OutlookItemType.eDistListItem;
                    }
                    if (m_outlookitem is DocumentItem)
                    {
                        m_DocumentItem = m_outlookitem as DocumentItem;
                        return OutlookItemType.eDocumentItem;
                    }
                    if (m_outlookitem is JournalItem)
                    {
                        m_JournalItem = m_outlookitem as JournalItem;
                        return OutlookItemType.eJournalItem;
                    }
                    if (m_outlookitem is MeetingItem)
                    {
                        m_MeetingItem = m_outlookitem as MeetingItem;
                        return OutlookItemType.eMeetingItem;
                    }
                    if (m_outlookitem is NoteItem)
                    {
                        m_NoteItem = m_outlookitem as NoteItem;
                        return OutlookItemType.eNoteItem;
                    }
                    if (m_outlookitem is PostItem)
                    {
                        m_PostItem = m_outlookitem as PostItem;
                        return OutlookItemType.ePostItem;
                    }
                    if (m_outlookitem is RemoteItem)
                    {
                        m_RemoteItem = m_outlookitem as RemoteItem;
                        return OutlookItemType.eRemoteItem;
                    }
                    if (m_outlookitem is ReportItem)
                    {
                        m_ReportItem = m_outlookitem as ReportItem;
                        return OutlookItemType.eReportItem;
                    }
                    if (m_outlookitem is TaskItem)
                    {
                        m_TaskItem = m_outlookitem as TaskItem;
                        return OutlookItemType.eTaskItem;
                    }
                    if (m_outlookitem is TaskRequestAcceptItem)
                    {
                        m_TaskRequestAcceptItem = m_outlookitem as TaskRequestAcceptItem;
                        return OutlookItemType.eTaskRequestAcceptItem;
                    }
                    if (m_outlookitem is TaskRequestDeclineItem)
                    {
                        m_TaskRequestDeclineItem = m_outlookitem as TaskRequestDeclineItem;
                        return OutlookItemType.eTaskRequestDeclineItem;
                    }
                    if (m_outlookitem is TaskRequestItem)
                    {
                        m_TaskRequestItem = m_outlookitem as TaskRequestItem;
                        return OutlookItemType.eTaskRequestItem;
                    }
                    if (m_outlookitem is TaskRequestUpdateItem)
                    {
                        m_TaskRequestUpdateItem = m_outlookitem as TaskRequestUpdateItem;
                        return OutlookItemType.eTaskRequestUpdateItem;
                    }
                }
            }
            catch (Exception x) { WProdCloudLog.PublishException(ExceptionType.ERROR, x, "DetermineItemType"); }

            // Reached for null, for an object that matches none of the sixteen interfaces, and
            // after a published exception. In each of these cases every typed field stays null,
            // because a field is assigned only just before its return.
            return OutlookItemType.eNone;
        }

        /// <summary>
        /// This is the guard used by every switch-based member. It is true only when the typed
        /// field for m_ItemType is non-null. For eNone it logs an error and returns false, so each
        /// read of a switch-based member on an unrecognised item writes one error line in addition
        /// to returning its fallback.
        /// </summary>
        bool ValidOutlookItem
        {
            get
            {
                bool bResult = false;

                // Each case checks only the field that matches m_ItemType. eNone, and any other
                // value without a case, takes the default branch and leaves bResult false.
                switch (m_ItemType)
                {
                    case OutlookItemType.eMailItem: bResult = m_MailItem != null; break;
                    case OutlookItemType.eMeetingItem: bResult = m_MeetingItem != null; break;
                    case OutlookItemType.eAppointmentItem: bResult = m_AppointmentItem != null; break;
                    case OutlookItemType.eContactItem: bResult = m_ContactItem != null; break;
                    case OutlookItemType.eDistListItem: bResult = m_DistListItem != null; break;
                    case OutlookItemType.eDocumentItem: bResult = m_DocumentItem != null; break;
                    case OutlookItemType.eJournalItem: bResult = m_JournalItem != null; break;
                    case OutlookItemType.eNoteItem: bResult = m_NoteItem != null; break;
                    case OutlookItemType.ePostItem: bResult = m_PostItem != null; break;
                    case OutlookItemType.eRemoteItem: bResult = m_RemoteItem != null; break;
                    case OutlookItemType.eReportItem: bResult = m_ReportItem != null; break;
                    case OutlookItemType.eTaskItem: bResult = m_TaskItem != null; break;
                    case OutlookItemType.eTaskRequestAcceptItem: bResult = m_TaskRequestAcceptItem != null; break;
                    case OutlookItemType.eTaskRequestDeclineItem: bResult = m_TaskRequestDeclineItem != null; break;
                    case OutlookItemType.eTaskRequestItem: bResult = m_TaskRequestItem != null; break;
                    case OutlookItemType.eTaskRequestUpdateItem: bResult = m_TaskRequestUpdateItem != null; break;
                    default: break;
                }

                // The error is logged on every failed check, including the routine case of a null
                // or unrecognised item, so repeated getter calls repeat the log line.
                if (!bResult)
                {
                    Log.Error("Unknown Outlook Item = ValidOutlookItem");
                }
                return bResult;
            }
        }

        /// <summary>
        /// Tests m_outlookitem directly instead of reading m_ItemType. For a null object the is
        /// test is false, so IsMail is false without any log entry, unlike the switch-based
        /// members.
        /// </summary>
        public bool IsMail
        {
            get
            {
                bool bIsMail = false;
                if (m_outlookitem is MailItem)
                {
                    bIsMail = true;
                }
                return bIsMail;
            }
        }

        /// <summary>
        /// Reads EntryID by re-testing the raw object with as casts in the same order as
        /// DetermineItemType and returning at the first match, rather than switching on m_ItemType.
        /// Each step overwrites the corresponding typed field with its cast result. There is no try
        /// block, so a COM error from EntryID reaches the caller.
        /// </summary>
        public string EntryID
        {
            get
            {
                m_MailItem = m_outlookitem as MailItem;
                if (m_MailItem != null)
                {
                    return m_MailItem.EntryID;
                }
                m_AppointmentItem = m_outlookitem as AppointmentItem;
                if (m_AppointmentItem != null)
                {
                    return m_AppointmentItem.EntryID;
                }
                m_ContactItem = m_outlookitem as ContactItem;
                if (m_ContactItem != null)
                {
                    return m_ContactItem.EntryID;
                }
                m_DistListItem = m_outlookitem as DistListItem;
                if (m_DistListItem != null)
                {
                    return m_DistListItem.EntryID;
                }
                m_DocumentItem = m_outlookitem as DocumentItem;
                if (m_DocumentItem != null)
                {
                    return m_DocumentItem.EntryID;
                }
                m_JournalItem = m_outlookitem as JournalItem;
                if (m_JournalItem != null)
                {
                    return m_JournalItem.EntryID;
                }
                m_MeetingItem = m_outlookitem as MeetingItem;
                if (m_MeetingItem != null)
                {
                    return m_MeetingItem.EntryID;
                }
                m_NoteItem = m_outlookitem as NoteItem;
                if (m_NoteItem != null)
                {
                    return m_NoteItem.EntryID;
                }
                m_PostItem = m_outlookitem as PostItem;
                if (m_PostItem != null)
                {
                    return m_PostItem.EntryID;
                }
                m_RemoteItem = m_outlookitem as RemoteItem;
                if (m_RemoteItem != null)
                {
                    return m_RemoteItem.EntryID;
                }
                m_ReportItem = m_outlookitem as ReportItem;
                if (m_ReportItem != null)
                {
                    return m_ReportItem.EntryID;
                }
                m_TaskItem = m_outlookitem as TaskItem;
                if (m_TaskItem != null)
                {
                    return m_TaskItem.EntryID;
                }
                m_TaskRequestAcceptItem = m_outlookitem as TaskRequestAcceptItem;
                if (m_TaskRequestAcceptItem != null)
                {
                    return m_TaskRequestAcceptItem.EntryID;
                }
                m_TaskRequestDeclineItem = m_outlookitem as TaskRequestDeclineItem;
                if (m_TaskRequestDeclineItem != null)
                {
                    return m_TaskRequestDeclineItem.EntryID;
                }
                m_TaskRequestItem = m_outlookitem as TaskRequestItem;
                if (m_TaskRequestItem != null)
                {
                    return m_TaskRequestItem.EntryID;
                }
                m_TaskRequestUpdateItem = m_outlookitem as TaskRequestUpdateItem;
                if (m_TaskRequestUpdateItem != null)
                {
                    return m_TaskRequestUpdateItem.EntryID;
                }
                // For a null or unrecognised object the result is an empty string, not null, and
                // nothing is logged.
                return "";
            }
        }
		/// <summary>
		/// Uses the same as-cast chain and order as EntryID to return ConversationIndex. With no
		/// try block, COM errors propagate to the caller, and an unrecognised object yields an
		/// empty string.
		/// </summary>
		public string ConversationIndex
		{
			get
			{
				m_MailItem = m_outlookitem as MailItem;
				if (m_MailItem != null)
				{
					return m_MailItem.ConversationIndex;
				}
				m_AppointmentItem = m_outlookitem as AppointmentItem;
				if (m_AppointmentItem != null)
				{
					return m_AppointmentItem.ConversationIndex;
				}
				m_ContactItem = m_outlookitem as ContactItem;
				if (m_ContactItem != null)
				{
					return m_ContactItem.ConversationIndex;
				}
				m_DistListItem = m_outlookitem as DistListItem;
				if (m_DistListItem != null)
				{
					return m_DistListItem.ConversationIndex;
				}
				m_DocumentItem = m_outlookitem as DocumentItem;
				if (m_DocumentItem != null)
				{
					return m_DocumentItem.ConversationIndex;
				}
				m_JournalItem = m_outlookitem as JournalItem;
				if (m_JournalItem != null)
				{
					return m_JournalItem.ConversationIndex;
				}
				m_MeetingItem = m_outlookitem as MeetingItem;
				if (m_MeetingItem != null)
				{
					return m_MeetingItem.ConversationIndex;
				}
				// A NoteItem gets an empty string without reading any property from the note.
				m_NoteItem = m_outlookitem as NoteItem;
				if (m_NoteItem != null)
				{
					return "";
				}
				m_PostItem = m_outlookitem as PostItem;
				if (m_PostItem != null)
				{
					return m_PostItem.ConversationIndex;
				}
				m_RemoteItem = m_outlookitem as RemoteItem;
				if (m_RemoteItem != null)
				{
					return m_RemoteItem.ConversationIndex;
				}
				m_ReportItem = m_outlookitem as ReportItem;
				if (m_ReportItem != null)
				{
					return m_ReportItem.ConversationIndex;
				}
				m_TaskItem = m_outlookitem as TaskItem;
				if (m_TaskItem != null)
				{
					return m_TaskItem.ConversationIndex;
				}
				m_TaskRequestAcceptItem = m_outlookitem as TaskRequestAcceptItem;
				if (m_TaskRequestAcceptItem != null)
				{
					return m_TaskRequestAcceptItem.ConversationIndex;
				}
				m_TaskRequestDeclineItem = m_outlookitem as TaskRequestDeclineItem;
				if (m_TaskRequestDeclineItem != null)
				{
					return m_TaskRequestDeclineItem.ConversationIndex;
				}
				m_TaskRequestItem = m_outlookitem as TaskRequestItem;
				if (m_TaskRequestItem != null)
				{
					return m_TaskRequestItem.ConversationIndex;
				}
				m_TaskRequestUpdateItem = m_outlookitem as TaskRequestUpdateItem;
				if (m_TaskRequestUpdateItem != null)
				{
					return m_TaskRequestUpdateItem.ConversationIndex;
				}
				return "";
			}
		}

		/// <summary>
		/// Finds the store of the item's containing folder by casting Parent to MAPIFolder and
		/// reading its StoreID. If Parent is not a MAPIFolder, the explicit cast throws
		/// InvalidCastException. With no try block, that exception and any COM error reach the
		/// caller. An unrecognised object returns an empty string.
		/// </summary>
		public string StoreID
        {
            get
            {
                m_MailItem = m_outlookitem as MailItem;
                if (m_MailItem != null)
                {
                    return (((MAPIFolder)m_MailItem.Parent)).StoreID;
                }
                m_AppointmentItem = m_outlookitem as AppointmentItem;
                if (m_AppointmentItem != null)
                {
                    // Appointments go through InternalAppointmentItem, which may hand back the
                    // appointment's parent appointment, so the store read here is then that
                    // appointment's folder. If InternalAppointmentItem returns null, reading
                    // Parent throws NullReferenceException to the caller.
                    return (((MAPIFolder)InternalAppointmentItem.Parent)).StoreID;
                }
                m_ContactItem = m_outlookitem as ContactItem;
                if (m_ContactItem != null)
                {
                    return (((MAPIFolder)m_ContactItem.Parent)).StoreID;
                }
                m_DistListItem = m_outlookitem as DistListItem;
                if (m_DistListItem != null)
                {
                    return (((MAPIFolder)m_DistListItem.Parent)).StoreID;
                }
                m_DocumentItem = m_outlookitem as DocumentItem;
                if (m_DocumentItem != null)
                {
                    return (((MAPIFolder)m_DocumentItem.Parent)).StoreID;
                }
                m_JournalItem = m_outlookitem as JournalItem;
                if (m_JournalItem != null)
                {
                    return (((MAPIFolder)m_JournalItem.Parent)).StoreID;
                }
                m_MeetingItem = m_outlookitem as MeetingItem;
                if (m_MeetingItem != null)
                {
                    return (((MAPIFolder)m_MeetingItem.Parent)).StoreID;
                }
                m_NoteItem = m_outlookitem as NoteItem;
                if (m_NoteItem != null)
                {
                    return (((MAPIFolder)m_NoteItem.Parent)).StoreID;
                }
                m_PostItem = m_outlookitem as PostItem;
                if (m_PostItem != null)
                {
                    return (((MAPIFolder)m_PostItem.Parent)).StoreID;
                }
                m_RemoteItem = m_outlookitem as RemoteItem;
                if (m_RemoteItem != null)
                {
                    return (((MAPIFolder)m_RemoteItem.Parent)).StoreID;
                }
                m_ReportItem = m_outlookitem as ReportItem;
                if (m_ReportItem != null)
                {
                    return (((MAPIFolder)m_ReportItem.Parent)).StoreID;
                }
                m_TaskItem = m_outlookitem as TaskItem;
                if (m_TaskItem != null)
                {
                    return (((MAPIFolder)m_TaskItem.Parent)).StoreID;
                }
                m_TaskRequestAcceptItem = m_outlookitem as TaskRequestAcceptItem;
                if (m_TaskRequestAcceptItem != null)
                {
                    return (((MAPIFolder)m_TaskRequestAcceptItem.Parent)).StoreID;
                }
                m_TaskRequestDeclineItem = m_outlookitem as TaskRequestDeclineItem;
                if (m_TaskRequestDeclineItem != null)
                {
                    return (((MAPIFolder)m_TaskRequestDeclineItem.Parent)).StoreID;
                }
                m_TaskRequestItem = m_outlookitem as TaskRequestItem;
                if (m_TaskRequestItem != null)
                {
                    return (((MAPIFolder)m_TaskRequestItem.Parent)).StoreID;
                }
                m_TaskRequestUpdateItem = m_outlookitem as TaskRequestUpdateItem;
                if (m_TaskRequestUpdateItem != null)
                {
                    return (((MAPIFolder)m_TaskRequestUpdateItem.Parent)).StoreID;
                }
                return "";
            }

        }

        /// <summary>
        /// Returns the EntryID of the folder that holds the item. It uses the same
        /// Parent-as-MAPIFolder cast, appointment handling and error behaviour as StoreID. Together
        /// with StoreID, it yields the folder and store identifiers that GetFolderFromID takes as
        /// its two arguments.
        /// </summary>
        public string ParentEntryID
        {
            get
            {
                m_MailItem = m_outlookitem as MailItem;
                if (m_MailItem != null)
                {
                    return (((MAPIFolder)m_MailItem.Parent)).EntryID;
                }
                m_AppointmentItem = m_outlookitem as AppointmentItem;
                if (m_AppointmentItem != null)
                {
                    return (((MAPIFolder)InternalAppointmentItem.Parent)).EntryID;
                }
                m_ContactItem = m_outlookitem as ContactItem;
                if (m_ContactItem != null)
                {
                    return (((MAPIFolder)m_ContactItem.Parent)).EntryID;
                }
                m_DistListItem = m_outlookitem as DistListItem;
                if (m_DistListItem != null)
                {
                    return (((MAPIFolder)m_DistListItem.Parent)).EntryID;
                }
                m_DocumentItem = m_outlookitem as DocumentItem;
                if (m_DocumentItem != null)
                {
                    return (((MAPIFolder)m_DocumentItem.Parent)).EntryID;
                }
                m_JournalItem = m_outlookitem as JournalItem;
                if (m_JournalItem != null)
                {
                    return (((MAPIFolder)m_JournalItem.Parent)).EntryID;
                }
                m_MeetingItem = m_outlookitem as MeetingItem;
                if (m_MeetingItem != null)
                {
                    return (((MAPIFolder)m_MeetingItem.Parent)).EntryID;
                }
                m_NoteItem = m_outlookitem as NoteItem;
                if (m_NoteItem != null)
                {
                    return (((MAPIFolder)m_NoteItem.Parent)).EntryID;
                }
                m_PostItem = m_outlookitem as PostItem;
                if (m_PostItem != null)
                {
                    return (((MAPIFolder)m_PostItem.Parent)).EntryID;
                }
                m_RemoteItem = m_outlookitem as RemoteItem;
                if (m_RemoteItem != null)
                {
                    return (((MAPIFolder)m_RemoteItem.Parent)).EntryID;
                }
                m_ReportItem = m_outlookitem as ReportItem;
                if (m_ReportItem != null)
                {
                    return (((MAPIFolder)m_ReportItem.Parent)).EntryID;
                }
                m_TaskItem = m_outlookitem as TaskItem;
                if (m_TaskItem != null)
                {
                    return (((MAPIFolder)m_TaskItem.Parent)).EntryID;
                }
                m_TaskRequestAcceptItem = m_outlookitem as TaskRequestAcceptItem;
                if (m_TaskRequestAcceptItem != null)
                {
                    return (((MAPIFolder)m_TaskRequestAcceptItem.Parent)).EntryID;
                }
                m_TaskRequestDeclineItem = m_outlookitem as TaskRequestDeclineItem;
                if (m_TaskRequestDeclineItem != null)
                {
                    return (((MAPIFolder)m_TaskRequestDeclineItem.Parent)).EntryID;
                }
                m_TaskRequestItem = m_outlookitem as TaskRequestItem;
                if (m_TaskRequestItem != null)
                {
                    return (((MAPIFolder)m_TaskRequestItem.Parent)).EntryID;
                }
                m_TaskRequestUpdateItem = m_outlookitem as TaskRequestUpdateItem;
                if (m_TaskRequestUpdateItem != null)
                {
                    return (((MAPIFolder)m_TaskRequestUpdateItem.Parent)).EntryID;
                }
                return "";
            }

        }

        /// <summary>
        /// Returns the item's Parent as an untyped object without casting it, so unlike StoreID it
        /// does not assume the parent is a folder. Appointments again go through
        /// InternalAppointmentItem, and a null result there makes this getter throw
        /// NullReferenceException. There is no try block.
        /// </summary>
        public object Parent
        {
            get
            {
                m_MailItem = m_outlookitem as MailItem;
                if (m_MailItem != null)
                {
                    return m_MailItem.Parent;
                }
                m_AppointmentItem = m_outlookitem as AppointmentItem;
                if (m_AppointmentItem != null)
                {
                    return InternalAppointmentItem.Parent;
                }
                m_ContactItem = m_outlookitem as ContactItem;
                if (m_ContactItem != null)
                {
                    return m_ContactItem.Parent;
                }
                m_DistListItem = m_outlookitem as DistListItem;
                if (m_DistListItem != null)
                {
                    return m_DistListItem.Parent;
                }
                m_DocumentItem = m_outlookitem as DocumentItem;
                if (m_DocumentItem != null)
                {
                    return m_DocumentItem.Parent;
                }
                m_JournalItem = m_outlookitem as JournalItem;
                if (m_JournalItem != null)
                {
                    return m_JournalItem.Parent;
                }
                m_MeetingItem = m_outlookitem as MeetingItem;
                if (m_MeetingItem != null)
                {
                    return m_MeetingItem.Parent;
                }
                m_NoteItem = m_outlookitem as NoteItem;
                if (m_NoteItem != null)
                {
                    return m_NoteItem.Parent;
                }
                m_PostItem = m_outlookitem as PostItem;
                if (m_PostItem != null)
                {
                    return m_PostItem.Parent;
                }
                m_RemoteItem = m_outlookitem as RemoteItem;
                if (m_RemoteItem != null)
                {
                    return m_RemoteItem.Parent;
                }
                m_ReportItem = m_outlookitem as ReportItem;
                if (m_ReportItem != null)
                {
                    return m_ReportItem.Parent;
                }
                m_TaskItem = m_outlookitem as TaskItem;
                if (m_TaskItem != null)
                {
                    return m_TaskItem.Parent;
                }
                m_TaskRequestAcceptItem = m_outlookitem as TaskRequestAcceptItem;
                if (m_TaskRequestAcceptItem != null)
                {
                    return m_TaskRequestAcceptItem.Parent;
                }
                m_TaskRequestDeclineItem = m_outlookitem as TaskRequestDeclineItem;
                if (m_TaskRequestDeclineItem != null)
                {
                    return m_TaskRequestDeclineItem.Parent;
                }
                m_TaskRequestItem = m_outlookitem as TaskRequestItem;
                if (m_TaskRequestItem != null)
                {
                    return m_TaskRequestItem.Parent;
                }
                m_TaskRequestUpdateItem = m_outlookitem as TaskRequestUpdateItem;
                if (m_TaskRequestUpdateItem != null)
                {
                    return m_TaskRequestUpdateItem.Parent;
                }


                // When no interface matches, the result is an empty string rather than null.
                // Callers that test for null, or cast the result to MAPIFolder, must allow for a
                // string here.
                return "";
            }

        }

        /// <summary>
        /// The method is virtual so that derived wrappers can change the save. A failure is logged
        /// and rethrown.
        /// </summary>
        public virtual void Save()
        {
            try
            {
                // For an unrecognised item ValidOutlookItem is false, so Save returns without
                // saving and without throwing; only the error logged by the guard shows that
                // nothing happened.
                if (ValidOutlookItem)
                {
                    // Only the sixteen detected kinds have cases. Any other OutlookItemType value
                    // fails ValidOutlookItem first and never reaches this switch.
                    switch (m_ItemType)
                    {
                        case OutlookItemType.eMailItem: m_MailItem.Save(); break;
                        case OutlookItemType.eMeetingItem: m_MeetingItem.Save(); break;
                        case OutlookItemType.eAppointmentItem: m_AppointmentItem.Save(); break;
                        case OutlookItemType.eContactItem: m_ContactItem.Save(); break;
                        case OutlookItemType.eDistListItem: m_DistListItem.Save(); break;
                        case OutlookItemType.eDocumentItem: m_DocumentItem.Save(); break;
                        case OutlookItemType.eJournalItem: m_JournalItem.Save(); break;
                        case OutlookItemType.eNoteItem: m_NoteItem.Save(); break;
                        case OutlookItemType.ePostItem: m_PostItem.Save(); break;
                        case OutlookItemType.eRemoteItem: m_RemoteItem.Save(); break;
                        case OutlookItemType.eReportItem: m_ReportItem.Save(); break;
                        case OutlookItemType.eTaskItem: m_TaskItem.Save(); break;
                        case OutlookItemType.eTaskRequestAcceptItem: m_TaskRequestAcceptItem.Save(); break;
                        case OutlookItemType.eTaskRequestDeclineItem: m_TaskRequestDeclineItem.Save(); break;
                        case OutlookItemType.eTaskRequestItem: m_TaskRequestItem.Save(); break;
                        case OutlookItemType.eTaskRequestUpdateItem: m_TaskRequestUpdateItem.Save(); break;
                        default: break;
                    }
                }
            }
            catch (Exception x)
            {
                WProdCloudLog.PublishException(ExceptionType.ERROR, x, "Save");
                // Every failure is rethrown, so the caller can tell that the save did not happen.
                throw;
            }

        }

        /// <summary>
        /// Writes the item to strFileName in the oType format by dispatching on m_ItemType. Unlike
        /// Save, failures are only published and then swallowed, so the call returns normally
        /// whether or not the file was written. For an unrecognised item nothing is written and
        /// only the guard's error is logged.
        /// </summary>
        public void SaveAs(string strFileName, OlSaveAsType oType)
        {
            try
            {
                if (ValidOutlookItem)
                {
                    switch (m_ItemType)
                    {
                        case OutlookItemType.eMailItem: m_MailItem.SaveAs(strFileName, oType); break;
                        case OutlookItemType.eMeetingItem: m_MeetingItem.SaveAs(strFileName, oType); break;
                        case OutlookItemType.eAppointmentItem: m_AppointmentItem.SaveAs(strFileName, oType); break;
                        case OutlookItemType.eContactItem: m_ContactItem.SaveAs(strFileName, oType); break;
                        case OutlookItemType.eDistListItem: m_DistListItem.SaveAs(strFileName, oType); break;
                        case OutlookItemType.eDocumentItem: m_DocumentItem.SaveAs(strFileName, oType); break;
                        case OutlookItemType.eJournalItem: m_JournalItem.SaveAs(strFileName, oType); break;
                        case OutlookItemType.eNoteItem: m_NoteItem.SaveAs(strFileName, oType); break;
                        case OutlookItemType.ePostItem: m_PostItem.SaveAs(strFileName, oType); break;
                        case OutlookItemType.eRemoteItem: m_RemoteItem.SaveAs(strFileName, oType); break;
                        case OutlookItemType.eReportItem: m_ReportItem.SaveAs(strFileName, oType); break;
                        case OutlookItemType.eTaskItem: m_TaskItem.SaveAs(strFileName, oType); break;
                        case OutlookItemType.eTaskRequestAcceptItem: m_TaskRequestAcceptItem.SaveAs(strFileName, oType); break;
                        case OutlookItemType.eTaskRequestDeclineItem: m_TaskRequestDeclineItem.SaveAs(strFileName, oType); break;
                        case OutlookItemType.eTaskRequestItem: m_TaskRequestItem.SaveAs(strFileName, oType); break;
                        case OutlookItemType.eTaskRequestUpdateItem: m_TaskRequestUpdateItem.SaveAs(strFileName, oType); break;
                        default: break;
                    }
                }
            }
            catch (Exception x)
            {
                WProdCloudLog.PublishException(ExceptionType.ERROR, x, "SaveAs");
            }

        }

        /// <summary>
        /// Deletes the wrapped item through its typed interface. Exceptions are published and
        /// swallowed, so a failed delete also returns normally. Afterwards the wrapper keeps its
        /// references and its m_ItemType, and it does not clear any field.
        /// </summary>
        public void Delete()
        {
            try
            {
                if (ValidOutlookItem)
                {
                    // The item type is logged at info level on each delete of a recognised item,
                    // before the switch runs.
                    Log.Info("Item Type: " + m_ItemType.ToString());
                    switch (m_ItemType)
                    {
                        case OutlookItemType.eMailItem: m_MailItem.Delete(); break;
                        case OutlookItemType.eMeetingItem: m_MeetingItem.Delete(); break;
                        case OutlookItemType.eAppointmentItem: m_AppointmentItem.Delete(); break;
                        case OutlookItemType.eContactItem: m_ContactItem.Delete(); break;
                        case OutlookItemType.eDistListItem: m_DistListItem.Delete(); break;
                        case OutlookItemType.eDocumentItem: m_DocumentItem.Delete(); break;
                        case OutlookItemType.eJournalItem: m_JournalItem.Delete(); break;
                        case OutlookItemType.eNoteItem: m_NoteItem.Delete(); break;
                        case OutlookItemType.ePostItem: m_PostItem.Delete(); break;
                        case OutlookItemType.eRemoteItem: m_RemoteItem.Delete(); break;
                        case OutlookItemType.eReportItem: m_ReportItem.Delete(); break;
                        case OutlookItemType.eTaskItem: m_TaskItem.Delete(); break;
                        case OutlookItemType.eTaskRequestAcceptItem: m_TaskRequestAcceptItem.Delete(); break;
                        case OutlookItemType.eTaskRequestDeclineItem: m_TaskRequestDeclineItem.Delete(); break;
                        case OutlookItemType.eTaskRequestItem: m_TaskRequestItem.Delete(); break;
                        case OutlookItemType.eTaskRequestUpdateItem: m_TaskRequestUpdateItem.Delete(); break;
                        default: break;
                    }
                }
            }
            catch (Exception x)
            {
                WProdCloudLog.PublishException(ExceptionType.ERROR, x, "Delete");
            }

        }

        /// <summary>
        /// Reaches the MAPIOBJECT of the session by walking from the item to its Parent as
        /// MAPIFolder, then to Application and Session. This is the namespace's MAPIOBJECT, not the
        /// item's own. There is no try block, so cast and COM errors propagate, and an unrecognised
        /// object returns an empty string typed as object.
        /// </summary>
        public object MAPIObject
        {
            get
            {
                m_MailItem = m_outlookitem as MailItem;
                if (m_MailItem != null)
                {

                    return ((MAPIFolder)m_MailItem.Parent).Application.Session.MAPIOBJECT;


                }
                m_AppointmentItem = m_outlookitem as AppointmentItem;
                if (m_AppointmentItem != null)
                {

                    return ((MAPIFolder)InternalAppointmentItem.Parent).Application.Session.MAPIOBJECT;
                }
                m_ContactItem = m_outlookitem as ContactItem;
                if (m_ContactItem != null)
                {
                    return ((MAPIFolder)m_ContactItem.Parent).Application.Session.MAPIOBJECT;
                }
                m_DistListItem = m_outlookitem as DistListItem;
                if (m_DistListItem != null)
                {
                    return ((MAPIFolder)m_DistListItem.Parent).Application.Session.MAPIOBJECT;
                }
                m_DocumentItem = m_outlookitem as DocumentItem;
                if (m_DocumentItem != null)
                {
                    return ((MAPIFolder)m_DocumentItem.Parent).Application.Session.MAPIOBJECT;
                }
                m_JournalItem = m_outlookitem as JournalItem;
                if (m_JournalItem != null)
                {
                    return ((MAPIFolder)m_JournalItem.Parent).Application.Session.MAPIOBJECT;
                }
                m_MeetingItem = m_outlookitem as MeetingItem;
                if (m_MeetingItem != null)
                {
                    return ((MAPIFolder)m_MeetingItem.Parent).Application.Session.MAPIOBJECT;
                }
                m_NoteItem = m_outlookitem as NoteItem;
                if (m_NoteItem != null)
                {
                    return ((MAPIFolder)m_NoteItem.Parent).Application.Session.MAPIOBJECT;
                }
                m_PostItem = m_outlookitem as PostItem;
                if (m_PostItem != null)
                {
                    return ((MAPIFolder)m_PostItem.Parent).Application.Session.MAPIOBJECT;
                }
                m_RemoteItem = m_outlookitem as RemoteItem;
                if (m_RemoteItem != null)
                {
                    return ((MAPIFolder)m_RemoteItem.Parent).Application.Session.MAPIOBJECT;
                }
                m_ReportItem = m_outlookitem as ReportItem;
                if (m_ReportItem != null)
                {
                    return ((MAPIFolder)m_ReportItem.Parent).Application.Session.MAPIOBJECT;
                }
                m_TaskItem = m_outlookitem as TaskItem;
                if (m_TaskItem != null)
                {
                    return ((MAPIFolder)m_TaskItem.Parent).Application.Session.MAPIOBJECT;
                }
                m_TaskRequestAcceptItem = m_outlookitem as TaskRequestAcceptItem;
                if (m_TaskRequestAcceptItem != null)
                {
                    return ((MAPIFolder)m_TaskRequestAcceptItem.Parent).Application.Session.MAPIOBJECT;
                }
                m_TaskRequestDeclineItem = m_outlookitem as TaskRequestDeclineItem;
                if (m_TaskRequestDeclineItem != null)
                {
                    return ((MAPIFolder)m_TaskRequestDeclineItem.Parent).Application.Session.MAPIOBJECT;
                }
                m_TaskRequestItem = m_outlookitem as TaskRequestItem;
                if (m_TaskRequestItem != null)
                {
                    return ((MAPIFolder)m_TaskRequestItem.Parent).Application.Session.MAPIOBJECT;
                }
                m_TaskRequestUpdateItem = m_outlookitem as TaskRequestUpdateItem;
                if (m_TaskRequestUpdateItem != null)
                {
                    return ((MAPIFolder)m_TaskRequestUpdateItem.Parent).Application.Session.MAPIOBJECT;
                }
                return "";
            }
        }

        /// <summary>
        /// Returns the Application exposed by the item's typed interface. The result is null when
        /// the item is unrecognised, or when the read throws, in which case the exception is
        /// published first. The Parent folder is not involved.
        /// </summary>
        public Microsoft.Office.Interop.Outlook.Application Application
        {
            get
            {
                Microsoft.Office.Interop.Outlook.Application app = null;
                try
                {
                    if (ValidOutlookItem)
                    {
                        switch (m_ItemType)
                        {
                            case OutlookItemType.eMailItem: app = m_MailItem.Application; break;
                            case OutlookItemType.eMeetingItem: app = m_MeetingItem.Application; break;
                            case OutlookItemType.eAppointmentItem: app = m_AppointmentItem.Application; break;
                            case OutlookItemType.eContactItem: app = m_ContactItem.Application; break;
                            case OutlookItemType.eDistListItem: app = m_DistListItem.Application; break;
                            case OutlookItemType.eDocumentItem: app = m_DocumentItem.Application; break;
                            case OutlookItemType.eJournalItem: app = m_JournalItem.Application; break;
                            case OutlookItemType.eNoteItem: app = m_NoteItem.Application; break;
                            case OutlookItemType.ePostItem: app = m_PostItem.Application; break;
                            case OutlookItemType.eRemoteItem: app = m_RemoteItem.Application; break;
                            case OutlookItemType.eReportItem: app = m_ReportItem.Application; break;
                            case OutlookItemType.eTaskItem: app = m_TaskItem.Application; break;
                            case OutlookItemType.eTaskRequestAcceptItem: app = m_TaskRequestAcceptItem.Application; break;
                            case OutlookItemType.eTaskRequestDeclineItem: app = m_TaskRequestDeclineItem.Application; break;
                            case OutlookItemType.eTaskRequestItem: app = m_TaskRequestItem.Application; break;
                            case OutlookItemType.eTaskRequestUpdateItem: app = m_TaskRequestUpdateItem.Application; break;
                            default: break;
                        }
                    }
                }
                catch (Exception x)
                {
                    WProdCloudLog.PublishException(ExceptionType.ERROR, x, "Application");
                }
                return app;
            }

        }

        /// <summary>
        /// Wraps the item's PropertyAccessor through PropertyAccessorWrapper.Create. It returns
        /// null without calling Create when no accessor could be read, either because the item is
        /// unrecognised or because a failure was logged. The method is virtual, so a derived
        /// wrapper can supply a different accessor.
        /// </summary>
        public virtual IPropertyAccessorWrapper GetPropertyAccessorWrapper()
        {
            PropertyAccessor ppPA = this.PropertyAccessor;
            if (ppPA == null)
            {
                return null;
            }
            else
            {
                return PropertyAccessorWrapper.Create(ppPA);
            }
        }

        /// <summary>
        /// Private dispatch used by GetPropertyAccessorWrapper and GetProperty. Errors are
        /// published and turned into a null result, which both callers check before using the
        /// accessor.
        /// </summary>
        PropertyAccessor PropertyAccessor
        {
            get
            {
                PropertyAccessor objPropertyAccessor = null;
                try
                {
                    if (ValidOutlookItem)
                    {
                        switch (m_ItemType)
                        {
                            case OutlookItemType.eMailItem: objPropertyAccessor = m_MailItem.PropertyAccessor; break;
                            case OutlookItemType.eMeetingItem: objPropertyAccessor = m_MeetingItem.PropertyAccessor; break;
                            case OutlookItemType.eAppointmentItem: objPropertyAccessor = m_AppointmentItem.PropertyAccessor; break;
                            case OutlookItemType.eContactItem: objPropertyAccessor = m_ContactItem.PropertyAccessor; break;
                            case OutlookItemType.eDistListItem: objPropertyAccessor = m_DistListItem.PropertyAccessor; break;
                            case OutlookItemType.eDocumentItem: objPropertyAccessor = m_DocumentItem.PropertyAccessor; break;
                            case OutlookItemType.eJournalItem: objPropertyAccessor = m_JournalItem.PropertyAccessor; break;
                            case OutlookItemType.eNoteItem: objPropertyAccessor = m_NoteItem.PropertyAccessor; break;
                            case OutlookItemType.ePostItem: objPropertyAccessor = m_PostItem.PropertyAccessor; break;
                            case OutlookItemType.eRemoteItem: objPropertyAccessor = m_RemoteItem.PropertyAccessor; break;
                            case OutlookItemType.eReportItem: objPropertyAccessor = m_ReportItem.PropertyAccessor; break;
                            case OutlookItemType.eTaskItem: objPropertyAccessor = m_TaskItem.PropertyAccessor; break;
                            case OutlookItemType.eTaskRequestAcceptItem: objPropertyAccessor = m_TaskRequestAcceptItem.PropertyAccessor; break;
                            case OutlookItemType.eTaskRequestDeclineItem: objPropertyAccessor = m_TaskRequestDeclineItem.PropertyAccessor; break;
                            case OutlookItemType.eTaskRequestItem: objPropertyAccessor = m_TaskRequestItem.PropertyAccessor; break;
                            case OutlookItemType.eTaskRequestUpdateItem: objPropertyAccessor = m_TaskRequestUpdateItem.PropertyAccessor; break;
                            default: break;
                        }
                    }

                }
                catch (Exception x)
                {
                    WProdCloudLog.PublishException(ExceptionType.ERROR, x, "PropertyAccessor");
                }
                return objPropertyAccessor;
            }
        }

        /// <summary>
        /// Returns the item's UserProperties collection. NoteItem has no case in this switch, so
        /// notes fall to the default branch and get null, as do unrecognised items and reads that
        /// throw.
        /// </summary>
        public UserProperties UserProperties
        {
            get
            {
                UserProperties objProperties = null;
                try
                {
                    if (ValidOutlookItem)
                    {
                        switch (m_ItemType)
                        {
                            case OutlookItemType.eMailItem: objProperties = m_MailItem.UserProperties; break;
                            case OutlookItemType.eMeetingItem: objProperties = m_MeetingItem.UserProperties; break;
                            case OutlookItemType.eAppointmentItem: objProperties = m_AppointmentItem.UserProperties; break;
                            case OutlookItemType.eContactItem: objProperties = m_ContactItem.UserProperties; break;
                            case OutlookItemType.eDistListItem: objProperties = m_DistListItem.UserProperties; break;
                            case OutlookItemType.eDocumentItem: objProperties = m_DocumentItem.UserProperties; break;
                            case OutlookItemType.eJournalItem: objProperties = m_JournalItem.UserProperties; break;
                            case OutlookItemType.ePostItem: objProperties = m_PostItem.UserProperties; break;
                            case OutlookItemType.eRemoteItem: objProperties = m_RemoteItem.UserProperties; break;
                            case OutlookItemType.eReportItem: objProperties = m_ReportItem.UserProperties; break;
                            case OutlookItemType.eTaskItem: objProperties = m_TaskItem.UserProperties; break;
                            case OutlookItemType.eTaskRequestAcceptItem: objProperties = m_TaskRequestAcceptItem.UserProperties; break;
                            case OutlookItemType.eTaskRequestDeclineItem: objProperties = m_TaskRequestDeclineItem.UserProperties; break;
                            case OutlookItemType.eTaskRequestItem: objProperties = m_TaskRequestItem.UserProperties; break;
                            case OutlookItemType.eTaskRequestUpdateItem: objProperties = m_TaskRequestUpdateItem.UserProperties; break;
                            default: break;
                        }
                    }

                }
                catch (Exception x)
                {
                    WProdCloudLog.PublishException(ExceptionType.ERROR, x, "UserProperties");
                }
                return objProperties;
            }
        }

        /// <summary>
        /// Returns the typed reference for the detected kind, which is the same object the
        /// constructor received, or null for eNone. The try block covers only the field reads and
        /// the ValidOutlookItem check. The property is virtual, so derived wrappers can return
        /// another object.
        /// </summary>
        public virtual object InternalItem
        {
            get
            {
                object objInternal = null;
                try
                {
                    if (ValidOutlookItem)
                    {
                        switch (m_ItemType)
                        {
                            case OutlookItemType.eMailItem: objInternal = m_MailItem; break;
                            case OutlookItemType.eMeetingItem: objInternal = m_MeetingItem; break;
                            case OutlookItemType.eAppointmentItem: objInternal = m_AppointmentItem; break;
                            case OutlookItemType.eContactItem: objInternal = m_ContactItem; break;
                            case OutlookItemType.eDistListItem: objInternal = m_DistListItem; break;
                            case OutlookItemType.eDocumentItem: objInternal = m_DocumentItem; break;
                            case OutlookItemType.eJournalItem: objInternal = m_JournalItem; break;
                            case OutlookItemType.eNoteItem: objInternal = m_NoteItem; break;
                            case OutlookItemType.ePostItem: objInternal = m_PostItem; break;
                            case OutlookItemType.eRemoteItem: objInternal = m_RemoteItem; break;
                            case OutlookItemType.eReportItem: objInternal = m_ReportItem; break;
                            case OutlookItemType.eTaskItem: objInternal = m_TaskItem; break;
                            case OutlookItemType.eTaskRequestAcceptItem: objInternal = m_TaskRequestAcceptItem; break;
                            case OutlookItemType.eTaskRequestDeclineItem: objInternal = m_TaskRequestDeclineItem; break;
                            case OutlookItemType.eTaskRequestItem: objInternal = m_TaskRequestItem; break;
                            case OutlookItemType.eTaskRequestUpdateItem: objInternal = m_TaskRequestUpdateItem; break;
                            default: break;
                        }
                    }

                }
                catch (Exception x)
                {
                    WProdCloudLog.PublishException(ExceptionType.ERROR, x, "InternalItem");
                }
                return objInternal;
            }
        }

        /// <summary>
        /// Gets or sets the item's MessageClass through a dispatch on m_ItemType. The getter
        /// returns an empty string for an unrecognised item or after a published failure.
        /// </summary>
        public virtual string MessageClass
        {
            get
            {
                string strMessageClass = string.Empty;
                try
                {
                    if (ValidOutlookItem)
                    {
                        switch (m_ItemType)
                        {
                            case OutlookItemType.eMailItem: strMessageClass = m_MailItem.MessageClass; break;
                            case OutlookItemType.eMeetingItem: strMessageClass = m_MeetingItem.MessageClass; break;
                            case OutlookItemType.eAppointmentItem: strMessageClass = m_AppointmentItem.MessageClass; break;
                            case OutlookItemType.eContactItem: strMessageClass = m_ContactItem.MessageClass; break;
                            case OutlookItemType.eDistListItem: strMessageClass = m_DistListItem.MessageClass; break;
                            case OutlookItemType.eDocumentItem: strMessageClass = m_DocumentItem.MessageClass; break;
                            case OutlookItemType.eJournalItem: strMessageClass = m_JournalItem.MessageClass; break;
                            case OutlookItemType.eNoteItem: strMessageClass = m_NoteItem.MessageClass; break;
                            case OutlookItemType.ePostItem: strMessageClass = m_PostItem.MessageClass; break;
                            case OutlookItemType.eRemoteItem: strMessageClass = m_RemoteItem.MessageClass; break;
                            case OutlookItemType.eReportItem: strMessageClass = m_ReportItem.MessageClass; break;
                            case OutlookItemType.eTaskItem: strMessageClass = m_TaskItem.MessageClass; break;
                            case OutlookItemType.eTaskRequestAcceptItem: strMessageClass = m_TaskRequestAcceptItem.MessageClass; break;
                            case OutlookItemType.eTaskRequestDeclineItem: strMessageClass = m_TaskRequestDeclineItem.MessageClass; break;
                            case OutlookItemType.eTaskRequestItem: strMessageClass = m_TaskRequestItem.MessageClass; break;
                            case OutlookItemType.eTaskRequestUpdateItem: strMessageClass = m_TaskRequestUpdateItem.MessageClass; break;
                            default: break;
                        }
                    }

                }
                catch (Exception x)
                {
                    WProdCloudLog.PublishException(ExceptionType.ERROR, x, "MessageClass");
                }
                return strMessageClass;
            }
            // Nothing in the setter calls Save, so a new class stays on the in-memory item until a
            // caller saves it. For an unrecognised item or a write that throws, the value is
            // dropped after logging, and no exception reaches the caller.
            set
            {
                try
                {
                    if (ValidOutlookItem)
                    {
                        switch (m_ItemType)
                        {
                            case OutlookItemType.eMailItem: m_MailItem.MessageClass = value; break;
                            case OutlookItemType.eMeetingItem: m_MeetingItem.MessageClass = value; break;
                            case OutlookItemType.eAppointmentItem: m_AppointmentItem.MessageClass = value; break;
                            case OutlookItemType.eContactItem: m_ContactItem.MessageClass = value; break;
                            case OutlookItemType.eDistListItem: m_DistListItem.MessageClass = value; break;
                            case OutlookItemType.eDocumentItem: m_DocumentItem.MessageClass = value; break;
                            case OutlookItemType.eJournalItem: m_JournalItem.MessageClass = value; break;
                            case OutlookItemType.eNoteItem: m_NoteItem.MessageClass = value; break;
                            case OutlookItemType.ePostItem: m_PostItem.MessageClass = value; break;
                            case OutlookItemType.eRemoteItem: m_RemoteItem.MessageClass = value; break;
                            case OutlookItemType.eReportItem: m_ReportItem.MessageClass = value; break;
                            case OutlookItemType.eTaskItem: m_TaskItem.MessageClass = value; break;
                            case OutlookItemType.eTaskRequestAcceptItem: m_TaskRequestAcceptItem.MessageClass = value; break;
                            case OutlookItemType.eTaskRequestDeclineItem: m_TaskRequestDeclineItem.MessageClass = value; break;
                            case OutlookItemType.eTaskRequestItem: m_TaskRequestItem.MessageClass = value; break;
                            case OutlookItemType.eTaskRequestUpdateItem: m_TaskRequestUpdateItem.MessageClass = value; break;
                            default: break;
                        }
                    }

                }
                catch (Exception x)
                {
                    WProdCloudLog.PublishException(ExceptionType.ERROR, x, "MessageClass");
                }
            }
        }

        // Fix for of COM release when trying to use Parent object that is disposed.
        AppointmentItem InternalAppointmentItem
        {
            // Decides which appointment the folder members read Parent from. Normally
            // m_AppointmentItem's Parent casts to MAPIFolder with a non-empty StoreID, and
            // m_AppointmentItem itself is returned. If that cast or read throws, Parent is cast to
            // AppointmentItem and that appointment is returned, so callers use its Parent as the
            // folder. If both attempts fail, the result is null.
            get
            {
                AppointmentItem obj = null;
                string strStoreID = string.Empty;
                try
                {
                    // m_AppointmentItem is used without a null check. Every caller assigns it from
                    // the as-cast chain just before reading this property, and any exception here
                    // goes to the catch below.
                    strStoreID = ((MAPIFolder)m_AppointmentItem.Parent).StoreID;
                    // An empty StoreID is not treated as an error. obj stays null and the catch
                    // branch is not tried, so callers get null and their .Parent access throws.
                    if (string.Empty != strStoreID)
                    {
                        obj = m_AppointmentItem;
                    }

                }
                catch
                {
                    // The catch is bare, so any exception from the folder cast or the StoreID
                    // read, not only a failed cast, leads to the parent-appointment attempt.
                    try
                    {
                        AppointmentItem objTemp = null;
                        // The explicit cast throws InvalidCastException when Parent is not an
                        // appointment, for example a folder whose StoreID read failed; the inner
                        // catch then turns that into null.
                        objTemp = (AppointmentItem)m_AppointmentItem.Parent;

                        if (objTemp != null)
                        {
                            obj = objTemp;
                        }

                    }
                    catch
                    {
                        obj = null;
                    }
                }
                return obj;
            }
        }

        /// <summary>
        /// Looks up a folder by its folder EntryID and store ID, through the session reached from
        /// the wrapped item's parent folder. The wrapped item only supplies that session. Every
        /// exception is swallowed without logging and gives null, including a lookup that throws or
        /// a Parent that is not a MAPIFolder. An unrecognised object also returns null.
        /// </summary>
        public MAPIFolder GetFolderFromID(string parentEntryID, string storeID)
        {
            try
            {
                m_MailItem = m_outlookitem as MailItem;
                if (m_MailItem != null)
                {
                    var obj = ((MAPIFolder)m_MailItem.Parent);
                    var objSession = obj.Application.Session;
                    return objSession.GetFolderFromID(parentEntryID, storeID);
                }
                m_AppointmentItem = m_outlookitem as AppointmentItem;
                if (m_AppointmentItem != null)
                {
                    // For appointments the session comes from InternalAppointmentItem's parent. If
                    // InternalAppointmentItem is null, the resulting NullReferenceException is
                    // caught and null is returned.
                    var obj = ((MAPIFolder)InternalAppointmentItem.Parent);
                    var objSession = obj.Application.Session;
                    return objSession.GetFolderFromID(parentEntryID, storeID);

                }
                m_ContactItem = m_outlookitem as ContactItem;
                if (m_ContactItem != null)
                {
                    var obj = ((MAPIFolder)m_ContactItem.Parent);
                    var objSession = obj.Application.Session;
                    return objSession.GetFolderFromID(parentEntryID, storeID);
                }
                m_DistListItem = m_outlookitem as DistListItem;
                if (m_DistListItem != null)
                {
                    var obj = ((MAPIFolder)m_DistListItem.Parent);
                    var objSession = obj.Application.Session;
                    return objSession.GetFolderFromID(parentEntryID, storeID);
                }
                m_DocumentItem = m_outlookitem as DocumentItem;
                if (m_DocumentItem != null)
                {
                    var obj = ((MAPIFolder)m_DocumentItem.Parent);
                    var objSession = obj.Application.Session;
                    return objSession.GetFolderFromID(parentEntryID, storeID);
                }
                m_JournalItem = m_outlookitem as JournalItem;
                if (m_JournalItem != null)
                {
                    var obj = ((MAPIFolder)m_JournalItem.Parent);
                    var objSession = obj.Application.Session;
                    return objSession.GetFolderFromID(parentEntryID, storeID);
                }
                m_MeetingItem = m_outlookitem as MeetingItem;
                if (m_MeetingItem != null)
                {
                    var obj = ((MAPIFolder)m_MeetingItem.Parent);
                    var objSession = obj.Application.Session;
                    return objSession.GetFolderFromID(parentEntryID, storeID);
                }
                m_NoteItem = m_outlookitem as NoteItem;
                if (m_NoteItem != null)
                {
                    var obj = ((MAPIFolder)m_NoteItem.Parent);
                    var objSession = obj.Application.Session;
                    return objSession.GetFolderFromID(parentEntryID, storeID);
                }
                m_PostItem = m_outlookitem as PostItem;
                if (m_PostItem != null)
                {
                    var obj = ((MAPIFolder)m_PostItem.Parent);
                    var objSession = obj.Application.Session;
                    return objSession.GetFolderFromID(parentEntryID, storeID);
                }
                m_RemoteItem = m_outlookitem as RemoteItem;
                if (m_RemoteItem != null)
                {
                    var obj = ((MAPIFolder)m_RemoteItem.Parent);
                    var objSession = obj.Application.Session;
                    return objSession.GetFolderFromID(parentEntryID, storeID);
                }
                m_ReportItem = m_outlookitem as ReportItem;
                if (m_ReportItem != null)
                {
                    var obj = ((MAPIFolder)m_ReportItem.Parent);
                    var objSession = obj.Application.Session;
                    return objSession.GetFolderFromID(parentEntryID, storeID);
                }
                m_TaskItem = m_outlookitem as TaskItem;
                if (m_TaskItem != null)
                {
                    var obj = ((MAPIFolder)m_TaskItem.Parent);
                    var objSession = obj.Application.Session;
                    return objSession.GetFolderFromID(parentEntryID, storeID);
                }
                m_TaskRequestAcceptItem = m_outlookitem as TaskRequestAcceptItem;
                if (m_TaskRequestAcceptItem != null)
                {
                    var obj = ((MAPIFolder)m_TaskRequestAcceptItem.Parent);
                    var objSession = obj.Application.Session;
                    return objSession.GetFolderFromID(parentEntryID, storeID);
                }
                m_TaskRequestDeclineItem = m_outlookitem as TaskRequestDeclineItem;
                if (m_TaskRequestDeclineItem != null)
                {
                    var obj = ((MAPIFolder)m_TaskRequestDeclineItem.Parent);
                    var objSession = obj.Application.Session;
                    return objSession.GetFolderFromID(parentEntryID, storeID);
                }
                m_TaskRequestItem = m_outlookitem as TaskRequestItem;
                if (m_TaskRequestItem != null)
                {
                    var obj = ((MAPIFolder)m_TaskRequestItem.Parent);
                    var objSession = obj.Application.Session;
                    return objSession.GetFolderFromID(parentEntryID, storeID);
                }
                m_TaskRequestUpdateItem = m_outlookitem as TaskRequestUpdateItem;
                if (m_TaskRequestUpdateItem != null)
                {
                    var obj = ((MAPIFolder)m_TaskRequestUpdateItem.Parent);
                    var objSession = obj.Application.Session;
                    return objSession.GetFolderFromID(parentEntryID, storeID);
                }
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Returns the item's Attachments collection, logging the item type at info level first.
        /// NoteItem has no case here, so notes get null just like unrecognised items. A failure is
        /// published with the label "Delete", the same label the Delete method uses.
        /// </summary>
        public Microsoft.Office.Interop.Outlook.Attachments Attachments
        {
            get
            {
                Microsoft.Office.Interop.Outlook.Attachments objAttachments = null;
                try
                {
                    if (ValidOutlookItem)
                    {
                        Log.Info("Item Type: " + m_ItemType.ToString());
                        switch (m_ItemType)
                        {
                            case OutlookItemType.eMailItem: objAttachments = m_MailItem.Attachments; break;
                            case OutlookItemType.eMeetingItem: objAttachments = m_MeetingItem.Attachments; break;
                            case OutlookItemType.eAppointmentItem: objAttachments = m_AppointmentItem.Attachments; break;
                            case OutlookItemType.eContactItem: objAttachments = m_ContactItem.Attachments; break;
                            case OutlookItemType.eDistListItem: objAttachments = m_DistListItem.Attachments; break;
                            case OutlookItemType.eDocumentItem: objAttachments = m_DocumentItem.Attachments; break;
                            case OutlookItemType.eJournalItem: objAttachments = m_JournalItem.Attachments; break;
                            case OutlookItemType.ePostItem: objAttachments = m_PostItem.Attachments; break;
                            case OutlookItemType.eRemoteItem: objAttachments = m_RemoteItem.Attachments; break;
                            case OutlookItemType.eReportItem: objAttachments = m_ReportItem.Attachments; break;
                            case OutlookItemType.eTaskItem: objAttachments = m_TaskItem.Attachments; break;
                            case OutlookItemType.eTaskRequestAcceptItem: objAttachments = m_TaskRequestAcceptItem.Attachments; break;
                            case OutlookItemType.eTaskRequestDeclineItem: objAttachments = m_TaskRequestDeclineItem.Attachments; break;
                            case OutlookItemType.eTaskRequestItem: objAttachments = m_TaskRequestItem.Attachments; break;
                            case OutlookItemType.eTaskRequestUpdateItem: objAttachments = m_TaskRequestUpdateItem.Attachments; break;
                            default: break;
                        }
                    }

                }
                catch (Exception x)
                {
                    WProdCloudLog.PublishException(ExceptionType.ERROR, x, "Delete");
                }
                return objAttachments;
            }

        }

        /// <summary>
        /// Returns a sender display name only for mail, meeting and post items. Appointments get an
        /// explicit empty string, and every other kind keeps the initial empty string. Failures are
        /// published under the label "MessageClass".
        /// </summary>
        public virtual string SenderName
        {
            get
            {
                string strSender = string.Empty;
                try
                {
                    if (ValidOutlookItem)
                    {
                        switch (m_ItemType)
                        {
                            case OutlookItemType.eMailItem: strSender = m_MailItem.SenderName; break;
                            case OutlookItemType.eMeetingItem: strSender = m_MeetingItem.SenderName; break;
                            case OutlookItemType.eAppointmentItem: strSender = ""; break;
                            case OutlookItemType.ePostItem: strSender = m_PostItem.SenderName; break;
                            default: break;
                        }
                    }

                }
                catch (Exception x)
                {
                    WProdCloudLog.PublishException(ExceptionType.ERROR, x, "MessageClass");
                }
                return strSender;
            }

        }

        /// <summary>
        /// Returns a sender address chosen per kind. Mail goes through GetSenderSMTPEmailAddress
        /// and its fallbacks, and a meeting returns SenderEmailAddress as stored. A post item's
        /// value is read from SenderName, and appointments and all other kinds give an empty
        /// string. Failures are published under the label "MessageClass".
        /// </summary>
        public virtual string SenderSMTPAddress
        {
            get
            {
                string strSender = string.Empty;
                try
                {
                    if (ValidOutlookItem)
                    {
                        switch (m_ItemType)
                        {
                            // Only mail items use the multi-step resolver; every other case reads
                            // at most a single property.
                            case OutlookItemType.eMailItem: strSender = GetSenderSMTPEmailAddress(m_MailItem); break;
                            case OutlookItemType.eMeetingItem: strSender = m_MeetingItem.SenderEmailAddress; break;
                            case OutlookItemType.eAppointmentItem: strSender = ""; break;
                            case OutlookItemType.ePostItem: strSender = m_PostItem.SenderName; break;
                            default: break;
                        }
                    }

                }
                catch (Exception x)
                {
                    WProdCloudLog.PublishException(ExceptionType.ERROR, x, "MessageClass");
                }
                return strSender;
            }

        }

        /// <summary>
        /// True only for a mail or meeting item whose Sent flag is set. Every other kind, an
        /// unrecognised item or a failed read gives false, and failures are published under the
        /// label "MessageClass".
        /// </summary>
        public bool Sent
        {
            get
            {
                bool bSent = false;
                try
                {
                    if (ValidOutlookItem)
                    {
                        switch (m_ItemType)
                        {
                            case OutlookItemType.eMailItem: bSent = m_MailItem.Sent; break;
                            case OutlookItemType.eMeetingItem: bSent = m_MeetingItem.Sent; break;
                            default: break;
                        }
                    }

                }
                catch (Exception x)
                {
                    WProdCloudLog.PublishException(ExceptionType.ERROR, x, "MessageClass");
                }
                return bSent;
            }

        }

        /// <summary>
        /// Returns the send time as a UTC DateTime. Only mail, meeting and post items supply a
        /// value. For other kinds, unrecognised items or a failed read, the starting value is the
        /// current local time, so the result is the current UTC time rather than a distinct marker.
        /// </summary>
        public virtual DateTime SentOn
        {
            get
            {
                DateTime dateTime = DateTime.Now;
                try
                {
                    if (ValidOutlookItem)
                    {
                        switch (m_ItemType)
                        {
                            case OutlookItemType.eMailItem: dateTime = m_MailItem.SentOn; break;
                            case OutlookItemType.eMeetingItem: dateTime = m_MeetingItem.SentOn; break;
                            case OutlookItemType.ePostItem: dateTime = m_PostItem.SentOn; break;
                            default: break;
                        }
                    }

                }
                catch (Exception x)
                {
                    WProdCloudLog.PublishException(ExceptionType.ERROR, x, "MessageClass");
                }
                // SpecifyKind keeps the clock value and only marks it Local, then ToUniversalTime
                // applies the local offset for that date. Example: in a zone two hours ahead of
                // UTC, a SentOn of 10:00 becomes 08:00 UTC.
                DateTime specifiedTime = DateTime.SpecifyKind(dateTime, DateTimeKind.Local);
                return specifiedTime.ToUniversalTime();
            }

        }

        // Sender
        public string GetSenderSMTPAddress(MailItem mail)
        {
            // Resolves a mail item's sender SMTP address in steps and stops at the first non-empty
            // result. For an unsent item it uses the SmtpAddress of the account in
            // SendUsingAccount. Otherwise, for a sender type of ex in any letter case, it reads
            // the address through a helper message bound to the item's MAPIOBJECT and then falls
            // back to a property read. For any other type it returns SenderEmailAddress. Any
            // exception is swallowed, and the value found up to that point is returned.
            string SenderSMTPAddress = "";
            // This schema name is read through the mail item's PropertyAccessor, and only when the
            // helper message has returned nothing.
            string strPR_SENDER_SMTP_ADDRESS = "http://schemas.microsoft.com/mapi/proptag/0x39FE001F";

            try
            {
                // A null mail returns an empty string, not null, before any COM call is made.
                if (mail == null)
                    return "";

                // Example: a draft whose SendUsingAccount has a non-empty SmtpAddress returns that
                // address and skips every later step. A draft with no account, or a sent item,
                // continues to the sender-type checks.
                if (!mail.Sent)
                {
                    Account sendingAccount = mail.SendUsingAccount;

                    if (sendingAccount != null)
                    {
                        SenderSMTPAddress = sendingAccount.SmtpAddress;
                    }
                }

                if (string.IsNullOrEmpty(SenderSMTPAddress))
                {
                    // The null check runs before ToLowerInvariant, so an item without a sender
                    // type goes to the else branch and returns SenderEmailAddress.
                    if (mail.SenderEmailType != null &&
                        mail.SenderEmailType.ToLowerInvariant() == "ex")
                    {
                        // The helper message from GlobalFunctions.CreateMAPIExMessage is bound to
                        // this mail's MAPIOBJECT. It is asked for SenderSMTPAddress and then
                        // detached from that object.
                        var msg = teldeRa.GlobalFunctions.CreateMAPIExMessage();

                        ((IMAPIExMessage)msg).MAPIOBJECT = mail.MAPIOBJECT;

                        SenderSMTPAddress = ((IMAPIExMessage)msg).SenderSMTPAddress;

                        ((IMAPIExMessage)msg).Detach();

                        // This second Exchange attempt runs only when the helper gave nothing.
                        // Because of the as string cast, a non-string property value becomes null,
                        // so this path can return null rather than empty. If GetProperty throws,
                        // for instance because the property is absent, the outer catch returns
                        // whatever was found before.
                        if (string.IsNullOrEmpty(SenderSMTPAddress) && mail.PropertyAccessor != null)
                            SenderSMTPAddress = mail.PropertyAccessor.GetProperty(strPR_SENDER_SMTP_ADDRESS) as string;
                    }
                    else
                    {
                        // For non-Exchange senders, the stored sender address is taken to be the
                        // SMTP address.
                        SenderSMTPAddress = mail.SenderEmailAddress;
                    }
                }
            }
            catch { }

            return SenderSMTPAddress;
        }

        /// <summary>
        /// Used by SenderSMTPAddress for mail items. It first tries GetSenderSMTPAddress, and only
        /// when that gives null or empty does it resolve the mail's Sender address entry. Errors
        /// are swallowed here as well, so the result can be empty or null, but the method itself
        /// does not throw.
        /// </summary>
        private string GetSenderSMTPEmailAddress(MailItem mail)
        {
            string SenderSMTPAddress = "";

            try
            {
                // This schema name is read from the sender's AddressEntry rather than from the
                // mail item, and it differs from the one used in GetSenderSMTPAddress.
                string strPR_SENDER_EMAIL_ADDRESS = "http://schemas.microsoft.com/mapi/proptag/0x39FE001E";

                SenderSMTPAddress = GetSenderSMTPAddress(mail);

                // The mail null check matters here, because GetSenderSMTPAddress returns an empty
                // string for a null mail and would otherwise lead to property reads on null.
                if (string.IsNullOrEmpty(SenderSMTPAddress) && mail != null)
                {
                    // This comparison is case-sensitive, unlike the lower-casing test in
                    // GetSenderSMTPAddress. A sender type of ex in any other letter case reaches
                    // the else branch and returns SenderEmailAddress.
                    if (mail.SenderEmailType == "EX")
                    {
                        AddressEntry sender = mail.Sender;
                        if (sender != null)
                        {
                            // Exchange users, local or remote, resolve to their primary SMTP
                            // address through GetExchangeUser, and a null ExchangeUser leaves the
                            // result empty. Any other entry type is read through the sender's
                            // PropertyAccessor, and a null or non-string value there becomes null.
                            if ((sender.AddressEntryUserType == OlAddressEntryUserType.olExchangeUserAddressEntry) ||
                                 (sender.AddressEntryUserType == OlAddressEntryUserType.olExchangeRemoteUserAddressEntry))
                            {

                                ExchangeUser exchUser = sender.GetExchangeUser();
                                if (exchUser != null)
                                {
                                    SenderSMTPAddress = exchUser.PrimarySmtpAddress;
                                }
                            }
                            else
                            {
                                SenderSMTPAddress = sender.PropertyAccessor.GetProperty(strPR_SENDER_EMAIL_ADDRESS) as string;
                            }
                        }
                    }
                    else
                    {
                        // Any sender type other than exactly "EX" falls back to
                        // SenderEmailAddress.
                        SenderSMTPAddress = mail.SenderEmailAddress;
                    }
                }
            }
            catch { }

            return SenderSMTPAddress;
        }

        /// <summary>
        /// Returns the Subject of the detected kind through the usual dispatch. An unrecognised
        /// item, or a read that throws, gives an empty string, and the failure is published under
        /// the label "Subject".
        /// </summary>
        public string Subject
        {
            get
            {
                string strSubject = string.Empty;
                try
                {
                    if (ValidOutlookItem)
                    {
                        switch (m_ItemType)
                        {
                            case OutlookItemType.eMailItem: strSubject = m_MailItem.Subject; break;
                            case OutlookItemType.eMeetingItem: strSubject = m_MeetingItem.Subject; break;
                            case OutlookItemType.eAppointmentItem: strSubject = m_AppointmentItem.Subject; break;
                            case OutlookItemType.eContactItem: strSubject = m_ContactItem.Subject; break;
                            case OutlookItemType.eDistListItem: strSubject = m_DistListItem.Subject; break;
                            case OutlookItemType.eDocumentItem: strSubject = m_DocumentItem.Subject; break;
                            case OutlookItemType.eJournalItem: strSubject = m_JournalItem.Subject; break;
                            case OutlookItemType.eNoteItem: strSubject = m_NoteItem.Subject; break;
                            case OutlookItemType.ePostItem: strSubject = m_PostItem.Subject; break;
                            case OutlookItemType.eRemoteItem: strSubject = m_RemoteItem.Subject; break;
                            case OutlookItemType.eReportItem: strSubject = m_ReportItem.Subject; break;
                            case OutlookItemType.eTaskItem: strSubject = m_TaskItem.Subject; break;
                            case OutlookItemType.eTaskRequestAcceptItem: strSubject = m_TaskRequestAcceptItem.Subject; break;
                            case OutlookItemType.eTaskRequestDeclineItem: strSubject = m_TaskRequestDeclineItem.Subject; break;
                            case OutlookItemType.eTaskRequestItem: strSubject = m_TaskRequestItem.Subject; break;
                            case OutlookItemType.eTaskRequestUpdateItem: strSubject = m_TaskRequestUpdateItem.Subject; break;
                            default: break;
                        }
                    }

                }
                catch (Exception x)
                {
                    WProdCloudLog.PublishException(ExceptionType.ERROR, x, "Subject");
                }
                return strSubject;
            }
        }

        /// <summary>
        /// Reads one property by schema name through the item's PropertyAccessor. It returns null
        /// when no accessor is available, either for an unrecognised item or after a logged
        /// failure. Otherwise GetProperty is called with no try block, so a missing property or an
        /// invalid name throws to the caller.
        /// </summary>
        public object GetProperty(string SchemaName)
        {
            PropertyAccessor propertyAccessor = this.PropertyAccessor;

            if (propertyAccessor == null)
                return null;

            return propertyAccessor.GetProperty(SchemaName);
        }

        /// <summary>
        /// Reads the property named by Constants.sMapiPropertySearchKey and converts the returned
        /// value to text with MAPIFunctions.MapiBinaryPropValToString. The result is null, not
        /// empty, when the accessor is unavailable, the value is null, or any step throws. The bare
        /// catch swallows every exception without logging.
        /// </summary>
        public string SearchKey
        {
            get
            {
                string sSearchKeyValue = null;

                try
                {
                    object oSearchKeyValue = GetProperty(Constants.sMapiPropertySearchKey);

                    if (oSearchKeyValue != null)
                    {
                        sSearchKeyValue = MAPIFunctions.MapiBinaryPropValToString(oSearchKeyValue);
                        // Each successful conversion is logged at debug level together with its
                        // value.
                        Log.Debug("SearchKey Result: " + sSearchKeyValue);
                    }

                }
                catch { }

                return sSearchKeyValue;
            }
        }

    }
}
