namespace teldeRa
{
    /// <summary>
    /// Outlook's major version number, as used in its registry and install paths ("15.0").
    /// </summary>
    public enum OutlookVersion
    {
        Outlook2010 = 14,
        Outlook2013 = 15,
        Outlook2016 = 16
    }
}
