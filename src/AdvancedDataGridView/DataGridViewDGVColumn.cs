/*
 * Hosts a child DataGridView in each cell of a tree grid column. NewDGV builds each inner grid on
 * top of the parent grid and tags it with a RowDescription. A level-1 grid takes its styles,
 * columns and event handlers from the head template, and a level-2 grid takes them from the line
 * template. The header-bearing inner grid of a level copies its column width and order changes to
 * every inner grid of that level, redraws each cell's bitmap and writes the change back into the
 * template. Inner grids hide after an edit or when the mouse leaves, and hiding redraws the cell's
 * bitmap.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Reflection;
using System.Drawing;
using System.ComponentModel;

namespace AdvancedDataGridView
{
    /// <summary>
    /// Pairs a row position with a nesting level, and is stored in each inner grid's Tag so the
    /// handlers can find the grid's parent row.
    /// </summary>
    public class RowDescription
    {
        /// <summary>
        /// Counted in all-rows slots, which getVisibleRowIndexByAllRowsIndex converts to an index
        /// in the parent's Rows.
        /// </summary>
        public int rowIndex;
        /// <summary>
        /// 1 selects the head template and 2 selects the line template in NewDGV.
        /// </summary>
        public int level;

        public RowDescription(int rowIndex, int level)
        {
            this.rowIndex = rowIndex;
            this.level = level;
        }

    }

    public class DataGridViewDGVColumn : DataGridViewColumn
    {

        /// <summary>
        /// Holds the last value computed by GetPreferredWidth.
        /// </summary>
        public int ThisColumnWidth = 0;

        // Template dla Gridview podrzędnego
        public DataGridView HeadTemplateGridView = null;
        public DataGridView LineTemplateGridView = null;
        /// <summary>
        /// Map event names to delegates that NewDGV attaches to each new inner grid by reflection.
        /// Names with no matching event on the template type are skipped.
        /// </summary>
        public Hashtable htHeadEvents = null;
        public Hashtable htLineEvents = null;

        /// <summary>
        /// Parallel arrays paired by index in BindDGVandBindingSources, so dataGridViewList must be
        /// at least as long as bindSourceList.
        /// </summary>
        public DataGridView[] dataGridViewList = null;
        public BindingSource[] bindSourceList = null;

        /// <summary>
        /// Set after the first binding, so later calls to BindDGVandBindingSources skip rebinding.
        /// </summary>
        public bool Initialized = false;

        /// <summary>
        /// Each of the three offsets is fixed at 0 here.
        /// </summary>
        public int childDGVOffsetBefore
        {
            get
            {
                return 0;
            }
        }

        public int childDGVOffsetAfter
        {
            get
            {
                return 0;
            }
        }

        public int childDGVOffsetLeft
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// Wraps the insertion in BeginInit/EndInit and SuspendLayout/ResumeLayout(false) so no
        /// layout pass is forced while adding. The grid starts at the origin with zero size, and
        /// BringToFront puts it above the parent grid's own painting.
        /// </summary>
        public static DataGridView getNewCellGrid(Control anchorElement, RowDescription Tag) 
        {
            DataGridView _dgv = new DataGridView();
            
            (_dgv as ISupportInitialize).BeginInit();
            anchorElement.SuspendLayout();

            _dgv.Location = new Point(0, 0);
            _dgv.Size = new Size(0, 0);
            anchorElement.Controls.Add(_dgv);
            (_dgv as ISupportInitialize).EndInit();
            anchorElement.ResumeLayout(false);
            _dgv.BringToFront();
            // The Tag is what every inner-grid handler reads to locate the parent row and level.
            _dgv.Tag = Tag;
            
            return _dgv;
        }

        /// <summary>
        /// Mirrors the bracketing of getNewCellGrid, and only detaches the grid from the parent's
        /// Controls.
        /// </summary>
        public static void removeNewCellGrid(DataGridView dgv, Control anchorElement)
        {
            (dgv as ISupportInitialize).BeginInit();
            anchorElement.SuspendLayout();
            anchorElement.Controls.Remove(dgv);
            (dgv as ISupportInitialize).EndInit();
            anchorElement.ResumeLayout(false);
        }

        public DataGridViewDGVColumn()
        {
            // New cells of this column are DataGridViewDGVCell, which the handlers rely on when
            // they cast cells of this column.
            this.CellTemplate = new DataGridViewDGVCell();
        }

        public override DataGridViewCell CellTemplate
        {
            get
            {
                return base.CellTemplate;
            }
            set
            {
                // Ensure that the cell used for the template is a DataGridViewDGVCell.
                if ((value != null) &&
                    !typeof(DataGridViewDGVCell).IsAssignableFrom(value.GetType()))
                {
                    // Rejects any cell template that is not a DataGridViewDGVCell or derived from
                    // it, because the handlers cast every cell of this column to DataGridViewDGVCell.
                    throw new InvalidCastException("Must be a DataGridViewDGVCell");
                }
                // A null value skips the type check and reaches the base setter.
                base.CellTemplate = value;
            }
        }



        // Zwraca preferowana dla tej kolumny szerokosc 
        // Obliczna na podstawie szeorkosci kolumn w poszczgólnych podtabelach => maksymalna szerokość!
        public override int GetPreferredWidth(DataGridViewAutoSizeColumnMode autoSizeColumnMode, bool fixedHeight)
        {
            // Both arguments are ignored. The result is the largest sum of visible inner column
            // widths over all rows; for example, inner grids with visible widths 50+70 and 100
            // give 120. Rows without an inner grid add nothing, and no rows gives 0.
            int _retWidth = 0;

            int _col_idx = DataGridView.Columns.IndexOf(this);

            foreach (DataGridViewRow _r in this.DataGridView.Rows)
            {
                // Assumes every cell in this column is a DataGridViewDGVCell.
                DataGridViewDGVCell _cell = _r.Cells[_col_idx] as DataGridViewDGVCell;
                DataGridView _iDgv = _cell.InnerDataGridView;

                if (_iDgv != null)
                {
                    // Sumuje szerokości widocznych kolumn
                    int _rw = 0;
                    foreach (DataGridViewColumn _c in _iDgv.Columns)
                    {
                        if (_c.Visible) _rw += _c.Width;
                    }

                    _retWidth = Math.Max(_retWidth, _rw);
                }
            }

            // Records the width as a side effect before returning it.
            ThisColumnWidth = _retWidth;
            return _retWidth;
        }

        /// <summary>
        /// Drops only the template and event references; the grid and binding source arrays are
        /// kept.
        /// </summary>
        public void Clear()
        {
            HeadTemplateGridView = null;
            LineTemplateGridView = null;
            htHeadEvents = null;
            htLineEvents = null;
        }

        protected override void Dispose(bool disposing)
        {
            Clear();
            base.Dispose(disposing);
        }

        public void BindDGVandBindingSources()
        {
            if (!this.Initialized)
            {
                for (int i = 0; i < this.bindSourceList.Length; i++)
                {
                    // Pairs each grid with the binding source at the same index.
                    this.dataGridViewList[i].DataSource = this.bindSourceList[i];
                }
            }
            this.Initialized = true;
        }
        
        #region Creating Sub DataGridView

        /// <summary>
        /// The template parameters shadow the fields of the same name and are not stored on the
        /// column, but the two event tables are. The handlers later read the template fields, not
        /// these arguments.
        /// </summary>
        public DataGridView NewDGV(int level, int RowIndex, DataGridView HeadTemplateGridView, DataGridView LineTemplateGridView, Hashtable htHeadEvents, Hashtable htLineEvents)
        {
            this.htHeadEvents = htHeadEvents;
            this.htLineEvents = htLineEvents;

            // The parent grid is the container, so the inner grid is laid over the parent's cells.
            Control _anchorElement = this.DataGridView;
            DataGridView _dgv = getNewCellGrid(_anchorElement, new RowDescription(RowIndex, level));

            _dgv.RowHeadersVisible = false;

            _dgv.SelectionMode = DataGridViewSelectionMode.CellSelect;

            #region Creating a columns of inner DGV for Level 1
            
            _dgv.AllowUserToResizeRows = false;
            _dgv.ScrollBars = ScrollBars.None;
            // With no row headers, scroll bars or border, a level-1 grid blends into its cell.
            // Level 2 turns the vertical bar back on.
            _dgv.BorderStyle = BorderStyle.None;
            
            if (level == 1 && HeadTemplateGridView != null)
            {
                _dgv.Name = HeadTemplateGridView.Name;
                _dgv.EnableHeadersVisualStyles = HeadTemplateGridView.EnableHeadersVisualStyles;
                // Styles and the row template are cloned so changes on one inner grid do not alter
                // the template. The context menu is shared by reference.
                _dgv.DefaultCellStyle = HeadTemplateGridView.DefaultCellStyle.Clone();
                _dgv.RowsDefaultCellStyle = HeadTemplateGridView.RowsDefaultCellStyle.Clone();
                _dgv.ColumnHeadersDefaultCellStyle = HeadTemplateGridView.ColumnHeadersDefaultCellStyle.Clone();
                _dgv.RowTemplate = HeadTemplateGridView.RowTemplate.Clone() as DataGridViewRow;
                _dgv.ColumnHeadersHeight = HeadTemplateGridView.ColumnHeadersHeight;
                _dgv.ContextMenuStrip = HeadTemplateGridView.ContextMenuStrip;

                _dgv.AutoGenerateColumns = false;
                _dgv.AllowUserToResizeRows = false;
                _dgv.AllowUserToResizeColumns = true;

                _dgv.Columns.Clear();
                foreach (DataGridViewColumn _c in HeadTemplateGridView.Columns)
                {
                    DataGridViewColumn _newC = _c.Clone() as DataGridViewColumn;
                    // Each cloned column takes the template's display order, keeping column Index
                    // aligned across grids for the propagation handlers.
                    _newC.DisplayIndex = _c.DisplayIndex;
                    _dgv.Columns.Add(_newC);
                }

                Type dgvHeadType = HeadTemplateGridView.GetType();

                foreach (String eventName in this.htHeadEvents.Keys)
                {
                    // Events are looked up on the template's runtime type and attached to the new
                    // grid. Each delegate must match the event's handler type.
                    EventInfo ei = dgvHeadType.GetEvent(eventName);
                    if (ei != null)
                    {
                        ei.AddEventHandler(_dgv, this.htHeadEvents[eventName] as Delegate);
                    }
                }
            }

            // With any other level, or a null template, the grid keeps no configured columns.
            if (level == 2 && LineTemplateGridView != null)
            {
                _dgv.Name = LineTemplateGridView.Name;
                _dgv.EnableHeadersVisualStyles = LineTemplateGridView.EnableHeadersVisualStyles;
                _dgv.DefaultCellStyle = LineTemplateGridView.DefaultCellStyle.Clone();
                _dgv.RowsDefaultCellStyle = LineTemplateGridView.RowsDefaultCellStyle.Clone();
                _dgv.ColumnHeadersDefaultCellStyle = LineTemplateGridView.ColumnHeadersDefaultCellStyle.Clone();
                _dgv.RowTemplate = LineTemplateGridView.RowTemplate.Clone() as DataGridViewRow;
                _dgv.ColumnHeadersHeight = LineTemplateGridView.ColumnHeadersHeight;
                _dgv.ContextMenuStrip = LineTemplateGridView.ContextMenuStrip;

                _dgv.AutoGenerateColumns = false;
                _dgv.AllowUserToResizeRows = false;
                _dgv.AllowUserToResizeColumns = false;
                _dgv.ScrollBars = ScrollBars.Vertical;

                _dgv.Columns.Clear();
                foreach (DataGridViewColumn _c in LineTemplateGridView.Columns)
                {
                    DataGridViewColumn _newC = _c.Clone() as DataGridViewColumn;
                    _newC.DisplayIndex = _c.DisplayIndex;
                    _dgv.Columns.Add(_newC);
                }

                Type dgvLineType = LineTemplateGridView.GetType();

                foreach(String eventName in this.htLineEvents.Keys)
                {
                    EventInfo ei = dgvLineType.GetEvent(eventName);
                    if (ei != null)
                    {
                        ei.AddEventHandler(_dgv, this.htLineEvents[eventName] as Delegate);
                    }
                }

            }

            foreach (DataGridViewColumn _c in _dgv.Columns)
            {
                 // Sorting is turned off on every column, so inner rows keep their bound order.
                 _c.SortMode = DataGridViewColumnSortMode.NotSortable;                
            }

            // Slot 0, or slot 1 at level 2, is the header-bearing grid: only it shows headers,
            // lets the user resize and reorder, and listens for changes to propagate.
            if (RowIndex == 0 || (RowIndex == 1 && level == 2))
            {
                _dgv.ColumnHeadersVisible = true;
                _dgv.AllowUserToResizeColumns = true;
                _dgv.AllowUserToOrderColumns = true;

                _dgv.ColumnWidthChanged += new DataGridViewColumnEventHandler(_dgv_ColumnWidthChanged);
                _dgv.ColumnDisplayIndexChanged += new DataGridViewColumnEventHandler(_dgv_ColumnDisplayIndexChanged);
            }
            else
            {
                _dgv.ColumnHeadersVisible = false;
                _dgv.AllowUserToResizeColumns = false;
                _dgv.AllowUserToOrderColumns = false;
            }

            #endregion


            #region Events of inner Datagridview

            // Every inner grid, headed or not, gets the hide and redraw handlers.
            _dgv.CellEndEdit += new DataGridViewCellEventHandler(_dgv_CellEndEdit);
            _dgv.SelectionChanged += new EventHandler(_dgv_SelectionChanged);
            _dgv.VisibleChanged += new EventHandler(_dgv_VisibleChanged);
            _dgv.MouseLeave += new EventHandler(_dgv_MouseLeave);
            #endregion

            return _dgv;
        }
        private void _dgv_MouseLeave(object sender, EventArgs e)
        {
            DataGridView _dgv = sender as DataGridView;

            // Keeps the grid visible while a cell is being edited, so leaving with the mouse does
            // not drop the editor. Hiding raises VisibleChanged, which redraws the cell.
            if (!_dgv.IsCurrentCellInEditMode)
            {
                _dgv.Visible = false;
            }
        }
        private void _dgv_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            DataGridView _dgv = (DataGridView)sender;
            // Hiding after each edit triggers _dgv_VisibleChanged, which repaints the cell bitmap
            // with the edited value.
            _dgv.Visible = false;
        }
        /// <summary>
        /// Converts a row index that counts level-2 grids as their own slots into an index in the
        /// parent's Rows. A collapsed level-1 row uses two slots; every other row uses one. The value
        /// -1 means the index landed on the hidden slot of a collapsed row or matched nothing.
        /// </summary>
        private int getVisibleRowIndexByAllRowsIndex(int allRowsIndex)    
        {
            int _idx = -1;
            int _allRowsIdx = -1;

            foreach (DataGridViewRow _r in this.DataGridView.Rows)
            {
                _allRowsIdx++; // +Level2 rows
                _idx++;

                TreeGridNode _n = _r as TreeGridNode;
                // Every parent row is assumed to be a TreeGridNode.
                if (_n.Level == 1)
                {
                    if (!_n.IsExpanded)
                    {
                        _allRowsIdx++;  // && Level2 rows
                        // Example: rows are a collapsed level-1 row, an expanded level-1 row, then
                        // a level-2 row. The first row uses slots 0 and 1, so slot 2 maps to index
                        // 1 and slot 1 gives -1.
                        if (_allRowsIdx == allRowsIndex)
                        {
                            return -1;
                        }
                        continue;
                    }
                }

                // After the break, the two counters correspond, so the final check returns _idx.
                if (_allRowsIdx == allRowsIndex) break;
            }

            return (_allRowsIdx == allRowsIndex ? _idx : -1);
        }

        #region Methods

        // Clears the selection of inner DGVs in other rows.
        private void _dgv_SelectionChanged(object sender, EventArgs e)
        {
            DataGridView _dgv = sender as DataGridView;
            // With _idx equal to -1, no row is skipped below.
            int _idx = getVisibleRowIndexByAllRowsIndex((_dgv.Tag as RowDescription).rowIndex);

            // Clearing another grid raises its SelectionChanged, but that grid then has no
            // selected cells, so the clearing does not cascade.
            if (_dgv.SelectedCells.Count > 0 && this.DataGridView != null)
            {
                foreach (DataGridViewRow _r in this.DataGridView.Rows)
                {
                    if (_r.Index != _idx)
                    {
                        DataGridViewDGVCell _cell = _r.Cells[this.Index] as DataGridViewDGVCell;
                        DataGridView _iDgv = _cell.InnerDataGridView;

                        if (_iDgv != null && _iDgv.SelectedCells.Count > 0)
                        {
                            _iDgv.ClearSelection();
                            continue;
                        }
                    }
                }
            }
        }

        // For each cell which contain innerDataGridView apply the new column order and redraw image
        private void _dgv_ColumnDisplayIndexChanged(object sender, DataGridViewColumnEventArgs e)
        {
            DataGridView _dgv = sender as DataGridView;
            int _level = (_dgv.Tag as RowDescription).level;
            int _idx = getVisibleRowIndexByAllRowsIndex((_dgv.Tag as RowDescription).rowIndex);

            foreach (DataGridViewRow _r in this.DataGridView.Rows)
            {
                // Cell 0 of each parent row holds the tree level, used to pick rows whose inner
                // grids share the sender's template.
                TreeGridCell _c = _r.Cells[0] as TreeGridCell;
                if (_c.Level == _level)
                {
                    DataGridViewDGVCell _cell = _r.Cells[this.Index] as DataGridViewDGVCell;
                    DataGridView _iDgv = _cell.InnerDataGridView;
                    if (_iDgv == null) continue;

                    (_iDgv.Columns[e.Column.Index]).DisplayIndex = e.Column.DisplayIndex;

                    _cell.RedrawToInnerBitmap();
                }
            }

            // Only the header grid writes the new order back to the template by column Name, so
            // grids created later start with it.
            if (_level == 1 && _idx == 0)
            {
                DataGridView _headDgv = this.HeadTemplateGridView;
                if (_headDgv != null)
                {
                    _headDgv.Columns[e.Column.Name].DisplayIndex = e.Column.DisplayIndex;
                }

            }
            else if (_level == 2 && _idx == 1)
            {
                DataGridView _lineDgv = this.LineTemplateGridView;
                if (_lineDgv != null)
                {
                    _lineDgv.Columns[e.Column.Name].DisplayIndex = e.Column.DisplayIndex;
                }

            }

            this.DataGridView.Refresh();
        }

        // For each cell which contain innerDataGridView redraw image increasing width of inner DGV
        public void _dgv_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            try
            {

                DataGridView _dgv = sender as DataGridView;
                int _level = (_dgv.Tag as RowDescription).level;
                int _idx = getVisibleRowIndexByAllRowsIndex((_dgv.Tag as RowDescription).rowIndex);

                foreach (DataGridViewRow _r in this.DataGridView.Rows)
                {
                    TreeGridCell _c = _r.Cells[0] as TreeGridCell;
                    if (_c.Level == _level)
                    {
                        DataGridViewDGVCell _cell = _r.Cells[this.Index] as DataGridViewDGVCell;
                        DataGridView _iDgv = _cell.InnerDataGridView;
                        if (_iDgv == null) continue;

                        (_iDgv.Columns[e.Column.Index]).Width = e.Column.Width;

                        _cell.RedrawToInnerBitmap();
                    }
                }

                #region Dopasowanie szerokości kolumny do szerokości kolumn w iDGV (w podtabelach)

                TreeGridView tgv = this.DataGridView as TreeGridView;
                // The parent column is resized to the widest inner grid after inner widths change.
                int _w = tgv.Columns[tgv.DGVColumnIdx].GetPreferredWidth(DataGridViewAutoSizeColumnMode.AllCells, true);
                tgv.Columns[tgv.DGVColumnIdx].Width = _w;
                this.DataGridView.Refresh();

                #endregion


                #region Synchronizacja template'ów pozostałych kolumn w podtabelach

                // Actualize template in head dgv
                if (_level == 1 && _idx == 0)
                {
                    DataGridView _headDgv = this.HeadTemplateGridView;
                    if (_headDgv != null)
                    {
                        // Updates the head template by column Name, so grids created later use the
                        // new width.
                        _headDgv.Columns[e.Column.Name].Width = e.Column.Width;
                    }

                }
                    // Actualize template in line dgv
                else if (_level == 2 && _idx == 1)
                {
                    DataGridView _lineDgv = this.LineTemplateGridView;
                    if (_lineDgv != null)
                    {
                        _lineDgv.Columns[e.Column.Name].Width = e.Column.Width;
                    }

                }

                #endregion
            }
            catch
            {
            }
        }

        #endregion


        private void _dgv_VisibleChanged(object sender, EventArgs e)
        {
            DataGridView _dgv = sender as DataGridView;
            int _idx = getVisibleRowIndexByAllRowsIndex((_dgv.Tag as RowDescription).rowIndex);

            // Only a hide on a grid that maps to a parent row acts. A -1 index or a grid being
            // shown does nothing.
            if (_idx >= 0 && !_dgv.Visible)
            {
                DataGridViewDGVCell _cell = this.DataGridView.Rows[_idx].Cells[this.Index] as DataGridViewDGVCell;
                _dgv.ClearSelection();
                this.DataGridView.ClearSelection();
                // Clears both selections before redrawing, so the painted bitmap shows no selected
                // cells.
                _cell.RedrawToInnerBitmap();
            }
        }
        #endregion

    }
}
