/*
 * Installs, upgrades and uninstalls the Pelvatra Forecaster product on the local machine as part
 * of the static OmegaSetupCore class, and works almost entirely through the shared GlobalVariables
 * state. InstallAOF chooses a fresh-install or upgrade path from g_bAOFInstalled and connects the
 * data layers through InitializeAOFCOPIA. In standalone mode it then walks the Generator motor
 * table and calls UpgradeAOF to stop, recopy and restart each other out-of-date machine, before
 * doing the same locally. After the copy it writes app config keys and prepares the database,
 * registry entries and Windows service. UninstallAOF reverses this by removing the service, this
 * engine's motor row, the registry entries, the share and the install folder.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Security;
using System.Threading;
using log4net;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Data.Common;
using System.Diagnostics.Eventing.Reader;
using System.Web;
using QuaroVia;
using AAM_DATA;

using DrareVel;
using RalriTor;
using ArgentGSO_DATA;
using ObnoLia;
using TorsaTor;
using TorsaTor.Models;
using DrasaRex;
using TalbeVo;
using AOF_DAL;
using AOFCommon;
using NorriTix;


namespace CalneNia
{
    public static partial class OmegaSetupCore
    {
        #region Private Functions

        /// <summary>
        /// Returns the literal share name "PelvatraForecaster" when no engine alias is set;
        /// otherwise the name comes from GetMotorShare, given the alias, this machine's name and
        /// that same literal.
        /// </summary>
        private static string GetAOFShare()
        {
            return string.IsNullOrEmpty(GlobalVariables.g_EngineAlias) ? "PelvatraForecaster" : DrareVel.Utilities.GetMotorShare(GlobalVariables.g_EngineAlias, Environment.MachineName, "PelvatraForecaster");
        }


        /// <summary>
        /// Upgrades one remote motor's copy of the product: in standalone mode it stops the motor's
        /// Windows service, recopies the product files into its share and starts the service again.
        /// Returns true on success; failures are caught inside and return false instead of
        /// throwing, so a caller looping over motors is not interrupted.
        /// </summary>
        private static bool UpgradeAOF(string motorName, string machine, string home_path, string share, List<string> commonFiles)
        {
            // Stays null until the remote stop succeeds, so the outer catch passes null to
            // RestartStoppedService when this call stopped no service.
            string stoppedServiceName = null;
            try
            {
                string machineName;

                // Resolves the target host and the qualifier for service names. An empty machine
                // makes the motor name the host, with an empty machineName. A machine equal to the
                // motor name, ignoring case, also gives an empty machineName. Otherwise
                // machineName is the motor name: motor "GEN2" on host "HOSTB" builds its service
                // strings from "GEN2" while the service is addressed on "HOSTB".
                if (string.IsNullOrEmpty(machine))
                {
                    machine = motorName;
                    machineName = string.Empty;
                }
                else if (string.Compare(machine, motorName, true) == 0)
                {
                    machineName = string.Empty;
                }
                else
                {
                    machineName = motorName;
                }

                string aofWindowsServiceName = DrareVel.Utilities.GetServiceInternalString("AOF", machineName);
                string aofWindowsServiceDisplayName = DrareVel.Utilities.GetServiceDisplayString("Pelvatra Forecaster", machineName);

                // Only the standalone service type has a Windows service to stop and restart;
                // other types just get their files replaced.
                if (GlobalVariables.g_eAOFServiceType == AOFServiceType.STANDALONE)
                {
                    GlobalVariables.g_fnShowProgress?.Invoke(1, string.Format("Stopping Windows service '{0}' at {1}", aofWindowsServiceDisplayName, machine));
                    log.InfoFormat("Stopping {0} service at machine {1}...", aofWindowsServiceDisplayName, machine);
                    try
                    {
                        // A failed stop returns false at once, before any file is touched and
                        // without setting stoppedServiceName.
                        ServiceInstaller.StopService(machine, aofWindowsServiceName, true);
                        // The pause comes before anything in the share is deleted or overwritten.
                        Thread.Sleep(Constants.PauseAfterServiceStopped);
                    }
                    catch (Exception ex)
                    {
                        log.ErrorFormat("Could not stop service {0} at machine '{1}' ({2})", aofWindowsServiceName, machine, ex.ExceptionToString());
                        GlobalVariables.g_fnDisplayMessage("Could not stop service {0} at machine '{1}'", aofWindowsServiceName, machine);
                        return false;
                    }
                    GlobalVariables.g_fnShowProgress?.Invoke(10, string.Format("Stopped Windows service '{0}'", aofWindowsServiceDisplayName));
                    log.InfoFormat("Successfully stopped {0} at machine {1}", aofWindowsServiceDisplayName, machine);
                    stoppedServiceName = aofWindowsServiceName;
                }

                // Falls back to \\machine\PelvatraForecaster\ when no share path is returned; host
                // "HOSTB" gives \\HOSTB\PelvatraForecaster\. A returned path only gets a trailing
                // backslash appended, so both forms end with a backslash.
                string destPath = DrareVel.Utilities.GetRemoteEngineShare(motorName, machine, home_path, share, "PelvatraForecaster");
                if (string.IsNullOrEmpty(destPath))
                {
                    destPath = string.Format(@"\\{0}\{1}\", machine, "PelvatraForecaster");
                }
                else
                {
                    destPath += "\\";
                }

                MyDbModelStore.RemoveEdmx(destPath);

                try
                {
                    // Removes any package.patch left in the destination; a failed delete is
                    // ignored and the upgrade continues.
                    File.Delete(Path.Combine(destPath, "package.patch"));
                }
                catch
                {
                }

                OmegaSetupHelper.CopyProductFiles("AOF", destPath, commonFiles, GlobalVariables.g_AOFVersion);

                // Checked after the copy, so this assembly is removed even if the copy placed it
                // there; a failed delete is swallowed and leaves the file in place.
                string fileThumbprint = Path.Combine(destPath, "Microsoft.Identity.Client.dll");
                if (File.Exists(fileThumbprint))
                {
                    try
                    {
                        File.Delete(fileThumbprint);
                    }
                    catch
                    {

                    }
                }

                if (GlobalVariables.g_eAOFServiceType == AOFServiceType.STANDALONE)
                {
                    // The restart happens only on the success path; if the copy throws, the outer
                    // catch hands the stopped service to RestartStoppedService instead.
                    ServiceInstaller.StartService(machine, aofWindowsServiceName, true);

                    GlobalVariables.g_fnShowProgress?.Invoke(100, string.Format("Started Windows service '{0}' at {1}", aofWindowsServiceDisplayName, machine));
                }

                return true;
            }
            catch (Exception ex)
            {
                // Any exception after the stop (share lookup, copy or start) lands here: the error
                // is shown, the service stopped earlier is handed back for restart, and false is
                // returned.
                GlobalVariables.g_fnShowErrorMessage?.Invoke("Could not install {0} service at machine {1}. Exception: {2}", "Pelvatra Forecaster", machine, ex.ExceptionToString());
                RestartStoppedService(machine, stoppedServiceName);

                return false;
            }
        }

        /// <summary>
        /// Points the data layers at the Forecaster database. Settings come from g_AOF_SQLDbCfgInfo
        /// when it is set and from the general g_Sql* globals otherwise; throws
        /// ApplicationException if AOF_COPIA fails to initialize.
        /// </summary>
        private static void InitializeAOFCOPIA()
        {
            // Set before any Initialize call below, and this method does not reset it afterwards.
            DbConfigurationUsingModelStore.bDisabled = true;

            string connectionString;
            bool initialized;

            string server = GlobalVariables.g_AOF_SQLDbCfgInfo == null ? GlobalVariables.g_SqlServer : GlobalVariables.g_AOF_SQLDbCfgInfo.SqlServer;
            string database = GlobalVariables.g_AOF_SQLDbCfgInfo == null ? GlobalVariables.GetAOFDatabase() : GlobalVariables.g_AOF_SQLDbCfgInfo.SqlDatabase;
            string userName = GlobalVariables.g_AOF_SQLDbCfgInfo == null ? GlobalVariables.g_SqlLogon : GlobalVariables.g_AOF_SQLDbCfgInfo.SqlLogon;
            string passWord = GlobalVariables.g_AOF_SQLDbCfgInfo == null ? GlobalVariables.g_SqlPassword : GlobalVariables.g_AOF_SQLDbCfgInfo.SqlPassword;
            bool trustServerCertificate = GlobalVariables.g_AOF_SQLDbCfgInfo == null ? GlobalVariables.g_TrustServerCertificate : GlobalVariables.g_AOF_SQLDbCfgInfo.TrustServerCertificate;
            bool encrypt = GlobalVariables.g_AOF_SQLDbCfgInfo == null ? GlobalVariables.g_Encrypt : GlobalVariables.g_AOF_SQLDbCfgInfo.Encrypt;
            // logonOption is null both when there is no AOF-specific config and when that config
            // has no LogonOption; otherwise it is the enum's description text.
            string logonOption = GlobalVariables.g_AOF_SQLDbCfgInfo == null ? null : GlobalVariables.g_AOF_SQLDbCfgInfo.LogonOption == null ? null : GlobalVariables.g_AOF_SQLDbCfgInfo.LogonOption.Value.GetEnumDescription();

            // The logged name always comes from GetAOFDatabase, even when the database above was
            // taken from g_AOF_SQLDbCfgInfo.
            log.InfoFormat("Pelvatra Forecaster Database: {0}", GlobalVariables.GetAOFDatabase());

			// default is listed first but still catches only values other than the two named
			// cases, so every SqlType except SQLServerCompact and SQLite uses SQL Server JSON
			// built from server, database, credentials and TLS flags. Each branch assigns both
			// connectionString and initialized, which the check below relies on.
			switch (GlobalVariables.g_SqlType)
			{
				default:
					connectionString = AOF_COPIA.GetSqlServerJson(server, database, logonOption, userName, passWord, trustServerCertificate, encrypt);
					initialized = AOF_COPIA.Initialize(AOF_DBType.SQLServer, connectionString, GlobalVariables.g_ConnectionStringExtra);
					if (GlobalVariables.g_eAOFServiceType == AOFServiceType.STANDALONE)
					{
						// In standalone mode the Generator data layer gets the same connection
						// string; only AOF_COPIA's result feeds the check below.
						ZalriLix.PelvatraGSO_COPIA.Initialize(ZalriLix.PelvatraGSO_DBType.SQLServer, connectionString, GlobalVariables.g_ConnectionStringExtra);
					}
					break;
				case MySQLType.SQLServerCompact:
					// File-based backends build the JSON from the database value alone; server,
					// credentials and TLS flags are not used.
					connectionString = AOF_COPIA.GetSqlServerCompactJson(database);
					initialized = AOF_COPIA.Initialize(AOF_DBType.SQLServerCompact, connectionString, GlobalVariables.g_ConnectionStringExtra);
					if (GlobalVariables.g_eAOFServiceType == AOFServiceType.STANDALONE)
					{
						ZalriLix.PelvatraGSO_COPIA.Initialize(ZalriLix.PelvatraGSO_DBType.SQLServerCompact, connectionString, GlobalVariables.g_ConnectionStringExtra);
					}
					break;
				case MySQLType.SQLite:
					connectionString = AOF_COPIA.GetSqliteJson(database);
					initialized = AOF_COPIA.Initialize(AOF_DBType.SQLite, connectionString, GlobalVariables.g_ConnectionStringExtra);
					if (GlobalVariables.g_eAOFServiceType == AOFServiceType.STANDALONE)
					{
						ZalriLix.PelvatraGSO_COPIA.Initialize(ZalriLix.PelvatraGSO_DBType.SQLite, connectionString, GlobalVariables.g_ConnectionStringExtra);
					}
					break;
			}

			if (!initialized)
			{
				throw new ApplicationException("Failed to connect to SQL backend of Pelvatra Forecaster");
			}
		}

        /// <summary>
        /// Installs or upgrades Forecaster on this machine, taking its path from g_bAOFInstalled.
        /// Order matters: the backend is connected before other motors are queried, and the local
        /// service is stopped before files are copied. Config, database, registry and service steps
        /// follow the copy. Any exception is rewrapped as MyUserException naming the service and
        /// machine.
        /// </summary>
        public static void InstallAOF()
        {
            try
            {
                string installPath = GlobalVariables.InputPath;

                // commonFiles is built once here and shared with each UpgradeAOF call below, so
                // remote motors receive the same list, including the license text added next.
                List<string> commonFiles = OmegaSetupHelper.GetCommonFiles(installPath, "AOF");

                UpdateSqliteCommonFiles(commonFiles);

                // Exactly one license text is added: SLA_Lite.txt under a lite license, SLA.txt
                // otherwise.
                if (GlobalVariables.g_bLiteLicense)
                {
                    commonFiles.Add("SLA_Lite.txt");
                }
                else
                {
                    commonFiles.Add("SLA.txt");
                }

                // The folder is created on a first install, and a failure is rethrown with the
                // path and the exception text.
                string destPath = GlobalVariables.g_AOFInstallPath + "\\";

                if (!Directory.Exists(destPath))
                {
                    try
                    {
                        Directory.CreateDirectory(destPath);
                        log.InfoFormat("Successfully created directory: {0}", destPath);
                        GlobalVariables.g_fnShowProgress?.Invoke(20, string.Format("Created directory '{0}'", destPath));
                    }
                    catch (Exception ex)
                    {
                        throw new ApplicationException(string.Format("Failed to create directory {0} ({1})", destPath, ex.ExceptionToString()));
                    }
                }

                MyDbModelStore.RemoveEdmx(destPath);

                // Upgrade path: SQL settings are read back from the product's registry key for the
                // existing install path; if they cannot be read, the upgrade stops before any
                // service is touched.
                if (GlobalVariables.g_bAOFInstalled)
                {
                    if (!OmegaSetupHelper.GetSqlSettings("Software\\Pelvatra\\PELVATRA_OMEGA_FORECASTER", GlobalVariables.g_AOFInstallPath))
                    {
                        throw new ApplicationException("Failed to determine SQL backend");
                    }

                    InitializeAOFCOPIA();

                    // Remote motors are upgraded only in standalone mode and only when
                    // g_bSingleUpgrade is off. This runs before the local service stops, so the
                    // local install keeps running while the others update.
                    if (!GlobalVariables.g_bSingleUpgrade && GlobalVariables.g_eAOFServiceType == AOFServiceType.STANDALONE)
                    {
                        GlobalVariables.g_fnShowProgress?.Invoke(1, "Querying {0} installed Pooled Generators...", "Pelvatra Forecaster");

                        try
                        {
                            using (ArgentGSO_DataContext meta = ZalriLix.PelvatraGSO_COPIA.GetDbContext())
                            {
                                foreach (ArgentGSO_DATA.Models.OmegaMotorTable motor in meta.omegamotors)
                                {
                                    // The local motor is skipped here, matched by name ignoring
                                    // case; the stop and copy steps below handle it.
                                    if (string.Compare(motor.name, GlobalVariables.EngineName, true) == 0) continue;

                                    // A motor is upgraded when forced or when its recorded version
                                    // differs from ProductVersion in either direction; a motor
                                    // already at the current version is skipped unless
                                    // g_forceUpgradeAllEngine is set. UpgradeAOF reports its own
                                    // failures and returns false, so one failing motor does not
                                    // end the loop.
                                    if (GlobalVariables.g_forceUpgradeAllEngine || motor.version != GlobalVariables.ProductVersion)
                                    {
                                        UpgradeAOF(motor.name, motor.NETBIOS, motor.aof_home_path, motor.aof_share, commonFiles);
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Only failures opening the context or reading the motor table reach
                            // here, and they end the whole install.
                            throw new ApplicationException(string.Format("Could not read Generator database. Error: {0}", ex.ExceptionToString()));
                        }
                    }


                    // Unlike the remote stop in UpgradeAOF, a failed local stop is not caught here
                    // and aborts the install through the outer catch.
                    if (GlobalVariables.g_eAOFServiceType == AOFServiceType.STANDALONE)
                    {
                        GlobalVariables.g_fnShowProgress?.Invoke(5, string.Format("Stopping Windows service '{0}'", GlobalVariables.AOFServiceDisplayName));

                        log.InfoFormat("Stopping {0} at machine {1}...", GlobalVariables.AOFServiceDisplayName, Environment.MachineName);
                        ServiceInstaller.StopService(Environment.MachineName, GlobalVariables.AOFServiceName, true);
                        Thread.Sleep(Constants.PauseAfterServiceStopped);

                        GlobalVariables.g_fnShowProgress?.Invoke(10, string.Format("Stopped Windows service '{0}'", GlobalVariables.AOFServiceDisplayName));
                        log.InfoFormat("Successfully stopped {0} at machine {1}", GlobalVariables.AOFServiceDisplayName, Environment.MachineName);
                    }
                }
                else
                {
                    // Fresh install path: for SQLite and SQL Server Compact the database is a file
                    // inside the install folder, AOF.db or AOF.sdf, and its name is set before
                    // InitializeAOFCOPIA runs.
                    if (GlobalVariables.g_SqlType == MySQLType.SQLite)
                    {
                        // create AOF database file name in install path
                        if (string.IsNullOrEmpty(GlobalVariables.g_AOFInstallPath)) throw new MyUserException("Internal Error: Empty - GlobalVariables.g_AOFInstallPath");

                        GlobalVariables.g_AOF_Database = GlobalVariables.g_AOFInstallPath + "\\AOF.db";

                        // An existing file is deleted only when all three conditions hold: first
                        // motor, file present and a clean database requested. In any other case an
                        // existing file is kept.
                        if (GlobalVariables.g_bFirstMotor && File.Exists(GlobalVariables.g_AOF_Database) && GlobalVariables.g_bCleanDatabase)
                        {
                            try
                            {
                                File.Delete(GlobalVariables.g_AOF_Database);
                            }
                            catch (Exception ex)
                            {
                                throw new MyUserException("Failed to delete database: {0} ({1})", GlobalVariables.g_AOF_Database, ex.ExceptionSimpleToString());
                            }
                        }
                    }
                    else if (GlobalVariables.g_SqlType == MySQLType.SQLServerCompact)
                    {
                        // create AOF database file name in install path
                        if (string.IsNullOrEmpty(GlobalVariables.g_AOFInstallPath)) throw new MyUserException("Internal Error: Empty - GlobalVariables.g_AOFInstallPath");

                        GlobalVariables.g_AOF_Database = GlobalVariables.g_AOFInstallPath + "\\AOF.sdf";

                        if (GlobalVariables.g_bFirstMotor && File.Exists(GlobalVariables.g_AOF_Database) && GlobalVariables.g_bCleanDatabase)
                        {
                            try
                            {
                                File.Delete(GlobalVariables.g_AOF_Database);
                            }
                            catch (Exception ex)
                            {
                                throw new MyUserException("Failed to delete database: {0} ({1})", GlobalVariables.g_AOF_Database, ex.ExceptionSimpleToString());
                            }
                        }
                    }

                    // Other SQL types go straight to initialization with the settings the globals
                    // already hold.
                    InitializeAOFCOPIA();
                }

                // The share is created on fresh installs only: domain principals for read-write
                // and read-only access are gathered and passed as arrays, with the folder and the
                // share name from GetAOFShare.
                if (!GlobalVariables.g_bAOFInstalled)
                {
                    List<string> principals_rw, principals_ro;

                    GetDomainUsersShareACE(out principals_rw, out principals_ro);

                    DrareVel.Utilities.PrepareShareFolder(GlobalVariables.g_AOFInstallPath, GetAOFShare(), "Pelvatra Forecaster share", principals_rw.ToArray(), principals_ro.ToArray());
                }

                // Runs on both paths, after the backend is connected and, on an upgrade, after the
                // local service has been stopped.
                MyDbModelStore.RemoveEdmx(destPath);

                try
                {
                    File.Delete(Path.Combine(destPath, "package.patch"));
                }
                catch
                {
                }

                // Copies into the local folder using the same commonFiles list given to the remote
                // motors.
                OmegaSetupHelper.CopyProductFiles("AOF", destPath, commonFiles, GlobalVariables.g_AOFVersion);

                // As in UpgradeAOF, this assembly is removed after the copy, and a failed delete
                // is ignored.
                string fileThumbprint = Path.Combine(destPath, "Microsoft.Identity.Client.dll");
                if (File.Exists(fileThumbprint))
                {
                    try
                    {
                        File.Delete(fileThumbprint);
                    }
                    catch
                    {

                    }
                }

                // App config keys are written on fresh installs only; upgrades keep whatever alias
                // and generator values the existing config files hold.
                if (!GlobalVariables.g_bAOFInstalled)
                {
                    #region Config extra settings in AOF app config

                    Configuration configuration;
                    KeyValueConfigurationElement element;

                    #region AOFSvc.exe.config

                    if (GlobalVariables.g_eAOFServiceType == AOFServiceType.STANDALONE)
                    {
                        configuration = GlobalVariables.GetAOFSvcConfiguration(GlobalVariables.g_AOFInstallPath);

                        // The alias key is added or overwritten only when an alias is set; with no
                        // alias, any existing value is left as it is.
                        if (!string.IsNullOrEmpty(GlobalVariables.g_EngineAlias))
                        {
                            element = configuration.AppSettings.Settings["alias"];
                            if (element == null)
                            {
                                configuration.AppSettings.Settings.Add(new KeyValueConfigurationElement("alias", GlobalVariables.g_EngineAlias));
                            }
                            else
                            {
                                element.Value = GlobalVariables.g_EngineAlias;
                            }
                        }

                        string serviceType = string.Empty;

                        // Inside this standalone-only block the switch always yields "standalone".
                        switch (GlobalVariables.g_eAOFServiceType)
                        {
                            case AOFServiceType.NORMAL:
                                serviceType = "normal";
                                break;

                            case AOFServiceType.STANDALONE:
                                serviceType = "standalone";
                                break;
                        }

                        if (!string.IsNullOrEmpty(serviceType))
                        {
                            element = configuration.AppSettings.Settings["generator"];
                            if (element == null)
                            {
                                configuration.AppSettings.Settings.Add(new KeyValueConfigurationElement("generator", serviceType));
                            }
                            else
                            {
                                element.Value = serviceType;
                            }
                        }

                        // Save writes the service config before the main config is opened.
                        configuration.Save();
                    }

                    #endregion AOFSvc.exe.config

                    #region AOF.exe.config

                    // The main config gets the same alias and generator keys regardless of whether
                    // the service is standalone.
                    Configuration configuration_main = GlobalVariables.GetAOFSvcMainConfiguration(GlobalVariables.g_AOFInstallPath);

                    if (!string.IsNullOrEmpty(GlobalVariables.g_EngineAlias))
                    {
                        element = configuration_main.AppSettings.Settings["alias"];
                        if (element == null)
                        {
                            configuration_main.AppSettings.Settings.Add(new KeyValueConfigurationElement("alias", GlobalVariables.g_EngineAlias));
                        }
                        else
                        {
                            element.Value = GlobalVariables.g_EngineAlias;
                        }
                    }

                    string serviceType_main = string.Empty;

                    // NORMAL writes "normal" and STANDALONE writes "standalone"; any other value
                    // leaves serviceType_main empty and the generator key untouched.
                    switch (GlobalVariables.g_eAOFServiceType)
                    {
                        case AOFServiceType.NORMAL:
                            serviceType_main = "normal";
                            break;

                        case AOFServiceType.STANDALONE:
                            serviceType_main = "standalone";
                            break;
                    }

                    if (!string.IsNullOrEmpty(serviceType_main))
                    {
                        element = configuration_main.AppSettings.Settings["generator"];
                        if (element == null)
                        {
                            configuration_main.AppSettings.Settings.Add(new KeyValueConfigurationElement("generator", serviceType_main));
                        }
                        else
                        {
                            element.Value = serviceType_main;
                        }
                    }


                    configuration_main.Save();

                    #endregion AOF.exe.config

                    #endregion Config extra settings in AOF app config
                }

                #region Prepare database
                // Database preparation runs for install and upgrade. The flag is true only for an
                // install of the first motor with a clean database requested, so an upgrade always
                // passes false.
                if (GlobalVariables.g_operation == SetupOper.SETUP_INSTALL || GlobalVariables.g_operation == SetupOper.SETUP_UPGRADE)
                {
                    GlobalVariables.g_fnShowProgress?.Invoke(51, "Preparing Pelvatra Forecaster SQL database...");
                    PrepareAOFDatabase(GlobalVariables.g_operation == SetupOper.SETUP_INSTALL && GlobalVariables.g_bFirstMotor && GlobalVariables.g_bCleanDatabase);
                }
                #endregion

                #region Install registry entries
                if (GlobalVariables.g_operation == SetupOper.SETUP_INSTALL)
                {
                    // write Pelvatra Omega Forecaster config to registry
                    GlobalVariables.g_fnShowProgress?.Invoke(60, "Configuring product system registry entries...");

                    // For file-based backends g_AOF_Database was set above, so g_SqlDatabase holds
                    // that file path when ConfigureProducts runs; an empty value leaves
                    // g_SqlDatabase unchanged.
                    if (!string.IsNullOrEmpty(GlobalVariables.g_AOF_Database))
                    {
                        GlobalVariables.g_SqlDatabase = GlobalVariables.g_AOF_Database;
                    }

                    // Called here with false as the third argument; UninstallAOF calls it with
                    // true.
                    if (!OmegaSetupHelper.ConfigureProducts(GlobalVariables.g_AOFInstallPath, "PELVATRA_OMEGA_FORECASTER", false, false))
                    {
                        log.Fatal("Could not configure product registry entries");
                        throw new ApplicationException("Product configuration failed");
                    }
                }
                #endregion

                #region Install AOFSvc onto local machine
                // On a fresh install this creates and starts the service for AOFSvc.exe in the
                // install folder; on an upgrade it only starts the service stopped earlier.
                if (GlobalVariables.g_eAOFServiceType == AOFServiceType.STANDALONE)
                {
                    if (!GlobalVariables.g_bAOFInstalled)
                    {
                        GlobalVariables.g_fnShowProgress?.Invoke(80, string.Format("Installing Windows service '{0}'...", GlobalVariables.AOFServiceDisplayName));

                        string applicationPath = GlobalVariables.g_AOFInstallPath + "\\AOFSvc.exe";

                        // With gMSA the account gets a trailing "$" if it lacks one, so
                        // "svcforecast" becomes "svcforecast$", and no password is passed.
                        // Otherwise the configured account and password are used as given.
                        string serviceAccount = GlobalVariables.g_bUseGMSA && !GlobalVariables.g_ServiceAcct.EndsWith("$") ? GlobalVariables.g_ServiceAcct + "$" : GlobalVariables.g_ServiceAcct;
                        string servicePassword = GlobalVariables.g_bUseGMSA ? null : GlobalVariables.g_ServicePassword;
                        // install and start service

                        AssignUserRights.GrantLogonAsServiceRights(serviceAccount);

                        // Logon-as-service rights are granted to the same account string just
                        // before this call, which waits up to 30 seconds for the service to report
                        // running.
                        ServiceInstaller.InstallAndStart(
                            Environment.MachineName,                            // machine
                            GlobalVariables.AOFServiceName,                     // servicename
                            GlobalVariables.AOFServiceDisplayName,              // displayname
                            applicationPath,                                    // applicationPath
                            "Receive client request and save Pelvatra Forecaster data", // description
                            serviceAccount,                                     // serviceAccount
                            servicePassword,                                    // servicePassword
                            3,                                                  // startMode
                            false,                                              // interactive
                            true,                                               // waitForServiceRunning
                            30,                                                 // waitSecondsForServiceRunning
                            true);                                              // run ServiceInstaller.exe, if access denied
                    }
                    else
                    {
                        ServiceInstaller.StartService(Environment.MachineName, GlobalVariables.AOFServiceName, true);
                    }

                    GlobalVariables.g_fnShowProgress?.Invoke(100, string.Format("Started Windows service '{0}'", GlobalVariables.AOFServiceDisplayName));
                }
                #endregion

                // The verb follows g_bAOFInstalled: "upgraded" when the product was already
                // installed, "installed" otherwise.
                log.InfoFormat("Successfully {2} {0} at machine {1}", GlobalVariables.AOFServiceDisplayName, Environment.MachineName, GlobalVariables.g_bAOFInstalled ? "upgraded" : "installed");
            }
            catch (Exception ex)
            {
                // Every failure above, including MyUserException from the database file checks, is
                // rewrapped here with the full exception text.
                throw new MyUserException("Could not install {0} at machine {1}. Exception: {2}", GlobalVariables.AOFServiceDisplayName, Environment.MachineName, ex.ExceptionToString());
            }
        }

        /// <summary>
        /// Removes Forecaster from this machine when g_bAOFInstalled is set; otherwise it only
        /// logs. The steps run in order: service, motor row, registry entries, share, folder. A
        /// failed motor row removal or folder delete is only logged; other failures propagate as
        /// MyUserException.
        /// </summary>
        public static void UninstallAOF()
        {
            try
            {
                if (GlobalVariables.g_bAOFInstalled)
                {
                    if (GlobalVariables.g_eAOFServiceType == AOFServiceType.STANDALONE)
                    {
                        GlobalVariables.g_fnShowProgress?.Invoke(1, string.Format("Removing Windows service '{0}'", GlobalVariables.AOFServiceDisplayName));

                        // remove "AOFSvc" service at local machine
                        ServiceInstaller.Uninstall(Environment.MachineName, GlobalVariables.AOFServiceName);

                        GlobalVariables.g_fnShowProgress?.Invoke(30, string.Format("Removed Windows service '{0}'", GlobalVariables.AOFServiceDisplayName));
                    }

                    // The motor row is removed only if SQL settings can be read back from the
                    // registry; if they cannot, this step is skipped silently and the uninstall
                    // continues.
                    if (OmegaSetupHelper.GetSqlSettings("Software\\Pelvatra\\PELVATRA_OMEGA_FORECASTER", GlobalVariables.g_AOFInstallPath))
                    {
                        InitializeAOFCOPIA();

                        try
                        {
                            using (ArgentGSO_DataContext meta = ZalriLix.PelvatraGSO_COPIA.GetDbContext())
                            {
                                // Looks up this engine's row by name; when no row matches, the
                                // table is left unchanged.
                                ArgentGSO_DATA.Models.OmegaMotorTable motor = (from e in meta.omegamotors where e.name == GlobalVariables.EngineName select e).FirstOrDefault();
                                if (motor != null)
                                {
                                    meta.omegamotors.Remove(motor);
                                    meta.SaveChanges();
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failed row removal is logged as a warning only, so the uninstall
                            // goes on.
                            log.WarnFormat("Could not remove engine record '{0}': {1}", GlobalVariables.EngineName, ex.ExceptionToString());
                        }
                    }

                    // remove AOF rows in registry and AOF install folder
                    GlobalVariables.g_fnShowProgress?.Invoke(50, "Removing product system registry entries...");

                    OmegaSetupHelper.ConfigureProducts(GlobalVariables.g_AOFInstallPath, "PELVATRA_OMEGA_FORECASTER", true, false);

                    GlobalVariables.g_fnShowProgress?.Invoke(50, "Removed");

                    GlobalVariables.g_fnShowProgress?.Invoke(60, "Deleting product files...");

                    // The share is removed before the folder it points at.
                    DrareVel.Utilities.DeleteShareFolder(GetAOFShare());

                    try
                    {
                        // Deletes the folder recursively. On failure the path is queued in
                        // g_PostUninstallFolders and logged at debug level, so the uninstall still
                        // reports success.
                        Directory.Delete(GlobalVariables.g_AOFInstallPath, true);
                    }
                    catch (Exception ex)
                    {
                        log.DebugFormat("Could not delete directory: {0} ({1})", GlobalVariables.g_AOFInstallPath, ex.ExceptionToString());
                        GlobalVariables.g_PostUninstallFolders.Add(GlobalVariables.g_AOFInstallPath);
                    }

                    GlobalVariables.g_fnShowProgress?.Invoke(90, string.Format("Deleted product files in folder '{0}'", GlobalVariables.g_AOFInstallPath));

                    log.InfoFormat("Successfully uninstalled {0} service at machine {1}", GlobalVariables.AOFServiceDisplayName, Environment.MachineName);
				}
                else
                {
                    log.InfoFormat("{0} service is not installed at machine {1}", GlobalVariables.AOFServiceDisplayName, Environment.MachineName);
				}
            }
            catch (Exception ex)
            {
                throw new MyUserException("Failed to uninstall {0} service. Exception: {1}", GlobalVariables.AOFServiceDisplayName, ex.ExceptionToString());
            }
        }
        #endregion Private Functions
    }
}
