/*
 * Supplies the actor-based filing suggestion strategy. GetSuggestionProperty pulls an actors
 * string from a mail item, and GetSuggestion passes that string to the wrapper's actor lookup,
 * which fills the ref suggestion table and folder path.
 */
using pelveVioEMMCommon;
using System.Collections;
using System.Diagnostics.CodeAnalysis;

namespace teldeRa
{
    public class ActorSuggestor : ISuggestor
    {
        public string Name
        {
            get
            {
                return "Actor";
            }
        }

        public string GetSuggestionProperty(IMailItemWrapper oWrapper)
        {
            return GetActors(oWrapper);
        }

        public Hashtable[] GetSuggestion(string sInputValue, IEFSWrapper oEFSWrapper, ref Hashtable oSuggestion, ref string sFolderPath)
        {
            if (string.IsNullOrEmpty(sInputValue))
                return null;

            if (oEFSWrapper == null)
            {
                return null;
            }

            return oEFSWrapper.GetFilingSuggestionUsingActors((object)sInputValue, ref oSuggestion, ref sFolderPath);
        }

        private string GetActors(IMailItemWrapper oMailItemWrapper)
        {
            // Sent items read GetActorsEx and others read GetActors; a null wrapper also takes
            // this first branch and yields null.
            if (oMailItemWrapper == null || oMailItemWrapper.Sent)
                return oMailItemWrapper?.GetActorsEx();
            return oMailItemWrapper?.GetActors();
        }

    }
}
