/*
 * Lets a DataGridView cell be edited in a drop-down combo box by building the grid's
 * editing-control contract on top of ComboBox. The grid sets the owning grid and row index, pushes
 * the cell value in through EditingControlFormattedValue, and reads it back through that property
 * or GetEditingControlFormattedValue, whose read also writes the combo text into the grid's
 * current cell.
 */
using System.Windows.Forms;

namespace Quest.PowerGUI.UI.WinForm.Controls
{
    /// <summary>
    /// Based on <see href="http://msdn2.microsoft.com/en-us/library/7y1w281y(VS.80).aspx">MSDN example</see>
    /// DataGridViewComboBoxCell: Custom Editing Control Sample
    /// </summary>
    class DataGridViewComboBoxCellEditingCtrl : ComboBox, IDataGridViewEditingControl
    {
        #region IDataGridViewEditingControl Members

        DataGridView dataGridView;

        public DataGridView EditingControlDataGridView
        {
            get { return dataGridView; }
            set { dataGridView = value; }
        }

        /// <summary>
        /// Only stored and returned; nothing in this class sets it when the text changes.
        /// </summary>
        bool valueChanged;
        public object EditingControlFormattedValue
        {
            get
            {
                // Reading has a side effect: the grid's current cell takes the text, so
                // EditingControlDataGridView must be assigned first or this throws.
                dataGridView.CurrentCell.Value = this.Text;

                return this.Text;
            }
            set
            {
                // Null becomes an empty string; any other value shows as its ToString result.
                this.Text = value == null ? string.Empty : value.ToString();
            }
        }

        public bool EditingControlValueChanged
        {
            get { return valueChanged; }
            set { valueChanged = value; }
        }
        int rowIndex;
        public int EditingControlRowIndex
        {
            get { return rowIndex; }
            set { rowIndex = value; }
        }
        public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
        {

        }
        public bool EditingControlWantsInputKey(Keys keyData, bool dataGridViewWantsInputKey)
        {
            return false;
        }

        public Cursor EditingPanelCursor
        {
            get { return this.Cursor; }
        }

        public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
        {
            return EditingControlFormattedValue;
        }

        public void PrepareEditingControlForEdit(bool selectAll)
        {

        }

        public bool RepositionEditingControlOnValueChange
        {
            get { return false; }
        }

        #endregion

        protected override bool ProcessKeyMessage(ref Message m)
        {
            // Returning false without calling the base reports every key message as not handled by
            // this control.
            return false; 
        }
    }
}
