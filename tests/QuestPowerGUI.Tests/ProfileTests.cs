/*
 * Tests how the shell reads the execution policy from the machine registry and when it runs the
 * user profile script. The first test changes the ShellIds registry values while one shell stays
 * open, so the policy must be read when it is asked for. The second test writes a profile, reads
 * it back and saves it again. It then starts shells with and without safe mode and checks whether
 * the profile's variable exists.
 */
using System.IO;
using Microsoft.Win32;
using Quest.PowerGUI.Engine.Shared;
using Quest.PowerGUI.Engine.Shell;
using Xunit;

namespace Quest.PowerGUI.Tests
{
    public class ProfileTests
    {
        [Fact]
        public void ExecutionPolicyComesFromTheEngine()
        {
            using (MonadShell shell = TestSettings.Shell(TestSettings.Fresh(), null))
            {
                // The false argument keeps a missing key from throwing. With no ShellIds key, the
                // expected policy is Restricted.
                Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Microsoft\PowerShell\1\ShellIds", false);
                Assert.Equal(ExecutionPolicyEnum.Restricted, ((IShellPart)shell).GetExecutionPolicy());
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\PowerShell\1\ShellIds\Microsoft.PowerShell"))
                {
                    key.SetValue("ExecutionPolicy", "RemoteSigned");
                }
                // This is the same shell as before, with no restart, so this passes only if each
                // call reads the registry again.
                Assert.Equal(ExecutionPolicyEnum.RemoteSigned, ((IShellPart)shell).GetExecutionPolicy());
            }
        }

        [Fact]
        public void UserProfileRunsAtInitializeUnlessSafeMode()
        {
            string path = MonadShell.GetProfilePath(MonadShell.SHELLID, true);
            MonadShell.SetProfile(path, "$fromProfile = 'yes'");
            string profile = MonadShell.GetProfile(MonadShell.SHELLID, true);
            // Saving what GetProfile returned checks that the profile assignment is not added a
            // second time.
            MonadShell.SetProfile(path, profile);

            Assert.EndsWith("Microsoft.PowerShell_profile.ps1", path);
            string search = "$profile = \"" + path + "\"";
            string again = MonadShell.GetProfile(MonadShell.SHELLID, true);
            Assert.StartsWith("$fromProfile = 'yes'", again);
            // IndexOf equal to LastIndexOf means the assignment appears exactly once. A position
            // above zero puts it after the profile's own text.
            Assert.Equal(again.IndexOf(search), again.LastIndexOf(search));
            Assert.True(again.IndexOf(search) > 0);

            XMLSettingsManager settings = TestSettings.Fresh();
            using (MonadShell shell = TestSettings.Shell(settings, null))
            {
                Assert.Equal("yes", ((IShellPart)shell).Invoke(new MonadScriptBlock("$fromProfile")).Rows[0][MonadShell.EmptyColumnName]);
            }
            // Only SafeMode differs between the two shells, because both are built from the same
            // settings object.
            settings.SafeMode = true;
            using (MonadShell shell = TestSettings.Shell(settings, null))
            {
                Assert.Equal(0, ((IShellPart)shell).Invoke(new MonadScriptBlock("$fromProfile")).Rows.Count);
            }
            // Deleting the profile keeps later shells in other tests from running it.
            File.Delete(path);
        }
    }
}
