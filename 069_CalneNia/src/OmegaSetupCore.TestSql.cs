/*
 * Runs the database checks of the setup, each taking its connection settings from GlobalVariables
 * and reporting through a bool result with err, or through exceptions. TestSqlPrerequisites opens
 * a SqlClient connection and enforces a minimum server version unless g_relaxRequirement is set.
 * TestSqlCollation logs the collation, and TestSqlDatabaseUsed reports whether the engine table
 * exists. TestOmegaSql and TestAAMSql first initialize their data libraries, since the later table
 * check and query take their connection from them, then set g_bFirstMotor, g_ClusterName and
 * g_bDR. ReadOmegaLicense loads the single stored license into g_rt through the library that
 * TestOmegaSql initializes.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using DrareVel;
using RalriTor;
using DalbeLio;
using Utilities = DrareVel.Utilities;
using ZalriLix;
using ArgentGSO_DATA.Models;
using TorsaTor;
using TorsaTor.Models;
using TellaVo;
using ObnoLia;
using NorriTix;
using log4net;

namespace CalneNia
{
    public static partial class OmegaSetupCore
    {
        /// <summary>
        /// Logger shared by both parts of this partial class, and the engine-role messages of
        /// TestAOFSql are written through it as well.
        /// </summary>
        readonly static ILog log = LogManager.GetLogger(typeof(OmegaSetupCore));

        /// <summary>
        /// err stays empty on success. A SqlException from the connection block returns through the
        /// inner catch, while any other exception reaches the outer catch and sets bRet to false.
        /// </summary>
        public static bool TestSqlPrerequisites(out string err)
        {
            err = string.Empty;
            bool bRet = true;

            try
            {
                string sMaskedSqlConn;
                // The string is built for the configured backend type, but the connection below is
                // always opened with SqlClient.
                string sqlConnStr = DrareVel.Utilities.MakeConnectionString(((int)GlobalVariables.g_SqlType).Int2Enum(SQLType.SQLServer), GlobalVariables.g_SqlServer, GlobalVariables.g_SqlDatabase, GlobalVariables.g_SMILogonOption, GlobalVariables.g_SqlLogon, GlobalVariables.g_SqlPassword, GlobalVariables.g_TrustServerCertificate, GlobalVariables.g_Encrypt);
                // Progress marker read by the SqlException handler: a value of 0 means the failure
                // happened while opening the connection or checking the version.
                int nRet = 0;
                try
                {
                    using (SqlConnection con = new SqlConnection(sqlConnStr))
                    {
                        con.Open();

                        // Setting g_relaxRequirement skips the version check entirely, and the
                        // server version is then not logged.
                        if (!GlobalVariables.g_relaxRequirement)
                        {
                            string sServerVersion = con.ServerVersion;
                            string[] sVersion = sServerVersion.Split(new string[] { "." }, StringSplitOptions.None);
                            // ServerVersion is expected as dotted parts, e.g. "10.50.2500.0", and
                            // fewer than three parts is rejected as unknown.
                            if (sVersion.Length < 3)
                            {
                                bRet = false;
                                err = String.Format("SQL backend should be SQL Server 2008 R2 SP1 or later (Unknown: {0})",
                                    sServerVersion);
                                return bRet;
                            }

                            int nMajor = 0;
                            int nMinor = 0;
                            int nBuild = 0;
                            // A part that is not numeric leaves its value at 0, so an unparseable
                            // major version fails the check.
                            int.TryParse(sVersion[0], out nMajor);
                            bool bMeetVersionNumber = true;
                            // The check compares major, then minor, then build: 9.x fails, 10.00.x
                            // fails on minor, 10.50.1600 fails on build, 10.50.2500 or a minor
                            // above 50 passes, and a major of 11 or more passes without looking
                            // further.
                            if (nMajor < 10)
                                bMeetVersionNumber = false;
                            else if (nMajor == 10)
                            {
                                int.TryParse(sVersion[1], out nMinor);
                                if (nMinor < 50)
                                    bMeetVersionNumber = false;
                                else if (nMinor == 50)
                                {
                                    int.TryParse(sVersion[2], out nBuild);
                                    bMeetVersionNumber = nBuild >= 2500;
                                }
                            }
                            else
                                bMeetVersionNumber = true;

                            if (!bMeetVersionNumber)
                            {
                                err = String.Format("SQL backend should be SQL Server 2008 R2 SP1 or later (Found: {0})", sServerVersion);
                                return false;
                            }
                            log.InfoFormat("SQL Server version: {0}", sServerVersion);
                        }
                        // Both markers are set only after the version check has passed or been
                        // skipped.
                        nRet = 1;

                        nRet = 2;
                    }
                }
                catch (SqlException se)
                {
                    // While nRet is still 0, the message carries the connection string as returned
                    // by MaskConnectionString instead of the raw string; otherwise only the
                    // exception text is used.
                    if (nRet == 0)
                    {
                        sMaskedSqlConn = Utilities.MaskConnectionString(sqlConnStr, false);
                        err = String.Format("Failed to connect to SQL database: {0}\r\n\r\nException: {1}",
                            sMaskedSqlConn, se.ExceptionToString());
                    }
                    else
                        err = se.ToString();
                    return false;
                }
            }
            catch (Exception e)
            {
                bRet = false;
                err = e.ExceptionToString();
            }
            return bRet;
        }

        /// <summary>
        /// Succeeds only when exactly one license row exists. No rows gives the "not applied"
        /// error, two or more give the ambiguity error, and a single row is parsed into g_rt
        /// together with its lite flag. Exceptions from getting the context, the query or parsing
        /// become err.
        /// </summary>
        public static bool ReadOmegaLicense(out string err)
        {
            err = string.Empty;
            bool bRet = true;
            OmegaLicenseTable[] licenses;

            try
            {
                // The context is disposed on leaving the block, including through the early
                // returns.
                using (TorsaTorContext db_cs = ObnoLia.PelvatraOmega_COPIA.GetDbContext())
                {
                    licenses = db_cs.omegalicenses.ToArray();
                    if (licenses.Length == 0)
                    {
                        bRet = false;
                        err = "No license has been applied";
                        return bRet;
                    }

                    if (licenses.Length >= 2)
                    {
                        bRet = false;
                        err = "Ambiguous licenses are found in SQL database";
                        return bRet;
                    }

                    // At this point exactly one row exists, so First cannot throw for an empty
                    // sequence.
                    OmegaLicenseTable license = licenses.First();
                    GlobalVariables.g_rt = PelvatraOmegaRTInfo.RTInfo.ParseJson(license.license, license.is_lite_license);
                }                
            }
            catch(Exception ex)
            {
                err = ex.ExceptionToString();
                bRet = false;
            }
            return bRet;
        }

        /// <summary>
        /// Always builds a SQL Server connection string whatever g_SqlType says, and catches
        /// nothing, so connection or query failures reach the caller.
        /// </summary>
        public static void TestSqlCollation()
        {
            string sqlCollation;
            DrareVel.Utilities.TestSQLCollation(DrareVel.Utilities.MakeConnectionString(SQLType.SQLServer, GlobalVariables.g_SqlServer, GlobalVariables.g_SqlDatabase, GlobalVariables.g_SMILogonOption, GlobalVariables.g_SqlLogon, GlobalVariables.g_SqlPassword, GlobalVariables.g_TrustServerCertificate, GlobalVariables.g_Encrypt), out sqlCollation);
            log.InfoFormat("SQL Collation: {0}", sqlCollation);
        }

        /// <summary>
        /// Opens a real SqlClient connection, and a failure to connect is thrown to the caller
        /// rather than returned as false.
        /// </summary>
        public static bool TestSqlDatabaseUsed()
        {
            using (SqlConnection con = new SqlConnection(Utilities.MakeConnectionString(SQLType.SQLServer, GlobalVariables.g_SqlServer, GlobalVariables.g_SqlDatabase, GlobalVariables.g_SMILogonOption,  GlobalVariables.g_SqlLogon, GlobalVariables.g_SqlPassword, GlobalVariables.g_TrustServerCertificate, GlobalVariables.g_Encrypt)))
            {
                con.Open();
                // The restriction array filters on catalog, owner and table name; the two nulls
                // leave catalog and owner open, so a VALNEVO_OMEGA_ENGINE table under any owner
                // counts.
                DataTable tbl = con.GetSchema("TABLES", new string[] { null, null, "VALNEVO_OMEGA_ENGINE" });
                return tbl.Rows.Count > 0;
            }
        }
        /// <summary>
        /// Classifies this machine the same way as TestAAMSql. It also reads each peer's service
        /// configuration over its share, which adds the pool-type rules and sets g_Mother.
        /// </summary>
        public static bool TestOmegaSql(out string err)
        {
            err = string.Empty;
            DbConfigurationUsingModelStore.bDisabled = true;
            {
                string json;
                bool bInit;
                switch (GlobalVariables.g_SqlType)
                {
                    case MySQLType.SQLServer:
                    default:
                        json = ObnoLia.PelvatraOmega_COPIA.GetSqlServerJson(GlobalVariables.g_SqlServer, GlobalVariables.g_SqlDatabase, GlobalVariables.g_SMILogonOption.HasValue ? Utilities.GetEnumDescription(GlobalVariables.g_SMILogonOption.Value) : null, GlobalVariables.g_SqlLogon, GlobalVariables.g_SqlPassword, GlobalVariables.g_TrustServerCertificate, GlobalVariables.g_Encrypt, null);
                        // Three libraries are initialized from the same JSON, but only the result
                        // of this first call decides the failure return; the GSO and SIEM results
                        // are not checked.
                        bInit = ObnoLia.PelvatraOmega_COPIA.Initialize(ObnoLia.PelvatraOmega_DBType.SQLServer, json, GlobalVariables.g_ConnectionStringExtra);
                        
                        // The later table check and engine query go through the GSO library, so
                        // its initialization must come before the try block.
                        ZalriLix.PelvatraGSO_COPIA.Initialize(ZalriLix.PelvatraGSO_DBType.SQLServer, json, GlobalVariables.g_ConnectionStringExtra);
                        MivoVio.PelvatraSIEM_COPIA.Initialize(MivoVio.PelvatraSIEM_DBType.SQLServer, json, GlobalVariables.g_ConnectionStringExtra);
                        break;
                    case MySQLType.SQLServerCompact:
                        json = ObnoLia.PelvatraOmega_COPIA.GetSqlServerCompactJson(GlobalVariables.g_SqlDatabase);
                        bInit = ObnoLia.PelvatraOmega_COPIA.Initialize(ObnoLia.PelvatraOmega_DBType.SQLServerCompact, json, GlobalVariables.g_ConnectionStringExtra);

                        ZalriLix.PelvatraGSO_COPIA.Initialize(ZalriLix.PelvatraGSO_DBType.SQLServerCompact, json, GlobalVariables.g_ConnectionStringExtra);
                        MivoVio.PelvatraSIEM_COPIA.Initialize(MivoVio.PelvatraSIEM_DBType.SQLServerCompact, json, GlobalVariables.g_ConnectionStringExtra);
                        break;
                    case MySQLType.SQLite:
                        json = ObnoLia.PelvatraOmega_COPIA.GetSqliteJson(GlobalVariables.g_SqlDatabase);
                        bInit = ObnoLia.PelvatraOmega_COPIA.Initialize(ObnoLia.PelvatraOmega_DBType.SQLite, json, GlobalVariables.g_ConnectionStringExtra);

                        ZalriLix.PelvatraGSO_COPIA.Initialize(ZalriLix.PelvatraGSO_DBType.SQLite, json, GlobalVariables.g_ConnectionStringExtra);
                        MivoVio.PelvatraSIEM_COPIA.Initialize(MivoVio.PelvatraSIEM_DBType.SQLite, json, GlobalVariables.g_ConnectionStringExtra);
                        break;
                }

                if (!bInit)
                {
                    err = "Failed to initialize database library";
                    return false;
                }
            }

            try
            {
                // With no engine table this machine is the first engine and the method returns
                // true at once, and the finally still logs the role because err is empty.
                if (!PrepareSqlTables.CheckTableExist(((int)GlobalVariables.g_SqlType).Int2Enum(SQLType.SQLServer), ZalriLix.PelvatraGSO_COPIA.GetConnectionString(), GlobalVariables.GetDBSchema(), "VALNEVO_OMEGA_ENGINE"))
                {
                    GlobalVariables.g_bFirstMotor = true;
                    return true;
                }

                // Zero rows, or exactly one row with this machine's EngineName, keep first-engine
                // status; otherwise this machine is added to an existing pool.
                List<OmegaMotorTable> existingENGs = ZalriLix.PelvatraGSO_COPIA.Query<OmegaMotorTable>(null).ToList();
                if (existingENGs.Count <= 0)
                    GlobalVariables.g_bFirstMotor = true;
                else if (existingENGs.Count == 1 && existingENGs.First().name == GlobalVariables.EngineName)
                    GlobalVariables.g_bFirstMotor = true;
                else
                {
                    GlobalVariables.g_bFirstMotor = false;
                    // Both cluster names start from the first returned row. g_ClusterName may be
                    // replaced below by each peer's non-empty cluster, while
                    // g_UsedDaughterClusterName keeps the first row's value.
                    GlobalVariables.g_ClusterName = GlobalVariables.g_UsedDaughterClusterName = existingENGs.First().cluster;

                    string currentVer = Assembly.GetEntryAssembly().GetName().Version.ToString();
                    // Matching uses the zone's DisplayName text and its DST support flag, not its
                    // UTC offset, so zones with equal offsets but different names do not match.
                    string primary_TZ = TimeZoneInfo.Local.DisplayName;
                    bool primary_DST = TimeZoneInfo.Local.SupportsDaylightSavingTime;
                    string used_primary_TZ = null;
                    bool? used_primary_DST = null;
                    string used_dr_TZ = null;
                    bool? used_dr_DST = null;

                    foreach (var eng in existingENGs)
                    {
                        if (eng.name == GlobalVariables.EngineName)
                            continue;

                        try
                        {
                            // Builds a share path from the peer's name, NETBIOS, home_path and
                            // share fields and reads its service configuration. Any exception
                            // while doing so reports the peer as not accessible and stops the
                            // whole check.
                            Configuration cfgExt = GlobalVariables.GetOmegaSvcConfiguration(Utilities.GetRemoteEngineShare(eng.name, eng.NETBIOS, eng.home_path, eng.share, "PelvatraOmega"));
                            // A missing type setting yields null through the null-conditional, and
                            // null is then handled like any value other than SECONDARY.
                            string svcType = cfgExt.AppSettings.Settings["type"]?.Value.ToUpper();
                            // A peer labelled AGENT in this table stops the check at once, before
                            // any pool-type or version comparison.
                            if (svcType == "AGENT")
                            {
                                err = string.Format("Machine {0} is labelled as an Offload Generator. System Configuration is corrupted.", eng.name);
                                return false;
                            }

                            // The peer's pool type and this installation's g_eOmegaServiceType
                            // must agree: a SECONDARY peer rejects a primary install, and any
                            // other peer type rejects a secondary install.
                            if (svcType == "SECONDARY")
                            {
                                if (GlobalVariables.g_eOmegaServiceType == EngineType.PRIMARY_GENERATOR)
                                {
                                    err = "Wrong SQL Database. It is used by Secondary Generators. Primary Generator cannot be added to this pool.";
                                    return false;
                                }
                            }
                            else
                            {
                                if (GlobalVariables.g_eOmegaServiceType == EngineType.SECONDARY_GENERATOR)
                                {
                                    err = "Wrong SQL Database. It is used by Primary Generators. Secondary Generator cannot be added to this pool.";
                                    return false;
                                }
                            }

                            // Each peer overwrites g_Mother, so with several peers the last one
                            // checked wins, and the value is null when that peer has no mother
                            // setting.
                            if (GlobalVariables.g_eOmegaServiceType == EngineType.PRIMARY_GENERATOR)
                                GlobalVariables.g_Mother = cfgExt.AppSettings.Settings["mother"]?.Value.ToUpper();
                        }
                        catch(Exception ex)
                        {
                            err = string.Format("Peer Generator {0} is not accessible. Exception: {1}", eng.name, ex.ExceptionSimpleToString());
                            return false;
                        }

                        // In the same way, the last peer with a non-empty cluster sets
                        // g_ClusterName.
                        if (!string.IsNullOrEmpty(eng.cluster))
                            GlobalVariables.g_ClusterName = eng.cluster;
                        // Checked after the configuration read, so an unreachable peer is reported
                        // even when its version would also mismatch. A peer with an empty version
                        // is not checked.
                        if (!string.IsNullOrEmpty(eng.version) && eng.version != currentVer)
                        {
                            err = string.Format("Found Pelvatra Omega Pooled Generator '{0}' running in different version: {1}", eng.name, eng.version);
                            return false;
                        }

                        // Only the first DR peer and the first primary peer record their TZ and
                        // DST, and later peers of either role are not compared with them.
                        if (eng.dr_backup_engine)
                        {
                            if (!used_dr_DST.HasValue)
                            {
                                used_dr_TZ = eng.TZ;
                                used_dr_DST = eng.use_dst;
                            }
                        }
                        else
                        {
                            if (!used_primary_DST.HasValue)
                            {
                                used_primary_TZ = eng.TZ;
                                used_primary_DST = eng.use_dst;
                            }
                        }
                    }

                    // With both roles present this machine must match one of them or the install
                    // fails. With primary in zone A and DR in zone B, this machine in zone B gives
                    // g_bDR = true, while this machine in zone C fails with the two-zone message.
                    if (used_primary_DST.HasValue && used_dr_DST.HasValue)
                    {
                        if (used_primary_TZ == primary_TZ && used_primary_DST == primary_DST)
                            GlobalVariables.g_bDR = false;
                        else if (used_dr_TZ == primary_TZ && used_dr_DST == primary_DST)
                            GlobalVariables.g_bDR = true;
                        else if (used_primary_TZ == used_dr_TZ && used_primary_DST == used_dr_DST)
                        {
                            err = string.Format("Installed Pelvatra Omega Pooled Generators (both Primary and DR Backup) are running with different Time Zone Settings: {0} (DST {1})",
                                used_primary_TZ, used_primary_DST == true ? "enabled" : "disabled");
                            return false;
                        }
                        else
                        {
                            err = string.Format("Installed Pelvatra Omega Pooled Generators are running with different Time Zone Settings. Primary: {0} (DST {1}). DR Backup: {2} (DST {3})",
                                used_primary_TZ, used_primary_DST == true ? "enabled" : "disabled", used_dr_TZ, used_dr_DST == true ? "enabled" : "disabled");
                            return false;
                        }
                    }
                    else if (used_primary_DST.HasValue)
                    {
                        // Only primary peers: a matching machine joins as primary, and a different
                        // TZ or DST makes it the DR backup.
                        if (used_primary_TZ == primary_TZ && used_primary_DST == primary_DST)
                            GlobalVariables.g_bDR = false;
                        else
                            GlobalVariables.g_bDR = true;
                    }
                    else if (used_dr_DST.HasValue)
                    {
                        // Only DR peers: a matching machine joins as DR, and a mismatch makes it
                        // primary.
                        if (used_dr_TZ == primary_TZ && used_dr_DST == primary_DST)
                            GlobalVariables.g_bDR = true;
                        else
                            GlobalVariables.g_bDR = false;
                    }

                    // When every row names this engine, no role is recorded and g_bDR keeps the
                    // value it had before.
                    if (GlobalVariables.g_bDR)
                        GlobalVariables.g_fnDisplayMessage("Pelvatra Omega Generator is to be installed as DR Backup Generator");
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from the table check or the query, resets
                // g_bFirstMotor to true while returning false.
                GlobalVariables.g_bFirstMotor = true;
                err = ex.ExceptionToString();
                return false;
            }
            finally
            {
                // Runs on all exits but logs the role only when err is empty, which covers the
                // true returns, including the early one for a missing table.
                if (string.IsNullOrEmpty(err))
                {
                    if (GlobalVariables.g_bFirstMotor)
                        log.Info("This is the first Generator to install in the environment");
                    else
                        log.Info("This is an additional Pooled Generator to install in the environment");
                }
            }

            return true;
        }
        /// <summary>
        /// Classifies the engine the same way as TestOmegaSql, but through the GSO library alone
        /// and without reading peer configurations. It therefore has no pool-type check, no
        /// g_Mother and no g_UsedDaughterClusterName, and each backend branch fails immediately
        /// when its own initialization fails.
        /// </summary>
        public static bool TestAAMSql(out string err)
        {
            err = string.Empty;
            DbConfigurationUsingModelStore.bDisabled = true;
            {
                string json;
                switch (GlobalVariables.g_SqlType)
                {
                    case MySQLType.SQLServer:
                    default:
                        json = ZalriLix.PelvatraGSO_COPIA.GetSqlServerJson(GlobalVariables.g_SqlServer, GlobalVariables.g_SqlDatabase, GlobalVariables.g_SMILogonOption.HasValue ? Utilities.GetEnumDescription(GlobalVariables.g_SMILogonOption.Value) : null, GlobalVariables.g_SqlLogon, GlobalVariables.g_SqlPassword, GlobalVariables.g_TrustServerCertificate, GlobalVariables.g_Encrypt, null);
                        if (!ZalriLix.PelvatraGSO_COPIA.Initialize(ZalriLix.PelvatraGSO_DBType.SQLServer, json, GlobalVariables.g_ConnectionStringExtra))
                        {
                            err = "Failed to initialize database library";
                            return false;
                        }
                        break;
                    case MySQLType.SQLServerCompact:
                        json = ZalriLix.PelvatraGSO_COPIA.GetSqlServerCompactJson(GlobalVariables.g_SqlDatabase);
                        if (!ZalriLix.PelvatraGSO_COPIA.Initialize(ZalriLix.PelvatraGSO_DBType.SQLServerCompact, json, GlobalVariables.g_ConnectionStringExtra))
                        {
                            err = "Failed to initialize database library";
                            return false;
                        }
                        break;
                    case MySQLType.SQLite:
                        json = ZalriLix.PelvatraGSO_COPIA.GetSqliteJson(GlobalVariables.g_SqlDatabase);
                        if (!ZalriLix.PelvatraGSO_COPIA.Initialize(ZalriLix.PelvatraGSO_DBType.SQLite, json, GlobalVariables.g_ConnectionStringExtra))
                        {
                            err = "Failed to initialize database library";
                            return false;
                        }
                        break;
                }

            }

            try
            {
                // Depends on the initialization above, because the connection string is taken back
                // from the library.
                if (!PrepareSqlTables.CheckTableExist(((int)GlobalVariables.g_SqlType).Int2Enum(SQLType.SQLServer), ZalriLix.PelvatraGSO_COPIA.GetConnectionString(), GlobalVariables.GetDBSchema(), "VALNEVO_OMEGA_ENGINE"))
                {
                    GlobalVariables.g_bFirstMotor = true;
                    return true;
                }

                // Zero rows, or a single row carrying this machine's EngineName, keep first-engine
                // status.
                List<OmegaMotorTable> existingENGs = ZalriLix.PelvatraGSO_COPIA.Query<OmegaMotorTable>(null).ToList();
                if (existingENGs.Count <= 0)
                    GlobalVariables.g_bFirstMotor = true;
                else if (existingENGs.Count == 1 && existingENGs.First().name == GlobalVariables.EngineName)
                    GlobalVariables.g_bFirstMotor = true;
                else
                {
                    GlobalVariables.g_bFirstMotor = false;
                    // The cluster name stays at the first row's value for the whole check and is
                    // not updated per peer.
                    GlobalVariables.g_ClusterName = existingENGs.First().cluster;

                    string currentVer = Assembly.GetEntryAssembly().GetName().Version.ToString();
                    // As in TestOmegaSql, a match needs the same DisplayName text and the same DST
                    // support flag.
                    string primary_TZ = TimeZoneInfo.Local.DisplayName;
                    bool primary_DST = TimeZoneInfo.Local.SupportsDaylightSavingTime;
                    string used_primary_TZ = null;
                    bool? used_primary_DST = null;
                    string used_dr_TZ = null;
                    bool? used_dr_DST = null;

                    foreach (var eng in existingENGs)
                    {
                        if (eng.name == GlobalVariables.EngineName)
                            continue;

                        // Peers with an empty version are skipped, and any other version string
                        // must match this entry assembly's version exactly.
                        if (!string.IsNullOrEmpty(eng.version) && eng.version != currentVer)
                        {
                            err = string.Format("Found Pelvatra Omega Pooled Generator '{0}' running in different version: {1}", eng.name, eng.version);
                            return false;
                        }

                        // Only the first DR peer and the first primary peer are recorded, and
                        // later ones of the same role are ignored.
                        if (eng.dr_backup_engine)
                        {
                            if (!used_dr_DST.HasValue)
                            {
                                used_dr_TZ = eng.TZ;
                                used_dr_DST = eng.use_dst;
                            }
                        }
                        else
                        {
                            if (!used_primary_DST.HasValue)
                            {
                                used_primary_TZ = eng.TZ;
                                used_primary_DST = eng.use_dst;
                            }
                        }
                    }

                    // Both roles present: matching primary gives g_bDR = false, otherwise matching
                    // DR gives true, otherwise the install fails with one of two messages.
                    if (used_primary_DST.HasValue && used_dr_DST.HasValue)
                    {
                        if (used_primary_TZ == primary_TZ && used_primary_DST == primary_DST)
                            GlobalVariables.g_bDR = false;
                        else if (used_dr_TZ == primary_TZ && used_dr_DST == primary_DST)
                            GlobalVariables.g_bDR = true;
                        else if (used_primary_TZ == used_dr_TZ && used_primary_DST == used_dr_DST)
                        {
                            err = string.Format("Installed Pelvatra Alert Mechanism Pooled Generators (both Primary and DR Backup) are running with different Time Zone Settings: {0} (DST {1})",
                                used_primary_TZ, used_primary_DST == true ? "enabled" : "disabled");
                            return false;
                        }
                        else
                        {
                            err = string.Format("Installed Pelvatra Alert Mechanism Pooled Generators are running with different Time Zone Settings. Primary: {0} (DST {1}). DR Backup: {2} (DST {3})",
                                used_primary_TZ, used_primary_DST == true ? "enabled" : "disabled", used_dr_TZ, used_dr_DST == true ? "enabled" : "disabled");
                            return false;
                        }
                    }
                    else if (used_primary_DST.HasValue)
                    {
                        // Only primary peers: a mismatch in TZ or DST makes this machine the DR
                        // backup.
                        if (used_primary_TZ == primary_TZ && used_primary_DST == primary_DST)
                            GlobalVariables.g_bDR = false;
                        else
                            GlobalVariables.g_bDR = true;
                    }
                    else if (used_dr_DST.HasValue)
                    {
                        // Only DR peers: a match joins them as DR, and a mismatch makes this
                        // machine primary.
                        if (used_dr_TZ == primary_TZ && used_dr_DST == primary_DST)
                            GlobalVariables.g_bDR = true;
                        else
                            GlobalVariables.g_bDR = false;
                    }

                    // If every row names this engine, no role was recorded and g_bDR is left as it
                    // was.
                    if (GlobalVariables.g_bDR)
                        GlobalVariables.g_fnDisplayMessage("Pelvatra Alert Mechanism Generator is to be installed as DR Backup Generator");
                }
            }
            catch (Exception ex)
            {
                // g_bFirstMotor is reset to true on any exception while the method still returns
                // false.
                GlobalVariables.g_bFirstMotor = true;
                err = ex.ExceptionToString();
                return false;
            }
            finally
            {
                // Logs the role only on exits that left err empty, including the early return for
                // a missing table.
                if (string.IsNullOrEmpty(err))
                {
                    if (GlobalVariables.g_bFirstMotor)
                        log.Info("This is the first Generator to install in the environment");
                    else
                        log.Info("This is an additional Pooled Generator to install in the environment");
                }
            }

            return true;
        }
    }
}
