using System;
using System.IO;
using Quest.PowerGUI.Configuration.XML;

namespace Quest.PowerGUI
{
    /// <summary>
    /// The store of the program's configuration: the IDs of its parts, the user folder, the
    /// product version and the conversion of items to and from their stored form.
    /// </summary>
    public abstract class SettingsManager : IDisposable
    {
        #region Constants

        public const string APPLICATION_GUID = "7C3E2A15-6B0F-4F5E-9D0B-2F8E6A1C4B93";

        public static readonly Guid ID_VERSION = new Guid("B4E0C1D2-3A5F-4E6B-8C7D-1F2A3B4C5D01");
        public static readonly Guid ID_HOSTTYPE = new Guid("B4E0C1D2-3A5F-4E6B-8C7D-1F2A3B4C5D02");
        public static readonly Guid ID_SHELLPART = new Guid("B4E0C1D2-3A5F-4E6B-8C7D-1F2A3B4C5D03");
        public static readonly Guid ID_NAVIGATIONPART = new Guid("B4E0C1D2-3A5F-4E6B-8C7D-1F2A3B4C5D04");
        public static readonly Guid ID_ACTIONPART = new Guid("B4E0C1D2-3A5F-4E6B-8C7D-1F2A3B4C5D05");
        public static readonly Guid ID_PROPERTIESPART = new Guid("B4E0C1D2-3A5F-4E6B-8C7D-1F2A3B4C5D06");

        /// <summary>
        /// The folder of the user's configuration, downloads and log.
        /// </summary>
        public static readonly string LOCAL_FOLDER = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "LorleFen\\PowerGUI");

        /// <summary>
        /// Where the update manifest is downloaded to.
        /// </summary>
        public static readonly string UPDATE_MANIFEST = Path.Combine(LOCAL_FOLDER, "manifest.xml");

        #endregion

        private readonly Logger m_Logger = new Logger(Path.Combine(LOCAL_FOLDER, "quest.powergui.log"));
        private bool m_SafeMode;

        #region Static Members

        /// <summary>
        /// The version of the running program.
        /// </summary>
        public static Version CurrentVersion
        {
            get { return typeof(SettingsManager).Assembly.GetName().Version; }
        }

        /// <summary>
        /// The installer of the given product version, as it is stored in LOCAL_FOLDER.
        /// </summary>
        public static string GetMsiName(object version)
        {
            return string.Format("PowerGUI.{0}.msi", version);
        }

        /// <summary>
        /// Finds the item with the given ID anywhere below the container; null when none has it.
        /// </summary>
        public static IItem GetItem(Guid id, IContainer container)
        {
            foreach (IItem item in container.Items)
            {
                if (item.ID == id)
                {
                    return item;
                }
                IContainer cnt = item as IContainer;
                IItem found = cnt != null ? GetItem(id, cnt) : null;
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        #endregion

        #region Properties

        public Logger Logger
        {
            get { return m_Logger; }
        }

        /// <summary>
        /// Set by the -safe switch: the shell then runs no profiles.
        /// </summary>
        public bool SafeMode
        {
            get { return m_SafeMode; }
            set { m_SafeMode = value; }
        }

        /// <summary>
        /// True when the downloaded manifest names a newer version than the running one and its
        /// installer is in LOCAL_FOLDER.
        /// </summary>
        public bool UpdateOnClose
        {
            get
            {
                if (!File.Exists(UPDATE_MANIFEST))
                {
                    return false;
                }
                IItem version = GetItem(ID_VERSION, XMLConfiguration.Open(UPDATE_MANIFEST));
                return version != null && new Version((string)version.Value) > CurrentVersion &&
                    File.Exists(Path.Combine(LOCAL_FOLDER, GetMsiName(version.Value)));
            }
        }

        public abstract IContainer Configuration { get; }

        public abstract IItem this[Guid id] { get; }

        #endregion

        #region Abstract Methods

        public abstract void Load();

        public abstract void Save();

        public abstract void BackUp();

        public abstract IContainer LoadFrom<T>(string file) where T : IItem, new();

        public abstract void SaveAs(string file, IContainer cfg);

        public abstract T Serialize<T>(T item) where T : IItem;

        public abstract T Deserialize<T>(IItem item) where T : IItem, new();

        #endregion

        #region Protected Methods

        /// <summary>
        /// Adds to the current configuration every item of the installed one that it lacks,
        /// matched by ID level by level; the current configuration's own items are kept.
        /// </summary>
        protected void Merge(IContainer installed, IContainer current)
        {
            foreach (IItem item in installed.Items)
            {
                IItem own = null;
                foreach (IItem cur in current.Items)
                {
                    if (cur.ID == item.ID)
                    {
                        own = cur;
                        break;
                    }
                }
                if (own == null)
                {
                    current.Items.Add(item);
                }
                else if (item is IContainer && own is IContainer)
                {
                    Merge((IContainer)item, (IContainer)own);
                }
            }
        }

        /// <summary>
        /// Marks an exported configuration with the product version it was written by.
        /// </summary>
        protected void SetRequiredProductVersion(IContainer cfg)
        {
            cfg.ReturnType = CurrentVersion.ToString();
        }

        #endregion

        public void Dispose()
        {
            m_Logger.Dispose();
        }
    }
}
