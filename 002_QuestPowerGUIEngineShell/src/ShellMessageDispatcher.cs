/*
 * Shell message dispatcher that calls MonadShell.CreateDefaultRunspace(false) before both sending
 * and processing a message, then hands off to the base MessageDispatcher.
 */
using System.Threading;

namespace Quest.PowerGUI.Engine.Shell
{
    using Quest.PowerGUI;

    public class ShellMessageDispatcher: MessageDispatcher
    {
        public ShellMessageDispatcher(IHostPart current, HostPartEventHandler reciever, SynchronizationContext context) : base (current, reciever, context) {}

        public override void SendMessage(HostPartEventArgs arg)
        {
            MonadShell.CreateDefaultRunspace(false);
            base.SendMessage(arg);
        }

        protected override void InternalProcessMessage(object msg)
        {
            MonadShell.CreateDefaultRunspace(false);
            base.InternalProcessMessage(msg);
        }
    }
}
