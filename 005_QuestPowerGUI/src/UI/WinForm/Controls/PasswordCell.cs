/*
 * Masks password values in a DataGridView text cell. Editing happens in a PasswordEditingCtrl, and
 * display shows a fixed five-character mask for any non-empty string, so the shown text does not
 * reveal the length, or an empty string otherwise.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace Quest.PowerGUI.UI.WinForm.Controls
{
    /// <summary>
    /// Provides hidden text editor for password editing.
    /// Password char is obtained from default system password char.
    /// </summary>
    internal class PasswordCell : DataGridViewTextBoxCell
    {
        public PasswordCell()
        {
            // A temporary editing control is created and disposed only to read the mask character
            // it takes from the system password setting.
            using (PasswordEditingCtrl passwordCtrl = new PasswordEditingCtrl())
                m_passwordChar = passwordCtrl.PasswordChar;
        }

        private char m_passwordChar;

        public override Type EditType
        {
            get
            {
                return typeof(PasswordEditingCtrl);
            }
        }

        public override object DefaultNewRowValue
        {
            get
            {
                return string.Empty;
            }
        }

        protected override object GetFormattedValue(object value, int rowIndex,
            ref DataGridViewCellStyle cellStyle,
            TypeConverter valueTypeConverter,
            TypeConverter formattedValueTypeConverter,
            DataGridViewDataErrorContexts context)
        {

            string strVal = value as string;

            if (!string.IsNullOrEmpty(strVal))
            {
                // With mask character c, both "abc" and "longpassword" display as "ccccc".
                return string.Format("{0}{0}{0}{0}{0}", m_passwordChar);
            }

            // Null, empty or non-string values display as empty text.
            return DefaultNewRowValue;
        }
    }

}
