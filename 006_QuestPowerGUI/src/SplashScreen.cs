using System;
using System.ComponentModel;
using System.Threading;

namespace Quest.PowerGUI
{
    /// <summary>
    /// Shows a splash view on a thread of its own until it is disposed or the main window hides
    /// it.
    /// </summary>
    public sealed class SplashScreen : IDisposable
    {
        private static SplashScreen s_Current;

        private readonly Thread m_Thread;
        private readonly ManualResetEvent m_Created = new ManualResetEvent(false);
        private IViewPart m_View;

        public SplashScreen(Func<IViewPart> create)
        {
            m_Thread = new Thread(() =>
            {
                m_View = create();
                m_Created.Set();
                m_View.Show();
            });
            m_Thread.SetApartmentState(ApartmentState.STA);
            m_Thread.IsBackground = true;
            m_Thread.Start();
            s_Current = this;
        }

        /// <summary>
        /// Hides the splash view that is showing, if any.
        /// </summary>
        public static void HideCurrent()
        {
            SplashScreen current = s_Current;
            if (current != null)
            {
                current.Dispose();
            }
        }

        /// <summary>
        /// Hides the view, which closes itself on its own thread, once it can take calls from
        /// others.
        /// </summary>
        public void Dispose()
        {
            s_Current = null;
            m_Created.WaitOne();
            ISynchronizeInvoke view = m_View as ISynchronizeInvoke;
            while (view != null && m_Thread.IsAlive && !view.InvokeRequired)
            {
                Thread.Sleep(20);
            }
            if (m_Thread.IsAlive)
            {
                m_View.Hide();
                m_Thread.Join();
            }
        }
    }
}
