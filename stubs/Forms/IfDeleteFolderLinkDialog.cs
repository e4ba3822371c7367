// Stand-in for the maker's e-mail-management common library (pelveVioEMMCommon): contract of the remove-folder-link dialog.
using System.Windows.Forms;

namespace pelveVioEMMCommon
{
    public interface IfDeleteFolderLinkDialog
    {
        bool RecursiveDelete { get; }

        DialogResult ShowForm();
    }
}
