namespace teldeRa
{
    /// <summary>
    /// A work pane dialog that takes messages for its page.
    /// </summary>
    public interface IWorkPaneDlgAutomation
    {
        void SendMessage(string strJson);
    }
}
