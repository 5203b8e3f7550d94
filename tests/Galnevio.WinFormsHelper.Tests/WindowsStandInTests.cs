/*
 * Covers helpers that reach native Windows calls: HiPerfTimer, FormsMessages.ShowDateForm_KeyUp,
 * and the filter-row context menu from GridUtils.makeFilterGrid. Each test checks only what
 * managed code can see, such as elapsed seconds, DropDown events, cell values and menu visibility.
 * Messages are pumped so that queued native work has run before the asserts.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Galnevio.WinFormsHelper.Classes;
using Xunit;

namespace Galnevio.WinFormsHelper.Tests
{
    /// <summary>
    /// Jobs that reach Windows calls, run here through stubs/winapi.c.
    /// </summary>
    public class WindowsStandInTests
    {
        [Fact]
        public void HiPerfTimerMeasuresSeconds()
        {
            HiPerfTimer timer = new HiPerfTimer();
            timer.Start();
            Thread.Sleep(50);
            timer.Stop();
            // Duration is in seconds, so a 50 ms sleep must give at least 0.05. The upper bound of
            // 5 only catches a wrong unit.
            Assert.InRange(timer.Duration, 0.05, 5);
        }

        [Fact]
        public void SpaceOpensTheDatePickersCalendar()
        {
            DateTimePicker picker = new DateTimePicker { Location = new Point(10, 10), Width = 150 };
            int dropDowns = 0;
            picker.DropDown += delegate { dropDowns++; };
            picker.KeyUp += FormsMessages.ShowDateForm_KeyUp;
            using (Ui.Show(picker))
            {
                // Any key other than space is left unhandled and opens nothing, even after 300 ms
                // of pumping.
                KeyEventArgs other = new KeyEventArgs(Keys.A);
                FormsMessages.ShowDateForm_KeyUp(picker, other);
                Ui.Pump(300);
                Assert.False(other.Handled);
                Assert.Equal(0, dropDowns);

                KeyEventArgs space = new KeyEventArgs(Keys.Space);
                // Space is marked handled at once, but the drop-down arrives later through the
                // message queue, so PumpUntil waits for it.
                FormsMessages.ShowDateForm_KeyUp(picker, space);
                Assert.True(space.Handled);
                Assert.True(Ui.PumpUntil(() => dropDowns == 1));
            }
        }

        [Fact]
        public void FilterCellMenuClearsOneCellOrTheRow()
        {
            DataGridView source = new DataGridView { Location = new Point(0, 40), Size = new Size(400, 200) };
            source.Columns.Add("NAME", "Name");
            source.Columns.Add("CITY", "City");
            DataGridView filter = new DataGridView { Location = new Point(0, 0), Size = new Size(400, 30) };
            using (Form form = Ui.Show(source, filter))
            {
                GridUtils.makeFilterGrid(ref source, ref filter, null);
                Ui.Pump();
                filter.Rows[0].Cells[0].Value = "Ann";
                filter.Rows[0].Cells[1].Value = "Rome";
                // The menu hangs on the column's cell template, so every cell in the column shares
                // it.
                ContextMenuStrip menu = filter.Columns[1].CellTemplate.ContextMenuStrip;
                Rectangle cell = filter.GetCellDisplayRectangle(1, 0, true);

                // The cursor sits over cell (1,0). Menu item 0 then clears only that cell, and
                // item 1 clears the whole filter row.
                Cursor.Position = filter.PointToScreen(new Point(cell.X + 5, cell.Y + 5));
                Ui.OpenMenu(menu, filter, new Point(cell.X + 5, cell.Y + 5));
                Assert.True(menu.Visible);
                menu.Items[0].PerformClick();
                Assert.Null(filter.Rows[0].Cells[1].Value);
                Assert.Equal("Ann", filter.Rows[0].Cells[0].Value);

                filter.Rows[0].Cells[1].Value = "Rome";
                Ui.OpenMenu(menu, filter, new Point(cell.X + 5, cell.Y + 5));
                menu.Items[1].PerformClick();
                Assert.True(filter.Rows[0].Cells.Cast<DataGridViewCell>().All(c => c.Value == null));

                menu.Close();
                // With the cursor away from the filter's cells, opening the menu leaves it hidden.
                Cursor.Position = form.PointToScreen(new Point(500, 300));
                Ui.OpenMenu(menu, filter, new Point(5, 5));
                Assert.False(menu.Visible);
            }
        }
    }
}
