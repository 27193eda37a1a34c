/*
 * Generates synthetic performance-counter work orders and writes them as XML into drop folders.
 * Arguments fill GlobalVariables, then Initialize picks default folders. The counter definitions
 * come either from an XML file or from a built-in list, which is also saved as a demo file. In
 * live mode the loop builds one data point per counter per machine at the current time and repeats
 * every interval. With a start time it instead backfills one point per minute over each time step
 * until it catches up with the clock, then exits; GenerateData fills each machine from the
 * definitions and WriteWO saves each work order to one folder.
 */
using System;
using System.Linq;
using System.Configuration;
using log4net;
using AOFWO;
using DrareVel;
using System.Threading;
using System.Reflection;
using PelvatraRTCore;
using System.Globalization;

namespace AOFTestData
{
    class Program
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        static void Main(string[] args)
        {
            // The resolve hook is installed here and the real work kept in MainHelper, so the
            // types MainHelper uses are loaded only after the hook is in place.
            MyResolveAssembly.HookAssemblyResolveEvent(AppDomain.CurrentDomain);

            MainHelper(args);
        }

        private static void MainHelper(string[] args)
        {
            try
            {
                // Arguments must be parsed first because Initialize uses /remote, /path and
                // /engine to choose the drop folders; either step returning false ends the
                // program.
                if (!ParseArguments(args))
                    return;
                if (!Initialize())
                    return;

                // Without /xml a built-in set of definitions is used: processor, memory, one
                // system-alive counter per machine, and a switch total plus twelve ports, each
                // port with its own alive counter. GenerateData replaces {machine} in an instance
                // with each machine name.
                if (string.IsNullOrEmpty(GlobalVariables.g_testdataxml))
                {
                    GlobalVariables.g_testdatainfo = new TestDataInfo();
                    GlobalVariables.g_testdatainfo.data.Add(new OneTestPerfInfo() { perf_object = "Processor", perf_counter = "% Processor Time", perf_instance = "_Total", averval = 30, maxval = 100, minval = 0 });
                    GlobalVariables.g_testdatainfo.data.Add(new OneTestPerfInfo() { perf_object = "Memory", perf_counter = "Page Faults/sec", perf_instance = null, averval = 90, maxval = 10000, minval = 0 });
                    GlobalVariables.g_testdatainfo.data.Add(new OneTestPerfInfo() { perf_object = "Service Level Agreement", perf_counter = "System Alive", perf_instance = "{machine}", averval = 97, maxval = 100, minval = 0 });

                    GlobalVariables.g_testdatainfo.data.Add(new OneTestPerfInfo() { perf_object = "SNMP Switch", perf_counter = "In/Out Mbits/second", perf_instance = "_Total", averval = 2, maxval = 10, minval = 0 });
                    GlobalVariables.g_testdatainfo.data.Add(new OneTestPerfInfo() { perf_object = "SNMP Switch", perf_counter = "In/Out Mbits/second", perf_instance = "Port 1 Gigabit Ethernet", averval = 0.5, maxval = 2.5, minval = 0 });
                    GlobalVariables.g_testdatainfo.data.Add(new OneTestPerfInfo() { perf_object = "Service Level Agreement", perf_counter = "System Alive", perf_instance = "{machine} (Port 1 Gigabit Ethernet)", averval = 97, maxval = 100, minval = 0 });
                    GlobalVariables.g_testdatainfo.data.Add(new OneTestPerfInfo() { perf_object = "SNMP Switch", perf_counter = "In/Out Mbits/second", perf_instance = "Port 2 Gigabit Ethernet", averval = 0.5, maxval = 2.5, minval = 0 });
                    GlobalVariables.g_testdatainfo.data.Add(new OneTestPerfInfo() { perf_object = "Service Level Agreement", perf_counter = "System Alive", perf_instance = "{machine} (Port 2 Gigabit Ethernet)", averval = 97, maxval = 100, minval = 0 });
                    GlobalVariables.g_testdatainfo.data.Add(new OneTestPerfInfo() { perf_object = "SNMP Switch", perf_counter = "In/Out Mbits/second", perf_instance = "Port 3 Gigabit Ethernet", averval = 0.5, maxval = 2.5, minval = 0 });
                    GlobalVariables.g_testdatainfo.data.Add(new OneTestPerfInfo() { perf_object = "Service Level Agreement", perf_counter = "System Alive", perf_instance = "{machine} (Port 3 Gigabit Ethernet)", averval = 97, maxval = 100, minval = 0 });
                    GlobalVariables.g_testdatainfo.data.Add(new OneTestPerfInfo() { perf_object = "SNMP Switch", perf_counter = "In/Out Mbits/second", perf_instance = "Port 4 Gigabit Ethernet", averval = 0.4, maxval = 2.5, minval = 0 });
                    GlobalVariables.g_testdatainfo.data.Add(new OneTestPerfInfo() { perf_object = "Service Level Agreement", perf_counter = "System Alive", perf_instance = "{machine} (Port 4 Gigabit Ethernet)", averval = 97, maxval = 100, minval = 0 });
                    GlobalVariables.g_testdatainfo.data.Add(new OneTestPerfInfo() { perf_object = "SNMP Switch", perf_counter = "In/Out Mbits/second", perf_instance = "Port 5 Gigabit Ethernet", averval = 0.5, maxval = 2.5, minval = 0 });
                    GlobalVariables.g_testdatainfo.data.Add(new OneTestPerfInfo() { perf_object = "Service Level Agreement", perf_counter = "System Alive", perf_instance = "{machine} (Port 5 Gigabit Ethernet)", averval = 97, maxval = 100, minval = 0 });
                    GlobalVariables.g_testdatainfo.data.Add(new OneTestPerfInfo() { perf_object = "SNMP Switch", perf_counter = "In/Out Mbits/second", perf_instance = "Port 6 Gigabit Ethernet", averval = 0.5, maxval = 2.5, minval = 0 });
                    GlobalVariables.g_testdatainfo.data.Add(new OneTestPerfInfo() { perf_object = "Service Level Agreement", perf_counter = "System Alive", perf_instance = "{machine} (Port 6 Gigabit Ethernet)", averval = 97, maxval = 100, minval = 0 });
                    GlobalVariables.g_testdatainfo.data.Add(new OneTestPerfInfo() { perf_object = "SNMP Switch", perf_counter = "In/Out Mbits/second", perf_instance = "Port 7 Gigabit Ethernet", averval = 0.5, maxval = 2.5, minval = 0 });
                    GlobalVariables.g_testdatainfo.data.Add(new OneTestPerfInfo() { perf_object = "Service Level Agreement", perf_counter = "System Alive", perf_instance = "{machine} (Port 7 Gigabit Ethernet)", averval = 97, maxval = 100, minval = 0 });
                    GlobalVariables.g_testdatainfo.data.Add(new OneTestPerfInfo() { perf_object = "SNMP Switch", perf_counter = "In/Out Mbits/second", perf_instance = "Port 8 Gigabit Ethernet", averval = 0.4, maxval = 2.5, minval = 0 });
                    GlobalVariables.g_testdatainfo.data.Add(new OneTestPerfInfo() { perf_object = "Service Level Agreement", perf_counter = "System Alive", perf_instance = "{machine} (Port 8 Gigabit Ethernet)", averval = 97, maxval = 100, minval = 0 });
                    GlobalVariables.g_testdatainfo.data.Add(new OneTestPerfInfo() { perf_object = "SNMP Switch", perf_counter = "In/Out Mbits/second", perf_instance = "Port 9 Gigabit Ethernet", averval = 0.5, maxval = 2.5, minval = 0 });
                    GlobalVariables.g_testdatainfo.data.Add(new OneTestPerfInfo() { perf_object = "Service Level Agreement", perf_counter = "System Alive", perf_instance = "{machine} (Port 9 Gigabit Ethernet)", averval = 97, maxval = 100, minval = 0 });
                    GlobalVariables.g_testdatainfo.data.Add(new OneTestPerfInfo() { perf_object = "SNMP Switch", perf_counter = "In/Out Mbits/second", perf_instance = "Port 10 Gigabit Ethernet", averval = 0.5, maxval = 2.5, minval = 0 });
                    GlobalVariables.g_testdatainfo.data.Add(new OneTestPerfInfo() { perf_object = "Service Level Agreement", perf_counter = "System Alive", perf_instance = "{machine} (Port 10 Gigabit Ethernet)", averval = 97, maxval = 100, minval = 0 });
                    GlobalVariables.g_testdatainfo.data.Add(new OneTestPerfInfo() { perf_object = "SNMP Switch", perf_counter = "In/Out Mbits/second", perf_instance = "Port 11 Gigabit Ethernet", averval = 0.5, maxval = 2.5, minval = 0 });
                    GlobalVariables.g_testdatainfo.data.Add(new OneTestPerfInfo() { perf_object = "Service Level Agreement", perf_counter = "System Alive", perf_instance = "{machine} (Port 11 Gigabit Ethernet)", averval = 97, maxval = 100, minval = 0 });
                    GlobalVariables.g_testdatainfo.data.Add(new OneTestPerfInfo() { perf_object = "SNMP Switch", perf_counter = "In/Out Mbits/second", perf_instance = "Port 12 Gigabit Ethernet", averval = 0.4, maxval = 2.5, minval = 0 });
                    GlobalVariables.g_testdatainfo.data.Add(new OneTestPerfInfo() { perf_object = "Service Level Agreement", perf_counter = "System Alive", perf_instance = "{machine} (Port 12 Gigabit Ethernet)", averval = 97, maxval = 100, minval = 0 });

                    // The built-in set is saved next to the executable as aputestdata_demo.xml, in
                    // the layout ReadXml reads, so it can be edited and passed back with /xml; a
                    // failed write is only logged.
                    GlobalVariables.g_testdatainfo.WriteXml(DrareVel.Utilities.GetCurrentAssemblyDirectory() + @"\aputestdata_demo.xml");
                }
                else
                {
                    bool bTmp;
                    // The retry flag is not looked at here: any read failure, including a file
                    // still locked after ReadXml's own retries, ends the program.
                    GlobalVariables.g_testdatainfo = TestDataInfo.ReadXml(GlobalVariables.g_testdataxml, out bTmp);
                    if (GlobalVariables.g_testdatainfo == null)
                    {
                        log.FatalFormat("Could not read control file: {0}", GlobalVariables.g_testdataxml);
                        return;
                    }
                }

                // t is the timestamp put on work orders and data points: the current UTC time in
                // live mode, or the /start or /lookback value in backfill mode.
                DateTime t;
                if (!GlobalVariables.g_start_utc.HasValue)
                {
                    t = DateTime.UtcNow;
                }
                else
                {
                    t = GlobalVariables.g_start_utc.Value;
                }

                // A single generator is shared by data generation and folder choice; it is seeded
                // from a new GUID so that separate runs produce different sequences.
                Random r = new Random(Guid.NewGuid().GetHashCode());
                // The loop exits only through the backfill break below or an exception; in live
                // mode it runs until the process is stopped.
                while (true)
                {
                    if(!GlobalVariables.g_start_utc.HasValue)
                    {
                        t = DateTime.UtcNow;
                    }
                    else
                    {
                        // Backfill stops once t reaches the current time. Example: start 00:00,
                        // step 10 minutes, clock at 00:25 writes rounds for 00:00, 00:10 and
                        // 00:20, then t becomes 00:30 and the loop ends; the last round holds
                        // points up to 00:29.
                        if(t >= DateTime.UtcNow)
                            break;
                        Console.WriteLine("{0}", t.ToString("yyyy-MM-dd HH:mm:ss (UTC)"));
                    }

                    // An explicit /machines list puts all listed machines into one work order per
                    // round. /machine_count clears the list, so whichever of the two arguments
                    // comes last decides which branch runs.
                    if (GlobalVariables.g_machines != null)
                    {
                        // request_datetime_utc carries the round's t, not the wall clock, so
                        // backfilled work orders are dated in the past.
                        WorkOrder wo = new WorkOrder() { request_server = Environment.MachineName, request_datetime_utc = t };
                        foreach (string machine in GlobalVariables.g_machines)
                        {
                            OneMachineWO o = new OneMachineWO() { machine = machine, datastore = GlobalVariables.g_datastore };
                            GenerateData(o, t, r);
                            wo.counters.Add(o);
                        }

                        // Backfill advances t by one step and pauses g_sleep milliseconds (300 by
                        // default) between work orders; live mode waits g_interval seconds and
                        // then takes a fresh timestamp.
                        WriteWO(wo, r);
                        if(GlobalVariables.g_start_utc.HasValue)
                        {
                            t += GlobalVariables.g_time_step;
                            Thread.Sleep(GlobalVariables.g_sleep);
                        }
                        else
                        {
                            Thread.Sleep(GlobalVariables.g_interval * 1000);
                        }
                    }
                    else
                    {
                        // With a prefix, each round writes g_jMax work orders of g_iMax machines,
                        // spreading the machine count across several files.
                        for(int j = 0; j < GlobalVariables.g_jMax; j++)
                        {
                            WorkOrder wo = new WorkOrder() { request_server = Environment.MachineName, request_datetime_utc = t };
                            for (int i = 1; i <= GlobalVariables.g_iMax; i++)
                            {
                                // Machines are numbered 1 to g_iMax*g_jMax across batches and
                                // padded to six digits. Example: prefix SRV, g_iMax 5, g_jMax 10:
                                // batch j=0 holds SRV_000001 to SRV_000005 and j=9 holds
                                // SRV_000046 to SRV_000050.
                                OneMachineWO o = new OneMachineWO() { machine = string.Format("{0}_{1:D6}", GlobalVariables.g_machine_prefix, i + j * GlobalVariables.g_iMax), datastore = GlobalVariables.g_datastore };
                                GenerateData(o, t, r);
                                wo.counters.Add(o);
                            }

                            WriteWO(wo, r);
                            if (GlobalVariables.g_start_utc.HasValue)
                            {
                                // In backfill each batch is followed by a fixed one-second pause;
                                // g_sleep does not apply on this path.
                                Thread.Sleep(1000);
                            }
                            else
                            {
                                // Live mode spreads the batches across the interval: 60 seconds
                                // with g_jMax 10 gives 6000 ms between batches, so a full round
                                // takes about one interval. The division is in whole milliseconds.
                                Thread.Sleep(GlobalVariables.g_interval * 1000 / GlobalVariables.g_jMax);
                            }
                        }

                        // t advances only after all batches of a round, so every batch in a round
                        // shares the same timestamp.
                        if (GlobalVariables.g_start_utc.HasValue)
                        {
                            t += GlobalVariables.g_time_step;
                        }
                    }
                }
            }
            catch (Exception x)
            {
                // Any exception escaping the loop is logged and ends the program.
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, x.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", x.StackTrace);
            }
        }

