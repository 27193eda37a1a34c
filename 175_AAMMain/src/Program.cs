/*
 * Registers an assembly-resolve hook on the current domain, then passes the command-line arguments
 * to the library's entry point.
 */
using System;

using PelvatraRTCore;

using AAMMainDll;

namespace AAMMain
{
    class Program
    {
        /// <summary>
        /// Kept apart from Main so the library is referenced only after the hook exists.
        /// </summary>
        static void MainHelper(string[] args)
        {
            ProgramDll.MainHelper(args);
        }

        static void Main(string[] args)
        {
            // Set up AssemblyResolveEvent
            MyResolveAssembly.HookAssemblyResolveEvent(AppDomain.CurrentDomain);

            // Call dll program
            MainHelper(args);
        }
    }
}
