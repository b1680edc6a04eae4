using System;
using System.Security;

namespace Quest.PowerGUI.Engine.Shell.Host
{
    /// <summary>
    /// Host call parameter used for host callback reading input as secure string
    /// </summary>
    public class HostReadAsSecureStringParameter : HostCallbackParameter
    {
        /// <summary>
        /// Holds the hidden input the host callback returns; it stays null until set.
        /// </summary>
        private SecureString m_Data;

        /// <summary>
        /// Returns the concrete host callback parameter type
        /// </summary>
        public override HostCallbackParameterTypeEnum Type
        {
            // Fixed per subclass, so callback dispatch can identify this parameter without a type
            // test.
            get { return HostCallbackParameterTypeEnum.ReadAsSecureString; }
        }

        /// <summary>
        /// The resulted read data
        /// </summary>
        public SecureString Data
        {
            get
            {
                return m_Data;
            }
            // Stores the given SecureString reference without copying; disposing the original also
            // affects this value.
            set
            {
                m_Data = value;
            }
        }
    }
}
