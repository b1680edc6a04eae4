/*
 * Imitates the commands of PowerShell's default snap-ins, with the table grouping the command
 * classes by snap-in. Each class reads its bound parameter properties in ProcessRecord and hands
 * its results to WriteObject. Sort-Object instead gathers its input and writes it out in
 * EndProcessing. Get-Help builds its help object from the command classes' attributes.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management.Automation.Runspaces;
using Microsoft.Win32;

namespace System.Management.Automation
{
    /// <summary>
    /// The commands of the engine's default snap-ins.
    /// </summary>
    internal static class BuiltinCommands
    {
        public static readonly Dictionary<string, Type[]> SnapIns = new Dictionary<string, Type[]>
        {
            { "Microsoft.PowerShell.Core", new[] { typeof(GetCommandCommand), typeof(GetHelpCommand), typeof(GetPSSnapinCommand), typeof(WhereObjectCommand) } },
            { "Microsoft.PowerShell.Utility", new[] { typeof(SelectObjectCommand), typeof(SortObjectCommand), typeof(GetUniqueCommand), typeof(WriteHostCommand), typeof(ReadHostCommand) } },
            { "Microsoft.PowerShell.Management", new[] { typeof(GetProcessCommand), typeof(StopProcessCommand), typeof(GetChildItemCommand) } },
            { "Microsoft.PowerShell.Security", new[] { typeof(GetExecutionPolicyCommand) } }
        };
    }

    [Cmdlet("Get", "Command"), Description("Gets basic information about cmdlets.")]
    internal sealed class GetCommandCommand : Cmdlet
    {
        [Parameter(Position = 0, HelpMessage = "The names of the commands to get; wildcards are permitted.")]
        public string[] Name { get; set; }

        protected override void ProcessRecord()
        {
            foreach (CmdletInfo info in Context.Configuration.Cmdlets.OrderBy(c => c.Name, StringComparer.OrdinalIgnoreCase))
            {
                if (Name == null || Name.Any(n => LanguagePrimitives.Like(info.Name, n)))
                {
                    WriteObject(info);
                }
            }
        }
    }

    /// <summary>
    /// Builds a command's help object from its declarations: the Description attribute gives the
    /// synopsis, each parameter's HelpMessage its description, and the commands of the same noun
    /// the related links.
    /// </summary>
    [Cmdlet("Get", "Help"), Description("Displays information about cmdlets.")]
    internal sealed class GetHelpCommand : Cmdlet
    {
        [Parameter(Position = 0, ValueFromPipelineByPropertyName = true, HelpMessage = "The command to get help about.")]
        public string Name { get; set; }

        /// <summary>
        /// Full is never read, so the same help object comes back with or without it. In
        /// PowerShell, -Full shows the whole help.
        /// </summary>
        [Parameter(HelpMessage = "Displays the entire help file.")]
        public SwitchParameter Full { get; set; }

        protected override void ProcessRecord()
        {
            string name = string.IsNullOrEmpty(Name) ? "Get-Help" : Name;
            CmdletInfo info = Context.Configuration.Cmdlets.FirstOrDefault(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));
            if (info == null)
            {
                WriteError(new RuntimeException(string.Format("Get-Help could not find {0} in a help file in this session.", name)));
                return;
            }
            WriteObject(BuildHelp(info, Context.Configuration.Cmdlets));
        }

        private static PSObject Text(string text)
        {
            return new PSObject().AddNote("Text", text);
        }

        /// <summary>
        /// Help is built from the class's Description and Parameter attributes. PowerShell reads it
        /// from the command's XML help file, so its wording, examples and links differ from these.
        /// </summary>
        internal static PSObject BuildHelp(CmdletInfo info, IList<CmdletInfo> all)
        {
            DescriptionAttribute d = (DescriptionAttribute)Attribute.GetCustomAttribute(info.ImplementingType, typeof(DescriptionAttribute));
            string synopsis = d != null ? d.Description : string.Empty;
            List<PSObject> parameters = new List<PSObject>();
            string syntax = info.Name;
            foreach (CommandParameterInfo p in info.ParameterSets[0].Parameters)
            {
                bool isSwitch = p.ParameterType == typeof(SwitchParameter);
                string type = p.ParameterType.Name;
                PSObject o = new PSObject().AddNote("name", p.Name)
                    .AddNote("required", p.IsMandatory.ToString().ToLowerInvariant())
                    .AddNote("globbing", "false")
                    .AddNote("pipelineInput", p.ValueFromPipeline ? "true (ByValue)" : p.ValueFromPipelineByPropertyName ? "true (ByPropertyName)" : "false")
                    .AddNote("position", p.Position == int.MinValue ? "named" : (p.Position + 1).ToString())
                    .AddNote("variableLength", p.ParameterType.IsArray.ToString().ToLowerInvariant());
                if (!string.IsNullOrEmpty(p.HelpMessage))
                {
                    o.AddNote("description", new[] { Text(p.HelpMessage) });
                }
                if (!isSwitch)
                {
                    o.AddNote("parameterValue", new PSObject(type).AddNote("required", "true"));
                }
                parameters.Add(o);
                string usage = (p.Position == int.MinValue ? "-" + p.Name : "[-" + p.Name + "]") + (isSwitch ? "" : " <" + type + ">");
                syntax += " " + (p.IsMandatory ? usage : "[" + usage + "]");
            }
            PSObject example = new PSObject()
                .AddNote("title", "-------------------------- EXAMPLE 1 --------------------------")
                .AddNote("introduction", new[] { Text("C:\\PS>") })
                .AddNote("code", syntax)
                .AddNote("remarks", new[] { Text(synopsis) });
            PSObject[] links = all.Where(c => c != info && string.Equals(c.Noun, info.Noun, StringComparison.OrdinalIgnoreCase))
                .Select(c => new PSObject().AddNote("linkText", c.Name)).ToArray();
            return new PSObject()
                .AddNote("Name", info.Name)
                .AddNote("Synopsis", synopsis)
                .AddNote("Category", "Cmdlet")
                .AddNote("details", new PSObject().AddNote("name", info.Name).AddNote("verb", info.Verb).AddNote("noun", info.Noun)
                    .AddNote("description", new[] { Text(synopsis) }))
                .AddNote("description", new[] { Text(synopsis) })
                .AddNote("syntax", new PSObject().AddNote("syntaxItem", new[] { new PSObject().AddNote("name", info.Name).AddNote("parameter", parameters.ToArray()) }))
                .AddNote("parameters", new PSObject().AddNote("parameter", parameters.ToArray()))
                .AddNote("examples", new PSObject().AddNote("example", new[] { example }))
                .AddNote("relatedLinks", new PSObject().AddNote("navigationLink", links));
        }
    }

    [Cmdlet("Get", "PSSnapin"), Description("Gets the snap-ins of the session, or the registered ones.")]
    internal sealed class GetPSSnapinCommand : Cmdlet
    {
        [Parameter(HelpMessage = "Gets the snap-ins registered on the computer.")]
        public SwitchParameter Registered { get; set; }

        protected override void ProcessRecord()
        {
            WriteObject(Registered ? RunspaceConfiguration.ReadRegistered() : Context.Configuration.SnapIns, true);
        }
    }

    [Cmdlet("Where", "Object"), Description("Keeps the objects for which the script block is true.")]
    internal sealed class WhereObjectCommand : Cmdlet
    {
        [Parameter(Position = 0, Mandatory = true, HelpMessage = "The condition, with $_ as the current object.")]
        public ScriptBlock FilterScript { get; set; }

        [Parameter(ValueFromPipeline = true, HelpMessage = "The objects to filter.")]
        public PSObject InputObject { get; set; }

        protected override void ProcessRecord()
        {
            if (InputObject != null && LanguagePrimitives.IsTrue(Context.InvokeWithDollarUnder(FilterScript, InputObject, Scope)))
            {
                WriteObject(InputObject);
            }
        }
    }

    [Cmdlet("Select", "Object"), Description("Selects the given properties of objects.")]
    internal sealed class SelectObjectCommand : Cmdlet
    {
        [Parameter(Position = 0, HelpMessage = "The properties to select; wildcards are permitted.")]
        public object[] Property { get; set; }

        [Parameter(ValueFromPipeline = true, HelpMessage = "The objects to select from.")]
        public PSObject InputObject { get; set; }

        protected override void ProcessRecord()
        {
            if (InputObject == null)
            {
                return;
            }
            if (Property == null)
            {
                WriteObject(InputObject);
                return;
            }
            PSObject result = new PSObject();
            foreach (object name in Property)
            {
                string pattern = LanguagePrimitives.ToText(name);
                // A name without wildcards that matches no property adds nothing to the result.
                // PowerShell's Select-Object adds such a property with a null value.
                foreach (PSPropertyInfo p in InputObject.Properties.Where(x => LanguagePrimitives.Like(x.Name, pattern)))
                {
                    result.AddNote(p.Name, p.Value);
                }
            }
            WriteObject(result);
        }
    }

    [Cmdlet("Sort", "Object"), Description("Sorts objects by property values.")]
    internal sealed class SortObjectCommand : Cmdlet
    {
        private readonly List<PSObject> m_Objects = new List<PSObject>();

        [Parameter(Position = 0, HelpMessage = "The properties to sort by.")]
        public object[] Property { get; set; }

        [Parameter(HelpMessage = "Sorts in descending order.")]
        public SwitchParameter Descending { get; set; }

        [Parameter(ValueFromPipeline = true, HelpMessage = "The objects to sort.")]
        public PSObject InputObject { get; set; }

        protected override void ProcessRecord()
        {
            if (InputObject != null) m_Objects.Add(InputObject);
        }

        protected override void EndProcessing()
        {
            Comparison<PSObject> compare = (x, y) =>
            {
                if (Property == null) return LanguagePrimitives.Compare(x, y);
                foreach (object name in Property)
                {
                    PSPropertyInfo px = x.Properties[LanguagePrimitives.ToText(name)];
                    PSPropertyInfo py = y.Properties[LanguagePrimitives.ToText(name)];
                    int c = LanguagePrimitives.Compare(px == null ? null : px.Value, py == null ? null : py.Value);
                    if (c != 0) return c;
                }
                return 0;
            };
            IEnumerable<PSObject> sorted = m_Objects.OrderBy(o => o, Comparer<PSObject>.Create(Descending ? (x, y) => compare(y, x) : compare));
            WriteObject(sorted.ToList(), true);
        }
    }

    [Cmdlet("Get", "Unique"), Description("Drops an object that equals the one before it.")]
    internal sealed class GetUniqueCommand : Cmdlet
    {
        private string m_Last;

        [Parameter(ValueFromPipeline = true, HelpMessage = "The objects to compare.")]
        public PSObject InputObject { get; set; }

        protected override void ProcessRecord()
        {
            string text = InputObject == null ? null : InputObject.ToString();
            if (InputObject != null && text != m_Last)
            {
                WriteObject(InputObject);
            }
            m_Last = text;
        }
    }

    [Cmdlet("Write", "Host"), Description("Writes to the host.")]
    internal sealed class WriteHostCommand : Cmdlet
    {
        [Parameter(Position = 0, ValueFromPipeline = true, HelpMessage = "The object to write.")]
        public object Object { get; set; }

        protected override void ProcessRecord()
        {
            if (Host != null)
            {
                Host.UI.WriteLine(string.Join(" ", LanguagePrimitives.Enumerate(Object).Select(LanguagePrimitives.ToText).ToArray()));
            }
        }
    }

    [Cmdlet("Read", "Host"), Description("Reads a line of input from the host.")]
    internal sealed class ReadHostCommand : Cmdlet
    {
        [Parameter(Position = 0, HelpMessage = "The text of the prompt.")]
        public object Prompt { get; set; }

        [Parameter(HelpMessage = "Reads the input as a secure string.")]
        public SwitchParameter AsSecureString { get; set; }

        protected override void ProcessRecord()
        {
            if (Host == null)
            {
                throw new RuntimeException("Read-Host needs a host.");
            }
            if (Prompt != null)
            {
                Host.UI.Write(LanguagePrimitives.ToText(Prompt) + ": ");
            }
            WriteObject(AsSecureString ? (object)Host.UI.ReadLineAsSecureString() : Host.UI.ReadLine());
        }
    }

    [Cmdlet("Get", "Process"), Description("Gets the processes that are running on the local computer.")]
    internal sealed class GetProcessCommand : Cmdlet
    {
        [Parameter(Position = 0, HelpMessage = "The process names; wildcards are permitted.")]
        public string[] Name { get; set; }

        protected override void ProcessRecord()
        {
            // A process that ends while it is listed is left out.
            foreach (Process p in Process.GetProcesses().Where(x => NameOf(x) != null).OrderBy(NameOf, StringComparer.OrdinalIgnoreCase).ThenBy(x => x.Id))
            {
                // A name without wildcards that matches no process gives no output and no error.
                // PowerShell's Get-Process writes an error for it.
                if (Name == null || Name.Any(n => LanguagePrimitives.Like(NameOf(p), n)))
                {
                    WriteObject(p);
                }
            }
        }

        private static string NameOf(Process p)
        {
            try
            {
                return p.ProcessName;
            }
            catch (InvalidOperationException)
            {
                return null;
            }
        }
    }

    [Cmdlet("Stop", "Process", SupportsShouldProcess = true), Description("Stops running processes.")]
    internal sealed class StopProcessCommand : Cmdlet
    {
        [Parameter(Position = 0, Mandatory = true, ValueFromPipelineByPropertyName = true, HelpMessage = "The process IDs of the processes to stop.")]
        public int[] Id { get; set; }

        protected override void ProcessRecord()
        {
            foreach (int id in Id)
            {
                Process p;
                try
                {
                    p = Process.GetProcessById(id);
                }
                catch (ArgumentException ex)
                {
                    WriteError(new RuntimeException(string.Format("Cannot find a process with the process identifier {0}.", id), ex));
                    continue;
                }
                if (ShouldProcess(string.Format("{0} ({1})", p.ProcessName, id)))
                {
                    p.Kill();
                    p.WaitForExit(5000);
                }
            }
        }
    }

    [Cmdlet("Get", "ChildItem"), Description("Gets the items in a folder.")]
    internal sealed class GetChildItemCommand : Cmdlet
    {
        [Parameter(Position = 0, ValueFromPipeline = true, HelpMessage = "The folders or files; wildcards are permitted in the last part.")]
        public string[] Path { get; set; }

        [Parameter(HelpMessage = "Gets the items of the subfolders too.")]
        public SwitchParameter Recurse { get; set; }

        protected override void ProcessRecord()
        {
            foreach (string path in Path ?? new[] { "." })
            {
                if (Directory.Exists(path))
                {
                    List(new DirectoryInfo(path), "*");
                }
                else if (File.Exists(path))
                {
                    WriteObject(new FileInfo(path));
                }
                else if (Directory.Exists(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(path))) && path.IndexOfAny(new[] { '*', '?' }) >= 0)
                {
                    List(new DirectoryInfo(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(path))), System.IO.Path.GetFileName(path));
                }
                else
                {
                    WriteError(new ItemNotFoundException(path));
                }
            }
        }

        private void List(DirectoryInfo dir, string pattern)
        {
            // Hidden items are listed too. PowerShell's Get-ChildItem leaves them out unless
            // -Force is given, and this stub has no -Force parameter.
            foreach (FileSystemInfo item in dir.GetFileSystemInfos(pattern).OrderBy(i => i is FileInfo).ThenBy(i => i.Name, StringComparer.OrdinalIgnoreCase))
            {
                WriteObject(item);
            }
            if (Recurse)
            {
                foreach (DirectoryInfo sub in dir.GetDirectories().OrderBy(i => i.Name, StringComparer.OrdinalIgnoreCase))
                {
                    List(sub, pattern);
                }
            }
        }
    }

    public class ItemNotFoundException : RuntimeException
    {
        public ItemNotFoundException(string path)
            : base(string.Format("Cannot find path '{0}' because it does not exist.", path))
        {
        }
    }

    /// <summary>
    /// The policy stored in HKLM\SOFTWARE\Microsoft\PowerShell\1\ShellIds\Microsoft.PowerShell;
    /// Restricted when none is.
    /// </summary>
    [Cmdlet("Get", "ExecutionPolicy"), Description("Gets the execution policy of the shell.")]
    internal sealed class GetExecutionPolicyCommand : Cmdlet
    {
        internal const string ShellKey = @"SOFTWARE\Microsoft\PowerShell\1\ShellIds\Microsoft.PowerShell";

        protected override void ProcessRecord()
        {
            Microsoft.PowerShell.ExecutionPolicy policy = Microsoft.PowerShell.ExecutionPolicy.Restricted;
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(ShellKey))
            {
                string value = key == null ? null : key.GetValue("ExecutionPolicy") as string;
                if (!string.IsNullOrEmpty(value))
                {
                    policy = (Microsoft.PowerShell.ExecutionPolicy)Enum.Parse(typeof(Microsoft.PowerShell.ExecutionPolicy), value, true);
                }
            }
            WriteObject(policy);
        }
    }
}
