/*
 * Defines the XML-serializable forms of a command and of command metadata, which
 * XMLSettingsManager converts to and from its runtime command objects when saving and loading
 * configuration. Parameters are held as XMLCommandParameter entries under a parameters element.
 */
using System;
using System.Xml.Serialization;
using System.Collections;

namespace Quest.PowerGUI.Configuration.XML
{
	/// <summary>
	/// A class that stores command information.
	/// </summary>
	[Serializable]
	public class XMLCommand
	{
        #region Constructors

		public XMLCommand()
		{
			 // Each new instance gets a fresh ID. When XmlSerializer reads an element with an id
			 // attribute, it sets ID afterwards, so only commands saved without an id end up with
			 // a new one on every load.
			 m_ID = Guid.NewGuid();
		}

        #endregion

        #region Class Members

        private Guid m_ID;
        private string m_Name;
        /// <summary>
        /// Parameters has no setter, so XmlSerializer fills this existing list while reading; the
        /// list must therefore never be null.
        /// </summary>
        private ArrayList m_Parameters = new ArrayList();

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the ID of the command.
        /// </summary>
        [XmlAttribute( "id" )]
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
        /// Gets or sets the name of the command.
        /// </summary>
		[XmlAttribute( "name" )]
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
        /// Gets the collection of command parameters.
        /// </summary>
		[XmlArrayItem("parameter", typeof(XMLCommandParameter))]
        [XmlArray("parameters")]
		public ArrayList Parameters
		{
			get
			{
				return m_Parameters;
			}
		}

        #endregion
    }
    
    /// <summary>
    /// Because this type derives from XMLCommand, FromXmlValue tests for it before XMLCommand, so
    /// the extra attributes are not lost.
    /// </summary>
    [Serializable]
    public class XMLCommandInfo : XMLCommand
    {
        #region Class Members

        private bool m_BuiltIn;
        private string m_SnapInName;
        private string m_Synopsis;

        #endregion

        #region Public Properties

        [XmlAttribute("builtin")]
        public bool BuiltIn
        {
            get
            {
                return m_BuiltIn;
            }
            set
            {
                m_BuiltIn = value;
            }
        }

        [XmlAttribute("synopsis")]
        public string Synopsis
        {
            get
            {
                return m_Synopsis;
            }
            set
            {
                m_Synopsis = value;
            }
        }

        [XmlAttribute("snapInName")]
        public string SnapInName
        {
            get
            {
                return m_SnapInName;
            }
            set
            {
                m_SnapInName = value;
            }
        }

        #endregion
    }
}
