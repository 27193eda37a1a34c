/*
 * Connects the program's data-access libraries to their databases and offers lookups and checks
 * over the data they hold. Each Get...SqlSettings method reads one product's stored SQL settings
 * through RalriTor.SQLConfigInfo.GetSqlSettings, copies them into the caller's SQLDbCfgInfo,
 * builds a provider-specific JSON description and passes it to one or more COPIA Initialize calls.
 * GetOmegaTempDBSqlSettings instead points every library at one local SQLite file. The lookup
 * helpers reach the databases only through those same COPIA statics and their contexts. The Mobar
 * helpers keep single key/value rows in OmegaConfigTable and log failures instead of throwing,
 * while GetWorkflow and ValidateWorkflow turn a stored workflow into an OmegaWorkflow and reject
 * it with a MyUserException at the first rule it breaks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DrareVel;
using System.IO;
using System.Data;
using System.Data.Common;
using System.Data.Entity;
using System.Reflection;
using System.Xml.Linq;

//db: all table class objects are in this DB
using NorveNex;
using NorveNex.Models;
using MivoVio;

using AAM_DAL;
using AAM_DATA;
using AAM_DATA.Models;

using JalroRio;
using QuaroVia;
using QuaroVia.Models;

using ZalriLix;
using ArgentGSO_DATA;
using ArgentGSO_DATA.Models;

using AOF_DAL;
using AOF_DATA;
using AOF_DATA.Models;

using ObnoLia;
using TorsaTor;
using TorsaTor.Models;

using RalriTor;
using NorviRa;
using GarroLia;

using RalteNex;
using PelreVel;
using DaldeMex;
using System.Linq.Expressions;
using TelbeTia;

namespace ElsaLia
{
    /// <summary>
    /// Holds no state of its own besides the static log field at the bottom; all database state
    /// lives in the COPIA statics that the setup methods initialize and the lookup methods reuse.
    /// </summary>
    public static class Link
    {
        /// <summary>
        /// Points the AAM, CAL, PelvatraAtlas, PelvatraGSO, AOF, PelvatraSIEM and PelvatraOmega
        /// libraries at one SQLite file next to the running assembly. When bSlateWipe is true the
        /// file is deleted first, so the libraries start from a fresh file unless the delete fails.
        /// Only the PelvatraOmega Initialize result is checked; the other Initialize calls are made
        /// but their results are not looked at.
        /// </summary>
        public static void GetOmegaTempDBSqlSettings(
            ref SQLDbCfgInfo sqlDbCfgInfo, bool bSqlLog, bool bSlateWipe
            )
        {
            //Omega, CMDB-X, IT-Alert, Forecaster COPIA - all in one file

            //common
            sqlDbCfgInfo.SqlType = SQLType.SQLite;
            // Set to the local machine name, but none of the SQLite JSON builders below take this
            // value; they use only SqlDatabase.
            sqlDbCfgInfo.SqlServer = Environment.MachineName;
            // The file lives in the current assembly's directory, so every process started from
            // that folder resolves the same database file.
            sqlDbCfgInfo.SqlDatabase = Path.Combine(Utilities.GetCurrentAssemblyDirectory(),
                "ArgentOmega.db");
            if (bSlateWipe)
            {
                // Any delete failure, such as a file held open by another process, is swallowed
                // and setup continues against the existing file. File.Delete does not throw when
                // the file is simply absent, so a first run needs no special case.
                try
                {
                    File.Delete(sqlDbCfgInfo.SqlDatabase);
                }
                catch
                {
                }
            }

            //init
            string json = AAM_DAL.AAM_COPIA.GetSqliteJson(sqlDbCfgInfo.SqlDatabase, bSqlLog);
            // One JSON from AAM_COPIA is reused for CAL, PelvatraAtlas and PelvatraGSO, so these
            // four libraries share the same file and the same SQL-log flag.
            AAM_DAL.AAM_COPIA.Initialize(AAM_DBType.SQLite, json, null, null);
            CAL_DAL.CAL_COPIA.Initialize(CAL_DAL.CAL_DBType.SQLite, json, null, null);
            PelvatraAtlas_COPIA.Initialize(PelvatraAtlas_DBType.SQLite, json, null, null);
            PelvatraGSO_COPIA.Initialize(PelvatraGSO_DBType.SQLite, json, null, null);

            // AOF and PelvatraSIEM each build their own JSON, but from the same file path, so
            // their tables end up in the one database file as well.
            json = AOF_DAL.AOF_COPIA.GetSqliteJson(sqlDbCfgInfo.SqlDatabase, bSqlLog);
            AOF_COPIA.Initialize(AOF_DBType.SQLite, json, null, null);

            json = PelvatraSIEM_COPIA.GetSqliteJson(sqlDbCfgInfo.SqlDatabase, bSqlLog);
            PelvatraSIEM_COPIA.Initialize(PelvatraSIEM_DBType.SQLite, json, null, null);

            // PelvatraOmega always gets false for SQL logging whatever bSqlLog says, and its
            // Initialize is the only one here whose failure stops setup with an exception.
            json = PelvatraOmega_COPIA.GetSqliteJson(sqlDbCfgInfo.SqlDatabase, false);
            if (!PelvatraOmega_COPIA.Initialize(PelvatraOmega_DBType.SQLite, json, null, null))
            {
                throw new MyUserException("Failed to initialize Argent Omega COPIA library");
            }
        }

        /// <summary>
        /// Reads the stored SQL settings for the main product key, copies them into sqlDbCfgInfo
        /// and initializes only PelvatraOmega_COPIA with the chosen provider. omegaHomePath is
        /// forwarded unchanged to GetSqlSettings. Throws MyUserException if the settings cannot be
        /// read or if Initialize returns false.
        /// </summary>
        public static void GetOmegaSqlSettings(
            bool bDaughter, ref SQLDbCfgInfo sqlDbCfgInfo, bool bSqlLog, string omegaHomePath = null)
        {
            string regPath = @"Software\Pelvatra\PELVATRA_OMEGA";
            if (bDaughter)
            {
                // The suffix is appended straight onto the last key segment with no separator, so
                // the daughter settings come from a sibling key rather than a child key.
                regPath += "@DAUGHTER";
            }

            // Locals that receive the out parameters of GetSqlSettings; they are only copied
            // onward after the read has succeeded.
            SQLType sqlType;
            string sqlServer, sqlDatabase;
            SQLMILogonOption? logonOption;
            string sqlLogon, sqlPassword;
            bool trustServerCertificate, encrypt;
            string connectionStringExtra;

            // Fills all nine locals from the key in regPath and the optional home path. A false
            // return becomes an exception just below, so nothing later runs on unread values.
            bool bRet = RalriTor.SQLConfigInfo.GetSqlSettings(
                        out sqlType,
                        out sqlServer,
                        out sqlDatabase,
                        out logonOption,
                        out sqlLogon,
                        out sqlPassword,
                        out trustServerCertificate,
                        out encrypt,
                        out connectionStringExtra,
                        regPath, omegaHomePath);
            if (!bRet)
            {
                throw new MyUserException(
                    "Failed to read product SQL configuration");
            }

            // LogonOption is not copied into sqlDbCfgInfo in this method; the SQL Server branch
            // reads the local logonOption instead, while the SIEM, AAM and AOF readers store it on
            // sqlDbCfgInfo. connectionStringExtra is never stored, only passed to Initialize.
            sqlDbCfgInfo.SqlType = sqlType;
            sqlDbCfgInfo.SqlServer = sqlServer;
            sqlDbCfgInfo.SqlDatabase = sqlDatabase;
            sqlDbCfgInfo.SqlLogon = sqlLogon;
            sqlDbCfgInfo.SqlPassword = sqlPassword;
            sqlDbCfgInfo.TrustServerCertificate = trustServerCertificate;
            sqlDbCfgInfo.Encrypt = encrypt;

            switch (sqlDbCfgInfo.SqlType)
            {
                // default shares the SQL Server branch, so any SQLType value not listed here is
                // treated as SQL Server.
                case SQLType.SQLServer:
                default:
                    {
                        // A null logon option is passed as null; otherwise the text
                        // Utilities.GetEnumDescription returns for the enum value goes into the
                        // JSON, not the enum name.
                        string json = PelvatraOmega_COPIA.GetSqlServerJson(
                            sqlDbCfgInfo.SqlServer,
                            sqlDbCfgInfo.SqlDatabase,
                            logonOption == null ? null : Utilities.GetEnumDescription(logonOption.Value),
                            sqlDbCfgInfo.SqlLogon,
                            sqlDbCfgInfo.SqlPassword,
                            sqlDbCfgInfo.TrustServerCertificate,
                            sqlDbCfgInfo.Encrypt,
                            bSqlLog);
                        bRet = PelvatraOmega_COPIA.Initialize(
                            PelvatraOmega_DBType.SQLServer,
                            json, connectionStringExtra, null);
                        break;
                    }

                // The Compact and SQLite builders take only the database path and the log flag;
                // server, logon, certificate and encryption settings do not reach them.
                case SQLType.SQLServerCompact:
                    {
                        string json = PelvatraOmega_COPIA.GetSqlServerCompactJson(
                            sqlDbCfgInfo.SqlDatabase,
                            bSqlLog
                            );
                        bRet = PelvatraOmega_COPIA.Initialize(
                            PelvatraOmega_DBType.SQLServerCompact,
                            json, connectionStringExtra, null);
                        break;
                    }

                case SQLType.SQLite:
                    {
                        //Omega
                        string json = PelvatraOmega_COPIA.GetSqliteJson(
                            sqlDbCfgInfo.SqlDatabase, bSqlLog);
                        bRet = PelvatraOmega_COPIA.Initialize(
                            PelvatraOmega_DBType.SQLite,
                            json, connectionStringExtra, null);
                    }
                    // This break sits outside the case block, unlike the other cases; the control
                    // flow is the same.
                    break;
            }
            // bRet now holds the Initialize result from whichever branch ran, replacing the
            // settings-read result it held before the switch.
            if (!bRet)
            {
                throw new MyUserException(
                    "Failed to initialize Argent Omega COPIA library");
            }
        }

        /// <summary>
        /// Reads the same stored settings as GetOmegaSqlSettings, with the same key and daughter
        /// rule, but initializes PelvatraSIEM_COPIA. For the file providers it redirects to a
        /// separate SIEM file in the folder of the configured database and writes that new path
        /// back into sqlDbCfgInfo, so the caller sees where the SIEM data actually lives.
        /// </summary>
        public static void GetSIEMSqlSettings(bool bDaughter, ref SQLDbCfgInfo sqlDbCfgInfo, bool bSqlLog, string omegaHomePath = null)
        {
            string regPath = @"Software\Pelvatra\PELVATRA_OMEGA";
            if (bDaughter)
            {
                regPath += "@DAUGHTER";
            }

            SQLType sqlType;
            string sqlServer, sqlDatabase;
            SQLMILogonOption? logonOption;
            string sqlLogon, sqlPassword;
            bool trustServerCertificate, encrypt;
            string connectionStringExtra;

            bool bRet = RalriTor.SQLConfigInfo.GetSqlSettings(
                        out sqlType,
                        out sqlServer,
                        out sqlDatabase,
                        out logonOption,
                        out sqlLogon,
                        out sqlPassword,
                        out trustServerCertificate,
                        out encrypt,
                        out connectionStringExtra,
                        regPath, omegaHomePath);
            if (!bRet)
            {
                throw new MyUserException(
                    "Failed to read product SQL configuration");
            }

            sqlDbCfgInfo.SqlType = sqlType;
            sqlDbCfgInfo.SqlServer = sqlServer;
            sqlDbCfgInfo.SqlDatabase = sqlDatabase;
            // Here the logon option is stored on sqlDbCfgInfo, and the SQL Server branch reads it
            // back from there.
            sqlDbCfgInfo.LogonOption = logonOption;
            sqlDbCfgInfo.SqlLogon = sqlLogon;
            sqlDbCfgInfo.SqlPassword = sqlPassword;
            sqlDbCfgInfo.TrustServerCertificate = trustServerCertificate;
            sqlDbCfgInfo.Encrypt = encrypt;

            switch (sqlDbCfgInfo.SqlType)
            {
                case SQLType.SQLServer:
                // Any SQLType not handled below, as well as SQL Server itself, builds a server
                // JSON from the stored server, database and logon fields.
                default:
                    {
                        string json = MivoVio.PelvatraSIEM_COPIA.GetSqlServerJson(
                            sqlDbCfgInfo.SqlServer,
                            sqlDbCfgInfo.SqlDatabase,
                            sqlDbCfgInfo.LogonOption == null ? null : Utilities.GetEnumDescription(sqlDbCfgInfo.LogonOption.Value),
                            sqlDbCfgInfo.SqlLogon,
                            sqlDbCfgInfo.SqlPassword,
                            sqlDbCfgInfo.TrustServerCertificate,
                            sqlDbCfgInfo.Encrypt,
                            bSqlLog);
                        bRet = MivoVio.PelvatraSIEM_COPIA.Initialize(
                            PelvatraSIEM_DBType.SQLServer,
                            json, connectionStringExtra, null);
                        break;
                    }

                case SQLType.SQLServerCompact:
                    {
                        // Example: a configured database C:\Data\Main.sdf becomes
                        // C:\Data\PelvatraSIEMComplete.sdf. The directory comes from the local
                        // sqlDatabase, which still holds the path as read, and the rewritten value
                        // replaces SqlDatabase before the JSON is built.
                        sqlDbCfgInfo.SqlDatabase = Path.Combine(Path.GetDirectoryName(sqlDatabase), "PelvatraSIEMComplete.sdf");

                        string json = MivoVio.PelvatraSIEM_COPIA.GetSqlServerCompactJson(
                            sqlDbCfgInfo.SqlDatabase,
                            bSqlLog
                            );
                        bRet = PelvatraSIEM_COPIA.Initialize(
                            PelvatraSIEM_DBType.SQLServerCompact,
                            json, connectionStringExtra, null);
                        break;
                    }

                case SQLType.SQLite:
                    {
                        // Same redirection for SQLite: C:\Data\Main.db becomes
                        // C:\Data\PelvatraSIEMComplete.db, and the JSON is built from that
                        // rewritten path.
                        sqlDbCfgInfo.SqlDatabase = Path.Combine(Path.GetDirectoryName(sqlDatabase), "PelvatraSIEMComplete.db");

                        string json = MivoVio.PelvatraSIEM_COPIA.GetSqliteJson(
                            sqlDbCfgInfo.SqlDatabase, bSqlLog);
                        bRet = PelvatraSIEM_COPIA.Initialize(
                            PelvatraSIEM_DBType.SQLite,
                            json, connectionStringExtra, null);
                        break;
                    }
            }
            // bRet reflects only PelvatraSIEM_COPIA.Initialize from the branch that ran.
            if (!bRet)
            {
                throw new MyUserException(
                    "Failed to initialize Argent SIEM-Complete COPIA library");
            }
        }

        /// <summary>
        /// Reads settings from the alert-mechanism key with aamHomePath and builds one JSON with
        /// AAM_COPIA that feeds AAM, CAL, PelvatraAtlas and PelvatraGSO, so those four libraries
        /// use the same database. Only AAM's Initialize result sets bRet; the other three are
        /// called but their results are not checked.
        /// </summary>
        public static void GetAAMSqlSettings(
            ref SQLDbCfgInfo sqlDbCfgInfo, bool bSqlLog, string aamHomePath)
        {
            string regPath = @"Software\Pelvatra\PELVATRA_ALERT_MECHANISM";

            SQLType sqlType;
            string sqlServer, sqlDatabase;
            SQLMILogonOption? logonOption;
            string sqlLogon, sqlPassword;
            bool trustServerCertificate, encrypt;
            string connectionStringExtra;

            bool bRet = RalriTor.SQLConfigInfo.GetSqlSettings(
                        out sqlType,
                        out sqlServer,
                        out sqlDatabase,
                        out logonOption,
                        out sqlLogon,
                        out sqlPassword,
                        out trustServerCertificate,
                        out encrypt,
                        out connectionStringExtra,
                        regPath, aamHomePath);
            if (!bRet)
            {
                throw new MyUserException(
                    "Failed to read SQL configuration of Argent Alert Mechanism");
            }

            sqlDbCfgInfo.SqlType = sqlType;
            sqlDbCfgInfo.SqlServer = sqlServer;
            sqlDbCfgInfo.SqlDatabase = sqlDatabase;
            sqlDbCfgInfo.LogonOption = logonOption;
            sqlDbCfgInfo.SqlLogon = sqlLogon;
            sqlDbCfgInfo.SqlPassword = sqlPassword;
            sqlDbCfgInfo.TrustServerCertificate = trustServerCertificate;
            sqlDbCfgInfo.Encrypt = encrypt;

            switch (sqlDbCfgInfo.SqlType)
            {
                case SQLType.SQLServer:
                default:
                    {
                        string json = AAM_DAL.AAM_COPIA.GetSqlServerJson(
                            sqlDbCfgInfo.SqlServer,
                            sqlDbCfgInfo.SqlDatabase,
                            sqlDbCfgInfo.LogonOption == null ? null : Utilities.GetEnumDescription(sqlDbCfgInfo.LogonOption.Value),
                            sqlDbCfgInfo.SqlLogon,
                            sqlDbCfgInfo.SqlPassword,
                            sqlDbCfgInfo.TrustServerCertificate,
                            sqlDbCfgInfo.Encrypt,
                            bSqlLog);
                        // The same json and connectionStringExtra go to all four Initialize calls,
                        // so they resolve one connection; giving one library different arguments
                        // would point it at a different database from the rest.
                        bRet = AAM_DAL.AAM_COPIA.Initialize(
                            AAM_DBType.SQLServer,
                            json, connectionStringExtra, null);

                        //AATB
                        CAL_DAL.CAL_COPIA.Initialize(
                            CAL_DAL.CAL_DBType.SQLServer,
                            json, connectionStringExtra, null);

                        //CMDB-X
                        PelvatraAtlas_COPIA.Initialize(
                            PelvatraAtlas_DBType.SQLServer,
                            json, connectionStringExtra, null);

                        //PPIDE
                        PelvatraGSO_COPIA.Initialize(
                            PelvatraGSO_DBType.SQLServer,
                            json, connectionStringExtra, null);

                        break;
                    }

                // Compact: the four libraries share one JSON built from the database path and log
                // flag only.
                case SQLType.SQLServerCompact:
                    {
                        string json = AAM_DAL.AAM_COPIA.GetSqlServerCompactJson(
                            sqlDbCfgInfo.SqlDatabase,
                            bSqlLog
                            );
                        bRet = AAM_DAL.AAM_COPIA.Initialize(
                            AAM_DBType.SQLServerCompact,
                            json, connectionStringExtra, null);

                        //AATB
                        CAL_DAL.CAL_COPIA.Initialize(
                            CAL_DAL.CAL_DBType.SQLServerCompact,
                            json, connectionStringExtra, null);

                        //CMDB-X
                        PelvatraAtlas_COPIA.Initialize(
                            PelvatraAtlas_DBType.SQLServerCompact,
                            json, connectionStringExtra, null);

                        //PPIDE
                        PelvatraGSO_COPIA.Initialize(
                            PelvatraGSO_DBType.SQLServerCompact,
                            json, connectionStringExtra, null);

                        break;
                    }

                // SQLite: same four-library pattern with the SQLite JSON; the database path is the
                // file all four open.
                case SQLType.SQLite:
                    {
                        string json = AAM_DAL.AAM_COPIA.GetSqliteJson(
                            sqlDbCfgInfo.SqlDatabase, bSqlLog);
                        bRet = AAM_DAL.AAM_COPIA.Initialize(
                            AAM_DBType.SQLite,
                            json, connectionStringExtra, null);

                        //AATB
                        CAL_DAL.CAL_COPIA.Initialize(
                            CAL_DAL.CAL_DBType.SQLite,
                            json, connectionStringExtra, null);

                        //CMDB-X
                        PelvatraAtlas_COPIA.Initialize(
                            PelvatraAtlas_DBType.SQLite,
                            json, connectionStringExtra, null);

                        //PPIDE
                        PelvatraGSO_COPIA.Initialize(
                            PelvatraGSO_DBType.SQLite,
                            json, connectionStringExtra, null);
                        break;
                    }
            }
            // Because only AAM's result is kept, a failure in CAL, PelvatraAtlas or PelvatraGSO
            // does not raise this exception.
            if (!bRet)
            {
                throw new MyUserException(
                    "Failed to initialize COPIA library");
            }
        }

        public static void GetAOFSqlSettings(
            ref SQLDbCfgInfo sqlDbCfgInfo, bool bSqlLog, string aofHomePath)
        {
            // The forecaster key has no daughter variant here; aofHomePath is forwarded to
            // GetSqlSettings as the home path.
            string regPath = @"Software\Pelvatra\PELVATRA_OMEGA_FORECASTER";

            SQLType sqlType;
            string sqlServer, sqlDatabase;
            SQLMILogonOption? logonOption;
            string sqlLogon, sqlPassword;
            bool trustServerCertificate, encrypt;
            string connectionStringExtra;

            bool bRet = RalriTor.SQLConfigInfo.GetSqlSettings(
                        out sqlType,
                        out sqlServer,
                        out sqlDatabase,
                        out logonOption,
                        out sqlLogon,
                        out sqlPassword,
                        out trustServerCertificate,
                        out encrypt,
                        out connectionStringExtra,
                        regPath, aofHomePath);
            // Read failure throws before sqlDbCfgInfo is touched, so the caller's values stay as
            // they were.
            if (!bRet)
            {
                throw new MyUserException(
                    "Failed to read SQL configuration of Argent Forecaster");
            }

            sqlDbCfgInfo.SqlType = sqlType;
            sqlDbCfgInfo.SqlServer = sqlServer;
            sqlDbCfgInfo.SqlDatabase = sqlDatabase;
            sqlDbCfgInfo.LogonOption = logonOption;
            sqlDbCfgInfo.SqlLogon = sqlLogon;
            sqlDbCfgInfo.SqlPassword = sqlPassword;
            sqlDbCfgInfo.TrustServerCertificate = trustServerCertificate;
            sqlDbCfgInfo.Encrypt = encrypt;

            // Same three provider branches as the other readers, but only AOF_COPIA is
            // initialized, so bRet is fully decided by that one call.
            switch (sqlDbCfgInfo.SqlType)
            {
                case SQLType.SQLServer:
                default:
                    {
                        string json = AOF_DAL.AOF_COPIA.GetSqlServerJson(
                            sqlDbCfgInfo.SqlServer,
                            sqlDbCfgInfo.SqlDatabase,
                            sqlDbCfgInfo.LogonOption == null ? null : Utilities.GetEnumDescription(sqlDbCfgInfo.LogonOption.Value),
                            sqlDbCfgInfo.SqlLogon,
                            sqlDbCfgInfo.SqlPassword,
                            sqlDbCfgInfo.TrustServerCertificate,
                            sqlDbCfgInfo.Encrypt,
                            bSqlLog);
                        bRet = AOF_COPIA.Initialize(
                            AOF_DBType.SQLServer,
                            json, connectionStringExtra, null);

                        break;
                    }

                case SQLType.SQLServerCompact:
                    {
                        string json = AOF_DAL.AOF_COPIA.GetSqlServerCompactJson(
                            sqlDbCfgInfo.SqlDatabase,
                            bSqlLog
                            );
                        bRet = AOF_COPIA.Initialize(
                            AOF_DBType.SQLServerCompact,
                            json, connectionStringExtra, null);

                        break;
                    }

                case SQLType.SQLite:
                    {
                        string json = AOF_DAL.AOF_COPIA.GetSqliteJson(
                            sqlDbCfgInfo.SqlDatabase, bSqlLog);
                        bRet = AOF_COPIA.Initialize(
                            AOF_DBType.SQLite,
                            json, connectionStringExtra, null);

                        break;
                    }
            }
            if (!bRet)
            {
                throw new MyUserException(
                    "Failed to initialize COPIA library");
            }
        }

        //use sql settings for AAM, CMDB-X, PPIDE (Nov 2021)
        public static void UseAAMSqlSettings(
            SQLDbCfgInfo sqlDbCfgInfo, bool bSqlLog, 
            string connection_string_extra)
        {
            // Does the same four-library initialization as GetAAMSqlSettings, but from settings
            // the caller already holds, with the connection-string extra passed in rather than
            // read; sqlDbCfgInfo is only read here, never assigned to. bRet is assigned in every
            // branch because default shares the SQL Server case, which is what lets the check
            // after the switch compile.
            bool bRet;
            switch (sqlDbCfgInfo.SqlType)
            {
                case SQLType.SQLServer:
                default:
                    {
                        // The logon option comes from sqlDbCfgInfo.LogonOption, so a caller that
                        // never set it sends null to the JSON builder.
                        string json = AAM_DAL.AAM_COPIA.GetSqlServerJson(
                            sqlDbCfgInfo.SqlServer,
                            sqlDbCfgInfo.SqlDatabase,
                            sqlDbCfgInfo.LogonOption == null ? null : Utilities.GetEnumDescription(sqlDbCfgInfo.LogonOption.Value),
                            sqlDbCfgInfo.SqlLogon,
                            sqlDbCfgInfo.SqlPassword,
                            sqlDbCfgInfo.TrustServerCertificate,
                            sqlDbCfgInfo.Encrypt,
                            bSqlLog);
                        // As in GetAAMSqlSettings, only this AAM result decides whether the method
                        // throws; the CAL, PelvatraAtlas and PelvatraGSO results are not kept.
                        bRet = AAM_DAL.AAM_COPIA.Initialize(
                            AAM_DBType.SQLServer,
                            json, connection_string_extra, null);

                        //AATB
                        CAL_DAL.CAL_COPIA.Initialize(
                            CAL_DAL.CAL_DBType.SQLServer,
                            json, connection_string_extra, null);

                        //CMDB-X
                        JalroRio.PelvatraAtlas_COPIA.Initialize(
                            JalroRio.PelvatraAtlas_DBType.SQLServer,
                            json, connection_string_extra, null);

                        //PPIDE
                        PelvatraGSO_COPIA.Initialize(
                            PelvatraGSO_DBType.SQLServer,
                            json, connection_string_extra, null);

                        break;
                    }

                case SQLType.SQLServerCompact:
                    {
                        string json = AAM_DAL.AAM_COPIA.GetSqlServerCompactJson(
                            sqlDbCfgInfo.SqlDatabase,
                            bSqlLog
                            );
                        bRet = AAM_DAL.AAM_COPIA.Initialize(
                            AAM_DBType.SQLServerCompact,
                            json, connection_string_extra, null);

                        //AATB
                        CAL_DAL.CAL_COPIA.Initialize(
                            CAL_DAL.CAL_DBType.SQLServerCompact,
                            json, connection_string_extra, null);

                        //CMDB-X
                        JalroRio.PelvatraAtlas_COPIA.Initialize(
                            JalroRio.PelvatraAtlas_DBType.SQLServerCompact,
                            json, connection_string_extra, null);

                        //PPIDE
                        PelvatraGSO_COPIA.Initialize(
                            PelvatraGSO_DBType.SQLServerCompact,
                            json, connection_string_extra, null);

                        break;
                    }

                case SQLType.SQLite:
                    {
                        string json = AAM_DAL.AAM_COPIA.GetSqliteJson(
                            sqlDbCfgInfo.SqlDatabase, bSqlLog);
                        bRet = AAM_DAL.AAM_COPIA.Initialize(
                            AAM_DBType.SQLite,
                            json, connection_string_extra, null);

                        //AATB
                        CAL_DAL.CAL_COPIA.Initialize(
                            CAL_DAL.CAL_DBType.SQLite,
                            json, connection_string_extra, null);

                        //CMDB-X
                        JalroRio.PelvatraAtlas_COPIA.Initialize(
                            JalroRio.PelvatraAtlas_DBType.SQLite,
                            json, connection_string_extra, null);

                        //PPIDE
                        PelvatraGSO_COPIA.Initialize(
                            PelvatraGSO_DBType.SQLite,
                            json, connection_string_extra, null);

                        break;
                    }
            }
            if (!bRet)
            {
                throw new MyUserException(
                    "Failed to initialize COPIA library");
            }
        }

        /// <summary>
        /// Returns the TZ value of the OmegaLocationTable row whose name equals location, or null
        /// when no row matches or the lookup throws. An exception is logged at fatal level and not
        /// passed on, so callers see null for both cases.
        /// </summary>
        static string GetLocationTZ(string location)
        {
            try
            {
                var db = PelvatraGSO_COPIA.Get<OmegaLocationTable>(m => m.name == location, false);
                if (db == null)
                {
                    return null;
                }

                return db.TZ;
            }
            catch (Exception exc)
            {
                // Logs the method name found through reflection plus the exception text, then the
                // stack trace as a separate entry; the same pair appears in every catch block
                // below.
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name,
                    DrareVel.ExceptionExtensions.ExceptionToString(exc));
                log.FatalFormat("Exception Trace: {0}", exc.StackTrace);
            }
            return null;
        }

        /// <summary>
        /// Works inside the caller's context, so the caller owns its lifetime and must keep it open
        /// until GetEntity returns. The Include string loads the entitylicensedproducts navigation
        /// in the same query. Names are matched exactly; an unknown name throws MyUserException
        /// carrying the name.
        /// </summary>
        public static OmegaCMDBXEntity GetCMDBXEntity(QuaroViaContext context, string name)
        {
            var db = context.entitys.Include("entitylicensedproducts").Where(e => e.name == name)
                            .FirstOrDefault();
            if (db == null)
            {
                throw new MyUserException("Could not find server or device definition ({0})", name);
            }
            return db.GetEntity(context, true);
        }

        /// <summary>
        /// Opens its own PelvatraAtlas context just to read the entity, then patches two parts of
        /// the result from PelvatraGSO data: a Unix relay-hosts placeholder and the contact
        /// details. Each patch opens and disposes its own short-lived context, so no context
        /// outlives the method. Not-found entities throw from the overload above.
        /// </summary>
        public static OmegaCMDBXEntity GetCMDBXEntity(string name)
        {
            OmegaCMDBXEntity entity;
            // GetDbContext receives null; the entity is fully built before the using block
            // disposes the context, so the later steps only touch the returned object.
            using (QuaroVia.QuaroViaContext context = JalroRio.PelvatraAtlas_COPIA.GetDbContext(null))
            {
                entity = GetCMDBXEntity(context, name);
            }

            //for Unix, check xlat default DEFAULT_RELAY_AGENTS value, maybe overwrite unix.RelayAgents
            if (entity.unix != null && entity.unix.RelayHosts == "{default}")
            {
                using (ArgentGSO_DATA.ArgentGSO_DataContext context = ZalriLix.PelvatraGSO_COPIA.GetDbContext(null))
                {
                    // The default relay value is the commonconfigs row keyed DEFAULT_RELAY_AGENTS.
                    // If that row is missing, RelayHosts becomes null rather than keeping the
                    // placeholder text.
                    var xlat_default = context.commonconfigs.Where(m => m.key_name == "DEFAULT_RELAY_AGENTS").FirstOrDefault();
                    entity.unix.RelayHosts = xlat_default?.key_value;
                }
            }

            //overwrite contact info - it may have a change not know to CMDB-X cache
            if (!String.IsNullOrEmpty(entity.contact))
            {
                using (ArgentGSO_DATA.ArgentGSO_DataContext context = ZalriLix.PelvatraGSO_COPIA.GetDbContext(null))
                {
                    // If no contact row has that name, contactInfo is still replaced, with every
                    // field null, so whatever contactInfo the entity carried is dropped. RDP maps
                    // to RemoteDesktop and SupportUrl to SupportURL.
                    var contact = context.omegacontacts.Where(m => m.name == entity.contact).FirstOrDefault();
                    entity.contactInfo = new OmegaContactInfo()
                    {
                        PointOfContact = contact?.PointOfContact,
                        SecurityOfficer = contact?.SecurityOfficer,
                        PhoneNumber = contact?.ContactPhone,
                        EmailAddress = contact?.ContactEmail,
                        SystemOwner = contact?.SystemOwner,
                        SupportURL = contact?.SupportUrl,
                        RemoteDesktop = contact?.RDP,
                    };
                }
            }

            return entity;
        }

        /// <summary>
        /// Looks up a network group by exact name. The not-found MyUserException is raised inside
        /// the try, so it is also logged as fatal before throw; rethrows it unchanged with its
        /// original stack trace. Any other exception follows the same log-then-rethrow path.
        /// </summary>
        public static OmegaCMDBXNetworkGroup GetNetworkGroup(string name)
        {
            try
            {
                using (QuaroVia.QuaroViaContext context = JalroRio.PelvatraAtlas_COPIA.GetDbContext(null))
                {
                    var db = context.networkgroups.Where(e => e.name == name)
                                    .FirstOrDefault();
                    if (db == null)
                    {
                        throw new MyUserException("Could not find network group definition ({0})", name);
                    }
                    // The conversion runs before the using block disposes the context, so the
                    // returned object does not depend on it.
                    return db.GetNetworkGroup(false);
                }
            }
            catch (Exception exc)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name,
                    DrareVel.ExceptionExtensions.ExceptionToString(exc));
                log.FatalFormat("Exception Trace: {0}", exc.StackTrace);
                throw;
            }
        }

        /// <summary>
        /// Null, empty and the literal N/A mean no location and return null without a query. A
        /// missing row logs a warning and returns null; an exception is logged as fatal and also
        /// gives null, so callers cannot tell these three cases apart by the result.
        /// </summary>
        public static OmegaLocation GetLocation(string name)
        {
            try
            {
                if (string.IsNullOrEmpty(name) || name == "N/A")
                {
                    return null;
                }

                var db = PelvatraGSO_COPIA.Get<OmegaLocationTable>(e => e.name == name, false);
                if (db == null)
                {
                    log.WarnFormat("Could not find location definition ({0})", name);
                    return null;
                }
                return db.GetLocation(false);
            }
            catch (Exception exc)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name,
                    DrareVel.ExceptionExtensions.ExceptionToString(exc));
                log.FatalFormat("Exception Trace: {0}", exc.StackTrace);
            }
            return null;
        }

        /// <summary>
        /// Returns key_value of the OmegaConfigTable row whose key_name equals keyname, else
        /// defaultValue. A row whose key_value is null returns null, not the default. An exception
        /// is logged and defaultValue is returned, since ret is assigned only after a successful
        /// read.
        /// </summary>
        public static string GetMobarStringValue(string keyname, string defaultValue = null)
        {
            string ret = defaultValue;

            try
            {
                var db = PelvatraOmega_COPIA.Get<OmegaConfigTable>(m => m.key_name == keyname, false);
                if (db != null)
                {
                    ret = db.key_value;
                }
            }
            catch (Exception exc)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name,
                    ExceptionExtensions.ExceptionSimpleToString(exc));
                log.FatalFormat("Exception Trace: {0}", exc.StackTrace);
            }
            return ret;
        }

        /// <summary>
        /// Upsert keyed by key_name: a null or empty value deletes the row instead of storing an
        /// empty string. Otherwise it tries Update first and adds a new row only if Update changed
        /// nothing. Errors are logged, never thrown, so the caller gets no signal that a write
        /// failed.
        /// </summary>
        public static void SetMobarStringValue(string keyname, string value)
        {
            try
            {
                if (string.IsNullOrEmpty(value))
                {
                    //null or empty
                    PelvatraOmega_COPIA.Delete<OmegaConfigTable>(m => m.key_name == keyname, null);
                    return;
                }

                // Update applies the lambda to rows matching keyname and returns a count that
                // decides whether an insert follows. The lambda sets only key_value, so an
                // existing row keeps its key_type; writing a string over an INT-typed key leaves
                // it typed INT.
                var count = PelvatraOmega_COPIA.Update<OmegaConfigTable>(
                    (TorsaTorContext context, OmegaConfigTable m) =>
                    {
                        m.key_value = value;
                    }, m => m.key_name == keyname, null, false);
                // A count of zero or less means no row had this key, so a new row typed VARCHAR is
                // created with the given value.
                if (count <= 0)
                {
                    //did not exist, create new
                    var db = new OmegaConfigTable()
                    {
                        key_name = keyname,
                        key_value = value,
                        key_type = (int)OmegaConifgType.VARCHAR,
                    };

                    PelvatraOmega_COPIA.Add(db, null);
                }
            }
            catch (Exception exc)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name,
                    ExceptionExtensions.ExceptionSimpleToString(exc));
                log.FatalFormat("Exception Trace: {0}", exc.StackTrace);
            }
        }

        /// <summary>
        /// Reads an integer setting with fallback and optional cap. Examples with defaultValue 10
        /// and maxValue 100: stored 250 gives 100, stored 0 gives 0, stored -5 gives 10, stored abc
        /// gives 10, and no row gives 10. defaultValue itself is returned as given, even if above
        /// maxValue, and a thrown exception is logged with ret still holding the default.
        /// </summary>
        public static int GetMobarIntValue(string keyname, int defaultValue, int? maxValue = null)
        {
            int ret = defaultValue;

            try
            {
                var db = PelvatraOmega_COPIA.Get<OmegaConfigTable>(m => m.key_name == keyname, false);
                if (db != null)
                {
                    // TryParse sets ret to 0 when parsing fails, so the default has to be restored
                    // explicitly here.
                    if (!int.TryParse(db.key_value, out ret))
                    {
                        ret = defaultValue;
                    }
                    else if (ret < 0)
                    {
                        // Negative stored values are rejected in favour of the default rather than
                        // clamped to zero.
                        ret = defaultValue;
                    }
                    else if (maxValue != null && ret > (int)maxValue)
                    {
                        // maxValue only caps; there is no lower bound besides the negative check
                        // above.
                        ret = (int)maxValue;
                    }
                }
                else
                {
                    ret = defaultValue;
                }
            }
            catch (Exception exc)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name,
                    ExceptionExtensions.ExceptionSimpleToString(exc));
                log.FatalFormat("Exception Trace: {0}", exc.StackTrace);
            }
            return ret;
        }

        /// <summary>
        /// Same upsert as SetMobarStringValue, but only null deletes, and 0 or negative values are
        /// written. GetMobarIntValue reads a stored negative back as its default. New rows are
        /// typed INT; an existing row keeps its key_type because Update changes only key_value.
        /// </summary>
        public static void SetMobarIntValue(string keyname, int? value)
        {
            try
            {
                if (value == null)
                {
                    //null or empty
                    PelvatraOmega_COPIA.Delete<OmegaConfigTable>(m => m.key_name == keyname, null);
                    return;
                }

                var count = PelvatraOmega_COPIA.Update<OmegaConfigTable>(
                    (TorsaTorContext context, OmegaConfigTable m) =>
                    {
                        // value is non-null here because null returned earlier, so ToString gives
                        // the plain number text that GetMobarIntValue parses back.
                        m.key_value = value.ToString();
                    }, m => m.key_name == keyname, null, false);
                if (count <= 0)
                {
                    //did not exist, create new
                    var db = new OmegaConfigTable()
                    {
                        key_name = keyname,
                        key_value = value.ToString(),
                        key_type = (int)OmegaConifgType.INT,
                    };

                    PelvatraOmega_COPIA.Add(db, null);
                }
            }
            catch (Exception exc)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name,
                    ExceptionExtensions.ExceptionSimpleToString(exc));
                log.FatalFormat("Exception Trace: {0}", exc.StackTrace);
            }
        }

        /// <summary>
        /// Removes the row or rows whose key_name matches keyname; errors are logged rather than
        /// thrown, so callers cannot tell whether anything was deleted.
        /// </summary>
        public static void DeleteMobarValue(string keyname)
        {
            try
            {
                PelvatraOmega_COPIA.Delete<OmegaConfigTable>(m => m.key_name == keyname, null);
            }
            catch (Exception exc)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name,
                    ExceptionExtensions.ExceptionSimpleToString(exc));
                log.FatalFormat("Exception Trace: {0}", exc.StackTrace);
            }
        }

        /// <summary>
        /// Maps a stored workflow row and its child collections into the OmegaWorkflow model.
        /// record_header must be non-null, as four fields are read from it. Each child list is
        /// sorted and materialized with ToList; a null collection leaves the matching result
        /// property unassigned. The child collections are read here, so this has to run while
        /// whatever context loaded workflow is still usable.
        /// </summary>
        public static OmegaWorkflow GetWorkflow(OmegaWorkflowTable workflow)
        {
            OmegaWorkflow result = new OmegaWorkflow()
            {
                uuid = workflow.uuid,
                create_domain = workflow.record_header.create_domain,
                create_user = workflow.record_header.create_user,
                create_time_utc = workflow.record_header.create_time_utc,
                modify_time_utc = workflow.record_header.modify_time_utc,
                name = workflow.name,
                group_access = workflow.group_access,
                other_access = workflow.other_access,
                bundled = workflow.bundled,
                description = workflow.description,
                folderPath = workflow.folderPath,
                testmode = workflow.testmode,

                engine = workflow.engine,
                console_comment = workflow.console_comment,
                application = workflow.application,
                url = workflow.url,
                runbook = workflow.runbook,
                max_repition = workflow.max_repition,
                max_step_execution = workflow.max_step_execution,
                max_quiet_time = workflow.max_quiet_time,
                step_timeout = workflow.step_timeout,
                timeout = workflow.timeout,
                suspend_start_time_utc = workflow.suspend_start_time_utc,
                suspend_minutes = workflow.suspend_minutes,
                priority = workflow.priority,
                custom_priority_text = workflow.custom_priority_text,
                trace_flag = workflow.trace_flag,
                time_zone = workflow.time_zone,
                DST = workflow.DST,
                rerun_if_cancelled = workflow.rerun_if_cancelled,
                final_status_one_up_all_up = workflow.final_status_one_up_all_up,
                PS = workflow.PS,
                run_use_mgroups = workflow.run_use_mgroups,
                no_audit_database = workflow.no_audit_database,
                associate_node = workflow.associate_node,
                save_sla = workflow.save_sla,
                category = workflow.category,
                subcategory = workflow.subcategory,
            };

            // Steps are sorted by step number; the goto targets checked in ValidateWorkflow refer
            // to these numbers, not to positions in the list.
            if (workflow.omegaworkflowsteps != null)
            {
                // os_method is stored as an int and converted with Int2Enum, with
                // OS_Update_Method.LEGACY passed as the fallback value.
                result.steps = workflow.omegaworkflowsteps.OrderBy(m => m.step).Select(m => new OmegaWorkflowStep()
                {
                    step = m.step,
                    rule = m.rule,
                    assembly_prefix = m.assembly_prefix,
                    parameters = m.parameters,
                    mgroup = m.mgroup,
                    one_up_all_up = m.one_up_all_up,
                    success_ratio = m.success_ratio,
                    run_action_option = m.run_action_option,
                    set_as_success = m.set_as_success,
                    action = m.action,
                    do_when_success = m.do_when_success,
                    do_when_fail = m.do_when_fail,

                    //from JSON
                    create_os_snapshot = m.create_os_snapshot,
                    ignore_snapshot_failure = m.ignore_snapshot_failure,
                    stop_vm_after = m.stop_vm_after,
                    stop_only_if_updated = m.stop_only_if_updated,
                    use_windows_shutdown = m.use_windows_shutdown,
                    rdp_after_update = m.rdp_after_update,
                    os_method = m.os_method.Int2Enum<OS_Update_Method>(OS_Update_Method.LEGACY),
                    install_ps_module = m.install_ps_module,
                    use_ps_module = m.use_ps_module,
                    pause_before_action = m.pause_before_action,
                }).ToList();
            }

            if (workflow.omegaworkflowalerts != null)
            {
                // Alerts, escalations, notifications, schedules and excludes are each sorted by
                // rank; rank itself is not copied into the model, so list order is the only trace
                // of it.
                result.alerts = workflow.omegaworkflowalerts.OrderBy(m => m.rank).Select(m => new OmegaWorkflowAlert()
                {
                    alert = m.alert,
                    param_1 = m.param_1,
                    param_2 = m.param_2,
                }).ToList();
            }

            if (workflow.omegaworkflowescalations != null)
            {
                // Escalations also carry fire_after_minutes and repeat_every_minutes, copied as
                // stored without any unit conversion.
                result.escalations = workflow.omegaworkflowescalations.OrderBy(m => m.rank).Select(m => new OmegaWorkflowEscalation()
                {
                    alert = m.alert,
                    param_1 = m.param_1,
                    param_2 = m.param_2,
                    fire_after_minutes = m.fire_after_minutes,
                    repeat_every_minutes = m.repeat_every_minutes,
                }).ToList();
            }

            if (workflow.omegaworkflownotifications != null)
            {
                result.notifications = workflow.omegaworkflownotifications.OrderBy(m => m.rank).Select(m => new OmegaWorkflowNotification()
                {
                    alert = m.alert,
                    param_1 = m.param_1,
                    param_2 = m.param_2,
                }).ToList();
            }

            if (workflow.omegaworkflowschedules != null)
            {
                // Schedule rows become OmegaRelatorSchedule objects; start time, repeat interval,
                // unit and end are copied as stored.
                result.schedules = workflow.omegaworkflowschedules.OrderBy(m => m.rank).Select(m => new OmegaRelatorSchedule()
                {
                    calendar = m.calendar,
                    dynamic = m.dynamic,

                    start_time = m.start_time,
                    repeat_every = m.repeat_every,
                    repeat_every_unit = m.repeat_every_unit,
                    repeat_until = m.repeat_until,
                }).ToList();
            }

            if (workflow.omegaworkflowscheduleexcludes != null)
            {
                result.scheduleexcludes = workflow.omegaworkflowscheduleexcludes.OrderBy(m => m.rank).Select(m => new OmegaRelatorScheduleExclude()
                {
                    calendar = m.calendar,
                    start_time = m.start_time,
                    end_time = m.end_time,
                }).ToList();
            }

            return result;
        }

        /// <summary>
        /// Loads a workflow by exact name and throws MyUserException if none exists. The mapping
        /// runs before the using block disposes the context, so the returned object holds only
        /// copied lists.
        /// </summary>
        public static OmegaWorkflow GetWorkflow(string name)
        {
            using (TorsaTorContext omegaContext = PelvatraOmega_COPIA.GetDbContext(null))
            {
                var db = omegaContext.omegaworkflows.Where(m => m.name == name).FirstOrDefault();
                if (db == null)
                {
                    throw new MyUserException("Workflow '{0}' does not exist", name);
                }
                return GetWorkflow(db);
            }
        }

        //throws exception to carry information
        public static OmegaWorkflow ValidateWorkflow(string name, delegateAssemblyPrefix2Vendor fnAssemblyPrefix2Vendor, bool bFullCheck = true)
        {
            // Loads the workflow, where a missing name already throws, then checks it in a fixed
            // order and throws MyUserException with a user-readable message at the first failure;
            // on success the loaded workflow is returned so callers need not load it again. The
            // step loop checks machines, licensing, actions and goto targets, and bFullCheck then
            // adds schedule, notification and alert requirements.
            OmegaWorkflow workflow = GetWorkflow(name);

            // A null or empty step list fails before any machine pattern is resolved or any
            // database lookup runs.
            if (workflow.steps == null || workflow.steps.Count <= 0)
            {
                throw new MyUserException("No steps are defined");
            }

            bool bAutomation = false;

            //check run host pattern if using it
            bool bRunUserMGroups = !string.IsNullOrEmpty(workflow.run_use_mgroups);
            // When run_use_mgroups is set, the workflow-level pattern is resolved once and that
            // machine list is used for every step, so step.mgroup is never checked. Otherwise
            // runMachineNames is replaced step by step inside the loop.
            List<string> runMachineNames = null;
            if (bRunUserMGroups)
            {
                // A workflow-level pattern matching no machine fails here, before any step is
                // examined.
                runMachineNames = workflow.run_use_mgroups.GetMatchingMachineNames();
                if (runMachineNames.Count <= 0)
                {
                    throw new MyUserException("No machine matching pattern '{0}' (Workflow)", workflow.run_use_mgroups);
                }
            }

            //check steps
            foreach (OmegaWorkflowStep step in workflow.steps)
            {
                // Per-step machine patterns apply only when the workflow has no run pattern; an
                // empty mgroup or a pattern matching nothing names the failing step.
                if (!bRunUserMGroups)
                {
                    if (string.IsNullOrEmpty(step.mgroup))
                    {
                        throw new MyUserException("No machine specified in Step#{0}", step.step);
                    }

                    runMachineNames = step.mgroup.GetMatchingMachineNames();
                    if (runMachineNames.Count <= 0)
                    {
                        throw new MyUserException("No machine found matching pattern '{0}' in Step#{1}", step.mgroup, step.step);
                    }
                }

                // A fresh PelvatraAtlas context is opened for each step, and every resolved
                // machine name must exist as an entity there.
                using (QuaroViaContext context = PelvatraAtlas_COPIA.GetDbContext(null))
                {
                    foreach (string computer in runMachineNames)
                    {
                        var entity = context.entitys.Where(m => m.name == computer).FirstOrDefault();
                        if (entity == null)
                        {
                            throw new MyUserException("Machine '{1}' in Step#{0} is not defined in CMDB-X", step.step, computer);
                        }

                        // A step with a rule needs the vendor that fnAssemblyPrefix2Vendor returns
                        // for its assembly_prefix in the machine's licensed vendor list; a step
                        // without a rule needs at least one licensed vendor. Example: vendor X
                        // with licensed list [X, Y] passes; a list [Y], or a null list, throws.
                        if (!string.IsNullOrEmpty(step.rule))
                        {
                            string vendor = fnAssemblyPrefix2Vendor(step.assembly_prefix);

                            // The ?. operator turns a null vendor list into null, and null >= 0 is
                            // false, so a machine with no list counts as unlicensed; the Count
                            // check in the else branch works the same way.
                            if (!(entity.GetLicensedVendors()?.IndexOf(vendor) >= 0))
                            {
                                throw new MyUserException("Machine '{1}' in Step#{0} is not licensed for Toolset: {2}",
                                    step.step, computer, vendor);
                            }
                        }
                        else
                        {
                            //do not not check specific vendor
                            if (!(entity.GetLicensedVendors()?.Count > 0))
                            {
                                throw new MyUserException("Machine '{1}' in Step#{0} is not licensed for Workflow usage", step.step, computer);
                            }
                        }
                    }
                }

                // Any action option other than Neither needs an action text, and such a step marks
                // the workflow as automation for the notification check below.
                if (step.run_action_option != (int)Argent_Action_Option.Neither)
                {
                    if (string.IsNullOrEmpty(step.action))
                    {
                        throw new MyUserException("No Action specified in Step#{0}", step.step);
                    }
                    bAutomation = true;
                }

                // Targets are checked against every step number, so a step may jump to itself or
                // backwards; IsGoto decides which do_when values count as jumps.
                if (OmegaWorkflowStep.IsGoto(step.do_when_success))
                {
                    if (!workflow.steps.Any(m => m.step == step.do_when_success))
                    {
                        throw new MyUserException("'On Success' in Step#{0} goes to non-existing Step#{1}",
                            step.step, step.do_when_success);
                    }
                }

                if (OmegaWorkflowStep.IsGoto(step.do_when_fail))
                {
                    if (!workflow.steps.Any(m => m.step == step.do_when_fail))
                    {
                        throw new MyUserException("'On Failure' in Step#{0} goes to non-existing Step#{1}",
                            step.step, step.do_when_fail);
                    }
                }
            }

            // Runs only when bFullCheck is true. Order is schedules first, then notifications only
            // when some step runs an action, then alerts; the first missing part throws.
            if (bFullCheck)
            {
                if (workflow.schedules == null || workflow.schedules.Count <= 0)
                {
                    throw new MyUserException("No schedule is defined");
                }

                if (bAutomation)
                {
                    if (workflow.notifications == null || workflow.notifications.Count <= 0)
                    {
                        throw new MyUserException("No successful notification is defined");
                    }
                }

                if (workflow.alerts == null || workflow.alerts.Count <= 0)
                {
                    throw new MyUserException("No failure alert is defined");
                }
            }
            // Reached only when every check passed; the same object built by GetWorkflow is
            // returned.
            return workflow;
        }

        /// <summary>
        /// Static logger named after the declaring type, here Link; as a static field initializer
        /// it is set before any catch block above reads it.
        /// </summary>
        static log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
