// Stand-in for the maker's e-mail-management common library (pelveVioEMMCommon): a column of the workspace/location grids.
using daldaTia.IWInterfaces;

namespace pelveVioEMMCommon
{
    public class GridColumn
    {
        public WSProfileAttributeID AttributeID { get; set; }
        public string Caption { get; set; }
        public int Width { get; set; }
    }
}
