using System;
using System.Globalization;
using System.Windows.Forms;

namespace Galnevio.WinFormsHelper.DataGridViewSpecialColumns
{
    /// <summary>
    /// Date picker hosted by CalendarCell while its value is edited. A change marks the grid's cell
    /// dirty, so the edit is committed through CalendarCell.SetValue.
    /// </summary>
    public class CalendarEditingControl : DateTimePicker, IDataGridViewEditingControl
    {
        private DataGridView dataGridView;
        private bool valueChanged = false;
        private int rowIndex;

        public CalendarEditingControl()
        {
            this.Format = DateTimePickerFormat.Custom;
            this.CustomFormat = "yyyy-MM-dd";
        }

        /// <summary>
        /// Takes a DateTime or null; null, for an empty cell, shows today's date.
        /// </summary>
        public new object Value
        {
            get { return base.Value; }
            set { base.Value = value == null ? DateTime.Today : (DateTime)value; }
        }

        public object EditingControlFormattedValue
        {
            get { return base.Value.ToString("yyyy-MM-dd"); }
            set
            {
                // Only another date changes the value, so the stored time of day is kept.
                DateTime date;
                if (DateTime.TryParseExact(value as string, "yyyy-MM-dd", null, DateTimeStyles.None, out date) && date != base.Value.Date)
                    base.Value = date;
            }
        }

        public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
        {
            return EditingControlFormattedValue;
        }

        public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
        {
            this.Font = dataGridViewCellStyle.Font;
            this.CalendarForeColor = dataGridViewCellStyle.ForeColor;
            this.CalendarMonthBackground = dataGridViewCellStyle.BackColor;
        }

        public int EditingControlRowIndex
        {
            get { return rowIndex; }
            set { rowIndex = value; }
        }

        public bool EditingControlWantsInputKey(Keys key, bool dataGridViewWantsInputKey)
        {
            // The picker keeps the keys that move between and change the date parts.
            switch (key & Keys.KeyCode)
            {
                case Keys.Left:
                case Keys.Up:
                case Keys.Down:
                case Keys.Right:
                case Keys.Home:
                case Keys.End:
                case Keys.PageDown:
                case Keys.PageUp:
                    return true;
                default:
                    return !dataGridViewWantsInputKey;
            }
        }

        public void PrepareEditingControlForEdit(bool selectAll)
        {
        }

        public bool RepositionEditingControlOnValueChange
        {
            get { return false; }
        }

        public DataGridView EditingControlDataGridView
        {
            get { return dataGridView; }
            set { dataGridView = value; }
        }

        public bool EditingControlValueChanged
        {
            get { return valueChanged; }
            set { valueChanged = value; }
        }

        public Cursor EditingPanelCursor
        {
            get { return base.Cursor; }
        }

        protected override void OnValueChanged(EventArgs eventargs)
        {
            valueChanged = true;
            if (this.EditingControlDataGridView != null)
                this.EditingControlDataGridView.NotifyCurrentCellDirty(true);
            base.OnValueChanged(eventargs);
        }
    }
}
