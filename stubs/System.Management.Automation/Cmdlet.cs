/*
 * Imitates the PowerShell command model. Attributes declare a command and its parameters. The
 * Cmdlet base runs its steps and writes results through a Context and an Output list that the
 * engine sets. The info objects built from those attributes are what get-command and get-help
 * read.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Management.Automation.Host;
using System.Reflection;

namespace System.Management.Automation
{
    public enum ActionPreference
    {
        SilentlyContinue,
        Stop,
        Continue,
        Inquire
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CmdletAttribute : Attribute
    {
        private readonly string m_Verb;
        private readonly string m_Noun;

        public CmdletAttribute(string verbName, string nounName)
        {
            m_Verb = verbName;
            m_Noun = nounName;
        }

        public string VerbName { get { return m_Verb; } }

        public string NounName { get { return m_Noun; } }

        public bool SupportsShouldProcess { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ParameterAttribute : Attribute
    {
        public ParameterAttribute()
        {
            Position = int.MinValue;
        }

        public int Position { get; set; }

        public bool Mandatory { get; set; }

        public bool ValueFromPipeline { get; set; }

        public bool ValueFromPipelineByPropertyName { get; set; }

        public string HelpMessage { get; set; }
    }

    public struct SwitchParameter
    {
        private readonly bool m_IsPresent;

        public SwitchParameter(bool isPresent)
        {
            m_IsPresent = isPresent;
        }

        public bool IsPresent { get { return m_IsPresent; } }

        public static implicit operator bool(SwitchParameter s)
        {
            return s.m_IsPresent;
        }

        public override string ToString()
        {
            return m_IsPresent.ToString();
        }
    }

    /// <summary>
    /// A command: its parameters are the properties marked with ParameterAttribute, bound before
    /// BeginProcessing and, for pipeline parameters, before each ProcessRecord.
    /// </summary>
    public abstract class Cmdlet
    {
        internal ExecutionContext Context;
        internal Scope Scope;
        internal List<object> Output;

        /// <summary>
        /// ErrorAction and Confirm are ordinary parameter properties here, declared on every
        /// command.
        /// </summary>
        [Parameter(HelpMessage = "What to do when the command fails: SilentlyContinue drops the error.")]
        public ActionPreference ErrorAction { get; set; } = ActionPreference.Continue;

        [Parameter(HelpMessage = "Asks before the command changes anything.")]
        public SwitchParameter Confirm { get; set; }

        public PSHost Host
        {
            get { return Context.Host; }
        }

        protected virtual void BeginProcessing()
        {
        }

        protected virtual void ProcessRecord()
        {
        }

        protected virtual void EndProcessing()
        {
        }

        internal void DoBegin() { BeginProcessing(); }

        internal void DoProcess() { ProcessRecord(); }

        internal void DoEnd() { EndProcessing(); }

        public void WriteObject(object sendToPipeline)
        {
            Output.Add(sendToPipeline);
        }

        public void WriteObject(object sendToPipeline, bool enumerateCollection)
        {
            if (enumerateCollection)
            {
                Output.AddRange(LanguagePrimitives.Enumerate(sendToPipeline));
            }
            else
            {
                Output.Add(sendToPipeline);
            }
        }

        /// <summary>
        /// Drops the error when ErrorAction is SilentlyContinue; otherwise the command fails.
        /// </summary>
        internal void WriteError(Exception error)
        {
            // Only SilentlyContinue lets the command go on; any other value ends it. PowerShell's
            // WriteError takes an ErrorRecord. Under Continue it writes the error and goes on, and
            // only Stop ends the command.
            if (ErrorAction != ActionPreference.SilentlyContinue)
            {
                throw error;
            }
        }

        /// <summary>
        /// With -Confirm, asks the host whether to go on.
        /// </summary>
        public bool ShouldProcess(string target)
        {
            if (!Confirm)
            {
                return true;
            }
            if (Host == null)
            {
                throw new ParameterBindingException("The command cannot confirm: the engine has no host.");
            }
            // Only Yes and No are offered, and there is no -WhatIf. PowerShell's confirmation
            // prompt also offers Yes to All, No to All and Suspend, and ShouldProcess returns
            // false under -WhatIf.
            Collection<ChoiceDescription> choices = new Collection<ChoiceDescription>();
            choices.Add(new ChoiceDescription("&Yes"));
            choices.Add(new ChoiceDescription("&No"));
            string message = string.Format("Performing operation \"{0}\" on Target \"{1}\".", CmdletInfo.NameOf(GetType()), target);
            return Host.UI.PromptForChoice("Confirm", message, choices, 0) == 0;
        }
    }

    public class CommandParameterInfo
    {
        internal readonly PropertyInfo Property;
        internal readonly ParameterAttribute Attribute;

        internal CommandParameterInfo(PropertyInfo property, ParameterAttribute attribute)
        {
            Property = property;
            Attribute = attribute;
        }

        public string Name { get { return Property.Name; } }

        public int Position { get { return Attribute.Position; } }

        public bool IsMandatory { get { return Attribute.Mandatory; } }

        public bool ValueFromPipeline { get { return Attribute.ValueFromPipeline; } }

        public bool ValueFromPipelineByPropertyName { get { return Attribute.ValueFromPipelineByPropertyName; } }

        public string HelpMessage { get { return Attribute.HelpMessage; } }

        public Type ParameterType { get { return Property.PropertyType; } }
    }

    public class CommandParameterSetInfo
    {
        private readonly ReadOnlyCollection<CommandParameterInfo> m_Parameters;

        internal CommandParameterSetInfo(IList<CommandParameterInfo> parameters)
        {
            m_Parameters = new ReadOnlyCollection<CommandParameterInfo>(parameters);
        }

        public string Name { get { return "__AllParameterSets"; } }

        public ReadOnlyCollection<CommandParameterInfo> Parameters { get { return m_Parameters; } }
    }

    /// <summary>
    /// A command class of a snap-in, as get-command lists it.
    /// </summary>
    public class CmdletInfo
    {
        private readonly Type m_Type;
        private readonly PSSnapInInfo m_SnapIn;
        private readonly ReadOnlyCollection<CommandParameterSetInfo> m_Sets;

        internal CmdletInfo(Type type, PSSnapInInfo snapin)
        {
            m_Type = type;
            m_SnapIn = snapin;
            List<CommandParameterInfo> parameters = new List<CommandParameterInfo>();
            foreach (PropertyInfo p in type.GetProperties())
            {
                ParameterAttribute a = (ParameterAttribute)Attribute.GetCustomAttribute(p, typeof(ParameterAttribute));
                if (a != null)
                {
                    parameters.Add(new CommandParameterInfo(p, a));
                }
            }
            // Declared parameters first, the common ones of Cmdlet last.
            parameters.Sort((x, y) => (x.Property.DeclaringType == typeof(Cmdlet)).CompareTo(y.Property.DeclaringType == typeof(Cmdlet)));
            // Each command gets exactly one set, named __AllParameterSets, that holds every
            // parameter. PowerShell makes one set for each ParameterSetName its parameters
            // declare.
            m_Sets = new ReadOnlyCollection<CommandParameterSetInfo>(new[] { new CommandParameterSetInfo(parameters) });
        }

        internal static string NameOf(Type type)
        {
            CmdletAttribute a = (CmdletAttribute)Attribute.GetCustomAttribute(type, typeof(CmdletAttribute));
            return a.VerbName + "-" + a.NounName;
        }

        public string Name { get { return NameOf(m_Type); } }

        public string Verb { get { return Name.Split('-')[0]; } }

        public string Noun { get { return Name.Substring(Verb.Length + 1); } }

        public PSSnapInInfo PSSnapIn { get { return m_SnapIn; } }

        public Type ImplementingType { get { return m_Type; } }

        public ReadOnlyCollection<CommandParameterSetInfo> ParameterSets { get { return m_Sets; } }

        public override string ToString()
        {
            return Name;
        }
    }

    public class AliasInfo
    {
        private readonly string m_Name;
        private readonly string m_Definition;

        internal AliasInfo(string name, string definition)
        {
            m_Name = name;
            m_Definition = definition;
        }

        public string Name { get { return m_Name; } }

        public string Definition { get { return m_Definition; } }
    }

    /// <summary>
    /// A snap-in: the default ones of the engine, or one registered in the registry.
    /// </summary>
    public class PSSnapInInfo
    {
        private readonly string m_Name;
        private readonly bool m_IsDefault;

        internal PSSnapInInfo(string name, bool isDefault)
        {
            m_Name = name;
            m_IsDefault = isDefault;
            Formats = new Collection<string>();
            Types = new Collection<string>();
            PSVersion = new Version(1, 0);
            Version = new Version(1, 0);
        }

        public string Name { get { return m_Name; } }

        public bool IsDefault { get { return m_IsDefault; } }

        public string ApplicationBase { get; internal set; }

        public string AssemblyName { get; internal set; }

        public string ModuleName { get; internal set; }

        public string Description { get; internal set; }

        public string Vendor { get; internal set; }

        public Version Version { get; internal set; }

        public Version PSVersion { get; internal set; }

        public Collection<string> Formats { get; private set; }

        public Collection<string> Types { get; private set; }

        public bool LogPipelineExecutionDetails { get; set; }

        public override string ToString()
        {
            return m_Name;
        }
    }

    /// <summary>
    /// A script block: its parameters and statements, run in a scope of its own.
    /// </summary>
    public class ScriptBlock
    {
        internal readonly string Text;
        internal readonly List<ParamDecl> Params;
        internal readonly List<Statement> Body;

        internal ScriptBlock(string text, List<ParamDecl> parameters, List<Statement> body)
        {
            Text = text;
            Params = parameters;
            Body = body;
        }

        public override string ToString()
        {
            return Text;
        }
    }
}

namespace Microsoft.PowerShell
{
    public enum ExecutionPolicy
    {
        Unrestricted = 0,
        RemoteSigned = 1,
        AllSigned = 2,
        Restricted = 3,
        Default = 3
    }
}
