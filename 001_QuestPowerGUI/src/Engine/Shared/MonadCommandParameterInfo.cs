/*
 * Holds the help attributes of one command parameter as strings, all set once by the constructor,
 * plus a Value that callers may set later. MonadCommandInfo uses Clone when it copies a parameter
 * array, and Clone returns the same description with Value emptied.
 */
using System;

namespace Quest.PowerGUI.Engine.Shared
{
    /// <summary>
    /// Container for information about a command parameter.
    /// </summary>
    [Serializable]
    public class MonadCommandParameterInfo : ICloneable
    {
        /// <summary>
        /// Value is not a constructor argument, so it starts null, and it is the only field that
        /// changes after construction.
        /// </summary>
        private string m_Value;
        private string m_DefaultValue;
        private string m_Description;
        private string m_MultipleValues;
        private string m_Name;
        private string m_PipelineInput;
        private string m_Position;
        private string m_Required;
        private string m_Type;
        private string m_WildcardChars;

        /// <summary>
        /// The arguments are in alphabetical order of their names, not in the order of the fields.
        /// Swapping two string arguments at a call site compiles without error.
        /// </summary>
        public MonadCommandParameterInfo(string defaultValue, string description, string multipleValues, string name, string pipelineInput, string position, string required, string type, string wildcardChars)
        {
            this.m_DefaultValue = defaultValue;
            this.m_Description = description;
            this.m_MultipleValues = multipleValues;
            this.m_Name = name;
            this.m_PipelineInput = pipelineInput;
            this.m_Position = position;
            this.m_Required = required;
            this.m_Type = type;
            this.m_WildcardChars = wildcardChars;
        }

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

        public string DefaultValue
        {
            get
            {
                return m_DefaultValue;
            }
        }

        public string Description
        {
            get
            {
                return m_Description;
            }
        }

        public string MultipleValues
        {
            get
            {
                return m_MultipleValues;
            }
        }

        public string Name
        {
            get
            {
                return m_Name;
            }
        }

        public string PipelineInput
        {
            get
            {
                return m_PipelineInput;
            }
        }

        public string Position
        {
            get
            {
                return m_Position;
            }
        }

        public string Required
        {
            get
            {
                return m_Required;
            }
        }

        public string Type
        {
            get
            {
                return m_Type;
            }
        }

        public string WildcardChars
        {
            get
            {
                return m_WildcardChars;
            }
        }

        /// <summary>
        /// Creates a copy of the instance without the assigned value
        /// </summary>
        public object Clone()
        {
            // A memberwise copy is enough because every field is a string, and strings are
            // immutable.
            MonadCommandParameterInfo copy = (MonadCommandParameterInfo)this.MemberwiseClone();
            // Clearing Value makes the copy a blank template, so a value set on one command's
            // parameter never appears in another copy.
            copy.Value = null;
            return copy;
        }
    }
}
