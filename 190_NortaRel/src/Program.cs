/*
 * Seeds the Omega and shared CMDB-X databases with synthetic load-test data: numbered test nodes,
 * one monitoring group, a set of relators and, on request, 60 days of resolved console events with
 * their instances and alert memos. MainHelper parses the switches into static fields, confirms the
 * Omega service exists locally, loads both SQL configurations, stops the service, rewrites two
 * baseline rules from JSON, then deletes earlier test data before adding new data. Each Clear step
 * matches rows by the same name prefixes, or the group name, that the Add steps generate. That
 * match is what lets the tool be rerun without piling up duplicates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.IO;

using System.Diagnostics;

using Microsoft.Win32;
using DrareVel;
using TalbeVo;

using log4net;
using log4net.Appender;
using log4net.Config;

using Newtonsoft.Json;

using ObnoLia;
using TorsaTor;
using TorsaTor.Models;

using AAM_DAL;
using AAM_DATA;
using AAM_DATA.Models;

using JalroRio;
using QuaroVia;
using QuaroVia.Models;

using GarroLia;

using ElsaLia;

using PelvatraRTCore;

namespace NortaRel
{
    class Program
    {
        /// <summary>
        /// Shared by every static method here, including ParseArguments, which logs before
        /// ConfigureLogger has run.
        /// </summary>
        static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Used both as the monitoring group's name and as the group each test relator points at;
        /// ClearMonitoringGroup deletes by this exact name.
        /// </summary>
        const string MGTestName = "&MG_TEST_ALL_WINDOWS";
        /// <summary>
        /// Filled by reference in MainHelper through Link.GetOmegaSqlSettings; the g_AAM_ variant
        /// below is filled the same way by Link.GetAAMSqlSettings.
        /// </summary>
        static SQLDbCfgInfo g_SQLDbCfgInfo = new SQLDbCfgInfo();
        static SQLDbCfgInfo g_AAM_SQLDbCfgInfo = new SQLDbCfgInfo();
        /// <summary>
        /// Passed unchanged to both SQL settings loaders; no switch sets it.
        /// </summary>
        static bool g_bSqlLog = false;

        // defaults
        static int g_iNodeCount = 1000;
        /// <summary>
        /// Controls both how many REL_TEST_ relators are created and the divisor used to spread
        /// events in AddEvents.
        /// </summary>
        static int g_iRelatorCount = 4;
        /// <summary>
        /// Becomes each relator's repeat interval, in hours.
        /// </summary>
        static int g_iInterval = 3;
        /// <summary>
        /// Set by /sla; chooses which rule name every test relator is bound to.
        /// </summary>
        static bool g_bSLA = false;
        /// <summary>
        /// Null unless /events= is given; the lifted comparisons g_iEventsOnly &gt; 0 are false for
        /// null, so events are cleared and added only for a positive value.
        /// </summary>
        static int? g_iEventsOnly = null;

        /// <summary>
        /// Target hosts assigned round-robin to the test nodes' NETBIOS field; AddCMDBXNodes falls
        /// back to the local machine name when this is null or empty.
        /// </summary>
        static string[] g_RealMachines = null;

        /// <summary>
        /// Printed only when ParseArguments returns false, meaning help was requested or a switch
        /// was rejected.
        /// </summary>
        static void ShowUsage()
        {
            string strExeName = Path.GetFileName(Assembly.GetEntryAssembly().Location);
            Console.WriteLine("Usage: {0} [/help | /?]", strExeName);
            Console.WriteLine("Usage: {0} [/nodes=nnn] [/relators=nnn] [/interval=nnn] [/machines=xxx,xxx...] [/sla] [/events=xxxxxx]",
                strExeName);
        }

        /// <summary>
        /// Writes each recognised switch straight into the static fields and returns true only if
        /// every argument is accepted; if a switch repeats, the last one wins.
        /// </summary>
        static bool ParseArguments(string[] args)
        {
            try
            {
                string strArg;

                for (int i = 0; i < args.Length; i++)
                {
                    // Lowercasing makes switches case-insensitive, but it also lowercases the
                    // values, so names given with /machines= are stored in lowercase.
                    strArg = args[i].ToLower();

                    if (strArg == "/help" || strArg == "/?")
                        return false;
                    else if (strArg == "/sla")
                    {
                        g_bSLA = true;
                    }
                    else if (strArg.StartsWith("/nodes="))
                    {
                        // TryParse writes into the global directly; on failure it leaves 0 there,
                        // but the false return ends the run before the value is used.
                        if (!int.TryParse(strArg.Substring("/nodes=".Length), out g_iNodeCount))
                        {
                            log.ErrorFormat("Invalid argument: {0}", strArg);
                            return false;
                        }
                    }
                    else if (strArg.StartsWith("/relators="))
                    {
                        if (!int.TryParse(strArg.Substring("/relators=".Length), out g_iRelatorCount))
                        {
                            log.ErrorFormat("Invalid argument: {0}", strArg);
                            return false;
                        }
                    }
                    else if (strArg.StartsWith("/interval="))
                    {
                        if (!int.TryParse(strArg.Substring("/interval=".Length), out g_iInterval))
                        {
                            log.ErrorFormat("Invalid argument: {0}", strArg);
                            return false;
                        }
                    }
                    else if (strArg.StartsWith("/machines="))
                    {
                        // Splits on commas and trims each name, so "/machines=a, b" yields "a" and
                        // "b"; empty entries are kept as empty strings.
                        g_RealMachines = Array.ConvertAll<string, string>(strArg.Substring("/machines=".Length).Split(new[] {','}),
                            (p) => p.Trim()).ToArray();
                    }
                    else if (strArg.StartsWith("/events="))
                    {
                        // Parsed into a local first because the target field is a nullable int,
                        // which cannot be an out argument for int.TryParse.
                        int iEventsOnly;
                        if (!int.TryParse(strArg.Substring("/events=".Length), out iEventsOnly))
                        {
                            log.ErrorFormat("Invalid argument: {0}", strArg);
                            return false;
                        }

                        g_iEventsOnly = iEventsOnly;
                    }
                    else
                    {
                        log.ErrorFormat("Invalid argument: {0}", strArg);
                        return false;
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, e.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", e.StackTrace);
            }

            // Reached only after an exception, so a parse failure of any kind also leads to the
            // usage text.
            return false;
        }

        /// <summary>
        /// Checks the local machine for the Omega service and returns the directory part of its
        /// registered binary path.
        /// </summary>
        private static bool TestOmegaServiceInstalled(out string installPath)
        {
            installPath = string.Empty;
            if (!ServiceInstaller.ServiceIsInstalled(Environment.MachineName, "PelvatraOmegaService"))
                return false;

            ServiceInfo targetInfo = ServiceInstaller.GetServiceInfo(Environment.MachineName, "PelvatraOmegaService");
            installPath = System.IO.Path.GetDirectoryName(targetInfo.binaryPathName);

            return true;
        }

        /// <summary>
        /// A JSON file placed beside the running assembly overrides the copy embedded as resource
        /// NortaRel.JSON.&lt;name&gt;. If neither exists, the resource stream is null and the
        /// StreamReader constructor throws.
        /// </summary>
        static StreamReader GetJsonStreamReader(string json)
        {
            string jsonFile = Utilities.GetCurrentAssemblyDirectory() + string.Format("\\{0}", json);
            if (File.Exists(jsonFile))
                return new StreamReader(jsonFile);

            return new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(string.Format("NortaRel.JSON.{0}", json)));
        }

        /// <summary>
        /// Replaces the baseline rule whose name matches the one in sla.json; the removal and the
        /// insert are committed by a single SaveChanges.
        /// </summary>
        static void PrepareSLARule()
        {
            string strJson;
            using (StreamReader reader = GetJsonStreamReader("sla.json"))
                strJson = reader.ReadToEnd();

            var rule = JsonConvert.DeserializeObject<OmegaRuleSLATable>(strJson);
            using (TorsaTorContext db = PelvatraOmega_COPIA.GetDbContext(null))
            {
                OmegaBaselineRuleTable existRule = db.omegabaselinerules.Where(m => m.name == rule.name).FirstOrDefault();
                if (existRule != null)
                    db.omegabaselinerules.Remove(existRule);

                // The header is initialised and the checksum computed only after every field of
                // the rule is set, so the checksum reflects the final record.
                rule.record_header.Initialize(true, null);
                rule.record_header.md5_checksum = rule.calculateCheckSum();
                db.omegabaselinerules.Add(rule);
                db.SaveChanges();
            }
        }

        /// <summary>
        /// Does for down.json what PrepareSLARule does for sla.json.
        /// </summary>
        static void PrepareDownRule()
        {
            string strJson;
            using (StreamReader reader = GetJsonStreamReader("down.json"))
                strJson = reader.ReadToEnd();

            var rule = JsonConvert.DeserializeObject<OmegaRuleDownTable>(strJson);
            using (TorsaTorContext db = PelvatraOmega_COPIA.GetDbContext(null))
            {
                OmegaBaselineRuleTable existRule = db.omegabaselinerules.Where(m => m.name == rule.name).FirstOrDefault();
                if (existRule != null)
                    db.omegabaselinerules.Remove(existRule);

                rule.record_header.Initialize(true, null);
                rule.record_header.md5_checksum = rule.calculateCheckSum();
                db.omegabaselinerules.Add(rule);
                db.SaveChanges();
            }
        }

        /// <summary>
        /// Uses raw SQL with a LIKE pattern to remove every CMDB-X entity whose name starts with
        /// TEST_NODE_, the prefix AddCMDBXNodes gives each node; "_" is itself a one-character
        /// wildcard in LIKE.
        /// </summary>
        static void ClearCMDBXNodes()
        {
            using (QuaroViaContext db = PelvatraAtlas_COPIA.GetDbContext(null))
            {
                string sqlCmd = String.Format(@"DELETE FROM [{0}].[{1}] WHERE NAME LIKE 'TEST_NODE_%'", "dbo", "VALNEVO_CMDBX_ENTITY");
                db.Database.ExecuteSqlCommand(sqlCmd);
            }

            log.Info("Cleared CMDB-X Test Nodes");
        }

        static void ClearMonitoringGroup()
        {
            using (QuaroViaContext db = PelvatraAtlas_COPIA.GetDbContext(null))
            {
                // The group name goes in as parameter @p0 rather than being formatted into the SQL
                // text.
                string sqlCmd = String.Format(@"DELETE FROM [{0}].[{1}] WHERE NAME = @p0", "dbo", "VALNEVO_MONITORING_GROUP");
                db.Database.ExecuteSqlCommand(sqlCmd, MGTestName);
            }

            log.Info("Cleared Test Monitoring Groups");
        }

        static void ClearRelator()
        {
            // Matches the REL_TEST_ prefix that AddRelators uses, so relators with other names are
            // left alone.
            PelvatraOmega_COPIA.Delete<OmegaRelatorTable>(m => m.name.StartsWith("REL_TEST_"));

            log.Info("Cleared Test Relators");
        }

        static void ClearEvents()
        {
            // Deletes only rows that match both the test node prefix and the test relator prefix,
            // mirroring how AddEvents names its console entries.
            AAM_COPIA.Delete<EventConsoleTable>(m => m.Machine.StartsWith("TEST_NODE_") && m.Relator.StartsWith("REL_TEST_"));
        }

        /// <summary>
        /// Adds g_iNodeCount windows entities, each tagged with the licensed product vendor that
        /// the test monitoring group's query selects.
        /// </summary>
        static void AddCMDBXNodes()
        {
            int iCountInTransaction = 0;

            if (g_RealMachines == null || g_RealMachines.Length == 0)
            {
                // Writes the default back into the global, so the fallback also holds for any
                // later reader.
                g_RealMachines = new List<string>() { Environment.MachineName }.ToArray();
            }

            int iRealMachineCount = g_RealMachines.Length;
            Console.Write("Populating CMDB-X Test Nodes...");

            using (QuaroViaContext db = PelvatraAtlas_COPIA.GetDbContext(null))
            {
                for (int i = 0; i < g_iNodeCount; i++)
                {
                    // With two machines a and b and five nodes, NETBIOS runs a, b, a, b, a. Names
                    // are zero-padded to six digits, so i = 0 gives TEST_NODE_000001.
                    WindowServerTable newEntity = new WindowServerTable
                    {
                        uuid = Guid.NewGuid(),
                        name = string.Format("TEST_NODE_{0:000000}", i + 1),
                        NETBIOS = g_RealMachines[i % iRealMachineCount],
                        OS = "Windows 2016 Server",
                        entity_type = "windows",
                        network_group = "First Network Group",
                        bWS = false,
                        entitylicensedproducts = new List<EntityLicensedProductTable>()
                    };

                    {
                        // This vendor string is the link the monitoring group's SQL joins on;
                        // changing it here alone would leave the nodes out of the group.
                        newEntity.entitylicensedproducts.Add(new EntityLicensedProductTable()
                        {
                            uuid = Guid.NewGuid(),
                            mother_uuid = newEntity.uuid,
                            Vendor = "Pelvatra Omega Baseline"
                        });
                    }

                    newEntity.record_header.Initialize(true, null);
                    newEntity.record_header.md5_checksum = newEntity.calculateCheckSum();
                    db.entitys.Add(newEntity);
                    iCountInTransaction++;

                    // Commits in batches of 100 and prints one dot each time. For 250 nodes, the
                    // saves happen at 100 and 200, and the tail save below writes the last 50,
                    // giving three dots.
                    if (iCountInTransaction >= 100)
                    {
                        db.SaveChanges();
                        iCountInTransaction = 0;
                        Console.Write(".");
                    }
                }

                // Commits the remainder that did not fill a full batch of 100.
                if (iCountInTransaction > 0)
                {
                    db.SaveChanges();
                    Console.Write(".");
                }

                Console.WriteLine();

                log.InfoFormat("Populated");
            }
        }

        /// <summary>
        /// Inserts the single group named MGTestName. Its query picks entities of type windows that
        /// carry the Omega Baseline licensed product, which covers the nodes added just before.
        /// </summary>
        static void AddMonitoringGroup()
        {
            using (QuaroViaContext db = PelvatraAtlas_COPIA.GetDbContext(null))
            {
                MonitoringGroupTable entity = new MonitoringGroupTable()
                {
                    uuid = Guid.NewGuid(),
                    name = MGTestName,
                    sql_query = "SELECT NAME FROM VALNEVO_CMDBX_ENTITY, VALNEVO_CMDBX_ENTITY_LICENSED_PRODUCT\r\nWHERE VALNEVO_CMDBX_ENTITY.UUID=VALNEVO_CMDBX_ENTITY_LICENSED_PRODUCT.MOTHER_UUID AND VALNEVO_CMDBX_ENTITY.ENTITY_TYPE='windows'\r\nAND VALNEVO_CMDBX_ENTITY_LICENSED_PRODUCT.VENDOR IN ('Pelvatra Omega Baseline')\r\nORDER BY NAME",

                };
                entity.record_header.Initialize(true, null);
                entity.record_header.md5_checksum = entity.calculateCheckSum();
                db.monitoringgroups.Add(entity);
                db.SaveChanges();

                log.InfoFormat("Added Monitoring Group '{0}'", MGTestName);
            };
        }

        /// <summary>
        /// Creates g_iRelatorCount relators. Each gets one monitoring group link, one rule, one
        /// schedule and one alert, and each is saved separately through PelvatraOmega_COPIA.Add.
        /// </summary>
        static void AddRelators()
        {
            for (int i = 0; i < g_iRelatorCount; i++)
            {
                OmegaRelatorTable newRelator = new OmegaRelatorTable()
                {
                    uuid = Guid.NewGuid(),
                    name = string.Format("REL_TEST_{0:000000}", i + 1),
                    testmode = g_iEventsOnly > 0 ? true : false
                };
                {
                    newRelator.omegarelatormgroups = new List<OmegaRelatorMGroupTable>();
                    newRelator.omegarelatormgroups.Add(new OmegaRelatorMGroupTable()
                    {
                        mgroup = MGTestName,
                        engine = "{Dynamic}"
                    });

                    newRelator.omegarelatorrules = new List<OmegaRelatorRuleTable>();
                    newRelator.omegarelatorrules.Add(new OmegaRelatorRuleTable()
                    {
                        uuid = Guid.NewGuid(),
                        mother_uuid = newRelator.uuid,
                        rule = g_bSLA ? "SLA_DOUBLE_CHECK" : "NDE_API_CONNECT"
                    });

                    newRelator.omegarelatorschedules = new List<OmegaRelatorScheduleTable>();
                    newRelator.omegarelatorschedules.Add(new OmegaRelatorScheduleTable()
                    {
                        uuid = Guid.NewGuid(),
                        mother_uuid = newRelator.uuid,
                        dynamic = true,
                        start_time = "00:00:00",
                        repeat_every = g_iInterval,
                        repeat_every_unit = (int)TellaVo.RelatorSchedule.Interval_Unit.HOUR,
                        repeat_until = "23:59:59"
                    });

                    newRelator.omegarelatoralerts = new List<OmegaRelatorAlertTable>();
                    newRelator.omegarelatoralerts.Add(new OmegaRelatorAlertTable()
                    {
                        uuid = Guid.NewGuid(),
                        mother_uuid = newRelator.uuid,
                        alert = "ALARM_DEMO",
                        rank = 1
                    });

                    PelvatraOmega_COPIA.Add<OmegaRelatorTable>(newRelator);
                    log.InfoFormat("Added Relator '{0}'", newRelator.name);
                }
            }
        }

        /// <summary>
        /// Adds one console event for each node and relator pair. Each event gets resolved
        /// instances spaced evenly from 60 days ago up to now, and each instance carries one alert
        /// memo.
        /// </summary>
        static void AddEvents()
        {
            Console.WriteLine("Adding Events...");

            int iSavedCount = 0;

            // Integer division spreads the requested total over all pairs, clamped to at least 1.
            // For /events=8000 with 1000 nodes and 4 relators, 8000 / 1000 / 4 = 2.
            int iEventCountForOneRelatorOneNode = g_iEventsOnly.Value / g_iNodeCount / g_iRelatorCount;
            if (iEventCountForOneRelatorOneNode <= 0)
                iEventCountForOneRelatorOneNode = 1;

            DateTime dt = DateTime.UtcNow.Subtract(TimeSpan.FromDays(60));
            // 86400 minutes is 60 days, so the step splits the 60-day window into that many slots.
            // With 2 per pair the step is 43200 minutes, and instances fall at 60 and 30 days ago.
            // With /events=1000, 1000 nodes and 4 relators the count clamps to 1, so 4000
            // instances are written, more than the 1000 requested.
            TimeSpan ts = TimeSpan.FromMinutes(86400 / iEventCountForOneRelatorOneNode);

            using (AAM_DataContext db = AAM_COPIA.GetDbContext(null))
            {
                for (int i = 0; i < g_iNodeCount; i++)
                {
                    for (int j = 0; j < g_iRelatorCount; j++)
                    {
                        // These names follow the same patterns as AddCMDBXNodes and AddRelators,
                        // which is what lets ClearEvents find them again.
                        string machine = string.Format("TEST_NODE_{0:000000}", i + 1);
                        string relator = string.Format("REL_TEST_{0:000000}", j + 1);
                        string rule = "PRF_DEMO";

                        EventConsoleTable eventConsole = new EventConsoleTable()
                        {
                            uuid = Utilities.NewSequentialGuid(),
                            LatestRecordTimeUtc = DateTime.UtcNow,
                            LatestAlertTimeUtc = DateTime.UtcNow,
                            LatestIssueTimeUtc = DateTime.UtcNow,
                            LatestStatusChangeTimeUtc = DateTime.UtcNow,
                            Application = "Windows",
                            Machine = machine,
                            Rule = rule,
                            RuleCategory = "Windows Performance Rule",
                            Relator = relator,
                            ConsoleComment = "*** TEST ***",
                            ShortDescription = @"\Processor(_Total)\% Processor Time > 0...",
                            LongDescription = "\\\\testhost.example\\Processor(_Total)\\% Processor Time = 10.40 (> 0)\n\\\\testhost.example\\Processor(0)\\% Processor Time = 1.30 (> 0)\n\\\\testhost.example\\Processor(1)\\% Processor Time = 22.71 (> 0)\n\\\\testhost.example\\Processor(2)\\% Processor Time = 25.05 (> 0)\n\\\\testhost.example\\Processor(3)\\% Processor Time = 17.45 (> 0)\n\\\\testhost.example\\Processor(4)\\% Processor Time = 13.71 (> 0)\n\\\\testhost.example\\Processor(5)\\% Processor Time = 4.03 (> 0)\n\\\\testhost.example\\Processor(6)\\% Processor Time = 40.74 (> 0)\n\\\\testhost.example\\Processor(7)\\% Processor Time = 7.76 (> 0)",
                            Status = (int)AAMCommon.AAM_Console_Event_Status.RESOLVED,
                            Scheduler = Environment.MachineName,
                            Executor = Environment.MachineName,
                            Vendor = "Pelvatra Omega Baseline",
                            PendingInstanceCount = 1
                        };
                        eventConsole.record_header.Initialize(true, null);
                        eventConsole.record_header.md5_checksum = eventConsole.calculateCheckSum();
                        db.eventconsoles.Add(eventConsole);

                        eventConsole.eventinstances = new List<EventInstanceTable>();

                        int iCountInTransaction = 0;

                        // The loop bound is DateTime.UtcNow read again on each pass, so the last
                        // instance is always earlier than the moment the loop ends.
                        for (DateTime testtime = dt; testtime < DateTime.UtcNow; testtime += ts)
                        {
                            EventInstanceTable eventInstance = new EventInstanceTable()
                            {
                                uuid = Utilities.NewSequentialGuid(),
                                mother_uuid = eventConsole.uuid,
                                RecordTimeUtc = testtime,
                                AlertTimeUtc = testtime,
                                AlertFireTimeUtc = testtime,
                                RequestAccount = Environment.UserName,
                                RequestServer = Environment.MachineName,
                                Scheduler = Environment.MachineName,
                                Engine = Environment.MachineName,
                                ConsoleComment = "*** TEST ***",
                                ShortDescription = @"\Processor(_Total)\% Processor Time > 0...",
                                LongDescription = "\\\\testhost.example\\Processor(_Total)\\% Processor Time = 10.40 (> 0)\n\\\\testhost.example\\Processor(0)\\% Processor Time = 1.30 (> 0)\n\\\\testhost.example\\Processor(1)\\% Processor Time = 22.71 (> 0)\n\\\\testhost.example\\Processor(2)\\% Processor Time = 25.05 (> 0)\n\\\\testhost.example\\Processor(3)\\% Processor Time = 17.45 (> 0)\n\\\\testhost.example\\Processor(4)\\% Processor Time = 13.71 (> 0)\n\\\\testhost.example\\Processor(5)\\% Processor Time = 4.03 (> 0)\n\\\\testhost.example\\Processor(6)\\% Processor Time = 40.74 (> 0)\n\\\\testhost.example\\Processor(7)\\% Processor Time = 7.76 (> 0)",
                                Priority = (int)AAMCommon.AAM_Console_Event_Priority.LOW,
                                bHandled = true,
                            };
                            {
                                eventInstance.eventalertmemos = new List<EventAlertMemoTable>();
                                eventInstance.eventalertmemos.Add(new EventAlertMemoTable()
                                {
                                    uuid = Utilities.NewSequentialGuid(),
                                    mother_uuid = eventInstance.uuid,
                                    AlertName = "ALARAM_DEMO",
                                    AlertFireTimeUtc = testtime,
                                    AlertSubmitTimeUtc = testtime,
                                    AlertFireStatus = (int)AAMCommon.AAM_Console_Alert_Status.SUCCESS,
                                    bEscalation = false,
                                    Memo = "Successfully Fired Beep Alarm"
                                });

                                eventConsole.eventinstances.Add(eventInstance);
                                iSavedCount++;
                                Console.Write(".");
                            }

                            // The counter is checked before it is incremented, so SaveChanges runs
                            // on every 31st instance of a pair and the count then restarts at 0.
                            if (iCountInTransaction >= 30)
                            {
                                db.SaveChanges();
                                iCountInTransaction = 0;
                            }
                            else
                                iCountInTransaction++;
                        }

                        // Flushes the instances left over after the last full batch for this pair.
                        if (iCountInTransaction > 0)
                        {
                            db.SaveChanges();
                        }

                        Console.WriteLine();
                        // iSavedCount keeps accumulating across all pairs and is shown against the
                        // requested total. The two can differ because of integer division and the
                        // minimum of one instance per pair.
                        Console.WriteLine("Added: {0:n0} of Total {1:n0}", iSavedCount, g_iEventsOnly.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Returns false instead of throwing if configuration fails; MainHelper ignores the result,
        /// so the run goes on either way.
        /// </summary>
        static bool ConfigureLogger()
        {
            bool success = false;
            try
            {
                Log4NetWrapper log4NetWrapper = new Log4NetWrapper();
                success = log4NetWrapper.ConfigureLog4Net(false, null, false, true, false);
            }
            catch (Exception)
            {
                success = false;
            }

            return success;
        }

        static void Main(string[] args)
        {
            // Installs the assembly resolve hook before MainHelper is called. That way the hook is
            // already in place when MainHelper's dependencies are loaded.
            MyResolveAssembly.HookAssemblyResolveEvent(AppDomain.CurrentDomain);
            MainHelper(args);
        }

        static void MainHelper(string[] args)
        {
            try
            {
                // Arguments are parsed before anything else, so help or a bad switch exits without
                // touching a service or a database.
                if (!ParseArguments(args))
                {
                    ShowUsage();
                    return;
                }

                ConfigureLogger();

                string installPath = string.Empty;
                // Stops with an informational message when the Omega service is not registered on
                // this machine; installPath is not used after this check.
                if (!TestOmegaServiceInstalled(out installPath))
                {
                    log.Info("Pelvatra Omega is not installed at local machine");
                    return;
                }

                // The Omega settings must be loaded here, because every Prepare, Clear and Add
                // step that follows opens a database context.
                Link.GetOmegaSqlSettings(false, ref g_SQLDbCfgInfo, g_bSqlLog, null);
                log.Info(Utilities.PairValues("SQL Connection String", Utilities.MaskConnectionString(PelvatraOmega_COPIA.GetConnectionString(), false), 40));
                
                string strHomePath;
                if (!Utilities.GetHomePathByReg("Software\\Pelvatra\\PELVATRA_ALERT_MECHANISM", string.Empty, out strHomePath))
                {
                    // Without the registry entry, the home path falls back to a share named
                    // PelvatraAlertMechanism on the local machine.
                    strHomePath = string.Format(@"\\{0}\{1}", Environment.MachineName, "PelvatraAlertMechanism");
                }

                Link.GetAAMSqlSettings(ref g_AAM_SQLDbCfgInfo, g_bSqlLog, strHomePath);
                log.Info(Utilities.PairValues("Shared SQL Database", Utilities.MaskConnectionString(PelvatraAtlas_COPIA.GetConnectionString(), false), 40));

                log.Info("Stopping Pelvatra Omega Service...");
                // The Omega service is stopped before its rules and relators are rewritten. It is
                // not restarted here.
                ServiceInstaller.StopService(Environment.MachineName, "PelvatraOmegaService", true);
                log.Info("Stopped");

                PrepareSLARule();
                PrepareDownRule();

                // Old test data is removed before new data is added, so a rerun with different
                // counts does not leave rows from the previous run behind.
                ClearRelator();
                ClearMonitoringGroup();
                ClearCMDBXNodes();

                if (g_iEventsOnly > 0)
                    ClearEvents();

                // Nodes come before the group, and the group before the relators that name it.
                // Events are added last because they refer to node and relator names.
                AddCMDBXNodes();
                AddMonitoringGroup();
                AddRelators();

                if (g_iEventsOnly > 0)
                    AddEvents();
            }
            catch (Exception e)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, e.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", e.StackTrace);
            }
        }
    }

    /// <summary>
    /// Gives the log4net base class the product name and version used when logging is configured.
    /// </summary>
    internal class Log4NetWrapper : Log4NetWrapperBase
    {
        public override string GetProductName()
        {
            // Reads the product attribute of the executing assembly, while GetProductVersion below
            // reads the version of the entry assembly.
            AssemblyProductAttribute product =
                (AssemblyProductAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(),
                typeof(AssemblyProductAttribute), false);

            return product.Product;
        }

        public override string GetProductVersion()
        {
            return Assembly.GetEntryAssembly().GetName().Version.ToString();
        }
    }
}
