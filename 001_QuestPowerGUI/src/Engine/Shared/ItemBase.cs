/*
 * Holds the identity and descriptive strings that every configuration item carries, and
 * XmlSerializer writes them as attributes of the item's element; derived items add their value and
 * children on top of these.
 */
using System;
using System.Xml.Serialization;

namespace Quest.PowerGUI.Engine.Shared
{
    /// <summary>
    /// The members every configuration item shares. Each item gets its own ID unless one is set.
    /// </summary>
    [Serializable]
    public class ItemBase
    {
        /// <summary>
        /// A fresh Guid per instance, so two new items never share an ID; a caller or XmlSerializer
        /// that sets ID replaces it through the setter.
        /// </summary>
        private Guid m_ID = Guid.NewGuid();
        /// <summary>
        /// Stored as text while ID is a Guid, and nothing here checks that it names an existing
        /// item.
        /// </summary>
        private string m_ParentID;
        private string m_Name;
        private string m_Type;
        private string m_ReturnType;
        private string m_Predefined;

        [XmlAttribute("id")]
        public Guid ID
        {
            get { return m_ID; }
            set { m_ID = value; }
        }

        [XmlAttribute("parentid")]
        public string ParentID
        {
            get { return m_ParentID; }
            set { m_ParentID = value; }
        }

        [XmlAttribute("name")]
        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        [XmlAttribute("type")]
        public string Type
        {
            get { return m_Type; }
            set { m_Type = value; }
        }

        [XmlAttribute("returntype")]
        public string ReturnType
        {
            get { return m_ReturnType; }
            set { m_ReturnType = value; }
        }

        [XmlAttribute("predefined")]
        public string Predefined
        {
            get { return m_Predefined; }
            set { m_Predefined = value; }
        }
    }
}
