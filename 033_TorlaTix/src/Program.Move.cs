/*
 * Two maintenance operations that relocate an installed generator product: one points every
 * generator registered in the current database at a different SQL Server database, and the other
 * moves the local installation folders under a new root. Both read their inputs from
 * GlobalVariables and throw MyUserException on bad input before changing anything. MoveSQLDatabase
 * checks the target database, stops all listed generators, rewrites each generator's config XML
 * and registry hive, restarts them and records a user event. MoveInstallPath stops the local
 * service, then for each component copies the home folder, re-creates its share and updates the
 * registry and database row, repoints the service binary and starts the service again. If anything
 * fails after the stop, it restarts the service and rethrows.
 */
using JalroRio;
using DrareVel;
using RalriTor;
using ZalriLix;
using ObnoLia;
using MivoVio;
using VelsaVan;
using TalbeVo;
using log4net;
using log4net.Core;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Management;
using System.Management.Automation;
using System.Reflection;
using System.Security.Principal;
using System.ServiceProcess;
using System.Threading;
using ServiceInstaller = TalbeVo.ServiceInstaller;

namespace TorlaTix
{
    partial class Program
    {
        /// <summary>
        /// The checks run in order: engine type, SQL type, then the /server and /database
        /// arguments, and finally the same-target check. The first failing check ends the call
        /// before any database or generator is touched.
        /// </summary>
        private static void MoveSQLDatabase()
        {
            if (GlobalVariables.g_eEngineType == TellaVo.EngineType.Undefined)
            {
                throw new MyUserException("Machine '{0}' is NOT a Primary Generator or Secondary Generator", GlobalVariables.EngineName);
            }

            if (GlobalVariables.g_SQLDbCfgInfo.SqlType != SQLType.SQLServer)
            {
                throw new MyUserException("Product does NOT use SQL Server");
            }

            if (string.IsNullOrEmpty(GlobalVariables.g_new_sql_server))
            {
                throw new MyUserException("Missing argument: /server");
            }
            if (string.IsNullOrEmpty(GlobalVariables.g_new_sql_database))
            {
                throw new MyUserException("Missing argument: /database");
            }

            // Both comparisons ignore case, and both must match for the call to be rejected. A new
            // database on the same server, or the same database name on another server, is
            // accepted.
            if (string.Compare(GlobalVariables.g_new_sql_server, GlobalVariables.g_SQLDbCfgInfo.SqlServer, true) == 0 &&
                string.Compare(GlobalVariables.g_new_sql_database, GlobalVariables.g_SQLDbCfgInfo.SqlDatabase, true) == 0)
            {
                throw new MyUserException("The specified SQL Database is the same as the currently used one");
            }


            string original_connection_string, new_connection_string, message;
            List<ArgentGSO_DATA.Models.OmegaMotorTable> list_generators;
            // db1 is opened on the current (old) database. The generator list therefore comes from
            // the database being left, not from the new one.
            using (ArgentGSO_DATA.ArgentGSO_DataContext db1 = PelvatraGSO_COPIA.GetDbContext())
            {
                original_connection_string = PelvatraGSO_COPIA.GetConnectionString();

                // The copy starts with every current setting, so fields not overwritten below,
                // such as SqlType and LogonOption, keep their current values. The assignments
                // change only the copy, not GlobalVariables.g_SQLDbCfgInfo.
                SQLDbCfgInfo sqlDbCfgInfo = new SQLDbCfgInfo();
                sqlDbCfgInfo.Clone(GlobalVariables.g_SQLDbCfgInfo);

#region ---- Construct new SQL connection string ----

                sqlDbCfgInfo.SqlServer = GlobalVariables.g_new_sql_server;
                sqlDbCfgInfo.SqlDatabase = GlobalVariables.g_new_sql_database;
                sqlDbCfgInfo.SqlLogon = GlobalVariables.g_account;
                sqlDbCfgInfo.SqlPassword = GlobalVariables.g_password;
                // 2.2.2603.05
                sqlDbCfgInfo.TrustServerCertificate = GlobalVariables.g_TrustServerCertificate;
                sqlDbCfgInfo.Encrypt = GlobalVariables.g_Encrypt;

                string encrypted_new_sql_password;
                // The password is encrypted only when both logon and password were supplied;
                // otherwise null is passed on. This one value is used both in the connection
                // string and in every config XML written in the loop below.
                if (string.IsNullOrEmpty(sqlDbCfgInfo.SqlLogon) ||
                    string.IsNullOrEmpty(sqlDbCfgInfo.SqlPassword))
                {
                    encrypted_new_sql_password = null;
                }
                else
                {
                    encrypted_new_sql_password = Utilities.EncryptOrDecryptPassword(sqlDbCfgInfo.SqlLogon, sqlDbCfgInfo.SqlPassword, false);
                }

                new_connection_string = Utilities.MakeConnectionString(SQLType.SQLServer,
                                                                       sqlDbCfgInfo.SqlServer, sqlDbCfgInfo.SqlDatabase,
                                                                       sqlDbCfgInfo.LogonOption, sqlDbCfgInfo.SqlLogon, encrypted_new_sql_password,
                                                                       sqlDbCfgInfo.TrustServerCertificate, sqlDbCfgInfo.Encrypt);              // 2.2.2603.05
                #endregion

                try
                {
                    string sqlCollationName;
                    // This is the first real connection to the target. Any failure, including a
                    // bad server name, propagates unchanged, and the collation is logged only on
                    // success.
                    Utilities.TestSQLCollation(new_connection_string, out sqlCollationName);
                    log.Info(Utilities.PairValues("SQL Collation", sqlCollationName));
                }
                catch (Exception ex)
                {
                    throw ex;
                }

                // Quick test for data
                try
                {
                    using (SqlConnection sqlConn = new SqlConnection(new_connection_string))
                    {
                        sqlConn.Open();

                        // All three tables must exist, matched without regard to case against the
                        // table_name column of the "Tables" schema collection. The first missing
                        // one aborts with a message saying the database should be restored from a
                        // backup.
                        String[] tables_exist = new String[] { "VALNEVO_OMEGA_LICENSE__DO_NOT_TOUCH", "VALNEVO_OMEGA_LICENSE_PRODUCT__DO_NOT_TOUCH", "VALNEVO_OMEGA_ENGINE" }; ;
                        var arr_table = sqlConn.GetSchema("Tables");
                        foreach (var s in tables_exist)
                        {
                            bool bTableFound = false;
                            foreach (DataRow r in arr_table.Rows)
                            {
                                if (string.Compare((string)r["table_name"], s, true) == 0)
                                {
                                    bTableFound = true;
                                    break;
                                }
                            }
                            if (!bTableFound)
                            {
                                throw new MyUserException("Selected SQL Database does not contain Pelvatra Omega tables.\r\nNew Database should be restored from backup of current database.");
                            }
                        }

                        // The license table must have at least one row. COUNT(*) returns an int,
                        // so the cast is exact, and an empty restored schema is rejected here.
                        using (SqlCommand sqlcmd = new SqlCommand("SELECT COUNT(*) FROM VALNEVO_OMEGA_LICENSE__DO_NOT_TOUCH", sqlConn))
                        {
                            if ((int)sqlcmd.ExecuteScalar() <= 0)
                            {
                                throw new MyUserException("Selected SQL Database does not contain Pelvatra Omega data.\r\nNew Database should be restored from backup of current database.");
                            }
                        }
                    }
                }
                catch (MyUserException ex)
                {
                    throw ex;
                }
                catch (Exception)
                {
                    throw new MyUserException("Cannot connect to SQL Server Database {0} ({1})", sqlDbCfgInfo.SqlDatabase, sqlDbCfgInfo.SqlServer);
                }

                // ToList fetches the rows once, so the same generator set drives the stop, the
                // per-generator rewrite and the restart.
                list_generators = db1.omegamotors.ToList();

                // 2.2.2505.15 Stop generators first, to make sure they are release control of the db
                StartStopGenerators(list_generators, false);

                // Each generator is updated remotely: its main config XML and registry hive
                // always, and on a primary engine also the two extra component configs and hives.
                foreach (ArgentGSO_DATA.Models.OmegaMotorTable generator in list_generators)
                {
                    // NETBIOS is preferred over name when present. The chosen name is used both
                    // for the UNC config path and for the remote registry update.
                    string generator_name = string.IsNullOrEmpty(generator.NETBIOS) ? generator.name : generator.NETBIOS;
                    string remote_config_file_path = Utilities.GetUNCPath(generator_name, generator.home_path, true);
                    // The config read from the UNC path is rewritten with the new server,
                    // database, logon, encrypted password and TLS flags. The SqlType is converted
                    // through its int value, with SQLServer as the fallback.
                    SQLConfigInfo.SaveConfigXml(SQLConfigInfo.GetConfigXml(remote_config_file_path),
                                                ((int)sqlDbCfgInfo.SqlType).Int2Enum<SQLType>(SQLType.SQLServer), 
                                                sqlDbCfgInfo.SqlServer, sqlDbCfgInfo.SqlDatabase, 
                                                sqlDbCfgInfo.LogonOption, sqlDbCfgInfo.SqlLogon, encrypted_new_sql_password, 
                                                sqlDbCfgInfo.TrustServerCertificate, sqlDbCfgInfo.Encrypt);           // 2.2.2603.05;

                    // The hive name depends on the local engine type, not on each generator's row.
                    // A secondary engine writes "@DAUGHTER"-suffixed keys for every generator in
                    // its list.
                    string key_pathname = "PELVATRA_OMEGA";
                    if (GlobalVariables.g_eEngineType == TellaVo.EngineType.SECONDARY_GENERATOR)
                    {
                        key_pathname += "@DAUGHTER";
                    }
                    UpdateSQLRegHive(generator_name, key_pathname, sqlDbCfgInfo);

                    // This path is built for every generator but read only in the primary branch
                    // below.
                    remote_config_file_path = Utilities.GetUNCPath(generator_name, generator.aam_home_path, true);

                    // Primary
                    if ( GlobalVariables.g_eEngineType == TellaVo.EngineType.PRIMARY_GENERATOR )
                    {
                        SQLConfigInfo.SaveConfigXml(SQLConfigInfo.GetConfigXml(remote_config_file_path),
                                                    ((int)sqlDbCfgInfo.SqlType).Int2Enum<SQLType>(SQLType.SQLServer),
                                                    sqlDbCfgInfo.SqlServer, sqlDbCfgInfo.SqlDatabase,
                                                    sqlDbCfgInfo.LogonOption, sqlDbCfgInfo.SqlLogon, encrypted_new_sql_password, 
                                                    sqlDbCfgInfo.TrustServerCertificate, sqlDbCfgInfo.Encrypt);           // 2.2.2603.05
                        // The alert component's registry hive receives the same new settings as
                        // its config XML above.
                        UpdateSQLRegHive(generator_name, "PELVATRA_ALERT_MECHANISM", sqlDbCfgInfo);

                        remote_config_file_path = Utilities.GetUNCPath(generator_name, generator.aof_home_path, true);
                        SQLConfigInfo.SaveConfigXml(SQLConfigInfo.GetConfigXml(remote_config_file_path),
                                                    ((int)sqlDbCfgInfo.SqlType).Int2Enum<SQLType>(SQLType.SQLServer),
                                                    sqlDbCfgInfo.SqlServer, sqlDbCfgInfo.SqlDatabase,
                                                    sqlDbCfgInfo.LogonOption, sqlDbCfgInfo.SqlLogon, encrypted_new_sql_password, 
                                                    sqlDbCfgInfo.TrustServerCertificate, sqlDbCfgInfo.Encrypt);           // 2.2.2603.05
                        // The forecaster's config and hive are the last updates for a primary
                        // generator before the success log line.
                        UpdateSQLRegHive(generator_name, "PELVATRA_OMEGA_FORECASTER", sqlDbCfgInfo);

                        log.InfoFormat("UPDATED Primary Generator: {0}", generator.name);
                    }
                    else
                    {
                        log.InfoFormat("UPDATED Secondary Generator: {0}", generator.name);
                    }
                }

                // The generators are restarted only after every generator's config and registry
                // have been rewritten. An exception inside the loop skips this restart and leaves
                // the using block.
                StartStopGenerators(list_generators, true);
            }

            // The format places argument {4}, "Primary" or "Secondary", first in the text. The old
            // connection string is masked with false and the new one with true.
            message = string.Format("SQL Connection String Changed for {4} Generators\r\nOld Value: {0}\r\nNew Value: {1}\r\nOperated By: {2}\r\nOperated At: {3}",
                                    Utilities.MaskConnectionString(original_connection_string, false),
                                    Utilities.MaskConnectionString(new_connection_string, true),
                                    Environment.UserDomainName + "\\" + Environment.UserName,
                                    Environment.MachineName,
                                    GlobalVariables.g_eEngineType == TellaVo.EngineType.SECONDARY_GENERATOR ? "Secondary" : "Primary");

            // The Primary Generator writes the event directly into the new database
            if (GlobalVariables.g_eEngineType == TellaVo.EngineType.PRIMARY_GENERATOR)
            {
                using (var sql_conn = new SqlConnection(new_connection_string))
                {
                    sql_conn.Open();
                    // Only the table name is formatted into the SQL text, and it is a constant.
                    // Every value goes through a parameter.
                    using (var cmd = new SqlCommand(String.Format("INSERT INTO {0} ([UUID], [PRODUCT], [USER], [WORKSTATION], [SEVERITY], [SOURCE], [ENTITY], [EVENT_TIME_UTC], [MESSAGE]) VALUES (@UUID, @PRODUCT, @USER, @WORKSTATION, @SEVERITY, @SOURCE, @ENTITY, @EVENT_TIME_UTC, @MESSAGE)", "VALNEVO_OMEGA_USER_EVENT"), sql_conn))
                    {
                        cmd.Parameters.Add(new SqlParameter("@UUID", Guid.NewGuid()));
                        cmd.Parameters.Add(new SqlParameter("@PRODUCT", "Pelvatra Omega"));
                        cmd.Parameters.Add(new SqlParameter("@USER", Environment.UserDomainName + "\\" + Environment.UserName));
                        cmd.Parameters.Add(new SqlParameter("@WORKSTATION", Environment.MachineName));
                        // The severity is passed as the SeverityType enum value itself and
                        // converted by SqlParameter's type inference.
                        cmd.Parameters.Add(new SqlParameter("@SEVERITY", SeverityType.MEDIUM));
                        cmd.Parameters.Add(new SqlParameter("@SOURCE", "TorlaTix"));
                        cmd.Parameters.Add(new SqlParameter("@ENTITY", "SQL Database"));
                        // The event time is taken in UTC to match the EVENT_TIME_UTC column.
                        cmd.Parameters.Add(new SqlParameter("@EVENT_TIME_UTC", DateTime.UtcNow));
                        cmd.Parameters.Add(new SqlParameter("@MESSAGE", message));
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            else
            {
                // A secondary engine records the same message through LogUserEvent instead of
                // writing straight into the new database.
                LogUserEvent("Pelvatra Omega", Environment.UserDomainName + "\\" + Environment.UserName, Environment.MachineName, SeverityType.MEDIUM, "TorlaTix", "SQL Database", message);
            }
        }

        private static void MoveInstallPath()
        {
            if (string.IsNullOrEmpty(GlobalVariables.g_value))
            {
                throw new MyUserException("Missing argument: /path");
            }

            // A missing target root is created before anything is stopped. The per-component
            // subfolders are created later by CopyDirectory.
            if (!Directory.Exists(GlobalVariables.g_value))
            {
                Directory.CreateDirectory(GlobalVariables.g_value);
            }

            string dummy_desc, real_service_name;
            // dummy_desc is the identifier passed to every ServiceInstaller call;
            // real_service_name is used only in log lines.
            GetLocalServiceNameString(out dummy_desc, out real_service_name);

            log.InfoFormat("Stopping Windows service '{0}'...", real_service_name);
            // After the stop request there is a fixed ten-second wait before any files are copied.
            ServiceInstaller.StopService(Environment.MachineName, dummy_desc, true);
            Thread.Sleep(10000);
            log.Info("Stopped");

            // From here on, any exception falls into the catch below, which restarts the service
            // before rethrowing.
            try
            {
                // Loop current root installation path
                List<string> list_installation_path = new List<string>();

                string new_install_path;
            
                // The suffix is empty when EngineName equals this machine's name. With EngineName
                // "GEN2" on machine "HOST1", every destination folder name gains "@GEN2".
                string logon_account = (string.Compare(GlobalVariables.EngineName, Environment.MachineName, true) == 0) ? string.Empty : "@" + GlobalVariables.EngineName;

                string AAM_home_path = null;
                string AOF_home_path = null;

                // On a primary engine, both extra components' home paths are resolved and their
                // destinations checked before any copying. A lookup failure or a non-empty folder
                // aborts with nothing copied.
                if (GlobalVariables.g_eEngineType == TellaVo.EngineType.PRIMARY_GENERATOR)
                {
                    if (!Utilities.GetHomePathByReg("Software\\Pelvatra\\PELVATRA_ALERT_MECHANISM", GlobalVariables.EngineName, out AAM_home_path))
                    {
                        throw new MyUserException("Cannot determine Pelvatra Alert Mechanism Home Path");
                    }
                    new_install_path = Path.Combine(GlobalVariables.g_value, "PelvatraAlertMechanism" + logon_account);
                    if (Directory.Exists(new_install_path))
                    {
                        // The destination may be missing or empty. Any file or subfolder in it
                        // rejects the move, so existing content is never overwritten.
                        if (Directory.GetFiles(new_install_path).Length != 0 || Directory.GetDirectories(new_install_path).Length != 0)
                        {
                            throw new MyUserException("Destination path is NOT empty ({0})", new_install_path);
                        }
                    }

                    if (!Utilities.GetHomePathByReg("Software\\Pelvatra\\PELVATRA_OMEGA_FORECASTER", GlobalVariables.EngineName, out AOF_home_path))
                    {
                        throw new MyUserException("Cannot determine Pelvatra Forecaster Home Path");
                    }
                    new_install_path = Path.Combine(GlobalVariables.g_value, "PelvatraForecaster" + logon_account);
                    if (Directory.Exists(new_install_path))
                    {
                        if (Directory.GetFiles(new_install_path).Length != 0 || Directory.GetDirectories(new_install_path).Length != 0)
                        {
                            throw new MyUserException("Destination path is NOT empty ({0})", new_install_path);
                        }
                    }
                }

                string Omega_home_path;
                string Omega_hive_subkey = "Software\\Pelvatra\\PELVATRA_OMEGA";
                // The main component is handled for both engine types; only its registry subkey
                // differs by engine type.
                if (GlobalVariables.g_eEngineType == TellaVo.EngineType.SECONDARY_GENERATOR)
                {
                    Omega_hive_subkey += "@DAUGHTER";
                }
                if (!Utilities.GetHomePathByReg(Omega_hive_subkey, GlobalVariables.EngineName, out Omega_home_path))
                {
                    throw new MyUserException("Cannot determine Pelvatra Omega Home Path");
                }
                new_install_path = Path.Combine(GlobalVariables.g_value, "PelvatraOmega" + logon_account);
                if (Directory.Exists(new_install_path))
                {
                    if (Directory.GetFiles(new_install_path).Length != 0 || Directory.GetDirectories(new_install_path).Length != 0)
                    {
                        throw new MyUserException("Destination path is NOT empty ({0})", new_install_path);
                    }
                }

                string reg_key_path;

                // Each component is handled in the same order: copy files, delete and re-create
                // its share on the new folder, update the home path in the registry, then update
                // the generator's database row.
                if (GlobalVariables.g_eEngineType == TellaVo.EngineType.PRIMARY_GENERATOR)
                {
                    log.Info("Copying Pelvatra Alert Mechanism Files...");
                    new_install_path = Path.Combine(GlobalVariables.g_value, "PelvatraAlertMechanism" + logon_account);
                    Utilities.CopyDirectory(AAM_home_path, new_install_path, overwrite: true);
                    // delete share and then create share on new path
                    Utilities.DeleteShareFolder(GlobalVariables.AAMShare);
                    Utilities.PrepareShareFolder(new_install_path, GlobalVariables.AAMShare, "Pelvatra Alert Mechanism share", new string[] { string.Empty }, new string[] { "Administrators" });
                    UpdateHomePathRegHive("PELVATRA_ALERT_MECHANISM", new_install_path);
                    using (ArgentGSO_DATA.ArgentGSO_DataContext db1 = PelvatraGSO_COPIA.GetDbContext())
                    {
                        // The row is matched by exact name against EngineName. If no row matches,
                        // the database is left unchanged and no error is raised.
                        ArgentGSO_DATA.Models.OmegaMotorTable generator_to_configure = db1.omegamotors.Where(m => m.name == GlobalVariables.EngineName).FirstOrDefault();
                        if (generator_to_configure != null)
                        {
                            generator_to_configure.aam_home_path = new_install_path;
                            db1.SaveChanges();
                        }
                    }
                    // The old folder is kept on disk and only recorded, so it can be listed in the
                    // final console message.
                    list_installation_path.Add(AAM_home_path);

                    if (!Utilities.GetHomePathByReg("Software\\Pelvatra\\PELVATRA_OMEGA_FORECASTER", GlobalVariables.EngineName, out AOF_home_path))
                    {
                        throw new MyUserException("Cannot determine Pelvatra Forecaster Home Path");
                    }
                    log.Info("Copying Pelvatra Forecaster Files...");
                    new_install_path = Path.Combine(GlobalVariables.g_value, "PelvatraForecaster" + logon_account);
                    Utilities.CopyDirectory(AOF_home_path, new_install_path, overwrite: true);
                    // delete share and then create share on new path
                    Utilities.DeleteShareFolder(GlobalVariables.AOFShare);
                    Utilities.PrepareShareFolder(new_install_path, GlobalVariables.AOFShare, "Pelvatra Forecaster share", new string[] { string.Empty }, new string[] { "Administrators" });
                    UpdateHomePathRegHive("PELVATRA_OMEGA_FORECASTER", new_install_path);
                    using (ArgentGSO_DATA.ArgentGSO_DataContext db1 = PelvatraGSO_COPIA.GetDbContext())
                    {
                        ArgentGSO_DATA.Models.OmegaMotorTable generator_to_configure = db1.omegamotors.Where(m => m.name == GlobalVariables.EngineName).FirstOrDefault();
                        if (generator_to_configure != null)
                        {
                            generator_to_configure.aof_home_path = new_install_path;
                            db1.SaveChanges();
                        }
                    }
                    list_installation_path.Add(AOF_home_path);
                }

                log.Info("Copying Pelvatra Omega Files...");
                // 2.2.2603.05
                new_install_path = Path.Combine(GlobalVariables.g_value, "PelvatraOmega" + logon_account);
                // The main folder is copied last. new_install_path keeps this destination, which
                // the service binary path below depends on.
                Utilities.CopyDirectory(Omega_home_path, new_install_path, overwrite: true);
                // 2.2.2603.05
                // delete share and then create share on new path
                Utilities.DeleteShareFolder(GlobalVariables.OmegaShare);
                Utilities.PrepareShareFolder(new_install_path, GlobalVariables.OmegaShare, "Pelvatra Omega share", new string[] { string.Empty }, new string[] { "Administrators" });

                reg_key_path = "PELVATRA_OMEGA";
                if (GlobalVariables.g_eEngineType == TellaVo.EngineType.SECONDARY_GENERATOR)
                {
                    reg_key_path += "@DAUGHTER";
                }
                // The hive name gains "@DAUGHTER" on a secondary engine, as when the home path was
                // read above.
                UpdateHomePathRegHive(reg_key_path, new_install_path);
                using (ArgentGSO_DATA.ArgentGSO_DataContext db1 = PelvatraGSO_COPIA.GetDbContext())
                {
                    ArgentGSO_DATA.Models.OmegaMotorTable generator_to_configure = db1.omegamotors.Where(m => m.name == GlobalVariables.EngineName).FirstOrDefault();
                    if (generator_to_configure != null)
                    {
                        generator_to_configure.home_path = new_install_path;
                        db1.SaveChanges();
                    }
                }
                list_installation_path.Add(Omega_home_path);

                log.InfoFormat("Configuring Service binary path: {0}", Path.Combine(new_install_path, "PelmeRo.exe"));
                // The service executable is repointed to the copied folder before the restart, so
                // the service runs from the new location.
                ServiceInstaller.SetServicePath(Environment.MachineName, dummy_desc, Path.Combine(new_install_path, "PelmeRo.exe"));
                log.Info("Configured");

                log.InfoFormat("Starting Windows service '{0}'...", real_service_name);
                // This is the normal restart after a successful move; the catch block issues the
                // same call on failure.
                ServiceInstaller.StartService(Environment.MachineName, dummy_desc, true, 30);
                log.Info("Started");

                // Placeholders {0} to {4} take, in order, the trimmed old root, the new root, the
                // engine name, the operator and the workstation.
                LogUserEvent("Pelvatra Omega", Environment.UserDomainName + "\\" + Environment.UserName, Environment.MachineName,
                             SeverityType.MEDIUM, "TorlaTix", "Installation Path",
                             "Installation Path Changed for Local Generator '{2}'\r\nOld Value: {0}\r\nNew Value: {1}\r\nOperated By: {3}\r\nOperated At: {4}",
                             // Substring removes "PelvatraOmega"/+ Generator. Then remove path separator
                             Omega_home_path.Substring(0, Omega_home_path.Length - ("PelvatraOmega" + logon_account).Length - 1),
                             GlobalVariables.g_value, GlobalVariables.EngineName,
                             Environment.UserDomainName + "\\" + Environment.UserName, Environment.MachineName);


                // A primary engine records three old paths and a secondary one records one.
                // First() is always safe here because the main path is added on every path that
                // reaches this point.
                if (list_installation_path.Count > 1)
                {
                    Console.WriteLine("*** Old Installation Paths are NOT deleted for safety purpose.\r\nThey can be removed after you have confirmed everything is working properly.");
                    for (int i = 0; i < list_installation_path.Count; ++i)
                    {
                        Console.WriteLine("{0}. {1}", i + 1, list_installation_path[i]);
                    }
                }
                else
                {
                    Console.WriteLine("*** Old Installation Path is NOT deleted for safety purpose.\r\nIt can be removed after you have confirmed everything is working properly.\r\nOld Installation Path: {0}", list_installation_path.First());
                }
                Console.WriteLine();
            }
            catch
            {
                // The service was stopped before the try block, so it is started again here
                // whatever failed. The bare throw then passes the original exception on unchanged.
                log.InfoFormat("Starting Windows service '{0}'...", real_service_name);
                ServiceInstaller.StartService(Environment.MachineName, dummy_desc, true, 30);
                log.Info("Started");
                throw;
            }
        }
    }
}
