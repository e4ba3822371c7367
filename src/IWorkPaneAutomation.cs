namespace teldeRa
{
    /// <summary>
    /// A docked work pane that takes messages for its page.
    /// </summary>
    public interface IWorkPaneAutomation
    {
        void SendMessage(string strJson);
    }
}
