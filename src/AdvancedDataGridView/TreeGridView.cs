using System.Windows.Forms;

namespace AdvancedDataGridView
{
    /// <summary>
    /// Grid of head rows (level 1) and the line rows under them (level 2). Its rows are
    /// TreeGridNodes, and column 0 holds TreeGridCells.
    /// </summary>
    public class TreeGridView : DataGridView
    {
        /// <summary>
        /// Set by the program once the nested grids are built; DataGridViewDGVCell paints nothing
        /// until then.
        /// </summary>
        public bool initialized = false;

        /// <summary>
        /// Index of the DataGridViewDGVColumn.
        /// </summary>
        public int DGVColumnIdx;

        public TreeGridView()
        {
            this.RowTemplate = new TreeGridNode();
        }
    }

    public class TreeGridNode : DataGridViewRow
    {
        /// <summary>
        /// 1 for a head row, 2 for the line row under it.
        /// </summary>
        public int Level = 1;

        public bool IsExpanded = true;
    }

    /// <summary>
    /// Cell of column 0; its level is its row's.
    /// </summary>
    public class TreeGridCell : DataGridViewTextBoxCell
    {
        public int Level
        {
            get { return ((TreeGridNode)this.OwningRow).Level; }
        }
    }
}
