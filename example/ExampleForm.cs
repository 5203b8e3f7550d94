/*
 * Builds a demo window that binds a small orders table to a resizable grid with a calendar date
 * column and attaches the filter-row, TOP-limit and header-sort helpers from GridUtils to that
 * grid. Every helper's change callback runs ShowSql, which reads the grid's current state back
 * through BuildTop, BuildFilter and BuildSortlist and shows the resulting query in a label. Below
 * it, a tree grid shows alternating head and line tables as nested grids. A date picker with a
 * shared key handler and a text box with a decimal-places limit fill the side.
 */
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using AdvancedDataGridView;
using Galnevio.WinFormsHelper.Classes;
using Galnevio.WinFormsHelper.DataGridViewSpecialColumns;
using WinFormsHelper;
using WinFormsHelper.Classes;

namespace Galnevio.WinFormsHelper.Example
{
    /// <summary>
    /// One form with the library's controls as a program uses them.
    /// </summary>
    public class ExampleForm : Form
    {
        private ResizableDatagridView grid = new ResizableDatagridView();
        /// <summary>
        /// Filter row for grid: makeFilterGrid gives it one column per grid column, and BuildFilter
        /// reads the WHERE text back from it.
        /// </summary>
        private DataGridView filterGrid = new DataGridView();
        private Label sqlLabel = new Label();
        private DateTimePicker datePicker = new DateTimePicker();
        private TextBox amountBox = new TextBox();
        private TextBoxDecimalPlacesBlocker blocker = new TextBoxDecimalPlacesBlocker();
        private TreeGridView treeGrid = new TreeGridView();

        public ExampleForm()
        {
            this.Text = "Galnevio.WinFormsHelper example";
            this.ClientSize = new Size(760, 560);

            DataTable orders = new DataTable();
            orders.Columns.Add("ID", typeof(int));
            orders.Columns.Add("NAME", typeof(string));
            orders.Columns.Add("DATE", typeof(DateTime));
            orders.Rows.Add(1, "Alpha", new DateTime(2024, 1, 15, 9, 30, 0));
            orders.Rows.Add(2, "Beta", new DateTime(2024, 2, 20, 14, 0, 0));
            orders.Rows.Add(3, "Gamma", new DateTime(2024, 3, 25, 17, 45, 0));

            // Auto generation is off so only the three columns declared here show, letting DATE
            // use a CalendarColumn.
            grid.AutoGenerateColumns = false;
            grid.Columns.Add(new DataGridViewTextBoxColumn { Name = "ID", DataPropertyName = "ID", HeaderText = "ID" });
            grid.Columns.Add(new DataGridViewTextBoxColumn { Name = "NAME", DataPropertyName = "NAME", HeaderText = "Name" });
            grid.Columns.Add(new CalendarColumn { Name = "DATE", DataPropertyName = "DATE", HeaderText = "Date" });
            grid.DataSource = new BindingSource { DataSource = orders };
            // The filter row sits just above the grid at the same x and width of 440, so its
            // columns line up with the grid's.
            grid.SetBounds(10, 40, 440, 180);
            filterGrid.SetBounds(10, 10, 440, 25);
            sqlLabel.SetBounds(10, 225, 740, 20);
            datePicker.SetBounds(470, 10, 150, 25);
            amountBox.SetBounds(470, 45, 150, 25);
            treeGrid.SetBounds(10, 250, 740, 300);
            // The nested grids are built before the tree grid joins the form, so they bind once.
            BuildTreeGrid();
            this.Controls.AddRange(new Control[] { filterGrid, grid, sqlLabel, datePicker, amountBox, treeGrid });

            // A ref argument must match the parameter type exactly, so the ResizableDatagridView
            // field is passed through a DataGridView local.
            DataGridView source = grid;
            GridUtils.makeFilterGrid(ref source, ref filterGrid, delegate { ShowSql(); });
            GridUtils.makeTopGrid(ref source, delegate { ShowSql(); });
            GridUtils.makeSortedGrid(ref source, delegate { ShowSql(); });
            // Run once so the label shows the starting query before any change, for example SELECT
            // TOP 100 * FROM ORDERS WHERE 1=1 with an empty filter row and no sort.
            ShowSql();

            datePicker.KeyUp += FormsMessages.ShowDateForm_KeyUp;
            // Under Mono a click does not take the keys from a grid's editing box, so the picker starts focused.
            this.Shown += delegate { datePicker.Focus(); };
            // Hooks the box so a digit typed beyond the allowed places after the separator is cut;
            // the default is two places.
            blocker.AddHandler(amountBox);
        }

