/*
 * Main registers the resolve hook, then delegates through a separate method so the library loads
 * afterwards.
 */
using System;




namespace ArgentOmegaExecutor
{
    class Program
    {
        static int Main(string[] args)
        {
            PelvatraRTCore.MyResolveAssembly.HookAssemblyResolveEvent(AppDomain.CurrentDomain);

            return MainHelper(args);
        }

        /// <summary>
        /// Kept apart so its library reference is compiled only after the hook exists.
        /// </summary>
        static int MainHelper(string[] args)
        {
            return ArgentOmegaExecutorDll.ProgramDll.MainHelper(args);
        }
    }
}
