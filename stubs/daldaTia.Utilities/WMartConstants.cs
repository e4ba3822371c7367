// Stand-in for the maker's object library (daldaTia.iwObjects): log channel ids of the suggestion engine.
namespace daldaTia.iwObjects
{
    public static class WMartConstants
    {
        public const int SUGGESTION = 2;
    }
}
