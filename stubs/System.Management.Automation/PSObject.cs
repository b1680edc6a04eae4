// Stand-in for the PowerShell engine (System.Management.Automation): the part of Windows
// PowerShell 1.0's API that the program calls, and a small interpreter that runs for real the
// script forms and commands the program builds. It is no PowerShell; see the README.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;

namespace System.Management.Automation
{
    public enum PSMemberTypes
    {
        AliasProperty = 1,
        CodeProperty = 2,
        Property = 4,
        NoteProperty = 8,
        ScriptProperty = 16
    }

    public abstract class PSMemberInfo
    {
        public abstract string Name { get; }

        public abstract object Value { get; }

        public abstract PSMemberTypes MemberType { get; }
    }

    public abstract class PSPropertyInfo : PSMemberInfo
    {
    }

    /// <summary>
    /// A property added to an object by the engine, such as the fields of a help object.
    /// </summary>
    public class PSNoteProperty : PSPropertyInfo
    {
        private readonly string m_Name;
        private readonly object m_Value;

        public PSNoteProperty(string name, object value)
        {
            m_Name = name;
            m_Value = value;
        }

        public override string Name { get { return m_Name; } }

        public override object Value { get { return m_Value; } }

        public override PSMemberTypes MemberType { get { return PSMemberTypes.NoteProperty; } }
    }

    /// <summary>
    /// A public property of the wrapped .NET object; a getter that throws reads as null.
    /// </summary>
    public class PSProperty : PSPropertyInfo
    {
        private readonly PropertyInfo m_Property;
        private readonly object m_Target;

        internal PSProperty(PropertyInfo property, object target)
        {
            m_Property = property;
            m_Target = target;
        }

        public override string Name { get { return m_Property.Name; } }

        public override object Value
        {
            get
            {
                try
                {
                    return m_Property.GetValue(m_Target, null);
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        public override PSMemberTypes MemberType { get { return PSMemberTypes.Property; } }
    }

    public class PSMemberInfoCollection<T> : IEnumerable<T> where T : PSMemberInfo
    {
        private readonly List<T> m_Members;

        internal PSMemberInfoCollection(List<T> members)
        {
            m_Members = members;
        }

        /// <summary>
        /// The member of that name in any case; null when there is none.
        /// </summary>
        public T this[string name]
        {
            get
            {
                foreach (T member in m_Members)
                {
                    if (string.Equals(member.Name, name, StringComparison.OrdinalIgnoreCase))
                    {
                        return member;
                    }
                }
                return null;
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            return m_Members.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// An object of the engine: a .NET object with its properties, and the note properties the
    /// engine added. An object with notes only is a custom object.
    /// </summary>
    public class PSObject
    {
        private readonly object m_BaseObject;
        private readonly List<PSPropertyInfo> m_Notes = new List<PSPropertyInfo>();

        /// <summary>
        /// A custom object, holding note properties only.
        /// </summary>
        public PSObject()
        {
        }

        public PSObject(object obj)
        {
            m_BaseObject = obj;
        }

        public static PSObject AsPSObject(object obj)
        {
            return obj as PSObject ?? new PSObject(obj);
        }

        public object BaseObject
        {
            get { return m_BaseObject ?? this; }
        }

        public PSMemberInfoCollection<PSPropertyInfo> Properties
        {
            get
            {
                List<PSPropertyInfo> list = new List<PSPropertyInfo>();
                if (m_BaseObject != null)
                {
                    foreach (PropertyInfo p in m_BaseObject.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
                    {
                        if (p.GetIndexParameters().Length == 0)
                        {
                            list.Add(new PSProperty(p, m_BaseObject));
                        }
                    }
                }
                list.AddRange(m_Notes);
                return new PSMemberInfoCollection<PSPropertyInfo>(list);
            }
        }

        public Collection<string> TypeNames
        {
            get
            {
                Collection<string> names = new Collection<string>();
                if (m_BaseObject == null)
                {
                    names.Add("System.Management.Automation.PSCustomObject");
                    names.Add("System.Object");
                }
                for (Type t = m_BaseObject == null ? null : m_BaseObject.GetType(); t != null; t = t.BaseType)
                {
                    names.Add(t.FullName);
                }
                return names;
            }
        }

        internal PSObject AddNote(string name, object value)
        {
            m_Notes.Add(new PSNoteProperty(name, value));
            return this;
        }

        /// <summary>
        /// The wrapped object's text; a custom object shows its notes as @{name=value; …}.
        /// </summary>
        public override string ToString()
        {
            if (m_BaseObject != null)
            {
                return m_BaseObject.ToString();
            }
            List<string> parts = new List<string>();
            foreach (PSPropertyInfo note in m_Notes)
            {
                parts.Add(note.Name + "=" + note.Value);
            }
            return "@{" + string.Join("; ", parts.ToArray()) + "}";
        }
    }

    public class RuntimeException : Exception
    {
        public RuntimeException(string message) : base(message)
        {
        }

        public RuntimeException(string message, Exception inner) : base(message, inner)
        {
        }
    }

    public class PipelineStoppedException : RuntimeException
    {
        public PipelineStoppedException() : base("The pipeline has been stopped.")
        {
        }
    }

    public class PipelineClosedException : RuntimeException
    {
        public PipelineClosedException() : base("The pipeline has been closed.")
        {
        }
    }

    public class ParameterBindingException : RuntimeException
    {
        public ParameterBindingException(string message) : base(message)
        {
        }
    }

    public class CommandNotFoundException : RuntimeException
    {
        public CommandNotFoundException(string name)
            : base(string.Format("The term '{0}' is not recognized as a cmdlet, function, operable program, or script file.", name))
        {
        }
    }
}
