/*
 * A DataGrid subclass that adds quick cell editing, pasting of rectangular clipboard blocks into
 * DataRowView rows, retried copying, and reporting of changed DataRows through RowUpdate. The
 * static constructor registers class-wide cell and Paste handlers, which forward each event to the
 * CustomDataGrid that owns the cell. Changes from cell edits and pastes both go through UpdateRow.
 * UpdateRow either raises RowUpdate at once or queues rows in _updatedRows until CommitRowUpdates
 * or SetSuspendRowUpdates(false, true) flushes them. The paste, edit-ending and fast-edit code
 * coordinate through the shared fields _cellPasteContentsStore, _cellEditCommitting,
 * _suspendRowUpdates and _refreshed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.Tools.WPF.UI.Controls.CustomDataGrid
{
    public class CustomDataGrid : DataGrid
    {
        /// <summary>
        /// The paste code compares this composite format with a column's
        /// ClipboardContentBinding.StringFormat to find date columns. CommonDateTimeFormat2 is the
        /// same pattern without braces, for use with DateTime.ToString.
        /// </summary>
        public static string CommonDateTimeFormat { get; private set; } = "{0:yyyy/MM/dd HH:mm:ss}";
        private static string CommonDateTimeFormat2 { get; set; } = "yyyy/MM/dd HH:mm:ss";
        /// <summary>
        /// Set true in CustomDataGridBeginningEdit unless the row is refused, and set false at the
        /// end of every DataGrid1CellEditEnding call.
        /// </summary>
        public bool IsEditing { get; private set; }

        public event EventHandler<UpdateRowEventArgs> RowUpdate;
        /// <summary>
        /// These two are plain public delegate fields rather than events, and both are raised only
        /// through null-conditional calls.
        /// </summary>
        public EventHandler<RowUpdateSuspendedEventArgs> RowUpdateSuspendedChanged;
        public EventHandler<RowUpdateCountEventArgs> RowUpdateCountChanged;
        public event EventHandler<IsEditingChangedEventArgs> IsEditingChanged;

        /// <summary>
        /// The cell handlers are registered on DataGridCell itself, so they run for cells in every
        /// DataGrid; the forwarding methods below act only when the nearest DataGrid ancestor is a
        /// CustomDataGrid.
        /// </summary>
        static CustomDataGrid()
        {
            CommandManager.RegisterClassCommandBinding(typeof(CustomDataGrid),
                new CommandBinding(ApplicationCommands.Paste, OnExecutedPaste, OnCanExecutePaste)
            );
            EventManager.RegisterClassHandler(typeof(DataGridCell), PreviewMouseLeftButtonDownEvent,
                new RoutedEventHandler(OnCellPreviewMouseLeftButtonDown));
            EventManager.RegisterClassHandler(typeof(DataGridCell), PreviewMouseLeftButtonUpEvent,
                new RoutedEventHandler(OnCellPreviewMouseLeftButtonUp));
            EventManager.RegisterClassHandler(typeof(DataGridCell), PreviewTextInputEvent,
                new RoutedEventHandler(OnCellPreviewTextInput));
        }

        private static void OnCellPreviewMouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            (FindVisualParent<DataGrid>(sender as DataGridCell) as CustomDataGrid)?.OnPreviewMouseLeftButtonDown(sender, e);
        }

        private static void OnCellPreviewMouseLeftButtonUp(object sender, RoutedEventArgs e)
        {
            (FindVisualParent<DataGrid>(sender as DataGridCell) as CustomDataGrid)?.OnPreviewMouseLeftButtonUp(sender, e);
        }

        private static void OnCellPreviewTextInput(object sender, RoutedEventArgs e)
        {
            (FindVisualParent<DataGrid>(sender as DataGridCell) as CustomDataGrid)?.OnPreviewPreviewTextInput(sender, e);
        }

        private static void OnCanExecutePaste(object target, CanExecuteRoutedEventArgs args)
        {
            ((CustomDataGrid)target).OnCanExecutePaste(args);
        }

        /// <summary>
        /// Paste is always reported as executable and handled, whatever the clipboard holds;
        /// ExecutedPasteHandler decides later whether anything is written.
        /// </summary>
        protected virtual void OnCanExecutePaste(CanExecuteRoutedEventArgs args)
        {
            args.CanExecute = true;
            args.Handled = true;
        }

        private static void OnExecutedPaste(object target, ExecutedRoutedEventArgs args)
        {
            ((CustomDataGrid)target).OnExecutedPaste(args);
        }

        /// <summary>
        /// Tries the base copy up to 10 times, sleeping 100 ms after each of the first nine
        /// failures, and sets tryCount to 10 after a success to leave the loop. After the tenth
        /// failure no exception is thrown. Only the clipboard-cannot-open COM error is logged,
        /// together with the title of the window currently holding the clipboard.
        /// </summary>
        protected override void OnExecutedCopy(ExecutedRoutedEventArgs args)
        {
            int tryCount = 0;
            while (tryCount < 10)
            {
                try
                {
                    base.OnExecutedCopy(args);
                    tryCount = 10;
                }
                catch (Exception e)
                {
                    tryCount++;
                    if (tryCount == 10)
                    {
                        if ((e as COMException)?.ErrorCode == -2147221040) // CLIPBRD_E_CANT_OPEN
                        {
                            IntPtr hWnd = NativeMethods.GetOpenClipboardWindow();
                            if (hWnd != IntPtr.Zero)
                            {
                                var buff = new StringBuilder(NativeMethods.GetWindowTextLength(hWnd.ToInt32()) * 2);
                                NativeMethods.GetWindowText(hWnd.ToInt32(), buff, buff.Capacity);
                                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(12), "OnExecutedCopy", "Clipboard Locked", new Dictionary<string, object> { { "Clipboard locked by", buff.ToString() } });
                            }
                        }
                    }
                    else
                    {
                        Thread.Sleep(100);
                    }
                }
            }
        }
        /// <summary>
        /// Row updates are suspended for the whole paste, so every pasted row is queued. When the
        /// handler reports success they are released together: with AutoCommit on, they go out in a
        /// single RowUpdate. The current cell captured before the paste is put back afterwards.
        /// </summary>
        protected virtual void OnExecutedPaste(ExecutedRoutedEventArgs args)
        {
            var currentCell = CurrentCell;

            SetSuspendRowUpdates(true);
            bool isCellEditing = ExecutedPasteHandler(args);
            SetSuspendRowUpdates(false, isCellEditing);

            CurrentCell = currentCell;
        }
        private bool ExecutedPasteHandler(ExecutedRoutedEventArgs args)
        {
            // A null result means there is nothing to paste. Otherwise the data is indexed as
            // clipboard rows of string cells.
            var clipboardData = ClipboardHelper.ParseClipboardData(false);
            if (clipboardData == null) { return false; }

            // Each selected cell becomes a point (column display index, item index). A selected
            // item that is not a DataRowView aborts the paste, and a cell without a column gets X
            // = -1.
            var selectedCells = new List<Point>();
            foreach (DataGridCellInfo item in SelectedCells)
            {
                var dataRow = item.Item as DataRowView;
                if (dataRow == null) { return false; }
                selectedCells.Add(new Point(item.Column?.DisplayIndex ?? -1, Items.IndexOf(dataRow)));
            }
            if (selectedCells.Count == 0) { return false; }

            var minXCoordinate = selectedCells.Select(pt => (int)pt.X).Min();
            var maxXCoordinate = selectedCells.Select(pt => (int)pt.X).Max();
            var minYCoordinate = selectedCells.Select(pt => (int)pt.Y).Min();
            var maxYCoordinate = selectedCells.Select(pt => (int)pt.Y).Max();
            // A negative index on either axis falls back to the current item or current column,
            // giving a one-cell extent on that axis.
            if (minYCoordinate < 0 || maxYCoordinate < 0)
            {
                minYCoordinate = Items.IndexOf(CurrentItem);
                maxYCoordinate = minYCoordinate;
            }
            if (minXCoordinate < 0 || maxXCoordinate < 0)
            {
                minXCoordinate = CurrentColumn?.DisplayIndex ?? -1;
                maxXCoordinate = minXCoordinate;
            }

            // The bounding box must contain exactly the selected cells, otherwise the selection is
            // not a filled rectangle. Example: cells (1,2), (2,2) and (1,3) give a width and
            // height of 2, and 2×2 = 4 ≠ 3, so the paste returns false.
            var dataWidth = maxXCoordinate - minXCoordinate + 1;
            var dataHeight = maxYCoordinate - minYCoordinate + 1;

            if ((dataWidth * dataHeight) != SelectedCells.Count)
            {
                return false;
            }

            // With a single selected cell, the whole clipboard block is written with its top-left
            // corner at that cell. Rows and columns past the grid's end are dropped. Example: 3
            // clipboard rows pasted at item 5 of 6 items write only item 5.
            if (dataWidth == 1 && dataHeight == 1) // handle a single cell copy/paste
            {
                for (int i = 0; i < clipboardData.Count; i++)
                {
                    // Inside this loop the first test never holds; only the check against
                    // Items.Count ends the loop.
                    if ((i >= clipboardData.Count) || (i + minYCoordinate >= Items.Count)) { break; }
                    for (int j = 0; j < clipboardData[i].Count; j++)
                    {
                        if ((j >= clipboardData[i].Count) || (j + minXCoordinate >= Columns.Count)) { break; }
                        var column = ColumnFromDisplayIndex(j + minXCoordinate);
                        // In a date column the text is parsed and rewritten as
                        // CommonDateTimeFormat2. If parsing fails, the error is logged and the
                        // original text is pasted unchanged.
                        if (column.ClipboardContentBinding.StringFormat == CommonDateTimeFormat)
                        {
                            try
                            {
                                var dt = DateTime.Parse(clipboardData[i][j]);
                                clipboardData[i][j] = dt.ToString(CommonDateTimeFormat2);
                            }
                            catch (Exception e)
                            {
                                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(14), "ExecutedPasteHandler", e, new Dictionary<string, object>() { { "clipboard data", clipboardData[i][j] } });
                            }
                        }
                        // The value is kept in _cellPasteContentsStore only while the column
                        // applies it. If DataGrid1CellEditEnding runs during that call, it treats
                        // the edit as a paste, and an empty string clears the field to DBNull.
                        _cellPasteContentsStore = clipboardData[i][j];
                        column.OnPastingCellClipboardContent(Items[i + minYCoordinate], _cellPasteContentsStore);
                        _cellPasteContentsStore = null;
                    }

                    // The cell values are written before this test; CanEditRow only decides
                    // whether the row is passed to UpdateRow.
                    if (Items[i + minYCoordinate] is DataRowView dataRow)
                    {
                        if (CanEditRow == null || CanEditRow(dataRow.Row))
                        {
                            UpdateRow(dataRow.Row);
                        }
                    }
                }
            }
            else if (clipboardData.Count == 1 && clipboardData[0].Count == dataWidth) // handle horizontal fill paste
            {
                for (var i = minYCoordinate; i <= maxYCoordinate; i++)
                {
                    var xIndex = 0;
                    for (var j = minXCoordinate; j <= maxXCoordinate && xIndex < clipboardData[0].Count; j++, xIndex++)
                    {
                        var column = ColumnFromDisplayIndex(j);
                        if (column.ClipboardContentBinding.StringFormat == CommonDateTimeFormat)
                        {
                            try
                            {
                                var dt = DateTime.Parse(clipboardData[0][xIndex]);
                                clipboardData[0][xIndex] = dt.ToString(CommonDateTimeFormat2);
                            }
                            catch (Exception e)
                            {
                                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(15), "ExecutedPasteHandler", e, new Dictionary<string, object>() { { "clipboard data", clipboardData[0][xIndex] } });
                            }
                        }
                        _cellPasteContentsStore = clipboardData[0][xIndex];
                        column.OnPastingCellClipboardContent(Items[i], _cellPasteContentsStore);
                        _cellPasteContentsStore = null;
                    }

                    if (Items[i] is DataRowView dataRow)
                    {
                        if (CanEditRow == null || CanEditRow(dataRow.Row))
                        {
                            UpdateRow(dataRow.Row);
                        }
                    }
                }
            }
            else if (clipboardData.Count >= 1) // handle 2 dimensional paste
            {
                // General block paste, anchored at the selection's top-left corner and clipped to
                // both the selection and the clipboard size. Example: a 2×2 clipboard pasted into
                // a 3×3 selection fills only the top-left 2×2 cells and leaves the rest unchanged.
                for (int i = 0, ii = minYCoordinate; ii <= maxYCoordinate && i < clipboardData.Count; ii++, i++)
                {
                    var xIndex = 0;
                    for (int j = minXCoordinate; j <= maxXCoordinate && xIndex < clipboardData[i].Count; j++, xIndex++)
                    {
                        var column = ColumnFromDisplayIndex(j);
                        if (column.ClipboardContentBinding.StringFormat == CommonDateTimeFormat)
                        {
                            try
                            {
                                var dt = DateTime.Parse(clipboardData[i][xIndex]);
                                clipboardData[i][xIndex] = dt.ToString(CommonDateTimeFormat2);
                            }
                            catch (Exception e)
                            {
                                EventLogManager.DefaultLogger.RecordError(Logging.EventGroupId(16), "ExecutedPasteHandler", e, new Dictionary<string, object>() { { "clipboard data", clipboardData[i][xIndex] } });
                            }
                        }
                        _cellPasteContentsStore = clipboardData[i][xIndex];
                        column.OnPastingCellClipboardContent(Items[ii], _cellPasteContentsStore);
                        _cellPasteContentsStore = null;
                    }

                    if (Items[ii] is DataRowView dataRow)
                    {
                        if (CanEditRow == null || CanEditRow(dataRow.Row))
                        {
                            UpdateRow(dataRow.Row);
                        }
                    }
                }
            }
            // Returns true even when no cell was written, so OnExecutedPaste still flushes queued
            // rows.
            return true;
        }
        
        /// <summary>
        /// Non-null only while a paste writes one cell value.
        /// </summary>
        private object _cellPasteContentsStore;
        /// <summary>
        /// Set during the outer DataGrid1CellEditEnding call, because the CancelEdit and CommitEdit
        /// calls made inside it raise CellEditEnding again.
        /// </summary>
        private bool _cellEditCommitting;
        /// <summary>
        /// While true, UpdateRow queues rows even when AutoCommit is on.
        /// </summary>
        private bool _suspendRowUpdates;

        /// <summary>
        /// Refuses the edit for rows that CanEditRow rejects. Otherwise it records the cell's
        /// current text, looked up by the column header, so the header must name a column of the
        /// underlying DataTable.
        /// </summary>
        private void CustomDataGridBeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            var dataRow = e.Row.Item as DataRowView;
            if ((dataRow != null) && (CanEditRow != null) && (!CanEditRow(dataRow.Row)))
            {
                e.Cancel = true;
                return;
            }
            IsEditing = true;
            _currentCellContents = dataRow?[e.Column.Header.ToString()].ToString();
            IsEditingChanged?.Invoke(this, new IsEditingChangedEventArgs(IsEditing, e.Column.Header.ToString(), dataRow));
        }

        private string _currentCellContents;
        /// <summary>
        /// Only the outer call does the commit work. Nested calls raised by CancelEdit or
        /// CommitEdit skip to resetting IsEditing and raising IsEditingChanged.
        /// </summary>
        private void DataGrid1CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            if (!_cellEditCommitting)
            {
                _cellEditCommitting = true;
                var dg = (DataGrid)sender;
                if (e.EditAction == DataGridEditAction.Cancel)
                {
                    dg.CancelEdit();
                }
                else
                {
                    bool rowDeleted = false;

                    // An empty value, either a pasted "" or an emptied TextBox, cancels the edit
                    // and writes DBNull to the column named by SortMemberPath. AcceptChanges then
                    // leaves the row in the Unchanged state. rowDeleted only marks that the field
                    // was cleared, so the row commit below is skipped.
                    if (_cellPasteContentsStore != null)
                    {
                        if (_cellPasteContentsStore.Equals(""))
                        {
                            dg.CancelEdit();
                            ((DataRowView)e.Row.DataContext).Row[e.Column.SortMemberPath] = DBNull.Value;
                            ((DataRowView)e.Row.DataContext).Row.AcceptChanges();
                            rowDeleted = true;
                        }
                    }
                    else
                    {
                        if (e.EditingElement is TextBox tBox)
                        {
                            if (tBox.Text == "")
                            {
                                dg.CancelEdit();
                                ((DataRowView)e.Row.DataContext).Row[e.Column.SortMemberPath] = DBNull.Value;
                                ((DataRowView)e.Row.DataContext).Row.AcceptChanges();
                                ((DataRowView)e.Row.DataContext).Row.Table.AcceptChanges();
                                rowDeleted = true;
                            }
                        }
                    }

                    // Every other ending commits the whole row, not just the cell.
                    if (!rowDeleted)
                    {
                        dg.CommitEdit(DataGridEditingUnit.Row, true);
                    }

                    // A row is reported only when its text differs from what was captured at
                    // BeginningEdit. Example: "5" edited back to "5" is not reported, while "5"
                    // cleared to DBNull reads as "" and is reported. _refreshed then tells the
                    // fast-edit code that this commit changed the value.
                    if ((e.Row.Item is DataRowView dataRow) && (_currentCellContents != null) && (_currentCellContents != dataRow[e.Column.Header.ToString()].ToString()))
                    {
                        UpdateRow(dataRow.Row);
                        _refreshed = true;
                    }
                }
                _cellEditCommitting = false;
                _currentCellContents = null;
            }

            IsEditing = false;
            IsEditingChanged?.Invoke(this, new IsEditingChangedEventArgs(IsEditing, e.Column.Header.ToString(), e.Row.Item as DataRowView));
        }

        /// <summary>
        /// Sends all queued rows in one RowUpdate and then clears the list. If no handler is
        /// attached, the rows stay queued. The event args hold the same list that is cleared right
        /// after the handlers return, so a handler must copy it to keep the rows.
        /// </summary>
        public void CommitRowUpdates()
        {
            if ((RowUpdate != null) && (_updatedRows.Count > 0))
            {
                RowUpdate(this, new UpdateRowEventArgs(_updatedRows));
                _updatedRows.Clear();
                RowUpdateCountChanged?.Invoke(this, new RowUpdateCountEventArgs(0));
            }
        }

        /// <summary>
        /// When false, UpdateRow always queues rows for CommitRowUpdates. When true, rows are
        /// reported at once unless updates are suspended.
        /// </summary>
        public bool AutoCommit
        {
            get => (bool)GetValue(AutoCommitProperty);
            set => SetValue(AutoCommitProperty, value);
        }

        public static readonly DependencyProperty AutoCommitProperty = DependencyProperty.Register(
            "AutoCommit", typeof(bool), typeof(CustomDataGrid), new PropertyMetadata(false)
        );

        #region Row Updating

        public class RowUpdateSuspendedEventArgs : EventArgs
        {
            public RowUpdateSuspendedEventArgs(bool suspended)
            {
                Suspended = suspended;
            }

            public bool Suspended { get; private set; }
        }

        public class RowUpdateCountEventArgs : EventArgs
        {
            public RowUpdateCountEventArgs(int count)
            {
                Count = count;
            }

            public int Count { get; private set; }
        }

        public class UpdateRowEventArgs : RoutedEventArgs
        {
            public UpdateRowEventArgs(List<DataRow> updatedRows)
            {
                UpdatedRows = updatedRows;
            }

            public List<DataRow> UpdatedRows { get; private set; }
        }

        public class IsEditingChangedEventArgs : RoutedEventArgs
        {
            public IsEditingChangedEventArgs(bool isEditing, string column, DataRowView row)
            {
                IsEditing = isEditing;
                Column = column;
                Row = row;
            }

            public bool IsEditing { get; private set; }

            public string Column { get; private set; }

            public DataRowView Row { get; private set; }
        }

        /// <summary>
        /// Left null, every row may be edited and reported.
        /// </summary>
        public delegate bool CanEditRowDelegate(DataRow row);
        public CanEditRowDelegate CanEditRow;

        readonly List<DataRow> _updatedRows = new List<DataRow>();
        private bool _refreshed;

        /// <summary>
        /// RowUpdateSuspendedChanged is raised before the flag changes. A flush happens only on
        /// unsuspend with fire set and AutoCommit on, and in that case the queue is cleared even if
        /// no RowUpdate handler exists. With AutoCommit off, the rows wait for CommitRowUpdates.
        /// </summary>
        private void SetSuspendRowUpdates(bool state, bool fire = false)
        {
            RowUpdateSuspendedChanged?.Invoke(this, new RowUpdateSuspendedEventArgs(state));
            _suspendRowUpdates = state;
            if (!state && fire && AutoCommit)
            {
                if ((RowUpdate != null) && (_updatedRows.Count > 0))
                {
                    RowUpdate(this, new UpdateRowEventArgs(_updatedRows));
                }
                _updatedRows.Clear();
                RowUpdateCountChanged?.Invoke(this, new RowUpdateCountEventArgs(0));
            }
        }

        /// <summary>
        /// The queue holds each DataRow once, matched by List.Contains. RowUpdateCountChanged fires
        /// only when a new row is added. The immediate path wraps the single row in a new list.
        /// </summary>
        private void UpdateRow(DataRow row)
        {
            if (_suspendRowUpdates || !AutoCommit)
            {
                if (!_updatedRows.Contains(row))
                {
                    _updatedRows.Add(row);
                    RowUpdateCountChanged?.Invoke(this, new RowUpdateCountEventArgs(_updatedRows.Count));
                }
            }
            else
            {
                if (RowUpdate != null)
                {
                    var row2update = new List<DataRow>() { row };
                    RowUpdate(this, new UpdateRowEventArgs(row2update));
                }
            }
        }
        #endregion

        #region Fast Edit Mode
        /// <summary>
        /// Wires the edit handlers and sets AutoCommit explicitly, even though its metadata default
        /// is already false.
        /// </summary>
        public CustomDataGrid()
        {
            CellEditEnding += DataGrid1CellEditEnding;
            BeginningEdit += CustomDataGridBeginningEdit;
            AutoCommit = false;
        }
        /// <summary>
        /// A mouse press runs GridColumnFastEdit1 and the matching release runs
        /// GridColumnFastEdit2.
        /// </summary>
        private void OnPreviewMouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            var cell = sender as DataGridCell;
            GridColumnFastEdit1(cell, e);
        }
        private void OnPreviewMouseLeftButtonUp(object sender, RoutedEventArgs e)
        {
            var cell = sender as DataGridCell;
            GridColumnFastEdit2(cell, e);
        }
        /// <summary>
        /// Typed text runs both steps, but the second is skipped once the first has started an
        /// edit. The event is marked handled whenever an edit was started.
        /// </summary>
        private void OnPreviewPreviewTextInput(object sender, RoutedEventArgs e)
        {
            var cell = sender as DataGridCell;
            var refreshed = GridColumnFastEdit1(cell, e);
            var edit = refreshed || GridColumnFastEdit2(cell, e);
            if (refreshed || edit)
            {
                e.Handled = true;
            }
        }
        /// <summary>
        /// Returns whether an edit was started by passing the triggering event to BeginEdit.
        /// ComboBox cells begin editing without the event and return false.
        /// </summary>
        private bool StartEdit(DataGrid dataGrid, DataGridCell cell, RoutedEventArgs e)
        {
            var started = false;
            // For check-box cells the cell, or its row in FullRow selection mode, is selected
            // first.
            if (cell.Content is CheckBox)
            {
                if (dataGrid.SelectionUnit != DataGridSelectionUnit.FullRow)
                {
                    if (!cell.IsSelected)
                        cell.IsSelected = true;
                }
                else
                {
                    var row = FindVisualParent<DataGridRow>(cell);
                    if (row != null && !row.IsSelected)
                    {
                        row.IsSelected = true;
                    }
                }
            }
            if (cell.Content is ComboBox)
            {
                dataGrid.BeginEdit();
            }
            else
            {
                // A single control character (code below 32) begins the edit without passing the
                // event along and reports true.
                if (e is TextCompositionEventArgs eTextComposition && eTextComposition.Text.Length == 1)
                {
                    if (eTextComposition.Text.First() < 32)
                    {
                        dataGrid.BeginEdit();
                        return true;
                    }
                }
                dataGrid.BeginEdit(e);
                started = true;
            }
            return started;
        }
        /// <summary>
        /// Shift and Ctrl gestures, and missing, read-only or already-editing cells, are left to
        /// the normal DataGrid handling. Resets _refreshed first, so that only the commit below can
        /// set it.
        /// </summary>
        private bool GridColumnFastEdit1(DataGridCell cell, RoutedEventArgs e)
        {
            _refreshed = false;
            if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift
                || (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            { return false; }
            if (cell == null || cell.IsEditing || cell.IsReadOnly) { return false; }
            var dataGrid = FindVisualParent<DataGrid>(cell);
            if (dataGrid == null) { return false; }
            // Committing an open edit runs DataGrid1CellEditEnding, which may set _refreshed. The
            // clicked cell then becomes current.
            if (IsEditing)
            {
                dataGrid.CommitEdit();
                dataGrid.CurrentCell = new DataGridCellInfo(cell);
            }
            if (!cell.IsFocused) { cell.Focus(); }
            var started = false;
            // A new edit starts here only when that commit reported a change and at most one cell
            // is selected.
            if (_refreshed && dataGrid.SelectedCells.Count <= 1)
            {
                started = StartEdit(dataGrid, cell, e);
            }
            return started;
        }
        /// <summary>
        /// Second step for the same gesture, on release or in the text-input path.
        /// </summary>
        private bool GridColumnFastEdit2(DataGridCell cell, RoutedEventArgs e)
        {
            // Skipped when the first step already committed a changed value.
            if (_refreshed)
            {
                return false;
            }
            if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift
                || (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            { return false; }
            if (cell == null || cell.IsEditing || cell.IsReadOnly) { return false; }
            var dataGrid = FindVisualParent<DataGrid>(cell);
            if (dataGrid == null) { return false; }
            if (!cell.IsFocused) { cell.Focus(); }
            var started = false;
            // Starts an edit only when exactly one cell is selected, so shift-extended or
            // multi-cell selections are not turned into edits.
            if (dataGrid.SelectedCells.Count == 1)
            {
                started = StartEdit(dataGrid, cell, e);
            }
            return started;
        }
        /// <summary>
        /// Starts with the element itself and walks up through VisualTreeHelper.GetParent. Returns
        /// null for a null element, at the root, or when a parent is not a UIElement.
        /// </summary>
        private static T FindVisualParent<T>(UIElement element) where T : UIElement
        {
            var parent = element;
            while (parent != null)
            {
                if (parent is T correctlyTyped)
                {
                    return correctlyTyped;
                }
                parent = VisualTreeHelper.GetParent(parent) as UIElement;
            }
            return null;
        }
        #endregion

        /// <summary>
        /// Win32 calls used only to log the title of the window that holds the clipboard open; the
        /// handle is passed as an int taken from IntPtr.ToInt32.
        /// </summary>
        private static class NativeMethods
        {
            [DllImport("User32.dll", CharSet = CharSet.Unicode)]
            public static extern int GetWindowText(int hWnd, StringBuilder s, int nMaxCount);

            [DllImport("User32.dll")]
            public static extern int GetWindowTextLength(int hwnd);

            [DllImport("user32.dll", SetLastError = true)]
            public static extern IntPtr GetOpenClipboardWindow();
        }
    }
}
