/*
 * Dumps configuration tables from several SQL databases into JSON files, with one file per table
 * or per row subtype. Main installs an assembly-resolve hook, then MainHelper parses switches into
 * GlobalVariables, configures log4net, loads database settings into GlobalVariables, and runs
 * ExportOmega, ExportACU and ExportAtlas in that order. Each export deletes and recreates its own
 * folder under g_ExportPath\JSON, opens data contexts through the *_COPIA helpers, reads rows
 * sorted by name and writes each non-empty set as JSON. The state they share is GlobalVariables:
 * the export path and engine alias set by ParseArguments, and the SQL settings filled in by the
 * Link calls.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using JalroRio;
using QuaroVia;
using QuaroVia.Models;
using DrareVel;
using PelvatraRTCore;
using ZalriLix;
using ArgentGSO_DATA;
using ArgentGSO_DATA.Models;
using MivoVio;
using NorveNex;
using NorveNex.Models;
using ObnoLia;
using TorsaTor;
using TorsaTor.Models;
using AAM_DAL;
using AAM_DATA;
using AAM_DATA.Models;
using CAL_DAL;
using CAL_DATA;
using CAL_DATA.Models;

using ElsaLia;


namespace TalvaNo
{
    /// <summary>
    /// Static entry class; every member is static and the work runs once, top to bottom, starting
    /// from Main.
    /// </summary>
    class Program
    {
        /// <summary>
        /// One logger for the class. In a static field initializer, GetCurrentMethod returns the
        /// static constructor, so DeclaringType resolves to Program and the logger is named after
        /// it.
        /// </summary>
        static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Sets up log4net through Log4NetWrapper and reports whether that worked. Any exception
        /// from the wrapper is swallowed and turned into false, so a logging problem never stops
        /// the export; MainHelper does not check the result either.
        /// </summary>
        static bool ConfigureLogger()
        {
            try
            {
                // The wrapper is created inside the try so that a failure in its constructor is
                // caught as well.
                Log4NetWrapper pelvatraLog = new Log4NetWrapper();

                // Logger require to log the configuration of the application.
                return pelvatraLog.ConfigureLog4Net(false, null, false, true, false);
            }
            catch (Exception)
            {
            }

            // Reached only when the wrapper threw.
            return false;
        }

        /// <summary>
        /// Entry point kept minimal: the resolve hook is installed first and all real work lives in
        /// MainHelper. The runtime resolves the assemblies a method refers to when that method is
        /// first compiled, so the code using the database and JSON libraries sits in a separate
        /// method that is compiled only after the hook exists.
        /// </summary>
        static void Main(string[] args)
        {
            // Must run before MainHelper is called; moving any of MainHelper's code into Main
            // could make the runtime look for those assemblies before the hook is able to answer.
            MyResolveAssembly.HookAssemblyResolveEvent(AppDomain.CurrentDomain);
            MainHelper(args);
        }

        /// <summary>
        /// Drives the whole run: arguments, logging, database settings, then the three exports. It
        /// returns early, with nothing exported, when ParseArguments reports help, an unknown
        /// switch or an exception.
        /// </summary>
        static void MainHelper(string[] args)
        {
            // Parsing comes first so that /? and /help print usage without touching the logger or
            // any database.
            if (!ParseArguments(args))
                return;
            // Logging is configured only after parsing has succeeded, and its result is ignored.
            ConfigureLogger();

            // Retrieve local database.
            Link.GetOmegaSqlSettings(false, ref GlobalVariables.g_SQLDbCfgInfo, true);
            // The Omega and SIEM settings are both written into the same g_SQLDbCfgInfo structure,
            // passed by ref, so this second call receives the structure as the first call left it.
            Link.GetSIEMSqlSettings(false, ref GlobalVariables.g_SQLDbCfgInfo, true);
            // Alert-mechanism settings go to a separate structure and are looked up relative to
            // the ACU home directory.
            Link.GetAAMSqlSettings(ref GlobalVariables.g_ACU_SQLDbCfgInfo, true, GlobalVariables.GetACUHomeDir());

            // Each connection string passes through MaskConnectionString before it reaches the
            // log, so the unmasked string is not written there.
            log.Info(Utilities.PairValues("SQL Connection String", Utilities.MaskConnectionString(PelvatraOmega_COPIA.GetConnectionString()), 40));
            log.Info(Utilities.PairValues("Pelvatra Alert Mechanism Database", Utilities.MaskConnectionString(AAM_COPIA.GetConnectionString()), 40));
            log.Info(Utilities.PairValues("Pelvatra Atlas Database", Utilities.MaskConnectionString(PelvatraAtlas_COPIA.GetConnectionString()), 40));
            // The three exports write to separate folders. Nothing in this chain catches
            // exceptions, so a failed query or write in one export ends the run and the exports
            // after it are skipped.
            ExportOmega();
            ExportACU();
            ExportAtlas();
        }

        /// <summary>
        /// Prints both usage forms, with the executable's file name taken from the entry assembly's
        /// location so the text matches however the program file is named.
        /// </summary>
        static void ShowUsage()
        {
            string dllName = System.IO.Path.GetFileName(Assembly.GetEntryAssembly().Location);
            Console.WriteLine("Usage: {0} [/help | /?]", dllName);
            // Only the '=' form is printed, although the parser also accepts ':' as the separator.
            Console.WriteLine("Usage: {0} [/path=xxxx] [/engine_alias=xxxx]", dllName);
        }

        /// <summary>
        /// Reads the switches into GlobalVariables and settles the export folder. Returns true when
        /// the export should go on; false after printing usage, on the first unknown argument, or
        /// when anything throws. Switch names are matched without regard to case but values keep
        /// their case, and a later /path or /engine_alias replaces an earlier one.
        /// </summary>
        static bool ParseArguments(string[] args)
        {
            try
            {
                // Arguments are handled in order, so a /? placed after an unknown switch is never
                // reached and the unknown switch decides the outcome.
                foreach (string arg in args)
                {
                    // '/?' is compared exactly; '/help' is compared after lowercasing, so '/HELP'
                    // and '/Help' also show usage.
                    if ((arg == "/?") || (arg.ToLower() == "/help"))
                    {
                        ShowUsage();
                        return false;
                    }
                    // Both '=' and ':' are accepted as the separator between switch and value.
                    if (arg.ToLower().StartsWith("/path=") || arg.ToLower().StartsWith("/path:"))
                    {
                        // '/path=' and '/path:' have the same length, so cutting six characters
                        // strips either form: '/PATH:D:\out' yields 'D:\out'. An empty value, as
                        // in '/path=', leaves the path empty and the default below applies.
                        GlobalVariables.g_ExportPath = arg.Substring("/path=".Length);
                        continue;
                    }
                    if (arg.ToLower().StartsWith("/engine_alias=") || arg.ToLower().StartsWith("/engine_alias:"))
                    {
                        // Same cut at fourteen characters, covering both '/engine_alias=' and
                        // '/engine_alias:'; the text after the separator is stored as given.
                        GlobalVariables.g_EngineAlias = arg.Substring("/engine_alias=".Length);
                        continue;
                    }
                    // Any other argument stops the run before logging is configured and before
                    // anything is exported.
                    log.ErrorFormat("Unknown argument: {0}", arg);
                    return false;
                }
                // With no path given, the executable's own directory is used; a given path that
                // does not exist is created here, including any missing parent folders.
                if (String.IsNullOrEmpty(GlobalVariables.g_ExportPath))
                    GlobalVariables.g_ExportPath = Utilities.GetCurrentAssemblyDirectory();
                else if (!System.IO.Directory.Exists(GlobalVariables.g_ExportPath))
                    System.IO.Directory.CreateDirectory(GlobalVariables.g_ExportPath);
                // Reached only after every argument was recognised and the export folder exists.
                return true;
            }
            catch (Exception e)
            {
                // Errors such as an invalid path or a failed CreateDirectory end up here and are
                // logged as fatal, together with the stack trace.
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, e.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", e.StackTrace);
            }
            // Only reached after an exception; help and unknown arguments return earlier.
            return false;
        }

        /// <summary>
        /// Writes the GSO, location, contact, policy, report, rule, relator and network-scan tables
        /// into JSON\Omega. The folder is deleted with its contents and recreated first, so files
        /// from an earlier run never mix with this one, and a table with no rows gets no file, so a
        /// missing file means the table was empty. Five contexts are opened in turn: three GSO
        /// contexts, one SIEM context and one Omega context.
        /// </summary>
        static void ExportOmega()
        {
            // Backslash separators are hard-coded, so the folder layout follows Windows path
            // rules.
            String path = GlobalVariables.g_ExportPath + @"\JSON\Omega";
            if (System.IO.Directory.Exists(path))
            {
                // Recursive delete; if it throws, for example because a file in the folder is in
                // use, the run ends here.
                System.IO.Directory.Delete(path, true);
            }
            System.IO.Directory.CreateDirectory(path);

            // The using block disposes the context even when a write throws, though the exception
            // still ends the run.
            using (ArgentGSO_DataContext dbContext = PelvatraGSO_COPIA.GetDbContext(null))
            {
                // Rows are sorted by name so that repeated exports of unchanged data list records
                // in the same order. The rows are copied into a list before the context is
                // disposed, and Count() on that list is just its element count.
                var items = dbContext.omegagsos.OrderBy(a => a.name).ToList<OmegaGSOTable>();
                if (items.Count() > 0)
                {
                    // ReferenceLoopHandling.Ignore makes Json.NET skip a property that points back
                    // to an object already being serialized instead of throwing, so entities that
                    // refer to each other are written without endless nesting. JToken.ToString()
                    // writes the result indented.
                    System.IO.File.WriteAllText(path + @"\gso.json", JToken.FromObject(items, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                    log.InfoFormat("Successfully export GSO (record count: {0})", items.Count());
                }
            }
            // A fresh GSO context for each table; every earlier list was fully read before its
            // context was disposed.
            using (ArgentGSO_DataContext dbContext = PelvatraGSO_COPIA.GetDbContext(null))
            {
                var items = dbContext.omegalocations.OrderBy(a => a.name).ToList<OmegaLocationTable>();
                if (items.Count() > 0)
                {
                    System.IO.File.WriteAllText(path + @"\location.json", JToken.FromObject(items, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                    log.InfoFormat("Successfully export Location (record count: {0})", items.Count());
                }
            }
            using (ArgentGSO_DataContext dbContext = PelvatraGSO_COPIA.GetDbContext(null))
            {
                var items = dbContext.omegacontacts.OrderBy(a => a.name).ToList<OmegaContactTable>();
                if (items.Count() > 0)
                {
                    System.IO.File.WriteAllText(path + @"\contact.json", JToken.FromObject(items, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                    log.InfoFormat("Successfully export Contact (record count: {0})", items.Count());
                }
            }
            // Policies come from the SIEM database but are written into the same Omega folder.
            using (NorveNexContext dbContext = PelvatraSIEM_COPIA.GetDbContext(null))
            {
                var items = dbContext.policys.OrderBy(a => a.name).ToList<PolicyTable>();
                if (items.Count() > 0)
                {
                    System.IO.File.WriteAllText(path + @"\policy.json", JToken.FromObject(items, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                    log.InfoFormat("Successfully export GSO (record count: {0})", items.Count());
                }
            }
            // A single Omega context serves all the remaining queries, which run one after
            // another.
            using (TorsaTorContext dbContext = PelvatraOmega_COPIA.GetDbContext(null))
            {
                var items = dbContext.omegareports.OrderBy(a => a.name).ToList<OmegaReportTable>();
                if (items.Count() > 0)
                {
                    System.IO.File.WriteAllText(path + @"\report.json", JToken.FromObject(items, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                    log.InfoFormat("Successfully export Reports (record count: {0})", items.Count());
                }

                // Report definitions go to their own file, separate from the report list written
                // just above.
                var rdls = dbContext.omegardls.OrderBy(a => a.name).ToList<OmegaRDLTable>();
                if (rdls.Count() > 0)
                {
                    System.IO.File.WriteAllText(path + @"\rdl.json", JToken.FromObject(rdls, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                    log.InfoFormat("Successfully export Report RDLs (record count: {0})", rdls.Count());
                }

                // omegabaselinerules holds several rule kinds; OfType keeps only rows of one
                // derived type, so each kind lands in its own file. Example: a row of type
                // OmegaRuleSLATable appears in sla.json and is left out by the SSL certificate
                // filter that follows.
                var sla = dbContext.omegabaselinerules.OfType<OmegaRuleSLATable>().OrderBy(a => a.name).ToList<OmegaRuleSLATable>();
                if (sla.Count() > 0)
                {
                    System.IO.File.WriteAllText(path + @"\sla.json", JToken.FromObject(sla, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                    log.InfoFormat("Successfully export Service Level Agreement Rules (record count: {0})", sla.Count());
                }

                var sslCert = dbContext.omegabaselinerules.OfType<OmegaRuleSSLCertTable>().OrderBy(a => a.name).ToList<OmegaRuleSSLCertTable>();
                if (sslCert.Count() > 0)
                {
                    System.IO.File.WriteAllText(path + @"\sslcert.json", JToken.FromObject(sslCert, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                    log.InfoFormat("Successfully export SSL Certificate Rules (record count: {0})", sslCert.Count());
                }

                var cmd = dbContext.omegabaselinerules.OfType<OmegaRuleCommandTable>().OrderBy(a => a.name).ToList<OmegaRuleCommandTable>();
                if (cmd.Count() > 0)
                {
                    System.IO.File.WriteAllText(path + @"\command.json", JToken.FromObject(cmd, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                    log.InfoFormat("Successfully export System Command Rules (record count: {0})", cmd.Count());
                }

                var reg = dbContext.omegabaselinerules.OfType<OmegaRuleRegTable>().OrderBy(a => a.name).ToList<OmegaRuleRegTable>();
                if (reg.Count() > 0)
                {
                    System.IO.File.WriteAllText(path + @"\registry.json", JToken.FromObject(reg, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                    log.InfoFormat("Successfully export System Registry Rules (record count: {0})", reg.Count());
                }

                var prt = dbContext.omegabaselinerules.OfType<OmegaRulePrinterTable>().OrderBy(a => a.name).ToList<OmegaRulePrinterTable>();
                if (prt.Count() > 0)
                {
                    System.IO.File.WriteAllText(path + @"\printer.json", JToken.FromObject(prt, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                    log.InfoFormat("Successfully export Printer Rules (record count: {0})", prt.Count());
                }

                var wus = dbContext.omegabaselinerules.OfType<OmegaRuleWUSTable>().OrderBy(a => a.name).ToList<OmegaRuleWUSTable>();
                if (wus.Count() > 0)
                {
                    System.IO.File.WriteAllText(path + @"\wus.json", JToken.FromObject(wus, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                    log.InfoFormat("Successfully export WUS Rules (record count: {0})", wus.Count());
                }

                var file = dbContext.omegabaselinerules.OfType<OmegaRuleFileTable>().OrderBy(a => a.name).ToList<OmegaRuleFileTable>();
                if (file.Count() > 0)
                {
                    System.IO.File.WriteAllText(path + @"\file.json", JToken.FromObject(file, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                    log.InfoFormat("Successfully export System File Rules (record count: {0})", file.Count());
                }

                var connect = dbContext.omegabaselinerules.OfType<OmegaRuleConnectTable>().OrderBy(a => a.name).ToList<OmegaRuleConnectTable>();
                if (connect.Count() > 0)
                {
                    System.IO.File.WriteAllText(path + @"\connect.json", JToken.FromObject(connect, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                    log.InfoFormat("Successfully export System Connectivity Rules (record count: {0})", connect.Count());
                }

                var ps = dbContext.omegabaselinerules.OfType<OmegaRulePSTable>().OrderBy(a => a.name).ToList<OmegaRulePSTable>();
                if (ps.Count() > 0)
                {
                    System.IO.File.WriteAllText(path + @"\ps.json", JToken.FromObject(ps, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                    log.InfoFormat("Successfully export PowerShell Rules (record count: {0})", ps.Count());
                }

                var wmi = dbContext.omegabaselinerules.OfType<OmegaRuleWMITable>().OrderBy(a => a.name).ToList<OmegaRuleWMITable>();
                if (wmi.Count() > 0)
                {
                    System.IO.File.WriteAllText(path + @"\wmi.json", JToken.FromObject(wmi, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                    log.InfoFormat("Successfully export WMI Rules (record count: {0})", wmi.Count());
                }

                var unix = dbContext.omegabaselinerules.OfType<OmegaRuleUnixTable>().OrderBy(a => a.name).ToList<OmegaRuleUnixTable>();
                if (unix.Count() > 0)
                {
                    System.IO.File.WriteAllText(path + @"\unix.json", JToken.FromObject(unix, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                    log.InfoFormat("Successfully export LINUX/Unix Rules (record count: {0})", unix.Count());
                }
                
                var down = dbContext.omegabaselinerules.OfType<OmegaRuleDownTable>().OrderBy(a => a.name).ToList<OmegaRuleDownTable>();
                if (down.Count() > 0)
                {
                    System.IO.File.WriteAllText(path + @"\down.json", JToken.FromObject(down, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                    log.InfoFormat("Successfully export System Down Rules (record count: {0})", down.Count());
                }

                var service = dbContext.omegabaselinerules.OfType<OmegaRuleServiceTable>().OrderBy(a => a.name).ToList<OmegaRuleServiceTable>();
                if (service.Count() > 0)
                {
                    System.IO.File.WriteAllText(path + @"\service.json", JToken.FromObject(service, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                    log.InfoFormat("Successfully export Service Rules (record count: {0})", service.Count());
                }

                var proc = dbContext.omegabaselinerules.OfType<OmegaRuleProcTable>().OrderBy(a => a.name).ToList<OmegaRuleProcTable>();
                if (proc.Count() > 0)
                {
                    System.IO.File.WriteAllText(path + @"\proc.json", JToken.FromObject(proc, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                    log.InfoFormat("Successfully export Program Rules (record count: {0})", proc.Count());
                }

                var perf = dbContext.omegabaselinerules.OfType<OmegaRulePerfTable>().OrderBy(a => a.name).ToList<OmegaRulePerfTable>();
                if (perf.Count() > 0)
                {
                    System.IO.File.WriteAllText(path + @"\perf.json", JToken.FromObject(perf, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                    log.InfoFormat("Successfully export Performance Rules (record count: {0})", perf.Count());
                }

                // Relators are a separate set, queried without a type filter.
                var relators = dbContext.omegarelators.OrderBy(a => a.name).ToList<OmegaRelatorTable>();
                if (relators.Count() > 0)
                {
                    System.IO.File.WriteAllText(path + @"\relator.json", JToken.FromObject(relators, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                    log.InfoFormat("Successfully export Relators (record count: {0})", relators.Count());
                }

                // Network scans use the same OfType split as the rules, with one file per scan
                // kind.
                var networkScanAD = dbContext.omeganetworkscans.OfType<OmegaNetworkScanADTable>().OrderBy(a => a.name).ToList<OmegaNetworkScanADTable>();
                if (networkScanAD.Count() > 0)
                {
                    System.IO.File.WriteAllText(path + @"\networkscan_ad.json", JToken.FromObject(networkScanAD, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                    log.InfoFormat("Successfully export Active Directory Network Scan (record count: {0})", networkScanAD.Count());
                }

                var networkScanPrinter = dbContext.omeganetworkscans.OfType<OmegaNetworkScanPrinterTable>().OrderBy(a => a.name).ToList<OmegaNetworkScanPrinterTable>();
                if (networkScanPrinter.Count() > 0)
                {
                    System.IO.File.WriteAllText(path + @"\networkscan_printer.json", JToken.FromObject(networkScanPrinter, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                    log.InfoFormat("Successfully export Printer Network Scan (record count: {0})", networkScanPrinter.Count());
                }

                var networkScanCluster = dbContext.omeganetworkscans.OfType<OmegaNetworkScanClusterTable>().OrderBy(a => a.name).ToList<OmegaNetworkScanClusterTable>();
                if (networkScanCluster.Count() > 0)
                {
                    System.IO.File.WriteAllText(path + @"\networkscan_cluster.json", JToken.FromObject(networkScanCluster, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                    log.InfoFormat("Successfully export Browser Network Scan (record count: {0})", networkScanCluster.Count());
                }

                var networkScanIP = dbContext.omeganetworkscans.OfType<OmegaNetworkScanIPTable>().OrderBy(a => a.name).ToList<OmegaNetworkScanIPTable>();
                if (networkScanIP.Count() > 0)
                {
                    System.IO.File.WriteAllText(path + @"\networkscan_ip.json", JToken.FromObject(networkScanIP, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                    log.InfoFormat("Successfully export IP Network Scan (record count: {0})", networkScanIP.Count());
                }

                var networkScanSnmp = dbContext.omeganetworkscans.OfType<OmegaNetworkScanSnmpTable>().OrderBy(a => a.name).ToList<OmegaNetworkScanSnmpTable>();
                if (networkScanSnmp.Count() > 0)
                {
                    System.IO.File.WriteAllText(path + @"\networkscan_snmp.json", JToken.FromObject(networkScanSnmp, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                    log.InfoFormat("Successfully export SNMP Network Scan (record count: {0})", networkScanSnmp.Count());
                }

                var networkScanVim = dbContext.omeganetworkscans.OfType<OmegaNetworkScanVimTable>().OrderBy(a => a.name).ToList<OmegaNetworkScanVimTable>();
                if (networkScanVim.Count() > 0)
                {
                    System.IO.File.WriteAllText(path + @"\networkscan_vim.json", JToken.FromObject(networkScanVim, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                    log.InfoFormat("Successfully export Vim Network Scan (record count: {0})", networkScanVim.Count());
                }
            }
        }

        /// <summary>
        /// Same delete-and-recreate pattern for JSON\Atlas, exporting only the monitoring groups
        /// from the Atlas database; an empty table leaves the folder empty.
        /// </summary>
        static void ExportAtlas()
        {
            String path = GlobalVariables.g_ExportPath + @"\JSON\Atlas";
            if (System.IO.Directory.Exists(path))
            {
                System.IO.Directory.Delete(path, true);
            }
            System.IO.Directory.CreateDirectory(path);
            // The context is obtained through PelvatraAtlas_COPIA, the same helper whose
            // connection string MainHelper logged.
            using (QuaroViaContext dbContext = PelvatraAtlas_COPIA.GetDbContext(null))
            {
                var items = dbContext.monitoringgroups.OrderBy(a => a.name).ToList<MonitoringGroupTable>();
                if (items.Count() > 0)
                {
                    System.IO.File.WriteAllText(path + @"\mgroup.json", JToken.FromObject(items, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                    log.InfoFormat("Successfully export Monitoring Groups (record count: {0})", items.Count());
                }
            }
        }

        /// <summary>
        /// Exports alert definitions, macros, holidays and calendars into JSON\ACU. Alerts are
        /// split by derived type, like the Omega rules. The alert files are serialized with default
        /// settings, under which Json.NET throws on a reference loop, while the macro, holiday and
        /// calendar files use ReferenceLoopHandling.Ignore. Holidays and calendars come from a
        /// separate calendar context but share the ACU folder.
        /// </summary>
        static void ExportACU()
        {
            String path = GlobalVariables.g_ExportPath + @"\JSON\ACU";
            if (System.IO.Directory.Exists(path))
            {
                System.IO.Directory.Delete(path, true);
            }
            System.IO.Directory.CreateDirectory(path);
            // All alert and macro queries run on this one alert-mechanism context.
            using (AAM_DataContext dbContext = AAM_COPIA.GetDbContext(null))
            {
                // Every alert kind comes from the single alerts set, and each OfType filter picks
                // one kind; the file name records which kind it is.
                var alertBeeps = dbContext.alerts.OfType<AlertBeepTable>().OrderBy(a => a.name).ToList<AlertBeepTable>();
                if (alertBeeps.Count() > 0)
                {
                    // No serializer is passed here, so JToken.FromObject uses Json.NET's default
                    // settings.
                    System.IO.File.WriteAllText(path + @"\alert_beep.json", JToken.FromObject(alertBeeps).ToString());
                    log.InfoFormat("Successfully export System Alarm alerts (record count: {0})", alertBeeps.Count());
                }

                var alertEmails = dbContext.alerts.OfType<AlertEmailTable>().OrderBy(a => a.name).ToList<AlertEmailTable>();
                if (alertEmails.Count() > 0)
                {
                    System.IO.File.WriteAllText(path + @"\alert_email.json", JToken.FromObject(alertEmails).ToString());
                    log.InfoFormat("Successfully export Email alerts (record count: {0})", alertEmails.Count());
                }

                var alertSMSs = dbContext.alerts.OfType<AlertSMSTable>().OrderBy(a => a.name).ToList<AlertSMSTable>();
                if (alertSMSs.Count() > 0)
                {
                    System.IO.File.WriteAllText(path + @"\alert_sms.json", JToken.FromObject(alertSMSs).ToString());
                    log.InfoFormat("Successfully export SMS alerts (record count: {0})", alertSMSs.Count());
                }

                var alertEventLogs = dbContext.alerts.OfType<AlertEventLogTable>().OrderBy(a => a.name).ToList<AlertEventLogTable>();
                if (alertEventLogs.Count() > 0)
                {
                    System.IO.File.WriteAllText(path + @"\alert_evtlog.json", JToken.FromObject(alertEventLogs).ToString());
                    log.InfoFormat("Successfully export Event Log alerts (record count: {0})", alertEventLogs.Count());
                }

                var alertHelpDesks = dbContext.alerts.OfType<AlertHelpDeskTable>().OrderBy(a => a.name).ToList<AlertHelpDeskTable>();
                if (alertHelpDesks.Count() > 0)
                {
                    System.IO.File.WriteAllText(path + @"\alert_helpdesk.json", JToken.FromObject(alertHelpDesks).ToString());
                    log.InfoFormat("Successfully export Help Desk alerts (record count: {0})", alertHelpDesks.Count());
                }

                var alertMessages = dbContext.alerts.OfType<AlertMessageTable>().OrderBy(a => a.name).ToList<AlertMessageTable>();
                if (alertMessages.Count() > 0)
                {
                    System.IO.File.WriteAllText(path + @"\alert_message.json", JToken.FromObject(alertMessages).ToString());
                    log.InfoFormat("Successfully export Network Message alerts (record count: {0})", alertMessages.Count());
                }

                var alertSnmps = dbContext.alerts.OfType<AlertSnmpTable>().OrderBy(a => a.name).ToList<AlertSnmpTable>();
                if (alertSnmps.Count() > 0)
                {
                    // SNMP alert rows are written to alert_trap.json.
                    System.IO.File.WriteAllText(path + @"\alert_trap.json", JToken.FromObject(alertSnmps).ToString());
                    log.InfoFormat("Successfully export Snmp Trap alerts (record count: {0})", alertSnmps.Count());
                }

                var alertTweets = dbContext.alerts.OfType<AlertTweetTable>().OrderBy(a => a.name).ToList<AlertTweetTable>();
                if (alertTweets.Count() > 0)
                {
                    System.IO.File.WriteAllText(path + @"\alert_tweet.json", JToken.FromObject(alertTweets).ToString());
                    log.InfoFormat("Successfully export Tweet alerts (record count: {0})", alertTweets.Count());
                }

                var alertPss = dbContext.alerts.OfType<AlertPSTable>().OrderBy(a => a.name).ToList<AlertPSTable>();
                if (alertPss.Count() > 0)
                {
                    System.IO.File.WriteAllText(path + @"\alert_ps.json", JToken.FromObject(alertPss).ToString());
                    log.InfoFormat("Successfully export PS Action alerts (record count: {0})", alertPss.Count());
                }

                var alertSqls = dbContext.alerts.OfType<AlertSqlTable>().OrderBy(a => a.name).ToList<AlertSqlTable>();
                if (alertSqls.Count() > 0)
                {
                    System.IO.File.WriteAllText(path + @"\alert_sql.json", JToken.FromObject(alertSqls).ToString());
                    log.InfoFormat("Successfully export SQL Action alerts (record count: {0})", alertSqls.Count());
                }

                var alertCommands = dbContext.alerts.OfType<AlertCommandTable>().OrderBy(a => a.name).ToList<AlertCommandTable>();
                if (alertCommands.Count() > 0)
                {
                    System.IO.File.WriteAllText(path + @"\alert_command.json", JToken.FromObject(alertCommands).ToString());
                    log.InfoFormat("Successfully export System Command Action alerts (record count: {0})", alertCommands.Count());
                }

                var alertReboots = dbContext.alerts.OfType<AlertRebootTable>().OrderBy(a => a.name).ToList<AlertRebootTable>();
                if (alertReboots.Count() > 0)
                {
                    System.IO.File.WriteAllText(path + @"\alert_reboot.json", JToken.FromObject(alertReboots).ToString());
                    log.InfoFormat("Successfully export System Command Action alerts (record count: {0})", alertReboots.Count());
                }

                var alertServices = dbContext.alerts.OfType<AlertServiceTable>().OrderBy(a => a.name).ToList<AlertServiceTable>();
                if (alertServices.Count() > 0)
                {
                    System.IO.File.WriteAllText(path + @"\alert_service.json", JToken.FromObject(alertServices).ToString());
                    log.InfoFormat("Successfully export Windows Service Action alerts (record count: {0})", alertServices.Count());
                }

                var alertUnixs = dbContext.alerts.OfType<AlertUnixActionTable>().OrderBy(a => a.name).ToList<AlertUnixActionTable>();
                if (alertUnixs.Count() > 0)
                {
                    System.IO.File.WriteAllText(path + @"\alert_unix.json", JToken.FromObject(alertUnixs).ToString());
                    log.InfoFormat("Successfully export UNIX/Linux Script Action alerts (record count: {0})", alertUnixs.Count());
                }

                // Macro tables are separate sets, read without type filters and serialized with
                // reference loops ignored.
                var macroAlerts = dbContext.macroalerts.OrderBy(a => a.name).ToList<MacroAlertTable>();
                if (macroAlerts.Count() > 0)
                {
                    System.IO.File.WriteAllText(path + @"\alert_macro.json", JToken.FromObject(macroAlerts, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                    log.InfoFormat("Successfully export Alert Macros (record count: {0})", macroAlerts.Count());
                }

                var macroEmails = dbContext.macroemails.OrderBy(a => a.name).ToList<MacroEmailTable>();
                if (macroEmails.Count() > 0)
                {
                    System.IO.File.WriteAllText(path + @"\email_macro.json", JToken.FromObject(macroEmails, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                    log.InfoFormat("Successfully export Email Macros (record count: {0})", macroEmails.Count());
                }

                var macroSMSs = dbContext.macrosmss.OrderBy(a => a.name).ToList<MacroSMSTable>();
                if (macroSMSs.Count() > 0)
                {
                    System.IO.File.WriteAllText(path + @"\sms_macro.json", JToken.FromObject(macroSMSs, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                    log.InfoFormat("Successfully export SMS Macros (record count: {0})", macroSMSs.Count());
                }

                var macroServices = dbContext.macroservices.OrderBy(a => a.name).ToList<MacroServiceTable>();
                if (macroServices.Count() > 0)
                {
                    System.IO.File.WriteAllText(path + @"\service_macro.json", JToken.FromObject(macroServices, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                    log.InfoFormat("Successfully export Service Macros (record count: {0})", macroServices.Count());
                }

                var macroUsers = dbContext.macrousers.OrderBy(a => a.name).ToList<MacroUserTable>();
                if (macroUsers.Count() > 0)
                {
                    System.IO.File.WriteAllText(path + @"\user_macro.json", JToken.FromObject(macroUsers, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                    log.InfoFormat("Successfully export User Macros (record count: {0})", macroUsers.Count());
                }
            }
            // A second context from the calendar data layer, opened after the alert context has
            // been disposed; its files go into the ACU folder created above.
            using (CAL_DataContext dbContext = CAL_COPIA.GetDbContext(null))
            {
                var holidays = dbContext.holidays.OrderBy(a => a.name).ToList<HolidayTable>();
                if (holidays.Count() > 0)
                {
                    System.IO.File.WriteAllText(path + @"\holiday.json", JToken.FromObject(holidays, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                    log.InfoFormat("Successfully export Holidays (record count: {0})", holidays.Count());
                }

                // Calendars are written after holidays; each file is skipped when its table is
                // empty.
                var calendars = dbContext.calendars.OrderBy(a => a.name).ToList<CalendarTable>();
                if (calendars.Count() > 0)
                {
                    System.IO.File.WriteAllText(path + @"\calendar.json", JToken.FromObject(calendars, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                    log.InfoFormat("Successfully export Calendars (record count: {0})", calendars.Count());
                }
            }
        }
    }
}
