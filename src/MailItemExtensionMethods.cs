using System.Collections.Generic;
using System.Linq;

namespace teldeRa
{
    /// <summary>
    /// Mail item checks on blind-copy recipients.
    /// </summary>
    public static class MailItemExtensionMethods
    {
        /// <summary>
        /// Vica Versa: https://support.office.com/en-us/article/Use-the-Vica-Versa-add-in-to-diagnose-Outlook-issues-224d43b0-ee95-4272-bdba-ed31b5464836
        /// Vica Versa adds a fake BCC recipient. It cannot be removed from BCC field. The "suspicious" fake recipients have these characteristics: 
        /// 1. Their Type is Bcc
        /// 2. MailItem.BCC still returns a value.  
        /// 
        /// The Vica-Versa issue might recur in future versions of Outlook and Vica-Versa. It will be simpler to detect but this code may be needed for earlier versions.
        /// </summary>
        /// <param name="mailItem">Microsoft.Office.Interop.Outlook.MailItem</param>
        /// <returns>bool</returns>
        public static bool HasNonFolderBCCRecipient(this object mailItem)
        {
            bool retVal = false;
            Microsoft.Office.Interop.Outlook.MailItem mail = mailItem as Microsoft.Office.Interop.Outlook.MailItem;
            // The BCC text is checked first, so mail with no blind copies skips the walk over its
            // recipients.
            if (mail != null && !string.IsNullOrEmpty(mail.BCC))
            {
                Microsoft.Office.Interop.Outlook.Recipients recipients = mail.Recipients;

                // The domain list is read once and passed down, so it is not fetched again for
                // each recipient.
                List<string> eMailDomains = pelveVioEMMCommon.ServerSettings.AllEmailDomains;

                for (int i = 1; i <= recipients.Count; i++)
                {
                    Microsoft.Office.Interop.Outlook.Recipient recipient = recipients[i];
                    // Any blind-copy recipient outside the filing domains is enough for a true
                    // result; filing addresses alone give false.
                    if ((int)Microsoft.Office.Interop.Outlook.OlMailRecipientType.olBCC == recipient.Type && !IsFolderEmailAddress(recipient, eMailDomains))
                    {
                        retVal = true;
                        break;
                    }
                }
            }
            return retVal;
        }

        private static bool IsFolderEmailAddress(object recipient, List<string> EmailDomains = null)
        {
            bool retVal = false;
            Microsoft.Office.Interop.Outlook.Recipient rec = recipient as Microsoft.Office.Interop.Outlook.Recipient;
            if (rec != null)
            {
                if (EmailDomains == null)
                    EmailDomains = pelveVioEMMCommon.ServerSettings.AllEmailDomains;
                foreach (string domain in EmailDomains)
                {
                    // The domain is compared with its case unchanged against the lowercased
                    // address, so only domains written in lowercase can match. The "@" prefix
                    // keeps a domain from matching a longer domain that merely ends with the same
                    // text.
                    if (rec.Address.ToLowerInvariant().EndsWith("@" + domain))
                    {
                        retVal = true;
                        break;
                    }
                }
            }
            return retVal;
        }
    }
}
