/*
 * The entry point hooks assembly resolution, copies the command-line switches into
 * GlobalVariables, then runs either console mode (RunACL) or service mode (Configure).
 * Log4NetWrapper supplies the product name, version, engine name and log file path to the base
 * logging setup.
 */
using DrareVel;
using PelvatraRTCore;
using log4net;
using System;
using System.Reflection;

namespace AAMSvc
{
    class Program
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        static void MainHelper(string[] args)
        {
            try
            {
                #region Execution Parameters

                // "/ACL" or "RUN", in any case, select console mode. "/ENGINE_ALIAS:name" sets the
                // alias in upper case, e.g. "/engine_alias:east" gives "EAST". This loop ignores
                // any other argument.
                foreach (string strArg in args)
                {
                    if (strArg.ToUpper() == @"/ACL")
                    {
                        GlobalVariables.g_bRunACL = true;
                    }
                    if (strArg.ToUpper() == @"RUN")
                    {
                        GlobalVariables.g_bRunACL = true;
                    }
                    else if (strArg.ToUpper().StartsWith(@"/ENGINE_ALIAS:"))
                    {
                        GlobalVariables.g_EngineAlias = strArg.Substring(@"/ENGINE_ALIAS:".Length).ToUpper();
                    }
                }

                #endregion

                if (GlobalVariables.g_bRunACL)
                {
                    MyService.RunACL();
                }
                else
                {
                    MyService.Configure();
                }
            }
            catch (Exception exc)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, exc.ExceptionSimpleToString());
                log.FatalFormat("Exception Trace: {0}", exc.StackTrace);
            }


        }

        static void Main(string[] args)
        {
            // Installed first, so the handler is in place before MainHelper touches types from
            // other assemblies.
            MyResolveAssembly.HookAssemblyResolveEvent(System.AppDomain.CurrentDomain);

            MainHelper(args);
        }
    }


    /// <summary>
    /// Always reports itself as service code, and builds its version text the same way Initialize
    /// logs it.
    /// </summary>
    class Log4NetWrapper: Log4NetWrapperBase
    {
        public override string GetProductName()
        {
            return ((AssemblyProductAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyProductAttribute), false)).Product;
        }

        public override string GetProductVersion()
        {
            return string.Format("{0} (Build Version: {1})", GlobalVariables.ProductDisplayVersion, GlobalVariables.ProductVersion);
        }

        protected override string GetEngineName()
        {
            return GlobalVariables.EngineName;
        }

        // The service host's form of the call: the recent-log view, log backup and e-mail prompt belong to the console
        // tools; the service logs to its own file (GetLogFilePath).
        public bool ConfigureLog4Net(bool bEnableRecentLogView, string LogFile, bool bBackupLog, bool bPromptToEmailLog, bool bDrivesOnly)
        {
            return ConfigureLog4Net();
        }

        public override bool IsServiceCode()
        {
            return true;
        }

        protected override string GetLogFilePath()
        {
            // A relative path handed to the base class.
            return @"LOGS\AAMSvc_Log.txt";
        }

    }

}
