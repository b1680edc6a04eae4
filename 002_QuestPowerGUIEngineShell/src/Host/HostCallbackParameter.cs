/*
 * Wraps each request from the engine's host as an object handed to the program's callback. Each
 * subclass reports its kind through Type and carries the request's inputs read-only. The prompt
 * kinds also expose a settable Result that the callback fills in before it returns.
 * MonadHostUserInterface reads Result as soon as the callback comes back, so the answer has to be
 * written during the call.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Management.Automation;
using System.Management.Automation.Host;

namespace Quest.PowerGUI.Engine.Shell.Host
{
    /// <summary>
    /// A request of the engine's host to the program: the program answers it in place.
    /// </summary>
    public abstract class HostCallbackParameter
    {
        /// <summary>
        /// Lets a callback tell requests apart without type tests; each subclass returns a fixed
        /// value.
        /// </summary>
        public abstract HostCallbackParameterTypeEnum Type { get; }
    }

    /// <summary>
    /// Text a script writes to the host.
    /// </summary>
    public class HostWriteParameter : HostCallbackParameter
    {
        /// <summary>
        /// Whether the text goes out with or without a line break: MonadHostUserInterface tags
        /// Write calls with Write and WriteLine calls with WriteLine.
        /// </summary>
        private readonly HostWriteTypeEnum m_WriteType;
        private readonly string m_Text;

        public HostWriteParameter(HostWriteTypeEnum writeType, string text)
        {
            m_WriteType = writeType;
            m_Text = text;
        }

        public override HostCallbackParameterTypeEnum Type
        {
            get { return HostCallbackParameterTypeEnum.Write; }
        }

        public HostWriteTypeEnum WriteType
        {
            get { return m_WriteType; }
        }

        public string Text
        {
            get { return m_Text; }
        }
    }

    /// <summary>
    /// Values the engine asks for, one per field; a Result left null cancels the script.
    /// </summary>
    public class HostPromptParameter : HostCallbackParameter
    {
        private readonly string m_Caption;
        private readonly string m_Message;
        private readonly Collection<FieldDescription> m_Descriptions;

        public HostPromptParameter(string caption, string message, Collection<FieldDescription> descriptions)
        {
            m_Caption = caption;
            m_Message = message;
            m_Descriptions = descriptions;
        }

        public override HostCallbackParameterTypeEnum Type
        {
            get { return HostCallbackParameterTypeEnum.Promt; }
        }

        public string Caption { get { return m_Caption; } }

        public string Message { get { return m_Message; } }

        /// <summary>
        /// One FieldDescription per value asked for; ReadLine asks for one field named by the empty
        /// string and reads its answer under that key, so a Result without that key makes the
        /// lookup throw.
        /// </summary>
        public Collection<FieldDescription> Descriptions { get { return m_Descriptions; } }

        /// <summary>
        /// Starts null, and Prompt treats a null after the callback as a cancel and stops the
        /// pipeline.
        /// </summary>
        public Dictionary<string, PSObject> Result { get; set; }
    }

    /// <summary>
    /// A choice the engine asks for; a Result left at -1 cancels the script.
    /// </summary>
    public class HostPromptForChoiceParameter : HostCallbackParameter
    {
        private readonly string m_Caption;
        private readonly string m_Message;
        private readonly Collection<ChoiceDescription> m_Choices;
        private readonly int m_DefaultChoice;

        public HostPromptForChoiceParameter(string caption, string message, Collection<ChoiceDescription> choices, int defaultChoice)
        {
            m_Caption = caption;
            m_Message = message;
            m_Choices = choices;
            m_DefaultChoice = defaultChoice;
            // Starts at -1 so an unanswered request reads as cancelled, since PromptForChoice
            // stops the pipeline for any Result below zero.
            Result = -1;
        }

        public override HostCallbackParameterTypeEnum Type
        {
            get { return HostCallbackParameterTypeEnum.PromtForChoice; }
        }

        public string Caption { get { return m_Caption; } }

        public string Message { get { return m_Message; } }

        public Collection<ChoiceDescription> Choices { get { return m_Choices; } }

        /// <summary>
        /// Not copied into Result, so the callback has to set Result even to accept the default.
        /// </summary>
        public int DefaultChoice { get { return m_DefaultChoice; } }

        public int Result { get; set; }
    }
}
