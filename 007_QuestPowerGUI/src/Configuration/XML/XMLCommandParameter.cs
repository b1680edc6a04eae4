/*
 * Holds one parameter of a command or of command metadata as plain XML attributes. ToXmlValue
 * fills Name, Value and Type for commands and all fields for command metadata, and FromXmlValue
 * reads them back. Every field apart from ID is kept as a string, and nothing here parses it.
 */
using System;
using System.Xml.Serialization;
namespace Quest.PowerGUI.Configuration.XML
{
	/// <summary>
	/// A class that stores command parameter information.
	/// </summary>
	[Serializable]
	public class XMLCommandParameter
	{
        #region Constructors

		public XMLCommandParameter()
		{
			 // The ID is fresh per instance and is replaced when the XML supplies an id attribute.
			 // ToXmlValue never sets it, so parameters get new IDs each time they are serialized
			 // from runtime objects.
			 m_ID = Guid.NewGuid();
		}

        #endregion

        #region Class Members

        private Guid m_ID;
        /// <summary>
        /// XmlSerializer skips attributes whose string value is null, and a missing attribute
        /// leaves the property null on reading, so null round-trips as an absent attribute.
        /// </summary>
        private string m_Name;
        private string m_Value;
        /// <summary>
        /// For command parameters, ToXmlValue writes "SwitchParameter" here for switch parameters
        /// and null otherwise. FromXmlValue compares it ignoring case and then parses Value with
        /// Boolean.Parse, so a switch needs a Value of "True" or "False" in any letter case.
        /// </summary>
        private string m_Type;
        private string m_DefaultValue;
        /// <summary>
        /// Required, Position, PipelineInput, MultipleValues and WildcardChars stay as text; for
        /// example, a position of "1" is stored as the string "1". They are passed unchanged to the
        /// command metadata constructor.
        /// </summary>
        private string m_Required;
        private string m_Position;
        private string m_PipelineInput;
        private string m_MultipleValues;
        private string m_WildcardChars;
        private string m_Description;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the ID of the parameter.
        /// </summary>
        [XmlAttribute("id")]
        public Guid ID
        {
            get
            {
                return m_ID;
            }
            set
            {
                m_ID = value;
            }
        }

        /// <summary>
        /// Gets or sets the name of the parameter.
        /// </summary>
        [XmlAttribute("name")]
		public string Name
		{
			get
			{
				return m_Name;
			}
			set
			{
				m_Name = value;
			}
		}

        /// <summary>
        /// Gets or sets the value of the parameter.
        /// </summary>
        [XmlAttribute("value")]
        public string Value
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


        /// <summary>
        /// Gets or sets the type of the parameter.
        /// </summary>
        [XmlAttribute("type")]
        public string Type
        {
            get
            {
                return m_Type;
            }
            set
            {
                m_Type = value;
            }
        }

        [XmlAttribute("defaultValue")]
        public string DefaultValue
        {
            get
            {
                return m_DefaultValue;
            }
            set
            {
                m_DefaultValue = value;
            }
        }


        [XmlAttribute("required")]
        public string Required
        {
            get
            {
                return m_Required;
            }
            set
            {
                m_Required = value;
            }
        }

        [XmlAttribute("position")]
        public string Position
        {
            get
            {
                return m_Position;
            }
            set
            {
                m_Position = value;
            }
        }

        [XmlAttribute("pipelineInput")]
        public string PipelineInput
        {
            get
            {
                return m_PipelineInput;
            }
            set
            {
                m_PipelineInput = value;
            }
        }

        [XmlAttribute("multipleValues")]
        public string MultipleValues
        {
            get
            {
                return m_MultipleValues;
            }
            set
            {
                m_MultipleValues = value;
            }
        }

        [XmlAttribute("wildcardChars")]
        public string WildcardChars
        {
            get
            {
                return m_WildcardChars;
            }
            set
            {
                m_WildcardChars = value;
            }
        }

        [XmlAttribute("description")]
        public string Description
        {
            get
            {
                return m_Description;
            }
            set
            {
                m_Description = value;
            }
        }


        #endregion
    }
}
