namespace teldeRa
{
    /// <summary>
    /// What the filing dialog reports to the automation object: it opened (the result tells
    /// whether to go on), it closed, and a search completed.
    /// </summary>
    public interface ISelectFilingLocation
    {
        bool FireOpenSelectFilingLocation(object sender);

        void FireCloseSelectFilingLocation(object sender);

        void FireOnSearchCompleted(object sender);
    }
}
