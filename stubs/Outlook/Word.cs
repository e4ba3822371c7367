// Stand-in for Word's interop types: the document that Documents.Open returns.
namespace Microsoft.Office.Interop.Word
{
    public interface Document
    {
    }
}
