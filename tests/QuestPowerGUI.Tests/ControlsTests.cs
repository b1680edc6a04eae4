/*
 * Covers three WinForms pieces: PasswordCell masking a grid value when it is formatted, the
 * combo-box editing control pushing its typed text into the grid's current cell, and WMIClass
 * splitting a path built with WMI_PATH_FMT into namespace and class name.
 */
using System.Windows.Forms;
using Quest.PowerGUI.Engine.Shared;
using Quest.PowerGUI.UI.WinForm.Controls;
using Xunit;

namespace Quest.PowerGUI.Tests
{
    public class ControlsTests
    {
        [Fact]
        public void PasswordCellMasksNonEmptyValues()
        {
            using (DataGridView grid = new DataGridView())
            {
                grid.Columns.Add(new DataGridViewColumn(new PasswordCell()));
                grid.Rows.Add("secret");
                grid.Rows.Add("");

                string masked = (string)grid.Rows[0].Cells[0].FormattedValue;
                // "secret" has six characters but the mask has five, so the mask length gives away
                // nothing about the value.
                Assert.Equal(5, masked.Length);
                // All five mask characters are the same character.
                Assert.Equal(new string(masked[0], 5), masked);
                Assert.NotEqual("secre", masked);
                // An empty value is shown empty, not masked.
                Assert.Equal("", grid.Rows[1].Cells[0].FormattedValue);
            }
        }

        [Fact]
        public void ComboEditingControlWritesTypedTextIntoCurrentCell()
        {
            using (Form form = new Form())
            using (DataGridView grid = new DataGridView())
            using (DataGridViewComboBoxCellEditingCtrl combo = new DataGridViewComboBoxCellEditingCtrl())
            {
                form.Controls.Add(grid);
                grid.Columns.Add("c", "c");
                grid.Rows.Add("old");
                form.Show();
                grid.CurrentCell = grid.Rows[0].Cells[0];
                combo.EditingControlDataGridView = grid;
                combo.Text = "typed";

                Assert.Equal("typed", combo.GetEditingControlFormattedValue(DataGridViewDataErrorContexts.Commit));
                // Setting Text alone changes the cell's Value, with no separate commit.
                Assert.Equal("typed", grid.Rows[0].Cells[0].Value);
            }
        }

        [Fact]
        public void WmiPathIsSplitIntoNamespaceAndClass()
        {
            // The path is built from the format constant, so this check follows any change to that
            // format.
            WMIClass cls = new WMIClass(string.Format(WMIClass.WMI_PATH_FMT, "root\\cimv2", "Win32_Process"));

            Assert.Equal("Win32_Process", cls.Name);
            Assert.Equal("root\\cimv2", cls.Namespace);
            // An empty path throws ArgumentException.
            Assert.Throws<System.ArgumentException>(() => new WMIClass(""));
        }
    }
}
