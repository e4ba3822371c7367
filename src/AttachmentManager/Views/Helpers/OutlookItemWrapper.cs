/*
 * Wraps an Outlook item object and stores it as a mail, meeting or appointment item according to
 * its runtime type. It exposes the item's attachments and a save call behind one interface. The
 * constructor keeps the first matching type, so at most one field is set. Any other object leaves
 * all three fields null, which makes IsValidAttachmentManagerOutlookItem false and SaveOutlookItem
 * a no-op.
 */
using teldeRa.AttachmentManager.Interfaces;
using System.Collections.ObjectModel;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace teldeRa.AttachmentManager.Views.Helpers
{
    public class OutlookItemWrapper : IOutlookItemWrapper
    {
        private readonly Outlook.MailItem _mailItem;
        private readonly Outlook.MeetingItem _meetingItem;
        private readonly Outlook.AppointmentItem _appointmentItem;

        /// <summary>
        /// This is true exactly when the constructor stored one of the three item types.
        /// </summary>
        public bool IsValidAttachmentManagerOutlookItem =>
            (_mailItem != null) || (_meetingItem != null) || (_appointmentItem != null);

        public bool IsMailItem => IsValidAttachmentManagerOutlookItem && _mailItem != null;
        public bool IsMeetingItem => IsValidAttachmentManagerOutlookItem && _meetingItem != null;
        public bool IsAppoinmentItem => IsValidAttachmentManagerOutlookItem && _appointmentItem != null;

        public Outlook.Attachments ItemAttachments
        {
            get
            {
                // The checks run in the same order as the constructor, so the field that was set
                // is the one read.
                if (IsMailItem)
                {
                    return _mailItem.Attachments;
                }
                else if (IsMeetingItem)
                {
                    return _meetingItem.Attachments;
                }
                else if (IsAppoinmentItem)
                {
                    return _appointmentItem.Attachments;
                }
                else
                {
                    return new ObservableCollection<Outlook.Attachment>() as Outlook.Attachments;
                }
            }
        }

        public OutlookItemWrapper(object outlookItem)
        {
            // The order matters only if an object matches more than one of these interfaces; in
            // that case the first match wins.
            if (outlookItem is Outlook.MailItem mailItem)
            {
                _mailItem = mailItem;
                return;
            }

            if (outlookItem is Outlook.MeetingItem meetingItem)
            {
                _meetingItem = meetingItem;
                return;
            }

            if (outlookItem is Outlook.AppointmentItem appointmentItem)
            {
                _appointmentItem = appointmentItem;
                return;
            }
        }

        /// <summary>
        /// Saves whichever item is wrapped and returns without action for an unrecognised object.
        /// </summary>
        public void SaveOutlookItem()
        {
            if (!IsValidAttachmentManagerOutlookItem)
            {
                return;
            }

            // Mail, meeting and appointment items are saved here.
            if (IsMailItem)
            {
                _mailItem?.Save();
            }
            else if(IsMeetingItem)
            {
                _meetingItem?.Save();
            }
            else if (IsAppoinmentItem)
            {
                _appointmentItem?.Save();
            }
        }
    }
}
