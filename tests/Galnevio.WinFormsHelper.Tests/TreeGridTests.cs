/*
 * Builds a TreeGridView whose second column holds a nested DataGridView for every row. Head rows
 * (level 1) and line rows (level 2) alternate. The tests check each child grid's data, columns,
 * event wiring, width syncing and snapshot painting. The constructor keeps a fixed order: tree
 * columns and rows, the two templates, then the parallel dataGridViewList and bindSourceList
 * arrays with one entry per row, then BindDGVandBindingSources, then InitDGV for each cell, and
 * initialized last. Child and Cell look up a row's grid and its tree cell.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using AdvancedDataGridView;
using Xunit;

namespace Galnevio.WinFormsHelper.Tests
{
    /// <summary>
    /// Three head rows and their line rows, built as a program builds them.
    /// </summary>
    public class TreeGridTests
    {
        /// <summary>
        /// Without the placeholder row, Rows.Add(data.Length) creates exactly six rows, one for
        /// each table.
        /// </summary>
        private readonly TreeGridView tree = new TreeGridView { AllowUserToAddRows = false, Size = new Size(560, 360) };
        private readonly DataGridViewDGVColumn column = new DataGridViewDGVColumn { Width = 300 };
        /// <summary>
        /// These tables are keyed by event name and hold the handlers that NewDGV wires to the
        /// nested grids. Head grids log Click and MouseDown, and line grids log Click only.
        /// </summary>
        private readonly Hashtable headEvents = new Hashtable(), lineEvents = new Hashtable();
        private readonly List<object> headClicks = new List<object>(), lineClicks = new List<object>();

        private static DataGridView Template(params string[] columns)
        {
            DataGridView template = new DataGridView();
            foreach (string name in columns)
                template.Columns.Add(new DataGridViewTextBoxColumn { Name = name, DataPropertyName = name, Width = 60 });
            return template;
        }

        private static DataTable Table(string column, params string[] values)
        {
            DataTable table = new DataTable();
            table.Columns.Add(column);
            table.Columns.Add("OTHER");
            foreach (string value in values)
                table.Rows.Add(value, "x");
            return table;
        }

        public TreeGridTests()
        {
            // Head tables with NUMBER alternate with line tables with ITEM; data[i] goes to row i.
            // Every row also has OTHER set to "x".
            object[] data = { Table("NUMBER", "FV/1"), Table("ITEM", "Paper", "Ink"), Table("NUMBER", "FV/2"), Table("ITEM", "Pens"), Table("NUMBER", "FV/3"), Table("ITEM", "Clips") };
            headEvents["Click"] = new EventHandler((s, e) => headClicks.Add(s));
            headEvents["MouseDown"] = new MouseEventHandler((s, e) => headClicks.Add(s));
            lineEvents["Click"] = new EventHandler((s, e) => lineClicks.Add(s));
            // Column 0 holds the tree cell. DGVColumnIdx tells the tree which column holds the
            // nested grids.
            tree.Columns.Add(new DataGridViewColumn(new TreeGridCell()) { Width = 20 });
            tree.Columns.Add(column);
            tree.DGVColumnIdx = column.Index;
            tree.Rows.Add(data.Length);
            column.HeadTemplateGridView = Template("NUMBER", "OTHER");
            column.LineTemplateGridView = Template("ITEM", "OTHER");
            column.dataGridViewList = new DataGridView[data.Length];
            column.bindSourceList = new BindingSource[data.Length];
            for (int i = 0; i < data.Length; i++)
            {
                // Even rows become level 1 and odd rows level 2, so row 0 is a head, row 1 a line,
                // row 2 a head, and so on.
                int level = i % 2 + 1;
                ((TreeGridNode)tree.Rows[i]).Level = level;
                tree.Rows[i].Height = 55;
                column.dataGridViewList[i] = column.NewDGV(level, i, column.HeadTemplateGridView, column.LineTemplateGridView, headEvents, lineEvents);
                // Mono's grid throws when a grid showing its new row loses its data source, as InitDGV does.
                column.dataGridViewList[i].AllowUserToAddRows = false;
                column.bindSourceList[i] = new BindingSource();
            }
            // This runs only once both arrays hold a grid and a binding source for every row.
            column.BindDGVandBindingSources();
            for (int i = 0; i < data.Length; i++)
                Cell(i).InitDGV(i, data[i]);
            // This is set last, after every cell has its data.
            tree.initialized = true;
        }

        private DataGridViewDGVCell Cell(int row)
        {
            return (DataGridViewDGVCell)tree.Rows[row].Cells[column.Index];
        }

        private DataGridView Child(int row)
        {
            return column.dataGridViewList[row];
        }

        [Fact]
        public void EveryRowShowsItsOwnChildGrid()
        {
            using (Form form = Ui.Show(tree))
            {
                // Each row's grid shows the first value of its own table.
                Assert.Equal(new[] { "FV/1", "Paper", "FV/2", "Pens" }, Enumerable.Range(0, 4).Select(i => Child(i).Rows[0].Cells[0].Value));
                Assert.Same(column.bindSourceList[3], Child(3).DataSource);
                // Row 1's table has Paper and Ink, so its grid has two data rows.
                Assert.Equal(2, Child(1).Rows.Cast<DataGridViewRow>().Count(r => !r.IsNewRow));
                Assert.Equal(new[] { "NUMBER", "ITEM", "NUMBER", "ITEM" }, Enumerable.Range(0, 4).Select(i => Child(i).Columns[0].Name));
                // Only the first head grid and the first line grid show column headers; later rows
                // hide them.
                Assert.Equal(new[] { true, true, false, false }, Enumerable.Range(0, 4).Select(i => Child(i).ColumnHeadersVisible));
                // A click on each grid reaches the handler table for its level, with the grid
                // itself as sender.
                for (int i = 0; i < 4; i++)
                    Ui.Call(Child(i), typeof(Control), "OnClick", EventArgs.Empty);
                Assert.Equal(new object[] { Child(0), Child(2) }, headClicks);
                Assert.Equal(new object[] { Child(1), Child(3) }, lineClicks);
                Assert.Same(Child(1), Cell(1).InnerDataGridView);
            }
        }

        [Fact]
        public void ColumnWidthFollowsTheFirstHeadAndLineGrids()
        {
            using (Ui.Show(tree))
            {
                // Widening OTHER in the first head grid copies the width to the other head grids
                // and the head template, but not to the line grids. The tree column becomes 210,
                // the head grid's 60 + 150.
                Child(0).Columns[1].Width = 150;
                Assert.Equal(150, Child(2).Columns[1].Width);
                Assert.Equal(150, column.HeadTemplateGridView.Columns["OTHER"].Width);
                Assert.Equal(60, Child(1).Columns[1].Width);
                Assert.Equal(210, column.Width);

                // A width change in the first line grid reaches the other line grids, including
                // row 5, and the line template, but leaves the head template alone.
                Child(1).Columns[1].Width = 90;
                Assert.Equal(90, Child(5).Columns[1].Width);
                Assert.Equal(90, column.LineTemplateGridView.Columns["OTHER"].Width);
                Assert.Equal(150, column.HeadTemplateGridView.Columns["OTHER"].Width);
            }
        }

        [Fact]
        public void CellsPaintSnapshotsOnceInitialized()
        {
            using (Ui.Show(tree))
            {
                // Painting turns each cell's formatted value into a Bitmap of its hidden child
                // grid.
                tree.Refresh();
                Bitmap snapshot = Assert.IsType<Bitmap>(Cell(4).FormattedValue);
                Assert.False(Child(4).Visible);
                Assert.Equal(Child(4).Size, snapshot.Size);
                // 120 is the width of the two 60-pixel template columns, and the height is the sum
                // of the child's row heights.
                Assert.Equal(120, snapshot.Width);
                Assert.Equal(Child(4).Rows.Cast<DataGridViewRow>().Sum(r => r.Height), snapshot.Height);
                Color before = snapshot.GetPixel(5, 5);

                // showDGV shows the child grid for editing. Ending an edit hides it again, and the
                // new snapshot includes the red cell at pixel (5,5).
                Cell(4).showDGV();
                Assert.True(Child(4).Visible);
                Child(4).Rows[0].Cells[0].Style.BackColor = Color.Red;
                Child(4).CurrentCell = Child(4).Rows[0].Cells[1];
                Child(4).BeginEdit(true);
                Child(4).EndEdit();
                Assert.False(Child(4).Visible);
                Assert.NotEqual(before, ((Bitmap)Cell(4).FormattedValue).GetPixel(5, 5));

                // A grid shown shrunk to its cell is grown again when new data of the same size comes.
                Cell(1).showDGV();
                // While shown, the grid is shrunk to its row's height of 55.
                Assert.Equal(tree.Rows[1].Height, Child(1).Height);
                Cell(1).InitDGV(1, Table("ITEM", "Glue", "Tape"));
                Assert.Equal(((Bitmap)Cell(1).FormattedValue).Size, Child(1).Size);
                Assert.Equal(67, Child(1).Height);
            }
        }

        [Fact]
        public void MouseDownOnACellForwardsToTheHeadHandlers()
        {
            using (Form form = Ui.Show(tree))
            {
                // The form is moved so that screen and client coordinates differ. The cursor and
                // the event args both point 10 pixels inside row 2's nested-grid cell.
                form.Location = new Point(150, 120);
                Ui.Pump();
                Rectangle bounds = tree.GetCellDisplayRectangle(column.Index, 2, false);
                Point inCell = new Point(bounds.X + 10, bounds.Y + 10);
                Cursor.Position = tree.PointToScreen(inCell);
                Ui.Call(tree, typeof(DataGridView), "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, inCell.X, inCell.Y, 0));
                // Row 2 is a head row, so its grid is the sender logged by the head MouseDown
                // handler. The cell becomes current and its grid is shown.
                Assert.Equal(new object[] { Child(2) }, headClicks);
                Assert.Same(Cell(2), tree.CurrentCell);
                Assert.True(Child(2).Visible);

                // A row whose cell has no nested grid takes the click without one.
                tree.Height = 400;
                // The added row 6 has no entry in the grid lists. The taller grid gives it room on
                // screen.
                tree.Rows.Add();
                bounds = tree.GetCellDisplayRectangle(column.Index, 6, false);
                inCell = new Point(bounds.X + 10, bounds.Y + 10);
                Cursor.Position = tree.PointToScreen(inCell);
                Ui.Call(tree, typeof(DataGridView), "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, inCell.X, inCell.Y, 0));
                Assert.Same(Cell(6), tree.CurrentCell);
                // The click logs no new head event.
                Assert.Single(headClicks);
            }
        }
    }
}
