/*
 * Drives the real main window end to end. Start repeats the program's startup: it loads the stored
 * settings, builds a HostFactory, shows a splash screen while the command catalogue is loaded or
 * imported, and hands the main form to Drive. A timer in Drive checks one step condition per tick
 * until the form closes. On close the parts are shut down and the settings and catalogue are
 * saved, so a second Start sees what the first one kept. The tests cover state kept across starts,
 * tree nodes filling the grid, actions over selected rows, profile output, and host prompts
 * answered in dialog forms through Find, Dialog and Answer.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Reflection;
using Quest.PowerGUI.Engine.Base;
using Quest.PowerGUI.Engine.Shared;
using Quest.PowerGUI.UI.WinForm.Controls;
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
            // The deadline closes the form anyway, so a step that never holds fails the assertion
            // instead of hanging the run.
            DateTime deadline = DateTime.Now.AddSeconds(60);
            Timer timer = new Timer();
            // Each 200 ms tick checks at most one step and moves on only when it returns true; a
            // false step is checked again on the next tick.
            timer.Interval = 200;
            timer.Tick += (s, e) =>
            {
                if (step < steps.Length && steps[step]()) step++;
                // Once every step has held, or time is up, the timer stops and the form is closed.
                if (step == steps.Length || DateTime.Now > deadline)
                {
                    timer.Stop();
                    form.Close();
                }
            };
            timer.Start();
            // The assertion after this relies on Show returning only once the timer has closed the
            // form.
            main.Show();
            // The message gives the index of the step that never held, such as "stopped at step 1"
            // when the second step did not.
            Assert.True(step == steps.Length, "stopped at step " + step);
        }

        /// <summary>
        /// Depth-first search in Controls order; a control of type T that fails match still has its
        /// children searched, and the first match found is returned, or null if none.
        /// </summary>
        internal static T Find<T>(Control root, Func<T, bool> match = null) where T : Control
        {
            foreach (Control c in root.Controls)
            {
                T found = c as T;
                if (found == null || (match != null && !match(found))) found = Find<T>(c, match);
                if (found != null) return found;
            }
            return null;
        }

        private static TreeNode Node(TreeView tree, string text)
        {
            // Only the direct children of the first root node are searched, by exact text; null if
            // none matches.
            foreach (TreeNode tn in tree.Nodes[0].Nodes)
            {
                if (tn.Text == text) return tn;
            }
            return null;
        }

        private static MonadShell ShellOf(MainForm main)
        {
            // The shell is read from MainForm's private m_Shell field by reflection.
            return (MonadShell)typeof(MainForm).GetField("m_Shell", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(main);
        }

        /// <summary>
        /// A start as the program makes it: splash, catalogue, main window; on close the parts are
        /// shut down and the settings and the catalogue saved.
        /// </summary>
        private static void Start(Func<MainForm, Func<bool>[]> steps)
        {
            // Start reads the stored settings with a new manager; each test calls
            // TestSettings.Fresh beforehand.
            XMLSettingsManager settings = new XMLSettingsManager();
            settings.Load();
            using (HostFactory factory = HostFactory.Create(settings))
            {
                using (new SplashScreen(factory.CreateSplashScreen))
                {
                    // The catalogue is imported from the engine only when none is saved yet.
                    if (!MonadCommandFactory.LoadCommands(settings))
                        CmdLetImporter.ImportCommands(settings);
                    using (factory.Application)
                    {
                        MainForm main = (MainForm)factory.MainHost;
                        Drive(main, steps(main));
                        ((IHostPart)main).Shutdown();
                        settings.Save();
                    }
                }
            }
            // A later new XMLSettingsManager can load this catalogue, so SaveCommands stores it on
            // its own, after settings.Save.
            MonadCommandFactory.SaveCommands(settings);
        }

        [Fact]
        public void SizeSnapInsAndCatalogueAreKeptAcrossStarts()
        {
            // The test snap-in is registered so AddPSSnapIn can find it.
            SnapInTests.Register();
            TestSettings.Fresh();
            Start(main => new Func<bool>[]
            {
                () => Find<TreeView>(main).Nodes[0].Nodes.Count == 5 && Application.OpenForms.Count == 1,
                () => { main.Size = new Size(700, 500); return ((IShellPart)ShellOf(main)).AddPSSnapIn("TestSnapIn"); }
            });
            // The catalogue was stored when the first start closed.
            Assert.True(MonadCommandFactory.LoadCommands(new XMLSettingsManager()));

            DataTable greeting = null;
            Start(main => new Func<bool>[]
            {
                () =>
                {
                    // get-greeting comes from the snap-in added in the first start, so it runs
                    // only if the snap-in was kept; the step repeats each tick until the size has
                    // also been restored.
                    greeting = ((IShellPart)ShellOf(main)).Invoke(new MonadScriptBlock("get-greeting again"));
                    return main.Size == new Size(700, 500);
                }
            });
            // The greeting echoes its argument: "again" gives "Hello, again".
            Assert.Equal("Hello, again", greeting.Rows[0][MonadShell.EmptyColumnName]);
        }

        [Fact]
        public void ClickedNodeShowsItsPropertiesSortedAndFiltered()
        {
            TestSettings.Fresh();
            DataGridView grid = null;
            List<object> names = new List<object>();
            Start(main =>
            {
                TreeView tree = Find<TreeView>(main);
                grid = Find<DataGridView>(main);
                return new Func<bool>[]
                {
                    () => { tree.SelectedNode = Node(tree, "Processes"); return true; },
                    () => grid.Rows.Count > 0,
                    () =>
                    {
                        foreach (DataRow row in ((DataTable)grid.DataSource).Rows) names.Add(row["ProcessName"]);
                        // The node shows only these three columns, in this order.
                        Assert.Equal(new List<string> { "ProcessName", "Id", "WorkingSet64" }, TestSettings.Columns((DataTable)grid.DataSource));
                        // The node's first child is a filtered view; every row it shows has a
                        // WorkingSet64 above 50,000,000.
                        tree.SelectedNode = Node(tree, "Processes").Nodes[0];
                        return true;
                    },
                    () => grid.Rows.Count > 0
                };
            });
            List<object> sorted = new List<object>(names);
            // Process names are expected in ordinal, case-insensitive order.
            sorted.Sort((x, y) => string.Compare((string)x, (string)y, StringComparison.OrdinalIgnoreCase));
            Assert.Equal(sorted, names);
            foreach (DataRow row in ((DataTable)grid.DataSource).Rows)
            {
                Assert.True((long)row["WorkingSet64"] > 50000000);
            }
        }

        private static ExecutableAction PaneAction(MainForm main, string caption)
        {
            // The action pane's link label whose text matches the caption holds its
            // ExecutableAction in Tag.
            return (ExecutableAction)Find<LinkLabel>(main.ActionsCtrl, l => l.Text == caption).Tag;
        }

        [Fact]
        public void ActionRunsOverTheSelectedRowsAndToolOnItsOwn()
        {
            TestSettings.Fresh();
            string dir = TestSettings.TempDir();
            File.WriteAllText(Path.Combine(dir, "a.txt"), "123456");
            File.WriteAllText(Path.Combine(dir, "b.txt"), "12345678901");
            // The sizes are 6, 11 and 5 bytes, so largest first gives b.txt (11), a.txt (6), c.csv
            // (5).
            File.WriteAllText(Path.Combine(dir, "c.csv"), "12345");
            string cwd = Environment.CurrentDirectory;
            // The Files node lists the current directory; the old directory is restored in
            // finally.
            Environment.CurrentDirectory = dir;
            DataGridView grid = null;
            List<object> result = new List<object>();
            object policy = null;
            int expected = -1;
            try
            {
                Start(main =>
                {
                    TreeView tree = Find<TreeView>(main);
                    grid = Find<DataGridView>(main);
                    return new Func<bool>[]
                    {
                        () => { tree.SelectedNode = Node(tree, "Files"); return true; },
                        () => grid.Rows.Count == 3,
                        () =>
                        {
                            // Neither the rows' order nor its reverse is the largest-first one.
                            grid.SelectAll();
                            // The action runs over the rows selected just before it.
                            PaneAction(main, "Largest first").DoAction();
                            return true;
                        },
                        () => grid.Rows.Count == 3 && (string)grid.Rows[0].Cells["Name"].Value == "b.txt",
                        () =>
                        {
                            foreach (DataGridViewRow row in grid.Rows) result.Add(row.Cells["Name"].Value);
                            // This tool runs without selected rows and shows a single row of its
                            // own.
                            PaneAction(main, "Execution policy").DoAction();
                            return true;
                        },
                        () => grid.Rows.Count == 1,
                        () =>
                        {
                            policy = grid.Rows[0].Cells[0].Value;
                            // The policy is compared as an int, since Convert.ToInt32 accepts the
                            // cell's value in whatever form it holds.
                            expected = (int)((IShellPart)ShellOf(main)).GetExecutionPolicy();
                            return true;
                        }
                    };
                });
            }
            finally
            {
                Environment.CurrentDirectory = cwd;
            }
            Assert.Equal(new object[] { "b.txt", "a.txt", "c.csv" }, result);
            Assert.Equal(expected, Convert.ToInt32(policy));
        }

        [Fact]
        public void WriteInAProfileShowsAndTheRestOfTheProfileRuns()
        {
            TestSettings.Fresh();
            string path = MonadShell.GetProfilePath(MonadShell.SHELLID, true);
            // The profile writes host output and then sets a variable, so both the output and the
            // rest of the run can be checked.
            MonadShell.SetProfile(path, "write-host 'profile ran'\n$greeting = 'hello'\n");
            TextBox output = null;
            DataTable greeting = null;
            try
            {
                Start(main =>
                {
                    output = Find<TextBox>(main);
                    return new Func<bool>[]
                    {
                        () =>
                        {
                            // $greeting comes back only if the profile ran in the same session
                            // this invoke uses.
                            greeting = ((IShellPart)ShellOf(main)).Invoke(new MonadScriptBlock("$greeting"));
                            return true;
                        }
                    };
                });
            }
            finally
            {
                // The profile is deleted even when the start fails.
                File.Delete(path);
            }
            // Host output from the profile appears at the start of the output text box.
            Assert.StartsWith("profile ran", output.Text);
            Assert.Equal("hello", greeting.Rows[0][MonadShell.EmptyColumnName]);
        }

        private static Form Dialog()
        {
            // Any form beyond the main window is taken as the open dialog, the last one in
            // OpenForms; null when only the main window is open.
            return Application.OpenForms.Count > 1 ? Application.OpenForms[Application.OpenForms.Count - 1] : null;
        }

        /// <summary>
        /// Returns false while no dialog is open, so Drive retries; otherwise it fills the value
        /// cell (column 1) of the first field row and clicks the button whose text matches.
        /// </summary>
        private static bool Answer(string value, string button)
        {
            Form dialog = Dialog();
            if (dialog == null) return false;
            DataGridView fields = Find<DataGridView>(dialog);
            fields.Rows[0].Cells[1].Value = value;
            foreach (Control c in Find<FlowLayoutPanel>(dialog).Controls)
            {
                if (c.Text == button) ((Button)c).PerformClick();
            }
            return true;
        }

        [Fact]
        public void PromptsAreAnsweredInDialogs()
        {
            TestSettings.Fresh();
            DataGridView grid = null;
            TextBox output = null;
            bool masked = false;
            Start(main =>
            {
                TreeView tree = Find<TreeView>(main);
                grid = Find<DataGridView>(main);
                output = Find<TextBox>(main);
                return new Func<bool>[]
                {
                    () => { tree.SelectedNode = Node(tree, "Questions"); return true; },
                    () => Answer("Alice", "OK"),
                    () => Dialog() != null && Find<DataGridView>(Dialog()).Rows.Count == 1,
                    () =>
                    {
                        // The second prompt's value cell is a PasswordCell, which masks its entry.
                        masked = Find<DataGridView>(Dialog()).Rows[0].Cells[1] is PasswordCell;
                        return Answer("pw", "OK");
                    },
                    () => grid.Rows.Count == 2,
                    () =>
                    {
                        // The grid then holds "Alice" and 2 from the two answers.
                        Assert.Equal(new object[] { "Alice", 2 }, new[] { grid.Rows[0].Cells[0].Value, grid.Rows[1].Cells[0].Value });
                        tree.SelectedNode = Node(tree, "Stop a process");
                        return true;
                    },
                    () => Answer("", "Cancel"),
                    () => output.Text.Contains("stopped")
                };
            });
            Assert.True(masked);
            // The output starts with the text the Questions script writes first.
            Assert.StartsWith("Please answer the questions.", output.Text);
        }
    }
}
