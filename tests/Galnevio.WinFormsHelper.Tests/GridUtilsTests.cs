/*
 * Tests for GridUtils. They cover the filter row and the SQL WHERE text built from it, and
 * header-click sorting both as an ORDER BY list and as in-place sorting of bound lists. They also
 * cover the TOP limit menu, the binders that fill combos, list boxes and grid combo columns from
 * DataSets, and reading and restoring row selection by an ID column. Grids that need handles are
 * shown through Ui.Show inside a using block. Type and ClickHeader drive a grid as a user would,
 * through its editing control and its protected header-click handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Galnevio.WinFormsHelper.Classes;
using Galnevio.WinFormsHelper.DataGridViewSpecialColumns;
using Xunit;

namespace Galnevio.WinFormsHelper.Tests
{
    public class GridUtilsTests
    {
        /// <summary>
        /// ID and DATE are nullable so the comparers can be tried on missing values; PRICE is a
        /// plain decimal for numeric comparison.
        /// </summary>
        public class Item
        {
            public int? ID { get; set; }
            public string NAME { get; set; }
            public DateTime? DATE { get; set; }
            public decimal PRICE { get; set; }
        }

        /// <summary>
        /// Arguments alternate ID then NAME, so Names(2, "Beta", 1, "Alpha") makes two rows; with
        /// no arguments the table is empty, and an odd count throws on the last pair.
        /// </summary>
        private static DataSet Names(params object[] idAndName)
        {
            DataTable table = new DataTable();
            table.Columns.Add("ID", typeof(int));
            table.Columns.Add("NAME", typeof(string));
            for (int i = 0; i < idAndName.Length; i += 2)
                table.Rows.Add(idAndName[i], idAndName[i + 1]);
            DataSet ds = new DataSet();
            ds.Tables.Add(table);
            return ds;
        }

        /// <summary>
        /// Edits through the real editing control on row 0, so the value is parsed and committed as
        /// a typed edit would be; the test fails here if EndEdit does not commit.
        /// </summary>
        private static void Type(DataGridView dgv, int column, string text)
        {
            dgv.CurrentCell = dgv.Rows[0].Cells[column];
            dgv.BeginEdit(true);
            dgv.EditingControl.Text = text;
            Assert.True(dgv.EndEdit());
        }

        private static void ClickHeader(DataGridView dgv, int column)
        {
            // OnColumnHeaderMouseClick is protected, so Ui.Call reaches it by name on the
            // DataGridView type; a row index of -1 marks the header cell.
            Ui.Call(dgv, typeof(DataGridView), "OnColumnHeaderMouseClick", new DataGridViewCellMouseEventArgs(column, -1, 5, 5, new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0)));
        }

        [Fact]
        public void FilterRowBuildsWhereTextFromWhatIsTyped()
        {
            DataGridView source = new DataGridView { Location = new Point(0, 30), Size = new Size(560, 200) };
            source.Columns.Add(new DataGridViewTextBoxColumn { Name = "NAME", DataPropertyName = "NAME" });
            source.Columns.Add(new CalendarColumn { Name = "DATE", DataPropertyName = "DATE" });
            source.Columns.Add(new TimeColumn { Name = "TIME", DataPropertyName = "TIME" });
            source.Columns.Add(new DataGridViewTextBoxColumn { Name = "QTY", DataPropertyName = "QTY", ValueType = typeof(int) });
            source.Columns.Add(new DataGridViewCheckBoxColumn { Name = "PAID", DataPropertyName = "PAID" });
            DataGridView filter = new DataGridView { Size = new Size(560, 25) };
            int changes = 0;
            using (Ui.Show(source, filter))
            {
                Color sourceBack = source.DefaultCellStyle.BackColor;
                // The filter grid is expected to get one editable row with the source's columns. A
                // calendar column becomes a DateRangeColumn bound to the same name, and a
                // check-box column becomes three-state. The source's cell colours stay as they
                // were.
                GridUtils.makeFilterGrid(ref source, ref filter, delegate { changes++; });
                Assert.Equal(sourceBack, source.DefaultCellStyle.BackColor);
                Assert.Equal(1, filter.Rows.Count);
                Assert.IsType<DateRangeColumn>(filter.Columns["DATE"]);
                Assert.Equal("DATE", filter.Columns["DATE"].DataPropertyName);
                Assert.True(((DataGridViewCheckBoxColumn)filter.Columns["PAID"]).ThreeState);
                // With nothing typed, the WHERE text is only the neutral 1=1 term plus a trailing
                // space, the base every condition is appended to.
                Assert.Equal("1=1 ", GridUtils.BuildFilter(ref filter));

                // A width change on a source column must carry over to the filter column of the
                // same name, keeping the two grids aligned.
                source.Columns["QTY"].Width = 77;
                Assert.Equal(77, filter.Columns["QTY"].Width);

                // Text becomes a prefix LIKE, and a single quote in it is doubled, so this cell
                // yields NAME LIKE 'O''Br%'.
                Type(filter, 0, "O'Br");
                // A range is typed as start>end; the end day is included by comparing below the
                // day after it through DATEADD.
                Type(filter, 1, "2020-01-01>2020-01-31");
                // A typed time is matched by hour and by minute as two separate DATEPART terms.
                Type(filter, 2, "12:30");
                // Mono's cells ignore a column's ValueType, so a typed number would stay text there.
                filter.Rows[0].Cells[3].Value = 5;
                filter.Rows[0].Cells[4].Value = CheckState.Checked;
                // At least one callback per edited cell; the count may be higher, because one edit
                // can raise more than one change.
                Assert.True(changes >= 5);
                Assert.Equal("1=1 AND NAME LIKE 'O''Br%' AND DATE >= '2020-01-01' AND DATE < DATEADD(dd,1,'2020-01-31') "
                    + "AND DATEPART(HH, TIME) = 12 AND DATEPART(n, TIME) = 30 AND QTY = 5 AND PAID = 1 ", GridUtils.BuildFilter(ref filter));
                // With true, a number becomes ISNULL(QTY,5) = 5, so rows where QTY is null also
                // match.
                Assert.Contains("AND ISNULL(QTY,5) = 5 ", GridUtils.BuildFilter(ref filter, true));

                filter.Rows[0].Cells[4].Value = CheckState.Unchecked;
                // Unchecked is written as ISNULL(PAID,0) = 0, so a null counts as unchecked.
                Assert.EndsWith("AND ISNULL(PAID,0) = 0 ", GridUtils.BuildFilter(ref filter));
                // A single date with no > is not a range, so no DATE >= term is built for it.
                Type(filter, 1, "2020-01-01");
                Assert.DoesNotContain("DATE >=", GridUtils.BuildFilter(ref filter));
            }
        }

        [Fact]
        public void BuildFilterMatchesCalendarDatesByDayAndBooleans()
        {
            // An ordinary grid works as a filter source too: a calendar value matches by year,
            // month and day, and its 10:00 time plays no part.
            DataGridView dgv = new DataGridView { AllowUserToAddRows = false };
            dgv.Columns.Add(new CalendarColumn { DataPropertyName = "DATE" });
            dgv.Columns.Add(new DataGridViewCheckBoxColumn { DataPropertyName = "PAID" });
            dgv.Columns.Add(new DataGridViewTextBoxColumn { DataPropertyName = "NOTE" });
            dgv.Rows.Add(new DateTime(2021, 2, 3, 10, 0, 0), true, "urgent");
            Assert.Equal("1=1 AND YEAR(DATE) = 2021 AND MONTH(DATE) = 2 AND DAY(DATE) = 3 AND PAID = 1 AND NOTE LIKE 'urgent%' ", GridUtils.BuildFilter(ref dgv));
            dgv.Rows[0].Cells[1].Value = false;
            // False is written the same way as an unchecked box in the filter row.
            Assert.Contains("AND ISNULL(PAID,0) = 0 AND NOTE", GridUtils.BuildFilter(ref dgv));
        }
    
        [Fact]
        public void HeaderClickStoresSortForTheQueryAndTogglesDirection()
        {
            DataGridView dgv = new DataGridView();
            dgv.Columns.Add(new DataGridViewTextBoxColumn { DataPropertyName = "NAME" });
            dgv.Columns.Add(new CalendarColumn { DataPropertyName = "DATE" });
            int searches = 0;
            // The columns switch to programmatic sort mode, so a header click only reaches the
            // helper's handler, which records the sort and calls back.
            GridUtils.makeSortedGrid(ref dgv, delegate { searches++; });
            Assert.Equal("", GridUtils.BuildSortlist(ref dgv));
            Assert.Equal(DataGridViewColumnSortMode.Programmatic, dgv.Columns[0].SortMode);

            // The first click gives ascending, a second click on the same column gives DESC, and a
            // click on another column replaces the list with that column ascending.
            ClickHeader(dgv, 0);
            Assert.Equal("NAME", GridUtils.BuildSortlist(ref dgv));
            ClickHeader(dgv, 0);
            Assert.Equal("NAME DESC", GridUtils.BuildSortlist(ref dgv));
            ClickHeader(dgv, 1);
            Assert.Equal("DATE", GridUtils.BuildSortlist(ref dgv));
            Assert.Equal(3, searches);
        }

        [Fact]
        public void HeaderClickSortsBoundListsInMemory()
        {
            // IDs 9, 10 and 100 sort differently as text ("10" < "100" < "9") and as numbers, so
            // the asserts below accept only numeric order.
            ArrayList list = new ArrayList
            {
                new Item { ID = 9, NAME = "b", DATE = new DateTime(2020, 1, 2, 23, 0, 0) },
                new Item { ID = 10, NAME = "a", DATE = new DateTime(2020, 1, 1) },
                new Item { ID = 100, NAME = "c", DATE = new DateTime(2020, 1, 3) },
            };
            DataGridView dgv = new DataGridView { AutoGenerateColumns = false };
            dgv.Columns.Add(new DataGridViewTextBoxColumn { DataPropertyName = "ID" });
            dgv.Columns.Add(new CalendarColumn { DataPropertyName = "DATE" });
            BindingSource bs = new BindingSource { DataSource = list };
            dgv.DataSource = bs;
            using (Ui.Show(dgv))
            {
                // Without a callback, and with a BindingSource over an ArrayList, a click sorts
                // that list itself.
                GridUtils.makeSortedGrid(ref dgv);
                ClickHeader(dgv, 0);
                int[] first = list.Cast<Item>().Select(i => i.ID.Value).ToArray();
                ClickHeader(dgv, 0);
                int[] second = list.Cast<Item>().Select(i => i.ID.Value).ToArray();
                // The first click's direction is not asserted: only that it is one of the two
                // numeric orders and that the second click reverses it.
                Assert.Equal(new[] { 9, 10, 100 }, first.OrderBy(i => i));
                Assert.Equal(first.Reverse(), second);
                Assert.True(first.SequenceEqual(new[] { 9, 10, 100 }) || first.SequenceEqual(new[] { 100, 10, 9 }));
                // The BindingSource must keep the very same list object, so sorting happens inside
                // it rather than by swapping in a new list.
                Assert.Same(list, bs.DataSource);
                Assert.Equal(second[0], ((Item)dgv.Rows[0].DataBoundItem).ID);
            }

            bool ascending = true;
            // The format makes dates compare by day only. The ref flag is turned around by the
            // constructor: true goes in, false comes out, and this comparer sorts ascending.
            IComparer byDay = new GridUtils.IfLineSort("DATE", "yyyy-MM-dd", ref ascending);
            Assert.False(ascending);
            Assert.True(byDay.Compare(list.Cast<Item>().First(i => i.ID == 9), list.Cast<Item>().First(i => i.ID == 100)) < 0);
            Assert.Equal(0, byDay.Compare(new Item { DATE = new DateTime(2020, 1, 1, 8, 0, 0) }, new Item { DATE = new DateTime(2020, 1, 1, 9, 0, 0) }));
            // A null value sorts before any value in ascending order, and two nulls compare equal.
            Assert.True(byDay.Compare(new Item(), new Item { DATE = DateTime.Now }) < 0);
            Assert.True(byDay.Compare(new Item { DATE = DateTime.Now }, new Item()) > 0);
            Assert.Equal(0, byDay.Compare(new Item(), new Item()));
            // Built with the flag now false, this comparer sorts descending, and a null NAME then
            // comes after a value.
            IComparer byNameDescending = new GridUtils.IfLineSort("NAME", "", ref ascending);
            Assert.True(byNameDescending.Compare(new Item { NAME = "a" }, new Item { NAME = "b" }) > 0);
            Assert.True(byNameDescending.Compare(new Item(), new Item { NAME = "b" }) > 0);
            IComparer byPrice = new GridUtils.IfLineSort("PRICE", "", ref ascending);
            // PRICE compares as a decimal, so 9 comes before 10; as text it would come after.
            Assert.True(byPrice.Compare(new Item { PRICE = 9m }, new Item { PRICE = 10m }) < 0);

            // A list bound directly, with no BindingSource, on a grid never shown: the two clicks
            // must not fail, and the items must stay distinct.
            ArrayList plain = new ArrayList { new Item { ID = 2 }, new Item { ID = 1 } };
            DataGridView unbound = new DataGridView { AutoGenerateColumns = false, DataSource = plain };
            unbound.Columns.Add(new DataGridViewTextBoxColumn { DataPropertyName = "ID" });
            GridUtils.makeSortedGrid(ref unbound);
            ClickHeader(unbound, 0);
            ClickHeader(unbound, 0);
            Assert.NotEqual(((Item)plain[0]).ID, ((Item)plain[1]).ID);
        }

        [Fact]
        public void TopGridAddsRefreshMenuAndLimit()
        {
            DataGridView dgv = new DataGridView();
            int refreshed = 0;
            // makeTopGrid makes the grid editable only from code, sets the limit to TOP 100, and
            // puts a refresh item first in the grid's context menu that runs the callback.
            GridUtils.makeTopGrid(ref dgv, delegate { refreshed++; });
            Assert.Equal(DataGridViewEditMode.EditProgrammatically, dgv.EditMode);
            Assert.Equal("TOP 100", GridUtils.BuildTop(ref dgv));
            dgv.ContextMenuStrip.Items[0].PerformClick();
            Assert.Equal(1, refreshed);
        }
    
        [Fact]
        public void BindersFillListControlsFromDataSetsAndALObjectLists()
        {
            ComboBox combo = new ComboBox();
            ListBox list = new ListBox();
            CheckedListBox checkedList = new CheckedListBox();
            DataGridView grid = new DataGridView();
            grid.Columns.Add(new DataGridViewComboBoxColumn { Name = "KIND" });
            using (Ui.Show(combo, list, checkedList, grid))
            {
                // Rows arrive as Beta then Alpha, yet Alpha with value 1 shows first, so the
                // binder orders by NAME and uses ID as the value.
                GridUtils.BindDataSetToCombo(Names(2, "Beta", 1, "Alpha"), ref combo);
                Assert.Equal("Alpha", combo.Text);
                Assert.Equal(1, combo.SelectedValue);

                GridUtils.BindDataSetToListBox(Names(2, "Beta", 1, "Alpha"), ref list);
                Assert.Equal("Alpha", list.GetItemText(list.Items[0]));

                GridUtils.BindDataSetToCheckedListBox(Names(2, "Beta", 1, "Alpha"), ref checkedList);
                Assert.Equal("Alpha", checkedList.GetItemText(checkedList.Items[0]));

                // The true flag puts an empty entry with ID 0 first, and a DBNull ID becomes a
                // null int?.
                GridUtils.BindDataSetToComboUsingAL(Names(5, "Five", DBNull.Value, "None"), ref combo, true);
                GridUtils.ALObject[] items = ((ArrayList)combo.DataSource).Cast<GridUtils.ALObject>().ToArray();
                Assert.Equal(new int?[] { 0, 5, null }, items.Select(i => i.ID));
                Assert.Equal(new[] { "", "Five", "None" }, items.Select(i => i.NAME));
                Assert.Equal("", combo.GetItemText(combo.Items[0]));
                DataSet codes = Names(3, "Three");
                codes.Tables[0].Columns.Add("CODE");
                codes.Tables[0].Rows[0]["CODE"] = "C3";
                // The extra column name chooses what is displayed, CODE here instead of NAME.
                GridUtils.BindDataSetToComboUsingAL(codes, ref combo, "CODE", false);
                Assert.Equal("C3", combo.GetItemText(combo.Items[0]));
                object before = combo.DataSource;
                // An empty DataSet leaves the combo's current source untouched.
                GridUtils.BindDataSetToComboUsingAL(Names(), ref combo);
                Assert.Same(before, combo.DataSource);

                // The AL variant binds the column to ALObject entries with ID as the value member;
                // the plain variant binds straight to the DataTable with NAME displayed.
                GridUtils.BindComboBoxColumnUsingAL(ref grid, Names(7, "Seven"), "KIND");
                DataGridViewComboBoxColumn column = (DataGridViewComboBoxColumn)grid.Columns["KIND"];
                Assert.Equal("Seven", ((GridUtils.ALObject)((ArrayList)column.DataSource)[0]).NAME);
                Assert.Equal("ID", column.ValueMember);
                GridUtils.BindComboBoxColumn(ref grid, Names(8, "Eight"), "KIND");
                Assert.IsType<DataTable>(column.DataSource);
                Assert.Equal("NAME", column.DisplayMember);

                // The auto variant also fills a custom auto-complete list with the names in sorted
                // order.
                GridUtils.BindDataSetToComboAuto(Names(2, "Beta", 1, "Alpha"), ref combo);
                Assert.Equal(AutoCompleteSource.CustomSource, combo.AutoCompleteSource);
                Assert.Equal(new[] { "Alpha", "Beta" }, combo.AutoCompleteCustomSource.Cast<string>());
            }
        }

        [Fact]
        public void SelectedRowsAreReadAndRestoredById()
        {
            DataGridView grid = new DataGridView { SelectionMode = DataGridViewSelectionMode.FullRowSelect, AllowUserToAddRows = false };
            grid.DataSource = Names(1, "a", 2, "b", 2, "b again", 3, "c").Tables[0];
            DataGridView objects = new DataGridView { SelectionMode = DataGridViewSelectionMode.FullRowSelect, AllowUserToAddRows = false, Left = 300 };
            objects.DataSource = new List<Item> { new Item { ID = 4 }, new Item { ID = 5 } };
            using (Ui.Show(grid, objects))
            {
                GridUtils.deselectRows(ref grid);
                grid.Rows[1].Selected = true;
                grid.Rows[2].Selected = true;
                // Rows 1 and 2 both have ID 2, and GetSelectedRows reports each ID once, as a
                // string.
                Assert.Equal(new[] { "2" }, GridUtils.GetSelectedRows(ref grid, "ID"));

                // TrySelectRows selects every row whose ID is listed. TrySelectRow then leaves
                // only one row selected, the first with ID 2 (index 1), though index 2 matches
                // too.
                GridUtils.TrySelectRows(ref grid, "ID", new List<string> { "1", "3" });
                Assert.Equal(new[] { 0, 3 }, grid.SelectedRows.Cast<DataGridViewRow>().Select(r => r.Index).OrderBy(i => i));
                GridUtils.TrySelectRow(ref grid, "ID", "2");
                Assert.Equal(1, grid.SelectedRows.Cast<DataGridViewRow>().Single().Index);
                GridUtils.deselectRows(ref grid);
                Assert.Empty(grid.SelectedRows);

                // A grid bound to objects reads ID from their property rather than from a DataRow
                // column.
                GridUtils.deselectRows(ref objects);
                objects.Rows[1].Selected = true;
                Assert.Equal(new[] { "5" }, GridUtils.GetSelectedRows(ref objects, "ID"));
                GridUtils.TrySelectRows(ref objects, "ID", new List<string> { "4" });
                Assert.True(objects.Rows[0].Selected);
            }

            // ExistValue finds the value both in a DataTable set directly as the source and after
            // the binder has set one.
            ListBox ids = new ListBox { DataSource = Names(1, "a", 2, "b").Tables[0] };
            Assert.True(GridUtils.ExistValue(2, ids, "ID"));
            Assert.False(GridUtils.ExistValue(3, ids, "ID"));
            GridUtils.BindDataSetToListBox(Names(1, "a", 2, "b"), ref ids);
            Assert.True(GridUtils.ExistValue(2, ids, "ID"));

            DataSet names = Names(1, "a", 2, "b", 3, "c");
            ComboBox bound = new ComboBox();
            GridUtils.BindDataSetToCombo(names, ref bound);
            // FilterDataSet returns the matching rows in a new DataSet and leaves the original
            // table's default view, also bound to a combo here, at all three rows.
            DataSet filtered = GridUtils.FilterDataSet(names, "ID > 1");
            Assert.Equal(new[] { "b", "c" }, filtered.Tables[0].Rows.Cast<DataRow>().Select(r => r["NAME"]));
            Assert.Equal(3, names.Tables[0].DefaultView.Count);

            DataGridView headers = new DataGridView();
            headers.Columns.Add("A", "A");
            headers.Columns.Add("B", "B");
            headers.Columns.Add("C", "C");
            headers.Columns.Add("D", "D");
            headers.Columns["C"].Visible = false;
            // With 0 passed, A keeps its text and the hidden C is skipped; the other visible
            // columns are numbered from 1 on a new header line, so B gets 1 and D gets 2.
            GridUtils.FormatujNaglowekGrida(ref headers, 0);
            Assert.Equal(new[] { "A", "B" + Environment.NewLine + " ( 1 ) ", "C", "D" + Environment.NewLine + " ( 2 ) " },
                headers.Columns.Cast<DataGridViewColumn>().Select(c => c.HeaderText));
        }
    }
}
