// The start of the admin CLI: its parsed arguments (GlobalVariables), the parser and dispatcher MainHelper of the
// commands that ShowUsage lists and whose handlers are in Program*.cs, and the helpers those handlers call.
// Written from the callers in Program*.cs; a listed command with no handler answers as an unknown command.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Threading;
using CsvHelper;
using DaldeMex;
using DrareVel;
using ElsaLia;
using Microsoft.Win32;
using QuaroVia;
using QuaroVia.Models;
using TalbeVo;
using TellaVo;
using ZalriLix;

namespace TorlaTix
{
    enum RELATOR_OPER
    {
        NONE,
        PRODUCTION,
        TESTMODE,
        SUSPEND,
        REACTIVATE,
        POOL_DYNAMIC,
        SCHEDULE_DYNAMIC,
        RESTORE_ENGINE,
        LIST,
        TURN_ON_RELATOR,
        CROSS_CHECK,
        CROSS_CHECK_AND_SYNC,
        NOT_TEST_INACCESSIBLE,
        ASSIGN_ENGINE
    }

    enum NODE_TYPES
    {
        NONE,
        WINDOWS,
        UNIX
    }

    /// <summary>
    /// Severity of a user event (LogUserEvent)
    /// </summary>
    static class SeverityType
    {
        public const int MEDIUM = 2;
    }

    /// <summary>
    /// One finding of the /integrity self-tests, a row of the integrity report
    /// </summary>
    class IntegrityEntity
    {
        public int TestCase { get; set; }
        public string TestGroup { get; set; }
        public string Severity { get; set; }
        public string Location { get; set; }
        public string ObjectName { get; set; }
        public string Keywords { get; set; }
        public string Description { get; set; }
    }

    class DriveUsageInfo
    {
        public char DriveName { get; set; }
        public long DriveSpaceMB { get; set; }
        public long FreeSpaceMB { get; set; }
    }

    /// <summary>
    /// Space and version of the SQL Server database (integrity test of SQL Server installations)
    /// </summary>
    static class SQLServerDBUsage
    {
        static T Query<T>(string connectionString, string sql, Func<SqlDataReader, T> read)
        {
            // Each call opens its own connection, runs one query and passes the open reader to
            // read. The delegate must consume every row it needs before returning, because the
            // reader, command and connection are disposed right after. Exceptions are not caught
            // here but in each public caller, which logs them and returns false.
            using (SqlConnection conn = new SqlConnection(connectionString))
            using (SqlCommand cmd = new SqlCommand(sql, conn))
            {
                conn.Open();
                using (SqlDataReader reader = cmd.ExecuteReader())
                    return read(reader);
            }
        }

        /// <summary>
        /// Returns false, with use2008R2AndAbove false, when the query fails or the version text
        /// does not parse. For example, "10.50.1600.1" gives Major 10 and Minor 50, so true;
        /// "10.0.5500.0" gives false; "11.0.2100.60" gives true.
        /// </summary>
        public static bool GetSqlVersion(string connectionString, out string version, out bool use2008R2AndAbove)
        {
            version = null;
            use2008R2AndAbove = false;
            try
            {
                // With no row the lambda yields null, and Version.TryParse(null) fails, so the
                // method returns false with version left null.
                version = Query(connectionString, "SELECT CAST(SERVERPROPERTY('ProductVersion') AS NVARCHAR(128))", r => r.Read() ? r.GetString(0) : null);
                Version v;
                if (!Version.TryParse(version, out v))
                    return false;
                // Major 10 with Minor 50 or more, or any Major above 10, counts as 2008 R2 or
                // later.
                use2008R2AndAbove = v.Major > 10 || (v.Major == 10 && v.Minor >= 50);
                return true;
            }
            catch (Exception ex)
            {
                Program.log.WarnFormat("Could not read SQL Server version: {0}", ex.Message);
                return false;
            }
        }

        // Unlimited growth: a data or log file with max_size -1; the drives of those files
        public static bool UseUnlimitedGrowth(string connectionString, out bool unlimitedGrowth, out List<char> logDriveLetters)
        {
            unlimitedGrowth = false;
            logDriveLetters = new List<char>();
            try
            {
                var files = Query(connectionString, "SELECT physical_name, max_size FROM sys.database_files", r =>
                {
                    var list = new List<Tuple<string, int>>();
                    while (r.Read())
                        list.Add(Tuple.Create(r.GetString(0), r.GetInt32(1)));
                    return list;
                });
                // Each file with max_size -1 sets the flag and adds the upper-cased first
                // character of its physical path. For example, "d:\sql\db.ldf" adds 'D'. A letter
                // already in the list is not added again.
                foreach (var file in files.Where(m => m.Item2 == -1))
                {
                    unlimitedGrowth = true;
                    char drive = char.ToUpper(file.Item1[0]);
                    if (!logDriveLetters.Contains(drive))
                        logDriveLetters.Add(drive);
                }
                // Still returns true when no file has unlimited growth; the flag then stays false
                // and the list stays empty.
                return true;
            }
            catch (Exception ex)
            {
                Program.log.WarnFormat("Could not read database files: {0}", ex.Message);
                return false;
            }
        }

