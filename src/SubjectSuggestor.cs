using pelveVioEMMCommon;
using System.Collections;
using System.Diagnostics.CodeAnalysis;

namespace teldeRa
{
    /// <summary>
    /// Suggests filing locations from the mail subject.
    /// </summary>
    public class SubjectSuggestor : ISuggestor
    {
        public string Name
        {
            get
            {
                return "Subject";
            }
        }

        public string GetSuggestionProperty(IMailItemWrapper oWrapper)
        {
            if (oWrapper == null)
            {
                return null;
            }

            return oWrapper.GetSubject();
        }

        public Hashtable[] GetSuggestion(string sInputValue, IEFSWrapper oEFSWrapper, ref Hashtable oSuggestion, ref string sFolderPath)
        {
            // An empty or null subject or a missing wrapper yields null, meaning no suggestion.
            if (string.IsNullOrEmpty(sInputValue))
                return null;

            if (oEFSWrapper == null)
            {
                return null;
            }

            return oEFSWrapper.GetFilingSuggestionUsingSubject(sInputValue, ref oSuggestion, ref sFolderPath);
        }
    }
}
