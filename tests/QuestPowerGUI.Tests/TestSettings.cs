using System;
using System.IO;
using Quest.PowerGUI;
using Quest.PowerGUI.Configuration.XML;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Quest.PowerGUI.Tests
{
    /// <summary>
    /// A settings manager on a fresh user configuration: the user folder is emptied first.
    /// </summary>
    internal static class TestSettings
    {
        public static readonly string UserPath = Path.Combine(SettingsManager.LOCAL_FOLDER, "quest.powergui.xml");

        public static readonly string ShippedPath = Path.Combine(
            AppDomain.CurrentDomain.BaseDirectory, "quest.powergui.xml");

        public static XMLSettingsManager Fresh()
        {
            if (Directory.Exists(SettingsManager.LOCAL_FOLDER))
            {
                Directory.Delete(SettingsManager.LOCAL_FOLDER, true);
            }
            XMLSettingsManager settings = new XMLSettingsManager();
            settings.Load();
            return settings;
        }

        public static string TempDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }
    }
}
