/*
 * Runs a workspace search popup: it asks a REST client for matching workspaces, fills a tree-list
 * view with them and lets the user expand nodes and pick a filing folder. Search stores the client
 * and parameters and shows the view. Each SearchTextChanged event runs a cancellable search that
 * fills the rows, and nodes with children get a placeholder child that View_Expand swaps for real
 * subfolders on demand. Searches and expands share one CurrentTokenSource, so each new one cancels
 * the last. Column layout lives in the static GridColumns array, which is read from and saved back
 * to Preferences whenever columns are added, removed, resized or reordered.
 */
using daldaTia.Common.Properties;
using daldaTia.IWInterfaces;
using daldaTia.iwObjects;
using daldaTia.Utilities;
using pelveVioEMMCommon;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
namespace teldeRa
{
    /// <summary>
    /// Presenter that owns one search view, a properties chooser for the column set, a comparer for
    /// sorting and a timer used to pin the first column. Instances come from CreateInstance, and
    /// Dispose detaches every handler and destroys the form.
    /// </summary>
    public class WorkspaceSearchPresenter : IWWorkspaceSearchPresenter, IDisposable
    {
        /// <summary>
        /// Width used when a stored column width is zero or negative, and for columns added through
        /// the chooser.
        /// </summary>
        private const int DefaultColumnWidth = 100;

        /// <summary>
        /// Set by Dispose(bool) so that DestroyView runs at most once.
        /// </summary>
        private bool m_bDisposed = false;

        /// <summary>
        /// Text of the placeholder child put under nodes that have subfolders; View_Expand looks
        /// for this exact value as the first child to decide whether the node still has to be
        /// loaded.
        /// </summary>
        protected const string DUMMY = "0F9707A9-2918-4DF3-8993-DF339DC553A8";

        protected IWWorkspaceSearchView View { get; set; }

        private Point Location { get; set; }

        private IWWorkspaceSearchParameters SearchParams { get; set; }

        private IiClientV2 RestClient { get; set; }

        /// <summary>
        /// True while a connection attempt or a message box started by this presenter is in
        /// progress; it makes ViewActive report true and makes View_HideRequest ignore hide
        /// requests.
        /// </summary>
        private bool ModalDialog { get; set; } = false;

        /// <summary>
        /// Database list passed to the REST search; Search stores it without a null check.
        /// </summary>
        private string Databases { get; set; } = string.Empty;

        private IWPropertiesChooser FieldChooser { get; set; }

        private System.Windows.Forms.Timer ColumnOrderTimer { get; set; }

        private WSComparer Comparer { get; set; }
        /// <summary>
        /// Cancellation source of whichever search or subfolder fetch is running now; starting a
        /// new one cancels the previous one, and hiding, Escape and DestroyView cancel it too.
        /// </summary>
        private CancellationTokenSource CurrentTokenSource;

        /// <summary>
        /// Completed by the first search that finishes on the worker thread; it is never replaced,
        /// so later TrySetResult calls have no effect.
        /// </summary>
        protected TaskCompletionSource<object> SearchTask = new TaskCompletionSource<object>();

        /// <summary>
        /// Completed by the first subfolder fetch that finishes; like SearchTask, it is set only
        /// once.
        /// </summary>
        protected TaskCompletionSource<object> ExpandTask = new TaskCompletionSource<object>();

        public event EventHandler ObjectSelected;

        public event EventHandler HideRequest;

        public IWObject SelectedWObject { get; private set; }

        public string SelectedLocation { get; protected set; }

        /// <summary>
        /// Window the form is shown over; after Escape hides the view, focus goes back to the
        /// control behind this handle.
        /// </summary>
        public IWin32Window ViewOwner { get; set; }

        public bool ViewActive
        {
            get
            {
                // modal dialog (e.g. messgebox) will cause activation of other forms letting
                // ViewActive returning false although the view is still in use.
                var view = View as IfiwWorkspaceSearchForm;
                return ModalDialog || view.Active;
            }
        }

        public Size ViewSize
        {
            get
            {
                return ((View) as IfiwWorkspaceSearchForm).Size;
            }
            set
            {
                ((View) as IfiwWorkspaceSearchForm).Size = value;
            }
        }

        public Font ViewFont
        {
            get
            {
                return ((View) as IfiwWorkspaceSearchForm).Font;
            }
            set
            {
                ((View) as IfiwWorkspaceSearchForm).Font = value;
            }
        }
        /// <summary>
        /// Settable factory for the presenter. The default builds the view first and hands it to
        /// the constructor, so it can be replaced with one that supplies another view.
        /// </summary>
        static public Func<IWWorkspaceSearchPresenter> CreateInstance { get; set; } = () => {
            var view = iwForms.WorkspaceSearchView.CreateInstance();
            // make the view object member available right after class construction.
            var newInstance = new WorkspaceSearchPresenter(view) { View = view };
            return newInstance;
        };

        /// <summary>
        /// Current column layout (attribute and width) in display order, shared by every instance;
        /// it is rebuilt from Preferences on construction and on each show, and from the view after
        /// column edits.
        /// </summary>
        static internal GridColumn[] GridColumns { get; set; } = null;

        /// <summary>
        /// Builds the chooser with no sort order, the 5 ms timer and the comparer, then wires
        /// everything up in InitializeView. Location is still the default point here, so the form
        /// starts at (0,0) until ShowView sets the stored location.
        /// </summary>
        protected WorkspaceSearchPresenter(IWWorkspaceSearchView view)
        {
            View = view;
            FieldChooser = WPropertiesChooser.CreateInstance();
            FieldChooser.SortOrder = SortOrder.None;

            // simple timer for delayed operations
            ColumnOrderTimer = new System.Windows.Forms.Timer { Interval = 5 };
            Comparer = new WSComparer();

            // InitializeView needs FieldChooser, ColumnOrderTimer and Comparer to exist already,
            // because it subscribes to their events.
            InitializeView(view);
        }

