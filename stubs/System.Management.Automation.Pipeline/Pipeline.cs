// Stand-in: PowerShellStandard.Library has no Pipeline and no Runspace.CreatePipeline (PowerShell 5.1 API).
// Pipeline runs its script on the given runspace through the PowerShell class that the library does have.
using System.Collections.ObjectModel;
using System.Linq;

namespace System.Management.Automation.Runspaces
{
    public class Pipeline : IDisposable
    {
        private readonly PowerShell ps;

        internal Pipeline(Runspace runspace, string command)
        {
            ps = PowerShell.Create();
            ps.Runspace = runspace;
            Commands = new PipelineCommands(ps);
            if (command != null) ps.AddScript(command);
        }

        // The commands of the pipeline (AddScript, Add), the error records and the state after Invoke
        public PipelineCommands Commands { get; }
        public PipelineReader<object> Error { get; private set; } = new PipelineReader<object>(new object[0]);
        public PipelineStateInfo PipelineStateInfo { get; private set; } = new PipelineStateInfo(PipelineState.NotStarted, null);

        public Collection<PSObject> Invoke()
        {
            try
            {
                var result = ps.Invoke();
                PipelineStateInfo = new PipelineStateInfo(PipelineState.Completed, null);
                return result;
            }
            catch (Exception ex)
            {
                PipelineStateInfo = new PipelineStateInfo(PipelineState.Failed, ex);
                throw;
            }
            finally
            {
                Error = new PipelineReader<object>(ps.Streams.Error.Cast<object>());
            }
        }

        public void Dispose() => ps.Dispose();
    }

    public class PipelineCommands
    {
        private readonly PowerShell ps;
        internal PipelineCommands(PowerShell ps) { this.ps = ps; }
        public void AddScript(string scriptContents) => ps.AddScript(scriptContents);
        public void Add(Command command) => ps.Commands.AddCommand(command);
    }

    public class PipelineStateInfo
    {
        internal PipelineStateInfo(PipelineState state, Exception reason) { State = state; Reason = reason; }
        public PipelineState State { get; }
        public Exception Reason { get; }
    }

    public class PipelineReader<T>
    {
        private readonly Collections.Generic.Queue<T> items;
        internal PipelineReader(Collections.Generic.IEnumerable<T> items) { this.items = new Collections.Generic.Queue<T>(items); }
        public int Count => items.Count;
        public bool EndOfPipeline => items.Count == 0;
        /// <summary>
        /// Returns default at once when the queue is empty, rather than waiting for more output as
        /// the real reader does.
        /// </summary>
        public T Read() => items.Count > 0 ? items.Dequeue() : default(T);
        public Collection<T> ReadToEnd()
        {
            var all = new Collection<T>(items.ToList());
            items.Clear();
            return all;
        }
    }

    public static class RunspacePipelineExtensions
    {
        /// <summary>
        /// An extension method here, unlike Runspace.CreatePipeline, which is an instance method on
        /// Runspace.
        /// </summary>
        public static Pipeline CreatePipeline(this Runspace runspace, string command) => new Pipeline(runspace, command);
        public static Pipeline CreatePipeline(this Runspace runspace) => new Pipeline(runspace, null);
    }
}
