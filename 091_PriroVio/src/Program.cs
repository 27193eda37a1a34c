/*
 * Hooks assembly resolution for the current domain, then passes the arguments to the library's
 * helper and returns its exit code.
 */
using System;
using System.Security;

using PriroVioDll;
using PelvatraRTCore;

namespace PriroVio
{
    class Program
    {
        static int Main(string[] args)
        {
            MyResolveAssembly.HookAssemblyResolveEvent(AppDomain.CurrentDomain);

            return Program.MainHelper(args);
        }

        /// <summary>
        /// A separate method, so ProgramDll is only resolved when this is first compiled, after the
        /// hook is in place.
        /// </summary>
        private static int MainHelper(string[] args)
        {
            return ProgramDll.MainHelper(args);
        }
	}
}
