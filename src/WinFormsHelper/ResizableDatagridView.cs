/*
 * Adds in-grid copy and paste of cell blocks or whole rows to a DataGridView, plus widening of one
 * column to fit its longest text. Copy, from Ctrl+C or the context menu, records each selected
 * cell's coordinates and own background in ClipCells and paints it LightYellow. Paste, from Ctrl+V
 * or the menu, checks CheckPasteConstraints, then PasteCells calls GetDiffrenceColumn to set
 * colDif and rowdif, CheckNumber to test the fit, and then writes values or raises CopyRowEvent.
 * Background colour also acts as state: cells coloured anything other than the window colour or
 * LightYellow can be neither copied nor pasted into. Paste failures travel as
 * DataGridCopyPasteException and are shown through ShowError.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

namespace WinFormsHelper
{
    /// <summary>
    /// The grid keeps its clipboard in ClipCells, not the system clipboard, so copies work only
    /// within this one grid instance.
    /// </summary>
    public class ResizableDatagridView : DataGridView
    {
        #region Properties
        /// <summary>
        /// When false, GetMaxTextWidth returns -1 and ResizeColumn changes nothing.
        /// </summary>
        private bool _allowToResize;
        public bool AllowToResize
        {
            get { return _allowToResize; }
            set
            {
                _allowToResize = value;
            }
        }
        /// <summary>
        /// Defaults to true, so ClipCells and its highlight survive a cell paste and the same block
        /// can be pasted again; false clears both after one paste.
        /// </summary>
        private bool _multiPasteCells = true;
        /// <summary>
        /// When the copied rows run past the last grid row, CheckNumber offers to add rows through
        /// the BindingSource instead of throwing.
        /// </summary>
        private bool _allowToAddRowsOnPaste;
        public bool AllowToAddRowsOnPaste
        {
            get { return _allowToAddRowsOnPaste; }
            set { _allowToAddRowsOnPaste = value; }
        }

        public bool MultiPasteCells
        {
            get { return _multiPasteCells; }
            set { _multiPasteCells = value; }
        }
        /// <summary>
        /// When false, a row paste selects the pasted rows, restores the source colours and empties
        /// the clipboard.
        /// </summary>
        private bool _multiPasteRows;
        public bool MultiPasteRows
        {
            get { return _multiPasteRows; }
            set { _multiPasteRows = value; }
        }

        /// <summary>
        /// Checked only against the current cell's column, and only for a cell paste, in
        /// CheckPasteConstraints.
        /// </summary>
        private List<int> _blockedColumns;
        public List<int> BlockedColumns
        {
            get { return _blockedColumns; }
            set { _blockedColumns = value; }
        }
        /// <summary>
        /// Left null until AddBlockedCell first runs; PasteCells skips listed target cells, and a
        /// single-cell selection on one disables paste.
        /// </summary>
        private List<CellCords> _blockedCells;
        public List<CellCords> BlockedCells
        {
            get { return _blockedCells; }
            set { _blockedCells = value; }
        }
        /// <summary>
        /// Raised instead of a direct assignment for one bound type and property pair; PasteCells
        /// calls it directly, so it needs a subscriber whenever that pair is pasted.
        /// </summary>
        public event SpecialFieldCopyDelegate CopyList;
        /// <summary>
        /// Raised once for each run of clipboard entries with the same row; the grid copies no
        /// values in a row paste and leaves that to the subscriber.
        /// </summary>
        public event CopyRowDelegate CopyRowEvent;

        /// <summary>
        /// colDif and rowdif are written by GetDiffrenceColumn as the target top-left minus the
        /// source top-left, and PasteCells adds them to every clipboard coordinate.
        /// </summary>
        public int colDif;
        public int rowdif;

        private int _pageSize = 200;
        public int PageSize
        {
            get { return _pageSize; }
            set { _pageSize = value; }
        }

        private int _currentIndex = 1;
        public int CurrentIndex
        {
            get { return _currentIndex; }
            set { _currentIndex = value; }
        }

        private string _filePath;
        public string FilePath
        {
            get { return _filePath; }
            set { _filePath = value; }
        }

        private int _rowsNumber;
        public int RowsNumber
        {
            get { return _rowsNumber; }
            set { _rowsNumber = value; }
        }

        private string _nazwaZadania;
        public string NazwaZadania
        {
            get { return _nazwaZadania; }
            set { _nazwaZadania = value; }
        }
        /// <summary>
        /// ResizeColumn uses this value when called with column -1; with the initial -10 no column
        /// matches, and the catch leaves every width as it was.
        /// </summary>
        private int _resizableColumnIndex = -10;
        /// <summary>
        /// TYLKO KOLUMNA O TYM NUMERZE BEDZIE MIALA MOZLIWOSC ROZSZERZANIA
        /// </summary>
        public int ResizableColumnIndex
        {
            get { return _resizableColumnIndex; }
            set { _resizableColumnIndex = value; }
        }
        private int _startWidth;
        /// <summary>
        /// SZEROKOSC TABELI
        /// </summary>
        public int StartWidth
        {
            get { return _startWidth; }
            set { _startWidth = value; }
        }

        /// <summary>
        /// Copy sets this from whether whole rows were selected; Paste requires the target
        /// selection to be of the same kind.
        /// </summary>
        private bool _rowCopy;
        public bool RowCopy
        {
            get { return _rowCopy; }
            set { _rowCopy = value; }
        }

        private string _errorMessage;

        public string ErrorMessage
        {
            get { return _errorMessage; }
            set { _errorMessage = value; }
        }
        /// <summary>
        /// SCHOWEK
        /// </summary>
        private List<CellCords> _clipboardCells;
        /// <summary>
        /// SCHOWEK
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public List<CellCords> ClipCells
        {
            // Null after a rejected copy and empty before any copy. Each entry keeps the cell's
            // own Style.BackColor so ResetColor can restore it.
            get { return _clipboardCells; }
            set { _clipboardCells = value; }
        }
        #endregion properties

        /// <summary>
        /// Builds the context menu, creates the BlockedColumns and ClipCells lists and hooks the
        /// mouse handlers.
        /// </summary>
        public ResizableDatagridView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The base runs first, so KeyUp subscribers see the key before the copy or paste.
        /// Comparing Modifiers for equality means only plain Ctrl counts, not Ctrl with Shift or
        /// Alt.
        /// </summary>
        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            if (e.Modifiers == Keys.Control && e.KeyCode == Keys.C)
            {
                Copy();
            }
            if (e.KeyCode == Keys.V && e.Modifiers == Keys.Control)
            {
                Paste();
            }
        }

        #region CustomConext
        /// <summary>
        /// Shown by ShowMenu on a right mouse-up; its Paste item is enabled only when
        /// CheckPasteConstraints passes.
        /// </summary>
        ContextMenuStrip contextMenu;
        private IContainer components;
        private ToolStripMenuItem miPaste;
        private ToolStripMenuItem miCopy;
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.contextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.miPaste = new System.Windows.Forms.ToolStripMenuItem();
            this.miCopy = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenu.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // contextMenu
            // 
            this.contextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miCopy,
            this.miPaste});
            this.contextMenu.Name = "contextMenu";
            this.contextMenu.Size = new System.Drawing.Size(104, 26);
            // 
            // miPaste
            // 
            this.miPaste.Name = "miPaste";
            this.miPaste.Size = new System.Drawing.Size(103, 22);
            this.miPaste.Text = "Wklej";
            this.miPaste.Click += new System.EventHandler(this.miPaste_Click);
            // 
            // miCopy
            // 
            this.miCopy.Name = "miCopy";
            this.miCopy.Size = new System.Drawing.Size(108, 22);
            this.miCopy.Text = "Kopiuj";
            this.miCopy.Click += new System.EventHandler(this.miCopy_Click);
            this.BlockedColumns = new List<int>();

            this.ClipCells = new List<CellCords>();
            this.CellMouseDown += new DataGridViewCellMouseEventHandler(ResizableDatagridView_CellMouseDown);
            this.MouseUp += new MouseEventHandler(ResizableDatagridView_MouseUp);

            this.contextMenu.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

        }
        /// <summary>
        /// Adding a cell twice has no effect, because CheckCells finds the existing entry first.
        /// </summary>
        public void AddBlockedCell(int rowIndex, int cellIndex)
        {
            if (this.BlockedCells == null)
            {
                this.BlockedCells = new List<CellCords>();
            }
            if (!this.CheckCells(rowIndex, cellIndex))
            {
                CellCords cell = new CellCords(rowIndex, cellIndex);
                this.BlockedCells.Add(cell);
            }
        }
        #endregion
        #region Copy&Paste Rows, Columns, Cells
        /// <summary>
        /// WKLEJ KOMORKI
        /// </summary>
        private void PasteCells()
        {
            try
            {
                // Offsets come first and the fit check second; CheckNumber may add rows, throw, or
                // return false when the user declines to add rows.
                GetDiffrenceColumn();
                if (CheckNumber())
                {
                    if (RowCopy)
                    {
                        // Only consecutive entries with the same row are merged. For example,
                        // clipboard rows 3, 3, 4 with rowdif 5 raise events for 3 to 8 and for 4
                        // to 9.
                        int element = -1;
                        foreach (CellCords c in ClipCells)
                        {
                            if (c.rowIndex != element)
                            {
                                element = c.rowIndex;
                                int insertRow = element + rowdif;
                                CopyRowEventAgrs arg = new CopyRowEventAgrs();
                                arg.NewRowIndex = insertRow;
                                arg.OldRowIndex = element;
                                if (CopyRowEvent != null)
                                {
                                    this.CopyRowEvent(arg);
                                }
                            }
                        }

                    }
                    else
                    {
                        foreach (CellCords c in ClipCells)
                        {
                            // Each source cell maps to a target by the offsets; for example,
                            // source row 2, column 1 with rowdif 4 and colDif 3 lands on row 6,
                            // column 4.
                            DataGridViewCell cl = this.Rows[c.rowIndex].Cells[c.columnIndex];
                            try { 
                                // An out-of-range target, or any other failure in this block,
                                // becomes a DataGridCopyPasteException. The outer catch shows it,
                                // which stops the remaining cells and skips the selection reset.
                                DataGridViewCell cl2 = this.Rows[cl.RowIndex + rowdif].Cells[cl.ColumnIndex + colDif];

                                /********SIIEMA TO JEST BARDZO WAZNE BO JEST TO W STANIE OBSLUZYC POLA KTORE NIE JEST TYLKO LUZNYM STRINGIEM W BD ***********/
                                BindingSource bind1 = (BindingSource)DataSource;
                                // The bound item's ToString() serves as the object name, which for
                                // a type without an override is its full type name.
                                var obj = this.Rows[cl2.RowIndex].DataBoundItem;
                                string oName = obj.ToString();
                                // The property name comes from the target column.
                                string propName = this.Rows[cl2.RowIndex].Cells[cl2.ColumnIndex].OwningColumn.DataPropertyName.ToString();
                                // Only this name and property pair is handed to CopyList; every
                                // other cell is assigned directly.
                                if (oName == "GWOPObj.CZestawienieDokumentowPozycja" && propName == "DATA_ZAPLATY_TEKST")
                                {
                                    SpecialFieldCopyArgs arg = new SpecialFieldCopyArgs();
                                    arg.ObjectName = oName;
                                    arg.PropertyName = propName;
                                    arg.ColumnIndex = cl.ColumnIndex;
                                    arg.ColumnIndexNew = cl2.ColumnIndex;
                                    arg.RowIndex = cl.RowIndex;
                                    arg.RowIndexNew = cl2.RowIndex;
                                    CopyList(arg);
                                }
                                else
                                {
                                    try
                                    {
                                        // Blocked targets are skipped silently and the loop moves
                                        // to the next cell.
                                        if (!CheckCells(cl2.RowIndex, cl2.ColumnIndex))
                                        {
                                            
                                                cl2.Value = cl.Value;
                                                
                                        }
                                    }
                                    catch
                                    {

                                        // A failed assignment, such as a value of the wrong type,
                                        // shows this message and the loop goes on with the next
                                        // cell.
                                        System.Windows.Forms.MessageBox.Show( "Nie udało się przypisać wartości. Sprawdz czy format jest prawidłowy.","",MessageBoxButtons.OK,MessageBoxIcon.Error );
                                    }

                                }
                                // The target is marked selected even when it was skipped or sent
                                // to CopyList, so the pasted area ends up selected as a whole.
                                cl2.Selected = true;
                            }
                            catch
                            {
                                throw new DataGridCopyPasteException("Operacja zakończyła się niepowodzeniem");
                            }
                        }
                    }
                    
                    #region resetZaznaczenia
                    // Clears selection and the yellow highlight, selects every target row and
                    // empties the clipboard; for a cell paste only the MultiPasteCells branch
                    // below applies.
                    if (!MultiPasteRows && RowCopy)
                    {
                        this.ClearSelection();
                        ResetColor();
                        foreach (CellCords c in ClipCells)
                        {
                            this.Rows[c.rowIndex + rowdif].Selected = true;
                        }
                        this.ClipCells.Clear();
                    }
                    if (!MultiPasteCells)
                    {
                        ResetColor();
                        this.ClipCells.Clear();
                    }
                    #endregion
                }
            }
            catch (DataGridCopyPasteException ex)
            {
                ex.ShowError();
            }
        }
        /// <summary>
        /// Counts changes of row index between consecutive entries, which equals the number of
        /// distinct rows when entries are grouped by row. For example, rows 2, 2, 3 give 2, while
        /// rows 2, 3, 2 give 3.
        /// </summary>
        protected int ClipRowsCount
        {
            get
            {
                if (ClipCells == null || ClipCells.Count <= 0)
                {
                    return 0;
                }
                int tmpRow = -1;
                int res = 0;
                foreach (CellCords c in ClipCells)
                {
                    if (c.rowIndex != tmpRow)
                    {
                        tmpRow = c.rowIndex;
                        res++;
                    }
                }
                return res;
            }
        }
        /// <summary>
        /// For a row copy the target needs at least as many selected rows as the clipboard holds;
        /// otherwise nothing happens and no message is shown.
        /// </summary>
        protected void Paste()
        {
            if (!RowCopy || SelectedRows.Count >= ClipRowsCount)
            {
                if (CheckPasteConstraints())
                {
                    PasteCells();
                }


            }
        }

        protected void Copy()
        {
            // A selection that isn't a full rectangle is refused; CheckCross has already cleared
            // it by this point.
            if (!this.CheckCross())
            {
                MessageBox.Show("Operacja kopiowania dla kilku zakresów nie jest możliwa.", "Uwaga", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            bool goodCells = true;

            // Selecting whole rows turns the copy into a row copy, which pastes through
            // CopyRowEvent rather than by cell values.
            if (this.SelectedRows.Count > 0)
            {
                this.RowCopy = true;
            }
            else
            {
                this.RowCopy = false;
            }
            // The previous highlight is restored before the list is replaced, since afterwards the
            // old coordinates are lost.
            ResetColor();
            ClipCells = new List<CellCords>();
            foreach (DataGridViewCell cell in this.SelectedCells)
            {
                try
                {
                    // Cells whose background is neither the default window colour nor the copy
                    // highlight count as blocked; one such cell drops the whole copy, restores the
                    // cells already highlighted and leaves ClipCells null.
                    if (cell.InheritedStyle.BackColor != SystemColors.Window && cell.InheritedStyle.BackColor != Color.LightYellow)
                    {
                        goodCells = false;
                        ResetColor();
                        ClipCells = null;
                        break;
                    }
                    // The cell's own Style colour is stored, not the inherited one, because that
                    // is what ResetColor writes back. Deselecting the cell makes the yellow
                    // visible.
                    ClipCells.Add(new CellCords(cell.RowIndex, cell.ColumnIndex, cell.Style.BackColor));
                    cell.Style.BackColor = Color.LightYellow;
                    cell.Selected = false;
                }
                catch
                {

                }
            }
            if (!goodCells)
            {
                MessageBox.Show("Opcja kopiowania w wybranym wierszu jest wyłączona", "", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
        #region Helperss
        /// <summary>
        /// Worked example: clipboard top-left at row 2, column 1 and selection top-left at row 7,
        /// column 3 give rowdif 5 and colDif 2. A null ClipCells leaves the previous offsets in
        /// place.
        /// </summary>
        protected void GetDiffrenceColumn()
        {
            if (this.ClipCells != null)
            {
                // int.MaxValue acts as the starting minimum, so any index is seen as smaller.
                int fromColLeft = int.MaxValue;
                int fromRowUpper = int.MaxValue;
                int toColLeft = int.MaxValue;
                int toRowUpper = int.MaxValue;
                foreach (var item in this.ClipCells)
                {
                    if (fromColLeft > item.columnIndex)
                    {
                        fromColLeft = item.columnIndex;
                    }
                    if (fromRowUpper > item.rowIndex)
                    {
                        fromRowUpper = item.rowIndex;
                    }
                }
                foreach (DataGridViewCell cl in this.SelectedCells)
                {
                    if (toColLeft > cl.ColumnIndex)
                    {
                        toColLeft = cl.ColumnIndex;
                    }
                    if (toRowUpper > cl.RowIndex)
                    {
                        toRowUpper = cl.RowIndex;
                    }
                }
                colDif = toColLeft - fromColLeft;
                rowdif = toRowUpper - fromRowUpper;
            }
        }

        /// <summary>
        /// Sums the widths of columns 0 to stopColumn-1 by index, whatever their visibility or
        /// display order.
        /// </summary>
        protected int GetWidth(int stopColumn)
        {
            int res = 0;
            for (int i = 0; i < stopColumn; i++)
            {
                res += this.Columns[i].Width;
            }
            return res;
        }

        /// <summary>
        /// Picks the longest string by character count, not by pixels, among the column's values
        /// outside the current row and the supplied text, then measures it in the grid's font. It
        /// returns -1 when resizing is off or when any step throws.
        /// </summary>
        public int GetMaxTextWidth(int ColumnIndex, string text)
        {
            #region Drawing stuffffff
            if (AllowToResize)
            {
                try
                {
                    int length = 0;
                    string txt = "";
                    if (ColumnIndex != -1)
                    {
                        foreach (DataGridViewRow row in this.Rows)
                        {
                            // The current row's stored value is left out; the text argument stands
                            // in for it.
                            if (this.CurrentCell != null && row.Index != this.CurrentCell.RowIndex)
                                if (row.Cells[ColumnIndex].Value != null && row.Cells[ColumnIndex].Value.ToString().Length > length)
                                {
                                    length = row.Cells[ColumnIndex].Value.ToString().Length;
                                    txt = row.Cells[ColumnIndex].Value.ToString();
                                }
                            // Checked on every row, but length only grows, so the result matches a
                            // single check after the loop; because of <=, the supplied text wins
                            // ties.
                            if (this.CurrentCell.Value != null && length <= text.Length)
                            {
                                length = text.Length;
                                txt = text;
                            }
                        }
                    }

                    // A 1x1 bitmap supplies a Graphics object for measuring without drawing
                    // anything on screen.
                    using (Bitmap bmp = new Bitmap(1, 1))
                    using (Graphics gfx = Graphics.FromImage(bmp))
                    using (Font font = new Font(this.Font.Name, this.Font.Size, this.Font.Style, GraphicsUnit.Point))
                    {
                        SizeF size = gfx.MeasureString(txt, font);
                        int width = Convert.ToInt32(size.Width); //width is the width of the string

                        return width;
                    }
                }
                catch
                { }

                #endregion Drawing stuffffff
                return -1;
            }
            return -1;
        }
        private void ResetColor()
        {
            if (this.ClipCells != null)
            {
                foreach (var item in this.ClipCells)
                {
                    this.Rows[item.rowIndex].Cells[item.columnIndex].Style.BackColor = item.color;
                }
            }
        }
        /// <summary>
        /// Caps the width at the space right of the preceding columns: a grid 800 wide with 300 to
        /// the left and a 40-pixel row header allows 800-300-40-20 = 440. A wider text gets 440,
        /// and anything under MinimumWidth, including -1, becomes MinimumWidth.
        /// </summary>
        public void ResizeColumn(int columnIndex, string text)
        {
            if (AllowToResize)
            {
                try
                {
                    if (columnIndex == -1)
                        columnIndex = ResizableColumnIndex;
                    int textWidth = GetMaxTextWidth(columnIndex, text);
                    int stopCountValue = GetWidth(columnIndex);
                    int currentWidth = this.Columns[columnIndex].Width;
                    int newWidth = textWidth;
                    if (this.Width - stopCountValue - this.RowHeadersWidth - 20 < textWidth)
                    {
                        newWidth = this.Width - stopCountValue - this.RowHeadersWidth - 20;
                    }

                    if (newWidth < this.Columns[columnIndex].MinimumWidth)
                        newWidth = this.Columns[columnIndex].MinimumWidth;
                    this.Columns[columnIndex].Width = newWidth;
                }
                catch { }
            }
        }

        /// <summary>
        /// KOMORKI POZIOMO
        /// </summary>
        /// <returns></returns>
        private int getHorizontalCount()
        {
            // Counts distinct clipboard columns, the block's width used by CheckNumber.
            List<int> tmp = new List<int>();
            foreach (CellCords cc in ClipCells)
            {
                if (!tmp.Contains(cc.columnIndex))
                {
                    tmp.Add(cc.columnIndex);
                }
            }
            return tmp.Count;
        }
        /// <summary>
        /// KOMORKI PIONOWO
        /// </summary>
        /// <returns></returns>
        private int getVerticalCount()
        {
            // Counts distinct clipboard rows, the block's height used by CheckNumber.
            List<int> tmp = new List<int>();
            foreach (CellCords cc in ClipCells)
            {
                if (!tmp.Contains(cc.rowIndex))
                {
                    tmp.Add(cc.rowIndex);
                }
            }
            return tmp.Count;
        }
        #endregion Helppersss

        #region contextMenu
        private void miCopy_Click(object sender, EventArgs e)
        {
            this.Copy();
        }

        private void miPaste_Click(object sender, EventArgs e)
        {
            this.Paste();
        }
        /// <summary>
        /// A right click on an unselected cell, or on an unselected row header when ColumnIndex is
        /// -1, replaces the selection so the menu acts on what was clicked. A click inside an
        /// existing selection keeps it whole.
        /// </summary>
        private void ResizableDatagridView_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right && e.RowIndex != -1)
            {
                if (e.ColumnIndex != -1)
                {
                    DataGridViewCell cl = ((DataGridView)sender).Rows[e.RowIndex].Cells[e.ColumnIndex];
                    if (!cl.Selected && cl.RowIndex != -1)
                    {
                        this.ClearSelection();
                        cl.Selected = true;
                    }
                }
                else
                {
                    DataGridViewRow row = ((DataGridView)sender).Rows[e.RowIndex];
                    if (!row.Selected)
                    {
                        this.ClearSelection();
                        row.Selected = true;
                    }
                }
            }
        }
        /// <summary>
        /// Fires for a right mouse-up anywhere on the control, including outside cells, so the menu
        /// can appear over empty space.
        /// </summary>
        private void ResizableDatagridView_MouseUp(object sender, MouseEventArgs e)
        {

            if (e.Button == MouseButtons.Right)
            {

                this.ShowMenu(e.X, e.Y);
            }
        }
        /// <summary>
        /// SHOW CONTEXT MENU
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public void ShowMenu(int x, int y)
        {
            // Copy stays enabled at all times; Paste is enabled only when CheckPasteConstraints
            // passes.
            this.miPaste.Enabled = false;
            if (this.CheckPasteConstraints())
            {
                this.miPaste.Enabled = true;
            }
            this.contextMenu.Show(this, x, y);
        }


        #endregion contextMenu
        #endregion Copy&Paste Rows, Columns, Cells
        #region Checks
        /// <summary>
        /// Compares the selection count with the area of its bounding box. For example, cells
        /// (0,0), (0,1) and (1,0) span 2x2 = 4, and 3 &lt; 4 clears the selection and returns
        /// false. A single cell always passes.
        /// </summary>
        protected bool CheckCross()
        {
            if (this.SelectedCells.Count > 1)
            {
                Int32 minColumn = this.SelectedCells[0].ColumnIndex;
                Int32 maxColumn = this.SelectedCells[0].ColumnIndex;

                Int32 minRow = this.SelectedCells[0].RowIndex;
                Int32 maxRow = this.SelectedCells[0].RowIndex;
                foreach (DataGridViewCell cl in this.SelectedCells)
                {
                    if (cl.ColumnIndex > maxColumn)
                    {
                        maxColumn = cl.ColumnIndex;
                    }

                    if (cl.ColumnIndex < minColumn)
                    {
                        minColumn = cl.ColumnIndex;
                    }

                    if (cl.RowIndex > maxRow)
                    {
                        maxRow = cl.RowIndex;
                    }

                    if (cl.RowIndex < minRow)
                    {
                        minRow = cl.RowIndex;
                    }
                }
                int w = ((maxColumn - minColumn) + 1);
                int h = ((maxRow - minRow) + 1);
                int fullCount = w * h;
                if (this.SelectedCells.Count < (fullCount))
                {
                    this.ClearSelection();
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// SPRAWDZA CZY ZABLOKOWANE KOMORKI
        /// </summary>
        /// <param name="row"></param>
        /// <param name="column"></param>
        /// <returns></returns>
        private bool CheckCells(int row, int column)
        {
            // Returns true when the cell is blocked, the opposite sense of CheckColumns.
            if (this.BlockedCells == null)
            {
                return false;
            }
            foreach (CellCords cc in this.BlockedCells)
            {
                if (cc.Exists(row, column))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// POSZCZEGÓLNE KOLUMNY MOZNA ZABLOKOWAC PRZED WKLEJANIEM
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        private bool CheckColumns(int index)
        {
            // Returns true when pasting into the column is allowed, and also when no list exists.
            if (this.BlockedColumns == null)
            {
                return true;
            }
            if (this.BlockedColumns.Contains(index))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// SPRAWDZA CZY WIELKOSC WYCINANEGO MIESZCZY SIE W DATAGRIEDVIEW
        /// W PRZECIWNY RAZIE generuje błąd
        /// </summary>
        /// <returns></returns>
        private bool CheckNumber()
        {
            // The start row is the top selected row, or the current cell's row when no whole rows
            // are selected. toStop counts rows from there to the end, inclusive: with 10 rows,
            // start 7 and a clipboard of 5 rows, toStop is 3 and 2 rows are missing.
            bool returnValue = true;
            int cellX = getHorizontalCount();
            int cellY = getVerticalCount();
            int stopY = -1;
            //obszar który zabraknie tylko na poczatku czyli od pierwszego wiersza z prawej

            // SelectedRows lists the last selected row first, so the top row is the lowest index.
            if (SelectedRows.Count > 0)
                stopY = SelectedRows.Cast<DataGridViewRow>().Min(row => row.Index);
            else
                stopY = this.CurrentCell.RowIndex;
            int toStop = this.Rows.Count - stopY;

            //Wartosci dla rows
            if (cellY > toStop)
            {
                if (AllowToAddRowsOnPaste)
                {
                    if (MessageBox.Show("Obszar kopiowania nie zmieści sie w obecnych ramach tabeli, czy chcesz dodać nowe wiersze ?", "Uwaga", MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes)
                    {
                        BindingSource bs = (BindingSource)this.DataSource;
                        for (int i = 0; i < cellY - toStop; i++)
                        {
                            // Adds exactly the missing rows; this requires DataSource to be a
                            // BindingSource.
                            bs.AddNew();
                        }
                        this.Refresh();
                    }
                    else
                        returnValue = false;
                }
                else
                {
                    // Thrown exceptions from this method are caught and shown by PasteCells.
                    throw new DataGridCopyPasteException("Obszar kopiowanych komórek jest wiekszy od obszaru docelowego. Nie można wykonać operacji.");
                }
            }
            //obszar ktory brakuje na poczatku czyli kolumny
            int toStopX = Columns.Count - CurrentCell.ColumnIndex;
            
            //Wartosci dla kolumn
            if (!RowCopy && cellX > toStopX)
            {
                // toStopX counts columns from the current cell's column to the right edge,
                // inclusive: 8 columns with current column 5 give 3, so a clipboard spanning 4
                // columns throws. A row copy skips this check.
                throw new DataGridCopyPasteException("Obszar kopiowania wykracza poza rozmiar tabeli. Tabela nie zezwala na dodawanie nowych wierszy. Operacja została anulowana.");
            }
            return returnValue;
        }
        /// <summary>
        ///WARUNKI KTORE MUSZĄ BYC SPELNIONE W CELU WYKONANIA PASTE
        /// </summary>
        /// <returns></returns>
        private bool CheckPasteConstraints()
        {
            // Uses the same colour rule as Copy: any selected cell with another background blocks
            // paste.
            foreach (DataGridViewCell cell in this.SelectedCells)
            {
                if (cell.InheritedStyle.BackColor != SystemColors.Window && cell.InheritedStyle.BackColor != Color.LightYellow)
                {
                    return false;
                }
            }
            // With no current cell, such as in an empty grid, there is nowhere to paste.
            if (CurrentCell == null || ((CheckCells(CurrentCell.RowIndex, CurrentCell.ColumnIndex)) && SelectedCells.Count <= 1))
            {
                return false;
            }
            // The target selection must match the kind of copy, whole rows or cells, and the
            // clipboard must be neither null nor empty.
            if ((SelectedRows.Count > 0 && !RowCopy) || (SelectedRows.Count <= 0 && RowCopy) || ClipCells == null || ClipCells.Count == 0)
            {
                return false;
            }
            // Only the current cell's column is tested, and a row paste is never blocked by
            // columns.
            if (!CheckColumns(this.CurrentCell.ColumnIndex) && !RowCopy)
            {
                return false;
            }
            return true;
        }
        #endregion
    }

    /// <summary>
    /// The text lives only in CustomMessage, which ShowError displays; the base Exception receives
    /// no message from the constructor.
    /// </summary>
    public class DataGridCopyPasteException : Exception
    {
        private string _customMessage;
        /// <summary>
        /// CUSTOM MESSAGE DLA KLIENTA
        /// </summary>
        public string CustomMessage
        {
            get { return _customMessage; }
            set { _customMessage = value; }
        }
        public DataGridCopyPasteException(string message)
        {
            CustomMessage = message;
        }
        /// <summary>
        /// POKAZ KOMUNIKAT
        /// </summary>
        public void ShowError()
        {
            MessageBox.Show(this.CustomMessage, "Uwaga", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }
    }

    /// <summary>
    /// OldRowIndex is the source row and NewRowIndex is the source row plus rowdif, as set in
    /// PasteCells.
    /// </summary>
    public class CopyRowEventAgrs : EventArgs
    {
        private int _oldRowIndex;
        /// <summary>
        /// STARY INDEX OBECNY W DANYM MOMENCIE
        /// </summary>
        public int OldRowIndex
        {
            get { return _oldRowIndex; }
            set { _oldRowIndex = value; }
        }
        private int _newRowIndex;
        /// <summary>
        /// POLE WYSTĘPOWANIA W WIERSZU
        /// </summary>
        public int NewRowIndex
        {
            get { return _newRowIndex; }
            set { _newRowIndex = value; }
        }
        public CopyRowEventAgrs() { }
    }

    public delegate void CopyRowDelegate(CopyRowEventAgrs e);
    public delegate void SpecialFieldCopyDelegate(SpecialFieldCopyArgs e);

    /// <summary>
    /// A cell paste handed to the CopyList subscriber instead of being assigned directly.
    /// </summary>
    public class SpecialFieldCopyArgs : EventArgs
    {
        public string ObjectName { get; set; }
        public string PropertyName { get; set; }
        public int ColumnIndex { get; set; }
        public int ColumnIndexNew { get; set; }
        public int RowIndex { get; set; }
        public int RowIndexNew { get; set; }
    }

    /// <summary>
    /// Holds one cell position plus, for clipboard entries, the background colour to restore.
    /// </summary>
    [Serializable]
    public class CellCords
    {
        public int rowIndex;
        public int columnIndex;
        public Color color;
        public CellCords(int row, int cell, Color c)
        {
            rowIndex = row;
            columnIndex = cell;
            color = c;
        }
        /// <summary>
        /// Leaves color at Color.Empty; AddBlockedCell uses this form because blocked cells need no
        /// colour.
        /// </summary>
        public CellCords(int row, int cell)
        {

            rowIndex = row;
            columnIndex = cell;
        }
        /// <summary>
        /// Matches on both row and column.
        /// </summary>
        public bool Exists(int row, int column)
        {
            if (row == rowIndex && columnIndex == column)
            {
                return true;
            }
            return false;
        }

    }

    /// <summary>
    /// Adds nothing to DataGridViewComboBoxColumn.
    /// </summary>
    public class ComboBoxCustomColumn : DataGridViewComboBoxColumn
    {
    }
}
