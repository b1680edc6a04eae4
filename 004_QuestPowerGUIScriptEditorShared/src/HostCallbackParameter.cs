namespace Quest.PowerGUI.ScriptEditor.Shared
{
    /// <summary>
    /// A request of the editor's host to the editor: the editor answers it in place.
    /// </summary>
    public abstract class HostCallbackParameter
    {
        public abstract HostCallbackParameterTypeEnum Type { get; }
    }
}
