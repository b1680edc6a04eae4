/*
 * Exercises parts of the script editor. The HelpInfo window renders a CmdLetHelpInformer or an
 * AboutHelpInfo into an XML page file and keeps a back/next history of the pages it showed. Page
 * reads that file through the window's private m_Path field, and Texts gathers the text of every
 * element with a given tag. Other tests check that a property grid shows a MonadObjectCollection
 * with one expandable row per object, that DebuggerOptionsForm shows the static EditorSettings and
 * writes them only on OK, and that EditorSettings round-trips through XMLSettingsManager.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Management.Automation.Runspaces;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Quest.PowerGUI.Engine.Shared;
using Quest.PowerGUI.Engine.Shell;
using Quest.PowerGUI.ScriptEditor;
using Quest.PowerGUI.ScriptEditor.Shared;
using Xunit;

namespace Quest.PowerGUI.Tests
{
    public class EditorTests
    {
        private static XmlDocument Page(HelpInfo window)
        {
            XmlDocument doc = new XmlDocument();
            // The private m_Path field is read by reflection, so renaming that field breaks every
            // help test.
            doc.Load((string)typeof(HelpInfo).GetField("m_Path", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(window));
            return doc;
        }

        private static List<string> Texts(XmlDocument doc, string tag)
        {
            // Inner texts are returned in document order.
            return doc.GetElementsByTagName(tag).Cast<XmlNode>().Select(n => n.InnerText).ToList();
        }

        [Fact]
        public void HelpWindowFillsTheTemplatesAndMovesBackAndNext()
        {
            XMLSettingsManager settings = TestSettings.Fresh();
            CmdLetHelpInformer help;
            using (Runspace rs = RunspaceFactory.CreateRunspace())
            {
                rs.Open();
                // The runspace is disposed before the window uses the help, so the informer must
                // already hold all its data.
                help = CmdLetImporter.GetCmdLetHelpInfo("stop-process", rs, settings);
            }
            AboutHelpInfo about = new AboutHelpInfo("First line\r\nSecond line", new List<NavigationLinkInfo> { new NavigationLinkInfo("about_Processes", "More on processes") });
            using (HelpInfo window = new HelpInfo())
            {
                window.Show();
                window.PrepareData(help);

                XmlDocument page = Page(window);
                Assert.Equal("Stop-Process", Texts(page, "title")[0]);
                Assert.Equal("Stops running processes.", Texts(page, "synopsis")[0]);
                // Parameters are separated by two spaces and the line ends with a space, so any
                // spacing change in the template breaks this match.
                Assert.Equal("Stop-Process [-Id] <Int32[]>  [-ErrorAction <ActionPreference>] ", Texts(page, "syntax")[0]);
                // Each name is followed by its type in angle brackets; Confirm is a switch with no
                // type and keeps a trailing space.
                Assert.Equal(new[] { "Id <Int32[]>", "ErrorAction <ActionPreference>", "Confirm " }, Texts(page, "name"));
                // This fixed path into the first param element lands on "true", which matches Id's
                // Required value, so the path depends on the template's nesting.
                Assert.Equal("true", page.GetElementsByTagName("param")[0].ChildNodes[2].ChildNodes[0].ChildNodes[1].InnerText);
                Assert.Contains("Stop-Process [-Id] <Int32[]>", Texts(page, "code")[0]);
                Assert.Equal(new[] { "Get-Process" }, Texts(page, "link"));

                ToolStripItemCollection buttons = MainFormTests.Find<ToolStrip>(window).Items;
                // With a single page in the history, Back (the first button) is disabled.
                Assert.False(buttons[0].Enabled);
                window.UpdateData(about);
                page = Page(window);
                // The about text is split at CRLF into one item per line.
                Assert.Equal(new[] { "First line", "Second line" }, Texts(page, "item"));
                // A link's inner text is its description followed by its target, with no
                // separator.
                Assert.Equal(new[] { "More on processesabout_Processes" }, Texts(page, "link"));

                // Back returns to the cmdlet page and enables Next; Next goes forward to the about
                // page, titled "See also", and then Next is disabled again.
                buttons[0].PerformClick();
                Assert.Equal("Stop-Process", Texts(Page(window), "title")[0]);
                Assert.True(buttons[1].Enabled);
                buttons[1].PerformClick();
                Assert.Equal("See also", Texts(Page(window), "title")[0]);
                Assert.False(buttons[1].Enabled);

                // Each example shows its own code lines only.
                window.UpdateData(new CmdLetHelpInformer(help.Details, help.Description, help.Syntax, help.Parameters, help.InputTypes, help.ReturnValues, help.AlertSet, new List<ExampleInfo>
                {
                    new ExampleInfo("First", null, "line 1\r\nline 2", new[] { "Two lines." }),
                    new ExampleInfo("Second", null, "only line", new[] { "One line." })
                }, help.RelatedLinks));
                Assert.Equal(new[] { "line 1line 2", "only line" }, Texts(Page(window), "code"));
            }
        }

        [Fact]
        public void AboutTextWithoutLinksClearsTheLinksTitle()
        {
            using (HelpInfo window = new HelpInfo())
            {
                window.PrepareData(new AboutHelpInfo("Only text", null));
                // Without links the page has one title element, and its text is empty.
                Assert.Equal(new[] { "" }, Texts(Page(window), "title"));
            }
        }

        [Fact]
        public void PropertyGridShowsEachObjectAndItsProperties()
        {
            string dir = TestSettings.TempDir();
            // One file and one directory give two objects whose order is known.
            File.WriteAllText(Path.Combine(dir, "a.txt"), "abc");
            Directory.CreateDirectory(Path.Combine(dir, "b"));
            using (MonadShell shell = TestSettings.Shell(TestSettings.Fresh(), null))
            using (Form form = new Form())
            using (PropertyGrid grid = new PropertyGrid())
            {
                // Invoke returns a DataTable whose ExtendedProperties carry the list of
                // MonadObject results under MonadObjectsKey.
                IList<MonadObject> objects = (IList<MonadObject>)((IShellPart)shell).Invoke(new MonadScriptBlock("get-childitem " + dir)).ExtendedProperties[MonadShell.MonadObjectsKey];
                grid.Dock = DockStyle.Fill;
                form.Controls.Add(grid);
                form.Show();
                // Each object is wrapped in a GridRecord labelled by its name.
                grid.SelectedObject = new MonadObjectCollection(objects.Select(o => new GridRecord(o.Name, o)).ToList());

                // The grid exposes only its selected item, so the code walks up to the root before
                // gathering rows.
                GridItem root = grid.SelectedGridItem;
                while (root.Parent != null) root = root.Parent;
                List<GridItem> rows = Leaves(root);
                // The grid sorts its rows by name.
                Assert.Equal(new[] { "a.txt", "b" }, rows.Select(r => r.Label).ToArray());
                // A file row can be expanded into its properties.
                Assert.True(rows[0].Expandable);
                // The grid expands a row into the properties its converter gives.
                PropertyDescriptorCollection properties = TypeDescriptor.GetConverter(rows[0].Value).GetProperties(rows[0].Value);
                PropertyDescriptor length = properties.Cast<PropertyDescriptor>().Single(p => p.DisplayName == "Length");
                // "abc" is three bytes, so Length reads 3.
                Assert.Equal("3", length.GetValue(rows[0].Value).ToString());
            }
        }

        /// <summary>
        /// Walks depth-first through non-property items such as categories and keeps only Property
        /// items, in the grid's order.
        /// </summary>
        private static List<GridItem> Leaves(GridItem item)
        {
            List<GridItem> list = new List<GridItem>();
            foreach (GridItem child in item.GridItems)
            {
                if (child.GridItemType == GridItemType.Property) list.Add(child);
                else list.AddRange(Leaves(child));
            }
            return list;
        }

        [Fact]
        public void DebuggerOptionsShowAndStoreTheEditorSettings()
        {
            // The static settings are set first so the form opens showing them.
            EditorSettings.DebugInNewRunspace = true;
            EditorSettings.LoadProfiles = false;
            using (DebuggerOptionsForm form = new DebuggerOptionsForm())
            {
                form.Show();
                Assert.True(MainFormTests.Find<RadioButton>(form).Checked == false || Radio(form, "radioButton2").Checked);
                Assert.True(Radio(form, "radioButton2").Checked);
                CheckBox profiles = MainFormTests.Find<CheckBox>(form);
                // LoadProfiles was set false, so the check box opens unchecked.
                Assert.False(profiles.Checked);

                Radio(form, "radioButton1").Checked = true;
                profiles.Checked = true;
                // Cancel leaves the static settings unchanged even though the controls were
                // changed.
                Button(form, "buttonCancel").PerformClick();
                Assert.True(EditorSettings.DebugInNewRunspace);
                Button(form, "buttonOK").PerformClick();
                // With radioButton1 selected, OK stores DebugInNewRunspace as false and the
                // checked box as LoadProfiles true.
                Assert.False(EditorSettings.DebugInNewRunspace);
                Assert.True(EditorSettings.LoadProfiles);
            }
        }

        private static RadioButton Radio(Form form, string name)
        {
            // The control is looked up by name among the form's direct children only.
            return (RadioButton)form.Controls[name];
        }

        private static Button Button(Form form, string name)
        {
            return (Button)form.Controls[name];
        }

        [Fact]
        public void EditorSettingsRoundTripThroughTheSettings()
        {
            XMLSettingsManager settings = TestSettings.Fresh();
            // The font sets both a size and a combined style, so the load must keep each one.
            EditorSettings.Font = new Font(FontFamily.GenericMonospace, 11f, FontStyle.Bold | FontStyle.Italic);
            EditorSettings.ViewColumnGuide = true;
            EditorSettings.ViewStatusBar = false;
            EditorSettings.ViewLineNumbers = false;
            EditorSettings.DebugInNewRunspace = true;
            EditorSettings.LoadProfiles = false;
            EditorSettings.RecentFiles.Clear();
            EditorSettings.RecentFiles.AddRange(new[] { "a.ps1", "b.ps1" });
            EditorSettings.Save(settings);
            // Saving twice must not duplicate entries; the load below expects exactly the two
            // recent files.
            EditorSettings.Save(settings);
            settings.Save();

            // Every value is set to the opposite, so only the load can restore the expected ones.
            EditorSettings.Font = null;
            EditorSettings.ViewColumnGuide = false;
            EditorSettings.ViewStatusBar = true;
            EditorSettings.ViewLineNumbers = true;
            EditorSettings.DebugInNewRunspace = false;
            EditorSettings.LoadProfiles = true;
            EditorSettings.RecentFiles.Clear();
            // A new manager reads from storage what settings.Save wrote.
            XMLSettingsManager next = new XMLSettingsManager();
            next.Load();
            EditorSettings.Load(next);

            Assert.Equal(new object[] { 11f, true, true }, new object[] { EditorSettings.Font.Size, EditorSettings.Font.Bold, EditorSettings.Font.Italic });
            Assert.Equal(new[] { true, false, false, true, false },
                new[] { EditorSettings.ViewColumnGuide, EditorSettings.ViewStatusBar, EditorSettings.ViewLineNumbers, EditorSettings.DebugInNewRunspace, EditorSettings.LoadProfiles });
            // Recent files come back in the order they were added.
            Assert.Equal(new[] { "a.ps1", "b.ps1" }, EditorSettings.RecentFiles);
        }
    }
}
