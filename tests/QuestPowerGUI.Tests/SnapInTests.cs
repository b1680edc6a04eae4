/*
 * Tests registering, adding, using and removing a PowerShell snap-in through the shell. Register
 * writes the registry entry that points at the TestSnapIn assembly, which defines get-greeting.
 * The first shell adds the snap-in and is then shut down. A second shell on the same settings is
 * expected to have it loaded again, and the command importer then names the snap-in as the
 * command's source.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using Quest.PowerGUI.Engine.Shared;
using Quest.PowerGUI.Engine.Shell;
using Xunit;

namespace Quest.PowerGUI.Tests
{
    public class SnapInTests
    {
        internal static void Register()
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\PowerShell\1\PowerShellSnapIns\TestSnapIn"))
            {
                // The path and full name of this build's TestSnapIn assembly tell the engine where
                // to load the snap-in from.
                key.SetValue("ModuleName", typeof(TestSnapIn.GetGreetingCommand).Assembly.Location);
                key.SetValue("AssemblyName", typeof(TestSnapIn.GetGreetingCommand).Assembly.FullName);
                key.SetValue("Description", "Greets.");
                key.SetValue("Vendor", "Tests");
                key.SetValue("Version", "1.2");
            }
        }

        private static List<string> Names(ICollection<MonadSnapinInfo> snapins)
        {
            return snapins.Select(s => s.Name).ToList();
        }

        [Fact]
        public void AddedSnapInRunsIsListedAndComesBackAfterShutdown()
        {
            Register();
            XMLSettingsManager settings = TestSettings.Fresh();
            IShellPart shell = TestSettings.Shell(settings, null);

            // Mono's registry keeps key names in lower case.
            Assert.Contains("testsnapin", Names(shell.GetPSSnapin(true)).ConvertAll(n => n.ToLowerInvariant()));
            Assert.True(shell.AddPSSnapIn("TestSnapIn"));
            // A plain string result lands in the column named EmptyColumnName.
            Assert.Equal("Hello, World", shell.Invoke(new MonadScriptBlock("get-greeting World")).Rows[0][MonadShell.EmptyColumnName]);
            MonadSnapinInfo info = shell.GetPSSnapin(false).Single(s => s.Name == "TestSnapIn");
            Assert.Equal(new object[] { false, "Greets.", "Tests" }, new object[] { info.IsDefault, info.Description, info.Vendor });
            shell.Shutdown();

            using (MonadShell next = TestSettings.Shell(settings, null))
            {
                Assert.Contains("TestSnapIn", Names(((IShellPart)next).GetPSSnapin(false)));
                Assert.True(((IShellPart)next).RemovePSSnapIn("TestSnapIn"));
                Assert.DoesNotContain("TestSnapIn", Names(((IShellPart)next).GetPSSnapin(false)));
                Assert.Throws<System.Management.Automation.CommandNotFoundException>(() => ((IShellPart)next).Invoke(new MonadScriptBlock("get-greeting x")));
                // Failure is reported as false rather than thrown, both for an unregistered name
                // and for the core snap-in.
                Assert.False(((IShellPart)next).AddPSSnapIn("NoSuchSnapIn"));
                Assert.False(((IShellPart)next).RemovePSSnapIn("Microsoft.PowerShell.Core"));
            }

            // Import runs after both shells are gone, yet get-greeting is still expected to be
            // attributed to TestSnapIn.
            CmdLetImporter.ImportCommands(settings);
            Assert.Equal("TestSnapIn", MonadCommandFactory.GetCommand("get-greeting").SnapInName);
        }
    }
}
