/*
 * Keeps the remembered size and maximized state of five windows, each held in a
 * SettingsPropertiesItem keyed by a fixed Guid, and moves them to and from a "Properties"
 * container inside a SettingsManager configuration. Load finds that container, or creates and
 * registers it, and then fills each item from its own child container. Save writes each item back
 * into a child container. Save only looks the properties part up and never creates it, so it
 * expects Load to have run on the same settings first.
 */
using System;
using System.Drawing;
using Quest.PowerGUI.Engine.Shared;

namespace Quest.PowerGUI
{
    public class DialogSettings
    {
        public SettingsPropertiesItem DialogItem
        {
            get
            {
                return m_DialogItem;
            }
        }

        public SettingsPropertiesItem EditorItem
        {
            get
            {
                return m_EditorItem;
            }
        }

        public SettingsPropertiesItem CmdLetInfoItem
        {
            get
            {
                return m_CmdLetInfoItem;
            }
        }

        public SettingsPropertiesItem NewFolderItem
        {
            get
            {
                return m_NewFolderItem;
            }
        }

        public SettingsPropertiesItem MainFormItem
        {
            get
            {
                return m_MainFormItem;
            }
        }

        /// <summary>
        /// Each item starts with Size.Empty and not maximized. SaveDialogItem treats an empty size
        /// as nothing to store.
        /// </summary>
        private SettingsPropertiesItem m_DialogItem = new SettingsPropertiesItem(IDDialogItem, Size.Empty, false);
        private SettingsPropertiesItem m_EditorItem = new SettingsPropertiesItem(IDEditorItem, Size.Empty, false);
        private SettingsPropertiesItem m_CmdLetInfoItem = new SettingsPropertiesItem(IDCmdLetInfoItem, Size.Empty, false);
        private SettingsPropertiesItem m_NewFolderItem = new SettingsPropertiesItem(IDNewFolderItem, Size.Empty, false);
        private SettingsPropertiesItem m_MainFormItem = new SettingsPropertiesItem(IDMainForm, Size.Empty, false);

        internal void Load(SettingsManager settings)
        {
            if (settings == null)
            {
                throw new ArgumentNullException();
            }

            // The properties part is looked up by its well-known ID through the SettingsManager
            // indexer.
            IContainer properties = (IContainer)settings[SettingsManager.ID_PROPERTIESPART];

            if (properties == null)
            {
                // On a first run the part is built through Serialize, given the properties part ID
                // and added to the configuration, so later lookups by that ID find it.
                properties = settings.Serialize<IContainer>(new ContainerItem<string>("Properties"));
                properties.ID = SettingsManager.ID_PROPERTIESPART;
                settings.Configuration.Items.Add(properties);
            }

            // Each item reads only its own child container, matched by Guid, so the order of these
            // calls does not matter.
            this.InitDialogItem(this.DialogItem, settings, properties);
            this.InitDialogItem(this.EditorItem, settings, properties);
            this.InitDialogItem(this.CmdLetInfoItem, settings, properties);
            this.InitDialogItem(this.NewFolderItem, settings, properties);
            this.InitDialogItem(this.MainFormItem, settings, properties);            
        }

        internal void Save(SettingsManager settings)
        {
            if (settings == null)
            {
                throw new ArgumentNullException();
            }
            
            IContainer properties = (IContainer)settings[SettingsManager.ID_PROPERTIESPART];            

            SaveDialogItem(this.DialogItem, settings, properties);            
            SaveDialogItem(this.EditorItem, settings, properties);
            SaveDialogItem(this.CmdLetInfoItem, settings, properties);
            SaveDialogItem(this.NewFolderItem, settings, properties);
            SaveDialogItem(this.MainFormItem, settings, properties);
        }

        private void SaveDialogItem(SettingsPropertiesItem item, SettingsManager settings, IContainer properties)
        {
            // An item whose size was never set is skipped, and any entry already stored for it is
            // left as it was.
            if (item.Size == Size.Empty)
            {
                return;
            }

            // Finds this item's child container by its Guid within the properties part.
            IContainer container = (IContainer)SettingsManager.GetItem(item.ID, properties);

            if (container == null)
            {
                // A new child is tagged with the item's Guid and with the properties part ID as
                // its parent before it is serialized and attached.
                container = new ContainerItem<string>();
                container.ID = item.ID;
                container.ParentID = SettingsManager.ID_PROPERTIESPART.ToString();
                container = settings.Serialize(container);
                properties.Items.Add(container);
            }
            else
            {
                // An existing child is emptied so the two values below replace the old ones
                // instead of being appended after them.
                container.Items.Clear();
            }

            // Order matters: Maximize must be the first child and Size the second, because
            // InitDialogItem reads them by position rather than by Name.
            IItem maximize = new ValueItem<string>();
            maximize.Name = "Maximize";
            maximize.Value = item.Maximize.ToString();
            container.Items.Add(settings.Serialize(maximize));

            IItem size = new ValueItem<string>();
            size.Name = "Size";
            // For example, a width of 800 and a height of 600 are stored as "800;600".
            size.Value = string.Format("{0};{1}", item.Size.Width, item.Size.Height);
            container.Items.Add(settings.Serialize(size));
        }

        private void InitDialogItem(SettingsPropertiesItem item, SettingsManager settings, IContainer properties)
        {
            IContainer container = (IContainer)SettingsManager.GetItem(item.ID, properties);

            // At least two children are needed; otherwise the item keeps its current values. Text
            // that does not parse makes Parse throw a FormatException.
            if (container != null && container.Items.Count > 1)
            {                
                item.Maximize = Boolean.Parse(container.Items[0].Value.ToString());
                // "800;600" splits into "800" and "600", giving new Size(800, 600).
                string[] parts = container.Items[1].Value.ToString().Split(';');
                item.Size = new Size(Int32.Parse(parts[0]), Int32.Parse(parts[1]));
            }
        }

        /// <summary>
        /// These Guids identify each window's child container in stored settings; changing one
        /// means values saved under the old Guid are no longer found.
        /// </summary>
        private static readonly Guid IDDialogItem = new Guid("CFDDF523-D1F2-4692-9BD9-BF405FDBC0DD");
        private static readonly Guid IDEditorItem = new Guid("6FBD5AC2-FA33-43df-824C-1C362DF02FEC");
        private static readonly Guid IDCmdLetInfoItem = new Guid("7111BD54-9965-49f6-BBF3-CC6812EC8695");
        private static readonly Guid IDNewFolderItem = new Guid("AFDD738F-6873-4d3d-8F3B-35EC1AD7FADD");
        private static readonly Guid IDMainForm = new Guid("02256A87-9587-4647-B262-1D86CE21DAFF");
    }
}
