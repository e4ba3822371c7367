// Stand-in for the maker's e-mail-management common library (pelveVioEMMCommon): plain records passed between the filing parts.
namespace pelveVioEMMCommon
{
    public class CFolderInfo
    {
        public string m_sOutlookFolderEntryID { get; set; }
        public string m_sStoreEntryID { get; set; }
        public string m_sWorkFolderID { get; set; }
        public bool m_bCopy { get; set; }
        public int m_nRequestID { get; set; }
    }

    public class ItemFiledInfo
    {
        public string m_strEntryid { get; set; }
        public string m_storeid { get; set; }
        public string m_docid { get; set; }
        public string m_filingfolder { get; set; }
        public int m_filingStatusCode { get; set; }
        public string m_messageclass { get; set; }
        public System.DateTime m_filingDate { get; set; }
        public bool m_bDelete { get; set; }
    }

    public class MappedFolderInfo
    {
        public bool EditMode { get; set; }
        public string Token { get; set; }
        public string MailboxID { get; set; }
        public string MailFolderGraphID { get; set; }
        public string MailFolderID { get; set; }
        public string WorkFolderID { get; set; }
        public string WorkFolderPath { get; set; }
        public bool FileAsPrivate { get; set; }
        public bool DeleteAfterFiling { get; set; }
        public bool DelaySync { get; set; }
    }
}
