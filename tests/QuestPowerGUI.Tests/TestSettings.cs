/*
 * Shared helpers for the tests. They give the user and shipped configuration paths, a settings
 * manager on an emptied user folder, a shell initialized on given settings, column names and a
 * fresh temp folder. Parallel test runs are turned off for the whole assembly, because the tests
 * share the user folder, registry keys and the command factory.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Quest.PowerGUI;
using Quest.PowerGUI.Configuration.XML;
using Quest.PowerGUI.Engine.Shell;
using Quest.PowerGUI.Engine.Shell.Host;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Quest.PowerGUI.Tests
{
    /// <summary>
    /// A settings manager on a fresh user configuration: the user folder is emptied first.
    /// </summary>
    internal static class TestSettings
    {
        public static readonly string UserPath = Path.Combine(SettingsManager.LOCAL_FOLDER, "quest.powergui.xml");

        /// <summary>
        /// The shipped configuration sits beside the test binaries. The update tests copy it to
        /// build manifests.
        /// </summary>
        public static readonly string ShippedPath = Path.Combine(
            AppDomain.CurrentDomain.BaseDirectory, "quest.powergui.xml");

        public static XMLSettingsManager Fresh()
        {
            // With the folder gone, Load finds no user file and copies the shipped one in.
            if (Directory.Exists(SettingsManager.LOCAL_FOLDER))
            {
                Directory.Delete(SettingsManager.LOCAL_FOLDER, true);
            }
            XMLSettingsManager settings = new XMLSettingsManager();
            settings.Load();
            return settings;
        }

        /// <summary>
        /// A shell set going on the settings, as the program does.
        /// </summary>
        public static MonadShell Shell(SettingsManager settings, MonadHostCallback callback)
        {
            // Commands are imported only when get-pssnapin is not yet known, so the import runs
            // once per process.
            if (MonadCommandFactory.GetCommand("get-pssnapin") == null)
            {
                CmdLetImporter.ImportCommands(settings);
            }
            // A null callback becomes one that does nothing.
            MonadShell shell = new MonadShell(callback ?? (p => { }));
            ((IHostPart)shell).Initialize(settings);
            return shell;
        }

        public static List<string> Columns(DataTable table)
        {
            List<string> names = new List<string>();
            foreach (DataColumn c in table.Columns) names.Add(c.ColumnName);
            return names;
        }

        public static string TempDir()
        {
            // A GUID name gives each call its own folder.
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }
    }
}
