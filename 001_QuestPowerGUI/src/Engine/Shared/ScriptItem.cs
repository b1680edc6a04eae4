namespace Quest.PowerGUI.Engine.Shared
{
	public class ScriptItem : ValueItem<MonadScriptBlock>
	{
		public ScriptItem()
		{
		}

		/// <summary>
		/// Leaves Value null, so IsScript reports true.
		/// </summary>
		public ScriptItem( string name )
			: this( name, null )
		{
		}
		
		public ScriptItem( string name, MonadScriptBlock value )
			: base( name, value )
		{
		}

		/// <summary>
		/// This method specifies whether the specified script is filter or not.
		/// </summary>
		public bool IsFilter {
			get {
				return Value is MonadFilter;
			}
		}

		/// <summary>
		/// This method specifies whether the specified script is command or not.
		/// </summary>
		public bool IsCommand {
			get {
				return Value is MonadCommand;
			}
		}

		/// <summary>
		/// This method specifies whether the specified script is specific script or not.
		/// </summary>
		public bool IsScript {
			get {
				// A null Value also counts as a script, since neither type test matches null.
				return !IsFilter && !IsCommand;
			}
		}
	}
}
