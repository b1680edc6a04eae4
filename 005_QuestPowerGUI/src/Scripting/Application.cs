using System;

namespace Quest.PowerGUI.Scripting
{
    /// <summary>
    /// The program as its panes see it: the main view and the panes on it.
    /// </summary>
    public abstract class Application : IDisposable
    {
        private IViewPart m_MainHost;

        protected Application(IViewPart mainHost)
        {
            m_MainHost = mainHost;
        }

        public IViewPart MainHost
        {
            get { return m_MainHost; }
        }

        public virtual void Dispose()
        {
            m_MainHost = null;
        }
    }

    /// <summary>
    /// A pane of the program, shown by a view part and kept in the settings under its ID.
    /// </summary>
    public abstract class ApplicationPane
    {
        private readonly IViewPart m_ViewPart;
        private readonly Guid m_ID;

        protected ApplicationPane(IViewPart viewPart, Guid id)
        {
            m_ViewPart = viewPart;
            m_ID = id;
        }

        public IViewPart ViewPart
        {
            get { return m_ViewPart; }
        }

        public Guid ID
        {
            get { return m_ID; }
        }
    }

    /// <summary>
    /// A group of a pane, updated from its part of the settings.
    /// </summary>
    public abstract class PaneGroup
    {
        internal abstract void UpdateGroup(IContainer cont);
    }

    public class LinksGroup : PaneGroup
    {
        internal LinksGroup()
        { }

        internal override void UpdateGroup(IContainer cont)
        {
        }
    }
}
