using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Quest.PowerGUI.Engine.Shell;

namespace Quest.PowerGUI.ScriptEditor.Shared
{
    /// <summary>
    /// Represents collection of Monad Objects
    /// </summary>
    public class MonadObjectCollection : CollectionBase, ICustomTypeDescriptor
    {
        /// <summary>
        /// Ctor
        /// </summary>
        public MonadObjectCollection()
        {
        }

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="col">IList collection</param>
        public MonadObjectCollection(IList col)
        {
            // A null list leaves the collection empty rather than throwing.
            if (col != null)
            {
                foreach (object o in col)
                {
                    // Records keep their name, and their value is wrapped unless it already is a
                    // wrapper. Any other item gets a bracketed index name, so the item at position
                    // 2 shows as "[2]"; each item adds one entry, so the count so far is its
                    // position.
                    GridRecord c = o as GridRecord;
                    if (c != null)
                    {
                        // A new record is added even when the value is already a wrapper, so the
                        // caller's record is never stored itself.
                        if (c.Value is MonadObjectWrapper)
                            List.Add(new GridRecord(c.Name, c.Value));
                        else if (c.Value is MonadObject)
                            List.Add(new GridRecord(c.Name, new MonadObjectWrapper((MonadObject)c.Value)));
                        else
                            List.Add(new GridRecord(c.Name, new MonadObjectWrapper(MonadObject.AsMonadObject(c.Value))));
                    }
                    else
                        List.Add(new GridRecord("[" + List.Count + "]", new MonadObjectWrapper(MonadObject.AsMonadObject(o))));
                }
            }
        }


        /// <summary>
        /// Get index for Monad object
        /// </summary>
        /// <param name="value">object monadObject</param>
        /// <returns>int index</returns>
        public int IndexOf(object value)
        {
            // Stored items are new GridRecord instances, so a record passed to Add is found only
            // if GridRecord equality matches by content.
            return List.IndexOf(value);
        }


        /// <summary>
        /// Searches specified collection for Monad object
        /// </summary>
        /// <param name="value">object monadObject</param>
        /// <returns>true, if object is contained in collection; false, if not</returns>
        public bool Contains(object value)
        {
            return List.Contains(value);
        }


        /// <summary>
        /// Add new item to collection
        /// </summary>
        public void Add(GridRecord item)
        {
            // The same three-way wrapping as the constructor, so every stored value is a
            // MonadObjectWrapper the property grid can expand.
            if (item.Value is MonadObjectWrapper)
                List.Add(new GridRecord(item.Name, item.Value));
            else if (item.Value is MonadObject)
                List.Add(new GridRecord(item.Name, new MonadObjectWrapper((MonadObject)item.Value)));
            else
                List.Add(new GridRecord(item.Name, new MonadObjectWrapper(MonadObject.AsMonadObject(item.Value))));
        }


        /// <summary>
        /// Add range of items
        /// </summary>
        /// <param name="items">IList collection</param>
        public void AddRange(IList<GridRecord> items)
        {
            foreach (GridRecord item in items)
            {
                if (item.Value is MonadObjectWrapper)
                    List.Add(new GridRecord(item.Name, item.Value));
                else if (item.Value is MonadObject)
                    List.Add(new GridRecord(item.Name, new MonadObjectWrapper((MonadObject)item.Value)));
                else
                    List.Add(new GridRecord(item.Name, new MonadObjectWrapper(MonadObject.AsMonadObject(item.Value))));
            }
        }


        /// <summary>
        /// Remove grid record from collection
        /// </summary>
        /// <param name="gr">GridRecord record to remove</param>
        public void Remove(GridRecord gr)
        {
            // Every record whose name matches ignoring case is removed, not just the first. The
            // index steps back after RemoveAt so the item that shifted into slot i is checked too.
            for (int i = 0; i < this.List.Count; i++)
            {
                // Names are compared case-insensitively, so "Name" and "NAME" count as the same
                // record.
                if (String.Compare(((GridRecord)this.List[i]).Name, gr.Name, true) == 0)
                {
                    this.List.RemoveAt(i);
                    i--;
                }
            }
        }


        /// <summary>
        /// Runs when collection is clear
        /// </summary>
        protected override void OnClear()
        {
            // The result is discarded, and the descriptors are built before the list is emptied.
            GetProperties();
        }


        /// <summary>
        /// Get item at index
        /// </summary>
        /// <param name="index">int index</param>
        public GridRecord this[int index]
        {
            get
            {
                return ((GridRecord)(List[index]));
            }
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
            // Attribute filters are ignored, and every item is always returned.
            return GetProperties();
        }

        /// <summary>
        /// Get dynamic properties
        /// </summary>
        public PropertyDescriptorCollection GetProperties()
        {
            PropertyDescriptorCollection res = new PropertyDescriptorCollection(null);

            // There is one descriptor per index, built fresh on each call. A descriptor reads the
            // list when asked, so it goes stale if the collection shrinks.
            for (int i = 0; i < List.Count; i++)
            {
                MonadCollectionPropertyDescriptor pd = new MonadCollectionPropertyDescriptor(this, i);
                res.Add(pd);
            }

            return res;
        }

        /// <summary>
        /// Get property owner
        /// </summary>
        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            // The collection itself owns all the dynamic descriptors.
            return this;
        }
        #endregion
    }
}
