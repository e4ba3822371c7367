/*
 * Keeps the columns of a top header control and a bottom list view in step. Adding a column
 * registers it with the top pane, appends a matching list view column, and adds one formatted
 * subitem per row, read from that row's location profile. Removals, moves and resizes made in the
 * top pane arrive through events subscribed in the constructor and are copied to the bottom pane.
 * Display index 0 is the fixed first column and is never moved or removed. Initial columns come
 * from stored preferences, and the current top-pane layout, minus its first column, is written
 * back to those preferences in display order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using daldaTia.iwObjects;
using daldaTia.IWInterfaces;
using daldaTia.Utilities;

using daldaTia.APP;

namespace teldeRa
{
    public class GridColumnManager
    {
        #region private data

        /// <summary>
        /// Both panes are set once in the constructor; every method here reads or changes both, so
        /// they must stay paired.
        /// </summary>
        private readonly IWorkspaceLocationsUserControl TopPane;
        private readonly CustomListView BottomPane;


        /// <summary>
        /// Carries the on-screen position next to the stored fields, so
        /// GetGridColumnsFromCurrentColumns can sort by display order and still return base
        /// GridColumn instances.
        /// </summary>
        public class GridColumnEx : pelveVioEMMCommon.GridColumn
        {
            public int DisplayIndex { get; set; }
        }

        #endregion

        #region properties

        /// <summary>
        /// Read on each AddProfileColumn call, so changing it affects only columns added
        /// afterwards.
        /// </summary>
        public bool IsSortingEnabled { get; set; }

        #endregion

        #region public methods

        // Add a column to the Workspace Locations header, and add the corresponding column to the EMM profile grid (bottom pane) 
        public void AddColumn(pelveVioEMMCommon.GridColumn gCol)
        {
            string caption = gCol.Caption;
            TopPane.AddProfileColumn(gCol, IsSortingEnabled);
            // The bottom column's Tag keeps the attribute ID, and its width starts equal to the
            // top column's width.
            BottomPane.Columns.Add(new ColumnHeader
            {
                Width = gCol.Width,
                Text = caption,
                Tag = gCol.AttributeID
            });

            //add column data on the bottom listview
            AddColumnDataOnBottomPane(gCol.AttributeID);
        }

        /// <summary>
        /// Appends one subitem to each row. Rows whose Tag is not an ILocation, or whose profile is
        /// null, get nothing, so their subitem count can be shorter than the column count;
        /// RemoveColumn checks for this.
        /// </summary>
        private void AddColumnDataOnBottomPane(WSProfileAttributeID attributeID)
        {
            foreach (ListViewItem item in BottomPane.Items)
            {
                pelveVioEMMCommon.ILocation loc = item.Tag as pelveVioEMMCommon.ILocation;
                if (loc != null)
                {
                    daldaTia.IWInterfaces.IWProfile prof = loc.Profile;

                    if (prof != null)
                    {
                        // Non-date attributes use the default formatting of the raw profile value.
                        string value = pelveVioEMMCommon.EMMUtilities.FormatValue(prof?.GetAttributeValueByID(attributeID));

                        // The four document date attributes are read again and formatted with the
                        // "d" format string, which is the short date pattern.
                        if (attributeID == WSProfileAttributeID.WSProfileAttributeID_DocCreationDate
                            || attributeID == WSProfileAttributeID.WSProfileAttributeID_DocAuthorDate
                            || attributeID == WSProfileAttributeID.WSProfileAttributeID_DocRevisionDate
                            || attributeID == WSProfileAttributeID.WSProfileAttributeID_DocAccessDate)
                        {
                            value = pelveVioEMMCommon.EMMUtilities.FormatValue(prof?.GetAttributeValueByID(attributeID), "d");
                        }

                        // Appended at the end so that it lines up with the column just added at
                        // the end of BottomPane.Columns.
                        item.SubItems.Add(value);
                    }
                }
            }
        }

        // Remove the column from the Workspace Locations header, and from the EMM profile grid (bottom pane).
        public void RemoveColumn(int index)
        {
            // Index 0 is refused, so the fixed first column cannot be removed.
            if (IsColumnMovable(index))
            {
                // If the bottom-pane removal fails, the top-pane removal has already happened. The
                // failure is only logged as a warning and not rethrown.
                try
                {
                    TopPane.RemoveProfileColumn(index);
                    BottomPane.Columns.RemoveAt(index);

                    foreach (ListViewItem item in BottomPane.Items)
                    {
                        if (index < item.SubItems.Count)
                        {
                            // Skipped for rows that never got a subitem at this position, which
                            // avoids an out-of-range removal.
                            item.SubItems.RemoveAt(index);
                        }
                    }
                }
                catch (Exception ex)
                {
                    WProdCloudLog.PublishException(ExceptionType.Warning, ex, ex.Message);
                }
            }
        }

        /// <summary>
        /// Each stored column goes through AddColumn, so both panes and all existing rows receive
        /// the columns in stored order.
        /// </summary>
        public void SetInitialColumns()
        {
            foreach (pelveVioEMMCommon.GridColumn col in Preferences.WorkspaceView.GridColumns)
            {
                AddColumn(col);
            }
        }

        /// <summary>
        /// Both indexes must be non-zero. The bottom pane is moved first by calling OnColumnMoved
        /// directly; then the top-pane display indexes are renumbered. For example, moving 1 to 3:
        /// the column at 1 is parked, the columns at 2 and 3 become 1 and 2, and the parked column
        /// becomes 3.
        /// </summary>
        public void MoveColumn(int originalIndex, int newIndex)
        {
            if (IsColumnMovable(originalIndex)
                        && IsColumnMovable(newIndex))
            {

                IWorkspaceLocationsColumnHeader column = TopPane.ColumnAtDisplayIndex(originalIndex);
                WorkspaceLocationsColumnMovedEventArgs columnMovedEventArgs = new WorkspaceLocationsColumnMovedEventArgs();
                columnMovedEventArgs.OldColumnDisplayIndex = originalIndex;
                columnMovedEventArgs.NewColumnDisplayIndex = newIndex;
                OnColumnMoved(TopPane, columnMovedEventArgs);

                // Parks the moving column one past the last index, which frees its slot while the
                // other columns shift.
                column.DisplayIndex = TopPane.Columns.Count;

                // Moving left walks downward. For original 4 and new 2, the column at 3 becomes 4
                // and then the column at 2 becomes 3; each one moves into the slot just freed.
                if (originalIndex > newIndex)
                {
                    for (int index = originalIndex - 1;
                            index >= newIndex;
                            --index)
                    {
                        TopPane.ColumnAtDisplayIndex(index).DisplayIndex = index + 1;
                    }
                }
                else
                {
                    // Moving right shifts each column in [originalIndex + 1, newIndex] one place
                    // left.
                    for (int index = originalIndex + 1;
                            index <= newIndex;
                            ++index)
                    {
                        TopPane.ColumnAtDisplayIndex(index).DisplayIndex = index - 1;
                    }
                }

                // Puts the parked column into the slot that the shift loop left empty.
                column.DisplayIndex = newIndex;
                // Called once, after all the assignments, so the top pane recomputes its layout
                // from the final set of indexes.
                TopPane.InvalidateDisplayIndexes();
            }
        }

        #endregion

        #region constructor

        /// <summary>
        /// The handlers fire for changes that start in the top pane. MoveColumn also calls
        /// OnColumnMoved itself.
        /// </summary>
        public GridColumnManager(IWorkspaceLocationsUserControl topPane, CustomListView bottomPane)
        {
            TopPane = topPane;
            BottomPane = bottomPane;

            TopPane.ColumnMoved += OnColumnMoved;
            TopPane.ColumnResized += OnColumnResized;
            TopPane.ColumnAdded += OnColumnAdded;
            TopPane.ColumnRemoved += OnColumnRemoved;
        }

        #endregion

        #region event handlers

        private void OnColumnResized(object sender, EventArgs e)
        {
            // Column widths are copied again in full on every resize event, whichever column
            // changed.
            ResizeBottomPaneColums(TopPane.Columns);
        }

        /// <summary>
        /// Copies widths pairwise by collection position, not by display order. It stops once the
        /// bottom pane runs out of columns, so extra top columns are ignored.
        /// </summary>
        private void ResizeBottomPaneColums(IWorkspaceLocationsColumnHeaderCollection columns)
        {
            int index = 0;
            for (int colIdx = 0; colIdx < columns.Count; colIdx++)
            {
                if (index > BottomPane.Columns.Count - 1)
                {
                    break;
                }

                BottomPane.Columns[index].Width = columns[colIdx].AbsoluteWidth;
                index++;
            }
        }

        /// <summary>
        /// Only 0 is rejected; any other value counts as movable here.
        /// </summary>
        private bool IsColumnMovable(int index)
        {
            // 0 is the "always visible" column, which should never move
            return (index != 0);
        }

        private void OnColumnMoved(object sender, WorkspaceLocationsColumnMovedEventArgs e)
        {
            // Requires both indexes to be positive, which also rules out negative indexes that
            // IsColumnMovable would accept.
            if (e.OldColumnDisplayIndex > 0
                && e.NewColumnDisplayIndex > 0)
            {
                MoveBottomPaneColumn(e.OldColumnDisplayIndex, e.NewColumnDisplayIndex);
            }
        }

        /// <summary>
        /// Finds the bottom column that currently sits at fromIndex and gives it toIndex. If no
        /// column has that display index, nothing happens.
        /// </summary>
        private void MoveBottomPaneColumn(int fromIndex, int toIndex)
        {
            foreach (ColumnHeader col in BottomPane.Columns)
            {
                if (col.DisplayIndex == fromIndex)
                {
                    col.DisplayIndex = toIndex;
                    BottomPane.Refresh();
                    return;
                }
            }
        }

        // Add a column to the bottom pane, to match what was added to the top pane
        private void OnColumnAdded(object sender, WSProfileAttributeID attributeID)
        {
            // The new column gets a fixed width of 100 and no caption. AddColumn also calls
            // TopPane.AddProfileColumn, so the top pane receives this column through that call as
            // well.
            AddColumn(new pelveVioEMMCommon.GridColumn
            {
                AttributeID = attributeID,
                Width = 100,
            });
        }

        // User wants to remove a column from the EMM profile grid (bottom pane)
        private void OnColumnRemoved(object sender, int columnIndex)
        {
            // Passes through RemoveColumn, so index 0 is ignored here too.
            RemoveColumn(columnIndex);
        }

        #endregion

        /// <summary>
        /// Column preferences are written when a preference already exists or when the layout
        /// differs from the stored one, so an unchanged default layout is not saved. The first
        /// column's width is always stored, on its own.
        /// </summary>
        public void StoreColumnPreferences()
        {
            var currCols = GetGridColumnsFromCurrentColumns();
            if (Preferences.WorkspaceView.IsGridColumnPreferenceSet() ||
                ColumnsMatch(currCols, Preferences.WorkspaceView.GridColumns) == false)
            {
                Preferences.WorkspaceView.GridColumns = currCols;
            }

            Preferences.WorkspaceView.FirstColumnWidth = TopPane.FirstColumnHeader.AbsoluteWidth;
        }

        //Compare stored grid colum preferences with curent grid columns for the primary explorer.
        private bool ColumnsMatch(pelveVioEMMCommon.GridColumn[] currentColumns, pelveVioEMMCommon.GridColumn[] storedColumns)
        {
            // Checking the lengths first keeps storedColumns[index] in range. Columns are compared
            // by position on attribute and width only; captions are ignored, and two empty arrays
            // match.
            var columnsMatch = (currentColumns.Length == storedColumns.Length);
            if (columnsMatch)
            {
                int index = 0;
                foreach (var cur in currentColumns)
                {
                    var stored = storedColumns[index];
                    if (cur.AttributeID != stored.AttributeID ||
                        cur.Width != stored.Width)
                    {
                        columnsMatch = false;
                        break;
                    }

                    index++;
                }
            }

            return columnsMatch;
        }


        private pelveVioEMMCommon.GridColumn[] GetGridColumnsFromCurrentColumns()
        {
            // Refreshes the display indexes before they are read below.
            TopPane.InvalidateDisplayIndexes();

            var displayedColumns = new List<GridColumnEx>();
            // Starts at 1 because the first column is saved separately as FirstColumnWidth.
            for (int i = 1; i < TopPane.Columns.Count; i++)
            {
                var displedColumn = TopPane.Columns[i];

                var gridColumn = new GridColumnEx()
                {
                    AttributeID = (WSProfileAttributeID)displedColumn.Tag,
                    Width = displedColumn.AbsoluteWidth,
                    DisplayIndex = displedColumn.DisplayIndex
                };

                displayedColumns.Add(gridColumn);
            }




            // Collection order can differ from on-screen order after moves, so sorting by
            // DisplayIndex stores the columns as the user sees them.
            displayedColumns.Sort((x, y) => x.DisplayIndex.CompareTo(y.DisplayIndex));

            var cols = new List<pelveVioEMMCommon.GridColumn>();
            foreach (var gridColumn in displayedColumns)
            {
                // The elements stay GridColumnEx instances, typed as their base class.
                cols.Add(gridColumn);
            }
            return cols.ToArray();
        }
    }
}
