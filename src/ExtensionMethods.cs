/*
 * Extension helpers for folder, workspace, server, control and string objects, with no shared
 * state. AbbreviatedPath relies on IsWorkSpaceParent and HasClient on GetAttributeValueAsString.
 * The two connect helpers pass straight through to ConnectionMgr.SnapConnectToServer.
 */
using daldaTia.iwObjects;
using Microsoft.Win32;
using System;
using System.Runtime;
using System.Security;
using System.Security.Permissions;
using System.Text;
using System.Windows.Forms;
using Ext = Com.daldaTia.iwAddinExtension;
using Commands = daldaTia.iwCommands;
using SC = System.Collections;
using daldaTia.Utilities;
using pelveVioEMMRes;
using daldaTia.IWInterfaces;
using pelveVioEMMCommon;

namespace teldeRa
{
    /// <summary>
    /// Extension methods to existing system classes
    /// </summary>
    public static class ExtensionMethods
    {
        public static string AbbreviatedPath(this WFolder folder)
        {
            // With workspace "Acme" and folder "Docs": a folder directly under the workspace gives
            // "Acme\Docs", and a deeper one gives "Acme\...\Docs".
            string ellipsis = IsWorkSpaceParent(folder) ? "" : "...\\";
            return new StringBuilder(folder.Workspace_Name).Append("\\").Append(ellipsis).Append(folder.Name).ToString();
        }

        public static string GetTargetMonikerIfFolderShortcut(this IWFolder oFolder)
        {
            // A shortcut yields its target's ID rather than its own, and a null folder yields
            // null.
            if(oFolder is daldaTia.iwObjects.WFolderShortcut)
                return (oFolder as daldaTia.iwObjects.WFolderShortcut)?.TargetID;
            return oFolder?.ID;
        }

        private static bool IsWorkSpaceParent(WFolder folder)
        {
            // Both IDs must be non-empty, so two empty IDs are not treated as a direct child of
            // the workspace.
            return !string.IsNullOrEmpty(folder.Parent_ID) && !string.IsNullOrEmpty(folder.Workspace_ID) && folder.Parent_ID == folder.Workspace_ID;
        }

        public static string GetAttributeValueAsString(this WFolder folder, WSProfileAttributeID attrID)
        {
            return folder.GetAttributeValueByID(attrID)?.ToString();
        }

        public static bool HasClient(this WFolder folder)
        {
            // The attribute ID comes from configuration, and a null or empty value means no
            // client.
            return !string.IsNullOrEmpty(GetAttributeValueAsString(folder, ConfigFileReader.Custom1));
        }

        // A workspace is always selectable; a folder is selectable unless it is a tab or a search folder
        public static bool IsSelectableContainer(this IWObject target)
        {
            bool bRetVal = false;
            // A workspace can have sub-folders and any thing else
            if (target is WWorkspace)
                bRetVal = true;
            else
            {
                WFolder theFolder = target as WFolder;
                if (theFolder != null)
                {
                    string folderType = theFolder.Folder_Type;
                    // The comparison is case-sensitive, so a null Folder_Type counts as
                    // selectable. Objects that are neither workspace nor folder stay false.
                    bRetVal = folderType != "tab" && folderType != "search";
                }
            }

            return bRetVal;
        }

        public static bool IsDisplayableFolderType(this WFolder folder)
        {
            // The view-type match is exact and case-sensitive.
            return folder.Is_Hidden == false && "daldatia_share" != folder.View_Type;
        }

        public static void CenterOnParent(this Control ctrl)
        {
            var parent = ctrl?.Parent;
            if (parent != null)
            {
                // Integer division rounds down. A control wider or taller than its parent gets a
                // negative offset.
                ctrl.Left = (parent.Width - ctrl.Width) / 2;
                ctrl.Top = (parent.Height - ctrl.Height) / 2;
            }
        }

        public static bool Contains(this IWDaldaTiaServer server, string database)
        {
            bool found = false;
            foreach (string db in server.Databases)
            {
                // The match is case-insensitive with invariant culture, and the loop stops at the
                // first hit.
                if (String.Compare(database, db, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
                {
                    found = true;
                    break;
                }
            }
            return found;
        }

        public static string XmlEscaped(this string sVal)
        {
            // Replaces <, >, &, quote and apostrophe with XML entities.
            return SecurityElement.Escape(sVal);
        }

        /// <summary>
        /// This function will connect to the CLOUD
        /// </summary>
        /// <returns></returns>
        public static bool SnapConnect(this IWDaldaTiaServer server, bool bSilent)
        {
            return ConnectionMgr.SnapConnectToServer(server, bSilent);
        }


        /// <summary>
        /// Tries to connect to the server, not silently.
        /// </summary>
        /// <param name="server"></param>
        /// <param name="bCancel">receives the result of the connection attempt</param>
        /// <returns></returns>
        
        public static bool TrySnapConnect(this IWDaldaTiaServer server, out bool bCancel)
        {
            // The out value and the return value both carry the result of the non-silent connect.
            bCancel = SnapConnect(server, false);
            return bCancel;
        }

        public static bool IsServerConnected(this IWDaldaTiaServer server)
        {
            // Only the online mode counts as connected, and every other mode returns false.
            return server.IsConnected == IWEnumConnectionMode.CONNECTION_MODE_ONLINE;
        }
    }

}
