/*
 * Checks two special grid parts. CalendarColumn's editor must keep a stored time of day and map
 * DBNull in both directions. The top-rows selector that GridUtils.makeTopGrid puts behind the
 * top-left header cell must store the chosen limit where GridUtils.BuildTop reads it. Both tests
 * drive shown forms through the Ui helpers, and they commit choices by calling protected handlers
 * through reflection.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Galnevio.WinFormsHelper.Classes;
using Galnevio.WinFormsHelper.Controls;
using Galnevio.WinFormsHelper.DataGridViewSpecialColumns;
using Xunit;

namespace Galnevio.WinFormsHelper.Tests
{
    public class SpecialColumnsTests
    {
        [Fact]
        public void CalendarCellEditKeepsStoredTimeOfDay()
        {
            DataTable table = new DataTable();
            table.Columns.Add("DATE", typeof(DateTime));
            // The first row carries a 15:30:20 time that the edit must keep; the second holds
            // DBNull.
            table.Rows.Add(new DateTime(2020, 3, 4, 15, 30, 20));
            table.Rows.Add(DBNull.Value);
            DataGridView dgv = new DataGridView { AutoGenerateColumns = false, Dock = DockStyle.Fill };
            dgv.Columns.Add(new CalendarColumn { DataPropertyName = "DATE", Name = "DATE" });
            dgv.DataSource = table;
            using (Form form = Ui.Show(dgv))
            {
                // The cell shows only the date, formatted as yyyy-MM-dd.
                Assert.Equal("2020-03-04", dgv.Rows[0].Cells[0].FormattedValue);
                dgv.CurrentCell = dgv.Rows[0].Cells[0];
                Assert.True(dgv.BeginEdit(true));
                CalendarEditingControl ctl = Assert.IsType<CalendarEditingControl>(dgv.EditingControl);
                Assert.Equal(new DateTime(2020, 3, 4, 15, 30, 20), ctl.Value);
                // A date-only pick of 2021-07-09 is stored as 2021-07-09 15:30:20, so only the
                // date part of the stored value is replaced.
                ctl.Value = new DateTime(2021, 7, 9);
                Assert.True(dgv.EndEdit());
                Assert.Equal(new DateTime(2021, 7, 9, 15, 30, 20), table.Rows[0]["DATE"]);

                // An empty bound date holds DBNull: the picker opens on today and keeps the picked date.
                dgv.CurrentCell = dgv.Rows[1].Cells[0];
                Assert.True(dgv.BeginEdit(true));
                ctl = Assert.IsType<CalendarEditingControl>(dgv.EditingControl);
                Assert.Equal(DateTime.Today, ctl.Value);
                ctl.Value = new DateTime(2022, 1, 2);
                Assert.True(dgv.EndEdit());
                Assert.Equal(new DateTime(2022, 1, 2), table.Rows[1]["DATE"]);

                // Clearing a stored date puts the database null back.
                dgv.Rows[0].Cells[0].Value = DBNull.Value;
                Assert.Equal(DBNull.Value, table.Rows[0]["DATE"]);
            }

            // An unbound cell may hold its date as yyyy-MM-dd text; a DateTime (what .NET's grid
            // commits from the picker) replaces it.
            DataGridView unbound = new DataGridView();
            unbound.Columns.Add(new CalendarColumn());
            // The text value is what the replacement below overwrites.
            unbound.Rows.Add("2020-03-04");
            unbound.Rows[0].Cells[0].Value = new DateTime(2021, 7, 9);
            Assert.Equal(new DateTime(2021, 7, 9), unbound.Rows[0].Cells[0].Value);
        }

        [Fact]
        public void TopLeftSelectorSetsTheLimitThatBuildTopReads()
        {
            int refreshed = 0;
            DataGridView dgv = new DataGridView { Dock = DockStyle.Fill };
            dgv.Columns.Add("NAME", "Name");
            using (Form form = Ui.Show(dgv))
            {
                // makeTopGrid installs the header menu and the refresh callback. The callback
                // counts how often a new limit is committed.
                GridUtils.makeTopGrid(ref dgv, delegate { refreshed++; });
                // Before any choice is made, the limit is 100.
                Assert.Equal("TOP 100", GridUtils.BuildTop(ref dgv));
                Ui.OpenMenu(dgv.TopLeftHeaderCell.ContextMenuStrip, dgv, new System.Drawing.Point(5, 5));
                CtrlTopRowsSelector selector = dgv.Controls.OfType<CtrlTopRowsSelector>().Single();
                Assert.True(selector.Visible);
                Assert.Equal("100", selector.Value);
                // Going by the asserts, index 1 is 50. Committing a selection refreshes once and
                // hides the selector.
                selector.SelectedIndex = 1;
                Ui.Call(selector, typeof(ComboBox), "OnSelectionChangeCommitted", EventArgs.Empty);
                Assert.Equal(1, refreshed);
                Assert.False(selector.Visible);
                Assert.Equal("TOP 50", GridUtils.BuildTop(ref dgv));

                Ui.OpenMenu(dgv.TopLeftHeaderCell.ContextMenuStrip, dgv, new System.Drawing.Point(5, 5));
                // Reopening the menu reuses the same selector, and the selector shows the current
                // limit.
                Assert.Same(selector, dgv.Controls.OfType<CtrlTopRowsSelector>().Single());
                Assert.Equal("50", selector.Value);
                selector.Value = "all";
                // A typed value confirmed with Enter also refreshes. "all" is stored in the header
                // cell, and BuildTop then gives no TOP clause.
                Ui.Call(selector, typeof(CtrlTopRowsSelector), "OnKeyDown", new KeyEventArgs(Keys.Enter));
                Assert.Equal(2, refreshed);
                Assert.Equal("all", dgv.TopLeftHeaderCell.Value);
                Assert.Equal("", GridUtils.BuildTop(ref dgv));
            }
        }
    }
}
