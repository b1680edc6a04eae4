/*
 * Gives the scripting engine a host whose user interface turns every write, prompt, choice and
 * secure read into a callback parameter. It invokes the program's callback directly and waits for
 * it to return. A prompt, choice or secure read left unanswered then throws
 * PipelineStoppedException, which ends the running pipeline. MonadCommandInvoker.Invoke turns that
 * exception into an EngineExecutionException with the Stopped status.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Management.Automation;
using System.Management.Automation.Host;
using System.Security;

namespace Quest.PowerGUI.Engine.Shell.Host
{
    /// <summary>
    /// The engine's host: its user interface hands every request to the program's callback.
    /// </summary>
    public class MonadHost : PSHost
    {
        private readonly PSHostUserInterface m_UI;

        public MonadHost(MonadHostCallback callback)
        {
            // The callback is held only by the interface object, which the engine reaches through
            // UI.
            m_UI = new Internal.MonadHostUserInterface(callback);
        }

        public override string Name
        {
            get { return "PowerGUI"; }
        }

        public override Version Version
        {
            get { return SettingsManager.CurrentVersion; }
        }

        public override PSHostUserInterface UI
        {
            get { return m_UI; }
        }
    }
}

namespace Quest.PowerGUI.Engine.Shell.Internal
{
    using Quest.PowerGUI.Engine.Shell.Host;

    /// <summary>
    /// Writes, prompts, choices and secure reads as callback parameters; an unanswered one stops
    /// the pipeline.
    /// </summary>
    internal sealed class MonadHostUserInterface : PSHostUserInterface
    {
        private readonly MonadHostCallback m_Callback;

        public MonadHostUserInterface(MonadHostCallback callback)
        {
            m_Callback = callback;
        }

        public override string ReadLine()
        {
            Collection<FieldDescription> fields = new Collection<FieldDescription>();
            fields.Add(new FieldDescription(string.Empty));
            // Routes through Prompt with a single field named by the empty string and returns that
            // entry as text. A cancelled prompt throws before the lookup, and a Result that lacks
            // the empty key makes the indexer throw KeyNotFoundException.
            return Prompt(null, null, fields)[string.Empty].ToString();
        }

        public override SecureString ReadLineAsSecureString()
        {
            HostReadAsSecureStringParameter p = new HostReadAsSecureStringParameter();
            m_Callback(p);
            // A null Data after the callback means the request went unanswered, so the pipeline is
            // stopped rather than null being returned to the script.
            if (p.Data == null)
            {
                throw new PipelineStoppedException();
            }
            return p.Data;
        }

        public override void Write(string value)
        {
            // Write and WriteLine differ only in the write type they tag the text with; the
            // callback decides how to render the line break.
            m_Callback(new HostWriteParameter(HostWriteTypeEnum.Write, value));
        }

        public override void WriteLine(string value)
        {
            m_Callback(new HostWriteParameter(HostWriteTypeEnum.WriteLine, value));
        }

        public override Dictionary<string, PSObject> Prompt(string caption, string message, Collection<FieldDescription> descriptions)
        {
            HostPromptParameter p = new HostPromptParameter(caption, message, descriptions);
            m_Callback(p);
            // A callback that leaves Result null cancels, and the exception stops the script
            // instead of handing it an empty answer.
            if (p.Result == null)
            {
                throw new PipelineStoppedException();
            }
            return p.Result;
        }

        public override int PromptForChoice(string caption, string message, Collection<ChoiceDescription> choices, int defaultChoice)
        {
            HostPromptForChoiceParameter p = new HostPromptForChoiceParameter(caption, message, choices, defaultChoice);
            m_Callback(p);
            // Any negative answer, including the -1 the parameter starts with, counts as a cancel.
            if (p.Result < 0)
            {
                throw new PipelineStoppedException();
            }
            return p.Result;
        }
    }
}
