/*
 * Holds localized Outlook UI strings in a lazily created singleton, with English text used until
 * Initialize succeeds. Initialize loads FileSiteLocale.xml from the install path. DetermineLCID
 * then picks a Language node by walking a fallback chain: the Outlook UI language from the
 * registry, its primary language, the thread locale, that locale's primary language, and finally
 * English. ReadLocaleLanguageStrings then replaces each string with the value found under that
 * node. Initialize must run before the strings can change, and only its first successful call does
 * the work.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;

namespace teldeRa
{
    public class Mui
    {
        //
        //  Private variables
        //
        private static  Mui  m_oMuiInstance = null;
        /// <summary>
        /// Null until Initialize creates and loads it; DetermineLCID runs every lookup against it.
        /// </summary>
        private XmlDocument m_oOfficeMui;
        /// <summary>
        /// Set true only after a successful load, guarded by InitializeLock, and reset to false on
        /// an exception so a later call can retry.
        /// </summary>
        private Boolean m_bInitialized =    false;
        private Object  InitializeLock =    new Object();
        /// <summary>
        /// Used until Initialize supplies the real version; its integer value becomes the Office
        /// registry key version.
        /// </summary>
        private OutlookVersion m_OutlookVersion = OutlookVersion.Outlook2013;
        /// <summary>
        /// Language element chosen by DetermineLCID; while it is null, ReadLocaleLanguageStrings
        /// leaves the English defaults in place.
        /// </summary>
        private XmlNode m_hLanguageNode;
        /// <summary>
        /// True when the node was matched by a primary-language name such as LANG_GERMAN rather
        /// than a four-digit hex LCID; GetLocaleString rebuilds the same kind of XPath from it.
        /// </summary>
        private bool m_bPrimaryLanguage;
        /// <summary>
        /// LCID used to build lookup paths; DetermineLCID may replace it with the thread locale or
        /// English.
        /// </summary>
        private int m_nLanguageId;

        /// <summary>
        /// These defaults last only until a language node is found; after that, a string missing
        /// from the XML gets its lookup key instead, so TableView, Task Completed and Task Updated
        /// would replace Table View, Task Completed: and Task Update:.
        /// </summary>
        private string m_sAllMailFolder     = "All Mail Folders";
        private string m_sFolderList        = "Folder List";
        private string m_sSearchFolder      = "Search Folders";
        private string m_sFileText          = "File";
        private string m_sInsertText        = "Insert";
        private string m_sItemText          = "Item";
        private string m_sNextText          = "Next";
        private string m_sViewText          = "View";
        private string m_sActionsText       = "Actions";
        private string m_sTableView         = "Table View";
        private string m_sFavorites         = "Favorites";
        private string m_sTaskCompleted     = "Task Completed:";
        private string m_sTaskUpdated       = "Task Update:";
        private string m_sIPM_SUBTREE       = "IPM_SUBTREE";

        //
        //  Public variables
        //
        public string AllMailFolder { get { return m_sAllMailFolder; } }
        public string FolderList { get { return m_sFolderList; } }
        public string SearchFolder { get { return m_sSearchFolder; } }
        public string FileText { get { return m_sFileText; } }
        public string InsertText { get { return m_sInsertText; } }
        public string ItemText { get { return m_sItemText; } }
        public string NextText { get { return m_sNextText; } }
        public string ViewText { get { return m_sViewText; } }
        public string ActionsText { get { return m_sActionsText; } }
        public string TableView { get { return m_sTableView; } }
        public string Favorites { get { return m_sFavorites; } }
        public string TaskCompleted { get { return m_sTaskCompleted; } }
        public string TaskUpdated { get { return m_sTaskUpdated; } }
        public string IPM_SUBTREE { get { return m_sIPM_SUBTREE; } }

        //
        //  Constructors
        //
        private Mui() { }
        /// <summary>
        /// The instance is created lazily under InstanceLock, and the lock is taken on every
        /// access, not only the first.
        /// </summary>
        public static Mui Instance
        {
            get
            {
                lock (InstanceLock)
                {
                    if (null == m_oMuiInstance)
                    {
                        m_oMuiInstance = new Mui();
                    }
                }
                return m_oMuiInstance;
            }
        }

        //
        //  Public Methods
        //
        public int PrimaryLanguageId { get { return GetPrimaryLanguageId(); } }
        public int SubLanguageId { get { return GetSubLanguageId(); } }
        /// <summary>
        /// Reads the registry again on each access; nothing is cached.
        /// </summary>
        public int OfficeMUILangId { get { return GetOfficeMUILangId(); } }

        //
        //  Private Mathods
        //
        private int GetPrimaryLanguageId()
        {
            return 0;
        }

        private int GetSubLanguageId()
        {
            return 0;
        }
         
        //----------------------------------------------------------------
        // GetOfficeMUILangId
        //
        // Returns the Local Language Id of the MUI-Pack
        //----------------------------------------------------------------
        private int GetOfficeMUILangId()
        {
            int nLanguageId = 0;
            try
            {
                // For an enum value of 16 the key read is Software\Microsoft\Office\16.0\Outlook
                // under HKEY_CURRENT_USER.
                String sVersionNumber = ((int)m_OutlookVersion).ToString() + ".0";
                String sRegKeyMUI = "Software\\Microsoft\\Office\\" + sVersionNumber + "\\Outlook";

                RegistryKey hRegKey = Registry.CurrentUser.OpenSubKey(sRegKeyMUI);
                if (null != hRegKey)
                {
                    // A missing or non-integer LastUILanguage value throws on the unboxing cast,
                    // so the catch returns 0.
                    nLanguageId = (int)hRegKey.GetValue("LastUILanguage");
                    hRegKey.Close();
                }
            }
            catch { }
            return nLanguageId;
        }

        //----------------------------------------------------------------
        //  GetPrimaryLanguageString
        //
        //  Translate the Primary Language Id into a string for LCID look up
        //----------------------------------------------------------------
        private string GetPrimaryLanguageString(int _LanguageId)
        {
            string sPrimaryLanguage = PrimaryLanguageIDs.LANG_ENGLISH.ToString();
            try
            {
                // The low 10 bits hold the primary language: 0x0407 & 0x3FF = 0x07, giving
                // LANG_GERMAN. Any id not listed, including 0, keeps the LANG_ENGLISH default. The
                // enum member name is what the XML Name attribute is matched against.
                switch (_LanguageId & 0x3FF)  // PRIMARYLANGID
                {
                    case (int)PrimaryLanguageIDs.LANG_ENGLISH:
                        sPrimaryLanguage = PrimaryLanguageIDs.LANG_ENGLISH.ToString();
                        break;
                    case (int)PrimaryLanguageIDs.LANG_CZECH: 
                        sPrimaryLanguage = PrimaryLanguageIDs.LANG_CZECH.ToString();
                        break;
                    case (int)PrimaryLanguageIDs.LANG_DUTCH:
                        sPrimaryLanguage = PrimaryLanguageIDs.LANG_DUTCH.ToString();
                        break;
                    case (int)PrimaryLanguageIDs.LANG_FRENCH: 
                        sPrimaryLanguage = PrimaryLanguageIDs.LANG_FRENCH.ToString();
                        break;
                    case (int)PrimaryLanguageIDs.LANG_GERMAN:
                        sPrimaryLanguage = PrimaryLanguageIDs.LANG_GERMAN.ToString();
                        break;
                    case (int)PrimaryLanguageIDs.LANG_ITALIAN:
                        sPrimaryLanguage = PrimaryLanguageIDs.LANG_ITALIAN.ToString();
                        break;
                    case (int)PrimaryLanguageIDs.LANG_POLISH:
                        sPrimaryLanguage = PrimaryLanguageIDs.LANG_POLISH.ToString();
                        break;
                    case (int)PrimaryLanguageIDs.LANG_RUSSIAN:
                        sPrimaryLanguage = PrimaryLanguageIDs.LANG_RUSSIAN.ToString();
                        break;
                    case (int)PrimaryLanguageIDs.LANG_SPANISH:
                        sPrimaryLanguage = PrimaryLanguageIDs.LANG_SPANISH.ToString(); 
                        break;
                    case (int)PrimaryLanguageIDs.LANG_SWEDISH:
                        sPrimaryLanguage = PrimaryLanguageIDs.LANG_SWEDISH.ToString(); 
                        break;
                    case (int)PrimaryLanguageIDs.LANG_DANISH:
                        sPrimaryLanguage = PrimaryLanguageIDs.LANG_DANISH.ToString(); 
                        break;
                    case (int)PrimaryLanguageIDs.LANG_FINNISH:
                        sPrimaryLanguage = PrimaryLanguageIDs.LANG_FINNISH.ToString(); 
                        break;
                    case (int)PrimaryLanguageIDs.LANG_HUNGARIAN:
                        sPrimaryLanguage = PrimaryLanguageIDs.LANG_HUNGARIAN.ToString();
                        break;
                    case (int)PrimaryLanguageIDs.LANG_NORWEGIAN:
                        sPrimaryLanguage = PrimaryLanguageIDs.LANG_NORWEGIAN.ToString(); 
                        break;
                    case (int)PrimaryLanguageIDs.LANG_PORTUGUESE:
                        sPrimaryLanguage = PrimaryLanguageIDs.LANG_PORTUGUESE.ToString();
                        break;
                    case (int)PrimaryLanguageIDs.LANG_CHINESE:  
                        sPrimaryLanguage = PrimaryLanguageIDs.LANG_CHINESE.ToString();
                        break;
                    case (int)PrimaryLanguageIDs.LANG_SLOVAK:
                        sPrimaryLanguage = PrimaryLanguageIDs.LANG_SLOVAK.ToString(); 
                        break;
                    case (int)PrimaryLanguageIDs.LANG_HEBREW: 
                        sPrimaryLanguage = PrimaryLanguageIDs.LANG_HEBREW.ToString(); 
                        break;
                    case (int)PrimaryLanguageIDs.LANG_JAPANESE: 
                        sPrimaryLanguage = PrimaryLanguageIDs.LANG_JAPANESE.ToString(); 
                        break;
                    case (int)PrimaryLanguageIDs.LANG_KOREAN:   
                        sPrimaryLanguage = PrimaryLanguageIDs.LANG_KOREAN.ToString();   
                        break;
                }
            }
            catch { }
            return sPrimaryLanguage;
        }

        //----------------------------------------------------------------
        // ReadLocaleLanguageStrings
        //----------------------------------------------------------------
        private void ReadLocaleLanguageStrings()
        {
            try
            {
                // If DetermineLCID found no node, even through the English fallback, every string
                // keeps its default.
                if (null != m_hLanguageNode)
                {
                    // Keys are the Name attributes in the XML and can differ from the default
                    // text, for example the extra 2007 here.
                    m_sAllMailFolder = GetLocaleString("All Mail Folders 2007");
                    m_sFolderList = GetLocaleString("Folder List");
                    m_sSearchFolder = GetLocaleString("Search Folders");
                    m_sFileText = GetLocaleString("File");
                    m_sInsertText = GetLocaleString("Insert");
                    m_sItemText = GetLocaleString("Item");
                    m_sNextText = GetLocaleString("Next");
                    m_sViewText = GetLocaleString("View");
                    m_sActionsText = GetLocaleString("Actions");
                    m_sTableView = GetLocaleString("TableView");
                    m_sFavorites = GetLocaleString("Favorites");
                    m_sTaskCompleted = GetLocaleString("Task Completed");
                    m_sTaskUpdated = GetLocaleString("Task Updated");
                    m_sIPM_SUBTREE = GetLocaleString("IPM_SUBTREE");
                }
            }
            catch { }
        }

        //----------------------------------------------------------------
        // DetermineLCID
        //----------------------------------------------------------------
        private void DetermineLCID()
        {
            try
            {
                // Each step below runs only if the previous lookup found no node, and each sets
                // m_bPrimaryLanguage to match the kind of name it tried.
                int nLanguageId = GetOfficeMUILangId();
                m_nLanguageId = nLanguageId;
                // {0:X4} gives uppercase four-digit hex, so LCID 1031 becomes 0407.
                m_hLanguageNode = m_oOfficeMui.SelectSingleNode("//Languages/Language[@Name='"
                                                        + string.Format("{0:X4}", nLanguageId) + "']");

                if (m_hLanguageNode == null)
                {
                    // For example, if no 0C07 node exists, 0x0C07 & 0x3FF = 0x07 tries
                    // LANG_GERMAN.
                    m_bPrimaryLanguage = true;
                    m_hLanguageNode = m_oOfficeMui.SelectSingleNode("//Languages/Language[@Name='"
                                                            + GetPrimaryLanguageString(nLanguageId) + "']");
                }

                if (m_hLanguageNode == null)
                {
                    m_bPrimaryLanguage = false;
                    // Falls back to the thread locale and records it, so later primary-language
                    // and GetLocaleString lookups use this id instead of the registry one.
                    nLanguageId = UnManagedMethods.GetThreadLocale();
                    m_nLanguageId = nLanguageId;
                    m_hLanguageNode = m_oOfficeMui.SelectSingleNode("//Languages/Language[@Name='"
                                                    + string.Format("{0:X4}", nLanguageId) + "']");
                }

                if (m_hLanguageNode == null)
                {
                    m_bPrimaryLanguage = true;
                    m_hLanguageNode = m_oOfficeMui.SelectSingleNode("//Languages/Language[@Name='"
                                                            + GetPrimaryLanguageString(nLanguageId) + "']");
                }

                // Concatenating the enum yields its name, LANG_ENGLISH; m_nLanguageId becomes 9 so
                // GetLocaleString maps it back to the same name.
                if (m_hLanguageNode == null)
                {
                    m_bPrimaryLanguage = true;
                    m_nLanguageId = (int)PrimaryLanguageIDs.LANG_ENGLISH;
                    m_hLanguageNode = m_oOfficeMui.SelectSingleNode("//Languages/Language[@Name='"
                                                            + PrimaryLanguageIDs.LANG_ENGLISH + "']");
                }
            }
            catch { }
        }

        //----------------------------------------------------------------
        // GetLocaleString
        //----------------------------------------------------------------
        private string GetLocaleString(string _StringToGet)
        {
            string sLocaleString = _StringToGet;
            try
            {
                string sXPath;
                if (!m_bPrimaryLanguage)
                {
                    // Because the path starts with //, it is evaluated from the document root even
                    // though it is run on m_hLanguageNode, so it must rebuild the same Name the
                    // node was selected by.
                    sXPath = "//Languages/Language[@Name='" + string.Format("{0:X4}", m_nLanguageId) + "']";
                }
                else
                {
                    sXPath = "//Languages/Language[@Name='" + GetPrimaryLanguageString(m_nLanguageId) + "']";
                }

                // The key is inserted without escaping; a key containing an apostrophe makes
                // invalid XPath, which throws into the catch and returns the key unchanged.
                sXPath += "//string[@Name='" + _StringToGet + "']";

                XmlNode hLocaleString = m_hLanguageNode.SelectSingleNode(sXPath);
                if (null != hLocaleString)
                {
                    // A string element without a value attribute also leaves the key as the
                    // result.
                    hLocaleString = hLocaleString.Attributes.GetNamedItem("value");
                    if (null != hLocaleString)
                    {
                        sLocaleString = hLocaleString.Value;
                    }
                }
            }
            catch { }
            return sLocaleString;
        }

        /// <summary>
        /// Primary language ids as tested after masking in GetPrimaryLanguageString; the member
        /// names double as XML Name attributes.
        /// </summary>
        internal enum PrimaryLanguageIDs
        {
            LANG_ENGLISH = 0x09,
            LANG_CZECH = 0x05,
            LANG_DUTCH = 0x13,
            LANG_FRENCH = 0x0c,
            LANG_GERMAN = 0x07,
            LANG_ITALIAN = 0x10,
            LANG_POLISH = 0x15,
            LANG_RUSSIAN = 0x19,
            LANG_SPANISH = 0x0a,
            LANG_SWEDISH = 0x1d,
            LANG_DANISH = 0x06,
            LANG_FINNISH = 0x0B,
            LANG_HUNGARIAN = 0x0E,
            LANG_NORWEGIAN = 0x14,
            LANG_PORTUGUESE = 0x16,
            LANG_CHINESE = 0x04,
            LANG_SLOVAK = 0x1B,
            LANG_HEBREW = 0x0D,
            LANG_JAPANESE = 0x11,
            LANG_KOREAN = 0x12
        }

        //
        //  Initialize - Called prior to using the Singleton, typically as soon as the DLL is loaded. Until this
        //               call the strings keep their English defaults.
        //
        public bool Initialize(OutlookVersion _OutlookVersion)
        {
            try
            {
                // The lock makes concurrent first calls load only once; later calls return true
                // without reloading.
                lock (InitializeLock)
                {
                    if (false == m_bInitialized)
                    {
                        m_OutlookVersion = _OutlookVersion;
                        m_oOfficeMui = new XmlDocument();
                        // TrimEnd prevents a doubled backslash when the install path already ends
                        // with one.
                        m_oOfficeMui.Load(RegistryHandler.InstallPath.TrimEnd(new char[] { '\\' }) + "\\FileSiteLocale.xml");

                        // DetermineLCID must come first because it sets the node, id and flag that
                        // ReadLocaleLanguageStrings and GetLocaleString read.
                        DetermineLCID();
                        ReadLocaleLanguageStrings();
                        m_bInitialized = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Publish error 
                daldaTia.iwObjects.WProdCloudLog.PublishException(daldaTia.Utilities.ExceptionType.CriticalError, ex, "Mui.Initialize");
                // Both helper methods swallow their own exceptions, so failures here come mainly
                // from loading or parsing the XML file.
                m_bInitialized = false;
            }

            // Logged on every call, including calls that return early because initialization
            // already happened.
            daldaTia.Utilities.Log.Debug("Info: " + (this.m_bInitialized ? "Success" : "Failure"));

            return m_bInitialized;
        }

        // Static lock object for thread safe operations.
        private static readonly Object InstanceLock = new Object();
    }  // Class Mui
}
