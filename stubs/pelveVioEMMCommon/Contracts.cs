// Stand-in for the maker's e-mail-management common library (pelveVioEMMCommon): the location contract.
using daldaTia.IWInterfaces;

namespace pelveVioEMMCommon
{
    public interface ILocation
    {
        IWProfile Profile { get; }
    }
}
