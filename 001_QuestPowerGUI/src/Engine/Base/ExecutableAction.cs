/*
 * Pairs a caption with an EventHandler, its sender and its event args, so that a command can be
 * run later through DoAction, which calls the handler with the stored sender and args. Each action
 * belongs to a group container and can be flagged as the default. Equality compares only Sender,
 * so two actions on the same object count as equal even if their captions or handlers differ.
 */
using System;
using Quest.PowerGUI.Engine.Shared;

namespace Quest.PowerGUI.Engine.Base
{
    /// <summary>
    /// Contains information on a command executed against a certain object.
    /// </summary>
    public class ExecutableAction
    {
        private string m_Caption;
        private EventHandler m_Delegate;
        private object m_Sender;
        private EventArgs m_EventArgs;
        private bool m_IsDefault;
        private IContainer m_Group;
               
        /// <summary>
        /// Caption, delegate, sender and group are required; the event args may be null and are
        /// passed to the handler as given.
        /// </summary>
        public ExecutableAction(string caption, EventHandler del, object sender, EventArgs ea, IContainer group)
        {
            if (String.IsNullOrEmpty(caption) || del == null || sender == null || group == null)
            {
                throw new ArgumentNullException();
            }

            m_Caption = caption;
            m_Delegate = del;
            m_EventArgs = ea;
            m_Sender = sender;
            m_Group = group;
        }

        #region Overrides Object's

        /// <summary>
        /// The operands are cast to Object so that the null tests do not call this operator again.
        /// </summary>
        public static bool operator ==(ExecutableAction ea1, ExecutableAction ea2)
        {
            if ((Object)ea1 == null && (Object)ea2 == null)
            {
                return true;
            }

            if ((Object)ea1 == null || (Object)ea2 == null)
            {
                return false;
            }

            return ea1.Equals(ea2);
        }

        public static bool operator !=(ExecutableAction ea1, ExecutableAction ea2)
        {
            return !(ea1 == ea2);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            // The argument is cast directly, so passing an object that is not an ExecutableAction
            // throws InvalidCastException.
            return this.Sender.Equals(((ExecutableAction)obj).Sender);
        }

        #endregion

        /// <summary>
        /// Caption of the associated action.
        /// </summary>
        public string Caption
        {
            get
            {
                return m_Caption;
            }
        }

        /// <summary>
        /// Executes the associated action.
        /// </summary>
        public void DoAction()
        {                    
            if (m_Delegate != null)
            {
                m_Delegate(m_Sender, m_EventArgs);                
            }
        }

        /// <summary>
        /// When set to true, the action becomes the default action for the object in the object collection.
        /// </summary>
        public bool IsDefault
        {
            get
            {
                return m_IsDefault;
            }
            set
            {
                m_IsDefault = value;
            }
        }

        public IContainer Group
        {
            get
            {
                return m_Group;
            }
        }

        internal object Sender
        {
            get
            {
                return m_Sender;
            }
        }
    }
}
