/*
 * Presents suggested and recent filing locations as two expandable groups in a tree list view and
 * wires up the context-menu commands for them. OnPresentView rebuilds the tree from the
 * SuggestedLocations and RecentLocations Hashtable arrays, adding one row per location with one
 * sub-item per extra column. Each row keeps its Hashtable as Context. The expanding and selecting
 * overrides turn that Hashtable into folders, and the menu handlers turn it into IDs or monikers.
 * The command array is indexed by position.
 */
using daldaTia.Common.Properties;
using daldaTia.IWInterfaces;
using daldaTia.iwObjects;
using teldeRa;
using pelveVioEMMCommon;
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using static daldaTia.Common.Properties.LocalizableResources;
using static pelveVioEMMCommon.CONSTANTS;

namespace teldeRa
{
    public class WFilingSuggestionPresenter : WorkspaceSearchPresenter, IWFilingSuggestionPresenter
    {
        /// <summary>
        /// Index 0 receives an ID or moniker to open, and index 1 a moniker to remove. A null
        /// array, a shorter array or a null entry hides that menu item.
        /// </summary>
        private Func<string, bool>[] ContextMenuCommands { get; set; }

        protected WFilingSuggestionPresenter(IWWorkspaceSearchView view, Func<string, bool>[] contextMenuCommands) :
            base(view)
        {
            ContextMenuCommands = contextMenuCommands;
        }

        /// <summary>
        /// Replaceable factory; the default builds the presenter on a new WFilingSuggestionView.
        /// </summary>
        public static Func<Func<string, bool>[], IWFilingSuggestionPresenter> CreateInstance { get; set; } = x =>
            new WFilingSuggestionPresenter(iwForms.WFilingSuggestionView.CreateInstance(), x);

        #region IwFilingSuggestionPresenter

        public Hashtable[] RecentLocations { get; set; }

        public Hashtable[] SuggestedLocations { get; set; }
            
        protected override void OnPresentView(object sender, EventArgs e)
        {
            // The sender must be an IfiwWorkspaceSearchForm; otherwise form is null and form.Clear
            // throws.
            var form = sender as IfiwWorkspaceSearchForm;

            form.Clear();

            var item = form.AddItem(LocalizableResources.SuggestedLocations, 3);
            item.Font = new Font(item.Font, item.Font.Style | FontStyle.Bold);

            if (SuggestedLocations != null && SuggestedLocations.Any())
            {
                AddLocations(item, SuggestedLocations);
            }
            else
            {
                // An empty or null array still shows the group, with a single None child.
                item?.AddItem(None);
            }

            item?.Expand();

            item = form.AddItem(LocalizableResources.RecentLocations, 4);
            item.Font = new Font(item.Font, item.Font.Style | FontStyle.Bold);

            if (RecentLocations != null && RecentLocations.Any())
            {
                AddLocations(item, RecentLocations);
            }
            else
            {
                item?.AddItem(None);
            }
            item?.Expand();

            form.ShowProgress(false, String.Empty);
        }

        protected void AddLocations(ITreeListViewItem item, Hashtable[] hts)
        {
            foreach (var ht in hts)
            {
                ITreeListViewItem childItem = null;

                // Locations without a folder path are skipped entirely, so no row or sub-items are
                // created for them.
                var path = GetValue(ht, CONSTANTS.FolderPath);
                if (!String.IsNullOrEmpty(path))
                {
                    childItem = item?.AddItem(path, 5, ht);
                    var htp = new HashTableParser(ht);
                    // Column 0 shows the path itself, so one sub-item is added for each remaining
                    // column, keeping the row aligned with the headers. Columns whose Tag is not
                    // an attribute ID get an empty cell.
                    foreach (ColumnHeader column in View.Columns)
                    {
                        if (column.Index != 0)
                        {
                            if (column.Tag is WSProfileAttributeID id)
                            {
                                childItem?.AddSubItem(GetAttributeValueByID(htp, id));
                            }
                            else
                            {
                                childItem?.AddSubItem(String.Empty);
                            }
                        }
                    }
                    // The DUMMY child is added only while the server is reachable, giving the row
                    // a child so the tree offers to expand it.
                    if (ConnectionMgr.IsCurrentServerReachable())
                    {
                        childItem?.AddItem(DUMMY);
                    }

                }
            }
        }

        private string GetAttributeValueByID(HashTableParser htp, WSProfileAttributeID id)
        {
            string value = string.Empty;
            var data = htp.Profile?.GetAttributeValueByID(id);

            // Date attributes are passed the "d" format string, and all other attributes use the
            // default formatting. A missing profile or value passes null data to the formatter.
            if (id == WSProfileAttributeID.ATTR_ID_VERSION_CREATE_DATETIME ||
               id == WSProfileAttributeID.ATTR_ID_VERSION_LASTEDITED_DATETIME ||
               id == WSProfileAttributeID.ATTR_ID_LAST_ACCESSED_DATETIME ||
               id == WSProfileAttributeID.ATTR_ID_DOCCREATIONDATETIME)
            {
                value = EMMUtilities.FormatValue(data, "d");
            }
            else
            {
                value = EMMUtilities.FormatValue(data);
            }

            return value;
        }

