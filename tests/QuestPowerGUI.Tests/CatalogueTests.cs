/*
 * Tests that the command catalogue kept in the static MonadCommandFactory survives a save into
 * XMLSettingsManager and a later load, and that MonadScriptBlock parses a param block into named
 * parameters. InitCommands replaces the whole catalogue, so the round-trip test clears it between
 * SaveCommands and LoadCommands to prove the data comes back from the settings. Script block tests
 * check that type names are resolved through the factory's LoadedTypes table, and that a malformed
 * parameter list yields no parameters at all.
 */
using System.Collections.Generic;
using System.IO;
using Quest.PowerGUI.Engine.Shared;
using Quest.PowerGUI.Engine.Shell;
using Xunit;

namespace Quest.PowerGUI.Tests
{
    public class CatalogueTests
    {
        [Fact]
        public void SavedCatalogueLoadsBackWithItsParameters()
        {
            XMLSettingsManager settings = TestSettings.Fresh();
            // A fresh settings store holds no saved catalogue, so LoadCommands reports false
            // before anything is saved.
            Assert.False(MonadCommandFactory.LoadCommands(settings));

            MonadCommandFactory.InitCommands(new List<MonadCommandInfo>
            {
                new MonadCommandInfo(true, "Get-Process", "Core", "Gets processes.", new[]
                {
                    new MonadCommandParameterInfo("", "The names.", "True", "Name", "False", "0", "False", "System.String[]", "True"),
                    new MonadCommandParameterInfo("", "", "False", "Id", "True", "named", "True", "System.Int32[]", "False")
                })
            });
            MonadCommandFactory.SaveCommands(settings);
            // Emptying the catalogue here means the later lookup can only succeed if LoadCommands
            // really read it back from the settings.
            MonadCommandFactory.InitCommands(new List<MonadCommandInfo>());
            Assert.Null(MonadCommandFactory.GetCommand("get-process"));

            Assert.True(MonadCommandFactory.LoadCommands(settings));

            // The command was registered as "Get-Process" and is found as "get-process", so lookup
            // ignores case.
            MonadCommandInfo cmd = MonadCommandFactory.GetCommand("get-process");
            Assert.Equal(new object[] { true, "Core", "Gets processes.", 2 },
                new object[] { cmd.BuiltIn, cmd.SnapInName, cmd.Synopsis, cmd.Parameters.Length });
            MonadCommandParameterInfo id = cmd.Parameters[1];
            // The checked fields are the fourth to eighth constructor arguments, and they come
            // back as the same strings after the round trip.
            Assert.Equal(new[] { "Id", "True", "named", "True", "System.Int32[]" },
                new[] { id.Name, id.PipelineInput, id.Position, id.Required, id.Type });
        }

        [Fact]
        public void ScriptBlockParameterTypesResolveThroughLoadedTypes()
        {
            // The block mixes a default value, an array type and an untyped parameter.
            MonadScriptBlock sb = new MonadScriptBlock("param([int]$n = 1, [datetime[]]$d, $s) $n");

            Assert.Equal(new[] { "n", "d", "s" }, new[] { sb.Parameters[0].Name, sb.Parameters[1].Name, sb.Parameters[2].Name });
            // Value is the text after '=' with its leading space kept, so " 1" and not "1".
            Assert.Equal(" 1", sb.Parameters[0].Value);
            Assert.Equal("System.Int32", sb.Parameters[0].Type);
            Assert.Equal("System.DateTime[]", sb.Parameters[1].Type);
            // A parameter with no type in brackets has a null Type.
            Assert.Null(sb.Parameters[2].Type);
            // LoadedTypes is keyed by the lower-case full type name.
            Assert.Equal(typeof(System.Xml.XmlDocument), MonadCommandFactory.LoadedTypes["system.xml.xmldocument"]);
        }

        [Fact]
        public void ParameterListWithoutDollarGivesNoParameters()
        {
            // A name without '$' or an unclosed parenthesis gives an empty list, not a partial
            // one.
            Assert.Empty(new MonadScriptBlock("param($a, b) $a").Parameters);
            Assert.Empty(new MonadScriptBlock("param($a").Parameters);
        }
    }
}
