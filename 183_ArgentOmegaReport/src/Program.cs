/*
 * Installs the assembly-resolve hook first, then forwards the arguments to the library entry point
 * and returns its result.
 */
using System;
using PelvatraRTCore;

namespace ArgentOmegaReport {
    class Program {
        static int Main(string [] args) {
            MyResolveAssembly.HookAssemblyResolveEvent(AppDomain.CurrentDomain);
            return MainHelper(args);
        }

        /// <summary>
        /// A separate method lets the library's types load when it is JIT-compiled, after the hook
        /// is installed.
        /// </summary>
        private static int MainHelper(string[] args) {
            return ArgentOmegaReportDll.ProgramDll.MainHelper(args);
        }
    }
}
