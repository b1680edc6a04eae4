/*
 * Exposes one entry of a MonadObjectCollection to a property grid as a read-only property named
 * "#" plus its index. MonadObjectCollection.GetProperties creates one descriptor per position,
 * from 0 to Count - 1. The descriptor keeps only the collection and the index, and reads the
 * record at that index each time it is asked for the label, text, value or type. So it always
 * shows whatever record currently sits at that position.
 */
using System;
using System.ComponentModel;

namespace Quest.PowerGUI.ScriptEditor.Shared
{
    /// <summary>
    /// Property Descriptor for Monad Object Collection
    /// </summary>
    internal class MonadCollectionPropertyDescriptor : PropertyDescriptor
    {
        private MonadObjectCollection m_Collection;
        /// <summary>
        /// Zero-based position in m_Collection. It is also used as the property name, so index 3
        /// becomes "#3".
        /// </summary>
        private int m_Index = -1;

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="coll">MonadObjectCollection</param>
        /// <param name="idx">Index</param>
        public MonadCollectionPropertyDescriptor(MonadObjectCollection coll, int idx)
            :
            base("#" + idx.ToString(), null)
        {
            m_Collection = coll;
            m_Index = idx;
        }

        /// <summary>
        /// Attributes collection
        /// </summary>
        public override AttributeCollection Attributes
        {
            get
            {
                // A new empty set is returned on each call, so no category, browsable or editor
                // attributes apply to the entry.
                return new AttributeCollection(null);
            }
        }

        public override bool CanResetValue(object component) { return true; }

        public override Type ComponentType
        {
            get
            {
                return m_Collection.GetType();
            }
        }

        /// <summary>
        /// DisplayName
        /// </summary>
        public override string DisplayName
        {
            get
            {
                // The grid label is the record's own name, for example "[2]" for a plain item
                // added by the collection's IList constructor at position 2.
                return m_Collection[m_Index].Name;
            }
        }

        /// <summary>
        /// Description
        /// </summary>
        public override string Description
        {
            get
            {
                return m_Collection[m_Index].ToString();
            }
        }

        /// <summary>
        /// Get value
        /// </summary>
        public override object GetValue(object component)
        {
            return m_Collection[m_Index].Value;
        }

        public override bool IsReadOnly
        {
            // Values assigned by the grid are dropped, because SetValue is empty.
            get { return true; }
        }

        public override string Name
        {
            get { return "#" + m_Index.ToString(); }
        }

        public override Type PropertyType
        {
            // The type comes from the stored value at run time. For records added through
            // MonadObjectCollection's constructor or Add methods, that type is MonadObjectWrapper.
            get { return m_Collection[m_Index].Value.GetType(); }
        }

        public override void ResetValue(object component) { }

        public override bool ShouldSerializeValue(object component)
        {
            return true;
        }

        public override void SetValue(object component, object value) { }
    }
}
