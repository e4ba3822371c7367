// Stand-in for the maker's command library (daldaTia.iwCommands): the insert-document command's dialog listing the server's documents.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using FakeServer;

namespace daldaTia.iwCommands
{
    internal static class InsertDocumentDialog
    {
        /// <summary>
        /// Shows the server's documents; returns the ids of those chosen, or none when cancelled.
        /// </summary>
        public static List<string> ChooseDocuments(IntPtr hParent)
        {
            var form = new Form
            {
                Name = "InsertDocumentDialog",
                Text = "Insert document",
                ClientSize = new Size(520, 360),
                MinimumSize = new Size(300, 200),
                StartPosition = FormStartPosition.CenterParent,
                ShowInTaskbar = false,
                MinimizeBox = false,
                MaximizeBox = false
            };
            var list = new ListView
            {
                Name = "listDocuments",
                View = View.Details,
                FullRowSelect = true,
                HideSelection = false,
                Location = new Point(12, 12),
                Size = new Size(496, 300),
                Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right
            };
            var ok = new Button { Name = "buttonOK", Text = "OK", DialogResult = DialogResult.OK, Enabled = false, Location = new Point(352, 324), Size = new Size(75, 25), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
            var cancel = new Button { Name = "buttonCancel", Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(433, 324), Size = new Size(75, 25), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
            list.Columns.Add("Name", 180);
            list.Columns.Add("Type", 60);
            list.Columns.Add("Location", 240);
            foreach (StoreDocument doc in ServerStore.Instance.AllDocuments)
            {
                list.Items.Add(new ListViewItem(new[] { doc.Name, doc.Extension, ServerStore.Instance.GetFolderPath(doc.FolderId) }) { Name = doc.Id });
            }
            list.SelectedIndexChanged += (s, e) => ok.Enabled = list.SelectedItems.Count > 0;
            list.ItemActivate += (s, e) => form.DialogResult = DialogResult.OK;
            form.AcceptButton = ok;
            form.CancelButton = cancel;
            form.Controls.Add(list);
            form.Controls.Add(ok);
            form.Controls.Add(cancel);

            NativeWindow parentWindow = null;
            try
            {
                if (hParent != IntPtr.Zero)
                {
                    parentWindow = new NativeWindow();
                    parentWindow.AssignHandle(hParent);
                }
                using (form)
                {
                    DialogResult result = parentWindow == null ? form.ShowDialog() : form.ShowDialog(parentWindow);
                    return result == DialogResult.OK ? list.SelectedItems.Cast<ListViewItem>().Select(i => i.Name).ToList() : new List<string>();
                }
            }
            finally
            {
                parentWindow?.ReleaseHandle();
            }
        }
    }
}
