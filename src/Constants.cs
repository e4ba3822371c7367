/*
 * Holds shared read-only values for Outlook filing: property addresses used to read and write
 * filing state on mail items, relative file and registry locations, dialog URL templates, message
 * class names and last-verb codes. None of it has behaviour. Other code combines these values with
 * a base path, a property accessor or string.Format. The const fields are compiled into each place
 * that uses them, while the static readonly strings are read at run time.
 */
namespace teldeRa
{    
    /// <summary>
    /// Internal, so only this assembly can reach these values.
    /// </summary>
    internal static class Constants
    {
        /// <summary>
        /// String-named properties in one shared property set, addressed by the name after the
        /// final slash. Reading one with a different set identifier or spelling gives a different
        /// property, so each name must match exactly what the writer used.
        /// </summary>
        public static readonly string sfilingStatus = @"http://schemas.microsoft.com/mapi/string/{00020329-0000-0000-C000-000000000046}/FilingStatus";
        public static readonly string filingOriginalClass = @"http://schemas.microsoft.com/mapi/string/{00020329-0000-0000-C000-000000000046}/FilingOriginalClass";
        public static readonly string filingOriginalIcon = @"http://schemas.microsoft.com/mapi/string/{00020329-0000-0000-C000-000000000046}/FilingOriginalIcon";

        /// <summary>
        /// Tag-based address; the last four hex digits give the property type, here 0102 for
        /// binary, so the value comes back as a byte array.
        /// </summary>
        public static readonly string sMapiPropertySearchKey = "http://schemas.microsoft.com/mapi/proptag/0x300B0102";
        /// <summary>
        /// Type suffix 0003 marks a 32-bit integer property.
        /// </summary>
        public static readonly string filingIconIndex = "http://schemas.microsoft.com/mapi/proptag/0x10800003";
        public static readonly string filingStatusCode = @"http://schemas.microsoft.com/mapi/string/{00020329-0000-0000-C000-000000000046}/FilingStatusCode";
        public static readonly string filingDocumentID = "http://schemas.microsoft.com/mapi/string/{00020329-0000-0000-C000-000000000046}/FilingDocumentID";
        public static readonly string filingFolder = @"http://schemas.microsoft.com/mapi/string/{00020329-0000-0000-C000-000000000046}/FilingFolder";
        public static readonly string filingDate = "http://schemas.microsoft.com/mapi/string/{00020329-0000-0000-C000-000000000046}/FilingDate";
        public static readonly string filingLocation = "http://schemas.microsoft.com/mapi/string/{00020329-0000-0000-C000-000000000046}/FilingLocation";
        public static readonly string s_sQueuedLocations = @"http://schemas.microsoft.com/mapi/string/{00020329-0000-0000-C000-000000000046}/QueuedLocations";
        /// <summary>
        /// Both item-count tags are integer properties (suffix 0003) read by tag rather than by
        /// name.
        /// </summary>
        public static readonly string ExchangeItemCount = "http://schemas.microsoft.com/mapi/proptag/0x7CF80003";
        public static readonly string CacheItemCount = "http://schemas.microsoft.com/mapi/proptag/0x36020003";
        public static readonly string filingDatabaseGUID = "http://schemas.microsoft.com/mapi/string/{00020329-0000-0000-C000-000000000046}/FilingDatabaseGUID";
        public static readonly string sProcessInboxFiler = @"http://schemas.microsoft.com/mapi/string/{00020329-0000-0000-C000-000000000046}/ProcessInboxFiler";
        public static readonly string sProcessSentFiler = @"http://schemas.microsoft.com/mapi/string/{00020329-0000-0000-C000-000000000046}/ProcessSentFiler";
        public static readonly string sRetryFiling = @"http://schemas.microsoft.com/mapi/string/{00020329-0000-0000-C000-000000000046}/RetryFiling";
        public static readonly string sRetryFilingMappedFolder = @"http://schemas.microsoft.com/mapi/string/{00020329-0000-0000-C000-000000000046}/RetryFilingMappedFolder";
        public static readonly string sFilingFolderID = @"http://schemas.microsoft.com/mapi/string/{00020329-0000-0000-C000-000000000046}/FilingFolderID";
        public static readonly string sFilingLocations = "http://schemas.microsoft.com/mapi/string/{00020329-0000-0000-C000-000000000046}/FilingLocations";

