/*
 * Keeps an untyped value and a list of child items, so through IContainer it is both an item and a
 * parent.
 */
using System;
using System.Collections.Generic;

namespace Quest.PowerGUI.Engine.Shared
{
    /// <summary>
    /// An item that holds child items of type T.
    /// </summary>
    [Serializable]
    public class ContainerItem<T> : ItemBase, IContainer
    {
        private object m_Value;
        private List<IItem> m_Items = new List<IItem>();

        public ContainerItem()
        {
        }

        public ContainerItem(string name)
        {
            Name = name;
        }

        public object Value
        {
            get { return m_Value; }
            set { m_Value = value; }
        }

        public IList<IItem> Items
        {
            // Returns the list itself, not a copy, so callers such as SaveCommands fill the
            // container by adding to Items.
            get { return m_Items; }
        }
    }
}
