// Stand-in for the maker's cloud e-mail-management REST client (daldaTia.Work.iwRestCloudEM): response data contracts.
using System.Collections.Generic;

namespace daldaTia.Work.iwRestCloudEM.WRestResponseContracts
{
    public class JobPostResponseData
    {
        public string JobId { get; set; }
        public string JobQuery { get; set; }
    }

    public class LinkedFolderSource
    {
        public string MailboxId { get; set; }
        public string MailFolderEntryID { get; set; }
    }

    public class LinkedFolderTarget
    {
        public string FolderId { get; set; }
    }

    public class LinkedFolderOptions
    {
        public bool? DeleteAfterFiling { get; set; }
        public bool? FileAsPrivate { get; set; }
    }

    public class LinkedFilingFolder
    {
        public LinkedFolderSource Source { get; set; }
        public LinkedFolderTarget Target { get; set; }
        public LinkedFolderOptions Options { get; set; }
    }

    public class LinkedFolderGetData
    {
        public LinkedFilingFolder Folder { get; set; }
    }

    public class SyncLinkedFoldersGetData
    {
        public LinkedFilingFolder[] Folders { get; set; }
    }

    public class UserOptions
    {
        public string LinkedFolderSuffix { get; set; }
        public string FirmId { get; set; }
        public string[] OldFirmIds { get; set; }
        public string[] OldLinkedFolderSuffixes { get; set; }
        public Dictionary<string, string> DatabaseAliases { get; set; }
    }

    public class UserStatusData
    {
        public bool? Activated { get; set; }
        public UserOptions Options { get; set; }
    }

    public class DiscoveryApiVersion
    {
        public string URL { get; set; }
        public string SelfEnrollmentEndPoint { get; set; }
    }

    public class DiscoveryApiData
    {
        public DiscoveryApiVersion[] Versions { get; set; }
    }
}
