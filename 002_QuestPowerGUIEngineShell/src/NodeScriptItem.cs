/*
 * Keeps a node's filters, display properties, sort command and sub-items as named child containers
 * in the inherited Items collection, each under one of the constant names below. SetItems first
 * removes any child with that name, then adds one container holding a ValueItem per element, and
 * GetItems reads those elements back. Strings are kept in each ValueItem's Name, and other types
 * in its Value. Links, Input and IsDynamic are plain fields outside Items. Clone copies name,
 * type, return type, parent id, filters, properties, sort command and value, but not sub-items,
 * links, input or IsDynamic.
 */
using System;
using System.Collections.Generic;
using Quest.PowerGUI;
using Quest.PowerGUI.Engine.Shared;

namespace Quest.PowerGUI.Engine.Shell
{
	public class NodeScriptItem : ScriptContainer, ICloneable
	{
		public const string FiltersName = "filters_51fcdb0a-2459-428c-a735-320df8750371";
		public const string PropertiesName = "properties_a807f902-4b43-4b22-86d8-724abc4c3d4a";
		public const string SortingName = "sorting_56a2bd89-7671-4f78-beee-53b1bd05518b";
		public const string SubItemsName = "subitems_60c1100a-a56d-4808-b96d-be71400d78c8";

		#region Private Fields
		
		private List<NodeScriptItem> m_Links;
		private IList<MonadObject> m_Input;
		private bool m_IsDynamic;

		#endregion
				
		#region Constructor
		
		public NodeScriptItem() : base(){}
		public NodeScriptItem(string name, NodeTypeEnum type) : this(name, type, null){}
		public NodeScriptItem(string name, NodeTypeEnum type, MonadScriptBlock sb) : base(name, sb)
		{
			Type = type;
		}
		
		#endregion
		
		#region ICloneable Members
		
		public object Clone()
		{
			NodeScriptItem item = new NodeScriptItem();
			item.Name = base.Name;
			((IItem)item).Type = base.Type;
			((IItem)item).ReturnType = base.ReturnType;
			item.ParentID = base.ParentID;
			item.Filters = Filters;
			item.Properties = Properties;
			item.SortCommand = SortCommand;
			item.Value = base.Value;
			return item;
		}
		
		#endregion
		
		#region Properties
			
		public NodeTypeEnum Type
		{
			get
			{
				if(base.Type != null)
				{
					//see if Type have any extended information
					string[] s = base.Type.Split(new char[] {'@'});
					// Only the part before the first '@' is parsed, so a stored "A@B" gives member
					// A; Enum.Parse throws if that part is not a member name.
					return (NodeTypeEnum)Enum.Parse(typeof(NodeTypeEnum),s[0]);
				}
				else
					return NodeTypeEnum.Null;
			}
			set { base.Type = value.ToString(); }
		}
		
		public MonadCommand SortCommand
		{
			get
			{
				IList<MonadCommand> list = GetItems<MonadCommand>(SortingName);
				// The setter stores at most one command, so only the first is read back; null
				// means no sort command is stored.
				return list != null && list.Count > 0 ? list[0] : null;
			}
			set
			{
				// The old entry is removed first, so assigning null removes the sort command.
				ClearChilds(SortingName);
				if(value != null)
				{
					List<MonadCommand> list = new List<MonadCommand>();
					list.Add(value);
					SetItems(list, SortingName);
				}
			}
		}

		public IList<MonadFilter> Filters
		{
			get {return GetItems<MonadFilter>(FiltersName);}
			set {SetItems(value, FiltersName);}
		}
		
		public IList<string> Properties
		{
			get {return GetItems<string>(PropertiesName);}
			set {SetItems(value, PropertiesName);}
		}

		public IList<NodeScriptItem> Links
		{
			get 
			{
				if(m_Links == null)
					m_Links = new List<NodeScriptItem>();
				return m_Links; 
			}
			set 
			{
				// The list is copied, so later changes to the caller's list are not seen; after
				// null, the getter creates a new empty list.
				m_Links = value != null ? new List<NodeScriptItem>(value) : null; 
			}
		}
		
		public IList<NodeScriptItem> SubItems
		{
			get {return GetItems<NodeScriptItem>(SubItemsName);}
			set {SetItems(value, SubItemsName);}
		}

		public bool IsDynamic
		{
			get {return m_IsDynamic;}
			set {m_IsDynamic = value;}
		}
		
		public IList<MonadObject> Input
		{
			get {return m_Input;}
			set {m_Input = value;}
		}
		
		#endregion
		
		#region Privates	
		
		/// <summary>
		/// Removes sub-items and all other children but keeps properties, filters and sort command;
		/// their lists must be read before Items.Clear, because GetItems reads from Items.
		/// </summary>
		public void ClearChilds()
		{
			//save this items so we can put them back
			IList<string> props = Properties;
			IList<MonadFilter> filters = Filters;
			IList<MonadCommand> cmds = GetItems<MonadCommand>(SortingName);
			
			//clear everything
			Items.Clear();
			
			//put the items back
			SetItems(props, PropertiesName);
			SetItems(filters, FiltersName);
			SetItems(cmds, SortingName);
		}

		private void ClearChilds(string name)
		{
			List<IItem> saveItems = new List<IItem>();
			foreach(IItem item in Items)
			{
				//we save everything expe what we have been requested to remove
				if(String.Compare(item.Name, name, true) != 0)
					saveItems.Add(item);
			}
			
			//remove all the childs
			Items.Clear();
			
			//add the items we saved up..
			foreach(IItem item in saveItems)
				Items.Add(item);
		}
		
		private void SetItems<T>(IList<T> coll, string name) where T : class
		{
			//we want to clear all items that is in this same typ/name
			ClearChilds(name);

			// A null or empty collection leaves the name with no entry, which GetItems reads back
			// as an empty list.
			if(coll != null && coll.Count > 0)
			{
				ContainerItem<ValueItem<T>> container = new ContainerItem<ValueItem<T>>(); 
				((ItemBase)container).Name = name; //direct access the privat(ish) member of the base class
	
				ValueItem<T> valueItem;
				foreach(T item in coll)
				{
					valueItem = new ValueItem<T>();
					if(typeof(T) == typeof(string))
						((ItemBase)valueItem).Name = item.ToString(); //direct access the privat(ish) member of the base class
					else
						valueItem.Value = item;
				
					container.Items.Add(valueItem);
				}
				Items.Add(container);
			}
		}
		
		private IList<T> GetItems<T>(string name) where T : class
		{
			List<T> list = new List<T>();
			foreach(IItem item in Items)
			{
				// Names match case-insensitively, and if several children share a name, their
				// elements are joined in order into one list.
				if(String.Compare(item.Name, name, true) == 0)
				{
					foreach(IItem vItem in ((IContainer)item).Items)
					{
						// Mirrors SetItems: strings come from each item's Name, and other types
						// from its Value.
						if(typeof(T) == typeof(string))
							list.Add(vItem.Name as T);
						else
							list.Add((T)vItem.Value);
					}
				}
			}
			return list;
		}

		#endregion
	}
}