        /// <summary>
        /// Turns the selected row into a result. Shortcuts are resolved, and a workspace is swapped
        /// for its default email folder. If nothing usable is left, only a location string is
        /// reported. Otherwise IsSelectableItem may connect or show warnings; when it accepts the
        /// folder, the view is hidden and ObjectSelected is raised. When it rejects the folder, the
        /// view stays open and SelectedWObject stays null.
        /// </summary>
        protected void OnItemSelected(object sender, EventArgs e)
        {
            if (View.SelectedItem.Context == null)
                return;

            // Clear the previous result first, so a rejected or location-only pick never leaves an
            // older folder in SelectedWObject.
            SelectedWObject = null;
            SelectedLocation = string.Empty;

            IWFolder folder = ResolveContextOnItemSelecting(View.SelectedItem.Context);
            if (folder is IWFolderShortcut)
            {
                folder = (folder as IWFolderShortcut).Resolve();
            }

            // if we get a Workspace when the double-clicked item is a workspace shortcut,
            // we translate it to its default filing folder(by default the My Emails folder)
            folder = GetDefaultFilingFolder(folder) ?? folder;

            // if the workspace don't even have a default filing folder, in some corner
            // cases the default folder may be blocked by some policies
            if (folder == null)
            {
                // With no folder object, the path comes from the row itself (for example a
                // Hashtable context carrying FolderPath), and SelectedWObject stays null.
                SelectedLocation = ExtractFilingLocation(View.SelectedItem);
                ShowView(false);
                View.Clear();
                OnObjectSelected(this, null);
                return;
            }

            if (IsSelectableItem(folder))
            {
                SelectedWObject = folder;
                // When the current server can't be reached, the path is taken from the row's
                // context instead of the resolved folder.
                SelectedLocation = ConnectionMgr.IsCurrentServerReachable() ? ExtractFilingLocation(folder) : ExtractFilingLocation(View.SelectedItem);
                ShowView(false);
                View.Clear();
                OnObjectSelected(this, null);
            }
        }

        /// <summary>
        /// Gets a display path from a tree row or from a folder. A Hashtable context gives its
        /// FolderPath entry, or null if the key is absent. A folder context has any shortcut
        /// resolved and is asked for its path. A bare IWFolder argument is asked directly, without
        /// shortcut resolving. Any other input gives an empty string.
        /// </summary>
        protected virtual string ExtractFilingLocation(object o)
        {
            string path = string.Empty;
            if (o is ITreeListViewItem)
            {
                object context = (o as ITreeListViewItem).Context;
                Hashtable hashTable = context as Hashtable;
                if (hashTable != null)  // bulk get subfolders scenario
                {
                    path = GetValue(hashTable, CONSTANTS.FolderPath);
                }
                else
                {
                    IWFolder folder = context as IWFolder;
                    if (folder != null)
                    {
                        if (folder is IWFolderShortcut)
                        {
                            folder = (folder as IWFolderShortcut).Resolve();
                        }

                        path = WObjectUtils.Folders.GetFolderPath(folder);
                    }
                }
            }
            else
            {
                IWFolder folder = o as IWFolder;
                if (folder != null)
                {
                    path = WObjectUtils.Folders.GetFolderPath(folder);
                }
            }

            return path;
        }

