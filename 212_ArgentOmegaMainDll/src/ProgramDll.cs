/*
 * ArgentOmegaMainDll.ProgramDll: the Omega engine process (ArgentOmegaMain.exe, which the Omega service keeps running).
 * It sets up the Omega database through ElsaLia.Link, on the back end that SQLConfig.xml of its home (else the registry
 * hive the setup writes) names, and the tables it shares with the alert manager, calendar, CMDB-X and global settings
 * where the setup put them (the alert manager's database, found through its home in the registry). It reads the licence
 * back as the setup does and, when it passes its checks, keeps the plug-ins of the licensed products
 * (<prefix>WebApi / <prefix>Marshal) available in CyleDex's OmegaDomainPool: each is loaded in its own AppDomain and its
 * tables checked; the pool unloads one left unused for the cache-retire time.
 * Args: /ENGINE_ALIAS:name, /HOME:dir. Stops on Ctrl-C or when the service signals its stop event.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using CyleDex;
using DrareVel;
using ElsaLia;
using log4net;
using ObnoLia;
using TellaVo;
using TorsaTor.Models;

namespace ArgentOmegaMainDll
{
    public static class ProgramDll
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static string g_EngineAlias = String.Empty;
        public static string g_HomeDir = Utilities.GetCurrentAssemblyDirectory();
        public static int g_iCacheRetireMinute = 60;
        public static SQLDbCfgInfo g_SQLDbCfgInfo = new SQLDbCfgInfo();
        public static SQLDbCfgInfo g_AAMSQLDbCfgInfo = new SQLDbCfgInfo();
        public static OmegaDomainPool g_OmegaDomainPool = new OmegaDomainPool();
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

            Utilities.ConfigureSDKLogger(Path.Combine(g_HomeDir, "ArgentOmegaMain.log"), EngineName);
            try
            {
                SetupDatabases();

                List<OmegaLicenseProductTable> products = GetLicensedProducts();
                if (products.Count == 0)
                    log.Warn("No licensed product: no plug-in is loaded");
                foreach (OmegaLicenseProductTable product in products)
                    OpenPlugIn(product);

                var stop = new EventWaitHandle(false, EventResetMode.ManualReset, DrareVel.Constants.PelvatraOmegaServiceEventName + "@" + EngineName);
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                log.InfoFormat("Omega engine {0} started", EngineName);
                while (!stop.WaitOne(60000))
                {
                    lock (g_OmegaDomainPool)
                        g_OmegaDomainPool.RemoveUnused(g_iCacheRetireMinute * 60);
                }
                log.InfoFormat("Omega engine {0} stopped", EngineName);
            }
            catch (Exception ex)
            {
                log.FatalFormat("Omega engine failed: {0}", ex.ExceptionToString());
                Environment.ExitCode = 1;
            }
            Utilities.FlushLogger(log, true);
        }

        /// <summary>The Omega database, then the alert manager, calendar, CMDB-X and global settings in the alert manager's
        /// database (a generator without an alert manager of its own keeps them in the Omega database).</summary>
        public static void SetupDatabases()
        {
            Link.GetOmegaSqlSettings(false, ref g_SQLDbCfgInfo, false, g_HomeDir);
            if (Utilities.GetHomePathByReg(AAMCommon.Constants.AAMRegHive, g_EngineAlias, out string aamHome))
                Link.GetAAMSqlSettings(ref g_AAMSQLDbCfgInfo, false, aamHome);
            else
                Link.UseAAMSqlSettings(g_AAMSQLDbCfgInfo = g_SQLDbCfgInfo, false, null);

            if (!PelvatraOmega_COPIA.CheckDatabase() || !AAM_DAL.AAM_COPIA.CheckDatabase() || !CAL_DAL.CAL_COPIA.CheckDatabase()
                || !JalroRio.PelvatraAtlas_COPIA.CheckDatabase() || !ZalriLix.PelvatraGSO_COPIA.CheckDatabase())
            {
                throw new MyUserException("Failed to set up the databases on {0} and {1}", g_SQLDbCfgInfo.SqlDatabase, g_AAMSQLDbCfgInfo.SqlDatabase);
            }
            log.Info(Utilities.PairValues("Databases ready", g_SQLDbCfgInfo.SqlDatabase));
            log.Info(Utilities.PairValues("Shared tables", g_AAMSQLDbCfgInfo.SqlDatabase));
        }

        /// <summary>The products of the installed licence that have a plug-in (assembly prefix), as setup lists them; none
        /// unless the licence reads back as the setup reads it and passes its checks (checksum and products, expiry).</summary>
        public static List<OmegaLicenseProductTable> GetLicensedProducts()
        {
            string error = null;
            bool bWarning = false;
            if (!CalneNia.OmegaSetupCore.ReadOmegaLicense(out error) || !CalneNia.GlobalVariables.g_rt.TestLicenseBasic(out error)
                || !CalneNia.GlobalVariables.g_rt.TestLicenseExpiration(ref error, ref bWarning))
            {
                log.ErrorFormat("The license is not valid: {0}", error);
                return new List<OmegaLicenseProductTable>();
            }
            if (bWarning)
                log.Warn(error);

            List<string> licensed = CalneNia.GlobalVariables.g_rt.license.products.Select(m => m.name).ToList();
            return PelvatraOmega_COPIA.Query<OmegaLicenseTable>(null)
                .SelectMany(m => m.omegalicenseproducts ?? new List<OmegaLicenseProductTable>())
                .Where(m => !String.IsNullOrEmpty(m.abbrev) && licensed.Contains(m.name, StringComparer.OrdinalIgnoreCase)).ToList();
        }

        /// <summary>Loads a product's plug-ins into the pool, checks its tables and hands it back to the pool.</summary>
        public static bool OpenPlugIn(OmegaLicenseProductTable product)
        {
            try
            {
                lock (g_OmegaDomainPool)
                {
                    OmegaDomain domain = g_OmegaDomainPool.Get(product.abbrev, g_SQLDbCfgInfo, EngineName, false);
                    try
                    {
                        domain.api.Initialize(new DomainHost(LogWebApiMessage, null));
                        domain.api.CheckDatabase();
                        log.InfoFormat("Product {0} ({1}) ready: {2} rules, marshal {3}", product.name, product.abbrev,
                            domain.api.GetList("*").Count, domain.marshal.GetType().Name);
                    }
                    finally
                    {
                        g_OmegaDomainPool.Release(product.abbrev);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                log.ErrorFormat("Product {0} ({1}) is not available: {2}", product.name, product.abbrev, ex.Message);
                return false;
            }
        }

        private static bool LogWebApiMessage(OmegaErrLevel level, string message)
        {
            log.InfoFormat("{0}: {1}", level, message);
            return true;
        }
    }
}