        /// <summary>
        /// These paths begin and end with a backslash and carry no drive or root, so they are
        /// suffixes to be appended to a base folder. EMM_JSON ends in a file name instead of a
        /// separator.
        /// </summary>
        public static readonly string LOCAL_EMMTEMP = "\\daldaTia\\Work\\EMM\\tempfiles\\";
        public static readonly string LOCAL_WATCHFOLDER = "\\daldaTia\\Work\\EMM\\WatchFolder\\";
        public static readonly string EMM_JSON = "\\daldaTia\\Work\\Configs\\imEMM.config";
        public static readonly string BROWSER_CACHE = @"\daldaTia\Work\EMM\BrowserCache\";
        /// <summary>
        /// Relative registry subkey paths. Registry names ignore case, so the upper-case SOFTWARE
        /// in CU_EMM_CONFIG still names the same root branch.
        /// </summary>
        public static readonly string UI_CACHE_PATH = @"Software\daldaTia\Work\10.0\EMM\Cache\UI";
        public static readonly string SEND_AND_FILE = @"Software\daldaTia\Work\10.0\EMM\SendAndFile";
        public static readonly string CU_EMM_CONFIG = @"SOFTWARE\daldaTia\Work\10.0\EMM\Config";
        public static readonly string CU_TRACKER_ROOT = @"Software\daldaTia\Work\10.0\Tracker";

        /// <summary>
        /// Composite format string; {0} receives the item id. It has no leading slash, unlike
        /// DIALOGS_WORK_PANE_URL, so the two need different joining to a base address.
        /// </summary>
        public static readonly string DIALOGS_EMAIL_PROPERTIES_URL = "work/dialogs/email-properties/?id={0}&host=outlook&version=10.0";
        /// <summary>
        /// {0} takes the locale and {1} the undocked flag; the other query values are fixed.
        /// </summary>
        public static readonly string DIALOGS_WORK_PANE_URL = "/dialogs/file-picker/?mode=emm&protocol=chromium&host=outlook&extensions=true&locale={0}&undocked={1}&desktop_filing=true";
        /// <summary>
        /// Maps a position to an access key character: digits 1 to 9 come first, then A to Z, 35 in
        /// all. For example, index 0 gives '1' and index 9 gives 'A'. Index 35 or more falls off
        /// the end.
        /// </summary>
        public static readonly string ACCESS_KEY_NUMBER_MAP = "123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";
        /// <summary>
        /// A bare value name, not a path or URL.
        /// </summary>
        public static readonly string LAST_SHUTDOWN_TIME = "LastShutdownTime";

        /// <summary>
        /// Message classes of sent and filed items, with their forward and reply forms.
        /// </summary>
        public const string constTypeNameEmsSent = "IPM.Note.WorkSite.Ems.Sent";
        /// <summary>
        /// Naming scheme: the base class, then .Fw or .Re for forward or reply, then an optional
        /// .EAS suffix. Sent and Filed variants exist for each form.
        /// </summary>
        public const string constTypeNameEmsSentFw = "IPM.Note.WorkSite.Ems.Sent.Fw";
        public const string constTypeNameEmsFiledFw = "IPM.Note.WorkSite.Ems.Filed.Fw";
        public const string constTypeNameEmsSentFwEas = "IPM.Note.WorkSite.Ems.Sent.Fw.EAS";
        public const string constTypeNameEmsFiledFwEas = "IPM.Note.WorkSite.Ems.Filed.Fw.EAS";
        public const string constTypeNameEmsSentRe = "IPM.Note.WorkSite.Ems.Sent.Re";
        public const string constTypeNameEmsFiledRe = "IPM.Note.WorkSite.Ems.Filed.Re";
        public const string constTypeNameEmsSentReEas = "IPM.Note.WorkSite.Ems.Sent.Re.EAS";
        public const string constTypeNameEmsFiledReEas = "IPM.Note.WorkSite.Ems.Filed.Re.EAS";

        /// <summary>
        /// Zero stands for a last-email state that is not known.
        /// </summary>
        public const int constLastEmailUnknown = 0;
        /// <summary>
        /// -1 marks an icon index not yet read, kept apart from 0.
        /// </summary>
        public const int constIconIndexUninitialized = -1;

        /// <summary>
        /// PR_LAST_VERB_EXECUTED and its values for reply, reply to all and forward.
        /// </summary>
        public static readonly string mapiLastVerbExecuted = "http://schemas.microsoft.com/mapi/proptag/0x10810003";
        /// <summary>
        /// These compare against the integer value of mapiLastVerbExecuted; 0 means no verb
        /// recorded.
        /// </summary>
        public const int constMsgActionMsgNone = 0;
        public const int constMsgActionReply = 102;
        public const int constMsgActionReplyToAll = 103;
        public const int constMsgActionForward = 104;

        /// <summary>
        /// A dotted key name, not a property URL.
        /// </summary>
        public static readonly string Const_daldaTia_SelectedWObject = "daldaTia.SelectedWObject";

    }
}
