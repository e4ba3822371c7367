namespace teldeRa
{
    /// <summary>
    /// Index into Version.AvailableVersions: SQL CE 3.1, 3.5 and 4.0.
    /// </summary>
    public enum SDFVersion
    {
        V31 = 0,
        V35 = 1,
        V40 = 2
    }
}
