/*
 * Imitates the runspace API: a Runspace owns one ExecutionContext holding its configuration, and a
 * Pipeline created from it either parses its script text with Parser.ParseScript or runs its
 * Commands list, in both cases feeding it the objects written to Input.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Management.Automation.Host;
using System.Reflection;
using Microsoft.Win32;

namespace System.Management.Automation.Runspaces
{
    public enum RunspaceState
    {
        BeforeOpen,
        Opening,
        Opened,
        Closed
    }

    public sealed class RunspaceStateInfo
    {
        private readonly RunspaceState m_State;

        internal RunspaceStateInfo(RunspaceState state)
        {
            m_State = state;
        }

        public RunspaceState State { get { return m_State; } }
    }

    public class PSSnapInException : RuntimeException
    {
        public PSSnapInException(string message) : base(message)
        {
        }
    }

    public static class RunspaceFactory
    {
        public static Runspace CreateRunspace()
        {
            return new Runspace(null);
        }

        public static Runspace CreateRunspace(PSHost host)
        {
            return new Runspace(host);
        }
    }

    /// <summary>
    /// The engine's state: its host, snap-ins, commands and global variables.
    /// </summary>
    public class Runspace : IDisposable
    {
        [ThreadStatic]
        private static Runspace s_Default;

        private readonly ExecutionContext m_Context;
        private RunspaceState m_State = RunspaceState.BeforeOpen;

        internal Runspace(PSHost host)
        {
            m_Context = new ExecutionContext(this, host);
        }

        public static Runspace DefaultRunspace
        {
            get { return s_Default; }
            set { s_Default = value; }
        }

        public RunspaceStateInfo RunspaceStateInfo
        {
            get { return new RunspaceStateInfo(m_State); }
        }

        public RunspaceConfiguration RunspaceConfiguration
        {
            get { return m_Context.Configuration; }
        }

        internal ExecutionContext Context
        {
            get { return m_Context; }
        }

        public void Open()
        {
            // Only sets the state: opening a runspace twice does not throw here, unlike
            // PowerShell, which raises an invalid-state error.
            m_State = RunspaceState.Opened;
        }

        public Pipeline CreatePipeline()
        {
            return new Pipeline(this, null);
        }

        public Pipeline CreatePipeline(string command)
        {
            return new Pipeline(this, command);
        }

        public void Dispose()
        {
            m_State = RunspaceState.Closed;
        }
    }

    /// <summary>
    /// The snap-ins of a runspace and the commands they hold. Registered snap-ins are read from
    /// HKLM\SOFTWARE\Microsoft\PowerShell\1\PowerShellSnapIns\&lt;name&gt;.
    /// </summary>
    public class RunspaceConfiguration
    {
        internal const string SnapInsKey = @"SOFTWARE\Microsoft\PowerShell\1\PowerShellSnapIns";

        private readonly List<PSSnapInInfo> m_SnapIns = new List<PSSnapInInfo>();
        private readonly List<CmdletInfo> m_Cmdlets = new List<CmdletInfo>();

        internal RunspaceConfiguration()
        {
            foreach (KeyValuePair<string, Type[]> snapin in BuiltinCommands.SnapIns)
            {
                PSSnapInInfo info = new PSSnapInInfo(snapin.Key, true);
                info.AssemblyName = typeof(Runspace).Assembly.FullName;
                info.Vendor = "Microsoft Corporation";
                m_SnapIns.Add(info);
                foreach (Type t in snapin.Value)
                {
                    m_Cmdlets.Add(new CmdletInfo(t, info));
                }
            }
        }

        internal IList<PSSnapInInfo> SnapIns { get { return m_SnapIns; } }

        internal IList<CmdletInfo> Cmdlets { get { return m_Cmdlets; } }

        public PSSnapInInfo AddPSSnapIn(string name, out PSSnapInException warning)
        {
            warning = null;
            if (m_SnapIns.Exists(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase)))
            {
                throw new PSSnapInException(string.Format("The snap-in '{0}' is already loaded.", name));
            }
            PSSnapInInfo info = ReadRegistered(name);
            if (info == null)
            {
                throw new PSSnapInException(string.Format("No snap-in '{0}' is registered.", name));
            }
            foreach (Type t in Assembly.LoadFrom(info.ModuleName).GetExportedTypes())
            {
                if (typeof(Cmdlet).IsAssignableFrom(t) && t.IsDefined(typeof(CmdletAttribute), false))
                {
                    m_Cmdlets.Add(new CmdletInfo(t, info));
                }
            }
            m_SnapIns.Add(info);
            return info;
        }

        public PSSnapInInfo RemovePSSnapIn(string name, out PSSnapInException warning)
        {
            warning = null;
            PSSnapInInfo info = m_SnapIns.Find(s => !s.IsDefault && string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));
            if (info == null)
            {
                throw new PSSnapInException(string.Format("The snap-in '{0}' is not loaded.", name));
            }
            m_SnapIns.Remove(info);
            m_Cmdlets.RemoveAll(c => c.PSSnapIn == info);
            return info;
        }

        internal static List<PSSnapInInfo> ReadRegistered()
        {
            List<PSSnapInInfo> list = new List<PSSnapInInfo>();
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(SnapInsKey))
            {
                if (key != null)
                {
                    foreach (string name in key.GetSubKeyNames())
                    {
                        list.Add(ReadRegistered(name));
                    }
                }
            }
            return list;
        }

        private static PSSnapInInfo ReadRegistered(string name)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(SnapInsKey + "\\" + name))
            {
                if (key == null)
                {
                    return null;
                }
                PSSnapInInfo info = new PSSnapInInfo(name, false);
                info.AssemblyName = key.GetValue("AssemblyName") as string;
                info.ModuleName = key.GetValue("ModuleName") as string;
                info.ApplicationBase = key.GetValue("ApplicationBase") as string;
                info.Description = key.GetValue("Description") as string;
                info.Vendor = key.GetValue("Vendor") as string;
                string version = key.GetValue("Version") as string;
                if (!string.IsNullOrEmpty(version))
                {
                    info.Version = new Version(version);
                }
                return info;
            }
        }
    }

    public sealed class CommandParameter
    {
        private readonly string m_Name;
        private readonly object m_Value;

        public CommandParameter(string name, object value)
        {
            m_Name = name;
            m_Value = value;
        }

        public string Name { get { return m_Name; } }

        public object Value { get { return m_Value; } }
    }

    public sealed class CommandParameterCollection : Collection<CommandParameter>
    {
        /// <summary>
        /// A switch parameter.
        /// </summary>
        public void Add(string name)
        {
            Add(new CommandParameter(name, new SwitchParameter(true)));
        }

        public void Add(string name, object value)
        {
            Add(new CommandParameter(name, value));
        }
    }

    public sealed class Command
    {
        private readonly string m_Text;
        private readonly CommandParameterCollection m_Parameters = new CommandParameterCollection();

        public Command(string command)
        {
            m_Text = command;
        }

        public string CommandText { get { return m_Text; } }

        public CommandParameterCollection Parameters { get { return m_Parameters; } }
    }

    public sealed class CommandCollection : Collection<Command>
    {
        public void Add(string command)
        {
            Add(new Command(command));
        }
    }

    public sealed class PipelineWriter
    {
        private readonly List<object> m_Objects = new List<object>();

        internal List<object> Objects { get { return m_Objects; } }

        public int Write(object obj)
        {
            m_Objects.Add(obj);
            return 1;
        }
    }

    public enum PipelineState
    {
        NotStarted,
        Running,
        Stopped,
        Completed,
        Failed
    }

    public sealed class PipelineStateInfo
    {
        private readonly PipelineState m_State;
        private readonly Exception m_Reason;

        internal PipelineStateInfo(PipelineState state, Exception reason)
        {
            m_State = state;
            m_Reason = reason;
        }

        public PipelineState State { get { return m_State; } }

        public Exception Reason { get { return m_Reason; } }
    }

    /// <summary>
    /// A script, or a list of commands, run on a runspace with the objects written to Input.
    /// </summary>
    public class Pipeline : IDisposable
    {
        private readonly Runspace m_Runspace;
        private readonly string m_Script;
        private readonly CommandCollection m_Commands = new CommandCollection();
        private readonly PipelineWriter m_Input = new PipelineWriter();
        private PipelineStateInfo m_StateInfo = new PipelineStateInfo(PipelineState.NotStarted, null);

        internal Pipeline(Runspace runspace, string script)
        {
            m_Runspace = runspace;
            m_Script = script;
        }

        public CommandCollection Commands { get { return m_Commands; } }

        public PipelineWriter Input { get { return m_Input; } }

        public PipelineStateInfo PipelineStateInfo { get { return m_StateInfo; } }

        /// <summary>
        /// Unlike PowerShell, which allows one Invoke per pipeline, this stub can be invoked again,
        /// and the state goes straight to Completed or Failed without passing through Running.
        /// </summary>
        public Collection<PSObject> Invoke()
        {
            if (m_Runspace.RunspaceStateInfo.State != RunspaceState.Opened)
            {
                throw new InvalidOperationException("The runspace is not open.");
            }
            try
            {
                List<object> output = m_Script != null
                    ? m_Runspace.Context.Run(Parser.ParseScript(m_Script), m_Input.Objects)
                    : m_Runspace.Context.Run(m_Commands, m_Input.Objects);
                Collection<PSObject> result = new Collection<PSObject>();
                foreach (object o in output)
                {
                    if (o != null)
                    {
                        result.Add(PSObject.AsPSObject(o));
                    }
                }
                m_StateInfo = new PipelineStateInfo(PipelineState.Completed, null);
                return result;
            }
            catch (Exception ex)
            {
                m_StateInfo = new PipelineStateInfo(PipelineState.Failed, ex);
                throw;
            }
        }

        public void Dispose()
        {
        }
    }
}
