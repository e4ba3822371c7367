// Stand-in for the maker's cloud e-mail-management REST client (daldaTia.Work.iwRestCloudEM): connector contract.
using daldaTia.Work.iwRestCloudEM.WRestResponseContracts;
using pelveVioEMMCommon;

namespace daldaTia.Work.iwRestCloudEM
{
    public interface IWCloudEMConnector
    {
        DiscoveryApiData GetDiscoveryAPI(string token, string customerId, string mailboxId);
        UserStatusData GetUsers(string token);
        JobPostResponseData ActivateUser(string token);
        JobPostResponseData EnrollUserMailbox(string token, string userId, string mailboxId);
        int GetJobStatus(string token, string jobQuery);
        JobPostResponseData CreateALinkedFolder(MappedFolderInfo mappedFolderInfo);
        JobPostResponseData SyncALinkedFolder(MappedFolderInfo mappedFolderInfo);
        JobPostResponseData UnLinkALinkedFolder(string token, string mailboxId, string graphId);
        LinkedFolderGetData GetLinkedFolder(string token, string mailboxId, string graphId);
        SyncLinkedFoldersGetData GetAllLinkedFolders(string token, string mailboxId);
        void RetryFiling(string token, string watchDogAction, string mailboxId);
    }
}
