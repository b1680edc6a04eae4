/*
 * Holds a WMI class name and its namespace, taken either from a ManagementClass's class path or
 * parsed from a path string.
 */
using System;
using System.Management;

namespace Quest.PowerGUI.Engine.Shared
{
    public class WMIClass
    {
        /// <summary>
        /// Formats a local-machine path from a namespace and a class name.
        /// </summary>
        public const string WMI_PATH_FMT = @"\\.\{0}:{1}";
        private string m_ClassName;
        private string m_Namespace;
        
        public WMIClass(string path)
        {
            if (String.IsNullOrEmpty(path))
            {
                throw new ArgumentException();
            }

            // For @"\\.\root\cimv2:Win32_Process", splitting on ':' gives the class name
            // "Win32_Process"; IndexOf('\\', 2) finds the backslash after the dot at index 3,
            // leaving "root\cimv2". A path without ':' throws IndexOutOfRangeException.
            string[] tmp = path.Split(':');
            m_ClassName = tmp[1];
            m_Namespace = tmp[0].Substring(tmp[0].IndexOf('\\', 2) + 1);
        }

        public WMIClass(ManagementClass wmiclass)
        {
            if (wmiclass == null)
            {
                throw new ArgumentNullException();
            }          

            ManagementPath mp = wmiclass.ClassPath;
            m_ClassName = mp.ClassName;
            m_Namespace = mp.NamespacePath;
        }

        public string Name
        {
            get
            {
                return m_ClassName;
            }
        }

        public string Namespace
        {
            get
            {
                return m_Namespace;
            }
        }
    }
}
