using System;
using System.Security;


namespace Quest.PowerGUI.ScriptEditor.Shared 
{
    /// <summary>
    /// Tells script host that script wants to clear the output
    /// </summary>
    internal class HostClearOutputParameter : HostCallbackParameter 
    {
        #region Properties
        /// <summary>
        /// The message carries no data; its type alone tells the host to clear the output.
        /// </summary>
        public override HostCallbackParameterTypeEnum Type
        {
            get { return HostCallbackParameterTypeEnum.ClearOutput; }
        }
        #endregion
    }
}
