/*
 * Builds the Office ribbon XML for a dynamic menu of filing locations for the first selected
 * Outlook item. GetLocationsMenu passes the ribbon control's context to GetLocationsXml, which
 * gets a MAPI message from the selection and asks it for filing location IDs. If none come back,
 * it detaches that message and reopens the item through the store of the active explorer's current
 * folder, then asks again. The IDs are resolved to folder paths through the suggestion database,
 * the message's own filing folder is placed first, and GetMenuText renders each usable item as a
 * button.
 */
using daldaTia.iwObjects;
using daldaTia.Utilities;
using pelveVioFiling;
using Interop.IMANMAPI;
using Microsoft.Office.Interop.Outlook;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace teldeRa
{
    public class FilingLocationsMenu
    {
        /// <summary>
        /// Upper bound on the number of location IDs requested from the message.
        /// </summary>
        private const int MAX_MENU_LENGTH = 25;
        /// <summary>
        /// Returned when there is no message, no locations or an exception, so the ribbon always
        /// receives a well-formed menu element.
        /// </summary>
        private const string EMPTY_MENU = "<menu xmlns=\"http://schemas.microsoft.com/office/2009/07/customui\"></menu>";
        /// <summary>
        /// Placeholders: {0} is a running counter that keeps button ids unique, {1} is the folder
        /// ID carried in tag for OnGoToLocation, {2} is the access key placed after the XML-escaped
        /// ampersand, and {3} is the escaped folder path.
        /// </summary>
        private const string sMenuTextTemplate = "<button id=\"gotoLocation{0}\" image=\"FileFolderIcon\" tag =\"{1}\"" +
        " label=\"&amp;{2} {3}\" onAction=\"OnGoToLocation\"/>";
        /// <summary>
        /// A context that is not an IRibbonControl yields the empty menu.
        /// </summary>
        public static string GetLocationsMenu(dynamic RibbonControl)
        {
            string sLocationsMenu = EMPTY_MENU;
            if (RibbonControl is Microsoft.Office.Core.IRibbonControl control)
            {
                sLocationsMenu = GetLocationsXml(control.Context);
            }
            return sLocationsMenu;
        }
        public static string GetLocationsXml(dynamic outlookSelection)
        {
            string sLocationsMenu = EMPTY_MENU;
            try
            {
                // A context that is not a Selection gives null here, oMessage stays null, and the
                // empty menu is returned below.
                Selection selectedItems = outlookSelection as Selection;

                IMAPIExMessage oMessage = null;
                if (selectedItems != null)
                {
                    oMessage = (IMAPIExMessage)GetFirstMapiMessage(selectedItems);
                }

                if (oMessage == null)
                {
                    return sLocationsMenu;
                }

                // An empty result triggers one retry through OpenMessage; the null-conditional
                // call covers OpenMessage returning null.
                string[] sLocations = oMessage.GetFilingLocations(MAX_MENU_LENGTH);
                if (sLocations.Length == 0)
                {
                    oMessage.Detach();
                    oMessage = OpenMessage(selectedItems) as IMAPIExMessage;
                    sLocations = oMessage?.GetFilingLocations(MAX_MENU_LENGTH);
                    if (sLocations == null || sLocations.Length == 0)
                    {
                        return sLocationsMenu;
                    }
                }

                // Insert the MRU item as the very first one
                FilingLocationMenuItems listItems = new FilingLocationMenuItems(SuggestionDb.GetSuggestionDb()?.GetFolderPathsByMoniker(sLocations));
                // A filing folder ending in a count suffix, such as "Client\Matter (+3)", becomes
                // "Client\Matter" so the label shows only the path.
                string sFilingFolderTrimmed = TrimFolderPath(oMessage.FilingFolder);
                // The first location ID is paired with the message's filing folder and placed at
                // the top; Insert drops it if either value is empty or the ID is already in the
                // list, ignoring case.
                listItems.Insert(0, sLocations[0], sFilingFolderTrimmed);
                sLocationsMenu = GetMenuText(listItems.ToList());
                oMessage.Detach();
            }
            catch (System.Exception e)
            {
                // The exception is logged, and the empty menu is returned unless the menu text had
                // already been built before the failure.
                WProdCloudLog.PublishException(ExceptionType.UI, e, e.Message);
            }
            return sLocationsMenu;
        }
        /// <summary>
        /// Items missing either FolderID or FolderPath are skipped, so both counters advance only
        /// for emitted buttons and stay equal; the access key cycles through ACCESS_KEY_NUMBER_MAP
        /// by modulo, so with a map of length N the item after the Nth reuses the first key.
        /// </summary>
        protected static string GetMenuText(List<FilingLocationMenuItem> listLocations)
        {
            StringBuilder menu = new StringBuilder("<menu xmlns=\"http://schemas.microsoft.com/office/2009/07/customui\">");
            if (listLocations != null && listLocations.Count > 0)
            {
                int i = 0;
                int nIndex = 0;
                foreach (var loc in listLocations)
                {
                    if (!string.IsNullOrEmpty(loc.FolderPath) && !string.IsNullOrEmpty(loc.FolderID))
                    {
                        char accessKey = Constants.ACCESS_KEY_NUMBER_MAP[nIndex++ % Constants.ACCESS_KEY_NUMBER_MAP.Length];
                        // Leading backslashes are stripped before escaping, so "\Client\Matter" is
                        // shown as "Client\Matter".
                        string location = string.Format(sMenuTextTemplate, i++, loc.FolderID, accessKey, EscapeCharsForXML(loc.FolderPath.TrimStart('\\')));
                        menu.Append(location);
                    }
                }
            }
            menu.Append("</menu>");
            return menu.ToString();
        }
        /// <summary>
        /// SecurityElement.Escape replaces the five XML special characters with entity references,
        /// so a path containing &amp; or a quote cannot break the label attribute.
        /// </summary>
        protected static string EscapeCharsForXML(string sValue)
        {
            return System.Security.SecurityElement.Escape(sValue);
        }
        /// <summary>
        /// Values are trimmed, blanks are dropped and duplicates are removed ignoring case, keeping
        /// the first spelling. The decrement together with the check after each add caps the result
        /// at the original nMaxValues: with 3, the limit becomes 2, and the loop breaks once the
        /// count reaches 3.
        /// </summary>
        protected static string[] GetUniqueTruncatedList(string[] sValues, int nMaxValues)
        {
            nMaxValues--;
            List<string> sUniqueValues = new List<string>();
            if (sValues != null && sValues.Length > 0)
            {
                foreach (var sValue in sValues)
                {
                    var sValTrimmed = sValue?.Trim();
                    if (!string.IsNullOrEmpty(sValTrimmed) && !sUniqueValues.Contains(sValTrimmed, StringComparer.OrdinalIgnoreCase))
                    {
                        sUniqueValues.Add(sValTrimmed);
                        if (sUniqueValues.Count > nMaxValues)
                        {
                            break;
                        }
                    }
                }
            }
            return sUniqueValues.ToArray();
        }

        public class FilingLocationMenuItem
        {
            public string FolderID { get; private set; }
            public string FolderPath { get; private set; }
            /// <summary>
            /// Both arguments must be non-null, because Trim is called on them; Create is reached
            /// only after Insert has checked both for emptiness.
            /// </summary>
            public FilingLocationMenuItem(string sFolderID, string sFolderPath)
            {
                FolderID = sFolderID.Trim();
                FolderPath = sFolderPath.Trim();
            }

            /// <summary>
            /// A null table or a missing key leaves the property null, and GetMenuText later skips
            /// such items.
            /// </summary>
            public FilingLocationMenuItem(Hashtable ht)
            {
                if (ht != null)
                {
                    FolderID = ht["Moniker"]?.ToString().Trim();
                    FolderPath = ht["FolderPath"]?.ToString().Trim();
                }
            }
            public static FilingLocationMenuItem Create(string sFolderID, string sFolderPath)
            {
                return new FilingLocationMenuItem(sFolderID, sFolderPath);
            }
        }
        /// <summary>
        /// listIds mirrors the IDs held in listLocations and is used only for membership checks, so
        /// the first item added with a given ID wins.
        /// </summary>
        public class FilingLocationMenuItems
        {
            private readonly List<FilingLocationMenuItem> listLocations = new List<FilingLocationMenuItem>();
            private readonly List<string> listIds = new List<string>();
            public FilingLocationMenuItems(Hashtable[] htArray)
            {
                if (htArray != null && htArray.Length > 0)
                {
                    foreach (var ht in htArray)
                    {
                        Add(new FilingLocationMenuItem(ht));
                    }
                }
            }
            /// <summary>
            /// Duplicate check here is ordinal and case-sensitive; an item with a null ID can be
            /// added once.
            /// </summary>
            public void Add(FilingLocationMenuItem loc)
            {
                if (!listIds.Contains(loc.FolderID))
                {
                    listLocations.Add(loc);
                    listIds.Add(loc.FolderID);
                }
            }
            /// <summary>
            /// listIds is appended to rather than inserted at nIndex, because only its contents
            /// matter, not its order.
            /// </summary>
            private void Insert(int nIndex, FilingLocationMenuItem loc)
            {
                if (!listIds.Contains(loc.FolderID))
                {
                    listLocations.Insert(nIndex, loc);
                    listIds.Add(loc.FolderID);
                }
            }
            public void Insert(int nIndex, string sFolderID, string sFolderPath)
            {
                sFolderID = sFolderID?.Trim();
                sFolderPath = sFolderPath?.Trim();
                // Unlike Add, this check ignores case, so "ABC" is rejected when "abc" is already
                // listed.
                if (!string.IsNullOrEmpty(sFolderID) && !string.IsNullOrEmpty(sFolderPath) && !listIds.Contains(sFolderID, StringComparer.InvariantCultureIgnoreCase))
                {
                    Insert(nIndex, FilingLocationMenuItem.Create(sFolderID, sFolderPath));
                }
            }
            public List<FilingLocationMenuItem> ToList()
            {
                return listLocations;
            }
        }
        /// <summary>
        /// Matches text that ends in "(+digits)" and has at least one character before it, for
        /// example "Matter (+12)".
        /// </summary>
        private static readonly Regex regExFolderPathHasFilingCount = new Regex(@"^.+\(\+\d+\)$", RegexOptions.Compiled);
        private static string TrimFolderPath(string sPath)
        {
            if (!string.IsNullOrEmpty(sPath) && regExFolderPathHasFilingCount.IsMatch(sPath))
            {
                // Cuts at the last '(' and trims, so "Matter (+12)" becomes "Matter".
                return sPath.Substring(0, sPath.LastIndexOf('(')).Trim();
            }
            return sPath;
        }
        private static IMAPIExMessage GetFirstMapiMessage(dynamic OutlookSelection)
        {
            Selection selectedItems = OutlookSelection as Selection;
            if (selectedItems == null)
            {
                return null;
            }
            return selectedItems.GetFirstMAPIMessage();
        }
        /// <summary>
        /// Only mail, meeting and appointment items supply an Application and EntryID; any other
        /// item returns null. The store is taken from the active explorer's current folder, and the
        /// item's entry ID is opened in that store; a missing session or store yields null.
        /// </summary>
        private static object OpenMessage(dynamic outlookSelection)
        {
            IMAPIExMessage oMessage = null;
            Microsoft.Office.Interop.Outlook.Application outlookApplication = null;
            string outlookItemEntryId = string.Empty;
            Selection selectedItems = outlookSelection as Selection;
            if (selectedItems == null)
            {
                return oMessage;
            }
            var singleCurrentlySelectedItem = selectedItems.GetFirstItem();

            if (singleCurrentlySelectedItem is MailItem selectedMailItem)
            {
                outlookApplication = selectedMailItem.Application;
                outlookItemEntryId = selectedMailItem.EntryID;
            }
            else if (singleCurrentlySelectedItem is MeetingItem selectedMeetingItem)
            {
                outlookApplication = selectedMeetingItem.Application;
                outlookItemEntryId = selectedMeetingItem.EntryID;
            }
            else if (singleCurrentlySelectedItem is AppointmentItem selectedAppointmentItem)
            {
                outlookApplication = selectedAppointmentItem.Application;
                outlookItemEntryId = selectedAppointmentItem.EntryID;
            }

            if (outlookApplication == null)
            {
                return oMessage;
            }

            var folderInfo = (Folder)outlookApplication.ActiveExplorer().CurrentFolder;

            MAPIExStore mapiStore = MAPISession.MXSession?.OpenStore(folderInfo.StoreID);

            oMessage = mapiStore?.OpenMessage(outlookItemEntryId);
            return oMessage;
        }
    }
}
