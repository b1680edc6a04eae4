/*
 * Stores the settings as XML files: a configuration shipped beside the executing assembly and a
 * per-user copy under the local application data folder. Load copies the shipped file to the user
 * location on first run. On later runs it loads both files and, when the shipped version is newer,
 * carries selected values across and merges before using the user copy. Save and BackUp stamp the
 * current version and write the user copy. Serialize, Deserialize, ToXmlValue and FromXmlValue
 * translate between runtime items and their XML forms, while the static LoadConfiguration,
 * SaveConfiguration and GetItem do the file and tree work.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Xml.Serialization;
using System.Xml;
using Quest.PowerGUI.Engine.Shared;
using Quest.PowerGUI.Configuration.XML;

namespace Quest.PowerGUI
{

    /// <summary>
    /// This class allows you to save and load the entire PowerGUI configuration metadata into and 
    /// from XML.
    /// </summary>
    /// <remarks>
    /// Each item in the configuration is an XMLItem object (or XMLContainer if it has an embedded
    /// XMLItem). Although there are some very long and messy ways to create 
    /// XMLONfigurations you can load a configuration file from Disk:
    /// <code> XMLConfiguration cfg = XMLSettingsManager.LoadConfiguration( "quest.powergui.xml", null );</code>
    /// Changes could be made to the configuration, such as:
    /// <code>
    ///   XMLContainer cfg1 = XMLSettingsManager.GetItem( SettingsManager.ID_HOSTTYPE, 
    ///   cfg ) as XMLContainer;
    ///   cfg1.Value = "Silverlight";
    /// </code>
    /// When you are satisfied with the changes you can save the configurtion container to disk:
    /// <code>
    ///XMLSettingsManager.SaveConfiguration( "quest.powergui.xml", cfg );
    ///</code>
    ///</remarks>
    public class XMLSettingsManager : SettingsManager
    {
        #region Constants

        private const string CFG_NAME = "quest.powergui.xml";
        private const string CFG_ACTIONS = "quest.powergui.actions.xml";
        /// <summary>
        /// Marks a command parameter as a switch in the type attribute. ToXmlValue writes it, and
        /// FromXmlValue matches it ignoring case.
        /// </summary>
        private const string SWITCH_TYPE = "SwitchParameter";

        #endregion

        #region Static Members

        /// <summary>
        /// Path of the shipped configuration. It is static, so the path-taking constructor changes
        /// it for every instance.
        /// </summary>
        private static string s_Path;
        /// <summary>
        /// Location of the user copy under the local application data folder, set once by the
        /// static constructor.
        /// </summary>
        private static readonly string s_UserPath;
        #endregion

        
        #region Class Members

        /// <summary>
        /// The loaded tree is null until Load runs; Save and BackUp throw while it is null.
        /// </summary>
        XMLConfiguration m_Configuration;

        #endregion

        #region Constructors

        static XMLSettingsManager()
        {
            // The shipped file is resolved next to the assembly that holds this class, not in the
            // current directory.
            s_Path = Path.GetDirectoryName(
                System.Reflection.Assembly.GetExecutingAssembly().Location);
            s_Path = Path.Combine( s_Path, CFG_NAME );
            s_UserPath = Environment.GetFolderPath(
                Environment.SpecialFolder.LocalApplicationData);
            s_UserPath = Path.Combine(s_UserPath, "LorleFen\\PowerGUI\\quest.powergui.xml");
        }

        public XMLSettingsManager()
        {
        }

        /// <summary>
        /// Initializes a new instance of the SettingsManager class with the specified path.
        /// </summary>
        public XMLSettingsManager(string path)
        {
            // Overrides the static shipped path, so it affects later Load calls of all instances,
            // including ones made with the default constructor.
            s_Path = Path.Combine(path, CFG_NAME);
        }

        #endregion

        #region Static Methods

        public static XMLConfiguration LoadConfiguration(string file,
            XmlNodeEventHandler unkNode)
        {
            object retVal;
            // Deserializes a whole file into an XMLConfiguration. The optional handler sees nodes
            // the serializer cannot map, which Load uses to recover CDATA script text.
            XmlSerializer ser = new XmlSerializer(typeof(XMLConfiguration));
            if (unkNode != null)
            {
                ser.UnknownNode += unkNode;
            }
            using (XmlTextReader xr = new XmlTextReader(file))
            {
                // With no resolver, external DTDs and entities referenced by the file are not
                // fetched.
                xr.XmlResolver = null;
                // CanDeserialize checks that the reader is on a configuration root element,
                // turning a wrong file into a FileLoadException instead of a serializer error. A
                // missing file or malformed XML still throws from the reader.
                if (!ser.CanDeserialize(xr))
                {
                    throw new FileLoadException("Invalid configuration format", file);
                }
                retVal = ser.Deserialize(xr);
            }
            return (XMLConfiguration)retVal;
        }

        public static void SaveConfiguration(string file,
            XMLConfiguration obj)
        {
            // Rejects an empty path or a null tree before the StreamWriter truncates the target
            // file.
            if (String.IsNullOrEmpty(file) || obj == null)
            {
                throw new ArgumentException();
            }
            using (StreamWriter sw = new StreamWriter(file, false, Encoding.UTF8))
            {
                XmlSerializer ser = new XmlSerializer(typeof(XMLConfiguration));
                XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                // Mapping an empty prefix to an empty namespace stops the serializer from adding
                // xsi and xsd declarations to the root.
                ns.Add("", "");
                ser.Serialize(sw, obj, ns);
            }
        }

        /// <summary>
        /// Depth-first search in document order: each item is tested before its children, so the
        /// first match found wins, and null means the ID is absent. A null root throws, which is
        /// what the indexer reports before Load.
        /// </summary>
        public static IItem GetItem(Guid id, XMLConfiguration cfg)
        {
            if (cfg == null)
            {
                throw new InvalidOperationException();
            }
            IItem retVal = null;
            foreach (IItem item in ((IContainer)cfg).Items)
            {
                if (item.ID == id)
                {
                    retVal = item;
                    break;
                }
                IContainer cnt = item as IContainer;
                if (cnt != null)
                {
                    retVal = GetItem(id, cnt);
                    if (retVal != null)
                    {
                        break;
                    }
                }
            }
            return retVal;
        }

        #endregion

        #region Public Methods

       

        /// <summary>
        /// This method loads the configuration data from disk.
        /// </summary>
        public override void Load()
        {
            #region Verify Settaings File

            // An existing user copy means this is not the first run.
            if (File.Exists(s_UserPath))
            {
                m_Configuration =
                    LoadConfiguration(s_Path, new XmlNodeEventHandler(ser_UnknownNode));
                XMLConfiguration curCfg =
                    LoadConfiguration(s_UserPath, new XmlNodeEventHandler(ser_UnknownNode));

                IItem installedVer = GetItem(ID_VERSION, m_Configuration);
                IItem curVer = GetItem(ID_VERSION, curCfg);

                // Versions compare numerically by component, so "2.10" is newer than "2.9". If
                // either version item is missing, the user copy is used unchanged.
                if (installedVer != null && curVer != null &&
                    new Version((string)installedVer.Value) >
                    new Version((string)curVer.Value))
                {
                    // Updating the product version - take over the installed host type
                    // and navigation part, then merge the installed configuration
                    // into the user configuration.
                    IItem curHostType = GetItem(ID_HOSTTYPE, curCfg);
                    IItem instHostType = GetItem(ID_HOSTTYPE, m_Configuration);
                    // On upgrade these two values are taken from the shipped file, overriding what
                    // the user had. Both items, and the first navigation child, must exist in both
                    // files.
                    curHostType.Value = instHostType.Value;

                    IContainer curNavPart = GetItem(ID_NAVIGATIONPART, curCfg) as IContainer;
                    IContainer insNavPart = GetItem(ID_NAVIGATIONPART, m_Configuration) as IContainer;
                    curNavPart.Items[0].Name = insNavPart.Items[0].Name;

                    // Merge receives the shipped tree first and the user tree second; the user
                    // tree then becomes the active configuration.
                    Merge(m_Configuration, curCfg);
                }
                // The user copy is kept even when no upgrade happened; the shipped tree loaded
                // above serves only for comparison.
                m_Configuration = curCfg;
                return;
            }

            string dir = Path.GetDirectoryName(s_UserPath);
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            // First run: the shipped file is copied as the user copy and then loaded. File.Copy
            // does not overwrite, which fits this branch because the user file was absent.
            File.Copy(s_Path, s_UserPath);

            #endregion

            m_Configuration = LoadConfiguration(s_UserPath, new XmlNodeEventHandler(ser_UnknownNode));
        }

        /// <summary>
        /// This method saves the current configuration data to disk.
        /// </summary>
        public override void Save()
        {
            if (m_Configuration == null)
            {
                throw new InvalidOperationException();
            }
            // Make sure our version info is of the lastest version
            IItem verInfo = this[ID_VERSION];
            // Writes CurrentVersion into the version item, so the next Load compares the shipped
            // version against it. The version item must exist in the loaded tree.
            verInfo.Value = CurrentVersion.ToString();

            SaveConfiguration(s_UserPath, m_Configuration);
        }

        /// <summary>
        /// Saves the configuration to a file with ext '.back'.
        /// </summary>
        public override void BackUp()
        {
            if (m_Configuration == null)
            {
                throw new InvalidOperationException();
            }
            // Make sure our version info is of the lastest version
            IItem verInfo = this[ID_VERSION];
            verInfo.Value = CurrentVersion.ToString();

            // Same as Save except that the target is the user path with ".back" appended, such as
            // quest.powergui.xml.back; the user copy itself is untouched.
            SaveConfiguration(s_UserPath + ".back", m_Configuration);
        }

        /// <summary>
        /// Loads a configuration file and converts each of its top level items
        /// into the specified type.
        /// </summary>
        /// <param name="file">The configuration file to load.</param>
        /// <typeparam name="T">The type of item to create.</typeparam>
        /// <returns>A container holding the converted items.</returns>
        public override IContainer LoadFrom<T>(string file)
        {
            XMLConfiguration retVal =
                LoadConfiguration(file, 
                new XmlNodeEventHandler(ser_UnknownNode));

            // Converted items are collected first because Items cannot be changed while it is
            // being enumerated. The container is then cleared and refilled with the T instances,
            // so the returned XMLConfiguration holds runtime items instead of XML ones.
            List<T> temp = new List<T>();
            foreach (IItem i in ((IContainer)retVal).Items)
            {
                temp.Add(Deserialize<T>(i));
            }
            ((IContainer)retVal).Items.Clear();
            foreach (IItem i in temp)
            {
                ((IContainer)retVal).Items.Add(i);
            }
            return retVal;
        }

        public override void SaveAs(string file, IContainer cfg)
        {
            // Serialize gives an XML copy of the tree, but the serializer's root must be an
            // XMLConfiguration. So the root's ID, Name, Type and Value are copied onto a new one,
            // and the already converted children are reattached.
            IContainer copy = Serialize<IContainer>(cfg);
            XMLConfiguration x = new XMLConfiguration();
            x.ID = copy.ID;
            x.Name = copy.Name;
            x.Type = copy.Type;
            x.Value = copy.Value;
            foreach (IItem i in copy.Items)
            {
                ((IContainer)x).Items.Add(i);
            }
            // SetRequiredProductVersion runs on the finished copy just before writing; the
            // caller's cfg is not touched by this method.
            SetRequiredProductVersion(x);
            SaveConfiguration(file, x);
        }

        public override IContainer Configuration
        {
            get
            {
                return m_Configuration;
            }
        }

        /// <summary>
        /// Gets the configuration item with the specified guid.
        /// </summary>
        public override IItem this[Guid id]
        {
            get
            {
                // Searches the whole loaded tree. Before Load, GetItem throws
                // InvalidOperationException because the configuration is null.
                return GetItem(id, m_Configuration);
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Builds an XML mirror of an item tree: containers become XMLContainer with each child
        /// serialized in turn, and other items become XMLValueItem. The cast to T goes through
        /// object because the XML type cannot be converted to a type parameter directly; T must
        /// accept the XML type, as IItem and IContainer do here.
        /// </summary>
        public override T Serialize<T>(T item)
        {
            IContainer cnt = item as IContainer;
            if (cnt != null)
            {
                XMLContainer retVal = new XMLContainer();
                retVal.ID = item.ID;
                retVal.Name = item.Name;
                retVal.Type = item.Type;
                retVal.ReturnType = item.ReturnType;
                retVal.ParentID = item.ParentID;
                // A Value that is itself a container is mirrored recursively first. ToXmlValue
                // then leaves the resulting XMLContainer as it is, since it matches none of the
                // runtime types.
                if (item.Value is IContainer)
                {
                    retVal.Value = ToXmlValue(
                        Serialize<IContainer>(item.Value as IContainer));
                }
                else
                {
                    retVal.Value = ToXmlValue(item.Value);
                }
                retVal.Predefined = item.Predefined;
                foreach (IItem temp in cnt.Items)
                {
                    IItem c = Serialize<IItem>(temp);
                    ((IContainer)retVal).Items.Add(c);
                }
                return (T)(object)retVal;
            }
            XMLValueItem val = new XMLValueItem();
            val.ID = item.ID;
            val.Name = item.Name;
            val.Type = item.Type;
            val.ReturnType = item.ReturnType;
            val.ParentID = item.ParentID;
            if (item.Value is IContainer)
            {
                val.Value = ToXmlValue(Serialize<IContainer>(item.Value as IContainer));
            }
            else
            {
                val.Value = ToXmlValue(item.Value);
            }
            val.Predefined = item.Predefined;
            return (T)(object)val;
        }

        public override T Deserialize<T>(IItem item)
        {
            // Creates a fresh T per item and copies each shared field, converting Value back to
            // runtime objects. Children are copied only when both the source and the new T are
            // containers, so deserializing a tree into a non-container type keeps only its top
            // level.
            T retVal = new T();
            retVal.ID = item.ID;
            retVal.Name = item.Name;
            retVal.Type = item.Type;
            retVal.ReturnType = item.ReturnType;
            retVal.ParentID = item.ParentID;
            retVal.Value = FromXmlValue(item.Value);
            retVal.Predefined = item.Predefined;
            IContainer cnt = item as IContainer;
            if (cnt != null && retVal is IContainer)
            {
                foreach (IItem temp in cnt.Items)
                {
                    // Children are rebuilt as the same T as their parent.
                    IItem c = Deserialize<T>(temp) as IItem;
                    ((IContainer)retVal).Items.Add(c);
                }
            }
            return retVal;
        }

        #endregion

        #region Private Methods

        private static void ser_UnknownNode(object sender, XmlNodeEventArgs e)
        {
            // Fills XMLScript text from CDATA that the serializer did not map to a member; other
            // unknown nodes are ignored.
            if (e.NodeType == XmlNodeType.CDATA)
            {
                XMLScript cmd = e.ObjectBeingDeserialized as XMLScript;
                if (cmd != null)
                {
                    cmd.Script = e.Text;
                }
            }
        }

        private object ToXmlValue(object value)
        {
            // Tries the runtime types in order and returns the XML form of the first match. Values
            // of other types, such as plain strings, pass through unchanged.
            MonadCommandInfo cmdInfo = value as MonadCommandInfo;
            if (cmdInfo != null)
            {
                XMLCommandInfo info = new XMLCommandInfo();
                info.BuiltIn = cmdInfo.BuiltIn;
                info.Name = cmdInfo.Name;
                info.SnapInName = cmdInfo.SnapInName;
                info.Synopsis = cmdInfo.Synopsis;
                foreach (MonadCommandParameterInfo p in cmdInfo.Parameters)
                {
                    XMLCommandParameter param = new XMLCommandParameter();
                    param.Name = p.Name;
                    // Parameter values must already be strings for this cast to succeed, and only
                    // their text is stored.
                    param.Value = (string)p.Value;
                    param.Type = p.Type;
                    param.DefaultValue = p.DefaultValue;
                    param.Required = p.Required;
                    param.Position = p.Position;
                    param.PipelineInput = p.PipelineInput;
                    param.MultipleValues = p.MultipleValues;
                    param.WildcardChars = p.WildcardChars;
                    param.Description = p.Description;
                    info.Parameters.Add(param);
                }
                return info;
            }
            MonadCommand cmd = value as MonadCommand;
            if (cmd != null)
            {
                XMLCommand xcmd = new XMLCommand();
                xcmd.Name = cmd.Name;
                foreach (MonadCommandParameter p in cmd.Parameters)
                {
                    XMLCommandParameter param = new XMLCommandParameter();
                    param.Name = p.Name;
                    param.Value = (string)p.Value;
                    // Only the switch marker is kept as a type; other command parameters get no
                    // type attribute.
                    param.Type = p is MonadCommandSwitchParameter ?
                        SWITCH_TYPE : null;
                    xcmd.Parameters.Add(param);
                }
                return xcmd;
            }
            MonadFilter filter = value as MonadFilter;
            if (filter != null)
            {
                XMLFilter retVal = new XMLFilter();
                retVal.LeftPart = filter.LeftPart;
                retVal.Operator = filter.Operator;
                retVal.RightPart = filter.RightPart;
                return retVal;
            }
            MonadScriptBlock script = value as MonadScriptBlock;
            if (script != null)
            {
                XMLScript xscript = new XMLScript();
                xscript.Script = script.Script;
                return xscript;
            }
            return value;
        }

        private object FromXmlValue(object value)
        {
            // XMLCommandInfo is tested before XMLCommand because it derives from it; in the other
            // order, command metadata would come back as a plain MonadCommand.
            XMLCommandInfo info = value as XMLCommandInfo;
            if (info != null)
            {
                List<MonadCommandParameterInfo> pars =
                    new List<MonadCommandParameterInfo>();
                foreach (XMLCommandParameter p in info.Parameters)
                {
                    pars.Add(new MonadCommandParameterInfo(p.DefaultValue,
                        p.Description, p.MultipleValues, p.Name, p.PipelineInput,
                        p.Position, p.Required, p.Type, p.WildcardChars));
                }
                return new MonadCommandInfo(info.BuiltIn, info.Name, info.SnapInName, 
                    info.Synopsis, pars.ToArray());
            }
            XMLCommand cmd = value as XMLCommand;
            if (cmd != null)
            {
                // Only the command name and its parameters are restored; the XML ID is not passed
                // on.
                MonadCommand mcmd = new MonadCommand(cmd.Name);
                foreach (XMLCommandParameter p in cmd.Parameters)
                {
                    MonadCommandParameter np = null;
                    // Are we trying to reclaim a SwitchParameter?
                    if (String.Compare(p.Type, SWITCH_TYPE, true) == 0)
                    {
                        // For example, type "switchparameter" with value "true" becomes a switch
                        // set to true. A null or non-boolean value makes Boolean.Parse throw and
                        // stops the conversion.
                        np = new MonadCommandSwitchParameter(p.Name,
                            Boolean.Parse(p.Value));
                    }
                    else
                    {
                        // Any other type, including none, keeps the value as the plain string.
                        np = new MonadCommandParameter(p.Name,
                            p.Value);
                    }
                    mcmd.Parameters.Add(np);
                }
                return mcmd;
            }
            XMLFilter filter = value as XMLFilter;
            if (filter != null)
            {
                return new MonadFilter(filter.LeftPart, filter.Operator, filter.RightPart);
            }
            XMLScript script = value as XMLScript;
            if (script != null)
            {
                return new MonadScriptBlock(script.Script);
            }

            // Unrecognised values, such as strings, are returned unchanged.
            return value;
        }

        #endregion
    }
}
