/*
 * Tests the shell engine in two ways. Direct Invoke calls through IShellPart return a DataTable.
 * Messages sent over the MessageDispatcher bus are answered with status events. Folder builds a
 * temp directory of three files and one subfolder that most tests list. Listener joins the bus
 * with an InOrder context and queues each event, and Next polls that queue. This lets each test
 * read Started, then Completed, Error or Stopped, in the order they were raised. The last test
 * blocks a script inside the host callback to show that a new message stops the running one.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Threading;
using Quest.PowerGUI.Engine.Shared;
using Quest.PowerGUI.Engine.Shell;
using Quest.PowerGUI.Engine.Shell.Commands;
using Quest.PowerGUI.Engine.Shell.Host;
using Quest.PowerGUI.UI.WinForm;
using Xunit;

namespace Quest.PowerGUI.Tests
{
    public class ShellTests
    {
        /// <summary>
        /// The sizes give sorting by Length a clear order: a2.log is 1 byte, b.txt is 3 and a1.txt
        /// is 5. Three of the entries start with "a", so an 'a*' filter has b.txt to exclude.
        /// </summary>
        private static string Folder()
        {
            string dir = TestSettings.TempDir();
            File.WriteAllText(Path.Combine(dir, "a1.txt"), "12345");
            File.WriteAllText(Path.Combine(dir, "a2.log"), "1");
            File.WriteAllText(Path.Combine(dir, "b.txt"), "123");
            Directory.CreateDirectory(Path.Combine(dir, "a_dir"));
            return dir;
        }

        /// <summary>
        /// Collects one column from every row in row order, so asserts can compare ordered value
        /// lists.
        /// </summary>
        private static List<object> Column(DataTable table, string name)
        {
            List<object> list = new List<object>();
            foreach (DataRow row in table.Rows) list.Add(row[name]);
            return list;
        }

        [Fact]
        public void NodeChainRunsFilteredAndSorted()
        {
            string dir = Folder();
            MonadCommand list = new MonadCommand("get-childitem");
            list.Parameters.Add(new MonadCommandParameter("Path", dir));
            NodeScriptItem files = new NodeScriptItem("files", NodeTypeEnum.Script, list);
            files.Filters = new[] { new MonadFilter("$_.Name", "Like", "'a*'") };
            // This node reads the previous node's output through $input, so the chain works only
            // if BuildScript pipes the first node into the second.
            NodeScriptItem noLogs = new NodeScriptItem("no logs", NodeTypeEnum.Script, new MonadScriptBlock("$input | where { $_.Name -notlike '*.log' }"));
            MonadCommand sort = new MonadCommand("sort-object");
            sort.Parameters.Add(new MonadCommandParameter("Property", "Name"));
            sort.Parameters.Add(new MonadCommandSwitchParameter("Descending", true));

            using (MonadShell shell = TestSettings.Shell(TestSettings.Fresh(), null))
            {
                // Trace: the 'a*' filter keeps a1.txt, a2.log and a_dir, noLogs drops a2.log, and
                // a descending sort by name puts a_dir before a1.txt.
                DataTable table = ((IShellPart)shell).Invoke(ScriptBuilder.BuildScript(new[] { files, noLogs }) + sort);

                Assert.Equal(new object[] { "a_dir", "a1.txt" }, Column(table, "Name"));
                Assert.Contains("FullName", TestSettings.Columns(table));
                // The table also carries the source objects under MonadObjectsKey in row order, so
                // the first one is the folder.
                IList<MonadObject> objects = (IList<MonadObject>)table.ExtendedProperties[MonadShell.MonadObjectsKey];
                Assert.IsType<DirectoryInfo>(objects[0].InternalObject.BaseObject);
                // A value-type property whose value is null reads as its default.
                Assert.Equal(0, MonadObject.AsMonadObject(new KeyValuePair<string, int?>("size", null)).GetProperty<int>("Value"));
            }
        }

        private const string Script = MainForm.ScriptKey;
        private const string Input = MainForm.InputKey;
        private const string Properties = MainForm.PropertiesKey;
        private const string Action = MainForm.ActionKey;
        private const string Sorting = MainForm.SortingKey;
        private const string Formatted = MainForm.FormattedKey;
        /// <summary>
        /// Key in the Started event's Data that holds the script text the shell actually ran.
        /// </summary>
        private const string Executed = "executed_767179cb-437c-4cbb-94a1-9f3cbbcaed03";
        private const string Error = MainForm.ErrorKey;

        /// <summary>
        /// Delivers on the sending thread, so messages arrive in the order they were sent.
        /// </summary>
        private sealed class InOrder : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state)
            {
                // Calling the delegate inline, instead of handing it to another thread, keeps
                // events in the order the dispatcher raises them.
                d(state);
            }
        }

        /// <summary>
        /// A part of its own on the message bus. A stopped worker may report with an interrupt still
        /// pending, so receiving takes no lock or wait on the sending thread.
        /// </summary>
        private sealed class Listener : IDisposable
        {
            public readonly ConcurrentQueue<EnginePartEventArgs> Messages = new ConcurrentQueue<EnginePartEventArgs>();
            public readonly MessageDispatcher Dispatcher;

            public Listener()
            {
                // The handler casts each message to EnginePartEventArgs and queues it, so Next can
                // read it from the test thread.
                Dispatcher = new MessageDispatcher(null, (s, e) => Messages.Enqueue((EnginePartEventArgs)e), new InOrder());
            }

            public EnginePartEventArgs Next()
            {
                EnginePartEventArgs e;
                // Polling against a deadline means a silent shell fails the test after twenty
                // seconds instead of hanging the run.
                DateTime deadline = DateTime.Now.AddSeconds(20);
                while (!Messages.TryDequeue(out e))
                {
                    Assert.True(DateTime.Now < deadline, "no message from the shell");
                    Thread.Sleep(10);
                }
                return e;
            }

            public void Dispose()
            {
                Dispatcher.Dispose();
            }
        }

        [Fact]
        public void MessageRunsScriptAndReportsStartedThenResults()
        {
            string dir = Folder();
            MonadCommand sort = new MonadCommand("sort-object");
            sort.Parameters.Add(new MonadCommandParameter("Property", "Length"));
            using (MonadShell shell = TestSettings.Shell(TestSettings.Fresh(), null))
            using (Listener part = new Listener())
            {
                // The Properties list is expected to appear in the executed script as a
                // select-object step, as the Started event's Data shows.
                part.Dispatcher.SendMessage(new HostPartEventArgs(new Dictionary<string, object>
                {
                    { Script, new MonadScriptBlock("get-childitem " + dir + " | where { $_.Name -like '*.*' }") },
                    { Properties, new List<string> { "Name", "Length" } },
                    { Sorting, sort },
                    { Formatted, true }
                }));

                EnginePartEventArgs started = part.Next();
                Assert.Equal(EngineStatusEnum.Started, started.Status);
                Assert.Contains("select-object -property \"Name\",\"Length\"", (string)started.Data[Executed], StringComparison.OrdinalIgnoreCase);
                EnginePartEventArgs done = part.Next();
                Assert.Equal(EngineStatusEnum.Completed, done.Status);
                DataTable table = (DataTable)done.Data[MonadCommandInvoker.ResultKey];
                Assert.Equal(new List<string> { "Name", "Length" }, TestSettings.Columns(table));
                // Trace: the where drops a_dir because it has no dot, and sorting by Length gives
                // 1, 3 and 5 bytes.
                Assert.Equal(new object[] { "a2.log", "b.txt", "a1.txt" }, Column(table, "Name"));
            }
        }

        [Fact]
        public void ActionRunsOverInputAndFailuresAreReported()
        {
            string dir = Folder();
            using (MonadShell shell = TestSettings.Shell(TestSettings.Fresh(), null))
            using (Listener part = new Listener())
            {
                // Lists the folder directly to get the objects that the message passes as Input.
                DataTable files = ((IShellPart)shell).Invoke(new MonadScriptBlock("get-childitem " + dir));
                IList<MonadObject> input = (IList<MonadObject>)files.ExtendedProperties[MonadShell.MonadObjectsKey];

                part.Dispatcher.SendMessage(new HostPartEventArgs(new Dictionary<string, object>
                {
                    { Script, new MonadScriptBlock("get-childitem " + dir) },
                    { Input, input },
                    { Action, new MonadScriptBlock("param($min = 2) $input | where { $_.Length -gt $min }") }
                }));
                Assert.Equal(EngineStatusEnum.Started, part.Next().Status);
                // With $min defaulting to 2, only files over 2 bytes pass: a1.txt (5 bytes) and
                // b.txt (3 bytes), in listing order.
                Assert.Equal(new object[] { "a1.txt", "b.txt" }, Column((DataTable)part.Next().Data[MonadCommandInvoker.ResultKey], "Name"));

                // The sort runs on the input before the action, whose output holds the names alone.
                MonadCommand bySize = new MonadCommand("sort-object");
                bySize.Parameters.Add(new MonadCommandParameter("Property", "Length"));
                part.Dispatcher.SendMessage(new HostPartEventArgs(new Dictionary<string, object>
                {
                    { Script, new MonadScriptBlock("get-childitem " + dir) },
                    { Input, input },
                    { Sorting, bySize },
                    { Action, new MonadScriptBlock("param($min = 2) $input | where { $_.Length -gt $min } | select-object -property Name") }
                }));
                Assert.Equal(EngineStatusEnum.Started, part.Next().Status);
                // Trace: sorting by Length first puts b.txt (3 bytes) ahead of a1.txt (5 bytes).
                Assert.Equal(new object[] { "b.txt", "a1.txt" }, Column((DataTable)part.Next().Data[MonadCommandInvoker.ResultKey], "Name"));

                // An unknown command still gets a Started event first. The Error event that
                // follows carries the exception under the Error key.
                part.Dispatcher.SendMessage(new HostPartEventArgs(new Dictionary<string, object> { { Script, new MonadScriptBlock("no-such-command") } }));
                Assert.Equal(EngineStatusEnum.Started, part.Next().Status);
                EnginePartEventArgs error = part.Next();
                Assert.Equal(EngineStatusEnum.Error, error.Status);
                Assert.Contains("no-such-command", ((Exception)error.Data[Error]).Message);
            }
        }

        [Fact]
        public void NewMessageStopsTheRunningOne()
        {
            // The callback sets this event once the script reaches the host, so the test sends the
            // next message only while the first one is blocked.
            ManualResetEvent asked = new ManualResetEvent(false);
            // The script waits until it is aborted: it outlasts the interrupt, so the shell's abort,
            // raised in the wait, is what stops it.
            MonadHostCallback callback = p =>
            {
                asked.Set();
                while (true)
                {
                    try
                    {
                        Thread.Sleep(Timeout.Infinite);
                    }
                    catch (ThreadInterruptedException)
                    {
                    }
                }
            };
            using (MonadShell shell = TestSettings.Shell(TestSettings.Fresh(), callback))
            using (Listener part = new Listener())
            {
                part.Dispatcher.SendMessage(new HostPartEventArgs(new Dictionary<string, object> { { Script, new MonadScriptBlock("read-host") } }));
                Assert.Equal(EngineStatusEnum.Started, part.Next().Status);
                Assert.True(asked.WaitOne(20000));

                // This second message arrives while read-host is still stuck in the callback.
                part.Dispatcher.SendMessage(new HostPartEventArgs(new Dictionary<string, object> { { Script, new MonadScriptBlock("'next'") } }));

                // Expected order: Stopped for the blocked script, then Started and Completed for
                // the new one.
                Assert.Equal(EngineStatusEnum.Stopped, part.Next().Status);
                Assert.Equal(EngineStatusEnum.Started, part.Next().Status);
                Assert.Equal(EngineStatusEnum.Completed, part.Next().Status);
            }
        }
    }
}
