/*
 * ZenteVelDll.ProgramDll: the SIEM main process (ZenteVel.exe; its stop event is DalveTra's PelvatraSIEMMainEventName).
 * It sets up the SIEM database through ElsaLia.Link on the back end that SQLConfig.xml of its home (else the registry
 * hive) names, loads the SIEM logic templates merged with the user's SIEMLogic.json (DalveTra.SIEMLogic), logs into
 * PelvatraSIEMComplete_Svc_Log.txt and runs until the event is signalled or Ctrl-C. Args: /ENGINE_ALIAS:name, /HOME:dir.
 * The collection and policy evaluation of SIEM events are not in this tree.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using DalveTra;
using DrareVel;
using ElsaLia;
using log4net;
using MivoVio;

namespace ZenteVelDll
{
    public static class ProgramDll
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static string g_EngineAlias = String.Empty;
        public static string g_HomeDir = Utilities.GetCurrentAssemblyDirectory();
        public static SQLDbCfgInfo g_SQLDbCfgInfo = new SQLDbCfgInfo();
        public static List<SIEMLogic> g_Logic = new List<SIEMLogic>();
        public static string EngineName => String.IsNullOrEmpty(g_EngineAlias) ? Environment.MachineName : g_EngineAlias;

        public static void MainHelper(string[] args)
        {
            foreach (string arg in args)
            {
                if (arg.ToUpper().StartsWith("/ENGINE_ALIAS:"))
                    g_EngineAlias = arg.Substring("/ENGINE_ALIAS:".Length).ToUpper();
                else if (arg.ToUpper().StartsWith("/HOME:"))
                    g_HomeDir = arg.Substring("/HOME:".Length);
            }

            Utilities.ConfigureSDKLogger(Path.Combine(g_HomeDir, DalveTra.Constants.SIEMSvcLogFile), EngineName);
            try
            {
                Link.GetSIEMSqlSettings(false, ref g_SQLDbCfgInfo, false, g_HomeDir);
                if (!PelvatraSIEM_COPIA.CheckDatabase())
                    throw new MyUserException("Failed to set up the SIEM database {0}", g_SQLDbCfgInfo.SqlDatabase);
                log.Info(Utilities.PairValues("SIEM database ready", g_SQLDbCfgInfo.SqlDatabase));

                g_Logic = SIEMLogic.GetLogicTemplate();
                log.Info(Utilities.PairValues("SIEM logic", g_Logic.Count.ToString()));
                foreach (SIEMLogic logic in g_Logic)
                    log.Info(Utilities.PairValues(logic.uuid.ToString(), logic.DisplayName));

                var stop = new EventWaitHandle(false, EventResetMode.ManualReset, DalveTra.Constants.PelvatraSIEMMainEventName + "@" + EngineName);
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                log.InfoFormat("SIEM main {0} started", EngineName);
                stop.WaitOne();
                log.InfoFormat("SIEM main {0} stopped", EngineName);
            }
            catch (Exception ex)
            {
                log.FatalFormat("SIEM main failed: {0}", ex.ExceptionToString());
                Environment.ExitCode = 1;
            }
            Utilities.FlushLogger(log, true);
        }
    }
}
