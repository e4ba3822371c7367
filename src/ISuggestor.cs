namespace teldeRa
{
    using System;
    using System.Collections;
    using pelveVioEMMCommon;

    /// <summary>
    /// Defines the ISuggestor
    /// </summary>
    public interface ISuggestor
    {
        /// <summary>
        /// Gets suggestion
        /// </summary>
        /// <param name="sInputValue">string sInputValue</param>
        /// <param name="oEFSWrapper">IEFSWrapper</param>
        /// <param name="oSuggestion">Hashtable</param>
        /// <param name="sFolderPath">String</param>
        /// <returns>The Hashtable array</returns>
        Hashtable[] GetSuggestion(
            string sInputValue,
            IEFSWrapper oEFSWrapper,
            ref Hashtable oSuggestion,
            ref string sFolderPath);

        /// <summary>
        /// Reads from a mail wrapper the property this suggestor keys its suggestions on.
        /// </summary>
        string GetSuggestionProperty(IMailItemWrapper oWrapper);

        /// <summary>
        /// Gets the name
        /// </summary>
        string Name { get; }
    }
}
