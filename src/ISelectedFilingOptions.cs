namespace teldeRa
{
    /// <summary>
    /// The filing options a caller chose: print, file as private, delete after filing, rename.
    /// </summary>
    public interface ISelectedFilingOptions
    {
        bool Print { get; }
        bool Private { get; }
        bool Delete { get; }
        bool Rename { get; }
    }
}
