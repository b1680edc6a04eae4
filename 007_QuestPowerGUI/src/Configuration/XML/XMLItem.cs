using System;
using System.Xml.Serialization;
using System.Xml;
using Quest.PowerGUI.Engine.Shared;
using System.Collections;
using System.Collections.Generic;

namespace Quest.PowerGUI.Configuration.XML
{
    /// <summary>
    /// This class is a container to help serialize ItemBase objects into XML
    /// for storage on disk.
    /// </summary>
    [Serializable]
    public class XMLValueItem : ItemBase, IItem
    {
        #region Class Members

        /// <summary>
        /// Holds either a plain string or one of the XML wrapper types listed on Value.
        /// </summary>
        private object m_Value;

        #endregion

        /// <summary>
        /// The serializer picks the element name from the runtime type. For example, a string
        /// becomes a value element and an XMLCommandInfo becomes commandinfo. A value of any
        /// unlisted type cannot be written.
        /// </summary>
        [XmlElement("filter", Type = typeof(XMLFilter))]
        [XmlElement("container", Type = typeof(XMLContainer))]
        [XmlElement("item", Type = typeof(XMLValueItem))]
        [XmlElement("script", Type = typeof(XMLScript))]
        [XmlElement("command", Type = typeof(XMLCommand))]
        [XmlElement("commandinfo", Type = typeof(XMLCommandInfo))]
        [XmlElement("value", Type=typeof(string))]
        public object Value
        {
            get
            {
                return m_Value;
            }
            set
            {
                m_Value = value;
            }
        }

    }

    /// <summary>
    /// This class is a container to help serialize objects into XML for storage on disk. 
    /// Although there is no real need to use this class, if you are building your own code and 
    /// serializing it you may need this data type to properly serialize and deserialize.
    /// </summary>
    /// <remarks>
    /// <para>This class stores an array of XMLItems and a basic XMLItem or XMLContainer.  
    /// The items in the Items collection make up the Menu Buttons, Modules and 
    /// SnapIns. The item saved in the parent container hold the onClick and LoadCondition.
    /// An XMLContainer object has an Items property that is an array of items. Each item in the 
    /// arry is either an XMLItem or an XMLContainer. If the item is an XMLContainer it can 
    /// contain items or be empty.</para>
    /// This container can be built manually fairly easily although it's not recommended since it
    /// only has two properties. It can contain more items. Decending in this way, you can store
    /// a large number of items and code in the configuration settings.
    /// 
    /// It may be easier to let the XMLSettingsManager do all the serialization for you.
    /// </remarks>
    [Serializable()]
    public class XMLContainer : XMLValueItem, IContainer
    {
        #region Class Members

        private List<IItem> m_Items;
        private ArrayList m_XMLItems = new ArrayList();

        #endregion

        #region Public Properties

        /// <summary>
        /// Only XMLContainer and XMLValueItem entries can be written here, so other item types must
        /// first pass through Serialize. Once the typed list exists, each read returns a fresh copy
        /// of it; before that, the serializer adds loaded items to m_XMLItems directly.
        /// </summary>
        [XmlArrayItem("container", typeof(XMLContainer))]
        [XmlArrayItem("item", typeof(XMLValueItem))]
        [XmlArray("items")]
        public ArrayList XMLItems
        {
            get
            {
                if (m_Items != null)
                {
                    m_XMLItems = new ArrayList(m_Items);
                }
                return m_XMLItems;
            }
        }

        #endregion

        #region IContainer Members

        [XmlIgnore]
        IList<IItem> IContainer.Items
        {
            get {
                // Built once from the loaded items. From then on all edits go to this list, and
                // XMLItems is copied from it.
                if (m_Items == null) {
                    m_Items = new List<IItem>();
                    if (m_XMLItems != null) {
                        foreach (IItem i in m_XMLItems)
                        {
                            m_Items.Add(i);
                        }
                    }
                }
                return m_Items;
            }
        }

        /// <summary>
        /// Truncates the list from index onward. For five items and index 2, items 0 and 1 remain.
        /// An index at or past the end removes nothing, and a negative index throws.
        /// </summary>
        public void RemoveFrom(int index)
        {
            // Reading Items first builds the typed list from the loaded items.
            if (((IContainer)this).Items.Count > index)
            {
                m_Items.RemoveRange(index, m_Items.Count - index);
            }
        }

        #endregion
    }

    /// <summary>
    /// A class to save filter information.
    /// </summary>
    [Serializable]
    public class XMLFilter
    {
        #region Class Members

        private string m_LeftPart;
        private string m_RightPart;
        private string m_Operator;

        #endregion
        #region Public Properties

        [XmlAttribute("leftpart")]
        public string LeftPart
        {
            get
            {
                return m_LeftPart;
            }
            set
            {
                m_LeftPart = value;
            }
        }

        [XmlAttribute("operator")]
        public string Operator
        {
            get
            {
                return m_Operator;
            }
            set
            {
                m_Operator = value;
            }
        }

        [XmlAttribute("rightpart")]
        public string RightPart
        {
            get
            {
                return m_RightPart;
            }
            set
            {
                m_RightPart = value;
            }
        }

        #endregion
    }

    /// <summary>
    /// A class to store a script.
    /// </summary>
    [Serializable]
    public class XMLScript : IItemData
    {
        #region Class Members

        private string m_Script;

        #endregion

        #region Public Properties

        /// <summary>
        /// Written as a CDATA section so the script text needs no escaping. Each read builds a new
        /// XmlDocument to create the section, and setting null throws.
        /// </summary>
        [XmlAnyElement]
        public XmlCDataSection Data
        {
            get
            {
                XmlDocument doc = new XmlDocument();
                return doc.CreateCDataSection(m_Script);
            }
            set
            {
                m_Script = value.Data;
            }
        }

        [XmlIgnore()]
        public string Script
        {
            get
            {
                return m_Script;
            }
            set
            {
                m_Script = value;
            }
        }

        #endregion

        #region IItemData Members

        public string GetDataAsString()
        {
            return m_Script;
        }

        public void SetDataAsString(string data)
        {
            m_Script = data;
        }

        #endregion
    }

    /// <summary>
    /// This class is a container to store configuration data on disk.
    /// </summary>
    [Serializable]
    [XmlRoot("configuration")]
    public class XMLConfiguration : XMLContainer
    {
        /// <summary>
        /// Loads without the unknown-node handler that Load passes in, so CDATA reported as unknown
        /// is not copied into scripts.
        /// </summary>
        public static XMLConfiguration Open(string file)
        {
            return XMLSettingsManager.LoadConfiguration(file, null);
        }
    }
}
