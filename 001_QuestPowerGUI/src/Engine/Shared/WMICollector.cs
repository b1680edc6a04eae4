using System.Collections;
using System.Collections.Generic;
using System.Management;

namespace Quest.PowerGUI.Engine.Shared
{
    /// <summary>
    /// Lists the WMI classes of one namespace by running a "select * from meta_class" WQL query the
    /// first time GetWMIClasses is called, wrapping each result in a WMIClass and caching the list.
    /// Later calls return the cached list without querying again. The WMIClasses property only
    /// reads that cache and never runs the query.
    /// </summary>
    public class WMICollector
    {
        private string m_Namespace;
        private IList<WMIClass> m_WMIClasses;

        internal WMICollector(string nameSpace)
        {
            m_Namespace = nameSpace;
        }

        public IList<WMIClass> GetWMIClasses()
        {
            if (m_WMIClasses == null)
            {
                // The scope is built from the namespace string given to the constructor; the
                // searcher and the result collection are both disposed once the loop ends.
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(new ManagementScope(m_Namespace), new WqlObjectQuery(@"select * from meta_class"), null))
                using (ManagementObjectCollection found = searcher.Get())
                {
                    m_WMIClasses = new List<WMIClass>();

                    // A meta_class query returns class definitions, which is why each result is
                    // enumerated as a ManagementClass.
                    foreach (ManagementClass mo in found)
                    {                    
                        m_WMIClasses.Add(new WMIClass(mo));
                    }
                }
            }

            return m_WMIClasses;
        }

        /// <summary>
        /// Gets a list of WMIClass objects; empty, and not kept, until GetWMIClasses has run.
        /// </summary>
        public IList<WMIClass> WMIClasses
        {
            get
            {
                if (m_WMIClasses == null)
                {
                    return new List<WMIClass>();
                }

                return m_WMIClasses;
            }
        }
    }
}
