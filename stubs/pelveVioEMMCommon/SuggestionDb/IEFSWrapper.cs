// Stand-in for the maker's e-mail-management common library (pelveVioEMMCommon): the filing-suggestion contract.
using System.Collections;

namespace pelveVioEMMCommon
{
    public interface IEFSWrapper
    {
        Hashtable[] GetFilingSuggestionUsingActors(object actors, ref Hashtable oSuggestion, ref string sFolderPath);

        Hashtable[] GetFilingSuggestionUsingConversation(string conversationIndex, ref Hashtable oSuggestion, ref string sFolderPath);

        Hashtable[] GetFilingSuggestionUsingSubject(string subject, ref Hashtable oSuggestion, ref string sFolderPath);
    }
}
