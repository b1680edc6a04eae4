/*
 * Tests the update check and the update-on-close decision. The first test saves a copy of the
 * shipped configuration as a manifest with a raised version and a setup address. It points the
 * settings at that manifest by file URI and expects CheckForUpdate to read both values. The second
 * test writes the manifest at UPDATE_MANIFEST and expects UpdateOnClose to turn on only when that
 * version is newer and its installer file sits in the user folder.
 */
using System;
using System.IO;
using Quest.PowerGUI.Configuration.Utils;
using Quest.PowerGUI.Configuration.XML;
using Xunit;

namespace Quest.PowerGUI.Tests
{
    public class UpdateTests
    {
        [Fact]
        public void CheckForUpdateReadsTheManifestAtTheConfiguredAddress()
        {
            XMLSettingsManager settings = TestSettings.Fresh();
            XMLConfiguration manifest = XMLSettingsManager.LoadConfiguration(TestSettings.ShippedPath, null);
            IContainer version = (IContainer)XMLSettingsManager.GetItem(SettingsManager.ID_VERSION, manifest);
            version.Value = "9.1.0.0";
            // In the manifest, the version item's first child holds the setup address. In the
            // settings, it holds the manifest's location.
            version.Items[0].Value = "http://localhost/setup";
            string file = Path.Combine(TestSettings.TempDir(), "manifest.xml");
            XMLSettingsManager.SaveConfiguration(file, manifest);
            ((IContainer)settings[SettingsManager.ID_VERSION]).Items[0].Value = new Uri(file).AbsoluteUri;

            UpdateInfo info;
            using (ProductUpdater updater = new ProductUpdater(settings, new Downloader()))
            {
                info = updater.CheckForUpdate();
            }

            Assert.Equal(new Version(9, 1, 0, 0), info.ProductVersion);
            Assert.Equal("http://localhost/setup", info.UpdateUrl);
        }

        [Fact]
        public void UpdateOnCloseNeedsANewerManifestAndItsInstaller()
        {
            TestSettings.Fresh();
            // With no manifest written yet, there is nothing to update to.
            Assert.False(new XMLSettingsManager().UpdateOnClose);
            XMLConfiguration manifest = XMLSettingsManager.LoadConfiguration(TestSettings.ShippedPath, null);
            IItem version = XMLSettingsManager.GetItem(SettingsManager.ID_VERSION, manifest);
            version.Value = "9.0.0.0";
            XMLSettingsManager.SaveConfiguration(SettingsManager.UPDATE_MANIFEST, manifest);
            // A newer manifest alone is not enough, because its installer is still missing.
            Assert.False(new XMLSettingsManager().UpdateOnClose);

            File.WriteAllText(Path.Combine(SettingsManager.LOCAL_FOLDER, SettingsManager.GetMsiName("9.0.0.0")), "");
            Assert.True(new XMLSettingsManager().UpdateOnClose);

            version.Value = "0.9.0.0";
            XMLSettingsManager.SaveConfiguration(SettingsManager.UPDATE_MANIFEST, manifest);
            File.WriteAllText(Path.Combine(SettingsManager.LOCAL_FOLDER, SettingsManager.GetMsiName("0.9.0.0")), "");
            // An older version stays off even though its installer file exists.
            Assert.False(new XMLSettingsManager().UpdateOnClose);
        }
    }
}
