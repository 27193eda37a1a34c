/*
 * Registers an assembly-resolve hook on the current AppDomain, then forwards command-line
 * arguments to the library's MainHelper.
 */
using System;

namespace ZenteVel
{
    class Program
    {
        static void Main(string[] args)
        {
            PelvatraRTCore.MyResolveAssembly.HookAssemblyResolveEvent(AppDomain.CurrentDomain);

            MainHelper(args);
        }

        /// <summary>
        /// Kept separate so ZenteVelDll loads only when this method is compiled, after the hook
        /// exists.
        /// </summary>
        static void MainHelper(string[] args)
        {
            ZenteVelDll.ProgramDll.MainHelper(args);
        }
    }
}
