/*
 * Hooks assembly resolution for the current domain, then passes the arguments unchanged to the
 * library's entry point.
 */
namespace ArgentOmegaAgent
{
    public class Program
    {
        static void Main(string[] args)
        {
            PelvatraRTCore.MyResolveAssembly.HookAssemblyResolveEvent(System.AppDomain.CurrentDomain);
            // The library call is kept in a separate method so its assembly loads only after the
            // hook is registered.
            MainHelper(args);
        }

        private static void MainHelper(string[] args)
        {
            ArgentOmegaAgentDll.ProgramDll.MainHelper(args);
        }
    }
}
