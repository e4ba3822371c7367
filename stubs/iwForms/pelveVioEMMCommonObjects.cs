// Stand-in for the maker's e-mail-management common objects library (pelveVioEMMCommonObjects): its Constants class, which src/ names only in a using alias.
namespace pelveVioEMMCommonObjects
{
    public static class Constants
    {
    }
}
