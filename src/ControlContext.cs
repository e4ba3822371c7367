namespace teldeRa
{
    /// <summary>
    /// Where a filing toolbar lives: in an explorer or in a mail window.
    /// </summary>
    public enum ControlContext
    {
        Explorer = 0,
        Inspector = 1
    }
}
