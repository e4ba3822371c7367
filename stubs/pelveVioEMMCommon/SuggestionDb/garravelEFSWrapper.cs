// Stand-in for the maker's e-mail-management common library (pelveVioEMMCommon): the second spelling of the filing-suggestion wrapper, over the same local database.
namespace pelveVioEMMCommon
{
    public class garravelEFSWrapper : iwovEFSWrapper
    {
    }
}