        protected override IWFolder ResolveContextOnItemExpanding(object context)
        {
            IWFolder folder = null;
            var ht = context as Hashtable;
            if (ht != null)
            {
                // A stored workspace ID becomes a bare WWorkspace with only its ID set. Without
                // one, the moniker is resolved to a folder and that folder's workspace is used, or
                // null if the lookup finds nothing.
                string id = GetValue(ht, CONSTANTS.WorkspaceID);
                if (string.IsNullOrEmpty(id))
                {
                    string moniker = GetValue(ht, CONSTANTS.Moniker);
                    folder = EMMUtilities.GetFolderFromMoniker.Invoke(moniker)?.Workspace;
                }
                else
                {
                    folder = new WWorkspace { ID = id };
                }
            }
            else if (context is IWFolder iwFolder)
            {
                folder = iwFolder;
            }
            return folder;
        }

        protected override IWFolder ResolveContextOnItemSelecting(object context)
        {
            IWFolder folder = null;

            if (context is Hashtable ht)
            {
                HashTableParser htp = new HashTableParser(ht);
                // Selecting a location row also records its folder path as SelectedLocation before
                // the folder is built.
                SelectedLocation = htp.FolderPath;
                folder = htp.ToWFolder();
            }
            else if (context is IWFolder iwFolder)
            {
                folder = iwFolder;
            }

            return folder;
        }

        protected override void OnContextMenuOpening(object sender, CancelEventArgs e)
        {
            if (sender is ContextMenuStrip menu)
            {
                // The menu is rebuilt on every opening so its items match the current selection
                // and connection state.
                menu.Items.Clear();

                if (ContextMenuCommands?.Length > 0 && ContextMenuCommands[0] != null)
                {
                    // The go-to item appears whenever command 0 exists, but it can be clicked only
                    // in online mode.
                    var menuItem = new ToolStripMenuItem()
                    {
                        Text = LocalizableResources.labelGotodaldaTiaFolder,
                        ImageIndex = 19,
                        Enabled = ConnectionMgr.IsOnlineMode()
                    };
                    menuItem.Click += OnGoToLocation;
                    menu.Items.Add(menuItem);
                }

                // Remove is offered only for a location row (Hashtable context) whose tree path
                // starts with the suggested-locations label, so recent locations and group headers
                // never get it.
                if (IsRootContainer(View.SelectedItem))
                {
                    if (IsSuggestedItem(View.SelectedItem))
                    {
                        if (ContextMenuCommands?.Length > 1 && ContextMenuCommands[1] != null)
                        {
                            var menuItem = new ToolStripMenuItem()
                            {
                                Text = LocalizableResources.labelRemoveSuggestions,
                                ImageIndex = 18
                            };
                            menuItem.Click += OnDelete;
                            menu.Items.Add(menuItem);
                        }
                    }
                }

                if (menu.Items.Count == 0)
                {
                    // With no items, opening is cancelled instead of showing an empty menu.
                    e.Cancel = true;
                }
            }
        }

        protected override void RemoveSubItems(ITreeListViewItem[] items, int index)
        {
            foreach (ITreeListViewItem item in items)
            {
                // Only group headers have a null context; each of their child rows loses the
                // sub-item at index, matching a removed column.
                if (item.Context == null)
                {
                    foreach (ITreeListViewItem subItem in item.Items)
                    {
                        subItem.RemoveSubItem(index);
                    }
                }
            }
        }

        protected override void AddSubItems(ITreeListViewItem[] items, WSProfileAttributeID attrId)
        {
            // Walks the headers in View.Items and appends the attribute value to every location
            // row, so a new column gets a value in each row.
            foreach (ITreeListViewItem item in View.Items)
            {
                if (item.Context == null)
                {
                    foreach (ITreeListViewItem subItem in item.Items)
                    {
                        if (subItem.Context is Hashtable ht)
                        {
                            var htp = new HashTableParser(ht);
                            var value = GetAttributeValueByID(htp, attrId);
                            subItem.AddSubItem(value ?? string.Empty);
                        }
                    }
                }
            }
        }

        protected override void OnColumnClick(object sender, ColumnClickEventArgs e)
        {
            if (e is WSColumnClickEventArgs args)
            {
                args.Sortable = false;
            }
            base.OnColumnClick(sender, e);
        }

        private void OnGoToLocation(object sender, EventArgs e)
        {
            // A folder row opens by its ID and a location row by its moniker; a row with neither
            // kind of context does nothing.
            var folder = View.SelectedItem?.Context as IWFolder;
            if (folder != null)
            {
                ContextMenuCommands[0]?.Invoke(folder.ID);
            }
            else
            {
                var ht = View.SelectedItem?.Context as Hashtable;
                if (ht != null)
                {
                    ContextMenuCommands[0]?.Invoke(GetValue(ht, CONSTANTS.Moniker));
                }
            }
        }

        private void OnDelete(object sender, EventArgs e)
        {
            var ht = View.SelectedItem?.Context as Hashtable;
            if (ht != null)
            {
                ContextMenuCommands[1]?.Invoke(GetValue(ht, CONSTANTS.Moniker));
                // After the remove command runs, the row is taken out of its parent group, so the
                // tree matches without a refresh.
                View.SelectedItem?.Parent?.Remove(View.SelectedItem);
            }
        }

        private static bool IsRootContainer(ITreeListViewItem item) => item?.Context is Hashtable;

        /// <summary>
        /// Called only after IsRootContainer has confirmed that item is non-null.
        /// </summary>
        private static bool IsSuggestedItem(ITreeListViewItem item) => item.FullPath.StartsWith(LocalizableResources.SuggestedLocations);

        #endregion
    }
}
