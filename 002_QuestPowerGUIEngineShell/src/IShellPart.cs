/*
 * Declares the engine status values and the shell contract built on IHostPart. The contract covers
 * running a script block either synchronously into a DataTable or asynchronously with a
 * caller-supplied data dictionary, optionally with input objects and a history flag. It also
 * covers snap-in management and reading the execution policy.
 */
namespace Quest.PowerGUI.Engine.Shell
{
    using System.Collections.Generic;
    using System.Data;

    using Quest.PowerGUI.Engine.Shared;

    public enum EngineStatusEnum
    {
        NotDefined,
        Started,
        Stopped,
        Completed,
        Error,
        Warning,
        Running,
        FirstBlockCompleted
    }

    public interface IShellPart : IHostPart
    {
        DataTable Invoke(MonadScriptBlock sb);
        DataTable Invoke(MonadScriptBlock sb, bool addToHistory);
        DataTable Invoke(MonadScriptBlock sb, ICollection<MonadObject> input, bool addToHistory);
 
        void InvokeAsync(MonadScriptBlock sb, IDictionary<string, object> data);
        void InvokeAsync(MonadScriptBlock sb, bool addToHistory, IDictionary<string, object> data);
        void InvokeAsync(MonadScriptBlock sb, ICollection<MonadObject> input, bool addToHistory, IDictionary<string, object> data);
        
        bool AddPSSnapIn(string snapinName);
        bool RemovePSSnapIn(string snapinName);
        ICollection<MonadSnapinInfo> GetPSSnapin(bool registered);
        ExecutionPolicyEnum GetExecutionPolicy();
    }
}
