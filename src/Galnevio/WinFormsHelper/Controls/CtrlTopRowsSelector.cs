using System;
using System.Windows.Forms;

namespace Galnevio.WinFormsHelper.Controls
{
    /// <summary>
    /// Editable list of row limits shown in a grid's top-left corner. Choosing an item or pressing
    /// Enter raises ValueSelected; setting Value does not.
    /// </summary>
    public class CtrlTopRowsSelector : ComboBox
    {
        public DataGridView dgv;

        public event EventHandler ValueSelected;

        public CtrlTopRowsSelector(DataGridView dgv)
        {
            this.dgv = dgv;
            this.DropDownStyle = ComboBoxStyle.DropDown;
            this.Items.AddRange(new object[] { "10", "50", "100", "500", "1000" });
        }

        public string Value
        {
            get { return this.Text; }
            set { this.Text = value; }
        }

        protected override void OnSelectionChangeCommitted(EventArgs e)
        {
            base.OnSelectionChangeCommitted(e);
            // The chosen item becomes the text before the handlers read Value.
            if (this.SelectedItem != null)
                this.Text = this.SelectedItem.ToString();
            if (ValueSelected != null)
                ValueSelected(this, EventArgs.Empty);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.Enter && ValueSelected != null)
            {
                e.Handled = true;
                ValueSelected(this, EventArgs.Empty);
            }
        }
    }
}