        private void ShowSql()
        {
            DataGridView source = grid;
            string sort = GridUtils.BuildSortlist(ref source);
            // BuildFilter's text ends with a space, which is why ORDER BY needs none of its own;
            // with NAME sorted descending this gives ... WHERE 1=1 ORDER BY NAME DESC.
            sqlLabel.Text = "SELECT " + GridUtils.BuildTop(ref source) + " * FROM ORDERS WHERE " + GridUtils.BuildFilter(ref filterGrid)
                + (sort.Length > 0 ? "ORDER BY " + sort : "");
        }

        /// <summary>
        /// Makes a grid with no rows or data source whose text columns bind by the given names; it
        /// is passed to NewDGV as the head or line pattern.
        /// </summary>
        private static DataGridView Template(string name, params string[] columns)
        {
            DataGridView template = new DataGridView { Name = name };
            foreach (string column in columns)
                template.Columns.Add(new DataGridViewTextBoxColumn { Name = column, DataPropertyName = column, HeaderText = column });
            return template;
        }

        /// <summary>
        /// Columns get no type, so every value is stored as a string; a row array longer than the
        /// column list makes Rows.Add throw.
        /// </summary>
        private static DataTable Table(string[] columns, params object[][] rows)
        {
            DataTable table = new DataTable();
            foreach (string column in columns)
                table.Columns.Add(column);
            foreach (object[] row in rows)
                table.Rows.Add(row);
            return table;
        }

        /// <summary>
        /// Setup order matters: columns first, then DGVColumnIdx from the details column, then both
        /// templates and the rows. After that, each row gets one nested grid and one BindingSource,
        /// and BindDGVandBindingSources runs. InitDGV on each cell with its table comes last, and
        /// only then is initialized set.
        /// </summary>
        private void BuildTreeGrid()
        {
            string[] head = { "NUMBER", "CUSTOMER" };
            string[] line = { "ITEM", "QTY" };
            // Even indexes hold head tables and odd ones the line tables that follow them, which
            // the level rule in the loop relies on.
            object[] data =
            {
                Table(head, new object[] { "FV/1", "Alpha" }),
                Table(line, new object[] { "Paper", "10" }, new object[] { "Ink", "2" }),
                Table(head, new object[] { "FV/2", "Beta" }),
                Table(line, new object[] { "Pens", "5" }),
            };

            // With no new-row placeholder, the row count is exactly data.Length, so every row
            // index matches an entry in data, dataGridViewList and bindSourceList.
            treeGrid.AllowUserToAddRows = false;
            treeGrid.Columns.Add(new DataGridViewColumn(new TreeGridCell()) { Name = "NODE", Width = 20 });
            DataGridViewDGVColumn column = new DataGridViewDGVColumn { Name = "DETAILS", Width = 400 };
            treeGrid.Columns.Add(column);
            treeGrid.DGVColumnIdx = column.Index;
            column.HeadTemplateGridView = Template("head", head);
            column.LineTemplateGridView = Template("line", line);
            treeGrid.Rows.Add(data.Length);

            column.dataGridViewList = new DataGridView[data.Length];
            column.bindSourceList = new BindingSource[data.Length];
            for (int i = 0; i < data.Length; i++)
            {
                // Indexes 0 and 2 give level 1 for heads; 1 and 3 give level 2 for lines.
                int level = i % 2 == 0 ? 1 : 2;
                ((TreeGridNode)treeGrid.Rows[i]).Level = level;
                treeGrid.Rows[i].Height = 70;
                column.dataGridViewList[i] = column.NewDGV(level, i, column.HeadTemplateGridView, column.LineTemplateGridView, new Hashtable(), new Hashtable());
                column.bindSourceList[i] = new BindingSource();
            }
            // Called only once both lists hold an entry for every row.
            column.BindDGVandBindingSources();
            for (int i = 0; i < data.Length; i++)
                ((DataGridViewDGVCell)treeGrid.Rows[i].Cells[column.Index]).InitDGV(i, data[i]);
            treeGrid.initialized = true;
        }

        /// <summary>
        /// Windows Forms needs a single-threaded apartment on its UI thread, for example for the
        /// clipboard and common dialogs.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            Application.Run(new ExampleForm());
        }
    }
}
