namespace Quest.PowerGUI.Engine.Shared
{
    /// <summary>
    /// A configuration container whose value is a script.
    /// </summary>
    public class ScriptContainer : ContainerItem<MonadScriptBlock>
    {
        public ScriptContainer()
        {
        }

        public ScriptContainer(string name, MonadScriptBlock value)
            : base(name)
        {
            Value = value;
        }
    }
}
