using System;
using System.Collections.Generic;
using System.Data;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using Quest.PowerGUI.Engine.Shared;

namespace Quest.PowerGUI.Engine.Shell.Commands
{
    /// <summary>
    /// Runs scripts on the shell's runspace and turns their results into tables.
    /// </summary>
    public class MonadCommandInvoker : IDisposable
    {
        /// <summary>
        /// The key of the result table in a Completed message.
        /// </summary>
        public static readonly string ResultKey = "result_3f6d2b8e-5a41-4c7e-9d12-8b0e4a6c1f95";

        private Runspace m_Runspace;
        private MessageDispatcher m_Dispatcher;

        public MonadCommandInvoker(Runspace runspace, MonadOutputFormat format, MessageDispatcher dispatcher)
        {
            m_Runspace = runspace;
            m_Dispatcher = dispatcher;
        }

        /// <summary>
        /// Runs the script with the input objects as its pipeline input. A stopped pipeline (a
        /// cancelled prompt) fails with the Stopped status.
        /// </summary>
        public IList<MonadObject> Invoke(MonadScriptBlock sb, ICollection<MonadObject> input, bool addToHistory, bool useDefaultRunspace)
        {
            Runspace runspace = useDefaultRunspace ? Runspace.DefaultRunspace : m_Runspace;
            using (Pipeline pipeline = runspace.CreatePipeline(sb.ToString()))
            {
                if (input != null)
                {
                    foreach (MonadObject obj in input)
                    {
                        pipeline.Input.Write(obj.InternalObject);
                    }
                }
                List<MonadObject> result = new List<MonadObject>();
                try
                {
                    foreach (PSObject ps in pipeline.Invoke())
                    {
                        result.Add(new MonadObject(ps));
                    }
                }
                catch (PipelineStoppedException ex)
                {
                    throw new EngineExecutionException(EngineStatusEnum.Stopped, ex.Message, ex);
                }
                return result;
            }
        }

        /// <summary>
        /// Runs the script, then sends Completed with the result table under ResultKey.
        /// </summary>
        public void InvokeAsync(MonadScriptBlock sb, ICollection<MonadObject> input, bool addToHistory, IDictionary<string, object> data)
        {
            EnginePartEventArgs done = new EnginePartEventArgs(EngineStatusEnum.Completed, data);
            done.Data[ResultKey] = CreateTable(Invoke(sb, input, addToHistory, false));
            m_Dispatcher.SendMessage(done);
        }

        /// <summary>
        /// A column per property of the objects (text, numbers and enum values fill the empty column); the
        /// objects themselves go into the extended properties.
        /// </summary>
        public DataTable CreateTable(IList<MonadObject> objects)
        {
            DataTable table = new DataTable();
            table.ExtendedProperties[MonadShell.MonadObjectsKey] = objects;
            foreach (MonadObject obj in objects)
            {
                DataRow row = table.NewRow();
                object value = obj.InternalObject.BaseObject;
                if (value is string || value is Enum || value.GetType().IsPrimitive)
                {
                    AddColumn(table, MonadShell.EmptyColumnName);
                    row[MonadShell.EmptyColumnName] = value;
                }
                else
                {
                    foreach (string name in obj.PropertyNames)
                    {
                        AddColumn(table, name);
                        row[name] = obj.GetProperty<object>(name) ?? DBNull.Value;
                    }
                }
                table.Rows.Add(row);
            }
            return table;
        }

        private static void AddColumn(DataTable table, string name)
        {
            if (!table.Columns.Contains(name))
            {
                table.Columns.Add(name, typeof(object));
            }
        }

        public void Dispose()
        {
            m_Runspace = null;
            m_Dispatcher = null;
        }
    }
}
