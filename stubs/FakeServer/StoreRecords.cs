// Stand-in for the document-management server: the records the in-process store keeps.
using System;
using System.Collections.Generic;

namespace FakeServer
{
    public class StoreDatabase
    {
        public string Name { get; set; }
        public string Description { get; set; }
    }

    public class StoreUser
    {
        public string Id { get; set; }
        public string UserId { get; set; }
        public string Email { get; set; }
        public string FullName { get; set; }
        public string ShareJwt { get; set; }
    }

    public class StoreFolder
    {
        public string Id { get; set; }
        public string Database { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string ParentId { get; set; }
        public string WorkspaceId { get; set; }
        public bool IsWorkspace { get; set; }
        public string FolderType { get; set; }
        public string ViewType { get; set; }
        public string Owner { get; set; }
        public string Rights { get; set; }
        public bool Hidden { get; set; }
        public string DefaultSecurity { get; set; }
        public string EmailAddress { get; set; }
        public string TargetId { get; set; }
        public DateTime Created { get; set; }
        public DateTime Modified { get; set; }
        public Dictionary<string, string> Attributes { get; set; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    }

    public class StoreDocument
    {
        public string Id { get; set; }
        public string Database { get; set; }
        public string FolderId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Class { get; set; }
        public string SubClass { get; set; }
        public string Author { get; set; }
        public string DefaultSecurity { get; set; }
        public string Extension { get; set; }
        public string FileName { get; set; }
        public long Size { get; set; }
        public int Version { get; set; } = 1;
        public DateTime Created { get; set; }
        public DateTime Modified { get; set; }
        public Dictionary<string, string> Attributes { get; set; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    }

    public class StoreFilingFolder
    {
        public int Sid { get; set; }
        public string UserId { get; set; }
        public string Database { get; set; }
        public string FolderId { get; set; }
        public string FolderName { get; set; }
        public string FolderEntryId { get; set; }
        public string StoreEntryId { get; set; }
        public int FilingOption { get; set; }
        public string MailboxOwner { get; set; }
        public bool Enabled { get; set; } = true;
        public List<string> OtherProperties { get; set; } = new List<string>();
    }

    public class StoreCustomEntry
    {
        public string Field { get; set; }
        public string Database { get; set; }
        public string Parent { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    }

    public class StoreFilingRequest
    {
        public string Database { get; set; }
        public string Operation { get; set; }
        public string MailboxId { get; set; }
        public string FolderId { get; set; }
        public string ProjectId { get; set; }
        public int Options { get; set; }
        public int Type { get; set; }
        public int Status { get; set; }
        public DateTime SubmitDate { get; set; }
        public string User { get; set; }
        public string Operator { get; set; }
    }

    public class StoreCloudLink
    {
        public string MailboxId { get; set; }
        public string MailFolderEntryId { get; set; }
        public string GraphId { get; set; }
        public string TargetFolderId { get; set; }
        public bool DeleteAfterFiling { get; set; }
        public bool? FileAsPrivate { get; set; }
    }

    public class StoreCloudJob
    {
        public string JobId { get; set; }
        public string Kind { get; set; }
        public string MailboxId { get; set; }
        public string Target { get; set; }
        public int Status { get; set; }
        public DateTime Created { get; set; }
    }

    public class StoreCloudUser
    {
        public string UserId { get; set; }
        public string MailboxId { get; set; }
        public bool Activated { get; set; }
        public bool Enrolled { get; set; }
    }

    public class StoreAnalyticsEvent
    {
        public string EventId { get; set; }
        public Dictionary<string, string> Properties { get; set; } = new Dictionary<string, string>();
        public DateTime When { get; set; }
    }

    public class StoreData
    {
        public string ServerUrl { get; set; }
        public string CustomerId { get; set; }
        public string LoginUserId { get; set; }
        public int NextId { get; set; } = 100;
        public List<StoreDatabase> Databases { get; set; } = new List<StoreDatabase>();
        public List<StoreUser> Users { get; set; } = new List<StoreUser>();
        public List<StoreFolder> Folders { get; set; } = new List<StoreFolder>();
        public List<StoreDocument> Documents { get; set; } = new List<StoreDocument>();
        public List<StoreFilingFolder> FilingFolders { get; set; } = new List<StoreFilingFolder>();
        public List<StoreCustomEntry> CustomEntries { get; set; } = new List<StoreCustomEntry>();
        public List<StoreFilingRequest> FilingRequests { get; set; } = new List<StoreFilingRequest>();
        public List<StoreCloudLink> CloudLinks { get; set; } = new List<StoreCloudLink>();
        public List<StoreCloudJob> CloudJobs { get; set; } = new List<StoreCloudJob>();
        public List<StoreCloudUser> CloudUsers { get; set; } = new List<StoreCloudUser>();
        public List<StoreAnalyticsEvent> AnalyticsEvents { get; set; } = new List<StoreAnalyticsEvent>();
        public Dictionary<string, string> Settings { get; set; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    }
}
