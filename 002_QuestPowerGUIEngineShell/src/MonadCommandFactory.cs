using System;
using System.Collections.Generic;
using System.IO;
using Quest.PowerGUI.Engine.Shared;

namespace Quest.PowerGUI.Engine.Shell
{
    /// <summary>
    /// The catalogue of the commands the engine offers, and the types their parameters name.
    /// </summary>
    public static class MonadCommandFactory
    {
        private const string CACHE_NAME = "quest.powergui.commands.xml";

        private static readonly Dictionary<string, MonadCommandInfo> s_Commands =
            new Dictionary<string, MonadCommandInfo>(StringComparer.OrdinalIgnoreCase);
        private static Dictionary<string, Type> s_LoadedTypes;

        /// <summary>
        /// The types by lower-cased name: the short names scripts write (int, string, switch …)
        /// and the full name of every public type of the loaded assemblies.
        /// </summary>
        public static Dictionary<string, Type> LoadedTypes
        {
            get
            {
                if (s_LoadedTypes == null)
                {
                    Dictionary<string, Type> types = new Dictionary<string, Type>();
                    foreach (System.Reflection.Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
                    {
                        try
                        {
                            foreach (Type t in asm.GetExportedTypes())
                            {
                                types[t.FullName.ToLower()] = t;
                            }
                        }
                        catch (NotSupportedException)
                        {
                            // dynamic assemblies list no types
                        }
                    }
                    types["int"] = typeof(int);
                    types["long"] = typeof(long);
                    types["byte"] = typeof(byte);
                    types["char"] = typeof(char);
                    types["bool"] = typeof(bool);
                    types["double"] = typeof(double);
                    types["float"] = typeof(float);
                    types["decimal"] = typeof(decimal);
                    types["string"] = typeof(string);
                    types["datetime"] = typeof(DateTime);
                    types["object"] = typeof(object);
                    types["array"] = typeof(Array);
                    types["hashtable"] = typeof(System.Collections.Hashtable);
                    types["switch"] = typeof(System.Management.Automation.SwitchParameter);
                    s_LoadedTypes = types;
                }
                return s_LoadedTypes;
            }
        }

        /// <summary>
        /// The command that stands for the pipeline input of a script.
        /// </summary>
        public static MonadCommand Input
        {
            get { return new MonadCommand("$input"); }
        }

        /// <summary>
        /// The command of that name (in any case); null when the catalogue has none.
        /// </summary>
        public static MonadCommandInfo GetCommand(string name)
        {
            MonadCommandInfo info;
            return name != null && s_Commands.TryGetValue(name, out info) ? info : null;
        }

        /// <summary>
        /// Replaces the catalogue with the given commands.
        /// </summary>
        public static void InitCommands(IList<MonadCommandInfo> commands)
        {
            s_Commands.Clear();
            foreach (MonadCommandInfo info in commands)
            {
                s_Commands[info.Name] = info;
            }
        }

        /// <summary>
        /// Loads the catalogue saved by SaveCommands; false when none was saved.
        /// </summary>
        public static bool LoadCommands(SettingsManager settings)
        {
            if (!File.Exists(CachePath))
            {
                return false;
            }
            List<MonadCommandInfo> commands = new List<MonadCommandInfo>();
            foreach (IItem item in settings.LoadFrom<ValueItem<MonadCommandInfo>>(CachePath).Items)
            {
                commands.Add(((ValueItem<MonadCommandInfo>)item).Value);
            }
            InitCommands(commands);
            return true;
        }

        /// <summary>
        /// Saves the catalogue into the user folder for the next start.
        /// </summary>
        public static void SaveCommands(SettingsManager settings)
        {
            ContainerItem<ValueItem<MonadCommandInfo>> cache = new ContainerItem<ValueItem<MonadCommandInfo>>("commands");
            foreach (MonadCommandInfo info in s_Commands.Values)
            {
                cache.Items.Add(new ValueItem<MonadCommandInfo>(info.Name, info));
            }
            Directory.CreateDirectory(SettingsManager.LOCAL_FOLDER);
            settings.SaveAs(CachePath, cache);
        }

        private static string CachePath
        {
            get { return Path.Combine(SettingsManager.LOCAL_FOLDER, CACHE_NAME); }
        }
    }
}
