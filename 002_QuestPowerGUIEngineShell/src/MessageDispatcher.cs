/*
 * Keeps every live dispatcher in one static list. A message sent from one part is posted to the
 * synchronization context of each other registered dispatcher and handed to that dispatcher's
 * receiver there, with the sending part as sender. Creating a dispatcher registers it and Dispose
 * removes it; the send snapshot also locks the shared list.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Quest.PowerGUI
{
    /// <summary>
    /// The message bus between host parts: a message sent through one part's dispatcher reaches
    /// the receivers of all the other parts, each on its own synchronization context.
    /// </summary>
    public class MessageDispatcher : IDisposable
    {
        private static readonly List<MessageDispatcher> s_Dispatchers = new List<MessageDispatcher>();

        private readonly IHostPart m_Current;
        private readonly HostPartEventHandler m_Receiver;
        private readonly SynchronizationContext m_Context;

        public MessageDispatcher(IHostPart current, HostPartEventHandler receiver, SynchronizationContext context)
        {
            m_Current = current;
            m_Receiver = receiver;
            m_Context = context;
            lock (s_Dispatchers)
            {
                s_Dispatchers.Add(this);
            }
        }

        public virtual void SendMessage(HostPartEventArgs arg)
        {
            List<MessageDispatcher> targets;
            lock (s_Dispatchers)
            {
                // Copies the targets under the lock and posts outside it, so the loop runs on a
                // snapshot that registrations made during posting cannot change; the sender itself
                // is left out.
                targets = s_Dispatchers.FindAll(d => d != this);
            }
            foreach (MessageDispatcher d in targets)
            {
                // Post does not wait for the receiver, so sending never blocks on other parts, and
                // every target gets the same HostPartEventArgs instance.
                d.m_Context.Post(d.InternalProcessMessage, new MessageParams(m_Current, arg));
            }
        }

        protected virtual void InternalProcessMessage(object msg)
        {
            MessageParams p = (MessageParams)msg;
            // Runs on this dispatcher's context, and the receiver sees the sending part, not its
            // own, as sender.
            m_Receiver(p.Sender, p.Arg);
        }

        public void Dispose()
        {
            lock (s_Dispatchers)
            {
                s_Dispatchers.Remove(this);
            }
        }

        public class MessageParams
        {
            private readonly IHostPart m_Sender;
            private readonly HostPartEventArgs m_Arg;

            public MessageParams(IHostPart sender, HostPartEventArgs e)
            {
                m_Sender = sender;
                m_Arg = e;
            }

            public IHostPart Sender
            {
                get { return m_Sender; }
            }

            public HostPartEventArgs Arg
            {
                get { return m_Arg; }
            }
        }
    }
}
