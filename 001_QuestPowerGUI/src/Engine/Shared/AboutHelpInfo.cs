/*
 * Holds a display text and a list of NavigationLinkInfo links, both stored exactly as passed to
 * the constructor, with no checks.
 */
using System.Collections.Generic;

namespace Quest.PowerGUI.Engine.Shared
{
    public class AboutHelpInfo
    {
        private string m_Text;
        private IList<NavigationLinkInfo> m_Links;

        public AboutHelpInfo(string text, IList<NavigationLinkInfo> links)
        {
            m_Text = text;
            m_Links = links;
        }

        /// <summary>
        /// Gets the text to display.
        /// </summary>
        public string Text
        {
            get
            {
                return m_Text;
            }
        }

        /// <summary>
        /// Gets the list of links.
        /// </summary>
        public IList<NavigationLinkInfo> Links
        {
            get
            {
                // A null list from the constructor is replaced on first read by an empty list that
                // is kept, so links added to it persist and later reads return that same list.
                if (m_Links == null)
                {
                    m_Links = new List<NavigationLinkInfo>();
                }

                return m_Links;
            }
        }
    }
}
