using System.Windows.Forms;

namespace Galnevio.WinFormsHelper.DataGridViewSpecialColumns
{
    /// <summary>
    /// Text column of a filter row where a date range is typed as "from>to" (GridUtils.BuildFilter).
    /// </summary>
    public class DateRangeColumn : DataGridViewColumn
    {
        public DateRangeColumn() : base(new DateRangeCell())
        {
        }
    }

    public class DateRangeCell : DataGridViewTextBoxCell
    {
    }
}
