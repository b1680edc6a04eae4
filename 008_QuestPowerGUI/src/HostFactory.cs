using System;

namespace Quest.PowerGUI
{
    /// <summary>
    /// Creates the program's views for a kind of host; the host-type setting names the kind, so
    /// "WinForm" gives the WinFormFactory.
    /// </summary>
    public abstract class HostFactory : IDisposable
    {
        private readonly SettingsManager m_Settings;
        private IViewPart m_MainHost;
        private Scripting.Application m_Application;

        protected HostFactory(SettingsManager settings)
        {
            m_Settings = settings;
        }

        public static HostFactory Create(SettingsManager settings)
        {
            string hostType = (string)settings[SettingsManager.ID_HOSTTYPE].Value;
            Type factory = typeof(HostFactory).Assembly.GetType("Quest.PowerGUI." + hostType + "Factory", true);
            return (HostFactory)Activator.CreateInstance(factory, settings);
        }

        public abstract IViewPart CreateSplashScreen();

        protected abstract IViewPart CreateMainHost();

        protected abstract Scripting.Application CreateApplication();

        protected SettingsManager Settings
        {
            get { return m_Settings; }
        }

        /// <summary>
        /// The main window, created and set going on first use.
        /// </summary>
        public IViewPart MainHost
        {
            get { return m_MainHost ?? (m_MainHost = CreateMainHost()); }
        }

        public Scripting.Application Application
        {
            get { return m_Application ?? (m_Application = CreateApplication()); }
        }

        public void Dispose()
        {
            IDisposable host = m_MainHost as IDisposable;
            if (host != null)
            {
                host.Dispose();
            }
        }
    }
}
