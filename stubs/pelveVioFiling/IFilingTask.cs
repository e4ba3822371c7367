// Stand-in for the maker's background filing library (pelveVioFiling): one queued filing task.
namespace pelveVioFiling
{
    public interface IFilingTask
    {
        string EMailEntryId { get; set; }
    }
}
