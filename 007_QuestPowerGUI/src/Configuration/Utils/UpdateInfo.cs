/*
 * Plain holder for the result of an update check: CheckForUpdate fills ProductVersion from the
 * manifest's version value and UpdateUrl from that item's first child.
 */
using System;

namespace Quest.PowerGUI.Configuration.Utils
{
    public class UpdateInfo
    {
        private System.Version m_ProductVersion;
        private string m_UpdateUrl;

        public System.Version ProductVersion
        {
            get
            {
                return m_ProductVersion;
            }
            set
            {
                m_ProductVersion = value;
            }
        }

        public string UpdateUrl
        {
            get
            {
                return m_UpdateUrl;
            }
            set
            {
                m_UpdateUrl = value;
            }
        }
    }
}
