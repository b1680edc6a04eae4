using System;
using System.Collections.Generic;

namespace Quest.PowerGUI.Engine.Shell
{
	public class MonadObject
	{
		private string m_Name;
		private string[] m_PropNames;
		private System.Management.Automation.PSObject m_PSObj;
		
		/// <summary>
		/// A name that cannot be resolved is null here and makes the other constructor throw.
		/// </summary>
		internal MonadObject(
			System.Management.Automation.PSObject obj) : this(GetObjectName(obj, true), obj)
		{
		}
		
		internal MonadObject(string name, 
			System.Management.Automation.PSObject obj)
		{
			if(name == null || obj == null)
				throw new ArgumentNullException();
			m_Name = name;
			m_PSObj = obj;
		}
		
		public static MonadObject AsMonadObject(object obj)
		{
			return new MonadObject(System.Management.Automation.PSObject.AsPSObject(obj));
		}
					
		public string Name
		{
			get {return m_Name;}
		}
		
		public string ObjectType
		{
			get 
			{
				if(InternalObject.TypeNames.Count > 0)
					return InternalObject.TypeNames[0];
				else
					return InternalObject.BaseObject.GetType().ToString();
			}
		}
		
		public T GetProperty<T>(string name)
		{
			return GetProperty<T>(name, InternalObject);
		}

		public string[] PropertyNames
		{
			get
			{
				// Property names are cached once read in full, so later changes to the wrapped
				// object's members are not seen.
				if(m_PropNames == null)
					return GetPropertyNames().ToArray();
				return m_PropNames;
			}
		}
		
		private List<string> GetPropertyNames()
		{
			// The runspace is made sure of before touching members, because reading properties may
			// need one.
			MonadShell.CreateDefaultRunspace(false);
			List<string> list = new List<string>();
			try
			{			
				foreach(System.Management.Automation.PSPropertyInfo info in 
					m_PSObj.Properties)
				{
					// Only real, note and alias properties count; methods, script properties and
					// other members are left out.
					if(info.MemberType == System.Management.Automation.PSMemberTypes.Property || 
						info.MemberType == System.Management.Automation.PSMemberTypes.NoteProperty ||
						info.MemberType == System.Management.Automation.PSMemberTypes.AliasProperty)
							list.Add(info.Name);
				}
				m_PropNames = list.ToArray();
			} 
			catch(System.Management.Automation.PipelineStoppedException)
			{
				//THIS can happen alot. It happens when something is 
				//accessing the pipeline when its closed (Stopping) 
			}
			catch(System.Management.Automation.PipelineClosedException)
			{
				//THIS can happen alot. It happens when something is 
				//accessing the pipeline when its closed
			}
			// If the pipeline stopped or closed partway, the names gathered so far are returned,
			// possibly an empty list, and are not cached.
			return list;
		}
		
		internal System.Management.Automation.PSObject InternalObject
		{
			get {return m_PSObj;}
		}
		
		/// <summary>
		/// Returns default(T) when the property is missing, its value does not cast to T, or the
		/// pipeline is stopped or closed.
		/// </summary>
		internal static T GetProperty<T>(string name, System.Management.Automation.PSObject obj)
		{
			MonadShell.CreateDefaultRunspace(false);
			T result = default(T);
			try
			{
				System.Management.Automation.PSMemberInfo member = obj.Properties[name];
				if(member != null)
				{
					try
					{
						// A plain cast, so a value of another type (an int asked for as string)
						// gives default(T) rather than an error; so does a null value.
						object value = member.Value;
						if(value != null)
							result = (T)value;
					} 
					catch(InvalidCastException){}
				}
			}
			catch(System.Management.Automation.PipelineStoppedException)
			{
				//THIS can happen alot. It happens when something is 
				//accessing the pipeline when its closed (Stopping) 
			}
			catch(System.Management.Automation.PipelineClosedException)
			{
				//THIS can happen alot. It happens when something is 
				//accessing the pipeline when its closed
			}
			return result;
		}
		
		/// <summary>
		/// Falls back from "Name" to the first property's value when it is a string, then to
		/// ToString(), only when dontCare is true; otherwise null may be returned.
		/// </summary>
		internal static string GetObjectName(System.Management.Automation.PSObject obj, bool dontCare)
		{
			string result = GetProperty<string>("Name", obj);
			if(result == null)
			{
				//we only want to grab some other property if result is null
				if(dontCare)
				{
					try
					{
						foreach(System.Management.Automation.PSPropertyInfo info in obj.Properties)
						{
							result = info.Value as string;
							// Only the first property is looked at; a non-string first value falls
							// through to ToString().
							break;
						}
						if(String.IsNullOrEmpty(result))
							result = obj.ToString();
					}
					catch(System.Management.Automation.PipelineStoppedException)
					{
						//THIS can happen alot. It happens when something is 
						//accessing the pipeline when its closed (Stopping) 
					}
					catch(System.Management.Automation.PipelineClosedException)
					{
						//THIS can happen alot. It happens when something is 
						//accessing the pipeline when its closed
					}
				}
			}
			return result;
		}
		
		public override string ToString()
		{
			return m_PSObj.ToString();
		}
	}
}
