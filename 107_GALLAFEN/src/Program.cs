/*
 * Hooks assembly resolution, then forwards the arguments to the shared library.
 */
using System;

namespace GALLAFEN
{
  class Program
  {
    public static void MainHelper( String[] args )
    {
      GallaFenDll.ProgramDll.MainHelper( args );
    }
    static void Main( String[] args )
    {
      // Runs before MainHelper, whose library reference needs this hook.
      PelvatraRTCore.MyResolveAssembly.HookAssemblyResolveEvent( AppDomain.CurrentDomain );
      MainHelper( args );
    }
  }
}
