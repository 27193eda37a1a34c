/*
 * AOFMainDll.ProgramDll: the Forecaster's main process (AOFMain.exe, kept running by AOFSvc).
 * It opens the AOF database on the back end that SQLConfig.xml (or the registry hive) of its home names,
 * then reads the performance work orders (011 AOFWO) dropped into the WO folder (WorkOrder.GetWOFolder; the
 * home's WO folder where that names no local path) into the data-point tables: one PRD_MOTHER row per
 * machine/object/counter/instance/datastore with its running figures, one PRD_DAUGHTER_RAW row per point; the row of
 * each data store written to (if it has one) is marked used.
 * A work order that can't be read is set aside as <name>.BAD. Args: /ENGINE_ALIAS:name, /HOME:dir.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using AOF_DAL;
using AOF_DATA.Models;
using AOFWO;
using DrareVel;
using log4net;
using RalriTor;

namespace AOFMainDll
{
    public static class ProgramDll
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Set by /ENGINE_ALIAS: and upper-cased there; while empty, EngineName falls back to the
        /// machine name.
        /// </summary>
        public static string g_EngineAlias = string.Empty;
        public static string g_HomeDir = null;
        public static string EngineName => string.IsNullOrEmpty(g_EngineAlias) ? Environment.MachineName : g_EngineAlias;

        public static string WODir
        {
            get
            {
                if (!string.IsNullOrEmpty(g_HomeDir))
                    return Path.Combine(g_HomeDir, "WO");
                // Without a home directory, a folder path starting with two backslashes (a UNC
                // share) is replaced by a WO folder beside the assembly; any other path is used as
                // returned.
                string wo = WorkOrder.GetWOFolder(null);
                return wo.StartsWith(@"\\") ? Path.Combine(Utilities.GetCurrentAssemblyDirectory(), "WO") : wo;
            }
        }

        public static int MainHelper(string[] args)
        {
            // Prefixes are matched case-insensitively, a later argument of the same kind overrides
            // an earlier one, and unrecognised arguments are ignored; for example
            // /engine_alias:east sets the alias to EAST, while the /HOME: value keeps its case.
            foreach (string arg in args)
            {
                if (arg.ToUpper().StartsWith("/ENGINE_ALIAS:"))
                    g_EngineAlias = arg.Substring("/ENGINE_ALIAS:".Length).ToUpper();
                else if (arg.ToUpper().StartsWith("/HOME:"))
                    g_HomeDir = arg.Substring("/HOME:".Length);
            }

            log4net.Config.BasicConfigurator.Configure();
            try
            {
                if (!OpenDatabase(g_HomeDir ?? Utilities.GetCurrentAssemblyDirectory()))
                    return 1;

                // AOFSvc signals this event to stop its daughter
                var stop = new EventWaitHandle(false, EventResetMode.ManualReset, AOFCommon.Constants.AOFWebApiEventName + "@" + EngineName);
                // Cancelling the default termination lets Ctrl+C set the same event, so the loop
                // ends normally and returns 0; the event name includes EngineName, so each alias
                // has its own stop signal.
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                log.InfoFormat("AOFMain {0} reads work orders from {1}", EngineName, WODir);

                // Runs a pass at once, then waits up to one second for the stop signal before the
                // next; a stop raised during a pass is seen only when that pass returns.
                do
                {
                    ProcessWorkOrders();
                }
                while (!stop.WaitOne(1000));
                return 0;
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                return 1;
            }
        }

        public static bool OpenDatabase(string home)
        {
            if (!SQLConfigInfo.GetSqlSettings(out SQLType sqlType, out string server, out string database, out SQLMILogonOption? sqlmi, out string logon,
                    out string password, out bool trust, out bool encrypt, out string extra, AOFCommon.Constants.AOFRegHive, home))
            {
                log.Error("No SQL configuration for the Forecaster");
                return false;
            }

            bool bOK;
            // SQLite and SQL Server Compact use only the database name; every other type is
            // treated as SQL Server, and the managed-instance option is passed as its enum
            // description or as null when absent.
            switch (sqlType)
            {
                case SQLType.SQLite:
                    bOK = AOF_COPIA.Initialize(AOF_DBType.SQLite, AOF_COPIA.GetSqliteJson(database), extra);
                    break;
                case SQLType.SQLServerCompact:
                    bOK = AOF_COPIA.Initialize(AOF_DBType.SQLServerCompact, AOF_COPIA.GetSqlServerCompactJson(database), extra);
                    break;
                default:
                    bOK = AOF_COPIA.Initialize(AOF_DBType.SQLServer, AOF_COPIA.GetSqlServerJson(server, database,
                        sqlmi.HasValue ? Utilities.GetEnumDescription(sqlmi.Value) : null, logon, password, trust, encrypt), extra);
                    break;
            }
            // The && skips CheckDatabase when Initialize failed.
            return bOK && AOF_COPIA.CheckDatabase();
        }

        /// <summary>Reads every work order in the WO folder once; returns the number of data points stored.</summary>
        public static int ProcessWorkOrders()
        {
            string dir = WODir;
            if (!Directory.Exists(dir))
                Directory.CreateDirectory(dir);

            int count = 0;
            // Only top-level .xml files are picked up, so files renamed to .BAD are not read
            // again.
            foreach (string xml in Directory.GetFiles(dir, "*.xml"))
            {
                WorkOrder wo = WorkOrder.ReadXml(xml, out bool bCanBeRetried, out string err);
                if (wo == null)
                {
                    log.ErrorFormat("Failed to read WO: {0} ({1})", xml, err);
                    // A failure that may be retried leaves the file in place for the next pass a
                    // second later; otherwise any older .BAD copy is deleted first because
                    // File.Move fails when the target exists.
                    if (!bCanBeRetried)
                    {
                        if (File.Exists(xml + ".BAD"))
                            File.Delete(xml + ".BAD");
                        File.Move(xml, xml + ".BAD");
                    }
                    continue;
                }

                // One context per work order; the file is deleted only after the block completes,
                // so an exception leaves it for a later run while counters already saved stay
                // saved.
                using (var ctx = AOF_COPIA.GetDbContext())
                {
                    foreach (OneMachineWO machine in wo.counters)
                        foreach (OnePerfCounterWO counter in machine.counters.Where(c => c.data.Count > 0))
                            count += StoreCounter(ctx, machine, counter);
                    // AOFPurge applies the retention of a data store used in the past 24 hours: mark the stores written to
                    foreach (string datastore in wo.counters.Where(m => m.counters.Any(c => c.data.Count > 0)).Select(m => m.datastore).Distinct())
                        AOF_COPIA.Update<DataStoreTable>(ctx, (c, ds) => ds.last_used_utc = DateTime.UtcNow, ds => ds.name == datastore, null, true);
                }
                File.Delete(xml);
                log.InfoFormat("Stored work order {0} of {1}", Path.GetFileName(xml), wo.request_server);
            }
            return count;
        }

        static int StoreCounter(AOF_DATA.AOF_DataContext ctx, OneMachineWO machine, OnePerfCounterWO counter)
        {
            // Empty and null instances are both stored and looked up as null, so they share one
            // mother row.
            string instance = string.IsNullOrEmpty(counter.perf_instance) ? null : counter.perf_instance;
            // Port and vendor are not part of the match; they are only written when a new mother
            // row is created.
            var mother = ctx.perfdatamothers.FirstOrDefault(m => m.machine == machine.machine && m.datastore == machine.datastore
                && m.perf_object == counter.perf_object && m.perf_counter == counter.perf_counter && m.perf_instance == instance);
            if (mother == null)
            {
                mother = new PerfDataMotherTable { machine = machine.machine, datastore = machine.datastore, port = counter.port, vendor = counter.vendor,
                    perf_object = counter.perf_object, perf_counter = counter.perf_counter, perf_instance = instance, total = 0 };
                AOF_COPIA.Add(ctx, mother);
            }

            // Points are taken oldest first and each folds into the running figures, e.g. total 2,
            // averval 10 and metric 16 give averval (10*2+16)/3 = 12 and total 3.
            foreach (OnePerfDataPointWO dp in counter.data.OrderBy(d => d.snaptime_utc))
            {
                int total = mother.total ?? 0;
                mother.averval = ((mother.averval ?? 0) * total + dp.metric) / (total + 1);
                // When total is 0 the point seeds max and min; otherwise maxval and minval must
                // already hold values, as an earlier point set them.
                mother.maxval = total == 0 ? dp.metric : Math.Max(mother.maxval.Value, dp.metric);
                mother.minval = total == 0 ? dp.metric : Math.Min(mother.minval.Value, dp.metric);
                mother.total = total + 1;
                if (!mother.start_snap_time_utc.HasValue || dp.snaptime_utc < mother.start_snap_time_utc)
                    mother.start_snap_time_utc = dp.snaptime_utc;
                // Uses >= so among points with the latest timestamp the last processed supplies
                // lastval; points older than the stored end time leave lastval alone.
                if (!mother.end_snap_time_utc.HasValue || dp.snaptime_utc >= mother.end_snap_time_utc)
                {
                    mother.end_snap_time_utc = dp.snaptime_utc;
                    mother.lastval = dp.metric;
                }
                ctx.Set<PerfDataDaughterRawTable>().Add(new PerfDataDaughterRawTable { mother_uuid = mother.uuid, metric = dp.metric, snap_time_utc = dp.snaptime_utc });
            }
            // Mother changes and all raw rows for this counter are written in one save; the return
            // is the number of points in the counter, all of which were added.
            ctx.SaveChanges();
            return counter.data.Count;
        }
    }
}