        public static bool GetDiskFreeSpace(string connectionString, out List<DriveUsageInfo> driveInfos)
        {
            driveInfos = null;
            try
            {
                // Reads one row per distinct volume that holds a file of any database on the
                // server. Sizes arrive already divided into MB by integer division; 536870912000
                // bytes becomes 512000. Convert.ToInt64 accepts whatever numeric type the server
                // returns.
                driveInfos = Query(connectionString,
                    "SELECT DISTINCT vs.volume_mount_point, vs.total_bytes / 1048576, vs.available_bytes / 1048576 FROM sys.master_files f CROSS APPLY sys.dm_os_volume_stats(f.database_id, f.file_id) vs",
                    r =>
                    {
                        var list = new List<DriveUsageInfo>();
                        // The drive is the upper-cased first character of the mount point, so
                        // "c:\" gives 'C'.
                        while (r.Read())
                            list.Add(new DriveUsageInfo { DriveName = char.ToUpper(r.GetString(0)[0]), DriveSpaceMB = Convert.ToInt64(r.GetValue(1)), FreeSpaceMB = Convert.ToInt64(r.GetValue(2)) });
                        return list;
                    });
                return true;
            }
            catch (Exception ex)
            {
                Program.log.WarnFormat("Could not read disk space: {0}", ex.Message);
                return false;
            }
        }

        // Bytes used and free in the data (type 0) and log (type 1) files, and free up to their max size
        public static bool GetDBUsage(string connectionString, out double DataFileUsageUsed, out double DataFileUsageFree, out double DataFileUsageMaxFree,
            out double LogFileUsageUsed, out double LogFileUsageFree, out double LogFileUsageMaxFree)
        {
            // All six totals start at zero and stay zero when the query fails; otherwise they are
            // sums over every file of the type.
            DataFileUsageUsed = DataFileUsageFree = DataFileUsageMaxFree = LogFileUsageUsed = LogFileUsageFree = LogFileUsageMaxFree = 0;
            try
            {
                // size, FILEPROPERTY SpaceUsed and max_size count 8 KB pages, so each is
                // multiplied by 8192 to give bytes. The FLOAT cast keeps the product from
                // overflowing an int.
                var files = Query(connectionString,
                    "SELECT type, CAST(size AS FLOAT) * 8192, CAST(FILEPROPERTY(name, 'SpaceUsed') AS FLOAT) * 8192, CAST(max_size AS FLOAT) * 8192 FROM sys.database_files",
                    r =>
                    {
                        var list = new List<double[]>();
                        while (r.Read())
                            list.Add(new double[] { r.GetByte(0), r.GetDouble(1), r.IsDBNull(2) ? 0 : r.GetDouble(2), r.GetDouble(3) });
                        return list;
                    });
                foreach (double[] f in files)
                {
                    // free is allocated minus used. maxFree uses the size cap only when it is
                    // positive; max_size -1 becomes -8192 here and falls back to free. Example:
                    // 1280 pages (10485760 bytes) with 640 used (5242880) and a cap of 2560 pages
                    // (20971520) gives free 5242880 and maxFree 15728640.
                    double free = f[1] - f[2], maxFree = f[3] > 0 ? f[3] - f[2] : free;
                    // Only type 0 (data) and type 1 (log) are summed; rows of any other type are
                    // skipped.
                    if (f[0] == 0) { DataFileUsageUsed += f[2]; DataFileUsageFree += free; DataFileUsageMaxFree += maxFree; }
                    else if (f[0] == 1) { LogFileUsageUsed += f[2]; LogFileUsageFree += free; LogFileUsageMaxFree += maxFree; }
                }
                return true;
            }
            catch (Exception ex)
            {
                Program.log.WarnFormat("Could not read database usage: {0}", ex.Message);
                return false;
            }
        }
    }

    /// <summary>
    /// The parsed command line and the installation this CLI runs in
    /// </summary>
    static class GlobalVariables
    {
        /// <summary>
        /// Stays Undefined until MainHelper calls InitializeInstallation.
        /// </summary>
        public static EngineType g_eEngineType = EngineType.Undefined;
        /// <summary>
        /// Empty means no alias: EngineName then falls back to the machine name, and OmegaShare and
        /// the HOME_PATH value name take no suffix.
        /// </summary>
        public static string g_EngineAlias = string.Empty;
        public static string EngineName { get { return string.IsNullOrEmpty(g_EngineAlias) ? Environment.MachineName : g_EngineAlias; } }
        /// <summary>
        /// Loaded only when PelmeRo.exe.config exists next to the executable; otherwise it stays
        /// null.
        /// </summary>
        public static Configuration g_configuration;
        /// <summary>
        /// Filled by InitializeInstallation for primary and secondary generators only.
        /// </summary>
        public static SQLDbCfgInfo g_SQLDbCfgInfo = new SQLDbCfgInfo();

        /// <summary>
        /// With alias "GEN2" the share is "PelvatraOmega@GEN2"; without an alias it is
        /// "PelvatraOmega".
        /// </summary>
        public static string OmegaShare { get { return string.IsNullOrEmpty(g_EngineAlias) ? "PelvatraOmega" : "PelvatraOmega@" + g_EngineAlias; } }
        public static string AAMShare { get { return "PelvatraAlertMechanism"; } }
        public static string AOFShare { get { return "PelvatraForecaster"; } }

        /// <summary>
        /// Taken from /pelvatra_password only for commands other than integrity, just before
        /// TestPelvatraPassword runs.
        /// </summary>
        public static string g_test_password;
        /// <summary>
        /// Set from /account by GetCommand, and replaced by /logon for change_sql_database.
        /// </summary>
        public static string g_account;
        public static string g_password;
        public static string g_value;
        public static string g_old_value;
        public static string g_new_value;
        public static string g_new_sql_server;
        public static string g_new_sql_database;
        /// <summary>
        /// Starts true while g_Encrypt starts false; no argument parsed here changes either of
        /// them.
        /// </summary>
        public static bool g_TrustServerCertificate = true;
        public static bool g_Encrypt;
        public static string g_csv;
        public static string g_save_to_group;
        public static string g_additional_email;
        /// <summary>
        /// Set by change_generator_mode: /suspend wins over /trial, and NORMAL is used when neither
        /// is given.
        /// </summary>
        public static SystemWorkingMode g_EngineMode = SystemWorkingMode.NORMAL;

