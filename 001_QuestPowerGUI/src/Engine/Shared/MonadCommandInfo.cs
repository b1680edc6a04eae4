/*
 * Describes an available command without creating the command itself: whether it is built in, its
 * name, snap-in name, synopsis and parameter descriptions. The constructor copies the parameter
 * array by cloning each entry, so the stored infos share no Value with the caller's. Implicit
 * conversions turn an instance into its name or into a new MonadCommand.
 */
using System;

namespace Quest.PowerGUI.Engine.Shared
{
    /// <summary>
	/// Container for information about the command. Command itself is not created and relevant information is parsed.
	/// </summary>
	[Serializable]
    public class MonadCommandInfo : ICloneable
    {
        private bool m_BuiltIn;
        private string m_Name;
        private string m_SnapInName;
        private string m_Synopsis;
        private MonadCommandParameterInfo[] m_ParamsInfo;

        /// <summary>
        /// Initializes a new instance of the <see cref="MonadCommandInfo"/> class.
        /// The parameter information is copied.
        /// </summary>
        public MonadCommandInfo(bool builtIn, string name, string snapinName, string synopsis, MonadCommandParameterInfo[] paramsInfo)
            : base()
        {
            this.m_BuiltIn = builtIn;
            this.m_Name = name;
            this.m_SnapInName = snapinName;
            this.m_Synopsis = synopsis;

            // A null array leaves Parameters null. A null element inside a non-null array throws
            // NullReferenceException on Clone.
            if (paramsInfo != null)
            {
                this.m_ParamsInfo = new MonadCommandParameterInfo[paramsInfo.Length];

                for (int i = 0; i < this.m_ParamsInfo.Length; i++)
                {
                    this.m_ParamsInfo[i] = (MonadCommandParameterInfo)paramsInfo[i].Clone();
                }
            }
        }

        public static implicit operator string(MonadCommandInfo cmd)
        {
            return cmd.Name;
        }

        /// <summary>
        /// Goes through the string conversion, so the MonadCommand receives Name. MonadCommand
        /// rejects a null or empty name with ArgumentNullException.
        /// </summary>
        public static implicit operator MonadCommand(MonadCommandInfo cmd)
        {
            return new MonadCommand((string)cmd);
        }


        public bool BuiltIn
        {
            get
            {
                return m_BuiltIn;
            }
        }

        public string Name
        {
            get
            {
                return m_Name;
            }
        }

        public string SnapInName
        {
            get
            {
                return m_SnapInName;
            }
        }

        public string Synopsis 
        {
            get
            {
                return m_Synopsis;
            }
        }

        public MonadCommandParameterInfo[] Parameters
        {
            get
            {
                return m_ParamsInfo;
            }
        }

        public object Clone()
        {
            // Passes the current array to the constructor, which clones each entry again. The copy
            // therefore has its own parameter infos, with Value reset to null.
            return new MonadCommandInfo(this.BuiltIn, this.Name, this.SnapInName, this.Synopsis, this.Parameters);
        }
    }
}
