/*
 * Tests loading, merging, saving and exporting the XML settings, plus input checks on script
 * objects. Each settings test starts with TestSettings.Fresh, which empties the user folder, so
 * the first Load copies the shipped configuration in. The merge tests rewrite the user file
 * through LoadConfiguration and SaveConfiguration, then build a new manager and call Load again.
 * The version stored in the file decides whether it is merged with the installed one or taken as
 * it stands. The export test writes script objects with SaveAs and reads them back with LoadFrom,
 * then checks that each comes back with its script text.
 */
using System;
using System.IO;
using Quest.PowerGUI.Configuration.XML;
using Quest.PowerGUI.Engine.Shared;
using Xunit;

namespace Quest.PowerGUI.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void FirstLoadCopiesShippedConfigurationAndBackUpAndSaveWriteCurrentVersion()
        {
            XMLSettingsManager settings = TestSettings.Fresh();

            Assert.True(File.Exists(TestSettings.UserPath));
            Assert.Equal("WinForm", settings[SettingsManager.ID_HOSTTYPE].Value);

            // The old version is set before BackUp and Save. Both files are later expected to
            // carry CurrentVersion, so "0.1" must not survive either write.
            settings[SettingsManager.ID_VERSION].Value = "0.1";
            settings.BackUp();
            settings.Save();

            string current = SettingsManager.CurrentVersion.ToString();
            // BackUp writes next to the user file, adding a ".back" suffix.
            Assert.Equal(current, XMLSettingsManager.GetItem(SettingsManager.ID_VERSION,
                XMLSettingsManager.LoadConfiguration(TestSettings.UserPath + ".back", null)).Value);
            Assert.Equal(current, XMLSettingsManager.GetItem(SettingsManager.ID_VERSION,
                XMLSettingsManager.LoadConfiguration(TestSettings.UserPath, null)).Value);
        }

        [Fact]
        public void OlderUserConfigurationIsMergedWithInstalledOne()
        {
            TestSettings.Fresh();
            XMLConfiguration user = XMLSettingsManager.LoadConfiguration(TestSettings.UserPath, null);
            // A version below the current one marks the file as older, which makes the next Load
            // merge it with the installed configuration.
            XMLSettingsManager.GetItem(SettingsManager.ID_VERSION, user).Value = "0.1";
            XMLSettingsManager.GetItem(SettingsManager.ID_HOSTTYPE, user).Value = "Other";
            IContainer nav = (IContainer)XMLSettingsManager.GetItem(SettingsManager.ID_NAVIGATIONPART, user);
            // Each change probes the merge in a different way: the host type and the first
            // navigation name should revert, the removed properties part should come back, and the
            // extra item should be kept.
            nav.Items[0].Name = "Mine";
            IContainer root = user;
            root.Items.Remove(XMLSettingsManager.GetItem(SettingsManager.ID_PROPERTIESPART, user));
            XMLValueItem own = new XMLValueItem();
            own.Name = "own";
            own.Value = "kept";
            ((IContainer)XMLSettingsManager.GetItem(SettingsManager.ID_SHELLPART, user)).Items.Add(own);
            XMLSettingsManager.SaveConfiguration(TestSettings.UserPath, user);

            XMLSettingsManager settings = new XMLSettingsManager();
            settings.Load();

            Assert.Equal("WinForm", settings[SettingsManager.ID_HOSTTYPE].Value);
            // Worked case: "Mine" is replaced by the installed "PowerGUI", so installed values win
            // where both files hold the item.
            Assert.Equal("PowerGUI", ((IContainer)settings[SettingsManager.ID_NAVIGATIONPART]).Items[0].Name);
            Assert.NotNull(settings[SettingsManager.ID_PROPERTIESPART]);
            // An item found only in the user file is carried into the merged result under its own
            // ID.
            Assert.Equal("kept", settings[own.ID].Value);
        }

        [Fact]
        public void SameOrNewerUserConfigurationIsTakenAsItIs()
        {
            TestSettings.Fresh();
            XMLConfiguration user = XMLSettingsManager.LoadConfiguration(TestSettings.UserPath, null);
            // "99.0" is newer than CurrentVersion, so Load keeps the file unmerged and the host
            // type stays "Other".
            XMLSettingsManager.GetItem(SettingsManager.ID_VERSION, user).Value = "99.0";
            XMLSettingsManager.GetItem(SettingsManager.ID_HOSTTYPE, user).Value = "Other";
            XMLSettingsManager.SaveConfiguration(TestSettings.UserPath, user);

            XMLSettingsManager settings = new XMLSettingsManager();
            settings.Load();

            Assert.Equal("Other", settings[SettingsManager.ID_HOSTTYPE].Value);
        }

        [Fact]
        public void SaveAsThenLoadFromRoundTripsScriptValues()
        {
            XMLSettingsManager settings = TestSettings.Fresh();
            MonadCommand cmd = new MonadCommand("get-childitem");
            cmd.Parameters.Add(new MonadCommandParameter("Path", "c:\\"));
            cmd.Parameters.Add(new MonadCommandSwitchParameter("Recurse", true));
            MonadCommandInfo info = new MonadCommandInfo(true, "get-process", "Core", "Gets processes.",
                new[] { new MonadCommandParameterInfo("", "name", "true", "Name", "false", "0", "false", "System.String", "true") });
            ContainerItem<string> folder = new ContainerItem<string>("folder");
            folder.Items.Add(new ValueItem<object>("cmd", cmd));
            folder.Items.Add(new ValueItem<object>("info", info));
            folder.Items.Add(new ValueItem<object>("filter", new MonadFilter("$_.Name", "Like", "'a*'")));
            folder.Items.Add(new ValueItem<object>("script", new MonadScriptBlock("get-date | % { $_ }")));
            ContainerItem<string> cfg = new ContainerItem<string>("export");
            cfg.Items.Add(folder);
            string file = Path.Combine(TestSettings.TempDir(), "export.xml");

            settings.SaveAs(file, cfg);
            // Asking for ContainerItem<object> lets each stored value come back as the script type
            // it was saved as.
            IContainer loaded = settings.LoadFrom<ContainerItem<object>>(file);

            IContainer f = (IContainer)loaded.Items[0];
            Assert.Equal(new object[] { "folder", 4 }, new object[] { f.Name, f.Items.Count });
            MonadCommand c = (MonadCommand)f.Items[0].Value;
            // The rebuilt script joins the name and parameters with single spaces and ends with a
            // space. The true switch appears by its name alone.
            Assert.Equal("get-childitem -Path c:\\ -Recurse ", c.Script);
            Assert.IsType<MonadCommandSwitchParameter>(c.Parameters[1]);
            MonadCommandInfo i = (MonadCommandInfo)f.Items[1].Value;
            Assert.Equal(new object[] { true, "get-process", "Core", "Gets processes.", "Name", "0", "System.String" },
                new object[] { i.BuiltIn, i.Name, i.SnapInName, i.Synopsis, i.Parameters[0].Name, i.Parameters[0].Position, i.Parameters[0].Type });
            // The "Like" operator is written out as -like inside a where block, with two spaces on
            // each side.
            Assert.Equal("where { $_.Name  -like  'a*' }", ((MonadFilter)f.Items[2].Value).Script);
            Assert.Equal("get-date | % { $_ }", ((MonadScriptBlock)f.Items[3].Value).Script);
        }

        [Fact]
        public void ConfigurationFilesAreChecked()
        {
            string dir = TestSettings.TempDir();
            string notConfig = Path.Combine(dir, "other.xml");
            File.WriteAllText(notConfig, "<other/>");

            // The file is well-formed XML, but its root is not a configuration, so it is rejected.
            Assert.Throws<FileLoadException>(() => XMLSettingsManager.LoadConfiguration(notConfig, null));
            Assert.Throws<ArgumentException>(() => XMLSettingsManager.SaveConfiguration("", new XMLConfiguration()));
            // A manager that never called Load has nothing to save, and Save throws.
            Assert.Throws<InvalidOperationException>(() => new XMLSettingsManager().Save());
        }

        [Fact]
        public void ScriptObjectsRejectBadInput()
        {
            Assert.Throws<ArgumentNullException>(() => new MonadCommand(""));
            Assert.Throws<ArgumentException>(() => new MonadFilter("$_.A", "between", "1"));
            // Enabled is expected to throw FormatException when Value holds "yes" rather than a
            // boolean text.
            Assert.Throws<FormatException>(() => new MonadCommandSwitchParameter("S", true) { Value = "yes" }.Enabled);
        }
    }
}
