using System;
using System.Windows.Forms;
using Quest.PowerGUI;
using Quest.PowerGUI.ScriptEditor;

namespace DebuggerOptionsExample
{
    /// <summary>
    /// The host's part: the editor settings loaded, the dialog shown, the choices saved on OK.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            using (SettingsManager settings = new XMLSettingsManager())
            {
                settings.Load();
                EditorSettings.Load(settings);
                using (DebuggerOptionsForm dialog = new DebuggerOptionsForm())
                {
                    if (dialog.ShowDialog() == DialogResult.OK)
                    {
                        EditorSettings.Save(settings);
                        settings.Save();
                    }
                }
            }
        }
    }
}
