/*
 * Main hooks assembly resolution on the current domain before any code that references the main
 * library's types runs.
 */
using System;

namespace ArgentOmegaMain
{
    internal class Program
    {
        private static void Main(string[] args) {
            // executed first!
            // IMPORTANT: put this event in every Main function, after using System;
            PelvatraRTCore.MyResolveAssembly.HookAssemblyResolveEvent(AppDomain.CurrentDomain);

            // Kept in a separate method so the library's types are resolved only when MainHelper
            // is compiled, after the hook exists.
            MainHelper(args);
        }

        private static void MainHelper(string[] args) {
            // executed second
            ArgentOmegaMainDll.ProgramDll.MainHelper(args);
        }
    }
}
