/*
 * Hooks assembly resolution, then delegates to the library entry point and returns its code.
 */
using System;

namespace ArgentOmegaAction
{
    class Program
    {
        static int Main(string[] args)
        {
            // Must run before MainHelper references the library.
            PelvatraRTCore.MyResolveAssembly.HookAssemblyResolveEvent(AppDomain.CurrentDomain);
            return MainHelper(args);
        }

        private static int MainHelper(string[] args)
        {
            return ArgentOmegaActionDll.ProgramDll.MainHelper(args);
        }
    }
}
