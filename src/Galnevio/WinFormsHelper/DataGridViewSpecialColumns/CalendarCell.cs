using System;
using System.Windows.Forms;
using Galnevio.WinFormsHelper.Classes;
using System.Globalization;

namespace Galnevio.WinFormsHelper.DataGridViewSpecialColumns
{
	public class CalendarCell : DataGridViewTextBoxCell
	{


        public bool SummmaryCell { get; set; }
        public CalendarCell()
        {
            // Values are shown as yyyy-MM-dd.
            this.Style.Format = "yyyy-MM-dd";
        }

        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            // Mono's text-box cell puts its own TextBox in place of the editing control here, so
            // only the .NET base runs.
            if (Type.GetType("Mono.Runtime") == null)
                base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);
            CalendarEditingControl ctl = this.DataGridView.EditingControl as CalendarEditingControl;
            ctl.KeyUp += new KeyEventHandler(ctl_KeyUp);
            if (this.GetValue(rowIndex) != null && !Convert.IsDBNull(this.GetValue(rowIndex)))
            {

                DateTime temp;
                String date = this.GetValue(rowIndex).ToString() ;
                // Stored values that are not yyyy-MM-dd strings are assumed to be DateTime values
                // and cast directly.
                if ( !DateTime.TryParseExact( date, "yyyy-MM-dd", null, DateTimeStyles.None, out temp ) )
                {
                    ctl.Value = (DateTime)this.GetValue( rowIndex );
                }
                else
                {
                    ctl.Value = temp;
                }
            }
            else
            {
                ctl.Value = null;
            }
        }

        void ctl_KeyUp(object sender, KeyEventArgs e)
        {
        }

        public override Type EditType
        {
            get
            {
                return typeof(CalendarEditingControl);
            }
        }
        public override Type ValueType
        {
            get
            {
                return typeof(DateTime);
            }
        }


        public override object DefaultNewRowValue
        {
            get
            {
                return DateTime.Now;
            }
        }
        protected override bool SetValue(int rowIndex, object value)
        {
            // When both the old and new values exist, Utils.ConcatDateTime combines the new date
            // with the old value before storing; a null or an empty DBNull on either side is stored as given.
            if (this.Value != null && !Convert.IsDBNull(this.Value) && value != null && !Convert.IsDBNull(value))
            {
                /**********KONWERSJE DATY*********/

                DateTime temp;
                DateTime temp1;
                // A yyyy-MM-dd string as the old value means a new string value is parsed with the
                // same format, while a DateTime from the picker is taken as is; otherwise both are
                // cast to DateTime.
                if ( DateTime.TryParseExact( this.Value.ToString(), "yyyy-MM-dd", null, DateTimeStyles.None, out temp ) )
                {
                    temp1 = DateTime.ParseExact( this.Value.ToString(), "yyyy-MM-dd", null );
                    DateTime temp2 = (Utils.ConcatDateTime( value is DateTime ? (DateTime)value : DateTime.ParseExact( value.ToString(), "yyyy-MM-dd", null ), temp1 )).Value;
                    return base.SetValue( rowIndex, temp2 );
                }
                else
                {
                    temp1 = (DateTime)this.Value;
                    DateTime temp2 = Utils.ConcatDateTime( (DateTime)value, temp1 ).Value;
                    return base.SetValue( rowIndex, temp2 );
                }
                
            }
            else
            {
                return base.SetValue(rowIndex, value);
            }
        }
	}
}
