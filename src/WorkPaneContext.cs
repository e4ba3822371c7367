namespace teldeRa
{
    /// <summary>
    /// The kind of page a WorkPane hosts.
    /// </summary>
    public enum WorkPaneContext
    {
        EMM,
        Documents = EMM,
        Tracker
    }
}
