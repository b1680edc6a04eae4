using System;
using System.Collections.Generic;

namespace Quest.PowerGUI
{
    public delegate void HostPartEventHandler(IHostPart sender, HostPartEventArgs e);

    /// <summary>
    /// A message between host parts: its values by key.
    /// </summary>
    public class HostPartEventArgs : EventArgs
    {
        private readonly IDictionary<string, object> m_Data;

        public HostPartEventArgs(IDictionary<string, object> data)
        {
            m_Data = data;
        }

        public IDictionary<string, object> Data
        {
            get { return m_Data; }
        }

        /// <summary>
        /// The value under the key; default(T) when there is none or it is not a T.
        /// </summary>
        public T GetData<T>(string key)
        {
            object value;
            return m_Data != null && m_Data.TryGetValue(key, out value) && value is T ? (T)value : default(T);
        }
    }
}
