/*
 * Builds the Office custom UI XML for the single and multiselect message context menus from
 * plug-in buttons, then answers the ribbon callbacks named in that XML by mapping each control id
 * back to its button. Top-level buttons are indexed once, when the class is first used, from
 * PluginLoader.Buttons. Submenu buttons are indexed when a dynamic menu's contents are first
 * requested. A leading "m" marks the multiselect menu and a leading "g" marks an image id; both
 * are stripped before lookup, so every callback for one control reaches the same button.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using stdole;
using System;
using System.Drawing;
using System.Windows.Forms;
using daldaTia.iwObjects;
using daldaTia.Utilities;
using daldaTia.Work.Tools;
using daldaTia.Work.Tools.Create;
using daldaTia.Work.Tools.Rename;
using daldaTia.Work.Tools.Copy;
using daldaTia.Work.Tools.Email;
using daldaTia.Work.Tools.InboundSave;
using daldaTia.Work.Tools.Save;
using pelveVioEMMCommon;

namespace teldeRa
{
    public static class CustomRightClickActionHandler
    {
        const string BUTTON_XML = @"<button id=""{0}"" image=""{1}"" getLabel=""CustomActionGetName"" getScreentip=""CustomActionGetTooltip"" onAction=""OnClickCustomAction"" {2} getEnabled=""CustomActionGetEnabled""/>";
        const string MENU_XML = @"<dynamicMenu id=""{0}"" image=""{1}"" getLabel=""CustomActionGetName"" getContent=""CustomActionGetMenuContents"" getScreentip=""CustomActionGetTooltip"" {2} getEnabled=""CustomActionGetEnabled""/>";
        const string INSERT_BEFORE = @"insertBeforeMso=""{0}""";
        /// <summary>
        /// Filled by BuildButtonIndex on first use of the class and never rebuilt, so
        /// PluginLoader.Buttons must already be loaded by then; if it is null, both context menus
        /// stay empty.
        /// </summary>
        private static Dictionary<string, IOutlookUIButton> m_oButtonCache = BuildButtonIndex();
        /// <summary>
        /// Submenu buttons keyed without the "m" prefix, e.g. "idMenuButton3"; entries are only
        /// added, and the count picks the next number, so numbers stay unique across all menus.
        /// </summary>
        private static Dictionary<string, IOutlookUIButton> m_oDynamicButtonCache = new Dictionary<string, IOutlookUIButton>();
        /// <summary>
        /// Keyed by the raw dynamicMenu id, so each menu is built, and its inner buttons
        /// registered, only once.
        /// </summary>
        private static Dictionary<string, string> m_oMenuContentsCache = new Dictionary<string, string>();

        private static Dictionary<string, IOutlookUIButton> BuildButtonIndex()
        {
            Dictionary<string, IOutlookUIButton> oCache = new Dictionary<string, IOutlookUIButton>();

            List<IOutlookUIButton> oButtons = PluginLoader.Buttons;
            // Only buttons that pass the context filter take a number, so three qualifying buttons
            // get idCustomAction1 to 3 whatever was skipped between them.
            int nID = 1;

            if (oButtons != null)
            {
                foreach (IOutlookUIButton oButton in oButtons)
                {
                    if (oButton != null)
                    {
                        // A button on either menu is indexed once under an id without "m";
                        // BuildMessageContextMenu adds that prefix for the multiselect copy.
                        if ((OutlookUIButtonContext.MessageContextMenu & oButton.ButtonContext) > 0
                            || (OutlookUIButtonContext.MessageContextMenuMultiselect & oButton.ButtonContext) > 0)
                        {
                            string sCacheID = GetIDForButton(true, OutlookUIButtonContext.MessageContextMenu, nID);
                            oCache.Add(sCacheID, oButton);
                            nID++;
                        }
                    }
                }
            }

            return oCache;
        }

        public static string GetMessageContextMenuXML()
        {
            return BuildMessageContextMenu(OutlookUIButtonContext.MessageContextMenu);
        }

        public static string GetMessageContextMenuMultiselectXML()
        {
            return BuildMessageContextMenu(OutlookUIButtonContext.MessageContextMenuMultiselect);
        }

        private static string GetXMLForButton(string id, IOutlookUIButton button, bool bInsertBefore)
        {
            string insertBeforeAttribute = string.Empty;

            // A null InsertBeforeOnMessageContextMenu leaves the control unpositioned, an empty
            // one places it before "Copy", and any other value is escaped into the attribute.
            if (bInsertBefore && button.InsertBeforeOnMessageContextMenu != null)
            {
                insertBeforeAttribute = string.Format(
                    INSERT_BEFORE,
                    string.IsNullOrEmpty(button.InsertBeforeOnMessageContextMenu) ? "Copy" : EscapeInvalidXMLCharacters(button.InsertBeforeOnMessageContextMenu));
            }

            // Any type other than Button becomes a dynamicMenu filled later through
            // GetMenuContents. Image ids add "g", e.g. "midCustomAction2" gets image
            // "gmidCustomAction2".
            if (button.ButtonType == OutlookUIButtonType.Button)
            {
                return string.Format(
                    BUTTON_XML,
                    id,
                    "g" + id,
                    insertBeforeAttribute);
            }
            else
            {
                return string.Format(
                    MENU_XML,
                    id,
                    "g" + id,
                    insertBeforeAttribute);
            }

        }

        public static string EscapeInvalidXMLCharacters(string sValue)
        {
            // In XML text, these characters need to be escaped:
            // & - &amp;
            // < - &lt;
            // > - &gt;
            // " - &quot;
            // ' - &apos;
            return sValue?.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;").Replace("'", "&apos;");
        }

        private static string BuildMessageContextMenu(OutlookUIButtonContext nContext)
        {
            StringBuilder oBuilder = new StringBuilder();
            foreach (KeyValuePair<string, IOutlookUIButton> oPair in m_oButtonCache)
            {
                IOutlookUIButton oButton = oPair.Value;

                // A button whose context has both flags appears in both menus, the multiselect
                // copy with id "m" + key, e.g. "midCustomAction1".
                if ((oButton.ButtonContext & nContext) > 0)
                {
                    string sContextKey = nContext == OutlookUIButtonContext.MessageContextMenuMultiselect ? "m" : "";
                    oBuilder.Append(GetXMLForButton(sContextKey + oPair.Key, oButton, true));
                }
            }

            return oBuilder.ToString();
        }

        private static IOutlookUIButton GetButtonFromID(string id)
        {
            // TrimStart removes every leading occurrence, so "gmidCustomAction1" becomes
            // "idCustomAction1"; "g" is trimmed first because it precedes the multiselect prefix.
            // Top-level ids are searched before submenu ids, and an unknown id gives null.
            string cleanID = id.TrimStart('g').TrimStart('m');

            if (m_oButtonCache.ContainsKey(cleanID))
            {
                return m_oButtonCache[cleanID];
            }

            if (!m_oDynamicButtonCache.ContainsKey(cleanID))
            {
                return null;
            }

            return m_oDynamicButtonCache[cleanID];
        }

        public static bool GetCustomActionEnabled(string id)
        {
            IOutlookUIButton oButton = GetButtonFromID(id);
            return oButton == null ? false : oButton.GetEnabled(
                GetApplicationContext(id));
        }

        public static string GetCustomActionDisplayName(string id)
        {
            IOutlookUIButton oButton = GetButtonFromID(id);
            return oButton == null ? string.Empty : oButton.Name ?? string.Empty;
        }

        public static IPictureDisp GetCustomActionIcon(string id)
        {
            IPictureDisp oIconDisp = null;

            try
            {
                IOutlookUIButton oButton = GetButtonFromID(id);
                if (oButton != null && oButton.Icon != null)
                {
                    // The icon is resized to the system icon size and converted to a bitmap, which
                    // is disposed after conversion; any failure is logged and null is returned.
                    using (Bitmap oIconBitmap = new Icon(oButton.Icon, SystemInformation.IconSize).ToBitmap())
                    {
                        oIconDisp = AxHost2.Convert(oIconBitmap);
                    }
                }
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(ExceptionType.Common, ex, ex.Message);
            }

            return oIconDisp;
        }

        public static string GetCustomActionTooltip(string id)
        {
            IOutlookUIButton oButton = GetButtonFromID(id);
            return oButton == null ? string.Empty : oButton.Tooltip ?? string.Empty;
        }

        private static IOutlookUIContext GetApplicationContext(string id)
        {

            IOutlookUIContext oContext = null;

            // Null for an empty id or when the current explorer has no task pane toolbar;
            // otherwise a snapshot of the pane's state, tagged with the menu context read from the
            // id.
            if (!string.IsNullOrEmpty(id))
            {
                EmmTaskPaneUserControl oUserControl = ActiveExplorers.CurrentExplorerWrapper?.EMMToolbar;
                if (oUserControl != null)
                {
                    EmmTaskPaneWrapper oWrapper = new EmmTaskPaneWrapper(oUserControl);
                    oContext = OutlookUIApplicationContext.GetInstance(
                        GetButtonUIContext(id),
                        oWrapper.GetSuggestions(),
                        oWrapper.GetSelectedLocation(),
                        oWrapper.GetSelectedFilingOptions(),
                        oWrapper.ParentWindow, 
                        oWrapper.IsUnsentMessage);
                }
            }

            return oContext;
        }

        public static void OnClickCustomAction(string id)
        {
            IOutlookUIButton oButton = GetButtonFromID(id);

            if (oButton != null)
            {
                IOutlookActionResponse oResponse = oButton.Execute(
                    GetApplicationContext(id));

                // The response is processed only if a task pane toolbar is present at this point,
                // and is dropped otherwise.
                EmmTaskPaneUserControl oUserControl = ActiveExplorers.CurrentExplorerWrapper?.EMMToolbar;
                if (oUserControl != null)
                {
                    EmmTaskPaneWrapper oWrapper = new EmmTaskPaneWrapper(oUserControl);
                    oWrapper.ProcessAction(oResponse);
                }
            }
        }

        private static string GetIDForButton(bool bFirstLevel, OutlookUIButtonContext nContext, int index)
        {
            string context = nContext == OutlookUIButtonContext.MessageContextMenuMultiselect ? "m" : string.Empty;
            string prefix = bFirstLevel ? "idCustomAction" : "idMenuButton";
            return $"{context}{prefix}{index.ToString()}";
        }

        public static string GetMenuContents(string id)
        {
            // Without this cache, each request would register the inner buttons again under new
            // numbers.
            if (m_oMenuContentsCache.ContainsKey(id))
            {
                return m_oMenuContentsCache[id];
            }

            string xml = BuildDynamicMenu(id);
            m_oMenuContentsCache.Add(id, xml);
            return xml;
        }

        private static OutlookUIButtonContext GetButtonUIContext(string id)
        {
            if (id == null
                || !id.StartsWith("m"))
            {
                return OutlookUIButtonContext.MessageContextMenu;
            }

            return OutlookUIButtonContext.MessageContextMenuMultiselect;
        }

        private static string BuildDynamicMenu(string id)
        {
            StringBuilder oBuilder = new StringBuilder();
            oBuilder.Append("<menu xmlns=\"http://schemas.microsoft.com/office/2009/07/customui\">");
            OutlookUIButtonContext nContext = GetButtonUIContext(id);

            IOutlookUIButton oButton = GetButtonFromID(id);
            if (oButton?.Buttons != null)
            {
                foreach (IOutlookUIButton oInnerButton in oButton.Buttons)
                {
                    // Only inner buttons valid for the parent's context are listed. With two
                    // already registered, the next becomes "idMenuButton3" or "midMenuButton3". It
                    // is stored with "m" removed, matching the trimming in GetButtonFromID.
                    if ((oInnerButton.ButtonContext & nContext) > 0)
                    {
                        string sID = GetIDForButton(false, nContext, m_oDynamicButtonCache.Count + 1);
                        string sXml = GetXMLForButton(sID, oInnerButton, false);
                        m_oDynamicButtonCache.Add(sID.TrimStart('m'), oInnerButton);
                        oBuilder.Append(sXml);
                    }
                }
            }

            oBuilder.Append("</menu>");
            return oBuilder.ToString();
        }
    }
}
