/*
 * Exercises ResizableDatagridView's Ctrl+C/Ctrl+V handling, context menu and column sizing against
 * four Row objects bound through a BindingSource. Each test shows the grid, sets a selection with
 * Select, fires the key handler through Ui.Call, and reads back cell values or the bound Row
 * objects. The context menu is reached through the private contextMenu field by reflection, so
 * renaming that field or its items breaks these tests. xUnit builds a new instance for each test,
 * so the grid and list start fresh every time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using WinFormsHelper;
using Xunit;

namespace Galnevio.WinFormsHelper.Tests
{
    public class ResizableDatagridViewTests
    {
        /// <summary>
        /// The tests read column 0 as A, column 1 as B and column 2 as C, as the asserts against
        /// source[2].B show.
        /// </summary>
        public class Row
        {
            public string A { get; set; }
            public string B { get; set; }
            public string C { get; set; }
        }

        private readonly BindingSource source = new BindingSource();
        /// <summary>
        /// With AllowUserToAddRows off, no placeholder row follows the data, so Rows.Count equals
        /// the list's count. The 400 width is the room ResizeColumn has to fit into.
        /// </summary>
        private readonly ResizableDatagridView grid = new ResizableDatagridView { AllowUserToAddRows = false, Width = 400 };

        public ResizableDatagridViewTests()
        {
            source.DataSource = new List<Row>
            {
                new Row { A = "a0", B = "b0", C = "c0" },
                new Row { A = "a1", B = "b1", C = "c1" },
                new Row { A = "a2", B = "b2", C = "c2" },
                new Row { A = "a3", B = "b3", C = "c3" },
            };
            grid.DataSource = source;
        }

        /// <summary>
        /// Arguments are column,row pairs. Setting the first pair as CurrentCell also selects that
        /// cell, so the selection is cleared again before exactly the listed cells are marked. For
        /// example, Select(0, 0, 1, 1) makes (0,0) current and selects two diagonal cells.
        /// </summary>
        private void Select(params int[] columnAndRow)
        {
            grid.ClearSelection();
            grid.CurrentCell = grid.Rows[columnAndRow[1]].Cells[columnAndRow[0]];
            grid.ClearSelection();
            for (int i = 0; i < columnAndRow.Length; i += 2)
                grid.Rows[columnAndRow[i + 1]].Cells[columnAndRow[i]].Selected = true;
        }

        private void Press(Keys keys)
        {
            // Keys.Control is always added, so Press(Keys.C) reaches the handler as Ctrl+C.
            Ui.Call(grid, typeof(ResizableDatagridView), "OnKeyUp", new KeyEventArgs(keys | Keys.Control));
        }

        private string Value(int column, int row)
        {
            return (string)grid.Rows[row].Cells[column].Value;
        }

        private ToolStripItem MenuItem(string name)
        {
            // Reflection reads the private contextMenu field, so the menu's items can be checked
            // without opening it on screen.
            ContextMenuStrip menu = (ContextMenuStrip)typeof(ResizableDatagridView).GetField("contextMenu", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(grid);
            return menu.Items[name];
        }

        [Fact]
        public void CtrlCAndCtrlVCopyACellBlockSkippingBlockedCells()
        {
            using (Ui.Show(grid))
            {
                // Going by the asserts below, this blocks column 2 of row 3, which still reads c3
                // after the paste.
                grid.AddBlockedCell(3, 2);
                // This is a 2x2 block, columns 0–1 of rows 0–1, so four cells are copied.
                Select(0, 0, 1, 0, 0, 1, 1, 1);
                Press(Keys.C);
                Assert.Equal(4, grid.ClipCells.Count);
                // Each source cell moves one column right and two rows down: a0 goes to (1,2), b0
                // to (2,2), a1 to (1,3), and b1 is dropped at the blocked (2,3).
                Select(1, 2);
                Press(Keys.V);
                Assert.Equal(new[] { "a2", "a0", "b0" }, new[] { Value(0, 2), Value(1, 2), Value(2, 2) });
                Assert.Equal(new[] { "a3", "a1", "c3" }, new[] { Value(0, 3), Value(1, 3), Value(2, 3) });
                // The pasted value reaches the bound Row object, not only the displayed cell.
                Assert.Equal("a0", ((Row)source[2]).B);

                grid.BlockedColumns.Add(0);
                Select(0, 0);
                Press(Keys.V);
                Assert.Equal("a0", Value(0, 0));

                // Offsets hold past row 1000.
                source.DataSource = Enumerable.Range(0, 1003).Select(i => new Row { A = "a" + i }).ToList();
                // A single cell is copied from (0,1001) and pasted at (1,1002), so a1001 must
                // arrive one column right and one row down.
                Select(0, 1001);
                Press(Keys.C);
                Select(1, 1002);
                Press(Keys.V);
                Assert.Equal("a1001", Value(1, 1002));
            }
        }

        [Fact]
        public void ContextMenuCopiesAndPastesAndRefusesBadSelections()
        {
            using (Ui.Show(grid))
            {
                Select(2, 0);
                // ShowMenu sets up the menu's items. With nothing copied yet, Paste must be
                // disabled.
                grid.ShowMenu(5, 5);
                Assert.False(MenuItem("miPaste").Enabled);
                // Copying through the menu fills the clipboard with c0, which enables Paste the
                // next time the menu is shown.
                MenuItem("miCopy").PerformClick();
                Select(2, 1);
                grid.ShowMenu(5, 5);
                Assert.True(MenuItem("miPaste").Enabled);
                MenuItem("miPaste").PerformClick();
                Assert.Equal("c0", Value(2, 1));

                // Two diagonal cells do not form one rectangle. Ctrl+C must show exactly one
                // message box and clear the selection. Ui.AnswerBoxes returns the texts of the
                // boxes shown while the action runs.
                Select(0, 0, 1, 1);
                List<string> boxes = Ui.AnswerBoxes(() => Press(Keys.C));
                Assert.Contains("Operacja kopiowania dla kilku zakresów nie jest możliwa.", Assert.Single(boxes));
                Assert.Empty(grid.SelectedCells);

                // A one-row, two-column strip pasted at column 2 would need a column 3, which does
                // not exist. The paste is refused with one message, and c3 stays.
                Select(0, 0, 1, 0);
                Press(Keys.C);
                Select(2, 3);
                boxes = Ui.AnswerBoxes(() => Press(Keys.V));
                Assert.Contains("Obszar kopiowania wykracza poza rozmiar tabeli", Assert.Single(boxes));
                Assert.Equal("c3", Value(2, 3));

                // An empty grid has no current cell: the menu offers no paste and Ctrl+V does nothing.
                source.DataSource = new List<Row>();
                Assert.Null(grid.CurrentCell);
                grid.ShowMenu(5, 5);
                Assert.False(MenuItem("miPaste").Enabled);
                // No assert follows; the call must simply return without throwing.
                Press(Keys.V);
            }
        }

        [Fact]
        public void WholeRowsRaiseCopyRowEventAndPastePastTheEndAddsRows()
        {
            List<CopyRowEventAgrs> copied = new List<CopyRowEventAgrs>();
            // Every raise of CopyRowEvent appends its event args.
            grid.CopyRowEvent += copied.Add;
            using (Ui.Show(grid))
            {
                // Selecting whole rows, rather than their cells, is what makes the copy a row copy
                // with RowCopy set.
                grid.ClearSelection();
                grid.Rows[0].Selected = true;
                grid.Rows[1].Selected = true;
                Press(Keys.C);
                Assert.True(grid.RowCopy);
                grid.ClearSelection();
                grid.CurrentCell = grid.Rows[2].Cells[0];
                grid.Rows[2].Selected = true;
                grid.Rows[3].Selected = true;
                Press(Keys.V);
                // Rows 0 and 1 pasted onto rows 2 and 3 raise one event per row. The pairs are
                // sorted because the order in which they are raised is not checked.
                Assert.Equal(new[] { "0>2", "1>3" }, copied.Select(c => c.OldRowIndex + ">" + c.NewRowIndex).OrderBy(s => s));

                // Pasting rows 1–2 at row 3 would need row 4, which does not exist. Answering Yes
                // to the prompt grows the list to 5 rows. Column 0's copies land in column 1,
                // which is B.
                grid.AllowToAddRowsOnPaste = true;
                Select(0, 1, 0, 2);
                Press(Keys.C);
                Select(1, 3);
                List<string> boxes = Ui.AnswerBoxes(() => Press(Keys.V), "Yes");
                Assert.Contains("czy chcesz dodać nowe wiersze", Assert.Single(boxes));
                Assert.Equal(5, source.Count);
                Assert.Equal("a1", ((Row)source[3]).B);
                Assert.Equal("a2", ((Row)source[4]).B);
            }
        }

        [Fact]
        public void ResizeColumnFitsTextWithinTheGrid()
        {
            using (Ui.Show(grid))
            {
                grid.Columns[1].MinimumWidth = 30;
                grid.ResizeColumn(1, "a very long text that is much wider than the grid itself can show");
                // Without AllowToResize, the column keeps its default width of 100 whatever the
                // text.
                Assert.Equal(100, grid.Columns[1].Width);

                grid.AllowToResize = true;
                grid.ResizeColumn(1, "a very long text that is much wider than the grid itself can show");
                // Over-long text is capped so the column fits inside the grid: the grid width
                // minus column 0, the row headers and 20.
                Assert.Equal(grid.Width - grid.Columns[0].Width - grid.RowHeadersWidth - 20, grid.Columns[1].Width);
                grid.CurrentCell = grid.Rows[0].Cells[0];
                grid.ResizeColumn(1, "x");
                // One character is narrower than the minimum, so the width stops at MinimumWidth,
                // 30.
                Assert.Equal(30, grid.Columns[1].Width);
                grid.ResizableColumnIndex = 2;
                // An index of -1 resizes the column named by ResizableColumnIndex. Only a range is
                // checked, because the measured text width depends on the font.
                grid.ResizeColumn(-1, "wider text");
                Assert.InRange(grid.Columns[2].Width, 31, 200);
            }
        }
    }
}
