/*
 * Parses the command line to choose between console mode and running under the service host,
 * records an optional engine alias, and hands off to MyService. Main installs an assembly resolve
 * hook before any of this runs.
 */
using DrareVel;
using PelvatraOmegaFileInfo;
using PelvatraRTCore;
using log4net;
using System;
using System.Reflection;
using Topshelf;

namespace AOFSvc
{
    class Program
    {
        static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// All matching ignores case through ToUpper. Either "/ACL" or "RUN" selects console mode.
        /// Any other argument starting with "/ENGINE_ALIAS:" sets the alias to the upper-cased text
        /// after the colon, e.g. "/engine_alias:east1" gives "EAST1". A later alias argument
        /// overrides an earlier one.
        /// </summary>
        static private void MainHelper(string[] args)
        {
            try
            {
                foreach (string s in args)
                {
                    if (s.ToUpper() == "/ACL")
                    {
                        GlobalVariables.g_bRunACL = true;
                    }

                    if (s.ToUpper() == "RUN")
                    {
                        GlobalVariables.g_bRunACL = true;
                    }
                    else if (s.ToUpper().StartsWith("/ENGINE_ALIAS:"))
                    {
                        GlobalVariables.g_EngineAlias = s.Substring("/ENGINE_ALIAS:".Length).ToUpper();
                    }
                }

                if (GlobalVariables.g_bRunACL)
                {
                    MyService.RunACL();
                }
                else
                {
                    MyService.Configure();
                }
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionSimpleToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
        }

        static private void Main(string[] args)
        {
            // Registered before MainHelper is called, so the hook is already in place when
            // MainHelper's code first needs the other assemblies.
            MyResolveAssembly.HookAssemblyResolveEvent(AppDomain.CurrentDomain);
            MainHelper(args);
        }
    }
}
