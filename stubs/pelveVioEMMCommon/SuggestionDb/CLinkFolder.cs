// Stand-in for the maker's e-mail-management common library (pelveVioEMMCommon): a row of the local linked-folder table.
namespace pelveVioEMMCommon
{
    public class CLinkFolder
    {
        public string m_strFolderEntryID { get; set; }

        public string m_strStoreEntryID { get; set; }

        public string m_strFolderName { get; set; }

        public string m_strFolderID { get; set; }

        public string m_strDatabase { get; set; }

        public int m_iServerSid { get; set; }
    }
}
