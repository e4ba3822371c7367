// Stand-in for the maker's forms library (iwForms): drop-down view of filing suggestions and recent locations.
using daldaTia.IWInterfaces;

namespace iwForms
{
    public class WFilingSuggestionView : WorkspaceSearchView
    {
        private WFilingSuggestionView()
        {
            Name = "WFilingSuggestionView";
        }

        public static new IWWorkspaceSearchView CreateInstance()
        {
            return new WFilingSuggestionView();
        }
    }
}
