/*
 * Checks CmdLetImporter against a live PowerShell engine. ImportCommands fills the static
 * MonadCommandFactory catalogue with built-in cmdlets, their snap-in names, synopses and parameter
 * details, which the lookups then read back. GetCmdLetHelpInfo reads one cmdlet's help through an
 * open runspace into a CmdLetHelpInformer with details, syntax, parameters, examples and related
 * links. The expected strings are the engine's own help texts.
 */
using System.Linq;
using System.Management.Automation.Runspaces;
using Quest.PowerGUI.Engine.Shared;
using Quest.PowerGUI.Engine.Shell;
using Xunit;

namespace Quest.PowerGUI.Tests
{
    public class CommandTests
    {
        [Fact]
        public void ImportFillsTheCatalogueFromTheEngine()
        {
            // Import writes into the shared static catalogue, and every GetCommand below reads
            // from it.
            CmdLetImporter.ImportCommands(TestSettings.Fresh());

            MonadCommandInfo gps = MonadCommandFactory.GetCommand("Get-Process");
            Assert.Equal(new object[] { true, "Microsoft.PowerShell.Management", "Gets the processes that are running on the local computer." },
                new object[] { gps.BuiltIn, gps.SnapInName, gps.Synopsis });
            MonadCommandParameterInfo name = gps.Parameters.Single(p => p.Name == "Name");
            // Casing differs by field: MultipleValues is "true" in lower case while Required and
            // PipelineInput are "False".
            Assert.Equal(new[] { "0", "False", "False", "System.String[]", "true" },
                new[] { name.Position, name.Required, name.PipelineInput, name.Type, name.MultipleValues });
            MonadCommandParameterInfo confirm = MonadCommandFactory.GetCommand("stop-process").Parameters.Single(p => p.Name == "Confirm");
            // A common parameter such as Confirm has the position "named" and the switch parameter
            // type.
            Assert.Equal(new[] { "named", "False", "System.Management.Automation.SwitchParameter" }, new[] { confirm.Position, confirm.Required, confirm.Type });
            Assert.Equal("True", MonadCommandFactory.GetCommand("where-object").Parameters.Single(p => p.Name == "InputObject").PipelineInput);
            Assert.Equal("True", MonadCommandFactory.GetCommand("stop-process").Parameters.Single(p => p.Name == "Id").Required);
        }

        [Fact]
        public void HelpIsReadIntoTheInformer()
        {
            XMLSettingsManager settings = TestSettings.Fresh();
            using (Runspace rs = RunspaceFactory.CreateRunspace())
            {
                rs.Open();
                // The runspace must be opened before it is passed in.
                CmdLetHelpInformer help = CmdLetImporter.GetCmdLetHelpInfo("stop-process", rs, settings);

                Assert.Equal(new[] { "Stop-Process", "Stop", "Process" }, new[] { help.Details.Name, help.Details.Verb, help.Details.Noun });
                Assert.Equal("Stops running processes.", help.Description[0]);
                Assert.Equal("Stop-Process", help.Syntax[0].Name);
                Assert.Equal("Id", help.Syntax[0].Parameters[0].Name);
                ParametersInfo id = help.Parameters.Single(p => p.Name == "Id");
                // Help values take a different form from the catalogue: lower-case "true",
                // position "1" where the catalogue gave Name "0", pipeline text that names its
                // binding kind, and the short type name "Int32[]".
                Assert.Equal(new[] { "true", "1", "true (ByPropertyName)", "Int32[]" },
                    new[] { id.Required, id.Position, id.PipelineInput, id.ParameterValue[0].Value });
                Assert.Contains("Stop-Process [-Id] <Int32[]>", help.Examples[0].Code);
                // Related links are read as their link texts, in order.
                Assert.Equal(new[] { "Get-Process" }, help.RelatedLinks.Select(l => l.LinkText).ToArray());

                // An unknown command gives null rather than throwing, and a null runspace gives
                // null as well.
                Assert.Null(CmdLetImporter.GetCmdLetHelpInfo("no-such-command", rs, settings));
                Assert.Null(CmdLetImporter.GetCmdLetHelpInfo("get-process", null, settings));
            }
        }
    }
}
