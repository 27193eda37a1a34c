/*
 * Parses the command line, then starts the service. Arguments are matched case-insensitively:
 * `/ACL` switches from `MyService.Configure` to `MyService.RunACL`, and `/ENGINE_ALIAS:` stores
 * its uppercased suffix in a global.
 */
using DrareVel;
using PelvatraRTCore;
using ArgentSMS;
using log4net;
using System;
using System.Reflection;

namespace PELSALOR
{
    class Program
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        static void MainHelper(string[] args)
        {
            try
            {
                foreach (string arg in args)
                {
                    if (arg.ToUpper() == "/ACL")
                    {
                        GlobalVariables.g_bRunACL = true;
                    }
                    else if (arg.ToUpper().StartsWith("/ENGINE_ALIAS:"))
                    {
                        GlobalVariables.g_EngineAlias = arg.Substring("/ENGINE_ALIAS:".Length).ToUpper();
                    }
                }
                if (GlobalVariables.g_bRunACL)
                    MyService.RunACL();
                else
                    MyService.Configure();
            }
            catch (Exception eX)
            {
                // The exception is only logged, so it does not propagate out of `Main`.
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, eX.ExceptionSimpleToString());
                log.FatalFormat("Exception Trace: {0}", eX.StackTrace);
            }
        }

        static void Main(string[] args)
        {
            // The resolve hook is registered before `MainHelper` is called, so assemblies that
            // `MainHelper` pulls in when it is compiled are looked up through the hook.
            MyResolveAssembly.HookAssemblyResolveEvent(AppDomain.CurrentDomain);
            MainHelper(args);
        }
    }
}