        public static RELATOR_OPER g_relator_operation = RELATOR_OPER.NONE;
        public static bool g_use_relator_folder;
        /// <summary>
        /// null lists every relator; true lists only those from /show:production and false only
        /// those from /show:test_mode.
        /// </summary>
        public static bool? g_relator_list_production;
        public static bool g_remove_test_mode;
        /// <summary>
        /// Always greater than zero once GetRelatorCommand accepts /suspend.
        /// </summary>
        public static int g_iSuspendMinutes;
        /// <summary>
        /// Stored in UTC; null when /start is not given.
        /// </summary>
        public static DateTime? g_dtSuspendStart;
        /// <summary>
        /// Keys ignore case, so a later pair with the same left side replaces the earlier one.
        /// </summary>
        public static Dictionary<string, string> g_AssignEngines = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The raw /nodes text; g_nodes holds its split form. For relator, g_nodes is filled from
        /// /bku instead.
        /// </summary>
        public static string g_nodes_arg;
        public static string[] g_nodes = new string[0];
        public static NODE_TYPES g_node_type = NODE_TYPES.WINDOWS;
        /// <summary>
        /// true comes from /merge; false comes from /simulate, under either relator or cmdbx. Merge
        /// saves only on true, so null behaves like a simulation.
        /// </summary>
        public static bool? g_CMDBX_Redundant_Merge;
        public static bool g_CMDBX_Redundant_Include_IP;
        public static List<RedundantItem> g_RedundantItems = new List<RedundantItem>();

        public static bool g_include_test_relator;
        public static string g_integrity_testgroup;
        /// <summary>
        /// Cleared at the start of each RunIntegrity and written out as the rows of Integrity.csv.
        /// </summary>
        public static List<IntegrityEntity> g_integrity_entities = new List<IntegrityEntity>();
        /// <summary>
        /// Holds LOGS\Integrity_&lt;stamp&gt; for the current run; the folder is deleted once its
        /// files are zipped.
        /// </summary>
        public static string g_interity_work_folder;

        /// <summary>
        /// Win32 NetIsServiceAccount returns an NTSTATUS, where 0 is success. IsService tells
        /// whether the account is a managed service account usable by the queried server.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("logoncli.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        static extern int NetIsServiceAccount(string ServerName, string AccountName, out bool IsService);

