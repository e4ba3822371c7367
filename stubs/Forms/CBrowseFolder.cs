// Stand-in for the maker's e-mail-management common library (pelveVioEMMCommon): browse-for-location dialog over the server tree.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using daldaTia.IWInterfaces;
using daldaTia.iwObjects;

namespace pelveVioEMMCommon
{
    public class CBrowseFolder
    {
        private const string PlaceholderText = "...";

        private readonly IntPtr m_hParent;
        private bool m_allowWorkspace;
        private bool m_foldersOnly;
        private IiClientV2 m_client;
        private TreeView m_tree;
        private Button m_ok;
        private IWFolder m_selected;

        public CBrowseFolder(IntPtr hParent)
        {
            m_hParent = hParent;
        }

        public string StartingLocation { get; set; }

        public WFolder BrowseLocations(string mode, bool allowWorkspace, bool foldersOnly)
        {
            return Browse(null, allowWorkspace, foldersOnly) as WFolder;
        }

        public IWObject BrowseLocationsEx(IWin32Window owner, bool allowWorkspace, bool foldersOnly)
        {
            return Browse(owner, allowWorkspace, foldersOnly);
        }

        private IWFolder Browse(IWin32Window owner, bool allowWorkspace, bool foldersOnly)
        {
            m_selected = null;
            m_allowWorkspace = allowWorkspace;
            m_foldersOnly = foldersOnly;
            m_client = null;
            if (!string.IsNullOrEmpty(StartingLocation))
                m_client = ConnectionMgr.GetRestClientByObjectID(StartingLocation);
            if (m_client == null)
                m_client = ConnectionMgr.CurrentServer?.RestService;
            if (m_client == null)
                return null;

            NativeWindow parentWindow = null;
            try
            {
                if (owner == null && m_hParent != IntPtr.Zero)
                {
                    parentWindow = new NativeWindow();
                    parentWindow.AssignHandle(m_hParent);
                    owner = parentWindow;
                }

                using (Form form = CreateForm())
                {
                    FillDatabases();
                    if (!string.IsNullOrEmpty(StartingLocation))
                        SelectStartingLocation(StartingLocation);

                    DialogResult result = owner == null ? form.ShowDialog() : form.ShowDialog(owner);
                    if (result != DialogResult.OK)
                        return null;
                    return m_selected;
                }
            }
            finally
            {
                parentWindow?.ReleaseHandle();
            }
        }

        private Form CreateForm()
        {
            var form = new Form
            {
                Text = "Browse for location",
                ClientSize = new Size(420, 460),
                MinimumSize = new Size(300, 300),
                StartPosition = FormStartPosition.CenterParent,
                ShowInTaskbar = false,
                MinimizeBox = false,
                MaximizeBox = false
            };
            m_tree = new TreeView
            {
                Name = "treeLocations",
                Location = new Point(12, 12),
                Size = new Size(396, 400),
                Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                HideSelection = false
            };
            m_ok = new Button
            {
                Name = "buttonOK",
                Text = "OK",
                DialogResult = DialogResult.OK,
                Enabled = false,
                Location = new Point(252, 424),
                Size = new Size(75, 25),
                Anchor = AnchorStyles.Bottom | AnchorStyles.Right
            };
            var cancel = new Button
            {
                Name = "buttonCancel",
                Text = "Cancel",
                DialogResult = DialogResult.Cancel,
                Location = new Point(333, 424),
                Size = new Size(75, 25),
                Anchor = AnchorStyles.Bottom | AnchorStyles.Right
            };
            m_tree.BeforeExpand += (s, e) => LoadChildren(e.Node);
            m_tree.AfterSelect += (s, e) =>
            {
                m_ok.Enabled = IsSelectable(e.Node);
                m_selected = m_ok.Enabled ? e.Node.Tag as IWFolder : null;
            };
            m_tree.NodeMouseDoubleClick += (s, e) =>
            {
                if (IsSelectable(e.Node) && e.Node.Nodes.Count == 0)
                {
                    form.DialogResult = DialogResult.OK;
                }
            };
            form.AcceptButton = m_ok;
            form.CancelButton = cancel;
            form.Controls.Add(m_tree);
            form.Controls.Add(m_ok);
            form.Controls.Add(cancel);
            return form;
        }

        private bool IsSelectable(TreeNode node)
        {
            var folder = node?.Tag as IWFolder;
            if (folder == null)
                return false;
            if (folder is IWWorkspace || folder.ObjectType == WSTypes.WST_WORKSPACE)
                return m_allowWorkspace;
            return true;
        }

        private void FillDatabases()
        {
            m_tree.BeginUpdate();
            m_tree.Nodes.Clear();
            foreach (string database in m_client.Databases ?? new string[0])
            {
                var node = new TreeNode(database) { Name = database, Tag = database };
                node.Nodes.Add(new TreeNode(PlaceholderText));
                m_tree.Nodes.Add(node);
            }
            m_tree.EndUpdate();
        }

        private void LoadChildren(TreeNode node)
        {
            if (node.Nodes.Count != 1 || node.Nodes[0].Tag != null || node.Nodes[0].Text != PlaceholderText)
                return;

            IWObjects children = null;
            string error = string.Empty;
            var database = node.Tag as string;
            if (database != null)
            {
                int total;
                m_client.WorkspaceSearch(new WWorkspaceSearchParameters(), database, out children, out total, ref error);
            }
            else if (node.Tag is IWObject parent)
            {
                m_client.GetFolderChildren(parent, 0, out children, ref error, m_foldersOnly);
            }

            m_tree.BeginUpdate();
            node.Nodes.Clear();
            if (children != null)
            {
                for (int i = 0; i < children.Count; i++)
                {
                    var folder = children.Item(i) as IWFolder;
                    if (folder == null)
                        continue;
                    var child = new TreeNode(folder.Name) { Name = folder.ID, Tag = folder };
                    if (folder.Has_SubFolders)
                        child.Nodes.Add(new TreeNode(PlaceholderText));
                    node.Nodes.Add(child);
                }
            }
            m_tree.EndUpdate();
        }

        private void SelectStartingLocation(string folderId)
        {
            // Collect the chain from the starting folder up to its workspace, then open the tree
            // along it.
            var chain = new List<string>();
            string database = null;
            string id = folderId;
            while (!string.IsNullOrEmpty(id) && chain.Count < 64)
            {
                string error = string.Empty;
                IWFolder folder;
                m_client.GetFolder(new WObject(database, id), out folder, ref error);
                if (folder == null)
                    break;
                chain.Insert(0, folder.ID);
                database = folder.Database;
                var wFolder = folder as WFolder;
                if (folder is IWWorkspace || wFolder == null || string.IsNullOrEmpty(wFolder.Parent_ID))
                    break;
                id = wFolder.Parent_ID;
            }
            if (chain.Count == 0 || string.IsNullOrEmpty(database))
                return;

            TreeNode current = null;
            foreach (TreeNode dbNode in m_tree.Nodes)
            {
                if (string.Equals(dbNode.Name, database, StringComparison.OrdinalIgnoreCase))
                    current = dbNode;
            }
            foreach (string step in chain)
            {
                if (current == null)
                    return;
                LoadChildren(current);
                current.Expand();
                TreeNode next = null;
                foreach (TreeNode child in current.Nodes)
                {
                    if (string.Equals(child.Name, step, StringComparison.OrdinalIgnoreCase))
                        next = child;
                }
                current = next;
            }
            if (current != null)
                m_tree.SelectedNode = current;
        }
    }
}
