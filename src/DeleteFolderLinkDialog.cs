/*
 * Dialog for deleting a folder link, where a checkbox decides whether subfolders are included; the
 * Show, Close and Dispose members forward to the matching Windows Forms calls.
 */
using System;
using System.Windows.Forms;

using daldaTia;
using daldaTia.iwObjects;
using daldaTia.IWInterfaces;

using pelveVioEMMCommon;

namespace teldeRa
{
	public class DeleteFolderLinkDialog : LocalizableDeleteFolderLinkDialog, IfDeleteFolderLinkDialog, IfiwForm
    {
        /// <summary>
        /// A plugin-loaded implementation wins, and the built-in dialog is created only when the
        /// loader returns null.
        /// </summary>
        public static readonly Func<IfDeleteFolderLinkDialog> CreateInstance = (() =>
        {
            IfDeleteFolderLinkDialog dialog = WUIPluginLoader.Load<IfDeleteFolderLinkDialog>();
            if (dialog == null)
                dialog = new DeleteFolderLinkDialog();

            return dialog;
        });

        public bool RecursiveDelete
        {
            get
            {
                return chkSubfolders.Checked;
            }
        }

        public void CloseForm()
        {
            this.Close();
        }

        public void DisposeForm()
        {
            this.Dispose();
        }

        public DialogResult ShowForm()
        {
            return this.ShowDialog();
        }

        public DialogResult ShowForm(IWin32Window owner)
        {
            return this.ShowDialog(owner);
        }
    }
}
