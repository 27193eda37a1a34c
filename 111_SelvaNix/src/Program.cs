/*
 * Parses command-line switches into GlobalVariables, then either runs the ACL path or configures
 * the service, logging any exception as fatal.
 */
using System;
using DrareVel;

namespace SelvaNix
{
    class Program
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        static void Main(string[] args)
        {
            // Installed before MainHelper is called, so that assemblies MainHelper's code needs
            // can load through the hook when that method is compiled.
            PelvatraRTCore.MyResolveAssembly.HookAssemblyResolveEvent(AppDomain.CurrentDomain);

            MainHelper(args);
        }


        static private void MainHelper(string[] args)
        {
            try
            {
                // Switches match regardless of case, unknown arguments are ignored, and a repeated
                // switch overwrites the earlier value.
                foreach (string s in args)
                {
                    if (s.ToUpper() == "/ACL")
                    {
                        GlobalVariables.g_bRunACL = true;
                               }
                    else if (s.ToUpper() == "RUN")
                    {
                        GlobalVariables.g_bRunACL = true;
                    }
                    else if (s.ToUpper().StartsWith("/ENGINE_ALIAS:"))
                    {
                        GlobalVariables.g_EngineAlias = s.Substring("/ENGINE_ALIAS:".Length).ToUpper();
                    }
                    else if (s.ToUpper().StartsWith("/WO:"))
                    {
                        string eTLWOFileSpec = s.Substring("/WO:".Length);
                        // A rooted path is kept as given, while a relative one is joined to the
                        // assembly's directory and uppercased, so "/WO:jobs\a.xml" becomes
                        // "<dir>\JOBS\A.XML".
                        if (System.IO.Path.IsPathRooted(eTLWOFileSpec))
                            GlobalVariables.g_WOInputPath = eTLWOFileSpec;
                        else
                            GlobalVariables.g_WOInputPath = DrareVel.Utilities.GetCurrentAssemblyDirectory() + "\\" + eTLWOFileSpec.ToUpper();
                    }
                    else if (s.ToUpper().StartsWith("/SIMULATE:"))
                    {
                        // Only here is the switch value kept in its original case.
                        GlobalVariables.ServiceAccount = s.Substring("/SIMULATE:".Length);
                    }
                }
                if (GlobalVariables.g_bRunACL)
                {
                    
                    MyService.RunACL();
                }
                else
                    MyService.Configure();
                 


            }
            catch (Exception ex)
            {
                // The exception is logged but not rethrown, so Main still returns normally.
                log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionSimpleToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
        }
    }
}
