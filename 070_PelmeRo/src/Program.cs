/*
 * PelmeRo.exe: the Omega service program the setup installs (DrareVel.Constants.OmegaSvcExe). Args: /ACL or RUN (run
 * at the console, stop with Ctrl-C), /ENGINE_ALIAS:name; none: the Topshelf service (a console service when started
 * by hand).
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using DrareVel;
using log4net;
using PelvatraRTCore;

namespace PelmeRo
{
    class Program
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        static void MainHelper(string[] args)
        {
            try
            {
                GlobalVariables.g_bRunACL = args.Any(a => a.ToUpper() == "/ACL" || a.ToUpper() == "RUN");
                string alias = args.FirstOrDefault(a => a.ToUpper().StartsWith("/ENGINE_ALIAS:"));
                if (alias != null)
                    GlobalVariables.g_EngineAlias = alias.Substring("/ENGINE_ALIAS:".Length).ToUpper();

                (GlobalVariables.g_bRunACL ? (Action)MyService.RunACL : MyService.Configure)();
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception: {0}", ex.ExceptionSimpleToString());
            }
        }

        static void Main(string[] args)
        {
            MyResolveAssembly.HookAssemblyResolveEvent(AppDomain.CurrentDomain);
            MainHelper(args);
        }
    }

    class Log4NetWrapper : Log4NetWrapperBase
    {
        public override string GetProductName() => GlobalVariables.ProductName;

        public override string GetProductVersion() => string.Format("{0} (Build Version: {1})", GlobalVariables.ProductDisplayVersion, GlobalVariables.ProductVersion);

        protected override string GetEngineName() => GlobalVariables.EngineName;

        public override bool IsServiceCode() => true;

        // beside the program: a service's working folder is the system's
        protected override string GetLogFilePath() => Path.Combine(Utilities.GetCurrentAssemblyDirectory(), "LOGS", "PelmeRo_Log.txt");
    }
}
