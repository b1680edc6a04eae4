/*
 * Describes one named property of a MonadObjectWrapper for a property grid.
 * MonadObjectWrapper.GetProperties builds one descriptor per property name and passes in the value
 * read at that moment. GetValue then turns that value into something the grid can expand further.
 * A list becomes a MonadObjectCollection whose items appear as "#0", "#1" and so on. Any other
 * value becomes a MonadObjectWrapper that lists its own properties in turn.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Quest.PowerGUI.Engine.Shell;

namespace Quest.PowerGUI.ScriptEditor.Shared
{
    /// <summary>
    /// MonadObjectWrapper's Property Descriptor
    /// </summary>
    public class MonadObjectWrapperPropertiesDescriptor : PropertyDescriptor
    {
        private MonadObjectWrapper m_MonadObjectWrapper;
        private string m_PorpertyName;
        /// <summary>
        /// Captured once in the constructor. GetValue builds its result from this stored value and
        /// does not read the property again from the underlying object.
        /// </summary>
        private object m_PropertyValue;

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="monadWrapper">MonadObjectWrapper</param>
        /// <param name="monadPropValue">Property value</param>
        /// <param name="monadPropName">Property name</param>
        public MonadObjectWrapperPropertiesDescriptor(MonadObjectWrapper monadWrapper, object monadPropValue, string monadPropName)
            :
            base(monadWrapper.ToString() + monadPropName, null)
        {
            m_MonadObjectWrapper = monadWrapper;
            m_PropertyValue = monadPropValue;
            m_PorpertyName = monadPropName;
        }

        public override bool CanResetValue(object component) { return true; }

        public override Type ComponentType
        {
            get { return m_MonadObjectWrapper.GetType(); }
        }

        /// <summary>
        /// Get display name
        /// </summary>
        public override string DisplayName
        {
            get { return m_PorpertyName; }
        }

        /// <summary>
        /// Get description
        /// </summary>
        public override string Description
        {
            get { return m_MonadObjectWrapper.ToString() + "." + m_PorpertyName; }
        }

        /// <summary>
        /// Get property value
        /// </summary>
        public override object GetValue(object component)
        {
            // The IList check comes first, so list values are shown item by item instead of as one
            // wrapped object. A new wrapper or collection is built on every call.
            if (m_PropertyValue is System.Collections.IList)
            {
                return new MonadObjectCollection((System.Collections.IList)m_PropertyValue);
            }
            else
            {
                return new MonadObjectWrapper(MonadObject.AsMonadObject(m_PropertyValue));
            }
        }

        public override bool IsReadOnly
        {
            get { return false; }
        }

        public override Type PropertyType
        {
            // MonadObjectWrapper is reported here even when GetValue returns a
            // MonadObjectCollection for a list value.
            get { return typeof(MonadObjectWrapper); }
        }

        public override void ResetValue(object component) { }

        public override void SetValue(object component, object value)
        {
        }

        public override bool ShouldSerializeValue(object component)
        {
            return false;
        }
    }
}