        /// <summary>
        /// A group managed service account (name ending in $) must be one that this machine may use
        /// </summary>
        public static void TestGMSA(string account)
        {
            bool isService;
            int rc;
            try
            {
                // A null server name queries the local machine.
                rc = NetIsServiceAccount(null, account, out isService);
            }
            catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException)
            {
                // A system without logoncli.dll or this entry point gets a user error instead of a
                // crash.
                throw new MyUserException("Could not test GMSA account '{0}' on this system", account);
            }
            // A failing status and a negative answer produce the same message.
            if (rc != 0 || !isService)
                throw new MyUserException("'{0}' is not a GMSA account that this machine can use", account);
        }
    }

    partial class Program
    {
        /// <summary>
        /// GetCurrentMethod inside this static initializer has Program as its declaring type, so
        /// the logger is named after Program. SQLServerDBUsage also logs through it.
        /// </summary>
        internal static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        // The commands of ShowUsage that have a handler
        static readonly string[] Commands = { "administrator", "service", "cluster", "change_generator_mode", "change_generator",
            "change_sql_database", "move_path", "relator", "cmdbx", "integrity", "purge", "cpu_limit", "pelvatra_free_monitoring" };

        /// <summary>
        /// Splits "/key:value" (or "/key=value") into a lower-case key and its value (null without one)
        /// </summary>
        internal static Dictionary<string, string> ParseArguments(string[] args)
        {
            // Keys ignore case and are lower-cased as well. A repeated key keeps its last value.
            var options = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string arg in args)
            {
                // Every argument must start with '/' or '-' and have at least one more character,
                // so "/" alone or a bare word throws.
                if (arg.Length < 2 || (arg[0] != '/' && arg[0] != '-'))
                    throw new MyUserException("Invalid argument: {0}", arg);
                string s = arg.Substring(1);
                // Only the first ':' or '=' splits, so values may contain more of them.
                // "/path:C:\Data" gives key "path" with value "C:\Data"; "/integrity" gives value
                // null; "/name=" gives "".
                int pos = s.IndexOfAny(new char[] { ':', '=' });
                string key = (pos < 0 ? s : s.Substring(0, pos)).ToLower();
                options[key] = pos < 0 ? null : s.Substring(pos + 1);
            }
            return options;
        }

        static string[] SplitList(string value)
        {
            // Splits on ',' and ';', drops empty pieces, then trims each piece. "a, b;;c" gives a,
            // b and c, while a piece made only of spaces survives as "".
            return string.IsNullOrEmpty(value) ? new string[0] : Array.ConvertAll(value.Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries), p => p.Trim());
        }

        /// <summary>
        /// The command of the command line and the handler that runs it; null for an unknown command
        /// </summary>
        internal static Action GetCommand(Dictionary<string, string> o, out string command)
        {
            // The first name in Commands order that is present wins, so "/service /administrator"
            // runs administrator. With none present, command is null.
            command = Commands.FirstOrDefault(m => o.ContainsKey(m));
            // TryGetValue writes null when a key is absent, so these three globals are reset on
            // every call.
            o.TryGetValue("account", out GlobalVariables.g_account);
            o.TryGetValue("password", out GlobalVariables.g_password);
            o.TryGetValue("csv", out GlobalVariables.g_csv);
            switch (command)
            {
                case "administrator":
                    return ResetAdmin;
                case "service":
                    return SetServiceAccount;
                case "cluster":
                    o.TryGetValue("name", out GlobalVariables.g_value);
                    return SetClusterName;
                case "change_generator_mode":
                    GlobalVariables.g_EngineMode = o.ContainsKey("suspend") ? SystemWorkingMode.SUSPEND : o.ContainsKey("trial") ? SystemWorkingMode.TRIAL : SystemWorkingMode.NORMAL;
                    o.TryGetValue("email", out GlobalVariables.g_additional_email);
                    return SetEngineMode;
                case "change_generator":
                    o.TryGetValue("old", out GlobalVariables.g_old_value);
                    o.TryGetValue("new", out GlobalVariables.g_new_value);
                    return FixGenerator;
                case "change_sql_database":
                    o.TryGetValue("server", out GlobalVariables.g_new_sql_server);
                    o.TryGetValue("database", out GlobalVariables.g_new_sql_database);
                    // This replaces the /account value; without /logon, g_account becomes null.
                    o.TryGetValue("logon", out GlobalVariables.g_account);
                    return MoveSQLDatabase;
                case "move_path":
                    o.TryGetValue("path", out GlobalVariables.g_value);
                    return MoveInstallPath;
                case "relator":
                    return GetRelatorCommand(o);
                case "cmdbx":
                    return GetCmdbxCommand(o);
                case "integrity":
                    GlobalVariables.g_include_test_relator = o.ContainsKey("all");
                    // The lambda captures o and reads /exclude_runtime_data when MainHelper
                    // invokes it after setup.
                    return () => RunIntegrity(o.ContainsKey("exclude_runtime_data"));
            }
            // purge, cpu_limit, pelvatra_free_monitoring and a null command are all handed to
            // GetPurgeOrLimitCommand. MainHelper reports a null result from it as an unknown
            // command.
            return GetPurgeOrLimitCommand(command, o);
        }

        static Action GetRelatorCommand(Dictionary<string, string> o)
        {
            string value;
            o.TryGetValue("name", out GlobalVariables.g_value);
            GlobalVariables.g_use_relator_folder = o.ContainsKey("folder");
            // For relator, /bku supplies the node list, split by SplitList.
            if (o.TryGetValue("bku", out value))
                GlobalVariables.g_nodes = SplitList(value);
            // Only /simulate is read here; without it the flag keeps its value, null on a fresh
            // run.
            if (o.ContainsKey("simulate"))
                GlobalVariables.g_CMDBX_Redundant_Merge = false;
            GlobalVariables.g_remove_test_mode = o.ContainsKey("remove_test_mode");

            // Starts from the current value, NONE on a fresh run. If no operation flag matches, it
            // stays NONE and SetRelators is still returned.
            var oper = GlobalVariables.g_relator_operation;
            // The first matching flag in this order wins when several are given. Because key
            // lookups are exact, testing cross_check_and_sync before cross_check only matters when
            // both flags are present.
            if (o.ContainsKey("production")) oper = RELATOR_OPER.PRODUCTION;
            else if (o.ContainsKey("test_mode")) oper = RELATOR_OPER.TESTMODE;
            else if (o.ContainsKey("reactivate")) oper = RELATOR_OPER.REACTIVATE;
            else if (o.ContainsKey("pool_dynamic")) oper = RELATOR_OPER.POOL_DYNAMIC;
            else if (o.ContainsKey("schedule_dynamic")) oper = RELATOR_OPER.SCHEDULE_DYNAMIC;
            else if (o.ContainsKey("restore_engine")) oper = RELATOR_OPER.RESTORE_ENGINE;
            else if (o.ContainsKey("cross_check_and_sync")) oper = RELATOR_OPER.CROSS_CHECK_AND_SYNC;
            else if (o.ContainsKey("cross_check")) oper = RELATOR_OPER.CROSS_CHECK;
            else if (o.ContainsKey("not_test_offline_node")) oper = RELATOR_OPER.NOT_TEST_INACCESSIBLE;
            else if (o.TryGetValue("suspend", out value))
            {
                oper = RELATOR_OPER.SUSPEND;
                // "/suspend:30" gives 30 minutes. "/suspend" with no value, text, 0 or a negative
                // number throws.
                if (!int.TryParse(value, out GlobalVariables.g_iSuspendMinutes) || GlobalVariables.g_iSuspendMinutes <= 0)
                    throw new MyUserException("Invalid argument: /suspend:{0}", value);
                if (o.TryGetValue("start", out value))
                {
                    DateTime start;
                    if (!DateTime.TryParse(value, out start))
                        throw new MyUserException("Invalid argument: /start:{0}", value);
                    // DateTime.TryParse reads text without an offset as local time, and
                    // ToUniversalTime converts it to UTC.
                    GlobalVariables.g_dtSuspendStart = start.ToUniversalTime();
                }
            }
            else if (o.TryGetValue("show", out value))
            {
                oper = RELATOR_OPER.LIST;
                // Any other value, or no value, leaves g_relator_list_production null, which lists
                // every relator.
                if (string.Compare(value, "production", true) == 0) GlobalVariables.g_relator_list_production = true;
                else if (string.Compare(value, "test_mode", true) == 0) GlobalVariables.g_relator_list_production = false;
            }
            else if (o.TryGetValue("assign", out value))
            {
                oper = RELATOR_OPER.ASSIGN_ENGINE;
                foreach (string pair in SplitList(value))
                {
                    // Each pair is split at its first '~': "ENG1~ENG2" maps ENG1 to ENG2. A pair
                    // with no '~' or with nothing before it throws; an empty right side is
                    // accepted.
                    int pos = pair.IndexOf('~');
                    if (pos <= 0)
                        throw new MyUserException("Invalid argument: /assign:{0}", pair);
                    GlobalVariables.g_AssignEngines[pair.Substring(0, pos)] = pair.Substring(pos + 1);
                }
            }
            GlobalVariables.g_relator_operation = oper;
            return SetRelators;
        }

        static Action GetCmdbxCommand(Dictionary<string, string> o)
        {
            string value;
            // Without /nodes, g_nodes_arg becomes null and g_nodes keeps its previous value, empty
            // on a fresh run.
            if (o.TryGetValue("nodes", out GlobalVariables.g_nodes_arg))
                GlobalVariables.g_nodes = SplitList(GlobalVariables.g_nodes_arg);
            // CSV import requires /sync and /csv without /maintenance; /group is optional and
            // otherwise null.
            if (o.ContainsKey("sync") && o.ContainsKey("csv") && !o.ContainsKey("maintenance"))
            {
                o.TryGetValue("group", out GlobalVariables.g_save_to_group);
                return ImportCsv;
            }
            // Tested after the import rule, so /sync /csv /bku /wipe without /maintenance still
            // imports.
            if (o.ContainsKey("sync") && o.ContainsKey("bku") && o.ContainsKey("wipe"))
                return WipeSystem;
            if (o.ContainsKey("redundant"))
            {
                // /merge wins over /simulate; with neither, the flag keeps its value.
                if (o.ContainsKey("merge")) GlobalVariables.g_CMDBX_Redundant_Merge = true;
                else if (o.ContainsKey("simulate")) GlobalVariables.g_CMDBX_Redundant_Merge = false;
                GlobalVariables.g_CMDBX_Redundant_Include_IP = o.ContainsKey("include_ip");
                return HandleRedundant;
            }
            // Any other cmdbx form returns null, which MainHelper reports as unknown.
            return null;
        }

        static int MainHelper(string[] args)
        {
            // Help is detected before parsing: "/?" must match exactly, while "/help" ignores
            // case.
            if (args.Length == 0 || args.Any(m => m == "/?" || string.Compare(m, "/help", true) == 0))
            {
                ShowUsage();
                return 0;
            }

            try
            {
                // A malformed argument makes ParseArguments throw MyUserException, which ends with
                // exit code 1 below.
                Dictionary<string, string> options = ParseArguments(args);
                string command;
                Action handler = GetCommand(options, out command);
                if (handler == null)
                {
                    Console.WriteLine("Unknown or unsupported command: {0}", string.Join(" ", args));
                    ShowUsage();
                    return 1;
                }

                // The order matters: the alias must be known before the logger is named by
                // EngineName and before the installation's databases are read. The password test
                // comes last because it needs those settings.
                TestLocalAdministrator();
                DetermineEngineAlias();
                Utilities.ConfigureSDKLogger(Path.Combine(Utilities.GetCurrentAssemblyDirectory(), "LOGS", "TorlaTix_Log.txt"), GlobalVariables.EngineName);
                InitializeInstallation();

                // integrity is the only command that skips the pelvatra password check.
                if (command != "integrity")
                {
                    options.TryGetValue("pelvatra_password", out GlobalVariables.g_test_password);
                    TestPelvatraPassword();
                }

                // Exit codes: 0 for success or help, 1 for unknown commands and MyUserException, 2
                // for any other exception.
                handler();
                return 0;
            }
            catch (MyUserException ex)
            {
                Console.WriteLine("*** {0}", ex.Message);
                return 1;
            }
            catch (Exception ex)
            {
                Console.WriteLine("*** Unhandled Exception: {0}", ex.ExceptionSimpleToString());
                return 2;
            }
        }

        /// <summary>
        /// The generator installed in this folder (PelmeRo.exe.config: type MOTHER, SECONDARY or AGENT) and its databases
        /// (SQLConfig.xml or the product key)
        /// </summary>
        static void InitializeInstallation()
        {
            string dir = Utilities.GetCurrentAssemblyDirectory();
            string config = Path.Combine(dir, "PelmeRo.exe.config");
            if (!File.Exists(config))
            {
                // Without PelmeRo.exe.config, the installation is AOF when
                // PelvatraOmegaAgent.exe.config exists and Undefined otherwise. No database
                // settings are loaded in either case.
                GlobalVariables.g_eEngineType = File.Exists(Path.Combine(dir, "PelvatraOmegaAgent.exe.config")) ? EngineType.AOF : EngineType.Undefined;
                return;
            }
            GlobalVariables.g_configuration = Utilities.GetExternalConfiguration(config);
            // A missing "type" setting counts as MOTHER. ToUpper makes the match ignore case, and
            // any unknown value also maps to the primary generator.
            switch ((GlobalVariables.g_configuration.AppSettings.Settings["type"]?.Value ?? "MOTHER").ToUpper())
            {
                case "SECONDARY": GlobalVariables.g_eEngineType = EngineType.SECONDARY_GENERATOR; break;
                case "AGENT": GlobalVariables.g_eEngineType = EngineType.OFFLOAD_GENERATOR; break;
                default: GlobalVariables.g_eEngineType = EngineType.PRIMARY_GENERATOR; break;
            }
            // An offload generator reads no database settings.
            if (GlobalVariables.g_eEngineType == EngineType.OFFLOAD_GENERATOR)
                return;

            bool bDaughter = GlobalVariables.g_eEngineType == EngineType.SECONDARY_GENERATOR;
            // Fills g_SQLDbCfgInfo, with bDaughter telling secondary from primary.
            Link.GetOmegaSqlSettings(bDaughter, ref GlobalVariables.g_SQLDbCfgInfo, false, dir);
            // users, engines, settings and the CMDB lie in the alert manager's database and the Forecaster's data in its own
            // (their homes in the registry); a secondary generator keeps the shared tables in its Omega database
            string home;
            SQLDbCfgInfo shared = new SQLDbCfgInfo(), aof = new SQLDbCfgInfo(), siem = new SQLDbCfgInfo();
            // Only a primary generator whose alert manager home is registered reads that home's
            // settings. Otherwise the Omega settings are passed to UseAAMSqlSettings.
            if (!bDaughter && Utilities.GetHomePathByReg(AAMCommon.Constants.AAMRegHive, GlobalVariables.g_EngineAlias, out home))
                Link.GetAAMSqlSettings(ref shared, false, home);
            else
                Link.UseAAMSqlSettings(GlobalVariables.g_SQLDbCfgInfo, false, null);
            // Forecaster settings are read only for a primary generator with a registered
            // Forecaster home.
            if (!bDaughter && Utilities.GetHomePathByReg(AOFCommon.Constants.AOFRegHive, GlobalVariables.g_EngineAlias, out home))
                Link.GetAOFSqlSettings(ref aof, false, home);
            Link.GetSIEMSqlSettings(bDaughter, ref siem, false, dir);
        }

        /// <summary>
        /// Runs the self-tests, writes their findings (Integrity.csv) and the collected logs into a work folder and zips it
        /// </summary>
        static void RunIntegrity(bool bExcludeRuntimeData)
        {
            // One local-time stamp names both the work folder and the zip file.
            string stamp = DateTime.Now.ToString("yyyyMMdd_HHmmss");
            string dir = Path.Combine(Utilities.GetCurrentAssemblyDirectory(), "LOGS");
            GlobalVariables.g_interity_work_folder = Path.Combine(dir, "Integrity_" + stamp);
            Directory.CreateDirectory(GlobalVariables.g_interity_work_folder);
            // Findings from an earlier run in the same process are dropped.
            GlobalVariables.g_integrity_entities.Clear();

            // Every test receives the same counter by ref; its final value is logged as the number
            // of test cases.
            int TestCount = 0;
            TestInvalidCredential(ref TestCount);
            TestComplianceRule(ref TestCount);
            TestArchiveRepositoryRetentionPolicy(ref TestCount);
            TestDataStoreRetentionPolicy(ref TestCount);
            TestPendingEvents(ref TestCount);
            TestExecutorPool(ref TestCount);
            TestDynamicScheduling(ref TestCount);
            TestMonitoredByDifferentGenerator(ref TestCount);
            TestSkippedAndCancelledTasks(ref TestCount);
            TestPSModule(ref TestCount);
            TestRuleConsoleComment(ref TestCount);
            TestInvalidRule(ref TestCount);
            TestRuleWithBadPrefix(ref TestCount);
            TestNotLicensed(ref TestCount);
            TestInvalidEngine(ref TestCount);
            TestBadSQLOfMGroup(ref TestCount);
            TestEmptyRelator(ref TestCount);
            TestShortEscalation(ref TestCount);
            TestNoAutoResolutionNotification(ref TestCount);
            TestInaccessibleNode(ref TestCount);
            TestUsedEmailAlerts(ref TestCount);
            TestSQLExpress(ref TestCount);
            TestSQLCollation(ref TestCount);
            TestSQLDatabase(ref TestCount);
            TestSQLIndexes(ref TestCount);
            // The runtime-data steps run only without /exclude_runtime_data.
            if (!bExcludeRuntimeData)
            {
                ZipPrimaryWarningAndErros(ref TestCount);
                ZipSecondaryWarningAndErros(ref TestCount);
                ZipOffloadWarningAndErros(ref TestCount);
                ZipEmailForwarderWarningAndErros(ref TestCount);
                ZipSMSForwarderWarningAndErros(ref TestCount);
            }

            string report = Path.Combine(GlobalVariables.g_interity_work_folder, "Integrity.csv");
            // CsvWriter writes a header from IntegrityEntity's property names, then one row per
            // finding.
            using (StreamWriter sw = new StreamWriter(report))
            using (CsvWriter csv = new CsvWriter(sw))
            {
                csv.WriteRecords(GlobalVariables.g_integrity_entities);
            }

            // The zip goes into LOGS, outside the work folder, so it is not among the files it
            // packs. It is named like "SRV1.Integrity.<stamp>.zip".
            string zipPath = Path.Combine(dir, string.Format("{0}.Integrity.{1}.zip", GlobalVariables.EngineName, stamp));
            using (nsoftware.IPWorksZip.Zip zip = new nsoftware.IPWorksZip.Zip())
            {
                zip.ArchiveFile = zipPath;
                // Only top-level files are packed, stored under their bare names; subfolders are
                // not included.
                foreach (string file in Directory.GetFiles(GlobalVariables.g_interity_work_folder))
                    zip.Files.Add(new nsoftware.IPWorksZip.ZIPFile { DecompressedName = file, CompressedName = Path.GetFileName(file) });
                zip.Compress();
            }
            // Deletes the work folder with everything in it, including any subfolders that were
            // not zipped.
            Directory.Delete(GlobalVariables.g_interity_work_folder, true);

            // Errors and warnings are counted by the exact Severity strings "Error" and "Warning".
            log.InfoFormat("{0:n0} Test Cases, {1:n0} Errors, {2:n0} Warnings", TestCount,
                GlobalVariables.g_integrity_entities.Count(m => m.Severity == "Error"), GlobalVariables.g_integrity_entities.Count(m => m.Severity == "Warning"));
            log.InfoFormat("Integrity report: {0}", zipPath);
        }

        static void LogUserEvent(string product, string user, string workstation, int severity, string source, string entity, string format, params object[] args)
        {
            log.LogUserEvent(product, user, workstation, severity, source, entity, format, args);
        }

        /// <summary>
        /// Internal and display name of this installation's generator service
        /// </summary>
        static void GetLocalServiceNameString(out string serviceName, out string displayName)
        {
            // Undefined and AOF installations fall into the default case and get the primary
            // service names.
            switch (GlobalVariables.g_eEngineType)
            {
                case EngineType.SECONDARY_GENERATOR:
                    serviceName = Utilities.GetServiceInternalString("PelvatraSecondaryGeneratorService", GlobalVariables.g_EngineAlias);
                    displayName = Utilities.GetServiceDisplayString("Pelvatra Omega Secondary Generator", GlobalVariables.g_EngineAlias);
                    break;
                case EngineType.OFFLOAD_GENERATOR:
                    serviceName = Utilities.GetServiceInternalString("PelvatraOffloadGeneratorService", GlobalVariables.g_EngineAlias);
                    displayName = Utilities.GetServiceDisplayString("Pelvatra Omega Offload Generator", GlobalVariables.g_EngineAlias);
                    break;
                default:
                    serviceName = Utilities.GetServiceInternalString("PelvatraOmegaService", GlobalVariables.g_EngineAlias);
                    displayName = Utilities.GetServiceDisplayString("Pelvatra Omega", GlobalVariables.g_EngineAlias);
                    break;
            }
        }

        static string GetServiceAccount()
        {
            string serviceName, displayName;
            GetLocalServiceNameString(out serviceName, out displayName);
            // Returns the logon account of this machine's generator service.
            return ServiceInstaller.GetServiceInfo(Environment.MachineName, serviceName).serviceStartName;
        }

        /// <summary>
        /// Restarts the generator service of one machine (subName: the generator's alias on that machine)
        /// </summary>
        static void StartStopGenerator(EngineType type, string machine, string subName)
        {
            // The service name comes from the type argument and the given alias, not from this
            // installation. The service is stopped and then started again.
            string baseName = type == EngineType.SECONDARY_GENERATOR ? "PelvatraSecondaryGeneratorService"
                : type == EngineType.OFFLOAD_GENERATOR ? "PelvatraOffloadGeneratorService" : "PelvatraOmegaService";
            string svcName = Utilities.GetServiceInternalString(baseName, subName);
            ServiceInstaller.StopService(machine, svcName, true);
            ServiceInstaller.StartService(machine, svcName, true);
        }

        /// <summary>
        /// Stops (false), starts (true) or restarts (null) the generator services of the pool
        /// </summary>
        static void StartStopGenerators(List<ArgentGSO_DATA.Models.OmegaMotorTable> generators, bool? bStart = null)
        {
            foreach (var generator in generators)
            {
                // A generator row is aliased when NETBIOS is set and differs from name. For
                // example, NETBIOS "SRV1" with name "GEN2" targets machine SRV1 and the service
                // suffixed with GEN2; with name "SRV1" there is no suffix.
                bool bAlias = !string.IsNullOrEmpty(generator.NETBIOS) && string.Compare(generator.NETBIOS, generator.name, true) != 0;
                string machine = bAlias ? generator.NETBIOS : generator.name;
                // The base service name follows this installation's type, not the generator row.
                string svcName = Utilities.GetServiceInternalString(GlobalVariables.g_eEngineType == EngineType.SECONDARY_GENERATOR ? "PelvatraSecondaryGeneratorService" : "PelvatraOmegaService", bAlias ? generator.name : string.Empty);
                try
                {
                    // null stops and then starts, true only starts, and false only stops.
                    if (bStart != true)
                        ServiceInstaller.StopService(machine, svcName, true);
                    if (bStart != false)
                        ServiceInstaller.StartService(machine, svcName, true);
                    log.InfoFormat("{0} service {1} at {2}", bStart == null ? "Restarted" : bStart.Value ? "Started" : "Stopped", svcName, machine);
                }
                catch (Exception ex)
                {
                    // A failure is logged and the loop goes on to the next generator.
                    log.ErrorFormat("(Error) Could not control service {0} at {1}: {2}", svcName, machine, ex.ExceptionSimpleToString());
                }
            }
        }

        static RegistryKey OpenProductKey(string machine, string keyName)
        {
            // The local hive is used for this machine; other machines are reached through the
            // remote registry.
            RegistryKey hklm = Utilities.IsLocalMachine(machine) ? Registry.LocalMachine : RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, machine);
            // CreateSubKey opens the key or creates it if missing; the caller disposes the
            // returned key.
            return hklm.CreateSubKey(@"Software\Pelvatra\" + keyName);
        }

        /// <summary>
        /// Writes the database settings into the product key of a machine (as GetSqlSettingsByReg reads them)
        /// </summary>
        static void UpdateSQLRegHive(string machine, string keyName, SQLDbCfgInfo sql)
        {
            using (RegistryKey key = OpenProductKey(machine, keyName))
            {
                key.SetValue("SQL_TYPE", Utilities.SQLType2String(sql.SqlType));
                key.SetValue("SQL_SERVER", sql.SqlServer ?? string.Empty);
                key.SetValue("SQL_DATABASE", sql.SqlDatabase ?? string.Empty);
                key.SetValue("SQL_LOGON", sql.SqlLogon ?? string.Empty);
                // The password is stored through EncryptOrDecryptPassword with the logon as input.
                // It is stored empty when there is no logon.
                key.SetValue("SQL_PASSWORD", string.IsNullOrEmpty(sql.SqlLogon) ? string.Empty : Utilities.EncryptOrDecryptPassword(sql.SqlLogon, sql.SqlPassword, true));
                // Booleans are stored as the integers 1 and 0.
                key.SetValue("TRUST_SERVER_CERTIFICATE", sql.TrustServerCertificate ? 1 : 0);
                key.SetValue("ENCRYPT", sql.Encrypt ? 1 : 0);
            }
        }

        static void UpdateHomePathRegHive(string keyName, string homePath)
        {
            using (RegistryKey key = OpenProductKey(Environment.MachineName, keyName))
            {
                // The value name is "HOME_PATH", or "HOME_PATH@" followed by the upper-cased
                // alias.
                key.SetValue(string.IsNullOrEmpty(GlobalVariables.g_EngineAlias) ? "HOME_PATH" : "HOME_PATH@" + GlobalVariables.g_EngineAlias.ToUpper(), homePath);
            }
        }

        static bool ValidateEngine(string name)
        {
            // True when PelvatraGSO_COPIA finds an engine row whose name equals the argument.
            return PelvatraGSO_COPIA.Get<ArgentGSO_DATA.Models.OmegaMotorTable>(m => m.name == name) != null;
        }

        /// <summary>
        /// Resolves the IP addresses of the machines (keys) with up to HostIPAddressParam.ThreadLimit threads
        /// </summary>
        static Dictionary<string, List<string>> ResolveHostIPList(ref Dictionary<string, List<EntityTable>> dict_redudant)
        {
            // The worker threads write into this dictionary through dictNB2IPList; its keys ignore
            // case.
            var result = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
            // dataList and runningTasks are shared with the worker threads, so every access
            // happens under this lock.
            lock (HostIPAddressParam.dataList)
            {
                foreach (var pair in dict_redudant)
                {
                    // The FQDN comes from the first entity of the set, or null when the set is
                    // empty.
                    EntityTable server = pair.Value.FirstOrDefault();
                    HostIPAddressParam.dataList.Add(new HostIPAddressParam { NETBIOS = pair.Key, FQDN = server?.FQDN, dictNB2IPList = result });
                }
            }
            // Polls every 100 ms and ends only once the queue is empty and runningTasks has
            // dropped to zero.
            while (true)
            {
                lock (HostIPAddressParam.dataList)
                {
                    if (HostIPAddressParam.dataList.Count == 0 && HostIPAddressParam.runningTasks <= 0)
                        break;
                    // Queued machines are taken in order, starting new threads until ThreadLimit
                    // are running.
                    while (HostIPAddressParam.dataList.Count > 0 && HostIPAddressParam.runningTasks < HostIPAddressParam.ThreadLimit)
                    {
                        HostIPAddressParam p = HostIPAddressParam.dataList[0];
                        HostIPAddressParam.dataList.RemoveAt(0);
                        HostIPAddressParam.runningTasks++;
                        new Thread(HostIPAddressParam.ResolveIPProc).Start(p);
                    }
                }
                Thread.Sleep(100);
            }
            return result;
        }

        /// <summary>
        /// Machines under different names that resolve to the same IP address are one redundant set
        /// </summary>
        static void CombineNBWithSameIPAddress(ref Dictionary<string, List<EntityTable>> dict_redudant, Dictionary<string, List<string>> dict_host_ips)
        {
            // Names are sorted, so each set is merged into its earliest name. For example, if
            // HOSTA and HOSTB share an address, HOSTB's entities join HOSTA and HOSTB is removed.
            List<string> names = dict_redudant.Keys.OrderBy(m => m).ToList();
            for (int i = 0; i < names.Count; i++)
            {
                // Names already merged away, and names with no resolved address, are skipped.
                if (!dict_redudant.ContainsKey(names[i]) || !dict_host_ips.ContainsKey(names[i]))
                    continue;
                for (int j = i + 1; j < names.Count; j++)
                {
                    // One shared address is enough. Only names[i]'s own addresses are compared, so
                    // a third name that shares an address only with names[j] is not drawn in
                    // through it.
                    if (dict_redudant.ContainsKey(names[j]) && dict_host_ips.ContainsKey(names[j]) && dict_host_ips[names[i]].Intersect(dict_host_ips[names[j]]).Any())
                    {
                        dict_redudant[names[i]].AddRange(dict_redudant[names[j]]);
                        dict_redudant.Remove(names[j]);
                    }
                }
            }
        }

        /// <summary>
        /// Merges the redundant machines into the first one of the set and deletes them
        /// </summary>
        static void Merge(QuaroViaContext context, List<EntityTable> items)
        {
            // The caller's first item becomes the target and keeps its record.
            EntityTable target = items.First();
            foreach (EntityTable item in items.Skip(1).ToList())
            {
                // A type-specific merge runs only for Windows or Unix targets; MergeCommon runs
                // for every item.
                if (target is WindowServerTable)
                    ((WindowServerTable)target).MergeWindows(item);
                else if (target is UnixServerTable)
                    ((UnixServerTable)target).MergeUnix(item);
                target.MergeCommon(item);
                // The item is removed from the context even in simulation, but without SaveChanges
                // nothing reaches the database.
                context.entitys.Remove(item);
                log.InfoFormat(GlobalVariables.g_CMDBX_Redundant_Merge == true ? "Merged {0} into {1}" : "Would merge {0} into {1} (simulated)", item.name, target.name);
            }
            // Only an explicit true saves; null or false leaves the changes unsaved.
            if (GlobalVariables.g_CMDBX_Redundant_Merge == true)
                context.SaveChanges();
        }
    }
}
