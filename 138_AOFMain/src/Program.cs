/*
 * Installs an assembly-resolve hook on the current domain, then forwards the arguments to
 * ProgramDll.MainHelper.
 */
using System;
using PelvatraRTCore;
using AOFMainDll;

namespace AOFMain
{
    class Program
    {
        static void Main(string[] args)
        {
            MyResolveAssembly.HookAssemblyResolveEvent(AppDomain.CurrentDomain);
            Program.MainHelper(args);
        }

        /// <summary>
        /// A separate method, so AOFMainDll loads only when this is compiled, after the hook
        /// exists.
        /// </summary>
        private static void MainHelper(string[] args)
        {
            ProgramDll.MainHelper(args);//运行
        }
    }
}
