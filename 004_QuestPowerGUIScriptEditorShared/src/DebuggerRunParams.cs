namespace Quest.PowerGUI.ScriptEditor.Shared
{
    /// <summary>
    /// holidng parameters for running the debugger, representing all possible options.
    /// </summary>
    public struct DebuggerRunParams
    {
        /// <summary>
        /// Permit run with debugger
        /// </summary>
        public bool withDebug;
        /// <summary>
        /// Is debugger step mode
        /// </summary>
        public bool stepMode;
        /// <summary>
        /// If just selected part of code will be ran
        /// </summary>
        public bool executeSelection;
        /// <summary>
        /// Offset in the text to run.
        /// </summary>
        public int runToOffset;
        /// <summary>
        /// The script parameters
        /// </summary>
        public string scriptParameters;
        /// <summary>
        /// Step out from block
        /// </summary>
        public bool stepoutBlock;
        /// <summary>
        /// If powerpack is estalished and we need by some reason initialize it
        /// </summary>
        public string SnapinInitializationString;
    }
}