        /// <summary>
        /// Appends one counter per definition to the machine, copying object, counter and instance
        /// and filling data points shaped by the definition's min, max and average. In live mode
        /// each counter gets one point at t. In backfill mode it gets one point per minute from t
        /// up to but not including t plus the step, for example ten points for the default
        /// ten-minute step.
        /// </summary>
        private static void GenerateData(OneMachineWO machine, DateTime t, Random r)
        {
            try
            {
                foreach (OneTestPerfInfo info in GlobalVariables.g_testdatainfo.data)
                {
                    OnePerfCounterWO c = new OnePerfCounterWO() { perf_object = info.perf_object, perf_counter = info.perf_counter, perf_instance = info.perf_instance };
                    if(!string.IsNullOrEmpty(c.perf_instance))
                    {
                        // Instances such as '{machine} (Port 1 Gigabit Ethernet)' become
                        // per-machine names; null or empty instances, as for Memory, are left as
                        // they are.
                        c.perf_instance = c.perf_instance.Replace("{machine}", machine.machine);
                    }
                    // Alive counters are matched on object and counter name ignoring case, and
                    // they produce only 0 or 1 values.
                    bool bAlive = string.Compare(c.perf_object, "Service Level Agreement", true) == 0 && string.Compare(c.perf_counter, "System Alive", true) == 0;
                    // In live mode this condition is always true and the break at the end of the
                    // body limits it to one point; in backfill the range bound ends the loop.
                    for(DateTime tmp = t; !GlobalVariables.g_start_utc.HasValue || tmp < t + GlobalVariables.g_time_step; tmp += TimeSpan.FromMinutes(1))
                    {
                        if (bAlive)
                        {
                            // d is the average's position within the range, and each point is 1
                            // with probability d. Example: average 97, min 0, max 100 gives d
                            // 0.97, so about 97 percent of points are 1.
                            double d = (info.averval - info.minval) / (info.maxval - info.minval);
                            c.data.Add(new OnePerfDataPointWO() { metric = r.NextDouble() < d ? 1.0 : 0.0, snaptime_utc = tmp });
                        }
                        else
                        {
                            double d = (info.averval - info.minval) / (info.maxval - info.minval);
                            // Raising a uniform value in [0,1) to the power n = 1/d - 1 gives a
                            // mean of 1/(n+1) = d, so the scaled values average averval while
                            // staying between min and max. Example: Processor with average 30 over
                            // 0 to 100 gives d 0.3 and n about 2.33, so most values are low with a
                            // mean near 30. An average equal to max gives n 0, and every value
                            // then equals max.
                            double n = 1.0 / d - 1.0;
                            double value = Math.Pow(r.NextDouble(), n) * (info.maxval - info.minval) + info.minval;
                            // Values under 0.001 are written as exactly zero.
                            if (value < 0.001)
                                value = 0;
                            c.data.Add(new OnePerfDataPointWO() { metric = value, snaptime_utc = tmp });
                        }
                        if (!GlobalVariables.g_start_utc.HasValue)
                            break;
                    }
                    // The counter is added to the machine once its points are filled.
                    machine.counters.Add(c);
                }
            }
            catch (Exception x)
            {
                // An exception stops generation for this machine only: counters added before it
                // stay, and the caller still adds the machine to the work order.
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, x.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", x.StackTrace);
            }
        }

