/*
 * Runs the application as a single instance: it holds a global named mutex, then tries to create
 * an owned mutex named by CommandFactory.AppID. The first instance loads and backs up settings,
 * applies arguments, builds the host, shows a splash screen, loads or imports commands, shows the
 * main host, then saves settings and the command cache and may launch an installer. Any later
 * instance skips all of that and brings an existing window forward. Errors are logged through a
 * shared static logger and shown in a message box, and the first instance always ends by
 * terminating its own process.
 */
namespace Quest.PowerGUI
{
    using System;
    using System.Diagnostics;

    using System.Runtime.InteropServices;
    using System.Security;
    using System.Security.Permissions;
    using System.Windows.Forms;
    using System.Threading;
    using Quest.PowerGUI.Engine.Shared;
    using Quest.PowerGUI.Engine.Shell;

    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    internal static class Program
    {
        const int MB_OK = 0;
        const int MB_ICONERROR = 0x00000010;

        [SuppressUnmanagedCodeSecurity, DllImport("kernel32", CharSet = CharSet.Auto)]
        static extern bool TerminateProcess(IntPtr handle, int code);

        [SuppressUnmanagedCodeSecurity, DllImport("user32", CharSet = CharSet.Auto)]
        static extern int MessageBox(IntPtr hWnd, string text, string caption, int style);

        [STAThread]
        static void Main(params string[] args)
        {
            // The mutex is created unowned, so it only keeps the named object alive for the life
            // of the process.
            using (new Mutex(false, "Global\\" + SettingsManager.APPLICATION_GUID))
            {
                bool createdNew;
                // createdNew is true only when no other process already holds a mutex of this
                // name; otherwise this thread does not gain ownership and control falls through to
                // ActivatePrevious.
                using (Mutex cleanInstance = new Mutex(true, CommandFactory.AppID, out createdNew))
                {
                    if (createdNew)
                    {
                        bool restart = false;
                        AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;

                        try
                        {
                            using (SettingsManager SettingsManager = new XMLSettingsManager())
                            {
                                try
                                {
                                
                                SettingsManager.Load();
                                SettingsManager.BackUp();
                                // Set only after Load and BackUp, so a failure in either is still
                                // shown but cannot be logged.
                                s_CurrentLogger = SettingsManager.Logger;
                                SetParameters(args, SettingsManager);

                                using (var HF = HostFactory.Create(SettingsManager))
                                {
                                    using (SplashScreen SplashScreen = new SplashScreen(HF.CreateSplashScreen))
                                    {
                                    // When the cached command set fails to load, commands are
                                    // imported instead.
                                    if (!MonadCommandFactory.LoadCommands(SettingsManager))
                                        CmdLetImporter.ImportCommands(SettingsManager);


                                    using (HF.Application)
                                    {
                                        // Activate the form (if not already shown)
                                        HF.MainHost.Show();

                                        // Shut down background threads before exiting
                                        ((IHostPart)HF.MainHost).Shutdown();
                                        // We're done, so save the SettingsManager.
                                        SettingsManager.Save();
                                    }
                                    }
                                }

                                // Save the commands cache
                                MonadCommandFactory.SaveCommands(SettingsManager);

                                // A malformed first manifest item makes the Uri constructor throw,
                                // which the catch below logs and shows.
                                if (SettingsManager.UpdateOnClose)
                                {
                                    var manifest = Quest.PowerGUI.Configuration.XML.XMLConfiguration.Open(SettingsManager.UPDATE_MANIFEST);
                                    IContainer version = (IContainer)XMLSettingsManager.GetItem(SettingsManager.ID_VERSION, manifest);
                                    Uri uri = new Uri((string)version.Items[0].Value);

                                    using (Process.Start(System.IO.Path.Combine(SettingsManager.LOCAL_FOLDER, SettingsManager.GetMsiName(version.Value))))
                                    {
                                        // Waits 500 ms after starting the installer, before the
                                        // handle is released and the process goes on to terminate.
                                        Thread.Sleep(500);
                                    }
                                }
                                }
                                catch(Exception ex)
                                {
                                    LogError(ex);
                                    ShowError(ex.Message);
                                }
                            }

                            // The finally still runs and terminates the process, so the first
                            // instance never reaches ActivatePrevious.
                            return;
                        }
                        finally
                        {
                            // Unhooked before the forced termination so no handler fires during
                            // it.
                            AppDomain.CurrentDomain.UnhandledException -= OnUnhandledException;

                            if (restart)
                            {
                                using (Process.Start(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, AppDomain.CurrentDomain.FriendlyName)))
                                {
                                    cleanInstance.Close();
                                    Thread.Sleep(300);
                                }
                            }

                            // Runs on every exit path of the first instance, including after a
                            // caught error.
                            SoftlyHarakiri();
                        }
                    }
                }

                ActivatePrevious();
            }
        }

        private static void SetParameters(string[] args, SettingsManager settings)
        {
            using(settings.Logger.LogScope())
            {
                foreach(string arg in args)
                {
                    // Lower-casing lets "-SAFE" or "/Safe" match; any other argument is ignored,
                    // and repeats are harmless.
                    switch(arg.ToLower())
                    {
                        case"-safe":
                        case"/safe":
                        case "safe":
                            {
                                settings.SafeMode = true;
                                break;
                            }
                    }
                }
            }
        }

        /// <summary>
        /// Reports any exception that no try block caught, using the same log-then-message path as
        /// the catch in Main.
        /// </summary>
        private static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Exception ex = (Exception)e.ExceptionObject;

            if (ex != null)
            {
                LogError(ex);
                ShowError(ex.Message);
            }
        }

        /// <summary>
        /// Null until settings have loaded; shared by Main and both error handlers.
        /// </summary>
        private static Logger s_CurrentLogger = null;

        private static void LogError(Exception ex)
        {
            // The logger belongs to the settings manager, which the using block disposes, so a
            // late error skips logging rather than touching a disposed logger.
            if (s_CurrentLogger != null && !s_CurrentLogger.IsDisposed)
                s_CurrentLogger.LogError(ex);
        }

        private static void ShowError(string err)
        {
            // Empty or null messages show nothing; IntPtr.Zero gives the box no owner window.
            if (!string.IsNullOrEmpty(err))
                MessageBox(IntPtr.Zero, err, Properties.Resources.CaptionError, MB_ICONERROR);
        }

        private static void SoftlyHarakiri()
        {
            // Collecting, waiting for finalizers and collecting again lets pending finalizers run
            // before TerminateProcess, which skips normal managed shutdown.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();

            // The process always exits with code 1 here, whatever the outcome in Main.
            TerminateProcess(System.Diagnostics.Process.GetCurrentProcess().Handle, 1);
        }

        private static void ActivatePrevious()
        {
            Process current = Process.GetCurrentProcess();
            // Matches by process name, so every other running copy of this executable is found.
            Process[] processes = Process.GetProcessesByName(current.ProcessName);

            foreach (Process p in processes)
            {
                // Skips this process and any copy without a main window; if several qualify, each
                // is brought forward in turn.
                if (current.Id != p.Id && p.MainWindowHandle != IntPtr.Zero)
                {
                    Win32Helper.SetForegroundWindow(p.MainWindowHandle);
                }
            }
        }
    }
}
