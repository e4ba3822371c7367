namespace teldeRa
{
    /// <summary>
    /// Whether a composed mail is a reply or a forward. eNone, eNoType and eUnknown mean it is
    /// not known yet.
    /// </summary>
    public enum Emailtype
    {
        eNone = 0,
        eNoType,
        eUnknown,
        eReply,
        eForward
    }
}
