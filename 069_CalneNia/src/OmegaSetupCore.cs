/*
 * Installs or upgrades the alert mechanism product on this machine and, for standalone setups,
 * pushes the same files to the other registered pooled generators. InstallAAM is the entry point:
 * it builds the common file list, prepares the install folder, takes either the upgrade path or
 * the fresh-install path, copies files, writes app settings, prepares the database and registry,
 * then installs or starts the Windows service. UpgradeAAM handles one remote motor by stopping its
 * service, copying files to its share and starting it again, with RestartStoppedService as its
 * recovery step. InitializeAAMCOPIA connects the data layers and must run after the SQL settings
 * in GlobalVariables are in place. All state is shared through the static GlobalVariables.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using log4net;
using AAMCommon;
using DrareVel;
using RalriTor;
using GarroLia;
using JalroRio;
using QuaroVia;
using CAL_DAL;
using AOF_DAL;
using ZalriLix;
using ArgentGSO_DATA;
using AAM_DAL;
using AAM_DATA;
using AAM_DATA.Models;
using DalbeLio;
using Utilities = DrareVel.Utilities;
using TalbeVo;
using NorriTix;
using TorraBex;
using TellaVo;

namespace CalneNia
{
    public static partial class OmegaSetupCore
    {
        /// <summary>
        /// Returns the share name for a fresh install: the fixed product name when no engine alias
        /// is set, otherwise a name that Utilities.GetMotorShare builds from the alias and the
        /// local machine name. Only the share preparation in InstallAAM calls it.
        /// </summary>
        static string GetAAMShare()
        {
            // 2020-07-24: #CENTRAL GSO#
            string ret = null;
            if (string.IsNullOrEmpty(GlobalVariables.g_EngineAlias))
            {
                ret = "PelvatraAlertMechanism";
            }
            else
            {
                ret = DrareVel.Utilities.GetMotorShare(GlobalVariables.g_EngineAlias, Environment.MachineName, "PelvatraAlertMechanism");
            }
            return ret;
        }

        // Starts again a service that an upgrade stopped before it failed
        static void RestartStoppedService(string machine, string stoppedServiceName)
        {
            if (stoppedServiceName == null)
                return;
            try
            {
                ServiceInstaller.StartService(machine, stoppedServiceName, true);
            }
            catch (Exception ex)
            {
                log.ErrorFormat("Could not start service {0} at machine '{1}' ({2})", stoppedServiceName, machine, ex.ExceptionToString());
            }
        }

        /// <summary>
        /// Upgrades one remote motor and reports failure by returning false rather than throwing.
        /// The loop in InstallAAM goes on to the next motor whatever this returns, so each failure
        /// is reported here through the progress, message and log callbacks.
        /// </summary>
        static bool UpgradeAAM(string motorName, string machine, string home_path, string share, List<string> commonFiles)
        {
            // Stays null until the stop below has succeeded, so the catch block restarts only a
            // service that this call itself stopped.
            string stoppedServiceName = null;
            try
            {
                string serviceMotorName = motorName;
                // With no machine given, the motor name doubles as the machine and the default
                // service name is used. Example: motorName "GEN2" and machine "" give machine
                // "GEN2" and GetAAMServiceName("").
                if (string.IsNullOrEmpty(machine))
                {
                    machine = motorName;
                    serviceMotorName = string.Empty;
                }
                else
                {
                    // Case-insensitive match: a motor named like its own machine also maps to the
                    // default, unnamed service.
                    if (string.Compare(machine, motorName, true) == 0)
                    {
                        serviceMotorName = string.Empty;
                    }
                }
                string serviceName = GlobalVariables.GetAAMServiceName(serviceMotorName);
                string serviceDisplayName = GlobalVariables.GetAAMServiceDisplayName(serviceMotorName);
                // Only the standalone type runs a per-motor Windows service that must be stopped
                // before its files are replaced.
                if (GlobalVariables.g_eAAMServiceType == AAMServiceType.STANDALONE)
                {
                    if (GlobalVariables.g_fnShowProgress != null) GlobalVariables.g_fnShowProgress(1, string.Format("Stopping Windows service '{0}' at {1}", serviceDisplayName, machine));
                    log.InfoFormat("Stopping {0} service at machine {1}...", serviceDisplayName, machine);
                    try
                    {
                        // stop windows service
                        ServiceInstaller.StopService(machine, serviceName, true);    //2014-05-01
                        // Files are copied only after this fixed pause has passed following the
                        // stop.
                        System.Threading.Thread.Sleep(CalneNia.Constants.PauseAfterServiceStopped);
                    }
                    catch (Exception ex)
                    {
                        log.ErrorFormat("Could not stop service {0} at machine '{1}' ({2})", serviceName, machine, ex.ExceptionToString());
                        GlobalVariables.g_fnDisplayMessage("Could not stop service {0} at machine '{1}'", serviceName, machine);
                        // Returns without a restart attempt, since stoppedServiceName is still
                        // null and the service was not stopped by this call.
                        return false;
                    }
                    if (GlobalVariables.g_fnShowProgress != null) GlobalVariables.g_fnShowProgress(10, string.Format("Stopped Windows service '{0}'", serviceDisplayName));
                    log.InfoFormat("Successfully stopped {0} at machine {1}", serviceDisplayName, machine);
                    // Recorded only now, after the stop is confirmed, so the catch block knows to
                    // start it again.
                    stoppedServiceName = serviceName;
                }

                // Uses the share path that GetRemoteEngineShare resolves for this motor. If that
                // is empty it falls back to the default UNC share, e.g. machine "SRV1" gives
                // "\\SRV1\PelvatraAlertMechanism\"; otherwise a trailing backslash is added so
                // later paths can be joined onto it.
                string sRemotePath = DrareVel.Utilities.GetRemoteEngineShare(motorName, machine, home_path, share, "PelvatraAlertMechanism");
                if (string.IsNullOrEmpty(sRemotePath))
                {
                    sRemotePath = string.Format("\\\\{0}\\{1}\\", machine, "PelvatraAlertMechanism");
                }
                else
                {
                    sRemotePath = sRemotePath + "\\";
                }
                //PelvatraAlertMechanism\bin\AAM.edmx
                RalriTor.MyDbModelStore.RemoveEdmx(sRemotePath);

                // File.Delete does nothing for a missing file; other errors, such as a missing
                // folder or denied access, are swallowed so the copy still runs.
                try
                {
                    string file = Path.Combine(sRemotePath, "package.patch");
                    File.Delete(file);
                }
                catch
                {
                }

                // Same product copy as the local install, but aimed at the remote share and using
                // the shared common file list built by InstallAAM.
                OmegaSetupHelper.CopyProductFiles("AAM", sRemotePath, commonFiles, GlobalVariables.g_AAMVersion);

                // Pelvatra Alert Mechanism
                // Delete dependency:
                // Microsoft.Identity.Client.dll requires System.IdentityModel.Tokens.Jwt.dll requires Microsoft.IdentityModel.Tokens.dll
                // Runs okay w/o these DLLs
                string file1 = Path.Combine(sRemotePath, "Microsoft.Identity.Client.dll");
                // Runs after CopyProductFiles, so the check sees the folder as it is after the
                // copy; a failed delete is ignored and does not fail the upgrade.
                if (File.Exists(file1))
                {
                    try
                    {
                        File.Delete(file1);
                    }
                    catch { }
                }
                // Same step InstallAAM runs on the local folder, here on the remote share.
                ExtractMSGraphEmailDll(sRemotePath);

                // If this start throws, the catch below calls RestartStoppedService, which makes
                // one more attempt and only logs if that fails too.
                if (GlobalVariables.g_eAAMServiceType == AAMCommon.AAMServiceType.STANDALONE)
                {
                    ServiceInstaller.StartService(machine, serviceName, true);  //2014-05-01
                    if (GlobalVariables.g_fnShowProgress != null) GlobalVariables.g_fnShowProgress(100, string.Format("Started Windows service '{0}' at {1}", serviceDisplayName, machine));
                }
                return true;

            }
            catch (Exception e)
            {
                // The error callback is optional; the restart attempt below runs whether or not it
                // is set.
                if (GlobalVariables.g_fnShowErrorMessage != null) GlobalVariables.g_fnShowErrorMessage("Could not install {0} service at machine {1}. Exception: {2}", "Pelvatra Alert Mechanism", machine, e.ExceptionToString());
                RestartStoppedService(machine, stoppedServiceName);
                return false;
            }
        }

        /// <summary>
        /// Each setting is taken from g_AAM_SQLDbCfgInfo when that object exists, otherwise from
        /// the general SQL globals. The same connection JSON is given to four data layers, but only
        /// the AAM layer's result decides success, and a false result throws ApplicationException.
        /// </summary>
        static void InitializeAAMCOPIA()
        {
            // Set before any of the data layers below is initialized.
            DbConfigurationUsingModelStore.bDisabled = true;    //2020-08-11: A temp fix for .Net Framework 4.0

            string serverName = GlobalVariables.g_AAM_SQLDbCfgInfo == null ? GlobalVariables.g_SqlServer : GlobalVariables.g_AAM_SQLDbCfgInfo.SqlServer;
            string database = GlobalVariables.g_AAM_SQLDbCfgInfo == null ? GlobalVariables.GetAAMDatabase() : GlobalVariables.g_AAM_SQLDbCfgInfo.SqlDatabase;
            string logon = GlobalVariables.g_AAM_SQLDbCfgInfo == null ? GlobalVariables.g_SqlLogon : GlobalVariables.g_AAM_SQLDbCfgInfo.SqlLogon;
            string password = GlobalVariables.g_AAM_SQLDbCfgInfo == null ? GlobalVariables.g_SqlPassword : GlobalVariables.g_AAM_SQLDbCfgInfo.SqlPassword;
            bool trustServerCertificate = GlobalVariables.g_AAM_SQLDbCfgInfo == null ? GlobalVariables.g_TrustServerCertificate : GlobalVariables.g_AAM_SQLDbCfgInfo.TrustServerCertificate;
            bool encrypt = GlobalVariables.g_AAM_SQLDbCfgInfo == null ? GlobalVariables.g_Encrypt : GlobalVariables.g_AAM_SQLDbCfgInfo.Encrypt;
            // Null when there is no per-product config or it has no LogonOption; otherwise the
            // enum's description text is passed to the JSON builder.
            string logOpt = GlobalVariables.g_AAM_SQLDbCfgInfo == null ? null : GlobalVariables.g_AAM_SQLDbCfgInfo.LogonOption.HasValue ? DrareVel.Utilities.GetEnumDescription<DrareVel.SQLMILogonOption>(GlobalVariables.g_AAM_SQLDbCfgInfo.LogonOption.Value) : null;

            // Logs GetAAMDatabase even when the per-product config supplies a different database
            // name for the connection.
            log.InfoFormat("Pelvatra Alert Mechanism Database: {0}", GlobalVariables.GetAAMDatabase());
            bool bRet;
            // The default label shares the SQL Server case, so any SQL type not listed here
            // connects as SQL Server.
            switch (GlobalVariables.g_SqlType)
            {
                case MySQLType.SQLServer:
                default:
                    {
                        var strJSON = AAM_COPIA.GetSqlServerJson(serverName, database, logOpt, logon, password, trustServerCertificate, encrypt);
                        bRet = AAM_COPIA.Initialize(AAM_DBType.SQLServer, strJSON, GlobalVariables.g_ConnectionStringExtra);
                        PelvatraAtlas_COPIA.Initialize(PelvatraAtlas_DBType.SQLServer, strJSON, GlobalVariables.g_ConnectionStringExtra);
                        CAL_COPIA.Initialize(CAL_DBType.SQLServer, strJSON, GlobalVariables.g_ConnectionStringExtra);
                        ZalriLix.PelvatraGSO_COPIA.Initialize(PelvatraGSO_DBType.SQLServer, strJSON, GlobalVariables.g_ConnectionStringExtra);
                    }
                    break;
                // The file-based types need only the database value; for a fresh install
                // InstallAAM sets it to a file inside the install folder before calling this.
                case MySQLType.SQLServerCompact:
                    {
                        var strJSON = AAM_COPIA.GetSqlServerCompactJson(database);
                        bRet = AAM_COPIA.Initialize(AAM_DBType.SQLServerCompact, strJSON, GlobalVariables.g_ConnectionStringExtra);
                        PelvatraAtlas_COPIA.Initialize(PelvatraAtlas_DBType.SQLServerCompact, strJSON, GlobalVariables.g_ConnectionStringExtra);
                        CAL_COPIA.Initialize(CAL_DBType.SQLServerCompact, strJSON, GlobalVariables.g_ConnectionStringExtra);
                        ZalriLix.PelvatraGSO_COPIA.Initialize(PelvatraGSO_DBType.SQLServerCompact, strJSON, GlobalVariables.g_ConnectionStringExtra);
                    }
                    break;
                case MySQLType.SQLite:
                    {
                        var strJSON = AAM_COPIA.GetSqliteJson(database);
                        bRet = AAM_COPIA.Initialize(AAM_DBType.SQLite, strJSON, GlobalVariables.g_ConnectionStringExtra);
                        PelvatraAtlas_COPIA.Initialize(PelvatraAtlas_DBType.SQLite, strJSON, GlobalVariables.g_ConnectionStringExtra);
                        CAL_COPIA.Initialize(CAL_DBType.SQLite, strJSON, GlobalVariables.g_ConnectionStringExtra);
                        ZalriLix.PelvatraGSO_COPIA.Initialize(PelvatraGSO_DBType.SQLite, strJSON, GlobalVariables.g_ConnectionStringExtra);
                    }
                    break;
            }
            // Only the AAM layer's result is checked; the other three Initialize calls do not
            // affect bRet.
            if (bRet == false)
            {
                throw new ApplicationException("Failed to connect to SQL backend of Pelvatra Alert Mechanism");
            }
        }

        /// <summary>
        /// Changes the given list in place and only for SQLite. msvcr100.dll is added only when the
        /// list does not already hold it (compared case-insensitively) and the Windows System
        /// folder does not have it; e.g. a list with "MSVCR100.DLL" is left unchanged.
        /// </summary>
        public static void UpdateSqliteCommonFiles(List<string> commonFiles)
        {
            if (GlobalVariables.g_SqlType == MySQLType.SQLite)
            {
                if (commonFiles.Any(m => string.Compare(m, "msvcr100.dll", true) == 0) == false)
                {
                    if (!File.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "msvcr100.dll")))
                    {
                        commonFiles.Add("msvcr100.dll");
                    }
                    else
                    {
                        log.Info("*** Found msvcr100.dll in Windows System directory");
                    }
                }
            }
        }

        /// <summary>
        /// Any failure inside, including the ApplicationExceptions thrown below, is wrapped into
        /// one MyUserException carrying the inner exception text, so callers handle a single
        /// exception type.
        /// </summary>
        public static void InstallAAM()
        {
            try
            {   // installation of all generators, i.e. regular motor, standalone service, executable installation
                string inputPath = GlobalVariables.InputPath;
                // The same list goes to every CopyProductFiles call, for remote motors and for the
                // local folder, so these additions apply to both.
                var commonFiles = OmegaSetupHelper.GetCommonFiles(inputPath, "AAM");
                UpdateSqliteCommonFiles(commonFiles);   //2022-07-09
                if (GlobalVariables.g_bLiteLicense)
                {
                    commonFiles.Add("SLA_Lite.txt");
                }
                else { commonFiles.Add("SLA.txt"); }

                // The trailing backslash matters for RemoveEdmx and CreateDirectory; the later
                // file paths are joined with Path.Combine.
                string sInstallationFolder = GlobalVariables.g_AAMInstallPath + @"\";
                if (!Directory.Exists(sInstallationFolder))
                {   // create installation directory if necessary
                    try
                    {
                        Directory.CreateDirectory(sInstallationFolder);
                        log.InfoFormat("Successfully created directory: {0}", sInstallationFolder);

                        if (GlobalVariables.g_fnShowProgress != null) GlobalVariables.g_fnShowProgress(20, string.Format("Created directory '{0}'", sInstallationFolder));
                    }
                    catch (Exception e)
                    {
                        // Rethrown with the directory name; the outer catch wraps it again into
                        // MyUserException.
                        throw new ApplicationException(string.Format("Failed to create directory {0} ({1})", sInstallationFolder, e.ExceptionToString()));
                    }
                }

                //PelvatraAlertMechanism\bin\AAM.edmx
                RalriTor.MyDbModelStore.RemoveEdmx(sInstallationFolder);

                // Upgrade path: an existing installation is stopped and, for standalone, the
                // remote motors are upgraded before the local files are replaced.
                if (GlobalVariables.g_bAAMInstalled == true)
                {   // existing installation detected
                    // Normal and standalone installs keep a SQL backend, so its settings are read
                    // from the registry key and install path before any database access.
                    if (GlobalVariables.g_eAAMServiceType == AAMCommon.AAMServiceType.NORMAL || GlobalVariables.g_eAAMServiceType == AAMCommon.AAMServiceType.STANDALONE)
                    {
                        // load sql db settings
                        if (NorriTix.OmegaSetupHelper.GetSqlSettings("Software\\Pelvatra\\PELVATRA_ALERT_MECHANISM", GlobalVariables.g_AAMInstallPath) == false)
                        {
                            throw new ApplicationException("Failed to determine SQL backend");
                        }

                        // Must follow GetSqlSettings, since it reads the SQL globals that call
                        // fills; the motor table read below depends on it.
                        InitializeAAMCOPIA();
                        // Only a full upgrade of a standalone setup pushes files to the other
                        // motors; a single upgrade touches this machine only.
                        if (GlobalVariables.g_bSingleUpgrade == false && GlobalVariables.g_eAAMServiceType == AAMServiceType.STANDALONE)
                        {
                            // upgrade existing motors (upgrade file share)
                            if (GlobalVariables.g_fnShowProgress != null) GlobalVariables.g_fnShowProgress(1, "Querying {0} installed Pooled Generators...", "Pelvatra Alert Mechanism");
                            try
                            {
                                // The motor list comes from the GSO data layer that
                                // InitializeAAMCOPIA just connected.
                                using (ArgentGSO_DataContext dataContext = ZalriLix.PelvatraGSO_COPIA.GetDbContext(null))
                                {
                                    foreach (ArgentGSO_DATA.Models.OmegaMotorTable motor in dataContext.omegamotors)
                                    {
                                        // The local engine is skipped here because the steps after
                                        // this loop upgrade it. A motor already at ProductVersion
                                        // is also skipped unless g_forceUpgradeAllEngine is set.
                                        if (string.Compare(motor.name, GlobalVariables.EngineName, true) == 0)
                                            continue;
                                        if (GlobalVariables.g_forceUpgradeAllEngine == false && motor.version == GlobalVariables.ProductVersion)
                                            continue;
                                        // Per-motor failures are handled inside UpgradeAAM; only
                                        // errors from reading or enumerating the table reach the
                                        // catch below and stop the whole install.
                                        UpgradeAAM(motor.name, motor.NETBIOS, motor.aam_home_path, motor.aam_share, commonFiles);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                throw new ApplicationException(
                                    string.Format("Could not read engine database. Error: {0}", ex.ExceptionToString()));
                            }
                        }

                        // The local service is stopped only after every remote motor has been
                        // handled, so it keeps running during the remote copies.
                        if (GlobalVariables.g_eAAMServiceType == AAMCommon.AAMServiceType.STANDALONE)
                        {
                            if (GlobalVariables.g_fnShowProgress != null) GlobalVariables.g_fnShowProgress(5, string.Format("Stopping Windows service '{0}'", GlobalVariables.AAMServiceDisplayName));
                            log.InfoFormat("Stopping {0} at machine {1}...", GlobalVariables.AAMServiceDisplayName, Environment.MachineName);
                            ServiceInstaller.StopService(Environment.MachineName, GlobalVariables.AAMServiceName, true);    //2014-05-01   // stop windows service
                            // Same pause as in UpgradeAAM, so the local copy runs only after it
                            // has passed.
                            System.Threading.Thread.Sleep(CalneNia.Constants.PauseAfterServiceStopped);
                            if (GlobalVariables.g_fnShowProgress != null) GlobalVariables.g_fnShowProgress(10, string.Format("Stopped Windows service '{0}'", GlobalVariables.AAMServiceDisplayName));
                            log.InfoFormat("Successfully stopped {0} at machine {1}", GlobalVariables.AAMServiceDisplayName, Environment.MachineName);
                        }

                        if (GlobalVariables.g_eAAMServiceType == AAMCommon.AAMServiceType.NORMAL || GlobalVariables.g_eAAMServiceType == AAMCommon.AAMServiceType.STANDALONE)
                        {
                            if (GlobalVariables.g_bRequireSql == false)
                            {
                                InitializeAAMCOPIA();
                            }
                            // Removes the GOOGLE_API_KEY config row only when its value is exactly
                            // the empty string; a missing row or any other value is left alone.
                            using (AAM_DataContext dataContext = AAM_DAL.AAM_COPIA.GetDbContext(null))
                            {
                                var config = dataContext.configs.Where(m => m.key_name == "GOOGLE_API_KEY").FirstOrDefault();
                                if (config != null && config.key_value == "")
                                {
                                    dataContext.Entry<ConfigTable>(config).State = System.Data.Entity.EntityState.Deleted;
                                    dataContext.SaveChanges();
                                }
                            }
                        }
                    }
                    else if (GlobalVariables.g_eAAMServiceType == AAMCommon.AAMServiceType.MAIL_ENGINE || GlobalVariables.g_eAAMServiceType == AAMCommon.AAMServiceType.SMS_ENGINE)
                    {
                        // Mail and SMS engines have no SQL steps or remote motors here; the
                        // upgrade only stops their local service before the files are replaced.
                        if (GlobalVariables.g_fnShowProgress != null) GlobalVariables.g_fnShowProgress(5, string.Format("Stopping Windows service '{0}'", GlobalVariables.AAMServiceDisplayName));
                        log.InfoFormat("Stopping {0} at machine {1}...", GlobalVariables.AAMServiceDisplayName, Environment.MachineName);
                        ServiceInstaller.StopService(Environment.MachineName, GlobalVariables.AAMServiceName, true);    //2014-05-01   // stop windows service
                        System.Threading.Thread.Sleep(CalneNia.Constants.PauseAfterServiceStopped);
                        if (GlobalVariables.g_fnShowProgress != null) GlobalVariables.g_fnShowProgress(10, string.Format("Stopped Windows service '{0}'", GlobalVariables.AAMServiceDisplayName));
                        log.InfoFormat("Successfully stopped {0} at machine {1}", GlobalVariables.AAMServiceDisplayName, Environment.MachineName);
                    }
                }
                else
                {
                    // Fresh install: file-based databases live inside the install folder and are
                    // set up before the data layers connect.
                    if (GlobalVariables.g_bRequireSql)
                    {
                        if (GlobalVariables.g_SqlType == MySQLType.SQLite)
                        {
                            if (string.IsNullOrEmpty(GlobalVariables.g_AAMInstallPath))
                            {
                                throw new DrareVel.MyUserException("Internal Error: Empty - GlobalVariables.g_AAMInstallPath");
                            }
                            // Example: install path "C:\AAM" gives "C:\AAM\AAM.db". An existing
                            // file is deleted only when this is the first motor and a clean
                            // database was requested; otherwise it is reused.
                            GlobalVariables.g_AAM_Database = GlobalVariables.g_AAMInstallPath + "\\AAM.db";
                            if (GlobalVariables.g_bFirstMotor && File.Exists(GlobalVariables.g_AAM_Database) && GlobalVariables.g_bCleanDatabase)
                            {
                                try
                                {
                                    File.Delete(GlobalVariables.g_AAM_Database);
                                }
                                catch (Exception ex)
                                {
                                    throw new DrareVel.MyUserException("Failed to delete database: {0} ({1})", GlobalVariables.g_AAM_Database, ex.ExceptionSimpleToString());
                                }
                            }
                        }
                        else if (GlobalVariables.g_SqlType == MySQLType.SQLServerCompact)
                        {
                            // Same rule as for SQLite, with the ".sdf" file name.
                            if (string.IsNullOrEmpty(GlobalVariables.g_AAMInstallPath))
                            {
                                throw new DrareVel.MyUserException("Internal Error: Empty - GlobalVariables.g_AAMInstallPath");
                            }
                            GlobalVariables.g_AAM_Database = GlobalVariables.g_AAMInstallPath + "\\AAM.sdf";
                            if (GlobalVariables.g_bFirstMotor && File.Exists(GlobalVariables.g_AAM_Database) && GlobalVariables.g_bCleanDatabase)
                            {
                                try
                                {
                                    File.Delete(GlobalVariables.g_AAM_Database);
                                }
                                catch (Exception ex)
                                {
                                    throw new DrareVel.MyUserException("Failed to delete database: {0} ({1})", GlobalVariables.g_AAM_Database, ex.ExceptionSimpleToString());
                                }
                            }
                        }

                        // Runs after g_AAM_Database has been set for the file-based types above.
                        InitializeAAMCOPIA();
                    }
                    // 
                    // prepare installation directory share
                    // 
                    if (GlobalVariables.g_bAAMInstalled == false)
                    {
                        // GetDomainUsersShareACE fills the accounts and matching rights that
                        // become the share's access entries.
                        List<string> NTAccounts; List<string> NTRights;
                        GetDomainUsersShareACE(out NTAccounts, out NTRights);
                        // Shares the install folder under the name from GetAAMShare, so the alias,
                        // if set, decides the share name.
                        DrareVel.Utilities.PrepareShareFolder(GlobalVariables.g_AAMInstallPath, GetAAMShare(), "Pelvatra Alert Mechanism share", NTAccounts.ToArray(), NTRights.ToArray());
                    }
                }

                //PelvatraAlertMechanism\bin\AAM.edmx
                RalriTor.MyDbModelStore.RemoveEdmx(sInstallationFolder);

                try
                {
                    // Same cleanup as in UpgradeAAM, on the local folder; errors are swallowed so
                    // the copy still runs.
                    string file = Path.Combine(sInstallationFolder, "package.patch");
                    File.Delete(file);
                }
                catch
                {
                }

                // Runs on both the install and the upgrade path; on upgrade the service was
                // stopped above before this copy.
                OmegaSetupHelper.CopyProductFiles("AAM", sInstallationFolder, commonFiles, GlobalVariables.g_AAMVersion);

                // Pelvatra Alert Mechanism
                // Delete dependency:
                // Microsoft.Identity.Client.dll requires System.IdentityModel.Tokens.Jwt.dll requires Microsoft.IdentityModel.Tokens.dll
                // Runs okay w/o these DLLs
                string file1 = Path.Combine(sInstallationFolder, "Microsoft.Identity.Client.dll");
                // A failed delete is ignored here too, so the install goes on.
                if (File.Exists(file1))
                {
                    try
                    {
                        File.Delete(file1);
                    }
                    catch { }
                }
                // Runs after the Identity client DLL removal, in the same order as on remote
                // motors.
                ExtractMSGraphEmailDll(sInstallationFolder);

                // Only a fresh install writes app settings; an upgrade keeps the existing config
                // files untouched. The alias is written only when set, and an existing key is
                // overwritten rather than duplicated.
                if (GlobalVariables.g_bAAMInstalled == false)
                {   // fresh/clean install
                    // These three service types get the service executable's config file.
                    if (GlobalVariables.g_eAAMServiceType == AAMCommon.AAMServiceType.STANDALONE || GlobalVariables.g_eAAMServiceType == AAMCommon.AAMServiceType.MAIL_ENGINE || GlobalVariables.g_eAAMServiceType == AAMCommon.AAMServiceType.SMS_ENGINE)
                    {
                        System.Configuration.Configuration aamsvcConfig = GlobalVariables.GetAAMSvcConfiguration(GlobalVariables.g_AAMInstallPath);

                        if (string.IsNullOrEmpty(GlobalVariables.g_EngineAlias) == false)
                        {
                            var keyGenAlias = aamsvcConfig.AppSettings.Settings["alias"];
                            if (keyGenAlias == null)
                            {
                                aamsvcConfig.AppSettings.Settings.Add(new System.Configuration.KeyValueConfigurationElement("alias", GlobalVariables.g_EngineAlias));
                            }
                            else
                            {
                                keyGenAlias.Value = GlobalVariables.g_EngineAlias;
                            }
                        }

                        string genTypeValue = string.Empty;
                        // Maps the service type to the stored "generator" value, e.g. STANDALONE
                        // gives "standalone"; an empty value means no key is written.
                        switch (GlobalVariables.g_eAAMServiceType)
                        {
                            case AAMCommon.AAMServiceType.NORMAL:
                                genTypeValue = "normal";
                                break;
                            case AAMCommon.AAMServiceType.STANDALONE:
                                genTypeValue = "standalone";
                                break;
                            case AAMCommon.AAMServiceType.MAIL_ENGINE:
                                genTypeValue = "mail";
                                break;
                            case AAMCommon.AAMServiceType.SMS_ENGINE:
                                genTypeValue = "sms";
                                break;
                        }
                        if (string.IsNullOrEmpty(genTypeValue) == false)
                        {
                            var keyGeneratorType = aamsvcConfig.AppSettings.Settings["generator"];
                            if (keyGeneratorType == null)
                            {
                                aamsvcConfig.AppSettings.Settings.Add(new System.Configuration.KeyValueConfigurationElement("generator", genTypeValue));
                            }
                            else
                            {
                                keyGeneratorType.Value = genTypeValue;
                            }
                        }

                        // Writes the changed settings back to the config file; nothing is saved
                        // before this call.
                        aamsvcConfig.Save();
                    }

                    // Normal and standalone also update the main config, so a standalone install
                    // writes the alias and generator type into two files.
                    if (GlobalVariables.g_eAAMServiceType == AAMCommon.AAMServiceType.NORMAL || GlobalVariables.g_eAAMServiceType == AAMCommon.AAMServiceType.STANDALONE)
                    {
                        System.Configuration.Configuration aamConfig = GlobalVariables.GetAAMSvcMainConfiguration(GlobalVariables.g_AAMInstallPath);

                        if (string.IsNullOrEmpty(GlobalVariables.g_EngineAlias) == false)
                        {
                            var keyGenAlias = aamConfig.AppSettings.Settings["alias"];
                            if (keyGenAlias == null)
                            {
                                aamConfig.AppSettings.Settings.Add(new System.Configuration.KeyValueConfigurationElement("alias", GlobalVariables.g_EngineAlias));
                            }
                            else
                            {
                                keyGenAlias.Value = GlobalVariables.g_EngineAlias;
                            }
                        }

                        string genTypeValue = string.Empty;
                        switch (GlobalVariables.g_eAAMServiceType)
                        {
                            case AAMCommon.AAMServiceType.NORMAL:
                                genTypeValue = "normal";
                                break;
                            case AAMCommon.AAMServiceType.STANDALONE:
                                genTypeValue = "standalone";
                                break;
                            case AAMCommon.AAMServiceType.MAIL_ENGINE:
                                genTypeValue = "mail";
                                break;
                            case AAMCommon.AAMServiceType.SMS_ENGINE:
                                genTypeValue = "sms";
                                break;
                        }
                        if (string.IsNullOrEmpty(genTypeValue) == false)
                        {
                            var keyGeneratorType = aamConfig.AppSettings.Settings["generator"];
                            if (keyGeneratorType == null)
                            {
                                aamConfig.AppSettings.Settings.Add(new System.Configuration.KeyValueConfigurationElement("generator", genTypeValue));
                            }
                            else
                            {
                                keyGeneratorType.Value = genTypeValue;
                            }
                        }

                        aamConfig.Save();
                    }
                    else if(GlobalVariables.g_eAAMServiceType == AAMServiceType.MAIL_ENGINE)
                    {
                        System.Configuration.Configuration aamConfig = GlobalVariables.GetAAMMailSvcConfiguration(GlobalVariables.g_AAMInstallPath);

                        if (string.IsNullOrEmpty(GlobalVariables.g_EngineAlias) == false)
                        {
                            var keyGenAlias = aamConfig.AppSettings.Settings["alias"];
                            if (keyGenAlias == null)
                            {
                                aamConfig.AppSettings.Settings.Add(new System.Configuration.KeyValueConfigurationElement("alias", GlobalVariables.g_EngineAlias));
                            }
                            else
                            {
                                keyGenAlias.Value = GlobalVariables.g_EngineAlias;
                            }
                        }
                        aamConfig.Save();
                    }
                    else if (GlobalVariables.g_eAAMServiceType == AAMServiceType.SMS_ENGINE)
                    {
                        System.Configuration.Configuration aamConfig = GlobalVariables.GetAAMSMSSvcConfiguration(GlobalVariables.g_AAMInstallPath);

                        if (string.IsNullOrEmpty(GlobalVariables.g_EngineAlias) == false)
                        {
                            var keyGenAlias = aamConfig.AppSettings.Settings["alias"];
                            if (keyGenAlias == null)
                            {
                                aamConfig.AppSettings.Settings.Add(new System.Configuration.KeyValueConfigurationElement("alias", GlobalVariables.g_EngineAlias));
                            }
                            else
                            {
                                keyGenAlias.Value = GlobalVariables.g_EngineAlias;
                            }
                        }
                        aamConfig.Save();
                    }
                }       //if (GlobalVariables.g_bAAMInstalled == false)


                //
                // Post installation
                // 
                if (GlobalVariables.g_operation == SetupOper.SETUP_INSTALL || GlobalVariables.g_operation == SetupOper.SETUP_UPGRADE)
                {
                    // The first argument is true only when installing the first motor with a clean
                    // database; an upgrade or a later motor passes false.
                    if (GlobalVariables.g_bRequireSql)
                    {
                        if (GlobalVariables.g_fnShowProgress != null) GlobalVariables.g_fnShowProgress(51, "Preparing Pelvatra Alert Mechanism SQL database...");

                        PrepareShareDatabase(GlobalVariables.g_operation == SetupOper.SETUP_INSTALL && GlobalVariables.g_bFirstMotor && GlobalVariables.g_bCleanDatabase, false);
                    }
                }
                if (GlobalVariables.g_operation == SetupOper.SETUP_INSTALL)
                {
                    // Mail and SMS engines pass true to ConfigureProducts; normal and standalone
                    // pass false.
                    bool useESC1;
                    if(GlobalVariables.g_eAAMServiceType== AAMServiceType.NORMAL || GlobalVariables.g_eAAMServiceType== AAMServiceType.STANDALONE)
                    {
                        useESC1 = false;
                    }
                    else
                    {
                        useESC1 = true;
                    }
                    if (GlobalVariables.g_fnShowProgress != null) GlobalVariables.g_fnShowProgress(60, "Configuring product system registry entries...");
                    // For file-based databases the file path set earlier replaces g_SqlDatabase
                    // before the registry entries are written.
                    if (!string.IsNullOrEmpty(GlobalVariables.g_AAM_Database))
                    {
                        GlobalVariables.g_SqlDatabase = GlobalVariables.g_AAM_Database;
                    }
                    // A false result is logged as fatal and thrown, which the outer catch turns
                    // into MyUserException.
                    if (OmegaSetupHelper.ConfigureProducts(GlobalVariables.g_AAMInstallPath, "PELVATRA_ALERT_MECHANISM", false, useESC1) == false)
                    {
                        log.Fatal("Could not configure product registry entries");
                        throw new ApplicationException("Product configuration failed");
                    }
                }

                // Every type except NORMAL runs as a Windows service: a fresh install creates and
                // starts it, an upgrade restarts the service stopped earlier.
                if (GlobalVariables.g_eAAMServiceType != AAMCommon.AAMServiceType.NORMAL)
                {   // install Windows service
                    if (GlobalVariables.g_bAAMInstalled == false)
                    {
                        if (GlobalVariables.g_fnShowProgress != null) GlobalVariables.g_fnShowProgress(80, string.Format("Installing Windows service '{0}'...", GlobalVariables.AAMServiceDisplayName));

                        string serviceExePath = GlobalVariables.g_AAMInstallPath + @"\AAMSvc.exe";
                        // With a group managed service account a trailing "$" is added when
                        // missing and no password is passed; e.g. "svcAAM" becomes "svcAAM$".
                        string account = GlobalVariables.g_bUseGMSA && !GlobalVariables.g_ServiceAcct.EndsWith("$") ? GlobalVariables.g_ServiceAcct + "$" : GlobalVariables.g_ServiceAcct;
                        string password = GlobalVariables.g_bUseGMSA ? null : GlobalVariables.g_ServicePassword;
                        // Logon rights are granted to the final account name, including the added
                        // "$", before the service is created with it.
                        AssignUserRights.GrantLogonAsServiceRights(account);
                        ServiceInstaller.InstallAndStart(Environment.MachineName, GlobalVariables.AAMServiceName, GlobalVariables.AAMServiceDisplayName,
                                                         serviceExePath, GlobalVariables.AAMServiceDescription, account, password, 3, false, true, 30, true);    //2014-05-01
                    }
                    else
                    {
                        // start windows service
                        ServiceInstaller.StartService(Environment.MachineName, GlobalVariables.AAMServiceName, true);    //2014-05-01
                    }
                    if (GlobalVariables.g_fnShowProgress != null) GlobalVariables.g_fnShowProgress(100, string.Format("Started Windows service '{0}'", GlobalVariables.AAMServiceDisplayName));
                }

                // The verb comes from g_bAAMInstalled, so the log says "upgraded" for an existing
                // installation and "installed" otherwise.
                log.InfoFormat("Successfully {2} {0} at machine {1}", GlobalVariables.AAMServiceDisplayName, Environment.MachineName, GlobalVariables.g_bAAMInstalled ? "upgraded" : "installed");
            }
            catch (Exception e)
            {
                // Wraps every failure above, including earlier MyUserExceptions, with the service
                // display name and machine name.
                throw new DrareVel.MyUserException("Could not install {0} at machine {1}. Exception: {2}", GlobalVariables.AAMServiceDisplayName, Environment.MachineName, e.ExceptionToString());
            }
        }
    }
}
