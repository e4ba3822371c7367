// Stand-in for the maker's e-mail-management common library (pelveVioEMMCommon): the list of Outlook default folder kinds.
using System;
using Microsoft.Office.Interop.Outlook;

namespace pelveVioEMMCommon
{
    public static class CDefaultFolders
    {
        // Every kind of default folder a store may have.
        public static OlDefaultFolders[] DefaultFolders { get; } = (OlDefaultFolders[])Enum.GetValues(typeof(OlDefaultFolders));
    }
}
