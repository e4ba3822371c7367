namespace teldeRa
{
    /// <summary>
    /// Which flow opened the filing dialog: none, File, Send and File, or the task pane without a
    /// dialog.
    /// </summary>
    public enum FilingDialogModes
    {
        DialogNone = 0,
        FilingDialog,
        SendAndFileDialog,
        TaskPaneNoUI
    }
}
