/*
 * Grid text editor that hides typed characters behind the system password character.
 */
using System.Windows.Forms;

namespace Quest.PowerGUI.UI.WinForm.Controls
{
    internal class PasswordEditingCtrl : DataGridViewTextBoxEditingControl
    {
        public PasswordEditingCtrl()
        {
            this.UseSystemPasswordChar = true;
        }
    }
}
