/*
 * Extension and helper methods over Outlook selections, folders and attachments. They read the
 * first selected item or the current folder, detect linked folders by a configured name suffix,
 * spot '.nrl' attachments and bind a single selected item to a MAPI message. Failures in
 * IsLinkedFolder and GetFirstMAPIMessage are logged and turned into false or null.
 */
using daldaTia;
using daldaTia.iwObjects;
using daldaTia.Utilities;
using pelveVioEMMCommon;
using Microsoft.Office.Interop.Outlook;
using System;
using System.Collections;
using Exception = System.Exception;

namespace teldeRa
{
    public static class OutlookExtensionMethods
    {
        public static object GetFirstItem(this Selection sel)
        {
            IEnumerator ienum = sel.GetEnumerator();
            ienum.MoveNext();
            return ienum.Current;
        }

        public static object CurrentFolder(this Selection sel)
        {
            // Only an Explorer parent has a current folder; any other parent gives null.
            Explorer oExplorer = sel.Parent as Explorer;
            return oExplorer?.CurrentFolder;
        }

        public static bool IsCurrentFolderLinkedFolder(this Selection sel)
        {
            if (sel != null)
            {
                object oCurrentFolder = CurrentFolder(sel);
                Folder oFolder = oCurrentFolder as Folder;
                if (oFolder != null)
                    return IsLinkedFolder(oFolder);
            }
            return false;
        }

        public static bool IsLinkedFolder(this Folder oFolder)
        {
            bool bIsLinkedFolder = false;
            if (oFolder != null)
            {
                try
                {
                    string sName = oFolder?.Name;
                    // A folder counts as linked when its name contains the trimmed configured
                    // suffix anywhere, compared ordinally and so case-sensitively.
                    bIsLinkedFolder = sName != null && sName.IndexOf(ConfigFileReader.FolderSuffix.Trim(), StringComparison.Ordinal) >= 0;
                }
                catch (Exception e)
                {
                    WProdCloudLog.PublishException(ExceptionType.eUnhandled, e, "IsLinkedFolder");
                }
            }
            return bIsLinkedFolder;
        }
        
        public static bool IsNrlAttachment(this Attachment oAttach)
        {
            // The match ignores case, so a name ending '.NRL' also counts.
            return oAttach != null && oAttach.FileName != null && oAttach.FileName.EndsWith(".nrl", StringComparison.InvariantCultureIgnoreCase);
        }

        public static Interop.IMANMAPI.IMAPIExMessage GetFirstMAPIMessage(this Selection oSelection)
        {
            Interop.IMANMAPI.IMAPIExMessage oMessage = null;
            try
            {
                // Outlook selections are indexed from 1, and only a selection of exactly one mail,
                // appointment or meeting item yields a message; every other case returns null.
                if (oSelection != null && oSelection.Count == 1)
                {
                    if (oSelection[1] is MailItem || oSelection[1] is AppointmentItem || oSelection[1] is MeetingItem)
                    {
                        oMessage = GlobalFunctions.CreateMAPIExMessage();

                        // The new MAPI message is bound to the item's underlying MAPIOBJECT so
                        // that it reads the selected item.
                        if (oSelection[1] is MailItem oMailItem)
                            oMessage.MAPIOBJECT = oMailItem.MAPIOBJECT;
                        else if (oSelection[1] is AppointmentItem oAppItem)
                            oMessage.MAPIOBJECT = oAppItem.MAPIOBJECT;
                        else if (oSelection[1] is MeetingItem oMtgItem)
                            oMessage.MAPIOBJECT = oMtgItem.MAPIOBJECT;
                    }
                }
            }
            catch (Exception e)
            {
                WProdCloudLog.PublishException(ExceptionType.eUnhandled, e, "GetFirstMAPIMessage");
            }
            return oMessage;
        }

        public static bool IsFolderEmpty(object oFolder)
        {
            bool bIsEmpty = false;
            if (oFolder is Folder oOutlookFolder && oOutlookFolder.Items != null)
            {
                bIsEmpty = oOutlookFolder.Items.Count > 0;
            }
            return bIsEmpty;
        }

        public static bool IsSearchFolder(object oContext)
        {
            // This method covers other scenarios where oFolder.Folders gets an exception
            bool bIsSearchFolder = false;
            try
            {
                if (oContext is Folder oFolder)
                {
                    // The value is unused; the property is read only to see whether the access
                    // throws.
                    var folders = oFolder.Folders;
                }
            }
            catch (Exception)
            {
                bIsSearchFolder = true;
            }
            return bIsSearchFolder;
        }
    }
}
