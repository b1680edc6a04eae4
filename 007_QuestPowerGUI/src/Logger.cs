using System;
using System.Diagnostics;
using System.IO;

namespace Quest.PowerGUI
{
    /// <summary>
    /// Traces the scopes the program enters and writes its errors to the log file.
    /// </summary>
    public class Logger : IDisposable
    {
        private readonly string m_File;
        private bool m_IsDisposed;

        public Logger(string file)
        {
            m_File = file;
        }

        public bool IsDisposed
        {
            get { return m_IsDisposed; }
        }

        /// <summary>
        /// Traces the calling method's entry now and its exit when the scope is disposed.
        /// </summary>
        public IDisposable LogScope()
        {
            System.Reflection.MethodBase method = new StackFrame(1).GetMethod();
            return new Scope(method.DeclaringType.Name + "." + method.Name);
        }

        public void LogError(Exception ex)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(m_File));
            File.AppendAllText(m_File, string.Format("{0:s} {1}{2}", DateTime.Now, ex, Environment.NewLine));
        }

        public void Dispose()
        {
            m_IsDisposed = true;
        }

        private sealed class Scope : IDisposable
        {
            private readonly string m_Name;

            public Scope(string name)
            {
                m_Name = name;
                Trace.WriteLine("> " + m_Name);
            }

            public void Dispose()
            {
                Trace.WriteLine("< " + m_Name);
            }
        }
    }
}
