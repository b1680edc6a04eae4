using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Quest.PowerGUI.Engine.Shell;
using Quest.PowerGUI.UI.WinForm;
using Xunit;

namespace Quest.PowerGUI.Tests
{
    public class MainFormTests
    {
        /// <summary>
        /// Runs the main window as the program does, taking each step once the one before it holds;
        /// closes it at the end.
        /// </summary>
        private static void Drive(IViewPart main, params Func<bool>[] steps)
        {
            Form form = (Form)main;
            int step = 0;
            DateTime deadline = DateTime.Now.AddSeconds(60);
            Timer timer = new Timer();
            timer.Interval = 200;
            timer.Tick += (s, e) =>
            {
                if (step < steps.Length && steps[step]()) step++;
                if (step == steps.Length || DateTime.Now > deadline)
                {
                    timer.Stop();
                    form.Close();
                }
            };
            timer.Start();
            main.Show();
            Assert.True(step == steps.Length, "stopped at step " + step);
        }

        internal static T Find<T>(Control root) where T : Control
        {
            foreach (Control c in root.Controls)
            {
                T found = c as T ?? Find<T>(c);
                if (found != null) return found;
            }
            return null;
        }

        private static TreeNode Node(TreeView tree, string text)
        {
            foreach (TreeNode tn in tree.Nodes[0].Nodes)
            {
                if (tn.Text == text) return tn;
            }
            return null;
        }

        [Fact]
        public void ClickedNodeFillsTheGrid()
        {
            XMLSettingsManager settings = TestSettings.Fresh();
            CmdLetImporter.ImportCommands(settings);
            using (HostFactory factory = HostFactory.Create(settings))
            {
                MainForm main = (MainForm)factory.MainHost;
                TreeView tree = Find<TreeView>(main);
                DataGridView grid = Find<DataGridView>(main);
                TextBox output = Find<TextBox>(main);
                Drive(main,
                    () => { tree.SelectedNode = Node(tree, "Processes"); return true; },
                    () => grid.Rows.Count > 0 || output.Text.Length > 0);
                Assert.Equal("", output.Text);
                DataTable table = (DataTable)grid.DataSource;
                Assert.Equal(new List<string> { "ProcessName", "Id", "WorkingSet64" }, Columns(table));
                ((IHostPart)main).Shutdown();
            }
        }

        private static List<string> Columns(DataTable table)
        {
            List<string> names = new List<string>();
            foreach (DataColumn c in table.Columns) names.Add(c.ColumnName);
            return names;
        }
    }
}
