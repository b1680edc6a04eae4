using System;
using System.Management.Automation.Runspaces;
using System.Windows.Forms;
using Quest.PowerGUI;
using Quest.PowerGUI.Engine.Shell;
using Quest.PowerGUI.ScriptEditor.Shared;

namespace HelpExample
{
    /// <summary>
    /// The host's part: the help of the command named on the command line (get-process when none
    /// is) in the help window; a link in it opens that command's help.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            using (SettingsManager settings = new XMLSettingsManager())
            using (Runspace runspace = RunspaceFactory.CreateRunspace())
            using (HelpInfo window = new HelpInfo())
            {
                settings.Load();
                runspace.Open();
                window.HelpRequested += (sender, topic) => window.UpdateData(CmdLetImporter.GetCmdLetHelpInfo(topic, runspace, settings));
                window.PrepareData(CmdLetImporter.GetCmdLetHelpInfo(args.Length > 0 ? args[0] : "get-process", runspace, settings));
                Application.Run(window);
            }
        }
    }
}
