namespace teldeRa
{
    /// <summary>
    /// The work pane manager's part for automation: pass a message to the page shown.
    /// </summary>
    public interface IWorkPaneMgrAutomation
    {
        void SendMessage(string strJson);
    }
}
