/*
 * Keeps the manage-attachments ribbon buttons in step with the item open in an inspector. The
 * constructor subscribes to the item's attachment add and remove events and invalidates both
 * buttons once. Each event invalidates them again so the ribbon re-queries their state.
 */
using daldaTia.iwObjects;
using daldaTia.Utilities;

namespace teldeRa
{
	public class MeetingItemWrapper
    {
        protected Microsoft.Office.Interop.Outlook.Inspector m_inspector;
        private Microsoft.Office.Interop.Outlook.ItemEvents_10_Event m_item;

        public MeetingItemWrapper(object Inspector)
        {
            m_inspector = Inspector as Microsoft.Office.Interop.Outlook.Inspector;

            // A meeting or, for AppoinmentItemWrapper, an appointment: both raise the item events.
            m_item = m_inspector?.CurrentItem as Microsoft.Office.Interop.Outlook.ItemEvents_10_Event;
            // If the inspector or its current item does not raise item events, nothing is
            // subscribed, but the buttons are still invalidated.
            if (m_item != null)
            {
                m_item.AttachmentAdd += OnAttachmentAdd;
                m_item.AttachmentRemove += OnAttachmentRemove;
            }

            EnableDisableManageAttachmentButton();
        }

        private static void EnableDisableManageAttachmentButton()
        {
			// Invalidation failures are logged rather than thrown, so the constructor and event
			// handlers never fail from them.
			try
			{
				RibbonExplorer.Instance.InvalidateControl("idManageAttachments");
				RibbonExplorer.Instance.InvalidateControl("idManageAttachments1");
			}
			catch (System.Exception e)
			{
				WProdCloudLog.PublishException(ExceptionType.INFO, e, "EnableDisableManageAttachmentButton");
			}
        }

        private static void OnAttachmentAdd(Microsoft.Office.Interop.Outlook.Attachment Attachment)
        {
            EnableDisableManageAttachmentButton();
        }

        private static void OnAttachmentRemove(Microsoft.Office.Interop.Outlook.Attachment Attachment)
        {
            EnableDisableManageAttachmentButton();
        }
    }
}
