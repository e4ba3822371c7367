// Stand-in for namespaces that src/ only imports from DotNetBar and a tree-list library: one internal marker type each.
namespace DevComponents.DotNetBar.Metro
{
    internal static class ImportedNamespaceMarker
    {
    }
}

namespace System.Windows.Forms.TreeListView
{
    internal static class ImportedNamespaceMarker
    {
    }
}
