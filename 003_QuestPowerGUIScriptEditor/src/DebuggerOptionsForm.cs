using System;
using System.Windows.Forms;

namespace Quest.PowerGUI.ScriptEditor
{
    /// <summary>
    /// This dialog is displayed when the user wants to change the debugger options
    /// </summary>
    public partial class DebuggerOptionsForm : Form
    {
        /// <summary>
        /// Default class constructor
        /// </summary>
        public DebuggerOptionsForm()
        {
            InitializeComponent();
            // Both radio buttons mirror the one stored flag, overriding the designer default that
            // checks radioButton1.
            radioButton1.Checked = !EditorSettings.DebugInNewRunspace;
            radioButton2.Checked = EditorSettings.DebugInNewRunspace;
            checkBoxLoadProfiles.Checked = EditorSettings.LoadProfiles;
        }

        /// <summary>
        /// "OK" button handler. Save the configuration values and closes the form
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OKButton_Click(object sender, EventArgs e)
        {
            // Only radioButton1 is read. The two buttons share a group, so exactly one is checked.
            EditorSettings.DebugInNewRunspace = !radioButton1.Checked;
            EditorSettings.LoadProfiles = checkBoxLoadProfiles.Checked;
            // Setting DialogResult closes the modal dialog. The settings are changed in memory
            // only here.
            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// "Cancel" button handler. Closes the form without saving 
        /// the values that the user has changed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CancelButton_Click(object sender, EventArgs e)
        {
            // Cancel leaves EditorSettings untouched.
            this.DialogResult = DialogResult.Cancel;
        }
    }
}
