/*
 * Runs scripts in a MonadShell whose MonadHostCallback answers the host's requests. The callback
 * receives one parameter object per request, switches on its Type, and writes the answer back into
 * that same object (Result or Data), and the script carries on with it. A callback that answers
 * nothing leaves a required prompt open, and Invoke then throws EngineExecutionException with
 * status Stopped.
 */
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Management.Automation;
using System.Security;
using Quest.PowerGUI.Engine.Shared;
using Quest.PowerGUI.Engine.Shell;
using Quest.PowerGUI.Engine.Shell.Host;
using Xunit;

namespace Quest.PowerGUI.Tests
{
    public class HostTests
    {
        [Fact]
        public void ScriptGoesOnWithTheCallbacksAnswers()
        {
            // A real process gives stop-process a target, and the prompt answer supplies its id;
            // this depends on a "sleep" executable being on the path.
            Process sleeper = Process.Start("sleep", "60");
            List<string> writes = new List<string>();
            List<string> asked = new List<string>();
            MonadHostCallback callback = p =>
            {
                switch (p.Type)
                {
                    case HostCallbackParameterTypeEnum.Write:
                        writes.Add(((HostWriteParameter)p).Text);
                        break;
                    case HostCallbackParameterTypeEnum.Promt:
                        HostPromptParameter prompt = (HostPromptParameter)p;
                        asked.Add(prompt.Descriptions[0].Name);
                        // The result maps each field name to a PSObject; "Id" answers the
                        // mandatory parameter that stop-process was run without.
                        prompt.Result = new Dictionary<string, PSObject> { { "Id", new PSObject(sleeper.Id.ToString()) } };
                        break;
                    case HostCallbackParameterTypeEnum.PromtForChoice:
                        HostPromptForChoiceParameter choice = (HostPromptForChoiceParameter)p;
                        asked.Add(choice.Message);
                        // Index 0 picks the first offered choice, which lets the stop go ahead.
                        choice.Result = 0;
                        break;
                    case HostCallbackParameterTypeEnum.ReadAsSecureString:
                        // Two characters, so $s.Length outputs 2.
                        SecureString secret = new SecureString();
                        secret.AppendChar('p');
                        secret.AppendChar('w');
                        ((HostReadAsSecureStringParameter)p).Data = secret;
                        break;
                }
            };
            using (MonadShell shell = TestSettings.Shell(TestSettings.Fresh(), callback))
            {
                DataTable table = ((IShellPart)shell).Invoke(new MonadScriptBlock(
                    "write-host hello\n$s = read-host -AsSecureString\n$s.Length\nstop-process -Confirm"));

                // write-host output goes to the callback and not to the table, so the first row
                // holds the scalar 2 under EmptyColumnName.
                Assert.Equal(2, table.Rows[0][MonadShell.EmptyColumnName]);
                Assert.Equal(new[] { "hello" }, writes);
                Assert.Equal("Id", asked[0]);
                // The confirm message names the target process id.
                Assert.Contains(sleeper.Id.ToString(), asked[1]);
                // Waiting up to five seconds confirms the process was really stopped.
                Assert.True(sleeper.WaitForExit(5000));
            }
        }

        [Fact]
        public void UnansweredPromptStopsTheScript()
        {
            // The callback ignores every request, so the mandatory prompt gets no Result.
            using (MonadShell shell = TestSettings.Shell(TestSettings.Fresh(), p => { }))
            {
                EngineExecutionException ex = Assert.Throws<EngineExecutionException>(
                    () => ((IShellPart)shell).Invoke(new MonadScriptBlock("stop-process")));
                Assert.Equal(EngineStatusEnum.Stopped, ex.EngineStatus);
            }
        }
    }
}
