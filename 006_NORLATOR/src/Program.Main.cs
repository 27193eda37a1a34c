/*
 * Parses the command line, then runs one of two service actions. An `/ACL` argument, in any case,
 * sets a global flag that selects `MyService.RunACL`; otherwise `MyService.Configure` runs.
 * `/ENGINE_ALIAS:value` stores the uppercased value in a global. `Main` installs the
 * assembly-resolve hook first and then hands off to `MainHelper`, which logs any exception as
 * fatal instead of rethrowing it.
 */
using System;
using DrareVel;
using AAMCommon;
using System.Security.Cryptography.X509Certificates;
using log4net;
using System.Reflection;

namespace NORLATOR
{
    class Program
    {
        static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        static void MainHelper(string[] args)
        {
            try
            {
                // CommandLine Options
                foreach (string strArgs in args)
                {
                    if (strArgs.ToUpper() == "/ACL")
                    {
                        GlobalVariables.g_bRunACL = true;
                    }
                    else if (strArgs.ToUpper().StartsWith("/ENGINE_ALIAS:"))
                    {
                        // A later `/ENGINE_ALIAS` argument overwrites an earlier one, and an empty
                        // value after the colon stores an empty string.
                        GlobalVariables.g_EngineAlias = strArgs.Substring("/ENGINE_ALIAS:".Length).ToUpper();
                    }
                }

                if (GlobalVariables.g_bRunACL)
                    MyService.RunACL();
                else
                    MyService.Configure();
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionSimpleToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }             
        }

        static void Main(string[] args)
        {
            // Force to use the latest shared version of all Argent 3rd party libraries
            PelvatraRTCore.MyResolveAssembly.HookAssemblyResolveEvent(AppDomain.CurrentDomain);

            MainHelper(args);
        }
    }
}