        /// <summary>
        /// Saves the work order into one drop folder through WriteXmlToFolder. When there are
        /// several folders, one is picked at random for each work order, so files spread across
        /// them.
        /// </summary>
        private static void WriteWO(WorkOrder wo, Random r)
        {
            try
            {
                string woFolder, fullFileName, tmpFileName;
                int index;
                if (GlobalVariables.g_woFolders.Count <= 1)
                {
                    index = 0;
                }
                else
                {
                    // Random.Next excludes its upper bound, so index runs from 0 to Count-1.
                    index = r.Next(0, GlobalVariables.g_woFolders.Count);
                }

                woFolder = GlobalVariables.g_woFolders[index];
                if(wo.WriteXmlToFolder(woFolder, out fullFileName, out tmpFileName))
                {
                    log.InfoFormat("Successfully saved Work Order file: {0}", fullFileName);
                }
                else
                {
                    // The failure is logged with the temporary file name that WriteXmlToFolder
                    // reported, and the caller carries on with the next work order.
                    log.ErrorFormat("Failed to save Work Order file to folder: {0} ({1})", woFolder, tmpFileName);
                }
            }
            catch (Exception x)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, x.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", x.StackTrace);
            }
        }

        /// <summary>
        /// Prints the argument forms for an explicit machine list, prefix and count with an
        /// interval, lookback backfill and start-time backfill.
        /// </summary>
        private static void ShowUsage()
        {
            string filename = System.IO.Path.GetFileName(Assembly.GetEntryAssembly().Location);
            Console.WriteLine("Usage: {0} [/help | /?]", filename);
            Console.WriteLine("Usage: {0} [/datastore:xxxx] [/machines:machine1,machine2..] [/engine:engine_1,engine_2..] [/interval:nnn] [/xml:counter_xml] [/path:wo_drop_path]", filename);
            Console.WriteLine("Usage: {0} [/datastore:xxxx] [/machine_prefix:xxx] [/machine_count:nnn] [/engine:engine_1,engine_2..] [/interval:nnn] [/xml:counter_xml] [/path:wo_drop_path]", filename);
            Console.WriteLine("Usage: {0} [/datastore:xxxx] [/machine_prefix:xxx] [/machine_count:nnn] [/engine:engine_1,engine_2..] [/lookback:nnn] [/step:nn] [/xml:counter_xml] [/path:wo_drop_path]", filename);
            Console.WriteLine("Usage: {0} [/datastore:xxxx] [/machine_prefix:xxx] [/machine_count:nnn] [/engine:engine_1,engine_2..] [\"/start:yyyy-MM-dd HH:mm:ss\"] [/step:nn] [/xml:counter_xml] [/path:wo_drop_path]", filename);
        }

        /// <summary>
        /// Processes arguments left to right and stores their values in GlobalVariables. Argument
        /// names match in any case, and values keep their case except the machine prefix. It
        /// returns false after help, an unknown or unparsable argument, or a failed final check. A
        /// later argument of the same kind overwrites an earlier one, except /engine and /path,
        /// which add up; /start and /lookback overwrite each other.
        /// </summary>
        private static bool ParseArguments(string[] args)
        {
            try
            {
                foreach (string arg in args)
                {
                    // /? must match exactly, while /help matches in any case.
                    if (arg == "/?" || arg.ToUpper() == "/HELP")
                    {
                        ShowUsage();
                        return false;
                    }
                    else if (string.Compare(arg, "/remote", true) == 0)
                    {
                        GlobalVariables.g_bRemote = true;
                    }
                    else if (arg.ToUpper().StartsWith("/ENGINE:"))
                    {
                        // Hosts are split on commas and each is added once; the duplicate check is
                        // case-sensitive, and this Split keeps empty entries.
                        string[] engines = arg.Substring("/ENGINE:".Length).Split(',');
                        foreach (string engine in engines)
                        {
                            if (GlobalVariables.g_hosts.IndexOf(engine) < 0)
                            {
                                GlobalVariables.g_hosts.Add(engine);
                            }
                        }
                    }
                    else if (arg.ToUpper().StartsWith("/DATASTORE:"))
                    {
                        GlobalVariables.g_datastore = arg.Substring("/DATASTORE:".Length);
                    }
                    else if (arg.ToUpper().StartsWith("/PATH:"))
                    {
                        // Each /path adds another drop folder for WriteWO to choose from.
                        GlobalVariables.g_woFolders.Add(arg.Substring("/PATH:".Length));
                    }
                    else if (arg.ToUpper().StartsWith("/XML:"))
                    {
                        GlobalVariables.g_testdataxml = arg.Substring("/XML:".Length);
                    }
                    else if (arg.ToUpper().StartsWith("/INTERVAL:"))
                    {
                        // The interval is in seconds and is parsed straight into the global.
                        if (!int.TryParse(arg.Substring("/INTERVAL:".Length), out GlobalVariables.g_interval))
                        {
                            Console.WriteLine("Could not parse argument: {0}", arg);
                            return false;
                        }
                    }
                    else if (arg.ToUpper().StartsWith("/MACHINES:"))
                    {
                        // Empty names from extra commas are dropped.
                        GlobalVariables.g_machines = arg.Substring("/MACHINES:".Length).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    }
                    else if (arg.ToUpper().StartsWith("/MACHINE_PREFIX:"))
                    {
                        // The prefix is upper-cased before it is used in machine names.
                        GlobalVariables.g_machine_prefix = arg.Substring("/MACHINE_PREFIX:".Length).ToUpper();
                    }
                    else if (arg.ToUpper().StartsWith("/MACHINE_COUNT:"))
                    {
                        int count;
                        if (!int.TryParse(arg.Substring("/MACHINE_COUNT:".Length), out count))
                        {
                            Console.WriteLine("Could not parse argument: {0}", arg);
                            return false;
                        }
                        // Clearing the list makes the prefix branch of the main loop apply.
                        GlobalVariables.g_machines = null;

                        // The count is split into g_jMax work orders of g_iMax machines. g_jMax
                        // starts at 1, 10 or 100 by size and is lowered until it divides the
                        // count. Example: 35 starts at 10 and drops to 7, giving 7 batches of 5. A
                        // prime such as 101 falls to 1 batch of 101, and 0 gives 1 batch with no
                        // machines.
                        if (count <= 10)
                        {
                            GlobalVariables.g_jMax = 1;
                        }
                        else if (count <= 100)
                        {
                            GlobalVariables.g_jMax = 10;
                        }
                        else
                        {
                            GlobalVariables.g_jMax = 100;
                        }
                        while (count % GlobalVariables.g_jMax != 0)
                            GlobalVariables.g_jMax--;
                        GlobalVariables.g_iMax = count / GlobalVariables.g_jMax;
                    }
                    else if (arg.ToLower().StartsWith("/start:"))
                    {
                        DateTime tmpDateTime;
                        // The value must be exactly 'yyyy-MM-dd HH:mm:ss' in the invariant
                        // culture, so the argument needs quotes for its space. The result has
                        // unspecified Kind; DateTime comparisons ignore Kind, so it is treated as
                        // UTC against DateTime.UtcNow.
                        if(DateTime.TryParseExact(arg.Substring("/start:".Length).ToUpper(), "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out tmpDateTime))
                        {
                            GlobalVariables.g_start_utc = tmpDateTime;
                        }
                        else
                        {
                            Console.WriteLine("Could not parse argument: {0}", arg);
                            return false;
                        }
                    }
                    else if (arg.ToLower().StartsWith("/lookback:"))
                    {
                        int i;
                        if (!int.TryParse(arg.Substring("/lookback:".Length), out i))
                        {
                            Console.WriteLine("Could not parse argument: {0}", arg);
                            return false;
                        }
                        // Backfill starts at midnight UTC the given number of days back;
                        // /lookback:0 starts at today's midnight.
                        GlobalVariables.g_start_utc = (DateTime.UtcNow - TimeSpan.FromDays(i)).Date;
                    }
                    else if (arg.ToLower().StartsWith("/step:"))
                    {
                        int i;
                        if (!int.TryParse(arg.Substring("/step:".Length), out i))
                        {
                            Console.WriteLine("Could not parse argument: {0}", arg);
                            return false;
                        }
                        // The step is in minutes and sets both how far t advances per round and
                        // how many one-minute points each counter gets.
                        GlobalVariables.g_time_step = TimeSpan.FromMinutes(i);
                    }
                    else if (arg.ToLower().StartsWith("/sleep:"))
                    {
                        int i;
                        if (!int.TryParse(arg.Substring("/sleep:".Length), out i))
                        {
                            Console.WriteLine("Could not parse argument: {0}", arg);
                            return false;
                        }
                        // The sleep is in milliseconds and applies only between work orders on the
                        // explicit-machine backfill path.
                        GlobalVariables.g_sleep = i;
                    }
                    else
                    {
                        Console.WriteLine("Unknown argument: {0}", arg);
                        return false;
                    }
                }


                // Without a /machines list a prefix is needed to build machine names, so
                // /machine_count alone fails here.
                if (GlobalVariables.g_machines == null && string.IsNullOrEmpty(GlobalVariables.g_machine_prefix))
                {
                    Console.WriteLine("Missing argument '/machine_prefix:xxx'");
                    return false;
                }

                // Remote mode skips default folder selection in Initialize, so at least one /path
                // is required.
                if (GlobalVariables.g_bRemote && GlobalVariables.g_woFolders.Count <= 0)
                {
                    Console.WriteLine("Missing argument '/path:xxx'");
                    return false;
                }

                return true;
            }
            catch (Exception x)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, x.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", x.StackTrace);
            }

            // Reached only after an exception.
            return false;
        }

        /// <summary>
        /// Fills g_DebugLevel from the DEBUG_LEVEL app setting when no value is set yet, using an
        /// empty string if the setting is absent, then configures log4net through the wrapper; any
        /// exception yields false.
        /// </summary>
        private static bool ConfigureLogger()
        {
            try
            {
                if (string.IsNullOrEmpty(GlobalVariables.g_DebugLevel))
                {
                    GlobalVariables.g_DebugLevel = ConfigurationManager.AppSettings["DEBUG_LEVEL"] ?? string.Empty;
                }

                Log4NetWrapper l4n = new Log4NetWrapper();
                return l4n.ConfigureLog4Net(false, null, false, true, false);
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static bool Initialize()
        {
            try
            {
                // The logger result is ignored, so generation goes ahead even if logging could not
                // be configured.
                ConfigureLogger();

                // In remote mode the drop folders come only from /path.
                if (GlobalVariables.g_bRemote)
                    return true;
                // Without /path, work orders go to a WO folder beside the executable or, when
                // /engine was given, to the AOF\WO share on each engine; for example /engine:A,B
                // gives \\A\AOF\WO and \\B\AOF\WO.
                if (GlobalVariables.g_woFolders.Count <= 0)
                {
                    if(GlobalVariables.g_hosts.Count <= 0)
                    {
                        GlobalVariables.g_woFolders.Add(DrareVel.Utilities.GetCurrentAssemblyDirectory() + @"\WO");
                    }
                    else
                    {
                        foreach (string engine in GlobalVariables.g_hosts)
                        {
                            GlobalVariables.g_woFolders.Add(string.Format(@"\\{0}\AOF\WO", engine));
                        }
                    }
                }

                return true;
            }
            catch (Exception x)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, x.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", x.StackTrace);
            }

            return false;
        }
    }
}
