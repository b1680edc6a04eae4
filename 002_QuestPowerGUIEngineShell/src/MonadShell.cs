/*
 * Wraps a PowerShell runspace for the host application. The constructor makes sure the calling
 * thread has an open default runspace, then opens a second runspace bound to a MonadHost and
 * connects it to a message dispatcher and a MonadCommandInvoker. Each message sent to the
 * dispatcher reaches ProcessMessage, which stops any live worker thread and starts a new one. That
 * worker reads keyed entries from the event data, builds a pipeline string, reports Started and
 * hands the script to the invoker to run asynchronously. IHostPart.Initialize must run before
 * anything that logs, because it stores the settings; Shutdown saves the non-default snap-ins and
 * disposes the shell.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections.ObjectModel;
using System.IO;
using System.Runtime.Remoting.Messaging;
using System.Data;
using System.Threading;
using System.Management.Automation;

using Microsoft.Win32;
using System.Management.Automation.Runspaces;
using Quest.PowerGUI.Engine.Shared;
using Quest.PowerGUI.Engine.Shell.Commands;

using Quest.PowerGUI.Engine.Shell.Host;
using Quest.PowerGUI.Engine.Shell.Internal;

using Quest.PowerGUI;
using System.Security.Principal;

namespace Quest.PowerGUI.Engine.Shell
{
    /// <summary>
    /// Is wrapper over default MONAD shell.
    /// </summary>
    public sealed class MonadShell : IShellPart, IHostPart, IDisposable, IContainer, IItem
    {
        #region Fields
        /// <summary>
        /// Default shell ID.
        /// </summary>
        public const string SHELLID = "Microsoft.PowerShell";
        /// <summary>
        /// Registry subkey under HKLM whose ApplicationBase value GetProfilePath uses as the
        /// directory of the all-users profile.
        /// </summary>
        private const string APPLICATIONBASE = @"Software\Microsoft\PowerShell\1\PowerShellEngine";
        /// <summary>
        /// Folder name appended to the user's Personal (Documents) folder to form the per-user
        /// profile directory.
        /// </summary>
        private const string PRODUCTNAMEFORDIRECTORY = "WindowsPowerShell";
        /// <summary>
        /// Specifies a key for <see cref="TableInfo.Data"/>
        /// to store the collection of <see cref="MonadObject"/>. 
        /// </summary>
        public static readonly string MonadObjectsKey = "MonadObjects";
        /// <summary>
        /// Specifies a key for <see cref="TableInfo.Data"/>
        /// to specify whethet new column should be considered
        /// is default column. 
        /// </summary>
        public static readonly string ColumnDefaultKey = "IsDefaultColumn";
        /// <summary>
        /// Specifies a name for empty column.
        /// </summary>
        public static readonly string EmptyColumnName = "PowerGUIEmptyColumn";
        /// <summary>
        /// m_SyncObj guards starting and stopping the worker thread. m_SyncShell guards use of the
        /// runspace by the worker and by the snap-in methods. GetPSSnapin takes m_SyncObj first and
        /// then m_SyncShell.
        /// </summary>
        private object m_SyncObj, m_SyncShell;
        /// <summary>
        /// Runspace bound to the MonadHost; it is separate from the thread's default runspace
        /// created by CreateDefaultRunspace.
        /// </summary>
        private Runspace m_Runspace;
        private MonadCommandInvoker m_CommandInvoker;
        private ShellMessageDispatcher m_Dispatcher;
        private SettingsManager m_Settings;
        /// <summary>
        /// Background thread started by the most recent ProcessMessage call; each new message
        /// replaces it.
        /// </summary>
        private Thread m_Worker;
        /// <summary>
        /// Backing string for IItem.Value; Initialize loads it from settings and Shutdown stores it
        /// back.
        /// </summary>
        private string m_Value;
        #endregion
        #region Methods (public)
        /// <summary>
        /// Creates default runspace for current thread.
        /// </summary>
        public static void CreateDefaultRunspace(bool noThrow)
        {
            // When noThrow is true every failure is swallowed, so the thread may be left without
            // an open default runspace.
            try
            {
                var r = Runspace.DefaultRunspace;
                // An existing default runspace is kept only if it is Opened; a missing, closed or
                // broken one is replaced by a new one.
                if (r == null || r.RunspaceStateInfo.State != RunspaceState.Opened)
                {
                    r = RunspaceFactory.CreateRunspace();
                    // Runspace.DefaultRunspace is per thread, so this affects only the calling
                    // thread.
                    Runspace.DefaultRunspace = r;
                    r.Open();
                }
            }
            catch { if (!noThrow) throw; }            
        }
        /// <summary>
        /// Creates an instance of MonadShell object.
        /// </summary>
        /// <param name="callback">specifies callback 
        /// for MONAD Host UI.</param>
        public MonadShell(MonadHostCallback callback)
        {
            // Passing false lets a failure to open the default runspace escape, so construction
            // fails.
            CreateDefaultRunspace(false);
            m_SyncObj = new object();
            m_SyncShell = new object();
            // The MonadHost receives the callback, so host UI requests from scripts in this
            // runspace go to the callback.
            m_Runspace = RunspaceFactory.CreateRunspace(new MonadHost(callback));
            m_Runspace.Open();
            // The dispatcher routes incoming messages to ProcessMessage. ShellSyncContext is the
            // synchronization context it uses.
            m_Dispatcher = new ShellMessageDispatcher(this, ProcessMessage, new ShellSyncContext());
            // The invoker shares this runspace and dispatcher, so asynchronous results are
            // reported through the same dispatcher that receives the requests.
            m_CommandInvoker = new MonadCommandInvoker(m_Runspace, MonadOutputFormat.Table, m_Dispatcher);
        }
        /// <summary>
        /// Destroys object instance.
        /// </summary>
        ~MonadShell() { Dispose(false); }
        /// <summary>
        /// Releases managed resources.
        /// </summary>
        public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }
        #endregion
        #region Methods (private)
        /// <summary>
        /// Resources are released only on the explicit Dispose path; the finalizer passes false and
        /// releases nothing. The invoker, which uses the dispatcher and the runspace, goes first.
        /// Setting each field to null makes a second call a no-op.
        /// </summary>
        private void Dispose(bool disposed)
        {
            if (disposed)
            {
                if (m_CommandInvoker != null)
                {
                    m_CommandInvoker.Dispose();
                    m_CommandInvoker = null;
                }
                if (m_Dispatcher != null)
                {
                    m_Dispatcher.Dispose();
                    m_Dispatcher = null;
                }
                if (m_Runspace != null)
                {
                    m_Runspace.Dispose();
                    m_Runspace = null;
                }
            }
        }
        /// <summary>
        /// Concatenates four profiles in this order: all-users general, all-users shell-specific,
        /// current-user general, current-user shell-specific. They run as one script, so later
        /// profiles can override earlier ones. Missing files add nothing, and any exception is
        /// ignored, so a broken profile does not stop initialization.
        /// </summary>
        private void InitializeProfiles(Runspace rs)
        {
            try
            {
                string script = GetProfile(null, false) + GetProfile(SHELLID, false)
                    + GetProfile(null, true) + GetProfile(SHELLID, true);
                // The profiles run in the given runspace, not in the thread's default runspace.
                using(Pipeline p = rs.CreatePipeline(script))
                {
                    p.Invoke();
                }
            }
            catch { }
        }

        /// <summary>
        /// Gets path to the profile with specified parameters.
        /// </summary>
        /// <param name="shellId">identifies the shell (can be null).</param>
        /// <param name="forCurrentUser">specifies whether we should get a path for current user.</param>
        /// <returns>A path to the profile</returns>
        public static string GetProfilePath(string shellId, bool forCurrentUser)
        {
            string path = null;
            // With a shell ID the name gets a prefix; for SHELLID it becomes
            // "Microsoft.PowerShell_profile.ps1".
            string filename = "profile.ps1";
            try
            {
                if (forCurrentUser)
                {
                    // The directory becomes "<Documents>\WindowsPowerShell".
                    path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                    path = string.Format(@"{0}\{1}", path, PRODUCTNAMEFORDIRECTORY);
                }
                else
                {
                    using (RegistryKey rk = Registry.LocalMachine.OpenSubKey(APPLICATIONBASE))
                    {
                        path = rk != null ? rk.GetValue("ApplicationBase") as string : null;
                    }
                    // A missing key or value yields an empty string. File.Exists then fails in
                    // GetProfile, so that profile contributes nothing.
                    if (string.IsNullOrEmpty(path))
                        return string.Empty;
                }
            }
            finally
            {
                // This runs on the early return too, but it changes only filename, which is used
                // only in the path built below.
                if (!string.IsNullOrEmpty(shellId))
                {
                    filename = shellId + "_" + filename;
                }
            }
            // For example, all users with a null shellId give "<ApplicationBase>\profile.ps1".
            return string.Format(@"{0}\{1}", path, filename);
        }
        /// <summary>
        /// Sets shell profile.
        /// </summary>
        /// <param name="filepath">specifies where the profile should be written.</param>
        /// <param name="profile">is profile's content. </param>
        public static void SetProfile(string filepath, string profile)
        {
            // A null or empty path writes nothing and throws nothing.
            if (!string.IsNullOrEmpty(filepath))
            {
                // Creates any missing parent directories; ones that already exist are left as they
                // are.
                Directory.CreateDirectory(Path.GetDirectoryName(filepath));
                
                // The write runs under the impersonated identity of the current Windows user;
                // disposing the context reverts it.
                using (WindowsImpersonationContext impersonator = WindowsIdentity.GetCurrent().Impersonate())
                {
                    // The false argument means an existing profile is overwritten, not appended
                    // to.
                    using (StreamWriter sw = new StreamWriter(filepath, false))
                    {
                        sw.Write(profile);
                    }
                }
            }
        }
        /// <summary>
        /// Gets profile.
        /// </summary>
        /// <param name="shellId">identifies the shell (can be null).</param>
        /// <param name="forCurrentUser">specifies whether we should get a profile for current user.</param>
        /// <returns>A profile's content.</returns>
        public static string GetProfile(string shellId, bool forCurrentUser)
        {
            // Stays empty when the file does not exist, so callers can always concatenate the
            // result.
            string profile = string.Empty;
            string filepath = GetProfilePath(shellId, forCurrentUser);
            if (File.Exists(filepath))
            {
                using (StreamReader sr = new StreamReader(filepath))
                {
                    profile = sr.ReadToEnd();
                    // The trailing newline keeps profiles from running together when
                    // InitializeProfiles concatenates them.
                    profile += Environment.NewLine;
                }
                // Only for the current user's shell-specific profile, a line `$profile = "<path>"`
                // is appended, so $profile points to that file after the profiles run. This
                // profile comes last in InitializeProfiles, so the missing newline after that line
                // does no harm there.
                if (forCurrentUser && !string.IsNullOrEmpty(shellId))
                {
                    string search = string.Format("$profile = \"{0}\"", filepath);
                    // This is an exact text search, so an assignment written with different
                    // spacing or quoting still gets the line appended.
                    if (profile.IndexOf(search) == -1)
                    {
                        profile += search;
                    }
                }
            }
            return profile;
        }
        /// <summary>
        /// Serializes the collection of strings into string.
        /// </summary>
        /// <param name="coll">specifies a collection of strings.</param>
        /// <returns>A string where the elements of the collection are
        /// divided by comma.</returns>
        public static string GetPropertiesAsString(ICollection<string> coll)
        {
            // For example, {"Name","Id"} becomes "Name","Id" with each value quoted. A null or
            // empty collection gives an empty string.
            StringBuilder sb = new StringBuilder();
            if (coll != null && coll.Count > 0)
            {
                foreach (string value in coll)
                {
                    sb.AppendFormat("\"{0}\",", value);
                }
                // Removes the comma left after the last value.
                if (sb.Length > 0) sb.Remove(sb.Length - 1, 1);
            }
            return sb.ToString();
        }
        #endregion
        #region Inner properties
        private Runspace Runspace
        {
            get { return m_Runspace; }
        }
        private MonadCommandInvoker Invoker
        {
            get { return m_CommandInvoker; }
        }
        private SettingsManager Settings
        {
            get { return m_Settings; }
        }
        #endregion
        #region Async operations
        /// <summary>
        /// Processes messages.
        /// </summary>
        /// <param name="sender">specifies a sender.</param>
        /// <param name="e">specifies 'execute script' event.</param>
        private void ProcessMessage(IHostPart sender, HostPartEventArgs e)
        {
            // Settings must already be set by Initialize. A live worker is interrupted and aborted
            // before the new one starts, so only the latest message runs. The lock makes this
            // switch atomic with GetPSSnapin.
            lock (m_SyncObj) using (Settings.Logger.LogScope())
            {
                if (m_Worker != null && m_Worker.IsAlive)
                {
                    m_Worker.Interrupt();
                    m_Worker.Abort();
                    m_Worker = null;
                }
                // As a background thread, the worker does not keep the process alive.
                m_Worker = new Thread(ExecuteScript);
                m_Worker.IsBackground = true;
                // The sender and arguments are packed into a single MessageParams, because a
                // thread start accepts only one object.
                m_Worker.Start(new MessageDispatcher.MessageParams(sender, e));
            }
        }
        /// <summary>
        /// Runs on the worker thread. It holds m_SyncShell while building and handing off the
        /// script, so it waits for any snap-in operation in progress. Every outcome is reported
        /// through Dispatcher rather than thrown.
        /// </summary>
        private void ExecuteScript(object obj)
        {
            try
            {
                lock (m_SyncShell) using (Settings.Logger.LogScope())
                {
                    MessageDispatcher.MessageParams p = (MessageDispatcher.MessageParams)obj;
                    try
                    {
                        // If there is no data or no script entry, an empty event is sent and
                        // nothing runs.
                        if (p.Arg.Data == null || p.Arg.GetData<MonadScriptBlock>("script_d932691f-e52d-4b18-82da-e9eef79aadf1") == null)
                        {
                            Dispatcher.SendMessage(EnginePartEventArgs.Empty);
                            return;
                        }
                        // The input list is read here for the invocation; BuildScript reads it
                        // separately to decide the pipeline's source.
                        IList<MonadObject> input = p.Arg.GetData<IList<MonadObject>>("input_72dcfbbe-152c-4913-b337-996f7f227f24");
                        MonadScriptBlock script = BuildScript(p.Arg);
                        // The Started event carries the caller's data plus the exact built script
                        // text under the executed key.
                        EnginePartEventArgs e0 = new EnginePartEventArgs(EngineStatusEnum.Started, p.Arg.Data);
                        e0.Data["executed_767179cb-437c-4cbb-94a1-9f3cbbcaed03"] = script.ToString();
                        // Started is sent before the asynchronous invoke below. That invoke adds
                        // the script to history and passes the original data, so later results can
                        // be matched to this request.
                        Dispatcher.SendMessage(e0);
                        ((IShellPart)this).InvokeAsync(script, input, true, p.Arg.Data);
                    }
                    catch (ThreadInterruptedException)
                    {
                        // An interrupt while waiting or running is reported as Stopped and then
                        // swallowed.
                        Dispatcher.SendMessage(
                            new EnginePartEventArgs(EngineStatusEnum.Stopped, p.Arg.Data));
                    }
                    catch (ThreadAbortException)
                    {
                        // An abort is reported as Stopped and rethrown so the thread ends.
                        Dispatcher.SendMessage(
                            new EnginePartEventArgs(EngineStatusEnum.Stopped, p.Arg.Data));
                        throw;
                    }
                    catch (EngineExecutionException ex)
                    {
                        // Engine exceptions supply their own status; the exception itself goes
                        // under the error key.
                        EnginePartEventArgs e2 = new EnginePartEventArgs(ex.EngineStatus, p.Arg.Data);
                        e2.Data["error_9cfd4bef-a1e3-4b6d-90b9-0deabc6bd9aa"] = ex;
                        Dispatcher.SendMessage(e2);
                    }
                    catch (Exception ex)
                    {
                        // Any other failure is reported as Error, with the exception under the
                        // same error key.
                        EnginePartEventArgs e = new EnginePartEventArgs(EngineStatusEnum.Error, p.Arg.Data);
                        e.Data["error_9cfd4bef-a1e3-4b6d-90b9-0deabc6bd9aa"] = ex;
                        Dispatcher.SendMessage(e);
                    }
                }
            }
            catch (ThreadInterruptedException)
            {
            }
        }
        /// <summary>
        /// Builds the text of the pipeline from the event data in the order source | sort | select
        /// | action. Sort, select and action are each optional.
        /// </summary>
        private MonadScriptBlock BuildScript(HostPartEventArgs e)
        {
            using (Settings.Logger.LogScope())
            {
                MonadScriptBlock sb = e.GetData<MonadScriptBlock>("script_d932691f-e52d-4b18-82da-e9eef79aadf1");
                IList<MonadObject> input = e.GetData<IList<MonadObject>>("input_72dcfbbe-152c-4913-b337-996f7f227f24");
                IList<string> properties = e.GetData<IList<string>>("properties_e2026c5f-265d-4e7f-a102-7a765fa2bb21");
                MonadScriptBlock action = e.GetData<MonadScriptBlock>("action_442204e4-86b3-4caf-ab70-337829788360");
                MonadScriptBlock sort = e.GetData<MonadScriptBlock>("sorting_19e37dd6-7a83-4778-9b02-acaeb3c1786b");

                // When input objects are supplied, the source becomes the input command from
                // MonadCommandFactory in place of the stored script.
                if (input != null) sb = (MonadCommand)MonadCommandFactory.Input;

                MonadCommand select = null;
                
                // select-object is added only when the formatted flag is true and at least one
                // property is given.
                if (e.GetData<bool>("formatted_c0060c3f-52a1-436f-b4b0-9cfb7c326505") 
                    && properties != null && properties.Count > 0)
                {
                    select = (MonadCommand)MonadCommandFactory.GetCommand("select-object");
                    // The property list is joined by GetPropertiesAsString, for example
                    // "Name","Id".
                    select.Parameters.Add(new MonadCommandParameter("property", 
                        GetPropertiesAsString(properties)));
                }

                string script = null;

                if (action != null)
                {
                    if (action is MonadCommand)
                    {
                        // When all the parts are commands, they are joined with the + operator in
                        // source, sort, select, action order and converted to a string.
                        script = (string)(sb + sort + select + action);
                    }
                    else
                    {
                        // The action is a script block rather than a command, so it is assigned to
                        // $a and invoked with &.
                        if (sb is MonadCommand)
                        {
                            // The action script block is bound to $a and called with & after the
                            // command pipeline, so its parameters can be passed after it. Order:
                            // command | sort | select | action.
                            script = string.Format("$a = {2};{0}{1}{5}{3}| &$a {4}", Environment.NewLine, sb, action.AsVariable(),  select != null ? " | " + select : string.Empty, action.GetParameters(), sort != null ? " | " + sort : string.Empty);
                        }
                        else
                        {
                            // When both the source and the action are script blocks, the result is
                            // "$s = <source>;", "$a = <action>;" and then "&$s <params> | <sort> |
                            // <select>| &$a <params>", each on its own line.
                            script = $"$s = {sb.AsVariable()};{Environment.NewLine}$a = {action.AsVariable()};{Environment.NewLine}&$s {sb.GetParameters()}{(sort != null ? " | " + sort : string.Empty)}{(select != null ? " | " + select : string.Empty)}| &$a {action.GetParameters()}";
                        }
                    }
                }
                else
                {
                    // With no action, a command source is joined directly with sort and select.
                    if (sb is MonadCommand)
                    {
                        script = (string)(sb + sort + select);
                    }
                    else
                    {
                        // A script-block source is stored in $s and called with its parameters,
                        // then piped to the optional sort and select.
                        script = $"$s = {sb.AsVariable()};{Environment.NewLine}&$s {sb.GetParameters()}{(sort != null ? " | " + sort : string.Empty)}{(select != null ? " | " + select : string.Empty)}";
                    }
                }
                // The built text is wrapped in a new MonadScriptBlock, which ExecuteScript then
                // invokes.
                return new MonadScriptBlock(script);
            }
        }
        #endregion
        #region IShellPart Members
        /// <summary>
        /// Runs synchronously with no input and adds the script to history. CreateTable turns the
        /// resulting objects into a DataTable.
        /// </summary>
        DataTable IShellPart.Invoke(MonadScriptBlock sb)
        {
            using (Settings.Logger.LogScope())
            {
                DataTable table = Invoker.CreateTable(Invoker.Invoke(sb, null, true, false));
                return table;
            }
        }
        DataTable IShellPart.Invoke(MonadScriptBlock sb, bool addToHistory)
        { 
            using (Settings.Logger.LogScope())
            {
                return Invoker.CreateTable(Invoker.Invoke(sb, null, addToHistory, false));
            }
        }
        DataTable IShellPart.Invoke(MonadScriptBlock sb, ICollection<MonadObject> input, bool addToHistory)
        {
            using (Settings.Logger.LogScope())
            {
                return Invoker.CreateTable(Invoker.Invoke(sb, input, addToHistory, false));
            }
        }
        /// <summary>
        /// The asynchronous overloads pass data on to the invoker, which uses it in the events it
        /// reports for this run.
        /// </summary>
        void IShellPart.InvokeAsync(MonadScriptBlock sb, IDictionary<string, object> data)
        {
            using (Settings.Logger.LogScope()) 
                Invoker.InvokeAsync(sb, null, true, data);
        }
        void IShellPart.InvokeAsync(MonadScriptBlock sb, bool addToHistory, IDictionary<string, object> data)
        {
            using (Settings.Logger.LogScope())
                Invoker.InvokeAsync(sb, null, addToHistory, data);
        }
        void IShellPart.InvokeAsync(MonadScriptBlock sb, ICollection<MonadObject> input, bool addToHistory, IDictionary<string, object> data)
        {
            using (Settings.Logger.LogScope())
                Invoker.InvokeAsync(sb, input, addToHistory, data);
        }

        /// <summary>
        /// Returns true only when AddPSSnapIn returns without throwing. A null runspace or any
        /// exception gives false.
        /// </summary>
        bool IShellPart.AddPSSnapIn(string snapinName)
        {
            lock (m_SyncShell) using (Settings.Logger.LogScope())
            {
                bool ok = false;
                try
                {
                    if (Runspace != null)
                    {
                        PSSnapInException pe = null;
                        Runspace.RunspaceConfiguration.AddPSSnapIn(snapinName, out pe);
                        ok = true;
                    }
                }
                catch { }
                return ok;
            }
        }
        /// <summary>
        /// Follows the same rules as AddPSSnapIn: true only when the removal call returns without
        /// throwing.
        /// </summary>
        bool IShellPart.RemovePSSnapIn(string snapinName)
        {
            lock (m_SyncShell) using (Settings.Logger.LogScope())
            {
                bool ok = false;
                try
                {
                    if (Runspace != null)
                    {
                        PSSnapInException pe = null;
                        Runspace.RunspaceConfiguration.RemovePSSnapIn(snapinName, out pe);
                        ok = true;
                    }
                }
                catch { }
                return ok;
            }
        }
        /// <summary>
        /// Any live worker is stopped first, so the query does not wait behind a long script
        /// holding m_SyncShell. The registered flag becomes the -registered switch. The query is
        /// not added to history.
        /// </summary>
        ICollection<MonadSnapinInfo> IShellPart.GetPSSnapin(bool registered)
        {
            lock (m_SyncObj)
            {
                if (m_Worker != null && m_Worker.IsAlive)
                {
                    m_Worker.Interrupt();
                    m_Worker.Abort();
                    m_Worker = null;
                }
                lock (m_SyncShell) using (Settings.Logger.LogScope())
                {
                    MonadCommand cmd = (MonadCommand)MonadCommandFactory.GetCommand("get-pssnapin");
                    cmd.Parameters.Add(new MonadCommandSwitchParameter("registered", registered));
                    Collection<MonadSnapinInfo> snapins = new Collection<MonadSnapinInfo>();
                    foreach (MonadObject obj in Invoker.Invoke(cmd, null, false, false))
                    {
                        snapins.Add(new MonadSnapinInfo(obj));
                    }
                    return snapins;
                }
            }
        }
        #endregion

        #region IHostPart Members
        /// <summary>
        /// Must be the first call, because every logging scope reads the settings stored here.
        /// Profiles are skipped in SafeMode. Each child of this shell's settings container is read
        /// as a ValueItem&lt;string&gt; whose Name is re-added as a snap-in; failures only return
        /// false.
        /// </summary>
        void IHostPart.Initialize(SettingsManager settings)
        {
            m_Settings = settings;
            using (Settings.Logger.LogScope())
            {
                if (!settings.SafeMode) InitializeProfiles(m_Runspace);
                IContainer root = (IContainer)settings[((IItem)this).ID];
                ((IItem)this).Value = root.Value;
                foreach (IItem item in root.Items)
                {
                    ValueItem<string> snapin = settings.Deserialize<ValueItem<string>>(item);
                    ((IShellPart)this).AddPSSnapIn(snapin.Name);
                }
            }
        }
        /// <summary>
        /// Replaces the stored snap-in list with the currently loaded non-default snap-ins, then
        /// disposes the shell. GetPSSnapin also stops any running worker, and the object cannot be
        /// used afterward.
        /// </summary>
        void IHostPart.Shutdown()
        {
            using (Settings.Logger.LogScope())
            {
                IContainer root = (IContainer)Settings[((IItem)this).ID];
                root.Value = ((IItem)this).Value;
                root.Items.Clear();
                foreach (MonadSnapinInfo item in ((IShellPart)this).GetPSSnapin(false))
                {
                    if (!item.IsDefault)
                    {
                        root.Items.Add(Settings.Serialize<IItem>(new ValueItem<string>(item.Name)));
                    }
                }
                Dispose();
            }
        }
        MessageDispatcher IHostPart.Dispatcher
        {
            get { return m_Dispatcher; }
        }
        #endregion

        #region IShellPart Members
        /// <summary>
        /// Specifies the dispatcher. See <see cref="IHostPart"/> for more details.
        /// </summary>
        public MessageDispatcher Dispatcher
        {
            get { return ((IHostPart)this).Dispatcher; }
        }
        #endregion
    
        #region IItem Members

        /// <summary>
        /// A fixed ID from SettingsManager that locates this shell's container in settings;
        /// assignments are ignored.
        /// </summary>
        Guid IItem.ID
        {
            get { return SettingsManager.ID_SHELLPART; }
            set { }
        }

        /// <summary>
        /// The setters of these fixed item properties discard whatever is assigned.
        /// </summary>
        string IItem.ParentID
        {
            get { return null; }
            set { }
        }

        string IItem.Name
        {
            get { return "PowerShell Engine Wrapper"; }
            set { }
        }

        string IItem.Type
        {
            get { return null; }
            set { }
        }

        string IItem.ReturnType
        {
            get { return null; }
            set { }
        }

        string IItem.Predefined
        {
            get { return null; }
            set { }
        }

        /// <summary>
        /// Any value that is not a string is stored as null.
        /// </summary>
        object IItem.Value
        {
            get { return m_Value; }
            set { m_Value = value as string; }
        }

        #endregion
        #region IContainer Members

        /// <summary>
        /// Returns null instead of a list. Initialize and Shutdown use the Items of the settings
        /// container, not these.
        /// </summary>
        IList<IItem> IContainer.Items
        {
            get { return null; }
        }
        #endregion

        /// <summary>
        /// Runs get-executionpolicy without adding it to history and casts the base object of the
        /// first result. An empty result throws.
        /// </summary>
        ExecutionPolicyEnum IShellPart.GetExecutionPolicy()
        {
            var result = Invoker.Invoke(new MonadScriptBlock("get-executionpolicy"), null, false, false);
            return (ExecutionPolicyEnum)result[0].InternalObject.BaseObject;
        }

        /// <summary>
        /// Passed to the dispatcher. Both overrides delegate to the base class: Post queues the
        /// callback on the thread pool, and Send runs it at once on the calling thread.
        /// </summary>
        private class ShellSyncContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state)
            {
                base.Post(d, state);
            }
            public override void Send(SendOrPostCallback d, object state)
            {
                base.Send(d, state);
            }
        }
    }
}
