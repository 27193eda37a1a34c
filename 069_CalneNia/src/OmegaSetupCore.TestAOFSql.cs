/*
 * Decides whether this machine joins an existing pool of engines and in which role, reading its
 * settings from GlobalVariables and writing its results back there. TestAOFSql initializes the GSO
 * database library for the configured backend, then reads the VALNEVO_OMEGA_ENGINE rows to set
 * g_bFirstMotor, g_ClusterName and g_bDR. It returns false with err filled on a version or time
 * zone mismatch or on any exception. The library must be initialized before the table check,
 * because the connection string is taken back from it. The helpers report table creation progress
 * or failure, and open bundled JSON, preferring a file next to the assembly over the embedded
 * resource.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using log4net;
using DrareVel;
using ArgentGSO_DATA.Models;
using ZalriLix;
using RalriTor;
using MivoVio;
using ObnoLia;
using JalroRio;
using TorsaTor.Models;
using CyleDex;
using System.IO.Compression;
using TorraBex;
using PelvatraPrerequisiteXml;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NorriTix;
using NorveNex.Models;
using PelvatraOmegaRTInfo;
using PelvatraOmegaFileInfo;
using GarroLia;
using ArgentGSO_DATA;
using NorveNex;
using QuaroVia.Models;
using AOF_DAL;
using AOF_DATA.Models;
using System.Data.Common;
using static ZalriLix.PelvatraGSO_COPIA;
using System.Management.Automation;


namespace CalneNia
{
    /// <summary>
    /// Shared setup values: charsToTrim is a readonly reference but its elements can still be
    /// changed, and the two int fields can be reassigned by any code in the assembly.
    /// </summary>
    internal static class Constants
    {
        public static readonly char[] charsToTrim = new char[] { '\\', '/' };
        public static int minDiskSpaceMB = 100;
        public static int PauseAfterServiceStopped = 10000;
    }

    public static partial class OmegaSetupCore
    {
        static readonly string[] GacDlls = { @"OMEGA\Microsoft.SqlServer.Types.dll" };
        static readonly string LogSeparator = "*******************************************************************************************";

        /// <summary>
        /// Returns true with err left empty when the check passes, and every false return sets err.
        /// The switch picks the JSON builder by g_SqlType, and any type not listed falls into the
        /// SQL Server branch through default.
        /// </summary>
        public static bool TestAOFSql(out string err)
        {
            err = string.Empty;
            // Set before the library is initialized, the same as in TestOmegaSql and TestAAMSql.
            DbConfigurationUsingModelStore.bDisabled = true;
            switch (GlobalVariables.g_SqlType)
            {
                case MySQLType.SQLServer:
                default:
                    {
                        // g_SMILogonOption is nullable, so when it has no value the
                        // null-conditional passes null as the logon option description.
                        var configJson = GetSqlServerJson(GlobalVariables.g_SqlServer, GlobalVariables.g_SqlDatabase, GlobalVariables.g_SMILogonOption?.GetEnumDescription(), GlobalVariables.g_SqlLogon, GlobalVariables.g_SqlPassword, GlobalVariables.g_TrustServerCertificate, GlobalVariables.g_Encrypt);
                        if (PelvatraGSO_COPIA.Initialize(PelvatraGSO_DBType.SQLServer, configJson, GlobalVariables.g_ConnectionStringExtra) == false)
                        {
                            err = "Failed to initialize database library";
                            return false;
                        }
                        break;
                    }

                case MySQLType.SQLServerCompact:
                    {
                        // Compact and SQLite need only g_SqlDatabase, and the server, logon and
                        // encryption settings are not used.
                        var configJson = GetSqlServerCompactJson(GlobalVariables.g_SqlDatabase);
                        if (PelvatraGSO_COPIA.Initialize(PelvatraGSO_DBType.SQLServerCompact, configJson, GlobalVariables.g_ConnectionStringExtra) == false)
                        {
                            err = "Failed to initialize database library";
                            return false;
                        }
                        break;
                    }

                case MySQLType.SQLite:
                    {
                        var configJson = GetSqliteJson(GlobalVariables.g_SqlDatabase);
                        if (PelvatraGSO_COPIA.Initialize(PelvatraGSO_DBType.SQLite, configJson, GlobalVariables.g_ConnectionStringExtra) == false)
                        {
                            err = "Failed to initialize database library";
                            return false;
                        }
                        break;
                    }
            }

            // Determine to use first motor or additional motor
            try
            {
                // Customer might used template database and still first time intallation
                if (RalriTor.PrepareSqlTables.CheckTableExist(((int)GlobalVariables.g_SqlType).Int2Enum<SQLType>(), PelvatraGSO_COPIA.GetConnectionString(), GlobalVariables.GetDBSchema(), "VALNEVO_OMEGA_ENGINE") == false)
                {
                    // A missing engine table means no engine has registered, so this machine is
                    // the first and g_bDR and g_ClusterName are left untouched.
                    GlobalVariables.g_bFirstMotor = true;
                }
                else
                {
                    // The row count decides the role: zero rows, or a single row carrying this
                    // machine's own EngineName, keep it as the first engine, and anything else
                    // makes it an additional one.
                    var entities = PelvatraGSO_COPIA.Query<OmegaMotorTable>(null).ToList();
                    if (entities.Count <= 0)
                    {
                        // There is no record, assume as the first motor
                        GlobalVariables.g_bFirstMotor = true;
                    }
                    else if (entities.Count == 1 && entities.First().name == GlobalVariables.EngineName)
                    {
                        // There is one record, and it is same string as current Engine Name, assume as the first motor
                        GlobalVariables.g_bFirstMotor = true;
                    }
                    else
                    {
                        GlobalVariables.g_bFirstMotor = false;
                        // The cluster name is copied from whichever row the query returns first
                        // and is not cross-checked against the other rows.
                        GlobalVariables.g_ClusterName = entities.First().cluster;

                        // Check every record in the table, and make sure all existing motors are in same version and as Primary or DR (not both)
                        var currentOmegaVersion = Assembly.GetEntryAssembly().GetName().Version.ToString();
                        // Matching compares the zone's DisplayName text and whether it supports
                        // DST, not its UTC offset, so two zones with the same offset but different
                        // names count as different.
                        var currentTz = TimeZoneInfo.Local.DisplayName;
                        var currentDst = TimeZoneInfo.Local.SupportsDaylightSavingTime;

                        // Collect information from DB
                        String tzPrimary = null;
                        // Nullable so that "no peer of this role seen yet" can be told apart from
                        // a recorded false DST flag, and HasValue on the DST value is the marker
                        // tested below.
                        bool? dstPrimary = null;
                        String tzDrBackup = null;
                        bool? dstDrBackup = null;

                        // Check Version and TimeZone Setting
                        foreach (var entity in entities)
                        {
                            // Ignore current Pooled Generator Machine
                            if (entity.name == GlobalVariables.EngineName)
                                continue;

                            // already has one? Let's check version and tz of this one
                            if (!string.IsNullOrEmpty(entity.version) && entity.version != currentOmegaVersion)
                            {
                                err = string.Format("Found Pelvatra Omega Pooled Generator '{0}' running in different version: {1}", entity.name, entity.version);
                                return false;
                            }


                            // Only the first DR peer and the first primary peer are recorded, and
                            // later peers of the same role are not compared with them.
                            if (entity.dr_backup_engine == true && !dstDrBackup.HasValue)
                            {
                                tzDrBackup = entity.TZ;
                                dstDrBackup = entity.use_dst;
                            }
                            else if (entity.dr_backup_engine == false && !dstPrimary.HasValue)
                            {
                                tzPrimary = entity.TZ;
                                dstPrimary = entity.use_dst;
                            }
                        }

                        // With both roles present this machine must match one of them: matching
                        // the primary makes it primary, otherwise matching the DR makes it DR,
                        // otherwise it fails. The two error texts differ only in whether the
                        // primary and DR settings equal each other.
                        if (dstPrimary.HasValue && dstDrBackup.HasValue)
                        {
                            // Two different engines found
                            if (tzPrimary == currentTz && (dstPrimary == currentDst))
                            {
                                GlobalVariables.g_bDR = false;
                            }
                            else if (tzDrBackup == currentTz && (dstDrBackup == currentDst))
                            {
                                GlobalVariables.g_bDR = true;
                            }
                            else if (tzPrimary == tzDrBackup && dstPrimary == dstDrBackup)
                            {
                                // Env problem: both primary and DR are configured in the same TZ, but this machine's tz doesn't match
                                err = string.Format("Installed Pelvatra Forecaster Pooled Generators (both Primary and DR Backup) are running with different Time Zone Settings: {0} (DST {1})"
                                     , tzPrimary, dstPrimary == true ? "enabled" : "disabled");
                                return false;
                            }
                            else
                            {
                                // Env problem: Primary and DR are also configured in different Time Zones
                                err = string.Format("Installed Pelvatra Forecaster Pooled Generators are running with different Time Zone Settings. Primary: {0} (DST {1}). DR Backup: {2} (DST {3})"
                                    , tzPrimary, dstPrimary == true ? "enabled" : "disabled", tzDrBackup, dstDrBackup == true ? "enabled" : "disabled");
                                return false;
                            }
                        }
                        else if (dstPrimary.HasValue)
                        {
                            // With only primary peers, a mismatch makes this machine the DR
                            // backup: primary peers in zone A with DST on and this machine in zone
                            // B gives g_bDR = true.
                            if (tzPrimary == currentTz && dstPrimary == currentDst)
                            {
                                GlobalVariables.g_bDR = false;
                            }
                            else
                            {
                                GlobalVariables.g_bDR = true;
                            }
                        }
                        else if (dstDrBackup.HasValue)
                        {
                            // With only DR peers the logic is mirrored: a match joins them as DR,
                            // and a mismatch makes this machine primary.
                            if (tzDrBackup == currentTz && dstDrBackup == currentDst)
                            {
                                GlobalVariables.g_bDR = true;
                            }
                            else
                            {
                                GlobalVariables.g_bDR = false;
                            }

                        }

                        // If every row carried this machine's EngineName, no role was recorded and
                        // g_bDR keeps its earlier value.
                        if (GlobalVariables.g_bDR)
                        {
                            GlobalVariables.g_fnDisplayMessage("Pelvatra Forecaster Generator is to be installed as DR Backup Generator");

                        }

                    }

                }
            }
            catch (Exception ex)
            {
                // g_bFirstMotor is forced back to true even though the check is reported as
                // failed.
                GlobalVariables.g_bFirstMotor = true;
                err = ex.ExceptionToString();
                return false;
            }
            finally
            {
                // The finally runs on every exit, including the early return paths, but logs the
                // role only while err is still empty, so the failures reported with text above are
                // not logged here.
                if (string.IsNullOrEmpty(err))
                {
                    if (GlobalVariables.g_bFirstMotor)
                    {
                        log.Info("This is the first Generator to install in the environment");
                    }
                    else
                    {
                        log.Info("This is an additional Pooled Generator to install in the environment");
                    }
                }

            }


            return true;
        }

  

        /// <summary>
        /// Always throws after showing the message, so the caller's table-creation step stops here,
        /// and the display callback is skipped when it is not set.
        /// </summary>
        private static void RaiseSqlTableCreateError(PrepareSqlTables table)
        {
            var msg = "Failed to create table '" + table.FullSqlTable + "'";
            GlobalVariables.g_fnDisplayMessage?.Invoke(msg);
            throw new ApplicationException(msg);
        }

        /// <summary>
        /// Passes the percent and a format string with the table name as its argument, and does
        /// nothing when no progress callback is set.
        /// </summary>
        private static void LogSqlTableCreated(PrepareSqlTables table, int percent)
        {
            GlobalVariables.g_fnShowProgress?.Invoke(percent, "Prepared SQL table: {0}", table.FullSqlTable);
        }





        /// <summary>
        /// A file at &lt;assembly dir&gt;\section\json overrides the embedded copy: section "Db"
        /// with json "a.json" looks for ...\Db\a.json first, then for the resource
        /// CalneNia.JSON.Db.a.json. The caller owns the returned reader and must dispose it.
        /// </summary>
        private static StreamReader GetJsonStreamReader(string section, string json)
        {
            var path = DrareVel.Utilities.GetCurrentAssemblyDirectory() + string.Format(@"\{0}\{1}", section, json);
            if (File.Exists(path))
            {
                return new StreamReader(path);
            }
            else
            {
                // If no resource has that name, GetManifestResourceStream returns null and the
                // StreamReader constructor throws ArgumentNullException.
                return new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(string.Format("CalneNia.JSON.{0}.{1}", section, json)));
            }

        }

    }

}
