using System;
using System.Security;


namespace Quest.PowerGUI.ScriptEditor.Shared {
    /// <summary>
    /// Tells script host that script wants to prompt for a password
    /// </summary>
    public class HostReadAsSecureStringParameter : HostCallbackParameter {
        
        #region Fields
        private SecureString m_Data;
        #endregion

        #region Properties
        public override HostCallbackParameterTypeEnum Type {
            get { return HostCallbackParameterTypeEnum.ReadAsSecureString; }
        }

        /// <summary>
        /// This holds the password read for the prompt; it is null until a value is assigned.
        /// </summary>
        public SecureString Data {
            get { return m_Data; }
            set { m_Data = value; }
        }
        #endregion

    }
}
