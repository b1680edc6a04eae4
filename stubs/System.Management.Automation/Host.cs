/*
 * Declares the host types through which commands reach the user. A host here overrides only a
 * name, a version and a UI, unlike PowerShell's PSHost, which also requires members such as
 * InstanceId and CurrentCulture.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Security;

namespace System.Management.Automation.Host
{
    /// <summary>
    /// The program hosting the engine: commands reach the user through its UI.
    /// </summary>
    public abstract class PSHost
    {
        public abstract string Name { get; }

        public abstract Version Version { get; }

        public abstract PSHostUserInterface UI { get; }
    }

    public abstract class PSHostUserInterface
    {
        public abstract string ReadLine();

        public abstract SecureString ReadLineAsSecureString();

        public abstract void Write(string value);

        public abstract void WriteLine(string value);

        public abstract Dictionary<string, PSObject> Prompt(string caption, string message, Collection<FieldDescription> descriptions);

        public abstract int PromptForChoice(string caption, string message, Collection<ChoiceDescription> choices, int defaultChoice);
    }

    public class FieldDescription
    {
        private readonly string m_Name;

        public FieldDescription(string name)
        {
            m_Name = name;
            Label = name;
        }

        public string Name { get { return m_Name; } }

        public string Label { get; set; }

        public string HelpMessage { get; set; }

        public string ParameterTypeName { get; private set; }

        public string ParameterTypeFullName { get; private set; }

        public void SetParameterType(Type parameterType)
        {
            ParameterTypeName = parameterType.Name;
            ParameterTypeFullName = parameterType.FullName;
        }
    }

    public class ChoiceDescription
    {
        private readonly string m_Label;

        public ChoiceDescription(string label)
        {
            m_Label = label;
        }

        public string Label { get { return m_Label; } }

        public string HelpMessage { get; set; }
    }
}
