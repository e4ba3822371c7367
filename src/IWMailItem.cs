namespace teldeRa
{
    /// <summary>
    /// A mail item, read through Outlook or MAPI, whose reply and forward state and filing
    /// document id are needed.
    /// </summary>
    public interface IWMailItem
    {
        bool UpdateForwardReplyIcon(string sNewSubject);
        string GetFilingDocIdFromMapi();
    }
}
