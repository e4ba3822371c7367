/*
 * Names the kind of Outlook item an OutlookItem holds, with one member for each item interface.
 */
namespace teldeRa
{
    /// <summary>
    /// The Outlook item interface an OutlookItem wraps.
    /// </summary>
    public enum OutlookItemType
    {
        /// <summary>
        /// eNone is 0, the enum's default value; the others count up from 1, so eMailItem is 1 and
        /// eTaskItem is 12.
        /// </summary>
        eNone = 0,
        eMailItem,
        eAppointmentItem,
        eContactItem,
        eDistListItem,
        eDocumentItem,
        eJournalItem,
        eMeetingItem,
        eNoteItem,
        ePostItem,
        eRemoteItem,
        eReportItem,
        eTaskItem,
        eTaskRequestAcceptItem,
        eTaskRequestDeclineItem,
        eTaskRequestItem,
        eTaskRequestUpdateItem
    }
}
