/*
 * Wraps a PowerShell AliasInfo and exposes its name and definition as read-only strings, reading
 * each from the wrapped object on every access.
 */
using System;
using System.Management.Automation;

namespace Quest.PowerGUI.Engine.Shell
{
    /// <summary>
    /// Alias info class
    /// </summary>
    public class MonadAliasInfo
    {
        private System.Management.Automation.AliasInfo m_Alias;
        internal MonadAliasInfo(System.Management.Automation.AliasInfo alias)
        {
            // Rejecting null here lets both properties dereference m_Alias without checks.
            if (alias == null)
            {
                throw new ArgumentNullException();
            }

            m_Alias = alias;
        }

        public string Definition
        {
            get
            {
                return m_Alias.Definition;
            }
        }

        public string Name
        {
            get
            {
                return m_Alias.Name;
            }
        }
    }
}
