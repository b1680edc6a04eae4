using System;
using System.ComponentModel;
using Quest.PowerGUI.Engine.Shell;

namespace Quest.PowerGUI.ScriptEditor.Shared
{
    /// <summary>
    /// MonadObjectWrapper : used when <see cref="GridMode"/> = <see cref="SyntaxEditGridMode.MonadObject"/>
    /// </summary>
    [TypeConverter(typeof(MonadObjectConverter))]
    public class MonadObjectWrapper : ICustomTypeDescriptor
    {
        /// <summary>
        /// A null object is accepted here, but GetProperties and ToString then throw.
        /// </summary>
        private MonadObject m_MonadObject;

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="mo"><see cref="MonadObject"/></param>
        public MonadObjectWrapper(MonadObject mo)
        {
            m_MonadObject = mo;
        }

        #region ICustomTypeDescriptor Members

        /// <summary>
        /// Get AttributeCollection
        /// </summary>
        public AttributeCollection GetAttributes()
        {
            return TypeDescriptor.GetAttributes(this, true);
        }

        /// <summary>
        /// Get class name
        /// </summary>
        public string GetClassName()
        {
            return TypeDescriptor.GetClassName(this, true);
        }

        /// <summary>
        /// Get component name
        /// </summary>
        public string GetComponentName()
        {
            return TypeDescriptor.GetComponentName(this, true);
        }

        /// <summary>
        /// Get TypeConverter
        /// </summary>
        public TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter(this, true);
        }

        /// <summary>
        /// Get default event
        /// </summary>
        public EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(this, true);
        }

        /// <summary>
        /// Get default property
        /// </summary>
        public PropertyDescriptor GetDefaultProperty()
        {
            return TypeDescriptor.GetDefaultProperty(this, true);
        }

        /// <summary>
        /// Get editor
        /// </summary>
        public object GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }


        /// <summary>
        /// Get events
        /// </summary>
        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(this, attributes, true);
        }


        /// <summary>
        /// Get events
        /// </summary>
        public EventDescriptorCollection GetEvents()
        {
            return TypeDescriptor.GetEvents(this, true);
        }


        /// <summary>
        /// Get properties
        /// </summary>
        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            // Attribute filters are ignored, and all shell properties are exposed.
            return GetProperties();
        }

        /// <summary>
        /// Get dynamic properties
        /// </summary>
        public PropertyDescriptorCollection GetProperties()
        {
            PropertyDescriptorCollection res = new PropertyDescriptorCollection(null);

            // Each property value is read once, when the descriptors are built. The grid therefore
            // shows a snapshot taken at that time rather than live values.
            foreach (string propName in m_MonadObject.PropertyNames)
            {
                MonadObjectWrapperPropertiesDescriptor mopd =
                    new MonadObjectWrapperPropertiesDescriptor(this, m_MonadObject.GetProperty<Object>(propName), propName);
                res.Add(mopd);
            }

            return res;
        }

        /// <summary>
        /// Get property owner
        /// </summary>
        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            return this;
        }

        #endregion

        /// <summary>
        /// Get string representation
        /// </summary>
        public override string ToString()
        {
            // The grid text and the descriptor names and descriptions all come from this string.
            return m_MonadObject.ToString();
        }
    }
}
