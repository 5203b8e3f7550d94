/*
 * Shows a nested DataGridView inside an image cell of an outer tree grid. At rest it paints a
 * bitmap snapshot of the nested grid; when clicked it places the live grid over the cell and
 * forwards the click to it. InitDGV must run first: it takes a grid and binding source from the
 * owning DataGridViewDGVColumn's lists, binds the data, takes the snapshot and hides the grid.
 * Paint then either draws the snapshot or keeps the live grid sized to the visible part of the
 * cell, and OnMouseLeave hides the grid again.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;

namespace AdvancedDataGridView
{
    /// <summary>
    /// The cell stores no value of its own; its content is the _bitmap snapshot of _dgv.
    /// </summary>
    public class DataGridViewDGVCell : DataGridViewImageCell
    {
        /// <summary>
        /// The nested grid, shared with the owning column's dataGridViewList at externalRowIndex;
        /// null until InitDGV or the setter assigns it.
        /// </summary>
        private DataGridView _dgv;
        /// <summary>
        /// Last content rectangle computed by Paint.
        /// </summary>
        private Rectangle _bounds = new Rectangle();
        /// <summary>
        /// Snapshot of _dgv at its full size; replaced only when that size changes.
        /// </summary>
        private Bitmap _bitmap;

        /// <summary>
        /// Index into the column's grid and binding-source lists; -1 until InitDGV runs.
        /// </summary>
        public int externalRowIndex = -1;

        /// <summary>
        /// Requires the owning column to be a DataGridViewDGVColumn and index to be valid for both
        /// of its lists.
        /// </summary>
        public void InitDGV(int index, Object dataSource)
        {
            externalRowIndex = index;

            DataGridViewDGVColumn col = OwningColumn as DataGridViewDGVColumn;

            this._dgv = col.dataGridViewList[index];
            // The binding source is first emptied and reset so the grid drops the rows it showed
            // for its previous source before the new one is attached.
            col.bindSourceList[index].DataSource = null;
            col.bindSourceList[index].ResetBindings(false);
            col.bindSourceList[index].DataSource = dataSource;

            this._dgv.ClearSelection();
            // The snapshot is taken while the grid is still visible, then the grid is hidden so
            // Paint draws the bitmap.
            this.RedrawToInnerBitmap();
            this._dgv.Visible = false;
        }
        /// <summary>
        /// The setter swaps the grid without rebinding or redrawing, so the bitmap keeps showing
        /// the old grid until its size changes or RedrawToInnerBitmap is called.
        /// </summary>
        public DataGridView InnerDataGridView
        {
            get
            {
                if (_dgv != null)
                {
                    return _dgv;
                }
                return null;
            }
            set { _dgv = value; }
        }

        public DataGridViewDGVCell()
        {
        }
        /// <summary>
        /// The base image cell paints whatever this returns, so the cell always shows the current
        /// snapshot.
        /// </summary>
        protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle,
                                            TypeConverter valueTypeConverter,
                                            TypeConverter formattedValueTypeConverter,
                                            DataGridViewDataErrorContexts context)
        {
            return _bitmap;
        }
        protected override object GetValue(int rowIndex)
        {
            return base.GetValue(rowIndex);
        }
        /// <summary>
        /// Written values are discarded and success is reported, leaving the snapshot as the cell's
        /// only content.
        /// </summary>
        protected override bool SetValue(int rowIndex, object value)
        {
            return true;
        }

        /// <summary>
        /// Full unclipped size of the nested grid: visible header sizes plus every column width and
        /// row height. Example: row headers 40, columns 100 and 60, column headers 25, two rows of
        /// 22 give 200 x 69. Returns 0 x 0 with no grid.
        /// </summary>
        private Size GetDGVMaxSize()
        {
            Size size = new Size();

            if (_dgv != null)
            {
                int width = _dgv.RowHeadersVisible ? _dgv.RowHeadersWidth : 0;
                int height = _dgv.ColumnHeadersVisible ? _dgv.ColumnHeadersHeight : 0;

                foreach (DataGridViewColumn column in _dgv.Columns)
                {
                    width += column.Width;
                }
                foreach (DataGridViewRow dgvr in _dgv.Rows)
                {
                    height += dgvr.Height;
                }

                size.Width = width;
                size.Height = height;
            }

            return size;
        }

        /// <summary>
        /// False when either object is missing, which makes callers redraw.
        /// </summary>
        private bool BitmapAndDGVSizesEqual()
        {
            if (_bitmap == null)
                return false;

            if (_dgv == null)
                return false;

            return GetDGVMaxSize().Equals(_bitmap.Size);
        }

        /// <summary>
        /// A grid that measures zero in either direction leaves _bitmap null, since a Bitmap cannot
        /// have a zero dimension.
        /// </summary>
        public void RedrawToInnerBitmap()
        {
            if (_dgv != null)
            {
                // The grid is grown to its full size so that DrawToBitmap captures every row and
                // column, not only the part that fits the cell, even when the bitmap still fits.
                _dgv.Size = GetDGVMaxSize();
                // The bitmap is kept when the size is unchanged and only repainted.
                if (!BitmapAndDGVSizesEqual())
                {
                    if (_bitmap != null)
                    {
                        _bitmap.Dispose();
                        _bitmap = null;
                    }
                    if (_dgv.Size.Width > 0 && _dgv.Size.Height > 0)
                        _bitmap = new Bitmap(_dgv.Size.Width, _dgv.Size.Height);
                }
                if (_dgv.Size.Width > 0 && _dgv.Size.Height > 0 && _bitmap != null)
                    _dgv.DrawToBitmap(_bitmap, new Rectangle(0, 0, _bitmap.Width, _bitmap.Height));
            }
        }
        /// <summary>
        /// Trims the cell bounds so they stop at any visible scrollbar of the outer grid. Example:
        /// bounds Y=300, height 100, horizontal bar at Y=350 give height min(400, 350) - 300 = 50.
        /// </summary>
        private Rectangle getVisibleRectangle(Rectangle cellBounds)
        {
            Rectangle visible = new Rectangle(cellBounds.Location, cellBounds.Size);

            int visibleX = cellBounds.Right;
            int visibleY = cellBounds.Bottom;

            foreach (Control control in this.DataGridView.Controls)
            {
                if (control is HScrollBar && control.Visible == true)
                {
                    visibleY = control.Location.Y;
                }
                if (control is VScrollBar && control.Visible == true)
                {
                    visibleX = control.Location.X;
                }
            }
            visible.Width = Math.Min(visible.Right, visibleX) - visible.X;
            visible.Height = Math.Min(visible.Bottom, visibleY) - visible.Y;

            return visible;
        }

        /// <summary>
        /// Level-2 rows move the content right by childDGVOffsetLeft, and rows past index 1 also
        /// move it down by childDGVOffsetBefore.
        /// </summary>
        private Rectangle getContentVisibleRectangle(Rectangle cellBounds)
        {
            DataGridViewDGVColumn owCol = this.OwningColumn as DataGridViewDGVColumn;
            TreeGridCell owCell = (TreeGridCell)this.OwningRow.Cells[0];

            Rectangle visible = getVisibleRectangle(cellBounds);
            Rectangle hvisible = new Rectangle(visible.Location, visible.Size);

            if (owCell.Level == 2 && owCell.RowIndex == 1)
            {
                hvisible.X += owCol.childDGVOffsetLeft;
            }
            else if (owCell.Level == 2 && owCell.RowIndex > 1)
            {
                hvisible.X += owCol.childDGVOffsetLeft;
                hvisible.Y += owCol.childDGVOffsetBefore;
            }

            // The shifted rectangle is clipped back to the visible area, so a shift shrinks it.
            // Example: visible X=10, width 200, offset 20 give X=30, width 180.
            hvisible.Intersect(visible);
            return hvisible;
        }

        protected override void Paint(Graphics g, Rectangle clipBounds, Rectangle cellBounds, int rowIndex,
                                        DataGridViewElementStates elementState, object value,
                                        object formattedValue, string errorText,
                                        DataGridViewCellStyle cellStyle,
                                        DataGridViewAdvancedBorderStyle advancedBorderStyle,
                                        DataGridViewPaintParts paintParts)
        {
            TreeGridView treeGridView = this.DataGridView as TreeGridView;
            // Nothing is drawn until the outer TreeGridView reports it is initialized.
            if(treeGridView.initialized == false)
                return;

            Rectangle visible = getContentVisibleRectangle(cellBounds);

            // Three states: no nested grid gets the default image-cell paint, a hidden grid gets
            // its snapshot, and a shown grid is resized on every repaint to the part of the cell
            // left visible.
            if (this._dgv == null)
            {
                base.Paint(g, clipBounds, cellBounds, rowIndex, elementState, value,
                    formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
            }
            else if (this._dgv.Visible == false)
            {
                //如果尺寸变化
                if (!BitmapAndDGVSizesEqual())
                {
                    RedrawToInnerBitmap();
                }

                // The base image cell paints the snapshot bitmap, which the redraw above may have
                // replaced since the formatted value was read.
                base.Paint(g, clipBounds, cellBounds, rowIndex, elementState, value,
                    _bitmap, errorText, cellStyle, advancedBorderStyle, paintParts);
            }
            else
            {
                _dgv.Size = visible.Size;
                _dgv.Location = visible.Location;
                _dgv.Visible = true;
                _dgv.BringToFront();
                _dgv.Focus();
            }

            _bounds = visible;
        }

        //控制子DataGridView的Visible
        private void showOrHideDataGrid(bool show, int rowIndex)
        {
            if (_dgv != null)
            {
                int widthX = 0;
                int heiY = 0;

                foreach (Control control in this.DataGridView.Controls)
                {
                    if (control is HScrollBar && control.Visible == true)
                    {
                        widthX = ((HScrollBar)control).Value;
                    }
                    if (control is VScrollBar && control.Visible == true)
                    {
                        heiY = ((VScrollBar)control).Value;
                    }
                }

                Rectangle visible = new Rectangle(_bounds.Location, _bounds.Size);

                #region 精准定位
                Point location = new Point(visible.Location.X,
                                            visible.Location.Y);
                location.X += widthX;
                location.Y += heiY;

                _dgv.Location = location;
                _dgv.Size = visible.Size;
                _dgv.Visible = show;
                if (show)
                {
                    _dgv.Focus();
                    _dgv.BringToFront();
                }
                #endregion
            }
        }

        /// <summary>
        /// The pointer position is read in screen coordinates so the same point can be mapped into
        /// both the outer and the nested grid.
        /// </summary>
        protected override void OnMouseDown(DataGridViewCellMouseEventArgs e)
        {
            Point pt = Control.MousePosition;
            // The outer grid's current cell is set by hit-testing, so it is null when the point is
            // over no cell.
            this.DataGridView.CurrentCell = getCellAtPoint(this.DataGridView, this.DataGridView.PointToClient(pt));
            // The live grid is positioned before the point is mapped into it, so the nested hit
            // test uses its new location.
            showDGV();
            base.OnMouseDown(e);
            // A cell whose nested grid was never set up has nothing to pass the click to.
            if (this._dgv == null)
                return;

            Point pt2 = this._dgv.PointToClient(pt);
            DataGridViewCell cell = getCellAtPoint(this._dgv, pt2);
            if (cell != null)
            {
                this._dgv.CurrentCell = cell;
                //右键点击会出现ContextMenuStrip
                if ((e.Button & MouseButtons.Right) == MouseButtons.Right
                    && this._dgv.ContextMenuStrip != null)
                {
                    this._dgv.ContextMenuStrip.Show(Control.MousePosition);
                }

                // Column 0 of the owning row holds the tree cell whose level chooses the handler
                // table: htHeadEvents for level 1, htLineEvents for level 2; other levels forward
                // nothing.
                TreeGridCell hdCell = (TreeGridCell)this.OwningRow.Cells[0];
                if(hdCell.Level == 1)
                {
                    DataGridViewDGVColumn ownedCol = this.OwningColumn as DataGridViewDGVColumn;
                    Type dgvType = ownedCol.HeadTemplateGridView.GetType();
                    // The plain mouse arguments keep the outer cell's coordinates, while the cell
                    // arguments below use the point mapped into the nested grid.
                    MouseEventArgs mEventArg = new MouseEventArgs(e.Button, e.Clicks, e.X, e.Y, e.Delta);
                    if (ownedCol.htHeadEvents.ContainsKey("MouseDown") == true)
                    {
                        MouseEventHandler mEventHandler
                            = ownedCol.htHeadEvents["MouseDown"] as MouseEventHandler;
                        mEventHandler(_dgv, mEventArg);
                    }
                    if (ownedCol.htHeadEvents.ContainsKey("CellMouseDown") == true)
                    {
                        DataGridViewCellMouseEventHandler cmEventHandler
                            = ownedCol.htHeadEvents["CellMouseDown"] as DataGridViewCellMouseEventHandler;
                        DataGridViewCellMouseEventArgs cmEventHArg =
                            new DataGridViewCellMouseEventArgs(cell.ColumnIndex, cell.RowIndex, pt2.X, pt2.Y, mEventArg);
                        cmEventHandler(_dgv, cmEventHArg);
                    }
                }

                if(hdCell.Level == 2)
                {
                    DataGridViewDGVColumn ownedCol = this.OwningColumn as DataGridViewDGVColumn;
                    Type dgvType = ownedCol.LineTemplateGridView.GetType();
                    MouseEventArgs mEventArg = new MouseEventArgs(e.Button, e.Clicks, e.X, e.Y, e.Delta);

                    if (ownedCol.htLineEvents.ContainsKey("MouseDown") == true)
                    {
                        MouseEventHandler mEventHandler
                            = ownedCol.htLineEvents["MouseDown"] as MouseEventHandler;
                        mEventHandler(_dgv, mEventArg);
                    }
                    if (ownedCol.htLineEvents.ContainsKey("CellMouseDown") == true)
                    {
                        DataGridViewCellMouseEventHandler cmEventHandler
                            = ownedCol.htLineEvents["CellMouseDown"] as DataGridViewCellMouseEventHandler;
                        DataGridViewCellMouseEventArgs cmEventHArg =
                            new DataGridViewCellMouseEventArgs(cell.ColumnIndex, cell.RowIndex, pt2.X, pt2.Y, mEventArg);
                        cmEventHandler(_dgv, cmEventHArg);
                    }
                }
            }
        }

        /// <summary>
        /// Puts the live grid exactly over the cell's display rectangle; unlike Paint it does not
        /// stop at scrollbars.
        /// </summary>
        public void showDGV()
        {
            if (_dgv != null)
            {
                Rectangle visible = DataGridView.GetCellDisplayRectangle(this.ColumnIndex, this.RowIndex, true);
                TreeGridCell hCell = (TreeGridCell)this.OwningRow.Cells[0];

                _dgv.BorderStyle = BorderStyle.None;

                // Rows other than level 1 are indented by childDGVOffsetLeft and narrowed by the
                // same amount so the right edge stays put.
                if (hCell.Level != 1)
                {
                    int hdgvOffsetX = (this.OwningColumn as DataGridViewDGVColumn).childDGVOffsetLeft;

                    visible.X += hdgvOffsetX;
                    visible.Width -= hdgvOffsetX;
                }
                // When the first scrolled column is partly scrolled out, the grid moves left and
                // widens by the hidden part so it lines up with the column's true start. Example:
                // hidden 30, X=0, width 70 become X=-30, width 100.
                visible.X -= this.DataGridView.FirstDisplayedScrollingColumnHiddenWidth;
                visible.Width += this.DataGridView.FirstDisplayedScrollingColumnHiddenWidth;

                _dgv.Location = visible.Location;
                _dgv.Size = visible.Size;
                _dgv.Visible = true;
                _dgv.BringToFront();
            }
        }

        /// <summary>
        /// Linear scan of the rows, then of the cells in the row whose display rectangle holds the
        /// point, which is in dgv client coordinates. Returns null over headers or empty space.
        /// </summary>
        public DataGridViewCell getCellAtPoint(DataGridView dgv, Point pt)
        {
            DataGridViewCell ret = null;

            foreach (DataGridViewRow row in dgv.Rows)
            {
                Rectangle rectangle = dgv.GetRowDisplayRectangle(row.Index, true);

                if (rectangle.Contains(pt))
                {
                    foreach (DataGridViewCell dvc in row.Cells)
                    {
                        if (dgv.GetCellDisplayRectangle(dvc.ColumnIndex, dvc.RowIndex, true).Contains(pt))
                        {
                            ret = dvc;
                            return ret;
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// The leave event also fires when the pointer moves onto the nested grid lying over the
        /// cell, so the cell's screen rectangle is checked first.
        /// </summary>
        protected override void OnMouseLeave(int rowIndex)
        {
            if (this.DataGridView == null) return;

            //鼠标需要处于真正离开的状态
            //不止是CellSpace

            Point mp = Control.MousePosition;

            // The cell's display rectangle is in client coordinates; adding the grid's screen
            // origin makes it comparable to Control.MousePosition.
            Rectangle cellR = this.DataGridView.GetCellDisplayRectangle(this.ColumnIndex, this.RowIndex, true);
            Point dgvP = this.DataGridView.PointToScreen(new Point(0, 0));
            cellR.X += dgvP.X; cellR.Y += dgvP.Y;

            if (cellR.Contains(mp))
                return;

            // A grid that is editing a cell stays visible so the edit is not cut off.
            if (_dgv != null && this._dgv.IsCurrentCellInEditMode == false)
            {
                if (this._dgv.SelectedCells != null)
                {
                    this._dgv.ClearSelection();
                }
                this._dgv.Visible = false;
            }

            base.OnMouseLeave(rowIndex);
        }
    }
}
