/*
 * Tests how window size and state are kept in the settings. DialogSettings loads its items from an
 * XMLSettingsManager, is edited, saved back, and read by a second manager from storage. Load
 * re-creates the properties part when it is missing. WinFormUtils applies a SettingsPropertiesItem
 * to a form, clamping it to the screen, and saves the form's size and maximized state back into
 * the item.
 */
using System.Drawing;
using System.Windows.Forms;
using Quest.PowerGUI.UI.WinForm.Controls;
using Xunit;

namespace Quest.PowerGUI.Tests
{
    public class DialogSettingsTests
    {
        [Fact]
        public void SavedSizeAndStateComeBackOnLoad()
        {
            XMLSettingsManager settings = TestSettings.Fresh();
            DialogSettings saved = new DialogSettings();
            // Load runs before the edits, and Save writes the items back into the same settings
            // object.
            saved.Load(settings);
            saved.MainFormItem.Size = new Size(640, 480);
            saved.MainFormItem.Maximize = true;
            saved.Save(settings);
            // The settings are written to storage and read by a new manager, so the check covers
            // the stored data and not the object in memory.
            settings.Save();

            XMLSettingsManager next = new XMLSettingsManager();
            next.Load();
            DialogSettings loaded = new DialogSettings();
            loaded.Load(next);

            Assert.Equal(new Size(640, 480), loaded.MainFormItem.Size);
            Assert.True(loaded.MainFormItem.Maximize);
            // An item that was never set keeps Size.Empty.
            Assert.Equal(Size.Empty, loaded.DialogItem.Size);
        }

        [Fact]
        public void MissingPropertiesPartIsCreated()
        {
            XMLSettingsManager settings = TestSettings.Fresh();
            // Removing the part stands for a settings file without it, and Load must add it back.
            settings.Configuration.Items.Remove(settings[SettingsManager.ID_PROPERTIESPART]);

            new DialogSettings().Load(settings);

            Assert.NotNull(settings[SettingsManager.ID_PROPERTIESPART]);
        }

        [Fact]
        public void FormSizeIsAppliedAndSaved()
        {
            SettingsPropertiesItem item = new SettingsPropertiesItem(System.Guid.NewGuid(), new Size(300, 200), false);
            using (Form form = new Form())
            {
                form.Show();
                WinFormUtils.ApplyFormItemSettings(item, form);
                Assert.Equal(new Size(300, 200), form.Size);

                item.Size = new Size(100000, 100000);
                WinFormUtils.ApplyFormItemSettings(item, form);
                // A size larger than the screen is clamped to the primary screen bounds, and the
                // clamped size is written back into the item.
                Assert.Equal(Screen.PrimaryScreen.Bounds.Size, item.Size);

                WinFormUtils.SaveFormItemSettings(item, form);
                Assert.Equal(form.Size, item.Size);
                Assert.False(item.Maximize);
            }
            using (Form hidden = new Form())
            {
                hidden.WindowState = FormWindowState.Maximized;
                // The form is never shown; Maximize follows WindowState alone.
                WinFormUtils.SaveFormItemSettings(item, hidden);
                Assert.True(item.Maximize);
            }
            // A null item or form throws ArgumentNullException.
            Assert.Throws<System.ArgumentNullException>(() => WinFormUtils.ApplyFormItemSettings(null, null));
        }
    }
}
