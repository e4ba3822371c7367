/*
 * Asks the user to confirm sending a send-and-file mail that has BCC recipients. The warning
 * appears only in send-and-file dialog mode, with client-side send-and-file off, the BCC check not
 * disabled, the user preference on, and a MailItem for which HasNonFolderBCCRecipient is true.
 * Otherwise the result is DialogResult.None.
 */
using System.Windows;
using daldaTia.Common.Properties;
using daldaTia.iwObjects;
using pelveVioEMMCommon;
using Microsoft.Office.Interop.Outlook;
using System.Windows.Forms;

namespace teldeRa
{
    public static class SendAndFileBCCWarning
    {
        /// <summary>
        /// Uses the mail item that FilingHelper currently holds for send-and-file.
        /// </summary>
        public static DialogResult ShowBCCWarning(FilingDialogModes DialogMode)
        {
            var mailItem = GetCurrentSendAndFileMailItem() as Microsoft.Office.Interop.Outlook.MailItem;
            return ShowBCCWarning(DialogMode, mailItem);
        }

        public static DialogResult ShowBCCWarning(FilingDialogModes DialogMode, object oMailItem)
        {
            var mailItem = oMailItem as Microsoft.Office.Interop.Outlook.MailItem;
            DialogResult result = DialogResult.None;
            if (DialogMode == FilingDialogModes.SendAndFileDialog
                && !ConfigFileReader.ClientSideSendAndFile
                && (ConfigFileReader.IgnoreBCCCheck == 0)
                && UserPreferences.EnableShowBCCWarning && mailItem != null && mailItem.HasNonFolderBCCRecipient())
            {
                string strMessage = ConfigFileReader.UseClientSideFiling && ConfigFileReader.RemoveBCC ?
                    LocalizableResources.msgBCCInformation2 : LocalizableResources.msgBCCInformation;
                bool dontShowAgain = false;

                result = iwMessageBox.Show(strMessage,
                    LocalizableResources.daldaTiaLabel, LocalizableResources.lblDontShowWarning,
                    LocalizableResources.btnOK, LocalizableResources.btnCancel, ref dontShowAgain);
                // Ticking "don't show again" turns the preference off whichever button was
                // pressed.
                if (dontShowAgain)
                {
                    UserPreferences.EnableShowBCCWarning = false;
                }
                // Yes maps to OK and every other answer to Cancel, so callers only ever see None,
                // OK or Cancel.
                result = (DialogResult.Yes == result ? DialogResult.OK : DialogResult.Cancel);
            }
            return result;
        }

        private static object GetCurrentSendAndFileMailItem()
        {
            return FilingHelper.SendAndFileMailItem;
        }
    }
}
