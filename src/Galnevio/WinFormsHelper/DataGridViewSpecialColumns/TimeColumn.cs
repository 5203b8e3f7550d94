using System;
using System.Windows.Forms;

namespace Galnevio.WinFormsHelper.DataGridViewSpecialColumns
{
    /// <summary>
    /// Column of TimeCells: a DateTime shown and typed as HH:mm.
    /// </summary>
    public class TimeColumn : DataGridViewColumn
    {
        public TimeColumn() : base(new TimeCell())
        {
        }
    }

    public class TimeCell : DataGridViewTextBoxCell
    {
        public TimeCell()
        {
            this.Style.Format = "HH:mm";
        }

        public override Type ValueType
        {
            get { return typeof(DateTime); }
        }
    }
}
