// Stand-in for the maker's secure-share client library (daldaTia.Share.Client): share session contract.
namespace daldaTia.Share.Client
{
    public interface IShareSession
    {
        string BaseUrl { get; }
        string JWT { get; }
        bool EnableSendSecureMessage { get; }
        int MinimumAttachmentsSize { get; }
        bool SupportWatermark { get; }
        long MaxShareExpiryTime { get; }
        string GetNewShareToken();
    }
}
