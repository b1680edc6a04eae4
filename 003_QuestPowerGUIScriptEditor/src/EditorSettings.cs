/*
 * Holds the script editor's preferences (font, view toggles, debugger options, recent files) in
 * static fields and moves them to and from a settings tree. Load finds the properties part of the
 * given SettingsManager, creating it when absent, and copies each stored group into the fields by
 * item position. Save clears each group under that part and rewrites it. Groups are located by
 * fixed Guids and values are stored as strings, so Load parses them back with bool.Parse and
 * float.Parse. DebuggerOptionsForm reads and writes DebugInNewRunspace and LoadProfiles directly,
 * so its changes reach the settings tree only through a later Save.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Quest.PowerGUI.Engine.Shared;

namespace Quest.PowerGUI.ScriptEditor
{
    static class EditorSettings
    {
        /// <summary>
        /// Each Guid identifies one group inside the properties container; changing one makes Load
        /// miss the group saved under the old value.
        /// </summary>
        private static readonly Guid IDFontItem = new Guid("80D45D70-2760-4a51-88E9-1032F22A0885");
        private static readonly Guid IDViewItem = new Guid("555EFC67-14BA-47c8-BE79-95733814204A");
        private static readonly Guid IDRecentFilesItem = new Guid("D55ACB6F-CCC6-49ce-8A90-D519AEE14710");
        private static readonly Guid IDDebuggerOptionsItem = new Guid("CD12DA34-C5F0-4304-A785-BB9FE8C96B25");

        /// <summary>
        /// Null means no font was loaded or set; Save then skips the font group, leaving any
        /// earlier font group unchanged.
        /// </summary>
        private static Font _font = null;
        private static bool _viewLineNumbers = true;
        private static bool _viewStatusBar = true;
        private static bool _viewColumnGuide = false;
        /// <summary>
        /// RecentFiles returns this list itself and has no setter, so callers edit it in place;
        /// Load clears and refills it.
        /// </summary>
        private static List<string> _recentFiles = new List<string>();
        private static bool _loadProfiles = true;
        private static bool _newRunspaceOnDebug = false;

        #region public properties
        public static bool DebugInNewRunspace
        {
            get { return _newRunspaceOnDebug; }
            set { _newRunspaceOnDebug = value; }
        }
        public static bool LoadProfiles
        {
            get { return _loadProfiles; }
            set { _loadProfiles = value; }
        }
        public static Font Font
        {
            get { return _font; }
            set { _font = value; }
        }
        public static List<string> RecentFiles
        {
            get { return _recentFiles; }
        }
        public static bool ViewLineNumbers
        {
            get { return _viewLineNumbers; }
            set { _viewLineNumbers = value; }
        }
        public static bool ViewStatusBar
        {
            get { return _viewStatusBar; }
            set { _viewStatusBar = value; }
        }
        public static bool ViewColumnGuide
        {
            get { return _viewColumnGuide; }
            set { _viewColumnGuide = value; }
        }
        #endregion

        internal static void Load(SettingsManager settings)
        {
            if (settings == null) throw new ArgumentNullException();

            IContainer properties = (IContainer)settings[SettingsManager.ID_PROPERTIESPART];
            if (properties == null)
            {
                // Load creates a missing "Properties" container here, and Save relies on that,
                // because GetContainerItem adds groups to it.
                properties = settings.Serialize<IContainer>(new ContainerItem<string>("Properties"));
                properties.ID = SettingsManager.ID_PROPERTIESPART;
                settings.Configuration.Items.Add(properties);
            }

            IContainer cont = (IContainer)SettingsManager.GetItem(IDFontItem, properties);
            // Items are read by position in the order Save writes them: name, size, italic, bold.
            // With fewer than four items _font keeps its current value, and an unparsable value
            // throws.
            if (cont != null && cont.Items.Count >= 4)
            {
                bool italic = (bool.Parse(cont.Items[2].Value.ToString()));
                bool bold = bool.Parse(cont.Items[3].Value.ToString());

                // Styles combine as flags, so bold and italic together give Bold | Italic.
                int style = (int)FontStyle.Regular;
                if (bold) style |= (int)FontStyle.Bold;
                if (italic) style |= (int)FontStyle.Italic;
                FontStyle fontStyle = (FontStyle)style;
                // float.Parse uses the current culture, matching the culture Save uses in
                // _font.Size.ToString().
                _font = new Font(
                            cont.Items[0].Value.ToString(),
                            float.Parse(cont.Items[1].Value.ToString()),
                            fontStyle);
            }
            cont = (IContainer)SettingsManager.GetItem(IDViewItem, properties);
            if (cont != null && cont.Items.Count >= 3)
            {
                // The order matches Save: column guide, status bar, then line numbers.
                _viewColumnGuide = bool.Parse(cont.Items[0].Value.ToString());
                _viewStatusBar = bool.Parse(cont.Items[1].Value.ToString());
                _viewLineNumbers = bool.Parse(cont.Items[2].Value.ToString());
            }

            cont = (IContainer)SettingsManager.GetItem(IDDebuggerOptionsItem, properties);
            // At least two items are needed: the new-runspace flag first, then the profiles flag.
            if (cont != null && cont.Items.Count > 1)
            {
                _newRunspaceOnDebug = bool.Parse(cont.Items[0].Value.ToString());
                _loadProfiles = bool.Parse(cont.Items[1].Value.ToString());
            }

            cont = (IContainer)SettingsManager.GetItem(IDRecentFilesItem, properties);
            // A missing or empty group keeps the current list instead of clearing it.
            if (cont != null && cont.Items.Count > 0)
            {
                _recentFiles.Clear();
                foreach (IItem fileName in cont.Items)
                {
                    _recentFiles.Add(fileName.Value.ToString());
                }
            }
        }
   
        internal static void Save(SettingsManager settings)
        {
            if (settings == null) throw new ArgumentNullException();

            IContainer properties = (IContainer)settings[SettingsManager.ID_PROPERTIESPART];
            IContainer cont;

            // Without a font, the font group is neither cleared nor rewritten.
            if (_font != null)
            {
                cont = GetContainerItem(IDFontItem, settings, properties);

                AddSetting(settings, cont, "FontName", _font.Name);
                AddSetting(settings, cont, "Size", _font.Size.ToString());
                AddSetting(settings, cont, "Italic", _font.Italic.ToString());
                AddSetting(settings, cont, "Bold", _font.Bold.ToString());
            }

            cont = GetContainerItem(IDViewItem, settings, properties);
            AddSetting(settings, cont, "ViewColumnGuide", _viewColumnGuide.ToString());
            AddSetting(settings, cont, "ViewStatusBar", _viewStatusBar.ToString());
            AddSetting(settings, cont, "ViewLineNumbers", _viewLineNumbers.ToString());

            cont = GetContainerItem(IDDebuggerOptionsItem, settings, properties);
            AddSetting(settings, cont, "NewRunspaceOnDebug", _newRunspaceOnDebug.ToString());
            AddSetting(settings, cont, "LoadPSProfiles", _loadProfiles.ToString());

            cont = GetContainerItem(IDRecentFilesItem, settings, properties);
            // Entries are named by 1-based position ("1", "2", ...); Load ignores the names and
            // keeps only the item order.
            int i = 1;
            foreach (string fileName in _recentFiles)
            {
                AddSetting(settings, cont, i.ToString(), fileName);
                i++;
            }
        }

        /// <summary>
        /// Returns the group with the given ID after clearing its old items, so Save rewrites it
        /// from scratch. A missing group is serialized into properties and then looked up again, so
        /// the caller gets the object held in the tree rather than the local instance.
        /// </summary>
        private static IContainer GetContainerItem(Guid ID, SettingsManager settings, IContainer properties)
        {
            IContainer cont = (IContainer)SettingsManager.GetItem(ID, properties);
            if (cont == null)
            {
                cont = new ContainerItem<string>();
                cont.ID = ID;
                cont.ParentID = SettingsManager.ID_PROPERTIESPART.ToString();
                properties.Items.Add(settings.Serialize<IContainer>(cont));
                cont = (IContainer)SettingsManager.GetItem(ID, properties);
            }
            else
            {
                cont.Items.Clear();
            }
            return cont;
        }

        private static void AddSetting(SettingsManager settings, IContainer cont,
            string settingName, string settingValue)
        {
            // Each setting becomes a named string value, serialized before it is added to the
            // group.
            IItem item = new ValueItem<string>(settingName, settingValue);
            cont.Items.Add(settings.Serialize<IItem>(item));
        }
    }
}
