/*
 * Installs or upgrades the engine on the local machine, reading and writing the static
 * GlobalVariables state that drives every helper it calls. The work splits on g_bOmegaInstalled.
 * An upgrade reads SQL settings from the registry, resolves the AAM and AOF database paths, may
 * upgrade the other engines listed in the omegamotors table, checks relator certificate rules and
 * stops the running service. A fresh install sets the database file paths, may delete old database
 * files and later creates the share. Both paths then copy files, install GAC assemblies, prepare
 * the database, write registry entries on install, and install, start or restart the services.
 */
using System;
using System.Linq;
using System.IO;
using System.Management.Automation;
using System.Data;
using System.Data.Entity;
using System.Linq.Expressions;
using DrareVel;
using NorriTix;
using ZalriLix;
using ArgentGSO_DATA.Models;
using RalriTor;
using TalbeVo;
using System.Collections.Generic;
using TellaVo;
using ObnoLia;
using JalroRio;
using QuaroVia;
using PelreVel;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;

namespace CalneNia
{
    public static partial class OmegaSetupCore
    {
        /// <summary>
        /// Takes no arguments and returns nothing. All input comes from GlobalVariables, and
        /// progress goes through g_fnShowProgress, which may be null; that is why every progress
        /// call uses the ?. operator.
        /// </summary>
        public static void InstallOmega()
        {
            // Every failure below ends in the catch at the bottom, including the
            // ApplicationException and MyUserException thrown on purpose. That catch rewraps it in
            // one MyUserException that carries the inner exception text and the machine name.
            try
            {
                var inputPath = GlobalVariables.InputPath;

                // One list is built here and reused twice: as the file set handed to UpgradeOmega
                // for other engines, and as the file set copied locally by CopyProductFiles.
                var fileList = OmegaSetupHelper.GetCommonFiles(inputPath, "OMEGA");
                // Called with the list before the license text is appended, so it works on the
                // common files only.
                UpdateSqliteCommonFiles(fileList);
                // Exactly one license file joins the list: SLA_Lite.txt when g_bLiteLicense is
                // set, otherwise SLA.txt.
                if (GlobalVariables.g_bLiteLicense)
                {
                    fileList.Add("SLA_Lite.txt");
                }
                else
                {
                    fileList.Add("SLA.txt");
                }
                // The trailing backslash makes installPath a directory-style path for the helpers
                // that take it directly. The Path.Combine calls further down give the same result
                // with or without it.
                var installPath = GlobalVariables.g_OmegaInstallPath + @"\";
                // The directory is created only when missing. A creation failure becomes an
                // ApplicationException that holds the path and the exception text, and the outer
                // catch then rewraps it.
                if (!Directory.Exists(installPath))
                {
                    try
                    {
                        Directory.CreateDirectory(installPath);
                        log.InfoFormat("Successfully created directory: {0}", installPath);
                        GlobalVariables.g_fnShowProgress?.Invoke(20, "Created directory '" + installPath + "'");
                    }
                    catch (Exception ex)
                    {
                        throw new System.ApplicationException(String.Format("Failed to create directory {0} ({1})", installPath, ex.ExceptionToString()));
                    }
                }

                // Called here before any database work, and again before the product files are
                // copied.
                RalriTor.MyDbModelStore.RemoveEdmx(installPath);

                // True means an existing installation is being upgraded. Everything up to the
                // service stop belongs to that case; the else branch handles a fresh install.
                if (GlobalVariables.g_bOmegaInstalled)
                {
                    // Offload generators skip all of the database and engine-table work on
                    // upgrade. For them only the services are stopped.
                    if (GlobalVariables.g_eOmegaServiceType != EngineType.OFFLOAD_GENERATOR)
                    {
                        // Secondary generators read their SQL settings from a key with an
                        // @DAUGHTER suffix. The registry step for a fresh install applies the same
                        // suffix to its shorter root name.
                        string rootKeyPath = "Software\\Pelvatra\\PELVATRA_OMEGA";
                        if (GlobalVariables.g_eOmegaServiceType == EngineType.SECONDARY_GENERATOR)
                            rootKeyPath += "@DAUGHTER";
                        // The database branches below test g_SqlType and assume the settings were
                        // found. When GetSqlSettings returns false, the upgrade stops here.
                        if (!OmegaSetupHelper.GetSqlSettings(rootKeyPath, GlobalVariables.g_OmegaInstallPath))
                            throw new ApplicationException("Failed to determine SQL backend");

                        // The AAM path is resolved only when none was set before. A secondary
                        // generator reuses GetOmegaDatabase. Otherwise the file sits under
                        // g_AAMInstallPath as AAM.db for SQLite or AAM.sdf for SQL Server Compact.
                        // Any other SQL type leaves the path empty.
                        if (string.IsNullOrEmpty(GlobalVariables.g_AAM_Database))
                        {
                            if (GlobalVariables.g_SqlType == MySQLType.SQLite)
                            {

                                if (GlobalVariables.g_eOmegaServiceType == EngineType.SECONDARY_GENERATOR)
                                    GlobalVariables.g_AAM_Database = GlobalVariables.GetOmegaDatabase();
                                else
                                {
                                    // An empty AAM install path would produce a rootless path such
                                    // as \AAM.db, so the code throws instead.
                                    if (string.IsNullOrEmpty(GlobalVariables.g_AAMInstallPath))
                                        throw new MyUserException("Internal Error: Empty - GlobalVariables.g_AAMInstallPath");
                                    GlobalVariables.g_AAM_Database = GlobalVariables.g_AAMInstallPath + "\\AAM.db";
                                }
                            }
                            else if (GlobalVariables.g_SqlType == MySQLType.SQLServerCompact)
                            {

                                if (GlobalVariables.g_eOmegaServiceType == EngineType.SECONDARY_GENERATOR)
                                    GlobalVariables.g_AAM_Database = GlobalVariables.GetOmegaDatabase();
                                else
                                {
                                    if (string.IsNullOrEmpty(GlobalVariables.g_AAMInstallPath))
                                        throw new MyUserException("Internal Error: Empty - GlobalVariables.g_AAMInstallPath");
                                    GlobalVariables.g_AAM_Database = GlobalVariables.g_AAMInstallPath + "\\AAM.sdf";
                                }
                            }
                        }

                        // Resolves the AOF database the same way as AAM: AOF.db or AOF.sdf under
                        // g_AOFInstallPath, or GetOmegaDatabase for a secondary generator. It is
                        // likewise skipped when a value is already set.
                        if (string.IsNullOrEmpty(GlobalVariables.g_AOF_Database))
                        {
                            if (GlobalVariables.g_SqlType == MySQLType.SQLite)
                            {

                                if (GlobalVariables.g_eOmegaServiceType == EngineType.SECONDARY_GENERATOR)
                                    GlobalVariables.g_AOF_Database = GlobalVariables.GetOmegaDatabase();
                                else
                                {
                                    if (string.IsNullOrEmpty(GlobalVariables.g_AOFInstallPath))
                                        throw new MyUserException("Internal Error: Empty - GlobalVariables.g_AOFInstallPath");
                                    GlobalVariables.g_AOF_Database = GlobalVariables.g_AOFInstallPath + "\\AOF.db";
                                }
                            }
                            else if (GlobalVariables.g_SqlType == MySQLType.SQLServerCompact)
                            {

                                if (GlobalVariables.g_eOmegaServiceType == EngineType.SECONDARY_GENERATOR)
                                    GlobalVariables.g_AOF_Database = GlobalVariables.GetOmegaDatabase();
                                else
                                {
                                    if (string.IsNullOrEmpty(GlobalVariables.g_AOFInstallPath))
                                        throw new MyUserException("Internal Error: Empty - GlobalVariables.g_AOFInstallPath");
                                    GlobalVariables.g_AOF_Database = GlobalVariables.g_AOFInstallPath + "\\AOF.sdf";
                                }
                            }
                        }

                        // Runs after every database path has been settled and before the first
                        // PelvatraGSO_COPIA access in this branch. The fresh-install branch makes
                        // the same call after setting its own paths.
                        InitializeCOPIA();

                        // Called before the first query on OmegaMotorTable, which comes next.
                        PelvatraGSO_COPIA.CheckObjectDB<OmegaMotorTable>(true);
                        // The cluster name is taken from the first OmegaMotorTable row only when
                        // none was supplied, and only for primary and secondary generators. An
                        // empty table or an empty cluster column leaves g_ClusterName empty.
                        if (string.IsNullOrEmpty(GlobalVariables.g_ClusterName))
                        {
                            if (GlobalVariables.g_eOmegaServiceType == EngineType.PRIMARY_GENERATOR ||
                                GlobalVariables.g_eOmegaServiceType == EngineType.SECONDARY_GENERATOR)
                            {
                                var omegaMotorRow = PelvatraGSO_COPIA.Query<OmegaMotorTable>(null).FirstOrDefault();
                                if (!string.IsNullOrEmpty(omegaMotorRow?.cluster))
                                {
                                    GlobalVariables.g_ClusterName = omegaMotorRow.cluster;
                                }
                            }
                        }

                        // Skipped when only this engine is being upgraded. Otherwise every other
                        // engine row is considered. The row whose name matches EngineName,
                        // compared case-insensitively, is this machine and is passed over. A row
                        // is upgraded when its version differs from ProductVersion, or always when
                        // g_forceUpgradeAllEngine is set. Example: rows A at the current version,
                        // B at an older one, and this engine; only B is upgraded unless forced.
                        if (!GlobalVariables.g_bSingleUpgrade)
                        {
                            GlobalVariables.g_fnShowProgress?.Invoke(1, "Querying {0} installed Pooled Generators...", "Pelvatra Omega");

                            try
                            {
                                using (var db = PelvatraGSO_COPIA.GetDbContext())
                                {
                                    // The anonymous projection is materialised with ToList, so the
                                    // query finishes before any UpgradeOmega call runs inside the
                                    // loop.
                                    foreach (var motor_tables in (from m in db.omegamotors
                                                                select new
                                                                {
                                                                    m.name,
                                                                    m.NETBIOS,
                                                                    m.home_path,
                                                                    m.share,
                                                                    m.version
                                                                }).ToList())
                                    {
                                        if (String.Compare(motor_tables.name, GlobalVariables.EngineName, true) != 0)
                                        {
                                            if (GlobalVariables.g_forceUpgradeAllEngine || motor_tables.version != GlobalVariables.ProductVersion)
                                            {
                                                UpgradeOmega(motor_tables.name, motor_tables.NETBIOS, motor_tables.home_path, motor_tables.share, fileList);
                                            }
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {

                                // A failure in the query or in any UpgradeOmega call lands here
                                // and is reported as a database read error. Engines later in the
                                // list are then not attempted.
                                throw new System.ApplicationException(String.Format("Could not read engine database. Error: {0}", ex.ExceptionToString()));
                            }
                        }

                        //  in Assistant mode, we don't install relator rule check
                        if (GlobalVariables.g_eOmegaServiceType == EngineType.PRIMARY_GENERATOR && !DetectTSA())
                        {
                            // Runs only on a primary generator when DetectTSA returns false. Every
                            // non-test relator is checked. When one has a rule with an empty
                            // assembly_prefix whose name starts with CERT_, each of its monitoring
                            // groups is examined in mgroup order. The upgrade is refused when any
                            // remaining node of a group is an entity with at least one licensed
                            // product.
                            InitializeAAMCOPIA();
                            using (var db = PelvatraOmega_COPIA.GetDbContext())
                            {
                                foreach (var r in (from m in db.omegarelators
                                                   where !m.testmode // NOT TEST MODE
                                                   select m).ToList())
                                {
                                    if (r.omegarelatorrules.Any(m => String.IsNullOrEmpty(m.assembly_prefix) && m.rule.StartsWith("CERT_")))
                                    {
                                        // need SSL Certificate Check
                                        // find the netowrk of production relator rule
                                        foreach (var mm in (from m in r.omegarelatormgroups
                                                            orderby m.mgroup
                                                            select m).ToList())
                                        {
                                            // A null exclusion list and an empty one both leave
                                            // the node list untouched, because the ?.Count test
                                            // fails for null.
                                            List<string> nodesToExclude = null;
                                            if (mm.exclude_nodes != null)
                                            {
                                                // exclude_nodes is a comma-separated list. Each
                                                // entry is trimmed and upper-cased, so " ab, Cd "
                                                // gives AB and CD. Except then uses ordinary string
                                                // equality, so a node is removed only where its name
                                                // matches one of these upper-cased forms exactly.
                                                nodesToExclude = Array.ConvertAll(mm.exclude_nodes.Split(new char[] { ',' }), p => p.Trim().ToUpper()).ToList();
                                            }

                                            using (QuaroViaContext dbaa = PelvatraAtlas_COPIA.GetDbContext())
                                            {
                                                // A new QuaroViaContext is opened and disposed for
                                                // each monitoring group.
                                                var nodes = dbaa.GetNodesOfMonitoringGroup(mm.mgroup);
                                                if (nodesToExclude?.Count > 0)
                                                {
                                                    nodes = nodes.Except(nodesToExclude).ToList();
                                                }
                                                // The first matching entity throws at once. The
                                                // method then leaves through the outer catch before
                                                // the services are stopped, so the existing
                                                // installation stays running.
                                                if (dbaa.entitys.Where(m => nodes.Contains(m.name) && m.entitylicensedproducts.Any()).Any())
                                                {
                                                    throw new MyUserException(
                                                        "SSL Certificate Rule is used in production Relator. Pelvatra TSA must be installed to function properly."
                                                    );
                                                }
                                            }

                                        }
                                    }
                                }
                            }
                        }
                    }

                    // stop the service
                    GlobalVariables.g_fnShowProgress?.Invoke(1, "Uninstall Pelvatra Omega GMSA Executor services");
                    // Every upgrade reaches this point, offload generators included. The GMSA
                    // executor services for g_EngineAlias are removed first. Then the main service
                    // is stopped, and the pause of Constants.PauseAfterServiceStopped follows
                    // before any file is replaced.
                    GMSAExecutorExtension.UninstallAllGMSAServices(GlobalVariables.g_EngineAlias, null);

                    GlobalVariables.g_fnShowProgress?.Invoke(5, "Stopping Windows service '" + GlobalVariables.OmegaServiceDisplayName + "'");
                    log.InfoFormat("Stopping {0} at machine {1}...", GlobalVariables.OmegaServiceDisplayName, Environment.MachineName);
                    ServiceInstaller.StopService(Environment.MachineName, GlobalVariables.OmegaServiceName, true);
                    System.Threading.Thread.Sleep(Constants.PauseAfterServiceStopped);
                    GlobalVariables.g_fnShowProgress?.Invoke(10, "Stopped Windows service '" + GlobalVariables.OmegaServiceDisplayName + "'");
                    log.InfoFormat("Successfully stopped {0} at machine {1}", GlobalVariables.OmegaServiceDisplayName, Environment.MachineName);
                }
                else if (GlobalVariables.g_eOmegaServiceType != EngineType.OFFLOAD_GENERATOR)
                {
                    if (GlobalVariables.g_SqlType == MySQLType.SQLite)
                    {
                        GlobalVariables.g_SqlDatabase =
                            GlobalVariables.g_Omega_Database = Path.Combine(GlobalVariables.g_OmegaInstallPath, "PelvatraOmega.db");
                        // An existing file is deleted only when this is the first motor and a
                        // clean database was requested. A failed delete throws with the file path
                        // and the exception text.
                        if (GlobalVariables.g_bFirstMotor && File.Exists(GlobalVariables.g_Omega_Database) && GlobalVariables.g_bCleanDatabase)
                        {
                            try
                            {
                                File.Delete(GlobalVariables.g_SqlDatabase);
                            }
                            catch (Exception ex)
                            {
                                throw new MyUserException("Failed to delete database: {0} ({1})", GlobalVariables.g_SqlDatabase, ex.ExceptionSimpleToString());
                            }
                        }
                        // The SIEM database follows the same rule as the main one: same folder,
                        // same extension choice, and deleted under the same three conditions.
                        GlobalVariables.g_SIEM_Database =
                            Path.Combine(GlobalVariables.g_OmegaInstallPath, "PelvatraSIEMComplete.db");
                        if (GlobalVariables.g_bFirstMotor && File.Exists(GlobalVariables.g_SIEM_Database) && GlobalVariables.g_bCleanDatabase)
                        {
                            try
                            {
                                File.Delete(GlobalVariables.g_SIEM_Database);
                            }
                            catch (Exception ex)
                            {
                                throw new MyUserException("Failed to delete database: {0} ({1})", GlobalVariables.g_SIEM_Database, ex.ExceptionSimpleToString());
                            }
                        }
                    }
                    else if (GlobalVariables.g_SqlType == MySQLType.SQLServerCompact)
                    {
                        // Same as the SQLite case, with .sdf files. Any other g_SqlType leaves all
                        // three database globals unchanged.
                        GlobalVariables.g_SqlDatabase =
                            GlobalVariables.g_Omega_Database = Path.Combine(GlobalVariables.g_OmegaInstallPath, "PelvatraOmega.sdf");
                        if (GlobalVariables.g_bFirstMotor && File.Exists(GlobalVariables.g_SqlDatabase) && GlobalVariables.g_bCleanDatabase)
                        {
                            try
                            {
                                File.Delete(GlobalVariables.g_SqlDatabase);
                            }
                            catch (Exception ex)
                            {
                                throw new MyUserException("Failed to delete database: {0} ({1})", GlobalVariables.g_SqlDatabase, ex.ExceptionSimpleToString());
                            }
                        }
                        GlobalVariables.g_SIEM_Database =
                            Path.Combine(GlobalVariables.g_OmegaInstallPath, "PelvatraSIEMComplete.sdf");
                        if (GlobalVariables.g_bFirstMotor && File.Exists(GlobalVariables.g_SIEM_Database) && GlobalVariables.g_bCleanDatabase)
                        {
                            try
                            {
                                File.Delete(GlobalVariables.g_SIEM_Database);
                            }
                            catch (Exception ex)
                            {
                                throw new MyUserException("Failed to delete database: {0} ({1})", GlobalVariables.g_SIEM_Database, ex.ExceptionSimpleToString());
                            }
                        }
                    }

                    // Runs after the paths above are set. Offload generators on a fresh install
                    // never call it.
                    InitializeCOPIA();
                }

                // AAM and AOF are installed only on primary generators, on install and upgrade
                // alike. g_BaseProgressPer grows by 15 after each one.
                if (GlobalVariables.g_eOmegaServiceType == EngineType.PRIMARY_GENERATOR)
                {
                    InstallAAM();
                    GlobalVariables.g_BaseProgressPer += 15;
                    InstallAOF();
                    GlobalVariables.g_BaseProgressPer += 15;
                }

                // The share is created only on a fresh install. An upgrade keeps the existing
                // share and its access entries. The read and full-control user lists are passed as
                // arrays.
                if (!GlobalVariables.g_bOmegaInstalled)
                {
                    List<string> readUserList, fullControlUserList;
                    GetDomainUsersShareACE(out readUserList, out fullControlUserList);
                    Utilities.PrepareShareFolder(GlobalVariables.g_OmegaInstallPath, GetOmegaShare(), "Pelvatra Omega share", readUserList.ToArray(), fullControlUserList.ToArray());
                }

                // Second call, made after the upgrade or install database steps and before the new
                // product files are copied.
                RalriTor.MyDbModelStore.RemoveEdmx(installPath);
                // remove the 'package.patch' file
                try
                {
                    // Errors are ignored. File.Delete already does nothing when the file is
                    // absent, so the empty catch only swallows other failures, such as a locked
                    // file.
                    File.Delete(Path.Combine(installPath, "package.patch"));
                }
                catch { }

                // Copies the list built at the top, common files plus the license text, into the
                // install path. g_OmegaVersion is passed as well.
                OmegaSetupHelper.CopyProductFiles("OMEGA", installPath, fileList, GlobalVariables.g_OmegaVersion);

                // These files come from the OTHERS subfolder of the input path rather than the
                // product folder. Each one is copied with overwrite unless IsFileNotToCopy says
                // otherwise for this install path and version.
                var extra_files = new List<string>();
                extra_files.Add("DravaZa.exe");
                extra_files.Add("DravaZa.exe.config");
                extra_files.Add("nginx-1.17.10.zip");
                extra_files.Add("SelreNia_bin.zip");
                foreach (string filename in extra_files)
                {
                    if (!OmegaSetupHelper.IsFileNotToCopy(filename, installPath, GlobalVariables.g_OmegaVersion))
                    {
                        File.Copy(Path.Combine(inputPath, "OTHERS", filename), Path.Combine(installPath, filename), true);
                    }
                }

                // wwwroot files
                if (GlobalVariables.g_eOmegaServiceType == EngineType.PRIMARY_GENERATOR)
                {
                    // Only primary generators clear wwwroot. The true argument's effect is decided
                    // inside ClearDirectory.
                    OmegaSetupHelper.ClearDirectory(Path.Combine(installPath, "wwwroot"), true);
                }

                // remove Microsoft.Identity.Client.dll installed in the root folder instead of the OMEGA folder
                {
                    // A copy of this library left in the install root is removed. A failed delete
                    // is ignored, and the install goes on.
                    var fileFullPath = Path.Combine(installPath, "Microsoft.Identity.Client.dll");
                    if (File.Exists(fileFullPath))
                    {
                        try
                        {
                            File.Delete(fileFullPath);
                        }
                        catch { }
                    }
                }

                // extract .NET Microsoft.Graph DLLs
                ExtractMSGraphEmailDll(installPath);

                // Cleared on every generator type, unlike wwwroot.
                OmegaSetupHelper.ClearDirectory(Path.Combine(installPath, ".local-chromium"), true);

                // A fresh install configures both executables. An upgrade calls
                // CleanConfigureOmegaSvcExe instead.
                if (!GlobalVariables.g_bOmegaInstalled)
                {
                    // configure file mapping
                    ConfigureOmegaSvcExe();
                    ConfigureOmegaSvcMainExe();
                }
                else
                {
                    CleanConfigureOmegaSvcExe();
                }

                // GAC installation errors do not fail the setup; they are shown through
                // g_fnDisplayMessage. Because the loop sits inside the try, the first failing DLL
                // stops the remaining ones from being attempted.
                try
                {
                    var publish = new System.EnterpriseServices.Internal.Publish();
                    foreach (var dllName in GacDlls)
                    {
                        GlobalVariables.g_fnShowProgress?.Invoke(50, "Installing GAC DLL: " + dllName);

                        // Each GAC DLL name is resolved directly under the input path, not under a
                        // product subfolder.
                        var fname = Path.Combine(inputPath, dllName);
                        publish.GacInstall(fname);

                        log.InfoFormat("Successfully installed {0} to GAC", dllName);
                    }
                }
                catch (Exception ex)
                {
                    GlobalVariables.g_fnDisplayMessage("Failed to install GAC Dlls ({0})", ex.ExceptionToString());
                }

                // initialize database
                if (GlobalVariables.g_operation == SetupOper.SETUP_INSTALL || GlobalVariables.g_operation == SetupOper.SETUP_UPGRADE)
                {
                    // Database preparation runs for install and upgrade operations only, and never
                    // on offload generators.
                    if (GlobalVariables.g_eOmegaServiceType != EngineType.OFFLOAD_GENERATOR)
                    {
                        GlobalVariables.g_fnShowProgress?.Invoke(51, "Preparing Pelvatra Omega SQL database...");
                        // A clean database is used only on an install of the first motor with
                        // g_bCleanDatabase set. Any upgrade gives false.
                        bool clean = GlobalVariables.g_operation == SetupOper.SETUP_INSTALL && GlobalVariables.g_bFirstMotor && GlobalVariables.g_bCleanDatabase;
                        if (GlobalVariables.g_eOmegaServiceType == EngineType.SECONDARY_GENERATOR)
                        {
                            // A secondary generator opens the AAM context and prepares the shared
                            // database before its own database is prepared.
                            InitializeAAMCOPIA();
                            //  Check SHARE DB
                            PrepareShareDatabase(clean, true);

                        }
                        PrepareOmegaDatabase(clean);

                        // Applies only to upgrades from a version that CompareOmegaVersion ranks
                        // below 2.2.2409.13. Every workflow's final_status_one_up_all_up is reset
                        // to null, and SaveChanges runs inside the loop, once for each row.
                        if (GlobalVariables.g_operation == SetupOper.SETUP_UPGRADE &&
                            GlobalVariables.g_OmegaVersion.CompareOmegaVersion("2.2.2409.13") < 0)
                        {
                            using (var db = PelvatraOmega_COPIA.GetDbContext())
                            {
                                foreach (var workflow in (from m in db.omegaworkflows select m).ToList())
                                {
                                    workflow.final_status_one_up_all_up = default(bool?);
                                    db.SaveChanges();
                                }
                            }
                        }
                    }
                }

                // Registry product entries are written only on install. An upgrade keeps the
                // entries already present.
                if (GlobalVariables.g_operation == SetupOper.SETUP_INSTALL)
                {
                    // configure product registry entries
                    GlobalVariables.g_fnShowProgress?.Invoke(80, "Configuring product system registry entries...");

                    // Same suffix rule as the upgrade registry path, applied to the bare root
                    // name. The assistant flag is true only for offload generators.
                    var rootKeyPath = "PELVATRA_OMEGA";
                    if (GlobalVariables.g_eOmegaServiceType == EngineType.SECONDARY_GENERATOR)
                        rootKeyPath += "@DAUGHTER";
                    bool assistant = GlobalVariables.g_eOmegaServiceType == EngineType.OFFLOAD_GENERATOR;
                    // When g_Omega_Database was set, g_SqlDatabase is synced to it before
                    // ConfigureProducts runs. Otherwise, as on offload generators, g_SqlDatabase
                    // keeps its earlier value.
                    if (!string.IsNullOrEmpty(GlobalVariables.g_Omega_Database))
                    {
                        GlobalVariables.g_SqlDatabase = GlobalVariables.g_Omega_Database;
                    }
                    // A false result is logged as fatal and aborts the install through the outer
                    // catch.
                    if (!OmegaSetupHelper.ConfigureProducts(GlobalVariables.g_OmegaInstallPath, rootKeyPath, false, assistant))
                    {
                        log.Fatal("Could not configure product registry entries");
                        throw new System.ApplicationException("Product configuration failed");
                    }
                }

                // Runs on primary generators only. ALLOWED_SYSTEM_EVENTS is written as {default}
                // only on a fresh install, so an upgrade keeps the stored value.
                // PELVATRA_FREE_MONITORING is rewritten every time, as 1 or 0 from
                // g_EnablePelvatraFreeMonitoring.
                if (GlobalVariables.g_eOmegaServiceType == EngineType.PRIMARY_GENERATOR)
                {
                    // save ALLOWED_SYSTEM_EVENTS
                    if (!GlobalVariables.g_bOmegaInstalled)
                        DaldeMex.Helper.SetCommonMobarStringValue("ALLOWED_SYSTEM_EVENTS", "{default}");

                    // save PELVATRA_FREE_MONITORING
                    DaldeMex.Helper.SetCommonMobarIntValue("PELVATRA_FREE_MONITORING", (GlobalVariables.g_EnablePelvatraFreeMonitoring ? 1 : 0));

                    GlobalVariables.g_fnShowProgress?.Invoke(90, "*** Enabled Pelvatra Free Auto-Monitoring feature");
                }
                // install service
                if (!GlobalVariables.g_bOmegaInstalled)
                {
                    // Fresh install: the service is registered, with PelmeRo.exe under the install
                    // path as its executable.
                    GlobalVariables.g_fnShowProgress?.Invoke(95, "Installing Windows service '" + GlobalVariables.OmegaServiceDisplayName + "'...");

                    // The service executable path is built from g_OmegaInstallPath rather than
                    // installPath, so it carries no doubled separator.
                    var serviceFullPath = Path.Combine(GlobalVariables.g_OmegaInstallPath, "PelmeRo.exe");

                    // For a gMSA a trailing $ is appended when missing, so svcX becomes svcX$
                    // while svcX$ stays the same. No password is passed for a gMSA; otherwise
                    // g_ServicePassword is used.
                    var user = GlobalVariables.g_bUseGMSA && !GlobalVariables.g_ServiceAcct.EndsWith("$") ?
                        GlobalVariables.g_ServiceAcct + "$" : GlobalVariables.g_ServiceAcct;
                    var password = GlobalVariables.g_bUseGMSA ? null : GlobalVariables.g_ServicePassword;
                    // assign logonAsService rights to user.
                    // reference: http://stackoverflow.com/questions/19465786/running-windows-service-as-network-service

                    AssignUserRights.GrantLogonAsServiceRights(user);

                    // install Pelvatra Omega service
                    ServiceInstaller.InstallAndStart(
                        Environment.MachineName,
                        GlobalVariables.OmegaServiceName,
                        GlobalVariables.OmegaServiceDisplayName,
                        serviceFullPath,
                        GlobalVariables.OmegaServiceDescription,
                        user,
                        password,
                        3, // Automatic
                        false,
                        true,
                        30,
                        true
                    );

                }
                else
                {
                    // On upgrade the logon-as-service right is granted again only when an account
                    // is known, with the same $ rule for a gMSA. The local service is then started
                    // with a 30 timeout argument.
                    if (!string.IsNullOrEmpty(GlobalVariables.g_ServiceAcct))
                    {
                        AssignUserRights.GrantLogonAsServiceRights(GlobalVariables.g_bUseGMSA && !GlobalVariables.g_ServiceAcct.EndsWith("$") ?
                            GlobalVariables.g_ServiceAcct + "$" : GlobalVariables.g_ServiceAcct);
                    }
                    ServiceInstaller.StartService(Environment.MachineName, GlobalVariables.OmegaServiceName, true, 30);

                    // Unless this is an offload generator or a single upgrade, the other engines
                    // listed in omegamotors are started as well. This machine's own row is skipped
                    // by the same case-insensitive name test used for upgrading.
                    if (GlobalVariables.g_eOmegaServiceType != EngineType.OFFLOAD_GENERATOR && !GlobalVariables.g_bSingleUpgrade)
                    {
                        try
                        {
                            using (var db = PelvatraGSO_COPIA.GetDbContext())
                            {
                                foreach (var motor_tables in (from m in db.omegamotors
                                                              select new
                                                              {
                                                                  m.name,
                                                                  m.NETBIOS,
                                                                  m.home_path,
                                                                  m.share,
                                                                  m.version
                                                              }).ToList())
                                {
                                    if (String.Compare(motor_tables.name, GlobalVariables.EngineName, true) != 0)
                                    {
                                        string serverName, internalEngine;
                                        // NETBIOS decides where each service lives. When it is
                                        // empty or equal to the name, ignoring case, the name is
                                        // the server and the internal engine string is empty.
                                        // Otherwise NETBIOS is the server and the name is the
                                        // internal engine. Example: name ENG2 with NETBIOS HOST7
                                        // starts the service on HOST7, with ENG2 as the internal
                                        // engine.
                                        if (String.IsNullOrEmpty(motor_tables.NETBIOS))
                                        {
                                            serverName = motor_tables.name;
                                            internalEngine = String.Empty;
                                        }
                                        else if (String.Compare(motor_tables.NETBIOS, motor_tables.name, true) == 0)
                                        {
                                            serverName = motor_tables.name;
                                            internalEngine = String.Empty;
                                        }
                                        else
                                        {
                                            serverName = motor_tables.NETBIOS;
                                            internalEngine = motor_tables.name;
                                        }

                                        // The base service names come from this machine's service
                                        // type, not from the row. A secondary generator therefore
                                        // starts secondary-generator services on every listed
                                        // engine.
                                        string serviceInternalName = DrareVel.Utilities.GetServiceInternalString((GlobalVariables.g_eOmegaServiceType == EngineType.SECONDARY_GENERATOR) ? "PelvatraSecondaryGeneratorService" : "PelvatraOmegaService", internalEngine);
                                        string serviceDisplayName = DrareVel.Utilities.GetServiceDisplayString((GlobalVariables.g_eOmegaServiceType == EngineType.SECONDARY_GENERATOR) ? "Pelvatra Omega Secondary Generator" : "Pelvatra Omega", internalEngine);

                                        ServiceInstaller.StartService(serverName, serviceInternalName, true, 30);
                                        GlobalVariables.g_fnShowProgress?.Invoke(99, "Started Windows service '" + serviceDisplayName + "' at " + serverName);
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {

                            // A failure to start any remote service also ends up here, reported as
                            // a database read error, and the engines after it are not started.
                            throw new System.ApplicationException(String.Format("Could not read engine database. Error: {0}", ex.ExceptionToString()));
                        }
                    }
                }

                // Final progress step. It is reported for install and upgrade alike.
                GlobalVariables.g_fnShowProgress?.Invoke(100, "Started Windows service '" + GlobalVariables.OmegaServiceDisplayName + "'");

                // The summary is framed by LogSeparator lines. It names the input file only when
                // g_ParentPath is set, and says "upgraded" or "installed" depending on
                // g_bOmegaInstalled.
                var logMessage = LogSeparator + Environment.NewLine + Environment.NewLine;
                if (!string.IsNullOrEmpty(GlobalVariables.g_ParentPath))
                {
                    logMessage += string.Format("Input file: {0}", GlobalVariables.g_ParentPath);
                }

                logMessage += Environment.NewLine +
                    string.Format("Successfully {2} {0} at machine {1}", GlobalVariables.OmegaServiceDisplayName, Environment.MachineName,
                    GlobalVariables.g_bOmegaInstalled ? "upgraded" : "installed");

                // Pelvatra Free Edition log
                if (NorriTix.GlobalVariables.g_EmailLog && !String.IsNullOrEmpty(NorriTix.GlobalVariables.g_LicenseCompany))
                {
                    // Upload problems are only logged. The install has already succeeded, so a
                    // failure here does not throw.
                    try
                    {
                        string relatedUrl, absoluteUrl;
                        // The related and absolute URLs returned by EmailSetupLog are appended to
                        // the summary only when the call succeeds.
                        EmailSetupLog(out relatedUrl, out absoluteUrl);

                        logMessage += Environment.NewLine + string.Format("Upload completed: {0}", relatedUrl);
                        logMessage += Environment.NewLine + string.Format("Download link: {0}", absoluteUrl);
                    }
                    catch (Exception ex)
                    {
                        log.ErrorFormat("Failed to upload SETUP log. Exception: {0}", ex.ExceptionSimpleToString());
                    }
                }
                logMessage += Environment.NewLine + Environment.NewLine + LogSeparator;
                // The whole summary is written as one info entry.
                log.Info(logMessage);
            }
            catch (Exception ex)
            {
                // Wraps any exception from the steps above. The product name and the machine name
                // are the format arguments, and ExceptionToString of the cause is appended.
                throw new MyUserException("Could not install {0} at machine {1}. Exception: {2}",
                    "Pelvatra Omega", Environment.MachineName, ex.ExceptionToString());
            }
        }
    }
}
