/*
 * A configuration item that carries one typed value, reachable as T directly or as object through
 * IItem.
 */
using System;

namespace Quest.PowerGUI.Engine.Shared
{
    /// <summary>
    /// An item that holds one value of type T.
    /// </summary>
    [Serializable]
    public class ValueItem<T> : ItemBase, IItem
    {
        private T m_Value;

        public ValueItem()
        {
        }

        /// <summary>
        /// Leaves the value at default(T), for example 0 for int or null for a class.
        /// </summary>
        public ValueItem(string name)
            : this(name, default(T))
        {
        }

        public ValueItem(string name, T value)
        {
            Name = name;
            m_Value = value;
        }

        public T Value
        {
            get { return m_Value; }
            set { m_Value = value; }
        }

        object IItem.Value
        {
            get { return m_Value; }
            // Casts to T, so a value of another type throws InvalidCastException, and null fails
            // when T is a value type.
            set { m_Value = (T)value; }
        }
    }
}
