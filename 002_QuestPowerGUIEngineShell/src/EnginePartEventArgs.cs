using System;
using System.Collections.Generic;

namespace Quest.PowerGUI.Engine.Shell
{
    /// <summary>
    /// A message of the engine: the status of a run, with a copy of the request's values.
    /// </summary>
    public class EnginePartEventArgs : HostPartEventArgs
    {
        public static new readonly EnginePartEventArgs Empty = new EnginePartEventArgs(EngineStatusEnum.NotDefined, null);

        private readonly EngineStatusEnum m_Status;

        public EnginePartEventArgs(EngineStatusEnum status, IDictionary<string, object> data)
            : base(data == null ? new Dictionary<string, object>() : new Dictionary<string, object>(data))
        {
            m_Status = status;
        }

        public EngineStatusEnum Status
        {
            get { return m_Status; }
        }
    }

    /// <summary>
    /// A failure of the engine that carries the status to report.
    /// </summary>
    public class EngineExecutionException : Exception
    {
        private readonly EngineStatusEnum m_Status;

        public EngineExecutionException(EngineStatusEnum status, string message, Exception inner)
            : base(message, inner)
        {
            m_Status = status;
        }

        public EngineStatusEnum EngineStatus
        {
            get { return m_Status; }
        }
    }

    /// <summary>
    /// The kind of a navigation node, stored before an optional "@" in its type.
    /// </summary>
    public enum NodeTypeEnum
    {
        Null,
        Folder,
        Script
    }
}
