/*
 * Static helpers for Windows Forms lists and grids: they bind the first table of a DataSet, or an
 * ArrayList, to combo boxes, list boxes and grid combo columns, and they save and restore row
 * selection by an identifier field. makeFilterGrid turns a second grid into a one-row filter bar
 * that mirrors the source grid's columns, widths, order and horizontal scroll, and BuildFilter
 * turns that row into SQL WHERE text. makeTopGrid keeps a row count in the source grid's top-left
 * header cell, which BuildTop turns into "TOP n". Header clicks either sort ArrayList data in
 * memory through IfLineSort, or record a column and direction in a SortHelpContainer child control
 * that BuildSortlist reads before the caller's search handler runs. Grids carry shared state: the
 * source grid's Tag holds the filter grid, and the top-left header cell's Value holds the count
 * text while its Tag caches the selector.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;
using System.Drawing;
using Galnevio.WinFormsHelper.DataGridViewSpecialColumns;
using Galnevio.WinFormsHelper.Controls;
using System.Reflection;
using System.ComponentModel;

namespace Galnevio.WinFormsHelper.Classes
{
    /// <summary>
    /// Everything here is static, so the event handlers below get their grid from the sender or
    /// from a Tag, never from an instance field.
    /// </summary>
    public class GridUtils
    {
        /// <summary>
        /// The name under which a SortHelpContainer is added to a grid's Controls. A control with
        /// this name switches sortCellMouseClick into search-handler mode, and BuildSortlist reads
        /// from it.
        /// </summary>
        const string sortHelpContainerName = "HelpContainerName";
        /// <summary>
        /// One direction flag shared by every grid that uses in-memory ArrayList sorting.
        /// IfLineSort flips it each time it is built, so directions alternate across all such grids
        /// and columns. Because it starts false, the first such click sorts descending.
        /// </summary>
        static bool sortAscending;

        /// <summary>
        /// Gives screen coordinates of the cursor; ctxMS_Opening uses it to find the cell a context
        /// menu was opened over.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "GetCursorPos")]
        public static extern bool GetCursorPos(ref Point lpPoint);


        public static void deselectRows(ref DataGridView dgv)
        {
            foreach (DataGridViewRow row in dgv.Rows)
            {
                row.Selected = false;
            }
        }

        /// <summary>
        /// Bindowanie kolumny grida jako ComboBoxColumn, pobierane dane z DataSetu i ArrayList
        /// </summary>
        /// <param name="grid">Grid na którym znajduje się ColumnName</param>
        /// <param name="dict">DataSet z danymi</param>
        /// <param name="ColumnName">Nazwa kolumny która ma zostać związana z danymi z dictionary</param>
        public static void BindComboBoxColumnUsingAL(ref DataGridView grid, DataSet dict, string ColumnName, string ValueMember)
        {
            // With no rows in the first table the column is left untouched and keeps any earlier
            // DataSource.
            if (dict.Tables[0].Rows.Count > 0)
            {
                ArrayList al = new ArrayList();
                foreach (DataRow dicRow in dict.Tables[0].Rows)
                {
                    // A DBNull ID becomes a null ALObject.ID rather than throwing in
                    // Convert.ToInt32.
                    int? ID = null;
                    if (dicRow["ID"] != null && dicRow["ID"] != System.DBNull.Value)
                        ID = Convert.ToInt32(dicRow["ID"]);

                    // The display text always comes from the NAME column, whatever ValueMember the
                    // caller picks.
                    al.Add(new ALObject(ID, Convert.ToString(dicRow["NAME"])));
                }

                // A missing column is skipped silently; a column that exists but is not a
                // DataGridViewComboBoxColumn makes the cast throw.
                if (grid.Columns.Contains(ColumnName))
                {
                    DataGridViewComboBoxColumn cbcol = (DataGridViewComboBoxColumn)grid.Columns[ColumnName];
                    cbcol.DataSource = al;
                    cbcol.DisplayMember = "NAME"; //displaymember na Dictionary object zawsze ma wartość "NAME"
                    // The list items are ALObject instances, so ValueMember has to name one of
                    // their properties, ID or NAME.
                    cbcol.ValueMember = ValueMember;
                }
            }
        }

        /// <summary>
        /// Bindowanie kolumny grida jako ComboBoxColumn, pobierane dane z DataSetu i ArrayList, value member = 'ID'
        /// </summary>
        /// <param name="grid">Grid na którym znajduje się ColumnName</param>
        /// <param name="dict">DataSet z danymi</param>
        /// <param name="ColumnName">Nazwa kolumny która ma zostać związana z danymi z dictionary</param>
        public static void BindComboBoxColumnUsingAL(ref DataGridView grid, DataSet dict, string ColumnName)
        {
            // Same binding with values taken from ALObject.ID.
            BindComboBoxColumnUsingAL(ref grid, dict, ColumnName, "ID");
        }

        /// <summary>
        /// Bindowanie kolumny grida jako ComboBoxColumn, pobierane dane z DataSetu
        /// </summary>
        public static void BindComboBoxColumn(ref DataGridView grid, DataSet dict, string ColumnName)
        {
            // Shows the NAME column by default.
            BindComboBoxColumn(ref grid, dict, ColumnName, "NAME");
        }

        /// <summary>
        /// Bindowanie kolumny grida jako ComboBoxColumn, pobierane dane z DataSetu
        /// </summary>
        public static void BindComboBoxColumn(ref DataGridView grid, DataSet dict, string ColumnName, string DisplayMember)
        {
            // The column must exist and be a DataGridViewComboBoxColumn; ValueMember is fixed to
            // "ID", so the table needs an ID column.
            DataGridViewComboBoxColumn col = (DataGridViewComboBoxColumn)grid.Columns[ColumnName];
            col.DataSource = dict.Tables[0];
            col.DisplayMember = DisplayMember;
            col.ValueMember = "ID";
        }

        /// <summary>
        /// Bindowanie kolumny grida jako ComboBoxColumn, pobierane dane z ArrayList
        /// </summary>
        public static void BindComboBoxColumn(ref DataGridView grid, ArrayList dict, string ColumnName, string DisplayMember)
        {
            // Every item in the ArrayList must expose an ID property and the property named by
            // DisplayMember, as ALObject does.
            DataGridViewComboBoxColumn col = (DataGridViewComboBoxColumn)grid.Columns[ColumnName];
            col.DataSource = dict;
            col.DisplayMember = DisplayMember;
            col.ValueMember = "ID";
        }

        /// <summary>
        /// Sprawdza czy conajmniej jeden rekord w liście zawiera określoną wartość w określonym polu ID
        /// </summary>
        /// <param name="id">identyfikator rekordu</param>
        /// <param name="list">ListBox</param>
        /// <param name="id_field">Nazwa kolumny ID w liście</param>
        public static bool ExistValue(int id, ListBox list, string id_field)
        {
            // A list bound through BindDataSetToListBox holds a DataView; its rows are the list's.
            DataTable data = list.DataSource is DataView ? ((DataView)list.DataSource).ToTable() : (DataTable)list.DataSource;
            // The first row whose id_field equals id ends the search; an empty list returns false.
            foreach (DataRow row in data.Rows)
            {
                // This is a direct unbox, so the field must be stored as Int32 exactly; a DBNull
                // or Int64 value throws InvalidCastException.
                int fieldValue = (int)row[id_field];
                if (id == fieldValue) return true;
            }
            return false;

        }

        /// <summary>
        /// Zwraca listę ID zaznaczonych wierszy
        /// </summary>
        public static List<string> GetSelectedRows(ref DataGridView grid, string ident_field)
        {
            // Values are collected as strings and each distinct value is kept once, in row order.
            // This is the form TrySelectRows and TrySelectRow compare against.
            List<string> retList = new List<string>();
            for (int apr = 0; apr < grid.Rows.Count; apr++)
            {
                DataGridViewRow rw = grid.Rows[apr];
                if (rw.Selected)
                {
                    // Rows bound to a DataTable or DataView are read by column name. Any other
                    // bound object is read by reflection, and it must have a public property named
                    // ident_field.
                    DataRowView row = rw.DataBoundItem as DataRowView;
                    string val = "";
                    if (row != null)
                    {
                        val = Convert.ToString(row[ident_field]);
                    }
                    else
                    {
                        object curObj = rw.DataBoundItem;
                        PropertyInfo pi = curObj.GetType().GetProperty(ident_field);
                        val = pi.GetValue(curObj, null).ToString();
                    }
                    // Several selected rows with the same identifier yield a single entry.
                    if (!retList.Contains(val))
                        retList.Add(val);
                }
            }

            return retList;
        }

        /// <summary>
        /// Zaznacza odpowiednie wiersze
        /// </summary>
        public static void TrySelectRows(ref DataGridView grid, string ident_field, List<string> selectedList)
        {
            // Any exception, such as a bound object lacking the property, is swallowed and leaves
            // the selection as far as it got.
            try
            {
                // Clearing every row first means only rows whose value is in selectedList end up
                // selected.
                foreach (DataGridViewRow rw in grid.Rows)
                {
                    rw.Selected = false;
                }

                for (int apr = 0; apr < grid.Rows.Count; apr++)
                {
                    DataGridViewRow rw = grid.Rows[apr];

                    DataRowView row = rw.DataBoundItem as DataRowView;
                    string val = "";
                    if (row != null)
                    {
                        val = Convert.ToString(row[ident_field]);
                    }
                    else
                    {
                        object curObj = rw.DataBoundItem;
                        PropertyInfo pi = curObj.GetType().GetProperty(ident_field);
                        val = pi.GetValue(curObj, null).ToString();
                    }
                    // The comparison is on string form: an int 5 in the row matches "5" from
                    // GetSelectedRows.
                    if (selectedList.Contains(val))
                    {
                        rw.Selected = true;
                        // The grid scrolls to each match in turn, so the view ends at the last
                        // matched row.
                        grid.FirstDisplayedScrollingRowIndex = apr;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Zaznacza odpowiednie wiersze
        /// </summary>
        public static void TrySelectRow(ref DataGridView grid, string ident_field, string value)
        {
            // Unlike TrySelectRows, this selects only the first row with a matching value and does
            // not scroll to it.
            try
            {
                foreach (DataGridViewRow rw in grid.Rows)
                {
                    rw.Selected = false;
                }

                for (int apr = 0; apr < grid.Rows.Count; apr++)
                {
                    DataGridViewRow rw = grid.Rows[apr];

                    DataRowView row = rw.DataBoundItem as DataRowView;
                    string val = "";
                    if (row != null)
                    {
                        val = Convert.ToString(row[ident_field]);
                    }
                    else
                    {
                        object curObj = rw.DataBoundItem;
                        PropertyInfo pi = curObj.GetType().GetProperty(ident_field);
                        val = pi.GetValue(curObj, null).ToString();
                    }
                    // Ordinal string equality, so "5" and "05" do not match.
                    if (val == value)
                    {
                        rw.Selected = true;
                        return;
                    }
                }
            }
            catch
            {
            }
        }


        /// <summary>
        /// Only the first table is read. The result is a new DataSet holding a copied table, so
        /// edits to it do not reach dsInput.
        /// </summary>
        public static DataSet FilterDataSet(DataSet dsInput, string filter)
        {
            DataSet dsOut = new DataSet();
            // A view of its own keeps the filter off the table's shared DefaultView, which other
            // controls may be bound to; the DefaultView's sort order is kept.
            DataView dv = new DataView(dsInput.Tables[0], null, dsInput.Tables[0].DefaultView.Sort, DataViewRowState.CurrentRows);
            // RowFilter takes DataColumn expression syntax; an invalid expression throws.
            dv.RowFilter = filter;
            // ToTable copies only the rows that pass the filter, in the view's sort order.
            dsOut.Tables.Add(dv.ToTable());
            return dsOut;
        }

        /// <summary>
        /// Binds to the shared DefaultView without changing its sort or filter, so any earlier
        /// setting there carries over.
        /// </summary>
        public static void BindLanguagesToCombo(DataSet lang, ref ComboBox cbx)
        {
            DataView dv = lang.Tables[0].DefaultView;
            cbx.DataSource = dv;
            cbx.DisplayMember = "NAME";
            cbx.ValueMember = "ID";
        }


        public static void BindDataSetToCombo(DataSet ds, ref ComboBox cbx)
        {
            // Shows and sorts by NAME, with ID as the value.
            BindDataSetToCombo(ds, ref cbx, "NAME");
        }

        public static void BindDataSetToCombo(DataSet ds, ref ComboBox cbx, string sByField)
        {
            DataView dv = ds.Tables[0].DefaultView;
            // Sort is set on the table's shared DefaultView, so every control bound to that view
            // is reordered too. A bare field name sorts ascending.
            dv.Sort = sByField;
            cbx.DataSource = dv;
            cbx.DisplayMember = sByField;
            cbx.ValueMember = "ID";
        }

        /// <summary>
        /// Sorts by the display field, while the value field can be any column.
        /// </summary>
        public static void BindDataSetToCombo(DataSet ds, ref ComboBox cbx, string displayMember, 
            string valueMember)
        {
            DataView dv = ds.Tables[0].DefaultView;
            dv.Sort = displayMember;
            cbx.DataSource = dv;
            cbx.DisplayMember = displayMember;
            cbx.ValueMember = valueMember;
        }

        public static void BindDataSetToComboUsingAL(DataSet ds, ref ComboBox cbx)
        {
            // Shows NAME with no empty first entry.
            BindDataSetToComboUsingAL(ds, ref cbx, "NAME", false);
        }

        public static void BindDataSetToComboUsingAL(DataSet ds, ref ComboBox cbx, bool add_empty)
        {
            // Shows NAME, optionally after an empty first entry.
            BindDataSetToComboUsingAL(ds, ref cbx, "NAME", add_empty);
        }

        public static void BindDataSetToComboUsingAL(DataSet ds, ref ComboBox cbx, string sByField, bool add_empty)
        {
            // The list is a detached copy of ALObjects, so later changes to the DataSet do not
            // appear in the combo. An empty table leaves the combo untouched, even when add_empty
            // is set.
            if (ds.Tables[0].Rows.Count > 0)
            {
                ArrayList al = new ArrayList();

                // The empty entry has ID 0 and blank text and comes first; the data rows follow in
                // table order, without sorting.
                if (add_empty) //Dodaje pusty rekord na początku
                    al.Add(new ALObject(0, ""));

                foreach (DataRow dsRow in ds.Tables[0].Rows)
                {
                    int? ID = null;
                    if (dsRow["ID"] != null && dsRow["ID"] != System.DBNull.Value)
                        ID = Convert.ToInt32(dsRow["ID"]);

                    al.Add(new ALObject(ID, Convert.ToString(dsRow[sByField])));
                }

                cbx.DataSource = al;
                // ALObject keeps the sByField text in NAME, so NAME is the display member.
                cbx.DisplayMember = "NAME";
                cbx.ValueMember = "ID";
            }
        }

        /// <summary>
        /// The text is both display and value, so SelectedValue returns the shown text rather than
        /// an ID.
        /// </summary>
        public static void BindDataSetToComboText(DataSet ds, ref ComboBox cbx, string sByField)
        {
            DataView dv = ds.Tables[0].DefaultView;
            dv.Sort = sByField;
            cbx.DataSource = dv;
            cbx.DisplayMember = sByField;
            cbx.ValueMember = sByField;
        }


        public static void BindDataSetToListBox(DataSet ds, ref ListBox lbx)
        {
            // Shows and sorts by NAME.
            BindDataSetToListBox(ds, ref lbx, "NAME");
        }

        public static void BindDataSetToListBox(DataSet ds, ref ListBox lbx, string sByField)
        {
            // Sets the shared DefaultView's sort like BindDataSetToCombo, with ID values.
            DataView dv = ds.Tables[0].DefaultView;
            dv.Sort = sByField;
            lbx.DataSource = dv;
            lbx.DisplayMember = sByField;
            lbx.ValueMember = "ID";
        }

        public static void BindDataSetToCheckedListBox(DataSet ds, ref CheckedListBox lbx)
        {
            // Shows and sorts by NAME.
            BindDataSetToCheckedListBox(ds, ref lbx, "NAME");
        }

        public static void BindDataSetToCheckedListBox(DataSet ds, ref CheckedListBox lbx, string sByField)
        {
            // Same shared-view binding as the list box version; check states belong to item
            // positions in the sorted view.
            DataView dv = ds.Tables[0].DefaultView;
            dv.Sort = sByField;
            lbx.DataSource = dv;
            lbx.DisplayMember = sByField;
            lbx.ValueMember = "ID";
        }

        public static void BindDataSetToComboAuto(DataSet ds, ref ComboBox cbx)
        {
            // With a null collection, the suggestions are built from the NAME values.
            BindDataSetToComboAuto(ds, ref cbx, "NAME", null);
        }


        public static void BindDataSetToComboAuto(DataSet ds, ref ComboBox cbx, AutoCompleteStringCollection acsc)
        {
            // Uses the caller's collection for suggestions, keeping NAME as the display field.
            BindDataSetToComboAuto(ds, ref cbx, "NAME", acsc);
        }

        public static void BindDataSetToComboAuto(DataSet ds, ref ComboBox cbx, string sByField, AutoCompleteStringCollection acsc)
        {
            DataView dv = ds.Tables[0].DefaultView;
            dv.Sort = sByField;
            cbx.DataSource = dv;
            cbx.DisplayMember = sByField;
            cbx.ValueMember = "ID";
            // DropDown style keeps the text editable, which typed suggestions need.
            cbx.DropDownStyle = ComboBoxStyle.DropDown;
            // The built list follows the view after sorting, so suggestions come in display order;
            // a caller's collection is used as given. A DBNull value adds an empty string.
            if (acsc == null)
            {
                acsc = new AutoCompleteStringCollection();
                foreach (DataRowView dr in dv)
                {
                    acsc.Add(dr[sByField].ToString());
                }
            }
            cbx.AutoCompleteSource = AutoCompleteSource.CustomSource;
            cbx.AutoCompleteCustomSource = acsc;
            cbx.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
        }

        /// <summary>
        /// Tworzy menu wyłącznie z przyciskiem odświeżania
        /// </summary>
        private static void addRefreshMenu(ref DataGridView dgv, EventHandler topChangedEventHandler)
        {
            // Replaces the grid's whole context menu with one item wired to the same handler that
            // reacts to a new top count, so that item reruns the caller's reload.
            ContextMenuStrip ctxMS = new ContextMenuStrip();
            ToolStripItem TSI = ctxMS.Items.Add("Odśwież");
            TSI.Click += topChangedEventHandler;
            dgv.ContextMenuStrip = ctxMS;
        }

        
        /// <summary>
        /// Tworzy ContextMenu dla LeftTop headera, które ma przypisaną TopChanged
        /// </summary>
        public static void makeTopGrid(ref DataGridView dgv, EventHandler topChangedEventHandler)
        {
            // Cells can then only be changed from code; clicks or typing do not start an edit.
            dgv.EditMode = DataGridViewEditMode.EditProgrammatically;
            ContextMenuStrip ctxLT = new ContextMenuStrip();
            ctxLT.Opening += ctxLT_Opening;
            // The Opening handler is shared by all grids, so the caller's handler travels in the
            // menu's Tag until ctxLT_Opening attaches it to a selector.
            ctxLT.Tag = topChangedEventHandler;
            dgv.TopLeftHeaderCell.ContextMenuStrip = ctxLT;
            // The value is set only when none exists, so repeat calls keep a count already chosen;
            // with "100", BuildTop yields "TOP 100".
            if (dgv.TopLeftHeaderCell.Value == null)
                dgv.TopLeftHeaderCell.Value = "100";
            addRefreshMenu(ref dgv, topChangedEventHandler);
        }

        private static void ctxLT_Opening(object sender, CancelEventArgs e)
        {
            // The menu itself is never shown; a right-click on the corner cell shows a
            // CtrlTopRowsSelector instead.
            e.Cancel = true;
            ContextMenuStrip senderCtx = sender as ContextMenuStrip;
            DataGridView dgv = senderCtx.SourceControl as DataGridView;


            CtrlTopRowsSelector selector = null;
            // The selector is created once per grid and cached in the corner cell's Tag, so its
            // handlers are attached only once.
            if (dgv.TopLeftHeaderCell.Tag != null && dgv.TopLeftHeaderCell.Tag is CtrlTopRowsSelector)
                selector = dgv.TopLeftHeaderCell.Tag as CtrlTopRowsSelector;
            else
            {
                selector = new CtrlTopRowsSelector(dgv);
                // Sized to the corner cell: column-header height by row-header width.
                selector.Height = dgv.ColumnHeadersHeight;
                selector.Width = dgv.RowHeadersWidth;
                selector.ValueSelected += selector_ValueSelected;
                EventHandler topChangedEventHandler = senderCtx.Tag as EventHandler;
                // Handlers run in the order added, so selector_ValueSelected has already stored
                // the new count in the header cell when the caller's handler runs and calls
                // BuildTop.
                selector.ValueSelected += topChangedEventHandler;
                dgv.Controls.Add(selector);
                dgv.TopLeftHeaderCell.Tag = selector;
            }
            // Shows the current count; the header Value must be non-null here, as makeTopGrid
            // makes sure.
            selector.Value = dgv.TopLeftHeaderCell.Value.ToString();

            selector.Show();
            selector.Focus();
        }

        private static void selector_ValueSelected(object sender, EventArgs e)
        {
            CtrlTopRowsSelector currSelector = sender as CtrlTopRowsSelector;
            // Stores the chosen count where BuildTop reads it, then hides the selector until the
            // next right-click.
            currSelector.dgv.TopLeftHeaderCell.Value = currSelector.Value;
            currSelector.Hide();
        }


        /// <summary>
        /// Klonuje sourceGrid do FilterGrid
        /// </summary>
        public static void makeFilterGrid(ref DataGridView sourceGrid, ref DataGridView destinationGrid, DataGridViewCellEventHandler cellValueChangedEventHandler)
        {
            // One menu is shared by every filter cell. Its items are later found by position, 0
            // for Clear and 1 for Clear all, so ctxMS_Opening depends on this order.
            ContextMenuStrip ctxMS = new ContextMenuStrip();
            ctxMS.Opening += ctxMS_Opening;

            ToolStripMenuItem item = new ToolStripMenuItem("Clear");
            item.Click += MenuItemOne_Click;
            ctxMS.Items.Add(item);
            
            item = new ToolStripMenuItem("Clear all");
            item.Click += MenuItemAll_Click;
            ctxMS.Items.Add(item);


            // Every sync handler below finds the filter grid through the source grid's Tag, so
            // that Tag must keep holding it.
            sourceGrid.Tag = destinationGrid;
            destinationGrid.Columns.Clear();
            destinationGrid.ColumnHeadersVisible = false;
            foreach (DataGridViewColumn column in sourceGrid.Columns)
            {
                // The clone keeps the source column's Name and Index, which the handlers use to
                // pair the two grids' columns.
                DataGridViewColumn newCol = (DataGridViewColumn)column.Clone();
                // A date column becomes a date-range column, and its cells' text is later split at
                // '>' by BuildFilter.
                if (newCol.GetType() == typeof(CalendarColumn))
                {
                    DataGridViewColumn newDRC = new DateRangeColumn();
                    ToolClass.TryCopyObjectToObject(newCol, newDRC);
                    newCol = newDRC;
                }
                // Every filter cell is editable, even where the source column is read-only.
                newCol.ReadOnly = false;
                newCol.Resizable = DataGridViewTriState.False;
                newCol.CellTemplate.ContextMenuStrip = ctxMS;
                // Three-state check boxes hold CheckState values, and Indeterminate means no
                // condition in BuildFilter.
                if (newCol.GetType() == typeof(DataGridViewCheckBoxColumn))
                    ((DataGridViewCheckBoxColumn)newCol).ThreeState = true;
                destinationGrid.Columns.Add(newCol);
            }
            // DisplayIndex can only point at positions among columns already in the grid, so the
            // order is copied after all columns are added.
            foreach (DataGridViewColumn column in sourceGrid.Columns)
            {
                destinationGrid.Columns[column.Index].DisplayIndex = column.DisplayIndex;
            }
            destinationGrid.AllowUserToAddRows = false;
            destinationGrid.AllowUserToDeleteRows = false;
            destinationGrid.AllowUserToResizeColumns = false;
            destinationGrid.AllowUserToResizeRows = false;

            destinationGrid.EnableHeadersVisualStyles = sourceGrid.EnableHeadersVisualStyles;
            // Cloned styles keep the colour changes below from reaching the source grid.
            destinationGrid.DefaultCellStyle = sourceGrid.DefaultCellStyle.Clone();
            destinationGrid.RowsDefaultCellStyle = sourceGrid.RowsDefaultCellStyle.Clone();
            destinationGrid.ColumnHeadersDefaultCellStyle = sourceGrid.ColumnHeadersDefaultCellStyle;
            destinationGrid.RowTemplate = sourceGrid.RowTemplate;
            destinationGrid.ColumnHeadersHeight = sourceGrid.ColumnHeadersHeight;
            destinationGrid.ContextMenuStrip = sourceGrid.ContextMenuStrip;
            destinationGrid.Font = sourceGrid.Font;
            // Selection colours equal the normal colours, and the SelectionChanged handler clears
            // the row's selection, so the filter row never looks selected.
            destinationGrid.RowsDefaultCellStyle.SelectionBackColor = destinationGrid.RowsDefaultCellStyle.BackColor;
            destinationGrid.RowsDefaultCellStyle.SelectionForeColor = destinationGrid.RowsDefaultCellStyle.ForeColor;
            destinationGrid.SelectionChanged += destinationGrid_SelectionChanged;

            destinationGrid.RowTemplate = sourceGrid.RowTemplate;
            destinationGrid.DefaultCellStyle.BackColor = Color.FromArgb(190, 190, 190);
            destinationGrid.EditMode = DataGridViewEditMode.EditOnEnter;
            destinationGrid.TabStop = false;

            // Adding a row to a grid with no columns throws, hence the check; the grid always has
            // at most this one row.
            if (destinationGrid.Columns.Count > 0)
                destinationGrid.Rows.Add(1);
            // Column headers are hidden, so one row's height shows exactly the filter row.
            destinationGrid.Height = sourceGrid.RowTemplate.Height;


            // The caller hears about every filter-cell edit, including the nulls written by the
            // Clear menu items.
            destinationGrid.CellValueChanged += cellValueChangedEventHandler;
            sourceGrid.ColumnWidthChanged += sourceGrid_ColumnWidthChanged;
            sourceGrid.ColumnDisplayIndexChanged += sourceGrid_ColumnDisplayIndexChanged;
            sourceGrid.Scroll += sourceGrid_Scroll;
            // The filter grid has no scroll bars of its own; it follows the source through
            // sourceGrid_Scroll and makeSameWidth.
            destinationGrid.ScrollBars = ScrollBars.None;
            sourceGrid.ClientSizeChanged += sourceGrid_ClientSizeChanged;
            destinationGrid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;


            sourceGrid.Focus();

            // Initial sync of widths and scroll offset.
            makeSameWidth(ref sourceGrid, ref destinationGrid);
        }

        /// <summary>
        /// Umożliwia sortowanie po wszystkich aktualnie widocznych kolumnach. Jako, że logika sortowania jest różna 
        /// dla pobranych rekordów w DataSet, ArrayList, Arraylist w BindingSource nie rozdzielamy tego w klasie GridUtils
        /// dlatego konieczne jest w tym przypadku przechwycić wymagane opcje w CellMouseClickOnHeader i je zrealizować
        /// </summary>
        public static void makeSortedGrid(ref DataGridView dgv)
        {
            // Header clicks raise ColumnHeaderMouseClick everywhere; Mono raises no CellMouseClick for them.
            dgv.ColumnHeaderMouseClick += sortCellMouseClick;
        }

        /// <summary>
        /// Umożliwia sortowanie po zadeklarowanych we właściowościach columns kolumnach. 
        /// W wyniku wywołania eventu zmiany sortowania wywoływana jest metoda Search (ustawiona odow. model dopisania do values = true;
        /// </summary>
        public static void makeSortedGrid(ref DataGridView dgv, EventHandler sortChangedEventHandler)
        {
            foreach (DataGridViewColumn col in dgv.Columns)
            {
                // Programmatic mode stops the grid's own automatic sort, leaving the order to the
                // search that the handler triggers.
                col.SortMode = DataGridViewColumnSortMode.Programmatic;
            }
            dgv.ColumnHeaderMouseClick += sortCellMouseClick;
            // The container is added only once, so a later call keeps the first search handler and
            // the stored sort state.
            if (dgv.Controls[sortHelpContainerName] == null)
            {
                SortHelpContainer shc = new SortHelpContainer();
                shc.Name = sortHelpContainerName;
                shc.searchHandler = sortChangedEventHandler;
                dgv.Controls.Add(shc);
            }
        }

        /// <summary>
        /// Musi być zdefiniowane w propertisach kolumn
        /// </summary>
        private static void sortCellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            // Only header clicks on a real column count: RowIndex is -1 for the header row.
            if (e.ColumnIndex >= 0 && e.RowIndex == -1)
            {
                DataGridView dgv = (DataGridView)sender;
                string currDataPropertyName = dgv.Columns[e.ColumnIndex].DataPropertyName;
                string sortValue = "";

                // Search-handler mode. Example: two clicks on column NAME flip sortAscending from
                // false to true and back, so BuildSortlist gives "NAME", then "NAME DESC". The
                // flag flips on every click, even when the column changes.
                if (dgv.Controls[sortHelpContainerName] != null) //model IsMember
                {
                    SortHelpContainer shc = dgv.Controls[sortHelpContainerName] as SortHelpContainer;
                    if (dgv.Columns[e.ColumnIndex] is CalendarColumn)
                        sortValue = "yyyy-MM-dd";
                    if (dgv.Columns[e.ColumnIndex] is TimeColumn)
                        sortValue = "HH:mm";
                    shc.sortProperty = currDataPropertyName;
                    shc.sortAscending = !shc.sortAscending;

                    // searchHandler is whatever the two-argument makeSortedGrid received; it must
                    // not be null.
                    shc.searchHandler(sender, new EventArgs());

                }
                else //model DataBound (non-IsMember)
                {
                    // An ArrayList data source is sorted in place by reflection on the column's
                    // DataPropertyName.
                    if (dgv.DataSource is ArrayList)
                    {
                        ArrayList al = (ArrayList)dgv.DataSource;
                        // Date and time columns are compared as formatted text; "yyyy-MM-dd" sorts
                        // like dates and ignores the time of day, and "HH:mm" compares only hours
                        // and minutes.
                        if (dgv.Columns[e.ColumnIndex] is CalendarColumn)
                            sortValue = "yyyy-MM-dd";
                        if (dgv.Columns[e.ColumnIndex] is TimeColumn)
                            sortValue = "HH:mm";
                        al.Sort(new GridUtils.IfLineSort(currDataPropertyName, sortValue, ref sortAscending)); 
                    }
                    // Apart from ArrayLists, plain or held by a BindingSource, data sources are
                    // not reordered; the grid is only repainted.
                    if (dgv.DataSource is BindingSource)
                    {
                        BindingSource bs = dgv.DataSource as BindingSource;
                        if (bs.DataSource is ArrayList)
                        {
                            ArrayList al = bs.DataSource as ArrayList;
                            if (dgv.Columns[e.ColumnIndex] is CalendarColumn)
                                sortValue = "yyyy-MM-dd";
                            if (dgv.Columns[e.ColumnIndex] is TimeColumn)
                                sortValue = "HH:mm";
                            al.Sort(new GridUtils.IfLineSort(currDataPropertyName, sortValue, ref sortAscending));
                            // Reassigning the DataSource makes the BindingSource reset, so the
                            // grid rereads rows in their new order.
                            bs.DataSource = al;

                        }

                    }

                }
                // The repaint shows an ArrayList sorted in place, which raises no change
                // notification.
                dgv.Refresh();
            }
        }
        private static void ctxMS_Opening(object sender, CancelEventArgs e)
        {
            // The menu's Opening event carries no cell, so the cell is found from the cursor's
            // position.
            ContextMenuStrip senderCtx = sender as ContextMenuStrip;
            DataGridView dgv = senderCtx.SourceControl as DataGridView;
            Point pnt = new Point();
            // The GetCursorPos function retrieves the cursor's position, in screen coordinates.
            GetCursorPos(ref pnt);
            // Converts the screen coordinates of the point to client-area coordinates. 
            pnt = dgv.PointToClient(pnt);
            //Retrieving the DataGridView cell under the cursor
            DataGridView.HitTestInfo hit = dgv.HitTest(pnt.X, pnt.Y);
            //Checking if the context menu was opened over a cell or not        
            if (hit.RowIndex < 0 || hit.ColumnIndex < 0)
            {
                // Outside any cell (for example over the empty area), no menu is shown.
                e.Cancel = true;
                return;
            }
            // The Clear items act on whichever cell was right-clicked.
            DataGridViewCell rightClickedCell = dgv.Rows[hit.RowIndex].Cells[hit.ColumnIndex];
            // A cell is displayed when its row and column are; Mono never sets the cell's own flag.
            if (rightClickedCell.OwningRow.Displayed && rightClickedCell.OwningColumn.Displayed)
            {
                // Both items carry the cell in their Tag, so their Click handlers know which cell
                // or row to clear.
                senderCtx.Items[0].Tag = rightClickedCell;
                senderCtx.Items[1].Tag = rightClickedCell;
            }
            else
                e.Cancel = true;
        }

        private static void MenuItemOne_Click(object sender, EventArgs e)
        {
            // A null Value adds no condition in BuildFilter; setting Value raises
            // CellValueChanged, so the caller's handler sees the change.
            DataGridViewCell clickedCell = (sender as ToolStripMenuItem).Tag as DataGridViewCell;
            if (clickedCell != null)
                clickedCell.Value = null;
        }

        private static void MenuItemAll_Click(object sender, EventArgs e)
        {
            DataGridViewCell clickedCell = (sender as ToolStripMenuItem).Tag as DataGridViewCell;
            if (clickedCell != null)
            {
                // Clears the whole filter row, which is the grid's only row.
                DataGridViewRow row = clickedCell.OwningRow;
                foreach (DataGridViewCell cell in row.Cells)
                {
                    cell.Value = null;
                }
            }
        }

        private static void destinationGrid_SelectionChanged(object sender, EventArgs e)
        {
            DataGridView senderGrid = sender as DataGridView;
            // Keeps the single filter row unselected whenever a selection change happens.
            if (senderGrid.Rows.Count > 0)
            {
                senderGrid.Rows[0].Selected = false;
            }
        }

        private static void sourceGrid_Scroll(object sender, ScrollEventArgs e)
        {
            // Vertical scrolling is ignored; with one row the filter grid has nothing to scroll
            // vertically.
            if (e.ScrollOrientation == ScrollOrientation.HorizontalScroll)
            {
                DataGridView dgvSource = sender as DataGridView;
                DataGridView dgvDestin = dgvSource.Tag as DataGridView;

                makeSameWidth(ref dgvSource, ref dgvDestin);
                // The offset from the event is applied after makeSameWidth, so the filter grid
                // lands on the position the event reports.
                dgvDestin.HorizontalScrollingOffset = e.NewValue;
            }
        }

        private static void sourceGrid_ColumnDisplayIndexChanged(object sender, DataGridViewColumnEventArgs e)
        {
            DataGridView dgvSource = sender as DataGridView;
            DataGridView dgvDestin = dgvSource.Tag as DataGridView;
            // Columns are paired by Name, so source columns need unique, non-empty names.
            dgvDestin.Columns[e.Column.Name].DisplayIndex = e.Column.DisplayIndex;
            makeSameWidth(ref dgvSource, ref dgvDestin);
        }

        private static void sourceGrid_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            DataGridView dgvSource = sender as DataGridView;
            DataGridView dgvDestin = dgvSource.Tag as DataGridView;
            // After the single width is copied, a full sync recomputes the padding on the last
            // displayed column.
            dgvDestin.Columns[e.Column.Name].Width = e.Column.Width;
            makeSameWidth(ref dgvSource, ref dgvDestin);
        }

        private static void sourceGrid_ClientSizeChanged(object sender, EventArgs e)
        {
            DataGridView dgvSource = sender as DataGridView;
            DataGridView dgvDestin = dgvSource.Tag as DataGridView;
            // as yields null when the Tag holds no grid, and then nothing is done.
            if (dgvDestin != null)
            {
                // A column missing from the filter grid ends the order copy early, but the width
                // sync still runs.
                try
                {
                    foreach (DataGridViewColumn column in dgvSource.Columns)
                    {
                        dgvDestin.Columns[column.Name].DisplayIndex = column.DisplayIndex;
                    }
                }
                catch { }

                // A size change can show or hide the source's horizontal scroll bar, which changes
                // the padding makeSameWidth adds.
                makeSameWidth(ref dgvSource, ref dgvDestin);
            }
        }

        private static void makeSameWidth(ref DataGridView dgvSource, ref DataGridView dgvDestin)
        {
            try
            {
                // The loop tracks the column shown furthest right (largest DisplayIndex) so that
                // column can be padded.
                int maxDispIndex = -1;
                string maxDispName = "";

                foreach (DataGridViewColumn column in dgvSource.Columns)
                {
                    try
                    {
                        // Starting from -1, the first column is taken even when its DisplayIndex is 0.
                        if (column.DisplayIndex > maxDispIndex)
                        {
                            maxDispIndex = column.DisplayIndex;
                            maxDispName = column.Name;
                        }
                        // Every width is first reset to the source's, so the padding below never
                        // builds up over repeated calls.
                        dgvDestin.Columns[column.Name].Width = column.Width;
                        dgvDestin.Columns[column.Name].Resizable = DataGridViewTriState.False;
                    }
                    catch { }
                }

                // With no source columns maxDispName stays "", this lookup fails, and the outer
                // catch skips the rest, including the offset copy.
                int lastSourcePropWidth = dgvDestin.Columns[maxDispName].Width;

                bool isScrolled = IsHorizontalScrollBarVisible(dgvSource);

                if (isScrolled && maxDispName != "" && dgvDestin.Columns.Count > 0)
                {
                    // Example: a last column 120 pixels wide and a 17-pixel scroll bar give 137.
                    // This applies only while the source shows a horizontal scroll bar.
                    dgvDestin.Columns[maxDispName].Width = lastSourcePropWidth + SystemInformation.VerticalScrollBarWidth;
                }

                // Copies the source's horizontal scroll position after the widths are set.
                dgvDestin.HorizontalScrollingOffset = dgvSource.HorizontalScrollingOffset;
            }
            catch
            {
            }
        }

        public static string BuildFilter(ref DataGridView dgvFXBD)
        {
            // Integer filters match values exactly; NULL rows are not included.
            return BuildFilter(ref dgvFXBD, false);
        }
        /// <summary>
        /// Buduje filtr do zapytania SQL na podstawie informacji wpisanych do
        /// datagridview (FilterGrid)
        /// </summary>
        public static string BuildFilter(ref DataGridView dgvFXBD, bool NULLasEVERY)
        {
            // The "1=1 " base lets every condition start with "AND". Example: cells "Ko" under
            // NAME and 5 under ID give "1=1 AND NAME LIKE 'Ko%' AND ID = 5 ", and an empty row
            // gives "1=1 ".
            string filter = "1=1 ";

            try
            {
                // Only row 0, the filter row from makeFilterGrid, is read. Conditions added before
                // an exception stay in the returned text.
                foreach (DataGridViewCell cell in dgvFXBD.Rows[0].Cells)
                {
                    if (cell.Value != null)
                    {

                        // Text becomes a prefix LIKE match, with single quotes doubled; the
                        // column's DataPropertyName is inserted unquoted.
                        if (cell.Value.GetType() == typeof(string))
                        {
                            string strValue = Convert.ToString(cell.Value);
                            if (strValue.Length > 0)
                            {
                                if (cell.GetType() == typeof(DateRangeCell))
                                {
                                    if (strValue.Trim().Length > 0)
                                    {
                                        // Text "A>B" gives ">= 'A'" and "< DATEADD(dd,1,'B')", so
                                        // every time on day B still matches. Text without '>' adds
                                        // nothing.
                                        string[] arrVal = strValue.Split('>');
                                        if (arrVal.Length > 1)
                                        {
                                            filter += "AND " + cell.OwningColumn.DataPropertyName + " >= '" + arrVal[0].Replace("'", "''") + "' ";
                                            filter += "AND " + cell.OwningColumn.DataPropertyName + " < DATEADD(dd,1,'" + arrVal[1].Replace("'", "''") + "') ";
                                        }
                                    }
                                }
                                else
                                    filter += "AND " + cell.OwningColumn.DataPropertyName + " LIKE '" + strValue.Replace("'", "''") + "%' ";
                            }
                        }
                        if (cell.Value.GetType() == typeof(DateTime) && Convert.ToString(cell.Value).Length > 0)
                        {
                            DateTime dtValue = (DateTime)cell.Value;
                            // A date cell matches the whole day through YEAR, MONTH and DAY; a
                            // time cell matches hour and minute through DATEPART. A DateTime in
                            // any other cell type adds nothing.
                            if (cell.GetType() == typeof(CalendarCell))
                            {
                                filter += "AND YEAR(" + cell.OwningColumn.DataPropertyName + ") = " + dtValue.Year.ToString() + " ";
                                filter += "AND MONTH(" + cell.OwningColumn.DataPropertyName + ") = " + dtValue.Month.ToString() + " ";
                                filter += "AND DAY(" + cell.OwningColumn.DataPropertyName + ") = " + dtValue.Day.ToString() + " ";
                            }
                            else if (cell.GetType() == typeof(TimeCell))
                            {
                                filter += "AND DATEPART(HH, " + cell.OwningColumn.DataPropertyName + ") = " + dtValue.Hour.ToString() + " ";
                                filter += "AND DATEPART(n, " + cell.OwningColumn.DataPropertyName + ") = " + dtValue.Minute.ToString() + " ";
                            }

                        }
                        if (cell.Value.GetType() == typeof(System.Int32))
                        {
                            string strValue = Convert.ToString(cell.Value).Replace("'", "''");
                            // ISNULL(col,v) = v also matches NULL rows: with v = 5,
                            // "ISNULL(STATUS,5) = 5" keeps rows with STATUS 5 or NULL.
                            if (NULLasEVERY)
                                filter += "AND ISNULL(" + cell.OwningColumn.DataPropertyName + "," + strValue + ") = " + strValue + " ";
                            else
                                filter += "AND " + cell.OwningColumn.DataPropertyName + " = " + strValue + " ";
                        }
                        if (cell.Value.GetType() == typeof(System.Boolean))
                        {
                            if ((bool)cell.Value == true)
                                filter += "AND " + cell.OwningColumn.DataPropertyName + " = 1 ";
                            // False matches both 0 and NULL.
                            if ((bool)cell.Value == false)
                                filter += "AND ISNULL(" + cell.OwningColumn.DataPropertyName + ",0) = 0 ";

                        }
                        // Three-state filter cells hold CheckState; Indeterminate adds no
                        // condition. Value types not tested here, such as decimal or long, add
                        // nothing either.
                        if (cell.Value.GetType() == typeof(CheckState))
                        {
                            if ((CheckState)cell.Value == CheckState.Checked)
                                filter += "AND " + cell.OwningColumn.DataPropertyName + " = 1 ";
                            if ((CheckState)cell.Value == CheckState.Unchecked)
                                filter += "AND ISNULL(" + cell.OwningColumn.DataPropertyName + ",0) = 0 ";

                        }

                    }
                }
            }
            catch
            {
            }

            return filter;
        }

        /// <summary>
        /// Buduje filtr do wybrania "TOP xx" w zapytaniu 
        /// </summary>
        public static string BuildTop(ref DataGridView dgv)
        {

            string topQuery = "";
            // A Value that is not a string, or text that does not parse to a number above 0, gives
            // "": "100" gives "TOP 100", while "abc" or "0" gives "".
            string topCount = (dgv.TopLeftHeaderCell.Value as string);

            if (topCount != null)
            {


                int intCount = 0;
                Int32.TryParse(topCount, out intCount);
                if (intCount > 0)
                    topQuery = "TOP " + intCount.ToString();
            }
            return topQuery;
        }

        /// <summary>
        /// Buduje filtr do sortowania zapytania SQL
        /// </summary>
        public static string BuildSortlist(ref DataGridView dgv)
        {
            // Empty when the grid has no SortHelpContainer or no column has been clicked;
            // otherwise the column, plus " DESC" when the stored direction is descending.
            string strSortOrder = "";
            if (dgv.Controls[sortHelpContainerName] != null)
            {
                SortHelpContainer shc = dgv.Controls[sortHelpContainerName] as SortHelpContainer;
                strSortOrder = shc.sortProperty;
                if (strSortOrder.Trim().Length > 0 && !shc.sortAscending)
                    strSortOrder += " DESC";

            }
            return strSortOrder;
        }



        /// <summary>
        /// Dokleja liczbę porządkową ( ) w nagłówku kolumny grida
        /// </summary>
        public static void FormatujNaglowekGrida(ref DataGridView dataGridView, int pierwsza_kolumna)
        {
            // Numbering starts at 1 and counts only visible columns whose index is above
            // pierwsza_kolumna. Example: with 0 and visible columns at 1, 2 and 3, they get ( 1 ),
            // ( 2 ), ( 3 ); hidden columns use no number.
            int numerKolumny = 1;
            foreach (DataGridViewColumn column in dataGridView.Columns)
            {
                if ((dataGridView.Columns.IndexOf(column) > pierwsza_kolumna) && (column.Visible))
                {
                    // The number is appended to the current header text, so a second call adds a
                    // second number line.
                    column.HeaderText = column.HeaderText + Environment.NewLine + string.Format(" ( {0} ) ", numerKolumny);
                    column.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
                    numerKolumny++;
                }
            }
        }

        /// <summary>
        /// Sprawdza czy w kontrolce na której operujemy jest scrollbar pionowy
        /// </summary>
        internal static bool IsVerticalScrollBarVisible(Control ctrl)
        {
            // Scroll bars are found as child VScrollBar controls; before the handle exists the
            // answer is false.
            if (!ctrl.IsHandleCreated) return false;
            foreach (Control c in ctrl.Controls)
            {
                if (c is VScrollBar && c.Visible) return true;
            }
            return false;
        }

        /// <summary>
        /// Sprawdza czy w kontrolce na której operujemy jest scrollbar poziomy
        /// </summary>
        internal static bool IsHorizontalScrollBarVisible(Control ctrl)
        {
            // Same check for a visible child HScrollBar; makeSameWidth pads the last column on
            // this result.
            if (!ctrl.IsHandleCreated) return false;
            foreach (Control c in ctrl.Controls)
            {
                if (c is HScrollBar && c.Visible) return true;
            }
            return false;
        }


        /// <summary>
        /// Klasa opracawająca sortowanie kolumny o określonej nazwie
        /// </summary>
        public class IfLineSort : IComparer
        {
            private string propertyName;
            private bool _ascending;
            private string _formatValue;

            /// <summary>
            /// Tworzy nową instancję klasy sortującej przez daną kolumnę w danej kolejności
            /// </summary>
            public IfLineSort(string propertyName, string formatValue, ref bool ascending)
            {
                // The direction is captured, then the caller's flag is flipped so the next sort is
                // reversed. Example: with GridUtils.sortAscending false, this sort is descending
                // and the flag becomes true.
                this.propertyName = propertyName;
                _ascending = ascending;
                _formatValue = formatValue;
                ascending = !ascending;
            }

            /// <summary>
            /// Porównuje dwa rekordy (wybiera przez nazwę kolumny i poprzez Reflection)
            /// </summary>
            int IComparer.Compare(Object x, Object y)
            {
                int retVal;
                // The property is looked up on each object's own type, so items of different types
                // work if they share the property name; an item without it throws during the sort.
                PropertyInfo pix = x.GetType().GetProperty(propertyName);
                PropertyInfo piy = y.GetType().GetProperty(propertyName);

                object valx = pix.GetValue(x, null);
                object valy = piy.GetValue(y, null);

                // A null sorts before any value (after it when descending), and two nulls are equal.
                if (valx == null || valy == null)
                    return (_ascending ? 1 : -1) * ((valx != null ? 1 : 0) - (valy != null ? 1 : 0));

                // Numeric types compare by the sign of their difference: 3 and 10 give -1, where
                // text comparison would put "10" first. The type checked is x's property type.
                if (IsNumericType(pix.PropertyType))
                    retVal = Math.Sign(Convert.ToDouble(valx) - Convert.ToDouble(valy));
                else
                {
                    // Dates are compared as text in the caller's format. A cast on valy assumes
                    // both values are DateTime.
                    if (valx is DateTime)
                    {
                        DateTime tmpx = (DateTime)valx;
                        string sx = tmpx.ToString(_formatValue);
                        string sy = ((DateTime)valy).ToString(_formatValue);
                        retVal = String.Compare(sx, sy);
                    }
                    else
                    {
                        // Any other type is compared by its ToString text, using culture-sensitive
                        // String.Compare.
                        string strX = valx.ToString();
                        string strY = valy.ToString();
                        retVal = String.Compare(strX, strY);
                    }
                }

                // Descending order negates the result, so equal items stay at 0.
                if (_ascending)
                {
                    return retVal;
                }
                else
                {
                    return -1 * retVal;
                }
            }

            public bool IsNumericType(Type type)
            {
                // Only these exact primitive numeric types and their nullable forms count; enums
                // and other types fall back to text comparison.
                if (type == typeof(byte) || type == typeof(sbyte) ||
                    type == typeof(short) || type == typeof(ushort) ||
                    type == typeof(int) || type == typeof(uint) ||
                    type == typeof(long) || type == typeof(ulong) ||
                    type == typeof(float) || type == typeof(double) || type == typeof(decimal) ||
                    type == typeof(byte?) || type == typeof(sbyte?) ||
                    type == typeof(short?) || type == typeof(ushort?) ||
                    type == typeof(int?) || type == typeof(uint?) ||
                    type == typeof(long?) || type == typeof(ulong?) ||
                    type == typeof(float?) || type == typeof(double?) || type == typeof(decimal?)) return true;

                return false;
            }
        }

        /// <summary>
        /// Klasa trzymająca identyfikatory obiektu do dalszego filtrowania
        /// </summary>
        public class BrowseHistoryKeeper
        {
            /// <summary>
            /// Holds field names and a grid set by the constructor; no code here reads them.
            /// </summary>
            public string ObjectName;
            public string IDField;
            public string IDHField;
            public string IDMField;
            public string MDField;
            public DataGridView DGV;
            public string dgvIDColumnName;

            /// <summary>
            /// An object which records statements from the kept DGV
            /// </summary>
            /// <param name="ObjectName">which part of application is the object from?</param>
            /// <param name="IDField">First level records, usually maindata record, connected to  control results</param>
            /// <param name="IDHField">Second level records, usually history record impacted by maindata record group</param>
            /// <param name="IDMField">Third level records, usually mainhistory record impacted by mainhistory (history) record group  </param>
            /// <param name="MDField">Raw/source data, where local data was created from</param>
            /// <param name="DGV">Datagrid(View) where slavedata is stored</param>
            /// <param name="dgvIDColumnName"> Column name in DGV where all data from FXBD group are kept</param>
            public BrowseHistoryKeeper(string ObjectName, string IDField, string IDHField, string IDMField, string MDField, DataGridView DGV, string dgvIDColumnName)
            {
                this.ObjectName = ObjectName;
                this.IDField = IDField;
                this.IDHField = IDHField;
                this.IDMField = IDMField;
                this.MDField = MDField;
                this.DGV = DGV;
                this.dgvIDColumnName = dgvIDColumnName;
            }
        }
        /// <summary>
        /// Klasa wykorzystywana do binidingu niektórych zakresów słowników
        /// </summary>
        public class ALObject
        {
            /// <summary>
            /// ID and NAME are properties rather than fields, because binding looks up ValueMember
            /// and DisplayMember as properties.
            /// </summary>
            private int? _ID;
            public int? ID
            {
                get { return _ID; }
                set { _ID = value; }
            }

            private string _NAME;
            public string NAME
            {
                get { return _NAME; }
                set { _NAME = value; }
            }

            /// <summary>
            /// ID may be null when the source row's ID is DBNull.
            /// </summary>
            public ALObject(int? ID, string NAME)
            {
                this._ID = ID;
                this._NAME = NAME;
            }

        }

        /// <summary>
        /// Deriving from Control lets the object live in a grid's Controls collection and be found
        /// by Name. The object carries the sort column, the direction and the search callback
        /// between header clicks and BuildSortlist.
        /// </summary>
        public class SortHelpContainer : Control
        {
            /// <summary>
            /// Starts empty, so BuildSortlist returns "" before the first header click.
            /// </summary>
            public string sortProperty = "";
            /// <summary>
            /// Starts false; the first click flips it to true, giving an ascending sort.
            /// </summary>
            public bool sortAscending;
            public EventHandler searchHandler;
            public SortHelpContainer()
                : base()
            {

            }


        }
    }
}
