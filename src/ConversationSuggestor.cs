/*
 * Supplies the conversation-based suggestion strategy: the key is the item's conversation index
 * from GetConversationIndexEx, and GetSuggestion hands that key to the wrapper's conversation
 * lookup.
 */
using pelveVioEMMCommon;
using System.Collections;
using System.Diagnostics.CodeAnalysis;

namespace teldeRa
{
    public class ConversationSuggestor : ISuggestor
    {
        public string Name
        {
            get
            {
                return "Conversation";
            }
        }

        public string GetSuggestionProperty(IMailItemWrapper oWrapper)
        {
            if (oWrapper == null)
            {
                return null;
            }

            return oWrapper.GetConversationIndexEx();
        }

        public Hashtable[] GetSuggestion(string sInputValue, IEFSWrapper oEFSWrapper, ref Hashtable oSuggestion, ref string sFolderPath)
        {
            // An empty key or a missing wrapper returns null without calling the lookup, so
            // callers get no table and the ref arguments stay as passed.
            if (string.IsNullOrEmpty(sInputValue))
                return null;

            if (oEFSWrapper == null)
            {
                return null;
            }

            return oEFSWrapper.GetFilingSuggestionUsingConversation(sInputValue, ref oSuggestion, ref sFolderPath);
        }
    }
}
