/*
 * Mutable record of one window's saved layout: a fixed Guid identity plus a Size and a maximized
 * flag, which DialogSettings fills on Load and writes out on Save.
 */
using System;
using System.Drawing;
using Quest.PowerGUI.Engine.Shared;

namespace Quest.PowerGUI
{
    public class SettingsPropertiesItem
    {
        private Guid m_ID;
        private Size m_Size;
        private bool m_Maximize;
        
        /// <summary>
        /// A size of Size.Empty means no layout has been recorded yet; DialogSettings skips saving
        /// such items.
        /// </summary>
        public SettingsPropertiesItem(Guid id, Size size, bool maximize)
        {
            m_ID = id;
            m_Size = size;
            m_Maximize = maximize;
        }    

        /// <summary>
        /// The ID is read-only and can only be set through the constructor.
        /// </summary>
        public Guid ID
        {
            get
            {
                return m_ID;
            }
        }

        public Size Size
        {
            get
            {
                return m_Size;
            }

            set
            {
                m_Size = value;
            }
        }

        public bool Maximize
        {
            get
            {
                return m_Maximize;
            }

            set
            {
                m_Maximize = value;
            }
        }
    }
}
