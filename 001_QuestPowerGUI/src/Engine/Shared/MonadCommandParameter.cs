using System;

namespace Quest.PowerGUI.Engine.Shared
{
	/// <summary>
	/// Container for command parameter and name
	/// </summary>
	[Serializable]
	public class MonadCommandParameter : ICloneable
	{     
        private string m_Name;

        private string m_Value;

        private string m_Type;

        /// <summary>
        /// Initializes a new instance of the <see cref="MonadCommandParameter"/> class.
        /// </summary>
        /// <param name="name">Parameter name.</param>
        /// <param name="val">Parameter value.</param>
        public MonadCommandParameter(string name, string val)
        {
            // An empty name is rejected too, with ArgumentNullException.
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException();
            }

            m_Name = name;
            m_Value = val;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MonadCommandParameter"/> class.
        /// </summary>
        /// <param name="name">Parameter name.</param>
        /// <param name="val">Parameter value.</param>
        /// <param name="type">Parameter type.</param>
        public MonadCommandParameter(string name, string val, string type) : this(name, val)
        {
            Type tipe;
            bool array = false;

            // A trailing "[]" is removed for the lookup and added back to the resolved name. For
            // example, "int[]" is looked up as "int". The string "[]" alone is left as it is.
            if (type.Length > 2 && type[type.Length - 1] == ']' && type[type.Length - 2] == '[')
            {
                type = type.Remove(type.Length - 2);
                array = true;
            }

            // The lookup key is lowercased. The type string must be non-null. An unknown type
            // leaves Type null.
            if (Quest.PowerGUI.Engine.Shell.MonadCommandFactory.LoadedTypes.TryGetValue(type.ToLower(), out tipe))
            {
                m_Type = tipe.FullName;
                if (array)
                {
                    m_Type += "[]";
                }
            }
        }

		/// <summary>
		/// Gets the name.
		/// </summary>
		public string Name 
		{
			get
			{
				return m_Name;
			}
		}

		/// <summary>
		/// Gets or sets the value.
		/// </summary>
		public string Value 
		{
			get
			{
				return m_Value;
			}
            set
            {
                this.m_Value = value;
            }
		}

        /// <summary>
        /// Gets the type.
        /// </summary>
        public string Type
        {
            get
            {
                return m_Type;
            }
        }

        /// <summary>
        /// Convert command parameter object to string
        /// </summary>
        public override string ToString()
        {
            // For example, Name "Path" and Value "x" give " -Path x". The leading space lets
            // parameters be appended straight after the command name. The value is inserted
            // exactly as given.
            return string.Format(" -{0} {1}", Name, Value);
        }

        /// <summary>
        /// Clone instance
        /// </summary>
        public object Clone()
        {
            // All fields are strings, so a memberwise copy is fully independent.
            return this.MemberwiseClone();
        }
	}
}
