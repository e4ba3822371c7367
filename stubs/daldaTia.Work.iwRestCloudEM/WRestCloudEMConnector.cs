// Stand-in for the maker's cloud e-mail-management REST client (daldaTia.Work.iwRestCloudEM): connector over the in-process store.
using System;
using System.Linq;
using daldaTia.iwObjects;
using daldaTia.Work.iwRestCloudEM.WRestResponseContracts;
using FakeServer;
using pelveVioEMMCommon;

namespace daldaTia.Work.iwRestCloudEM
{
    public class WRestCloudEMConnector : IWCloudEMConnector
    {
        public const int JobCompleted = 200;

        private WRestCloudEMConnector(string baseUrl, string graphAuthToken)
        {
            BaseUrl = baseUrl;
            GraphAuthToken = graphAuthToken;
        }

        public string BaseUrl { get; }
        public string GraphAuthToken { get; }

        private static ServerStore Store => ServerStore.Instance;

        public static IWCloudEMConnector CreateInstance(string baseURL, string strGraphAuthToken)
        {
            return new WRestCloudEMConnector(baseURL, strGraphAuthToken);
        }

        private static WDaldaTiaServer Authorize(string token)
        {
            var server = WServerMgr.Instance.Servers.FirstOrDefault(s => s.Connected && !string.IsNullOrEmpty(token) && s.Token == token);
            if (server == null) throw new UnauthorizedAccessException("Cloud e-mail management rejected the token.");
            return server;
        }

        private static string UserOf(WDaldaTiaServer server)
        {
            return server.LoginUser?.user_id;
        }

        // A job is done at once, unless it completes later (an unlink job: see GetJobStatus).
        private static JobPostResponseData Job(string kind, string mailboxId, string target, bool completed = true)
        {
            var job = Store.AddCloudJob(kind, mailboxId, target);
            if (completed)
            {
                job.Status = JobCompleted;
                Store.Save();
            }
            return new JobPostResponseData { JobId = job.JobId, JobQuery = "jobs/" + job.JobId };
        }

        private static LinkedFilingFolder ToContract(StoreCloudLink link)
        {
            return new LinkedFilingFolder
            {
                Source = new LinkedFolderSource { MailboxId = link.MailboxId, MailFolderEntryID = link.MailFolderEntryId },
                Target = new LinkedFolderTarget { FolderId = link.TargetFolderId },
                Options = new LinkedFolderOptions { DeleteAfterFiling = link.DeleteAfterFiling, FileAsPrivate = link.FileAsPrivate }
            };
        }

        public DiscoveryApiData GetDiscoveryAPI(string token, string customerId, string mailboxId)
        {
            var server = Authorize(token);
            string root = Store.GetSetting("cloudem.url") ?? server.RestHostUrl + "/emm";
            // A mailbox the service doesn't know yet gets no service address, only where to enrol it.
            var user = Store.GetCloudUser(UserOf(server));
            bool enrolled = user != null && user.Enrolled && string.Equals(user.MailboxId, mailboxId, StringComparison.OrdinalIgnoreCase);
            return new DiscoveryApiData
            {
                Versions = new[] { new DiscoveryApiVersion { URL = enrolled ? root.TrimEnd('/') + "/v1" : string.Empty, SelfEnrollmentEndPoint = "/v1/enroll" } }
            };
        }

        public UserStatusData GetUsers(string token)
        {
            var server = Authorize(token);
            var user = Store.GetCloudUser(UserOf(server));
            return new UserStatusData
            {
                Activated = user?.Activated ?? false,
                Options = new UserOptions
                {
                    LinkedFolderSuffix = Store.GetSetting("cloudem.linkedFolderSuffix"),
                    FirmId = server.CustomerID,
                    OldFirmIds = new string[0],
                    OldLinkedFolderSuffixes = new string[0],
                    DatabaseAliases = server.Databases.ToDictionary(d => d, d => d, StringComparer.OrdinalIgnoreCase)
                }
            };
        }

        public JobPostResponseData ActivateUser(string token)
        {
            var server = Authorize(token);
            string userId = UserOf(server);
            Store.SaveCloudUser(userId, u => u.Activated = true);
            return Job("activate", null, userId);
        }

        public JobPostResponseData EnrollUserMailbox(string token, string userId, string mailboxId)
        {
            Authorize(token);
            Store.SaveCloudUser(userId, u =>
            {
                u.Enrolled = true;
                u.MailboxId = mailboxId;
            });
            return Job("enroll", mailboxId, userId);
        }

        public int GetJobStatus(string token, string jobQuery)
        {
            Authorize(token);
            string jobId = (jobQuery ?? string.Empty).Split('/').Last();
            var job = Store.GetCloudJob(jobId);
            // An unlink job completes when it is next asked about: the link is dropped then.
            if (job != null && job.Kind == "unlink" && job.Status != JobCompleted)
            {
                Store.DeleteCloudLink(job.MailboxId, job.Target);
                job.Status = JobCompleted;
                Store.Save();
            }
            return job?.Status ?? 404;
        }

        private JobPostResponseData SaveLink(MappedFolderInfo info, string kind)
        {
            if (info == null) return null;
            Authorize(info.Token ?? GraphAuthToken);
            if (Store.GetFolder(info.WorkFolderID) == null) return null;
            Store.SaveCloudLink(new StoreCloudLink
            {
                MailboxId = info.MailboxID,
                MailFolderEntryId = info.MailFolderID,
                GraphId = info.MailFolderGraphID,
                TargetFolderId = info.WorkFolderID,
                DeleteAfterFiling = info.DeleteAfterFiling,
                FileAsPrivate = info.FileAsPrivate
            });
            return Job(kind, info.MailboxID, info.WorkFolderID);
        }

        public JobPostResponseData CreateALinkedFolder(MappedFolderInfo mappedFolderInfo)
        {
            return SaveLink(mappedFolderInfo, "link");
        }

        public JobPostResponseData SyncALinkedFolder(MappedFolderInfo mappedFolderInfo)
        {
            return SaveLink(mappedFolderInfo, "sync");
        }

        public JobPostResponseData UnLinkALinkedFolder(string token, string mailboxId, string graphId)
        {
            Authorize(token);
            return Store.GetCloudLink(mailboxId, graphId) == null ? null : Job("unlink", mailboxId, graphId, false);
        }

        public LinkedFolderGetData GetLinkedFolder(string token, string mailboxId, string graphId)
        {
            Authorize(token);
            var link = Store.GetCloudLink(mailboxId, graphId);
            return link == null ? null : new LinkedFolderGetData { Folder = ToContract(link) };
        }

        public SyncLinkedFoldersGetData GetAllLinkedFolders(string token, string mailboxId)
        {
            Authorize(token);
            return new SyncLinkedFoldersGetData { Folders = Store.GetCloudLinks(mailboxId).Select(ToContract).ToArray() };
        }

        public void RetryFiling(string token, string watchDogAction, string mailboxId)
        {
            Authorize(token);
            Job("retry:" + watchDogAction, mailboxId, null);
        }
    }
}
