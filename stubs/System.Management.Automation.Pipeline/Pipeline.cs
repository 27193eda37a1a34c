// Stand-in: PowerShellStandard.Library has no Pipeline and no Runspace.CreatePipeline (PowerShell 5.1 API).
// Pipeline runs its script on the given runspace through the PowerShell class that the library does have.
using System.Collections.ObjectModel;

namespace System.Management.Automation.Runspaces
{
    public class Pipeline : IDisposable
    {
        private readonly PowerShell ps;

        internal Pipeline(Runspace runspace, string command)
        {
            ps = PowerShell.Create();
            ps.Runspace = runspace;
            ps.AddScript(command);
        }

        public Collection<PSObject> Invoke() => ps.Invoke();

        public void Dispose() => ps.Dispose();
    }

    public static class RunspacePipelineExtensions
    {
        public static Pipeline CreatePipeline(this Runspace runspace, string command) => new Pipeline(runspace, command);
    }
}
