namespace teldeRa
{
    /// <summary>
    /// How a filing dialog or handler ended. Cancel is the default.
    /// </summary>
    public enum FilingEvents
    {
        Cancel = 0,
        SendOnly,
        SendAndFile,
        File,
        TaskPaneNoUI
    }
}