        protected void OnObjectSelected(object sender, EventArgs e)
        {
            ObjectSelected?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Handler for search text changes. It cancels the running search or expand, installs a
        /// fresh source and awaits the search. It clears CurrentTokenSource only if no newer search
        /// replaced it in the meantime: when two keystrokes arrive, the first call sees the second
        /// source and leaves it in place.
        /// </summary>
        protected virtual async void OnPresentView(object sender, EventArgs e)
        {
            CurrentTokenSource?.Cancel();
            using (var cts = new CancellationTokenSource())
            {
                CurrentTokenSource = cts;
                var token = CurrentTokenSource.Token;

                var view = sender as IfiwWorkspaceSearchForm;
                await PresentView(view, token);

                if (cts == CurrentTokenSource)
                    CurrentTokenSource = null;
            }
        }

        /// <summary>
        /// Clears the view, shows progress, fetches results off the UI thread and fills the rows. A
        /// cancelled search only logs, and any other exception is published to the cloud log.
        /// Either way the appear checkpoint is still emitted.
        /// </summary>
        protected async Task PresentView(IfiwWorkspaceSearchForm view, CancellationToken token) 
        {
            Log.TraceEnter(TraceLevel.Info);
            try
            {

                view.Clear();
                view.ShowProgress(true, string.Empty);

                var wObjects = await SearchWorkspacesAsync(RestClient, Databases, SearchParams, token);
                // If a newer search or a hide cancelled this one while the fetch ran, stop here
                // before the stale results reach the view.
                token.ThrowIfCancellationRequested();

                PopulateDataToView(wObjects, view, token);
                // The progress indicator is switched off and given the no-items text as its
                // message.
                view.ShowProgress(false, LocalizableResources.msgNoItemsForSearch);
            }
            catch (OperationCanceledException)
            {
                Log.Debug("the search being canceled!", TraceLevel.Info);
            }
            catch (Exception ex)
            {
                WProdCloudLog.PublishException(daldaTia.Utilities.ExceptionType.LOGIC_ERROR, ex);
            }

            EmitCheckPoint(EnumCheckpointEnabledFeature.eCF_WORKSPACE_SEARCH_APPEAR_RANK);

            Log.TraceExit(TraceLevel.Info);
        }

        /// <summary>
        /// Formats one attribute of a workspace for its column cell. Security values are turned
        /// into a localized string. The created, modified, checkout and last-used values use the
        /// "d" format (short date in .NET). Every other attribute uses default formatting.
        /// </summary>
        private  string GetColumnValueToShow(IWWorkspace o, WSProfileAttributeID profileID)
        {
            if (profileID == WSProfileAttributeID.Security)
            {
                return EMMUtilities.GetLocalizedDefaultSecurityString(o?.GetAttributeValueByID(profileID)?.ToString());
            }
            // created, revised, checkedOut and accessed are date relevant
            if (profileID == WSProfileAttributeID.DocCreated ||
               profileID == WSProfileAttributeID.DocModified ||
               profileID == WSProfileAttributeID.CheckoutDate ||
               profileID == WSProfileAttributeID.LastUsed)
            {
                return EMMUtilities.FormatValue(o.GetAttributeValueByID(profileID), "d");
            }

            return EMMUtilities.FormatValue(o.GetAttributeValueByID(profileID));
        }

        /// <summary>
        /// Adds one root row per workspace, with one sub-item for each view column after the first,
        /// inside BeginUpdate/EndUpdate. EndUpdate sits in finally, so the view leaves update mode
        /// even when cancellation throws halfway through.
        /// </summary>
        private void PopulateDataToView(IWObjects wObjects, IfiwWorkspaceSearchForm view, CancellationToken token)
        {
            if (wObjects != null)
            {
                view.BeginUpdate();

                try
                {
                    foreach (IWWorkspace eachO in wObjects)
                    {
                        // task has been canceled when expanding a tree node .
                        token.ThrowIfCancellationRequested();

                        int imageIndex = EMMUtilities.GetImageIndexFromFolder(eachO);
                        var wsItem = view.AddItem(eachO.Name, imageIndex, eachO);
                        // wsItem cannot be Null since we provide the Name as first column 

                        foreach (ColumnHeader eachC in View.Columns)
                        {
                            if (eachC.Index == 0)   // already added since it is Text
                                continue;

                            object tag = eachC.Tag;
                            if (tag is WSProfileAttributeID profileID)
                            {
                                if (wsItem != null) // wsItem cannot be Null since 1st column is Text
                                    wsItem.AddSubItem(GetColumnValueToShow(eachO, profileID));
                            }
                            else
                            {
                                // Columns without an attribute tag still get an empty cell, so
                                // later cells stay aligned with their column positions.
                                if (wsItem != null) // wsItem cannot be Null since 1st column is Text
                                    wsItem.AddSubItem(string.Empty);
                            }
                        }

                        // The placeholder makes the node expandable without fetching its children;
                        // View_Expand replaces it on first expand.
                        if (eachO.Has_SubFolders && wsItem != null)
                        {
                            wsItem.AddItem(DUMMY, -1, null);
                        }
                    }
                }
                finally
                {
                    view.EndUpdate();
                }
            }
        }

        /// <summary>
        /// Runs the REST WorkspaceSearch on the thread pool with the search parameters and
        /// databases stored by Search, and checks the token before and after the blocking call. The
        /// match count and paging token it returns are discarded.
        /// </summary>
        protected virtual Task<IWObjects> SearchWorkspacesAsync(IiClientV2 restClient, string databases, IWWorkspaceSearchParameters parameters, CancellationToken Token)
        {
            return Task.Run(() => {
                Log.TraceEnter("SearchWorkspacesAsync", TraceLevel.Info);

                Token.ThrowIfCancellationRequested();

                int matchingRecords = -1;
                string token = string.Empty;
                // This call can't be interrupted by the token; cancellation takes effect only at
                // the check after it returns.
                restClient.WorkspaceSearch(SearchParams, Databases, out IWObjects o, out matchingRecords, ref token);

                Token.ThrowIfCancellationRequested();

                Log.TraceExit("SearchWorkspacesAsync", TraceLevel.Info);

                SearchTask.TrySetResult(null);
                return o;
            }, Token);
           
        }

        /// <summary>
        /// Lazily loads a node's subfolders when it is expanded. Any running search or expand is
        /// cancelled first. A node is fetched only if its first child is still the placeholder, so
        /// a node that is already loaded just re-announces its state. Subfolders are fetched on the
        /// thread pool, and only displayable WFolder instances are added.
        /// </summary>
        async private void View_Expand(object sender, EventArgs e)
        {
            Log.TraceEnter(TraceLevel.Info);
            IWFolder folder;
            var item = sender as ITreeListViewItem;
            CurrentTokenSource?.Cancel();

            var childItems = item.Items;
            // For example, a workspace row added by PopulateDataToView with Has_SubFolders set has
            // exactly one child, DUMMY, so it passes this test once and never again after it is
            // filled.
            if (childItems.Length > 0 && childItems[0].Value == DUMMY)
            {
                item.Clear();

                folder = ResolveContextOnItemExpanding(item.Context);

                using (var cts = new CancellationTokenSource())
                {
                    CurrentTokenSource = cts;
                    try
                    {
                        var token = CurrentTokenSource.Token;
                        // The token is not passed to Task.Run, so GetSubFolders always runs to the
                        // end; cancellation is noticed only afterwards.
                        var subFolders = await Task.Run(() => {
                            var result = GetSubFolders(folder);
                            ExpandTask.TrySetResult(null);
                            return result;
                        });
                        token.ThrowIfCancellationRequested();
                        if (subFolders != null)
                        {
                            foreach (IWFolder eachFolder in subFolders)
                            {
                                // task has been canceled when expanding a tree node .
                                token.ThrowIfCancellationRequested();
                                WFolder displayableFolder = eachFolder as WFolder;
                                if (displayableFolder != null && displayableFolder.IsDisplayableFolderType())
                                {
                                    int imageIndex = EMMUtilities.GetImageIndexFromFolder(eachFolder);
                                    var subitem = item.AddItem(eachFolder.Name, imageIndex, eachFolder);
                                    // Shortcuts always get a placeholder, because whether their
                                    // target has children is only known after they are resolved.
                                    if (eachFolder.Has_SubFolders || eachFolder is IWFolderShortcut)
                                    {
                                        subitem.AddItem(DUMMY, 6, null);
                                    }
                                }
                            }
                        }
                    }
                    catch (OperationCanceledException)
                    {
                        Log.Debug("the expanding request being canceled!", TraceLevel.Info);
                        // The placeholder goes back, so the node is fetched again at its next expand.
                        item.Clear();
                        item.AddItem(DUMMY, 6, null);
                    }
                    catch (Exception ex)
                    {
                        WProdCloudLog.PublishException(daldaTia.Utilities.ExceptionType.LOGIC_ERROR, ex);
                        // On failure the node is reset to a single placeholder, the same as on
                        // cancellation, so the user can expand it again to retry.
                        item.Clear();
                        item.AddItem(DUMMY, 6, null);
                    }

                    // Another expand or search may have swapped in its own source while this one
                    // awaited; only this source's own entry is cleared.
                    if (cts == CurrentTokenSource)
                        CurrentTokenSource = null;
                }

            }
            // Runs whether or not anything was fetched, so screen readers hear the state change
            // and the expand checkpoint is emitted on every expand.
            View.AccessibilityNotifyClients(AccessibleEvents.StateChange, item.Index);
            EmitCheckPoint(EnumCheckpointEnabledFeature.eCF_WORKSPACE_SEARCH_TREE_VIEW_EXPAND);
            Log.TraceExit(TraceLevel.Info);
        }

        /// <summary>
        /// Places the form, sets the comparer, builds the column headers and image list, and
        /// subscribes to the view, server manager, chooser and timer events; DestroyView removes
        /// the same subscriptions.
        /// </summary>
        private void InitializeView(IWWorkspaceSearchView view)
        {
            (view as IfiwWorkspaceSearchForm).Location = Location;
            (view as IfiwWorkspaceSearchForm).Comparer = Comparer;

            var wsd = (view as IfiwWorkspaceSearchForm);
            InitializeViewColumnHeaders(view);
            var imageList = wsd.ImageList;
            EMMUtilities.LoadTreeListImages(ref imageList);
            view.SearchTextChanged += OnPresentView;
            view.ItemSelected += OnItemSelected;
            view.Expand += View_Expand;
            view.HideRequest += View_HideRequest;
            WServerMgr.Instance.PreferredServerChanged += OnPreferredServerChanged;


            // custom the ContextMenu
            wsd.ContextMenuOpening += OnContextMenuOpening;
            wsd.ColumnHeaderRightClick += OnColumnHeaderRightClick;
            wsd.ColumnReordered += OnColumnReordered;
            wsd.ColumnWidthChanged += OnColumnWidthChanged;
            wsd.ColumnClick += OnColumnClick;
            wsd.GearClick += OnGearClick;

            FieldChooser.PropertyAdded += OnFieldAdded;
            FieldChooser.PropertyRemoved += OnFieldRemoved;
            FieldChooser.Sorting += FieldChooser_Sorting;

            // Sorting starts on the first column, or on no column if the view has none.
            Comparer.Column = View.Columns?.Count > 0 ? View.Columns[0] : null;
            ColumnOrderTimer.Tick += OnRestoreFixedColumns;
        }

        /// <summary>
        /// Sorts the view by the column whose tag equals the chooser's attribute, in the order the
        /// chooser asks for. If no column carries that attribute, nothing happens.
        /// </summary>
        private void FieldChooser_Sorting(object sender, WPropertySortingEventArgs e)
        {
            int columnIndex = -1;
            SortOrder order = SortOrder.Ascending;
            foreach (ColumnHeader column in View.Columns)
            {
                if ((WSProfileAttributeID)column.Tag == e.AttributeID)
                {
                    columnIndex = column.Index;
                    order = e.SortOrder;
                    break;
                }
            }
            if (columnIndex >= 0)
            {
                View.Sort(columnIndex, order);
            }
        }

        /// <summary>
        /// Opens the chooser just below the gear control, at its left edge.
        /// </summary>
        private void OnGearClick(object sender, EventArgs e)
        {
            var control = sender as Control;
            FieldChooser.Show(control, new Point(0, control.Height));
        }
        /// <summary>
        /// Takes a snapshot of the layout on the UI thread, then writes it to Preferences on a
        /// worker so the resize is not held up.
        /// </summary>
        private async void OnColumnWidthChanged(object sender, ColumnWidthChangedEventArgs e)
        {
            UpdateGridColumns(View.Columns);
            await Task.Run(() => {
                SaveGridColumns(GridColumns);
            });
        }
        /// <summary>
        /// Timer tick that follows a column reorder. The timer is stopped first so this runs once
        /// per reorder. Column 0 is put back at display position 0 and the new order is saved; by
        /// now the list view has applied the user's move.
        /// </summary>
        private async void OnRestoreFixedColumns(object sender, EventArgs e)
        {
            ColumnOrderTimer.Stop();
            View.Columns[0].DisplayIndex = 0;
            UpdateGridColumns(View.Columns);
            await Task.Run(() => {
                SaveGridColumns(GridColumns);
            });
        }

        private void OnColumnReordered(object sender, ColumnReorderedEventArgs e)
        {
            // It seems the RearrangeColumnEvent will be triggered before any changes
            // to the listview. As the first Column can NOT be rearranged, we need to
            // to some delayed operation to recover it to fixed position
            ColumnOrderTimer.Start();
        }

        /// <summary>
        /// Applies a stored layout to the view's headers. Columns are matched by name, which is the
        /// attribute's text. A display index is only used up when a match is found: for a layout
        /// [DocParent, X, Author] where X has no header, DocParent gets 0 and Author gets 1.
        /// </summary>
        private void ApplyGridColumnsToView(GridColumn[] gridColumns, IWWorkspaceSearchView view)
        {
            int displayIndex = 0;
            foreach (var column in gridColumns)
            {
                var attrId = column.AttributeID;
                int columnIndex = view.Columns.IndexOfKey(attrId.ToString());
                if (columnIndex != -1)
                {
                    View.Columns[columnIndex].DisplayIndex = displayIndex;
                    // Stored widths of zero or less fall back to 100.
                    View.Columns[columnIndex].Width = column.Width > 0 ? column.Width : DefaultColumnWidth;

                    // apply caption
                    if (attrId == WSProfileAttributeID.DocParent)
                        View.Columns[columnIndex].Text = LocalizableResources.LocationsLabel;
                    else
                    {
                        var caption = column.Caption;
                        if (!String.IsNullOrEmpty(caption))
                            View.Columns[columnIndex].Text = caption;
                    }

                    displayIndex++;
                }
            }
        }

        /// <summary>
        /// Loads the saved column list and puts a DocParent column in front when it is missing,
        /// using FirstColumnWidth or 100. This is the counterpart of SaveGridColumns, which stores
        /// the first column's width apart from the rest.
        /// </summary>
        private GridColumn[] ReadPreferenceGridColumns()
        {
            var newColumns = Preferences.WorkspaceView.GridColumns;
            var firstColumnID = WSProfileAttributeID.DocParent;

            if (!Array.Exists(newColumns, x => x.AttributeID == firstColumnID))
            {
                // Ensure the first column is added
                var firstColumn = new GridColumn { AttributeID = firstColumnID, Width = 
                    (Preferences.WorkspaceView.FirstColumnWidth > 0) ? Preferences.WorkspaceView.FirstColumnWidth : DefaultColumnWidth };

                // For example, saved columns [Author, DocModified] with FirstColumnWidth 150
                // become [DocParent 150, Author, DocModified].
                var extendedGridColumns = new GridColumn[newColumns.Length + 1];

                extendedGridColumns[0] = firstColumn;
                newColumns.CopyTo(extendedGridColumns, 1);

                newColumns = extendedGridColumns;

            }
            return newColumns;
        }

        /// <summary>
        /// Removes the header whose tag equals the removed attribute, drops that cell position from
        /// every root row, and then saves the layout. The layout is saved even when no matching
        /// header was found.
        /// </summary>
        private async void OnFieldRemoved(object sender, WPropertiesSelectionChangedEventArgs e)
        {
            ColumnHeader removal = null;
            foreach (ColumnHeader column in View.Columns)
            {
                if (column.Tag is WSProfileAttributeID id && id == e.AttributeID)
                {
                    removal = column;
                    break;
                }
            }
            if (removal != null)
            {
                int index = removal.Index;
                // The index is taken before removal, because sub-item positions match column
                // indexes.
                View.Columns.Remove(removal);
                RemoveSubItems(View.Items, index);
                if (View.Items.Length != 0)
                {
                    // Refresh the layout, as we write this code to avoid calling the undocumented listView.refresh()
                    removal = View.Columns[0];
                    removal.Width = removal.Width + 1;
                    removal.Width = removal.Width - 1;
                }
            }
            UpdateGridColumns(View.Columns);
            await Task.Run(() => {
                SaveGridColumns(GridColumns);
            });
        }

        /// <summary>
        /// Removes the cell at the given column index from each item passed in.
        /// </summary>
        protected virtual void RemoveSubItems(ITreeListViewItem[] items, int index)
        {
            foreach (var item in items)
            {
                item.RemoveSubItem(index);
            }
        }

        /// <summary>
        /// Adds a header for the chosen attribute at the end of the view, fills its cell in the
        /// existing rows, then refreshes the layout snapshot and saves it off the UI thread.
        /// </summary>
        private async void OnFieldAdded(object sender, WPropertiesSelectionChangedEventArgs e)
        {
            // even if there are already values, we need to set it to match the first column's width.
            var newColumn = new ColumnHeader { Name = e.AttributeID.ToString(), Text = GetCaptionByID(e.AttributeID), Tag = e.AttributeID, Width = DefaultColumnWidth };
            
            View.Columns.Add(newColumn);
            // Cells have to be appended before the layout refresh below, so each row has a value
            // for the new last column.
            AddSubItems(View.Items, e.AttributeID);

            UpdateGridColumns(View.Columns);
            // refresh the layout, as we write this code to avoid calling the undocumented listView.refresh()
            newColumn.Width = newColumn.Width + 1;
            newColumn.Width = newColumn.Width - 1;
            
            await Task.Run(() => {
                SaveGridColumns(GridColumns);
            });
        }

        /// <summary>
        /// Appends one formatted cell for the attribute to each row whose context is a workspace.
        /// Date attributes are formatted again with the "d" format. Rows with other contexts get no
        /// cell.
        /// </summary>
        protected virtual void AddSubItems(ITreeListViewItem[] items, WSProfileAttributeID attrId)
        {
            foreach (var item in items)
            {
                // an item added in the editing mode has no folder assigned yet
                if (item.Context is IWWorkspace folder)    
                {
                    object val = folder.GetAttributeValueByID(attrId);
                    string fVal = EMMUtilities.FormatValue(val);
                    if (attrId == WSProfileAttributeID.DocCreated ||
                        attrId == WSProfileAttributeID.DocModified ||
                        attrId == WSProfileAttributeID.CheckoutDate ||
                        attrId == WSProfileAttributeID.LastUsed)
                    {
                        fVal = EMMUtilities.FormatValue(val, "d");
                    }
                    item.AddSubItem(fVal);
                }
            }
        }

        /// <summary>
        /// Points the comparer at the clicked column on every click. Only a sortable
        /// WSColumnClickEventArgs passes the sort order and attribute to the chooser; an untagged
        /// column counts as DocParent.
        /// </summary>
        protected virtual void OnColumnClick(object sender, ColumnClickEventArgs e)
        {
            var column = View.Columns[e.Column];
            Comparer.Column = column;
            if (e is WSColumnClickEventArgs args && args.Sortable)
            {
                FieldChooser.SortOrder = args.SortOrder;
                if (column.Tag == null)
                {
                    FieldChooser.SortBy = WSProfileAttributeID.DocParent;
                }
                else
                {
                    FieldChooser.SortBy = (WSProfileAttributeID)column.Tag;
                }
            }
        }
        /// <summary>
        /// Opens the chooser at the mouse position, with no anchoring control.
        /// </summary>
        private void OnColumnHeaderRightClick(object sender, MouseEventArgs e)
        {
            FieldChooser.Show(null, new Point(e.X, e.Y));
        }

        /// <summary>
        /// Cancels the opening of every context menu; subclasses can override this to allow one.
        /// </summary>
        protected virtual void OnContextMenuOpening(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
        }

        /// <summary>
        /// When the preferred server changes, each attribute column takes its caption from
        /// GetCaptionByID again. DocParent always shows the Locations label, and an empty caption
        /// keeps the current text.
        /// </summary>
        private void OnPreferredServerChanged(object sender, EventArgs e)
        {
            foreach (ColumnHeader column in View.Columns)
            {
                if(column.Tag is WSProfileAttributeID id)
                {
                    if (id == WSProfileAttributeID.DocParent)
                        column.Text = LocalizableResources.LocationsLabel;
                    else
                    {
                        string caption = GetCaptionByID(id);
                        if (!String.IsNullOrEmpty(caption))
                            column.Text = caption;
                    }
                }
            }
        }

        /// <summary>
        /// Reads the saved layout and marks those attributes as selected in the chooser. Then it
        /// creates one header per column, named by the attribute's text so that IndexOfKey lookups
        /// elsewhere find it. Stored widths are used as they are here; ApplyGridColumnsToView
        /// replaces widths of zero or less when the view is shown.
        /// </summary>
        protected virtual void InitializeViewColumnHeaders(IWWorkspaceSearchView view)
        {
            GridColumns = ReadPreferenceGridColumns();
            FieldChooser.SelectedProperties = Array.ConvertAll(GridColumns, x => x.AttributeID);

            foreach (var column in GridColumns)
            {
                var attrId = column.AttributeID;
                var columnHeader = new ColumnHeader
                {
                    Name = attrId.ToString(),
                    Text = attrId == WSProfileAttributeID.DocParent ? LocalizableResources.LocationsLabel : GetCaptionByID(attrId),
                    Tag = attrId,
                    Width = column.Width
                };
                view.Columns.Add(columnHeader);
            }

            // Set the Accessible Names for all the Column Headers
            SetColumnHeadingsAccessibleName();
        }

        /// <summary>
        /// Escape closes the popup here: it hides the view, cancels work and refocuses the owner.
        /// Any other hide request is passed on to HideRequest subscribers.
        /// </summary>
        void View_HideRequest(object sender, EventArgs e)
        {
            // if it's in hidden mode, return immediately
            if (ModalDialog)
                return;

            var keyEventArgs = e as KeyEventArgs;

            if (keyEventArgs?.KeyCode == Keys.Escape)
            {
                ShowView(false);
                CurrentTokenSource?.Cancel();
                if (ViewOwner != null)
                {
                    Control.FromHandle(ViewOwner.Handle).Focus();
                }
                return;
            }

            HideRequest?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Entry point that stores the client, databases and parameters for later searches, shows
        /// the view and resets its search text. A null client or parameters throw before anything
        /// is stored or shown.
        /// </summary>
        public void Search(IiClientV2 RestClient, string Databases, IWWorkspaceSearchParameters SearchParams)
        {
            Log.TraceEnter(TraceLevel.Info);

            // The parameters are checked before the client, so a call where both are null reports
            // SearchParams.
            this.SearchParams = SearchParams ?? throw new ArgumentNullException(nameof(SearchParams));
            this.Databases = Databases;
            this.RestClient = RestClient ?? throw new ArgumentNullException(nameof(RestClient));

            ShowView(true);
            View.SearchText = String.Empty;

            Log.TraceExit(TraceLevel.Info);
        }


        /// <summary>
        /// Showing moves the form to the stored location and, only when it was hidden, opens it and
        /// reloads the column layout from Preferences. Hiding cancels work, stores the form size
        /// and scale factor in Preferences and clears the rows. In both cases the chooser's sort
        /// order is reset.
        /// </summary>
        public void ShowView(bool bShow)
        {
            Log.TraceEnter(string.Format("{0}", bShow), TraceLevel.Info);

            var view = View as IfiwWorkspaceSearchForm;

            if (bShow)
            {
                view.Location = Location;

                if (!view.Visible)
                {
                    view.ShowForm(ViewOwner);
                    // Retrieve Columns already selected
                    GridColumns = ReadPreferenceGridColumns();
                    ApplyGridColumnsToView(GridColumns, View);

                }
            }
            else
            {
                view.Visible = false;
                CurrentTokenSource?.Cancel();
                Preferences.EmmTaskPaneUserControl.SuggestionViewWidth = view.Size.Width;
                Preferences.EmmTaskPaneUserControl.SuggestionViewHeight = view.Size.Height;
                // remember view sale factor for next time when the form controls will be created.
                Preferences.WorkspaceView.ScaleFactor = (int)iwForms.Utils.GetScaleFactor();
                View.Clear();
            }

            FieldChooser.SortOrder = SortOrder.None;
            // enable instruction every time when the view hide or show since tree might be init 
            iwForms.AdvTreeNodeAccessibleObject.EnableInstruction(true);
            Log.TraceExit(TraceLevel.Info);
        }

        /// <summary>
        /// Cancels and disposes the token source, detaches all event handlers subscribed in
        /// InitializeView, and closes and disposes the form. View is null afterwards.
        /// </summary>
        private void DestroyView()
        {
            Log.TraceEnter(TraceLevel.Info);

            // The source is cancelled before disposal, so a pending search or expand notices
            // cancellation at its next check.
            CurrentTokenSource?.Cancel();
            CurrentTokenSource?.Dispose();
            CurrentTokenSource = null;

            View.SearchTextChanged -= OnPresentView;
            View.ItemSelected -= OnItemSelected;
            View.Expand -= View_Expand;
            View.HideRequest -= View_HideRequest;
            View.Clear();

            var wsv = View as IfiwWorkspaceSearchForm;

            wsv.ContextMenuOpening -= OnContextMenuOpening;
            wsv.ColumnHeaderRightClick -= OnColumnHeaderRightClick;
            wsv.ColumnReordered -= OnColumnReordered;
            wsv.ColumnWidthChanged -= OnColumnWidthChanged;
            wsv.ColumnClick -= OnColumnClick;
            wsv.GearClick -= OnGearClick;

            wsv.CloseForm();
            wsv.DisposeForm();

            View = null;
            WServerMgr.Instance.PreferredServerChanged -= OnPreferredServerChanged;

            FieldChooser.PropertyAdded -= OnFieldAdded;
            FieldChooser.PropertyRemoved -= OnFieldRemoved;
            FieldChooser.Sorting -= FieldChooser_Sorting;

            ColumnOrderTimer.Tick -= OnRestoreFixedColumns;

            Log.TraceExit(TraceLevel.Info);
        }

        public void SetViewLocation(Point location)
        {
            Location = location;
        }

        /// <summary>
        /// Connects to the parent's server and returns its child folders. An empty collection is
        /// returned when the connection fails, and null when GetChildren returns null. ModalDialog
        /// is on during the work so that connection prompts don't count as the view losing
        /// activation. View_Expand calls this on a worker thread.
        /// </summary>
        protected IWObjects GetSubFolders(IWFolder parent)
        {
            Log.TraceEnter(TraceLevel.Info);
            IWObjects wObjects = new WObjects();
            BeginModal();
            if (ConnectionMgr.SnapConnect(parent.ID))
            {
                wObjects = EMMUtilities.GetChildren(parent);
                wObjects = wObjects?.Filter(WSTypes.Folder);
            }
            EndModal();
            Log.TraceExit(TraceLevel.Info);
            return wObjects;
        }

        #region IDisposable implementation
        /// <summary>
        /// Runs the cleanup and suppresses finalization; calling it a second time has no effect.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposing flag is not consulted; the first call always runs DestroyView.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (m_bDisposed)
            {
                return;
            }

            DestroyView();
            m_bDisposed = true;
        }
        #endregion

        /// <summary>
        /// Decides whether an object may be picked as a filing folder. Null, workspaces, workspace
        /// shortcuts and folders of type "tab" or "search" are refused. Other folders are checked
        /// against the server when it is connected: a folder the server can't return, or one with
        /// no effective rights, is refused after a warning box. Objects that are not folders, and
        /// folders on unconnected servers, are accepted.
        /// </summary>
        private bool IsSelectableItem(IWObject wo)
        {
            bool res = true;
            if (wo == null)
            {
                res = false;
            }
            else if (wo is IWWorkspace || wo is IWWorkspaceShortcut)
            {
                res = false;
            }
            else
            {
                var folder = wo as IWFolder;
                if (folder != null)
                {
                    // check if wanted 'tab' and 'search' folders
                    if (folder.Folder_Type == "tab" || folder.Folder_Type == "search")
                    {
                        res = false;
                    }
                    else
                    {
                        // A connection is tried when the folder's server is unknown or reachable.
                        // The server is then looked up again, because connecting may register or
                        // connect it.
                        var targetServer = WServerMgr.Instance.GetServerByKnownObjects(folder);
                        if (targetServer == null || targetServer.IsReachable)
                        {
                            BeginModal();
                            ConnectionMgr.SnapConnect(folder.ID);
                            EndModal();
                        }

                        targetServer = WServerMgr.Instance.GetServerByKnownObjects(folder);
                        if (targetServer != null && targetServer.Connected)
                        {
                            // Without a FolderAgent this gives null, which is treated the same as
                            // a folder the server refuses to return.
                            IWFolder actual = targetServer.RestAgency.FolderAgent?.GetFolder(folder.Database, folder.ID);
            
                            // unable to determine the target folder info from server or following policy restriction,
                            // warning and return immediately.
                            if (actual == null)
                            {
                                res = false;
                                BeginModal();
                                iwMessageBox.Show(daldaTia.Common.Properties.LocalizableResources.InvalidFilingLocation,
                                                              daldaTia.Common.Properties.LocalizableResources.daldaTiaLabel,
                                                              MessageBoxButtons.OKCancel,
                                                              MessageBoxIcon.Warning);
                                EndModal();
                            }
                            else
                            {
                                // refuse to file into folder with no FILING rights, any operations like attach/drag&drop
                                // are involving checkin which will assert security
                                if (actual.EffectiveRights == WSAccessRights.None)
                                {
                                    res = false;
                                    String message = String.Format(daldaTia.Common.Properties.LocalizableResources.FolderPermissionWarningMessage, actual.Name);
                                    BeginModal();
                                    iwMessageBox.Show(message,
                                                                  daldaTia.Common.Properties.LocalizableResources.daldaTiaLabel,
                                                                  MessageBoxButtons.OKCancel,
                                                                  MessageBoxIcon.Warning);
                                    EndModal();
                                }
                                else
                                {
                                    // check if wanted 'tab' and 'search' folders
                                    if (actual.Folder_Type == "tab" || actual.Folder_Type == "search")
                                    {
                                        // The server's copy is checked again, because the local
                                        // object's type may differ from the server's.
                                        res = false;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Returns the entry's text, or null when the table is null or lacks the key.
        /// </summary>
        protected string GetValue(Hashtable ht, string key)
        {
            string res = null;
            if (ht != null && ht.Contains(key))
            {
                res = ht[key].ToString();
            }
            return res;
        }

        /// <summary>
        /// Hook for subclasses whose row contexts are not folders; by default the context is cast,
        /// giving null for anything else.
        /// </summary>
        protected virtual IWFolder ResolveContextOnItemExpanding(object context)
        {
            return context as IWFolder;
        }

        /// <summary>
        /// Selection counterpart of ResolveContextOnItemExpanding, with the same cast by default.
        /// </summary>
        protected virtual IWFolder ResolveContextOnItemSelecting(object context)
        {
            return context as IWFolder;
        }

        /// <summary>
        /// Paired with EndModal around every blocking prompt or connect; see ModalDialog.
        /// </summary>
        private void BeginModal()
        {
            ModalDialog = true;
        }

        private void EndModal()
        {
            ModalDialog = false;
        }
        protected string GetCaptionByID(WSProfileAttributeID prfID)
        {
            return EMMUtilities.GetCaption(prfID);
        }
        /// <summary>
        /// Reports completion of a feature, with a result object built from the current form and
        /// chooser.
        /// </summary>
        protected virtual void EmitCheckPoint(EnumCheckpointEnabledFeature feaure)
        {
            WGlobals.FeatureCheckpoint.EmitOnComplete(
                feaure,
                new WorkspaceSearchViewCheckpointResult(View as IfiwWorkspaceSearchForm, FieldChooser));
        }
        /// <summary>
        /// Rebuilds GridColumns from the attribute-tagged headers in display order, then refreshes
        /// the accessible name. When no header has a tag, the previous GridColumns stays.
        /// </summary>
        private void UpdateGridColumns(ListView.ColumnHeaderCollection columns)
        {
            if (columns?.Count > 0)
            {
                List<GridColumn> newColumns = new List<GridColumn>();
                foreach (ColumnHeader column in columns)
                {
                    if (column.Tag is WSProfileAttributeID)
                    {
                        WSProfileAttributeID attr = (WSProfileAttributeID)column.Tag;
                        newColumns.Add(new GridColumn { AttributeID = attr, Width = column.Width });
                    }
                }
                // sort the column by DisplayIndex ASC
                newColumns.Sort((x, y) => {
                    // Headers are found by name, and each attribute is sorted by its header's
                    // DisplayIndex. For example, headers in collection order DocParent(0),
                    // Author(2), Size(1) give [DocParent, Size, Author].
                    int idxX = columns.IndexOfKey(x.AttributeID.ToString());
                    int idxY = columns.IndexOfKey(y.AttributeID.ToString());
                    if (columns[idxX].DisplayIndex > columns[idxY].DisplayIndex)
                    {
                        return 1;
                    }
                    else if (columns[idxX].DisplayIndex < columns[idxY].DisplayIndex)
                    {
                        return -1;
                    }
                    else
                    {
                        return 0;
                    }
                });

                if (newColumns.Count > 0)
                {
                    GridColumns = newColumns.ToArray();
                }
            }
            SetColumnHeadingsAccessibleName();
        }

        /// <summary>
        /// Stores the first column's width on its own and the remaining columns as the saved list.
        /// ReadPreferenceGridColumns puts DocParent back in front on load. For [DocParent 150,
        /// Author 80], FirstColumnWidth becomes 150 and GridColumns becomes [Author 80].
        /// </summary>
        private static void SaveGridColumns(GridColumn[] columns)
        {
            if (columns?.Length > 0)
            {
                // save to preference
                Preferences.WorkspaceView.FirstColumnWidth = columns[0].Width;
                // The first column is left out of the stored list, whatever attribute it holds.
                var evenColums = new GridColumn[columns.Length - 1];
                for (int i = 1; i < columns.Length; i++)
                {
                    evenColums[i - 1] = columns[i];
                }
                Preferences.WorkspaceView.GridColumns = evenColums;
            }
        }

        /// <summary>
        /// Only a workspace is mapped, to its default email folder; anything else gives null, so
        /// callers keep the original object by using ??.
        /// </summary>
        private IWFolder GetDefaultFilingFolder(IWObject o)
        {
            IWFolder defaultFilingFolder = null;

            if (o is IWWorkspace ws)
            {
                defaultFilingFolder = WObjectFactory.Workspace.GetDefaultEmailFolder(ws.ID);
            }

            return defaultFilingFolder;
        }

        #region for testing only
        public bool Visible
        {
            get { return (View as IfiwWorkspaceSearchForm).Visible; }
        }

        public void SetFocus()
        {
            (View as IfiwWorkspaceSearchForm).SetFocus();
        }

        #endregion

        /// <summary>
        /// Builds the list's accessible name from the column headings label plus each column's
        /// caption in GridColumns order, joined by ", ". DocParent is named with the Locations
        /// label.
        /// </summary>
        public void SetColumnHeadingsAccessibleName()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(LocalizableResources.IDS_COLUMN_HEADINGS);
            foreach (var column in GridColumns.Select(column => new { Column = column, ColumnAttribute = column.AttributeID }))
            {
                string caption = (column.ColumnAttribute == WSProfileAttributeID.DocParent) ? daldaTia.Common.Properties.LocalizableResources.LocationsLabel : GetCaptionByID(column.ColumnAttribute);
                sb = sb.Append(", ").Append(caption);
            }

            View.SetListTreeViewAccessName(sb.ToString());
        }

        /// <summary>
        /// Sort comparer the form is given in InitializeView; it compares two rows by the workspace
        /// attribute tagged on Column. OnColumnClick changes Column on each header click.
        /// </summary>
        public class WSComparer : IComparer
        {
            public ColumnHeader Column
            {
                get;
                set;
            }

            /// <summary>
            /// Returns 0 unless Column carries an attribute and both items are rows with workspace
            /// contexts. A null value sorts first, so a null against a date gives -1. Two DateTimes
            /// or two longs compare by value. Any other pair, mixed types included, compares by
            /// ToString text.
            /// </summary>
            public int Compare(object x, object y)
            {
                int returnVal = 0;
                if (Column?.Tag is WSProfileAttributeID profileID)
                {
                    if (x is ITreeListViewItem firstObject)
                    {
                        if (y is ITreeListViewItem anotherObject)
                        {
                            if (firstObject.Context is IWWorkspace firstWSObject)
                            {
                                if (anotherObject.Context is IWWorkspace anotherWSObject)
                                {
                                    var val1 = firstWSObject.GetAttributeValueByID(profileID);
                                    var val2 = anotherWSObject.GetAttributeValueByID(profileID);
                                    // sorting of mixed-types not supported
                                    if (val1 == null)
                                        returnVal = val2 == null ? 0 : -1;  // null values go first
                                    else if (val2 == null)
                                        returnVal = 1;
                                    else
                                    {
                                        if (val1 is DateTime firstD && val2 is DateTime anotherD)
                                            returnVal = DateTime.Compare(firstD, anotherD);
                                        else if (val1 is long firstL && val2 is long anotherL) // file size
                                        {
                                            if (firstL < anotherL)
                                                returnVal = -1;
                                            else if (firstL > anotherL)
                                                returnVal = 1;
                                            else
                                                returnVal = 0;
                                        }
                                        else
                                        {
                                            // Uses the current UI culture, so the order of text
                                            // values follows the user's display language.
                                            returnVal = string.Compare(val1.ToString(), val2.ToString(), CultureInfo.CurrentUICulture, CompareOptions.None);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                return returnVal;
            }
        }
    }
}
