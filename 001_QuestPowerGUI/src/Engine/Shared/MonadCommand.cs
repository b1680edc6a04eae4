using System;
using System.Collections.ObjectModel;

namespace Quest.PowerGUI.Engine.Shared
{
    /// <summary>
    /// The script block which consists of one command
    /// and may have number of parameters.
    /// </summary>
    [Serializable]
    public sealed class MonadCommand : MonadScriptBlock
    {
        private string m_Name;

        /// <summary>
        /// Initializes a new instance of the <see cref="MonadCommand"/> class.
        /// </summary>
        /// <param name="command">Name of the command.</param>
        public MonadCommand(string command)
            : base()
        {
            // An empty name is rejected too, with ArgumentNullException.
            if (string.IsNullOrEmpty(command))
            {
                throw new ArgumentNullException();
            }

            this.m_Name = command;
        }

        /// <summary>
        /// Gets the name of the command.
        /// </summary>        
        /// <value>The name.</value>
        public string Name
        {
            get
            {
                return m_Name;
            }
        }

        /// <summary>Empty because of no need to parse basic command type.
        /// All parameters are specified manually to support complicated queries</summary>
        public override Collection<MonadCommandParameter> Parameters
        {
            get
            {
                // Never parsed from text. The list starts empty and callers add parameters to it.
                if (m_Parameters == null)
                {
                    m_Parameters = new Collection<MonadCommandParameter>();
                }

                return m_Parameters;
            }
        }

        /// <summary>
        /// Gets the actual script.
        /// Script = verb + [parameters]        
        /// </summary>
        public override string Script
        {
            get
            {
                // Built once from Name and the parameter text on first read, then cached.
                // Parameters added after that do not appear. For example, Name "Get-Item" with
                // Path "x" gives "Get-Item -Path x".
                if (string.IsNullOrEmpty(base.Script))
                {
                    base.Script = Name + base.GetParameters();
                }

                return base.Script;
            }
        }

        /// <summary>
        /// Creates and returns full copy of the instance
        /// </summary>
        public override object Clone()
        {
            var cmd = new MonadCommand(Name);

            // Each parameter is cloned, so editing values on the copy leaves the original alone.
            // The copy builds its own Script when first read.
            foreach (MonadCommandParameter parameter in Parameters)
            {
                cmd.Parameters.Add((MonadCommandParameter)parameter.Clone());
            }

            return cmd;
        }
    }
}
