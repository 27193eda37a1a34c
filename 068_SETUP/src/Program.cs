/*
 * Runs a console setup that installs, upgrades or removes a set of service components, and returns
 * an exit code from MainHelper. Switches and environment variables are parsed into shared static
 * state, mostly the GlobalVariables classes of the referenced libraries plus a few static fields
 * here. Methods pass results by writing and reading those fields rather than by parameters.
 * OmegaSetupCore.Initialize runs first, then argument parsing, then the installed-component test,
 * then SelectProduct, because each step reads what the earlier ones wrote. Status and errors go to
 * log4net through three callbacks handed to Initialize, and a named system mutex is used to detect
 * a second setup instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Diagnostics;
using System.IO;
using System.Threading;

using NorriTix;
using CalneNia;
using PelvatraOmegaRTInfo;

using DrareVel;
using TellaVo;
using TalbeVo;
using log4net;

using GlobalVariables = CalneNia.GlobalVariables;

namespace SETUP
{
    class Program
    {
        #region Data Member

        /// <summary>
        /// Logger named after the declaring type, Program; the status callbacks and all error paths
        /// below write through it.
        /// </summary>
        static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Index into GlobalVariables.g_InstallComponents chosen by /product:, or -1 when none was
        /// given. SelectProduct may replace it, for example turning 0 into 1 or 2 to match the
        /// engine type.
        /// </summary>
        static int g_productSel = -1;
        /// <summary>
        /// Requested operation: 0 install, 1 upgrade, 2 uninstall. It stays -1 when no switch was
        /// given, and SelectProduct then picks install or upgrade from what is already on the
        /// machine.
        /// </summary>
        static int g_opSelect = -1;
        /// <summary>
        /// Set by any /sql_* switch, by /ssce or /sqlite, or by reading SQL settings from the
        /// registry for a later engine; while it is false, MainHelper falls back to SQLite when SQL
        /// is required.
        /// </summary>
        static bool g_bSqlTypeSpecified = false;
        /// <summary>
        /// Set by /show_log; the finally block of MainHelper then opens the log file instead of
        /// only logging its path.
        /// </summary>
        static bool g_bShowLog = false;
        /// <summary>
        /// Starts true and is not reassigned in this class, so LaunchBrowser skips its wait loop
        /// and only prints where the web UI is.
        /// </summary>
        static bool g_bNoBrowser = true;

        #endregion

        #region Misc Arg Processing Functions

        /// <summary>
        /// Fills value from the upper-cased environment variable when it is null or empty, and then
        /// from default_value if it is still empty. A switch therefore wins over the environment,
        /// which wins over the default; an empty /license: falls through to the LICENSE variable. A
        /// null or empty default_value leaves value as the environment lookup left it.
        /// </summary>
        static void GetArgValue(ref string value, string varName, string default_value = null)
        {
            if (string.IsNullOrEmpty(value))
            {
                value = Environment.GetEnvironmentVariable(varName.ToUpper());
            }
            if (string.IsNullOrEmpty(value) && !string.IsNullOrEmpty(default_value))
            {
                value = default_value;
            }
        }
        #endregion

        #region Setup status callback functions

        /// <summary>
        /// Callback handed to OmegaSetupCore.Initialize; messages passed here are logged at Warn
        /// level.
        /// </summary>
        public static void DisplayMessage(String format, params object[] args)
        {
            log.WarnFormat(format, args);
        }

        /// <summary>
        /// Progress callback for OmegaSetupCore.Initialize. percent is ignored; the text is
        /// formatted, logged at Info and returned. A null or empty format returns an empty string
        /// and logs nothing.
        /// </summary>
        public static string ShowProgress(int percent, String format, params object[] args)
        {
            if (String.IsNullOrEmpty(format)) { return string.Empty; }
            // A placeholder with no matching argument makes string.Format throw FormatException,
            // which reaches the caller.
            string text = string.Format(format, args);

            log.Info(text);

            return text;
        }

        /// <summary>
        /// Error callback for OmegaSetupCore.Initialize; it only logs at Error level and does not
        /// stop setup by itself.
        /// </summary>
        public static void ShowErrorMessage(String format, params object[] args)
        {
            log.ErrorFormat(format, args);
        }
        #endregion

        /// <summary>
        /// Engine type requested by /secondary, /daughter, /trusted or /agent, or null when none
        /// was given. MainHelper writes it back into GlobalVariables after the installed-component
        /// test, and only when the engine is not installed.
        /// </summary>
        static EngineType? g_eOmegaServiceTypeSpecified = null;
        /// <summary>
        /// Set by /nginx; MainHelper then takes a short separate path that installs or removes that
        /// component and exits with 0.
        /// </summary>
        static bool g_bInstallNGINX = false;
        /// <summary>
        /// DO NOT call global variables before OmegaSetupCore.Initialize() returns.
        /// </summary>
        public static bool ParseACLArguments(string[] args)
        {
            try
            {
                // Each switch is matched on its lower-cased form, but values are cut from the
                // original string, so their case survives: /Install_Path:D:\Apps stores D:\Apps. A
                // later repeat of a switch overwrites the earlier one, and arguments that match
                // nothing here are skipped. The same array has already gone through
                // OmegaSetupCore.ParseArguments.
                for (int i = 0; i < args.Length; i++)
                {
                    string arg = args[i];
                    if (arg.ToLower() == "/show_log") { g_bShowLog = true; continue; }
                    if (arg.ToLower() == "/install") { g_opSelect = 0; continue; }
                    if (arg.ToLower() == "/upgrade") { g_opSelect = 1; continue; }
                    if (arg.ToLower() == "/uninstall") { g_opSelect = 2; continue; }
                    if (arg.ToLower() == "/lite") { GlobalVariables.g_bLiteLicense = true; continue; }
                    // /secondary and /daughter are synonyms, as are /trusted and /agent. Each sets
                    // both the global engine type and the nullable copy that MainHelper restores
                    // later.
                    if (arg.ToLower() == "/secondary" || arg.ToLower() == "/daughter")
                    { g_eOmegaServiceTypeSpecified = GlobalVariables.g_eOmegaServiceType = EngineType.SECONDARY_GENERATOR; continue; }
                    if (arg.ToLower() == "/trusted" || arg.ToLower() == "/agent") { g_eOmegaServiceTypeSpecified = GlobalVariables.g_eOmegaServiceType = EngineType.OFFLOAD_GENERATOR; continue; }
                    if (arg.ToLower() == "/nginx") { g_bInstallNGINX = true; continue; }
                    if (arg.ToLower().StartsWith("/license:")) { GlobalVariables.g_LicenseFileName = arg.Substring("/license:".Length); continue; }
                    if (arg.ToLower().StartsWith("/install_path:")) { GlobalVariables.g_InstallPath = arg.Substring("/install_path:".Length); continue; }
                    // An account with neither a backslash nor an at sign is qualified with the
                    // local machine name, so svc on machine HOST1 becomes HOST1\svc, while DOM\svc
                    // and svc@dom are kept. Giving either an account or a password switches off
                    // the local service account.
                    if (arg.ToLower().StartsWith("/svc_acct:"))
                    {
                        GlobalVariables.g_ServiceAcct = arg.Substring("/svc_acct:".Length);
                        if (GlobalVariables.g_ServiceAcct.IndexOfAny(new char[] { '\\', '@', }) < 0)
                        {
                            GlobalVariables.g_ServiceAcct = Environment.MachineName + "\\" + GlobalVariables.g_ServiceAcct;
                        }
                        GlobalVariables.g_bUseLocalServiceAccount = false;
                        continue;
                    }
                    if (arg.ToLower().StartsWith("/svc_password:")) { GlobalVariables.g_ServicePassword = arg.Substring("/svc_password:".Length); GlobalVariables.g_bUseLocalServiceAccount = false; continue; }
                    // Every SQL switch sets g_bSqlTypeSpecified, which stops MainHelper from
                    // defaulting to SQLite. Server, database, logon and password on their own do
                    // not change g_SqlType.
                    if (arg.ToLower().StartsWith("/sql_server:")) { g_bSqlTypeSpecified = true; GlobalVariables.g_SqlServer = arg.Substring("/sql_server:".Length); continue; }
                    if (arg.ToLower().StartsWith("/sql_database:")) { g_bSqlTypeSpecified = true; GlobalVariables.g_SqlDatabase = arg.Substring("/sql_database:".Length); continue; }
                    if (arg.ToLower().StartsWith("/sql_logon:")) { g_bSqlTypeSpecified = true; GlobalVariables.g_SqlLogon = arg.Substring("/sql_logon:".Length); continue; }
                    if (arg.ToLower().StartsWith("/sql_password:")) { g_bSqlTypeSpecified = true; GlobalVariables.g_SqlPassword = arg.Substring("/sql_password:".Length); continue; }
                    if (arg.ToLower() == "/ssce") { g_bSqlTypeSpecified = true; GlobalVariables.g_SqlType = MySQLType.SQLServerCompact; continue; }
                    if (arg.ToLower() == "/sqlite") { g_bSqlTypeSpecified = true; GlobalVariables.g_SqlType = MySQLType.SQLite; continue; }
                    // /mother: goes through ParseMotherAlias, which also fills g_MotherAlias; a
                    // /mother_alias: appearing later on the command line overrides that alias.
                    if (arg.ToLower().StartsWith("/mother:")) { GlobalVariables.g_Mother = DrareVel.Utilities.ParseMotherAlias(arg.Substring("/mother:".Length), out GlobalVariables.g_MotherAlias); continue; }
                    if (arg.ToLower().StartsWith("/mother_alias:")) { GlobalVariables.g_MotherAlias = arg.Substring("/mother_alias:".Length); continue; }
                    // Surrounding double quotes are trimmed and the name is compared
                    // case-insensitively with g_InstallComponents; the index of the first match
                    // becomes g_productSel. An unknown name logs the argument and returns false at
                    // once, without reading the remaining arguments, and MainHelper then exits
                    // with 9999.
                    if (arg.ToLower().StartsWith("/product:"))
                    {
                        string product = arg.Substring("/product:".Length);
                        product = product.Trim(new char[] { '"' });

                        bool found = false;
                        for (int j = 0; j < GlobalVariables.g_InstallComponents.Length; j++)
                        {
                            if (string.Compare(GlobalVariables.g_InstallComponents[j], product, true) == 0)
                            {
                                g_productSel = j;
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                        {
                            log.InfoFormat("Invalid argument: {0}", arg);
                            return false;
                        }
                        continue;
                    }
                }
                // g_bRemote is left alone when it already has a value. Otherwise the REMOTE
                // environment variable is parsed with bool.TryParse, so only true or false in any
                // letter case counts, and anything else, including an unset variable, gives false.
                if (GlobalVariables.g_bRemote == null)
                {
                    bool bRemote;
                    if (bool.TryParse(Environment.GetEnvironmentVariable("REMOTE"), out bRemote)) { GlobalVariables.g_bRemote = bRemote; }
                    else { GlobalVariables.g_bRemote = false; }
                }

                GetArgValue(ref GlobalVariables.g_LicenseFileName, "LICENSE");
                GetArgValue(ref NorriTix.GlobalVariables.g_InputPath, "INPUT_PATH");
                GetArgValue(ref GlobalVariables.g_InstallPath, "INSTALL_PATH", "C:\\Pelvatra");
                GetArgValue(ref GlobalVariables.g_ServiceAcct, "SERVICE_ACCOUNT", Environment.UserDomainName + "\\" + Environment.UserName);
                GetArgValue(ref GlobalVariables.g_ServicePassword, "SERVICE_PASSWORD");

                GetArgValue(ref NorriTix.GlobalVariables.g_SqlServer, "SQL_SERVER");
                GetArgValue(ref NorriTix.GlobalVariables.g_SqlDatabase, "SQL_DATABASE");
                GetArgValue(ref NorriTix.GlobalVariables.g_SqlLogon, "SQL_LOGON");
                GetArgValue(ref NorriTix.GlobalVariables.g_SqlPassword, "SQL_PASSWORD");

                GetArgValue(ref GlobalVariables.g_ClusterName, "OMEGA_CLUSTER");
                GetArgValue(ref GlobalVariables.g_Mother, "MOTHER_ENGINE_MACHINE");
                GetArgValue(ref GlobalVariables.g_MotherAlias, "MOTHER_ENGINE_ALIAS");
                return true;
            }
            catch (Exception ex)
            {
                // Any exception while parsing is logged as fatal with its stack trace and turns
                // into a false return.
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
            return false;
        }

        /// <summary>
        /// Reconciles the requested operation with the product index and the installed flags, and
        /// returns false when they conflict. It reads g_bOmegaInstalled, g_bAAMInstalled and
        /// g_bAOFInstalled, so it must run after the installed-component test. It writes
        /// g_productSel, g_opSelect, g_operation and the g_bDo* flags that Install, Upgrade and
        /// Uninstall act on. Indices 0 to 2 go with the engine types, 3, 5 and 6 form one group,
        /// and 4 is handled alone.
        /// </summary>
        static bool SelectProduct()
        {
            switch (g_opSelect)
            {
                case 0:
                    switch (g_productSel)
                    {
                        case 0:
                        case 1:
                        case 2:
                            // Install requested: an installed engine blocks indices 0 to 2.
                            // Otherwise the index and the engine type are made to agree.
                            if (GlobalVariables.g_bOmegaInstalled)
                            {
                                log.WarnFormat("{0} already installed on Generator: {1}", GlobalVariables.OmegaServiceDisplayName, GlobalVariables.EngineName);
                                return false;
                            }
                            else
                            {
                                var msvcType = GlobalVariables.g_eOmegaServiceType;
                                // Index 0 follows the engine type from the command line: with
                                // /secondary it becomes 1 and with /trusted it becomes 2. Indices
                                // 1 and 2 instead force the engine type, and fail when the other
                                // type was requested, for example index 1 together with /agent.
                                if (g_productSel == 0)
                                {
                                    if (msvcType == EngineType.SECONDARY_GENERATOR) { g_productSel = 1; }
                                    else if (msvcType == EngineType.OFFLOAD_GENERATOR) { g_productSel = 2; }
                                }
                                else if (g_productSel == 1)
                                {
                                    if (msvcType == EngineType.OFFLOAD_GENERATOR) { log.Error("Select product name does not match argument '/OFFLOAD_GENERATOR'"); return false; }
                                    GlobalVariables.g_eOmegaServiceType = EngineType.SECONDARY_GENERATOR;
                                }
                                else if (g_productSel == 2)
                                {
                                    if (msvcType == EngineType.SECONDARY_GENERATOR) { log.Error("Select product name does not match argument '/daughter'"); return false; }
                                    GlobalVariables.g_eOmegaServiceType = EngineType.OFFLOAD_GENERATOR;
                                }
                            }
                            break;
                        // Indices 3, 5, 6 and 4 are refused when g_bAAMInstalled is set; these
                        // install branches set no g_bDo* flags.
                        case 3:
                        case 5:
                        case 6:
                            if (GlobalVariables.g_bAAMInstalled)
                            {
                                log.WarnFormat("{0} already installed on Generator: {1}", "Pelvatra Alert Mechanism", GlobalVariables.EngineName);
                                return false;
                            }
                            break;
                        case 4:
                            if (GlobalVariables.g_bAAMInstalled)
                            {
                                log.WarnFormat("{0} already installed on Generator: {1}", "Pelvatra Forecaster", GlobalVariables.EngineName);
                                return false;
                            }
                            break;

                        // No product given for an install: the index follows the engine type,
                        // PRIMARY_GENERATOR to 0, SECONDARY_GENERATOR to 1, OFFLOAD_GENERATOR to 2
                        // and anything else to 0, unless the engine is already installed.
                        default:
                            if (!GlobalVariables.g_bOmegaInstalled)
                            {
                                switch (GlobalVariables.g_eOmegaServiceType)
                                {
                                    case EngineType.PRIMARY_GENERATOR:
                                        g_productSel = 0;
                                        break;
                                    case EngineType.SECONDARY_GENERATOR:
                                        g_productSel = 1;
                                        break;
                                    case EngineType.OFFLOAD_GENERATOR:
                                        g_productSel = 2;
                                        break;
                                    default:
                                        g_productSel = 0;
                                        break;
                                }
                            }
                            else
                            {
                                log.WarnFormat("{0} already installed on Generator: {1}", GlobalVariables.OmegaServiceDisplayName, GlobalVariables.EngineName);
                                return false;
                            }
                            break;
                    }
                    break;
                // Upgrade and uninstall need the chosen component to be present, and each branch
                // copies an installed flag into a g_bDo* flag. Without a product, all three g_bDo*
                // flags mirror what is installed, so every installed part is upgraded or removed.
                case 1:
                case 2:
                    switch (g_productSel)
                    {
                        case 0:
                        case 1:
                        case 2:
                            if (!GlobalVariables.g_bOmegaInstalled)
                            {
                                log.WarnFormat("{0} is not installed on Generator: {1}", GlobalVariables.OmegaServiceDisplayName, GlobalVariables.EngineName);
                                return false;
                            }
                            GlobalVariables.g_bDoOmega = GlobalVariables.g_bOmegaInstalled;
                            break;
                        case 3:
                        case 5:
                        case 6:
                            if (!GlobalVariables.g_bAAMInstalled)
                            {
                                log.WarnFormat("{0} is not installed on Generator: {1}", "Pelvatra Alert Mechanism", GlobalVariables.EngineName);
                                return false;
                            }
                            GlobalVariables.g_bDoAAM = GlobalVariables.g_bAAMInstalled;
                            break;
                        case 4:
                            if (!GlobalVariables.g_bAAMInstalled)
                            {
                                log.WarnFormat("{0} is not installed on Generator: {1}", "Pelvatra Forecaster", GlobalVariables.EngineName);
                                return false;
                            }
                            GlobalVariables.g_bDoAOF = GlobalVariables.g_bAOFInstalled;
                            break;

                        default:
                            GlobalVariables.g_bDoAAM = GlobalVariables.g_bAAMInstalled;
                            GlobalVariables.g_bDoAOF = GlobalVariables.g_bAOFInstalled;
                            GlobalVariables.g_bDoOmega = GlobalVariables.g_bOmegaInstalled;
                            break;
                    }
                    break;

                // No operation switch: the chosen component is installed when absent and upgraded
                // when present, and g_opSelect and g_operation are set to match. For an install
                // the g_bDo* flags are the negated installed flags, so only missing parts are
                // added; for an upgrade they equal the installed flags.
                default:
                    switch (g_productSel)
                    {
                        case 0:
                        case 1:
                        case 2:
                            if (!GlobalVariables.g_bOmegaInstalled)
                            {
                                g_opSelect = 0;
                                GlobalVariables.g_operation = SetupOper.SETUP_INSTALL;
                                GlobalVariables.g_bDoAAM = !GlobalVariables.g_bAAMInstalled;
                                GlobalVariables.g_bDoAOF = !GlobalVariables.g_bAOFInstalled;
                                GlobalVariables.g_bDoOmega = !GlobalVariables.g_bOmegaInstalled;
                            }
                            else
                            {
                                g_opSelect = 1;
                                GlobalVariables.g_operation = SetupOper.SETUP_UPGRADE;
                                GlobalVariables.g_bDoAAM = GlobalVariables.g_bAAMInstalled;
                                GlobalVariables.g_bDoAOF = GlobalVariables.g_bAOFInstalled;
                                GlobalVariables.g_bDoOmega = GlobalVariables.g_bOmegaInstalled;
                            }
                            break;
                        case 3:
                        case 5:
                        case 6:
                            if (!GlobalVariables.g_bAAMInstalled)
                            {
                                g_opSelect = 0;
                                GlobalVariables.g_operation = SetupOper.SETUP_INSTALL;
                                GlobalVariables.g_bDoAAM = !GlobalVariables.g_bAAMInstalled;
                            }
                            else
                            {
                                g_opSelect = 1;
                                GlobalVariables.g_operation = SetupOper.SETUP_UPGRADE;
                                GlobalVariables.g_bDoAAM = GlobalVariables.g_bAAMInstalled;
                            }
                            break;
                        case 4:
                            if (!GlobalVariables.g_bAAMInstalled)
                            {
                                g_opSelect = 0;
                                GlobalVariables.g_operation = SetupOper.SETUP_INSTALL;
                                GlobalVariables.g_bDoAOF = !GlobalVariables.g_bAOFInstalled;
                            }
                            else
                            {
                                g_opSelect = 1;
                                GlobalVariables.g_operation = SetupOper.SETUP_UPGRADE;
                                GlobalVariables.g_bDoAOF = GlobalVariables.g_bAOFInstalled;
                            }
                            break;

                        // Without a product, the AAM and AOF flags follow the installed state only
                        // when the engine type is PRIMARY_GENERATOR; for any other type both stay
                        // false and only the engine is installed or upgraded.
                        default:
                            if (!GlobalVariables.g_bOmegaInstalled)
                            {
                                g_opSelect = 0;
                                GlobalVariables.g_operation = SetupOper.SETUP_INSTALL;
                                if (GlobalVariables.g_eOmegaServiceType == EngineType.PRIMARY_GENERATOR)
                                {
                                    GlobalVariables.g_bDoAAM = !GlobalVariables.g_bAAMInstalled;
                                    GlobalVariables.g_bDoAOF = !GlobalVariables.g_bAOFInstalled;
                                }
                                else
                                {
                                    GlobalVariables.g_bDoAAM = false;
                                    GlobalVariables.g_bDoAOF = false;
                                }
                                GlobalVariables.g_bDoOmega = !GlobalVariables.g_bOmegaInstalled;
                            }
                            else
                            {
                                GlobalVariables.g_operation = SetupOper.SETUP_UPGRADE;
                                g_opSelect = 1;
                                if (GlobalVariables.g_eOmegaServiceType == EngineType.PRIMARY_GENERATOR)
                                {
                                    GlobalVariables.g_bDoAAM =  GlobalVariables.g_bAAMInstalled;
                                    GlobalVariables.g_bDoAOF = GlobalVariables.g_bAOFInstalled;
                                }
                                else
                                {
                                    GlobalVariables.g_bDoAAM = false;
                                    GlobalVariables.g_bDoAOF = false;
                                }
                                GlobalVariables.g_bDoOmega = GlobalVariables.g_bOmegaInstalled;
                            }
                            break;
                    }
                    break;
            }
            return true;
        }

        /// <summary>
        /// Tests the license file through OmegaSetupCore.TestSelectedLicense, which fills a status
        /// list plus g_rt and g_rt_value. Returns false on an exception or when any listed product
        /// failed its prerequisites. Otherwise it rebuilds g_licensed_products from the license's
        /// own product list.
        /// </summary>
        static bool VerifyLicenseFile()
        {
            List<LicensedProductStatus> v_license_status = new List<LicensedProductStatus>();
            string err;
            try
            {
                // With no file name given, the lite license is assumed and the license objects are
                // cleared instead of tested.
                if (string.IsNullOrEmpty(GlobalVariables.g_LicenseFileName))
                {
                    GlobalVariables.g_bLiteLicense = true;
                    GlobalVariables.g_rt = null;
                    GlobalVariables.g_rt_value = string.Empty;
                    err = null;
                }
                else
                {
                    OmegaSetupCore.TestSelectedLicense(GlobalVariables.g_LicenseFileName, ref v_license_status,
                     out GlobalVariables.g_rt, out GlobalVariables.g_rt_value, out err);
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
                return false;
            }

            // err is only logged as a warning here; the decision rests on the status list.
            if (!string.IsNullOrEmpty(err)) { log.Warn(err); }
            // One failed product yields a single sentence plus its detail; several yield a heading
            // and a block for each product with its name, an underline and its detail. The whole
            // text goes out as one fatal log entry.
            var failed_products = v_license_status.Where(m => m.passed == false).ToList();
            if (failed_products.Count > 0)
            {
                log.Warn("********************* ERRIR *************************");
                string nv_msg;
                if (failed_products.Count == 1)
                {
                    nv_msg = string.Format("{0} cannot be installed as its prerequisites are not satisfied.", failed_products.First().name);
                    nv_msg += Environment.NewLine + Environment.NewLine + failed_products.First().detail + Environment.NewLine + Environment.NewLine;
                }
                else
                {
                    nv_msg = "Following products cannot be installed as their prerequisites are not satisfied:" + Environment.NewLine + Environment.NewLine;

                    foreach (var status in failed_products)
                    {
                        nv_msg += status.name + Environment.NewLine;
                        nv_msg += "___________________________________" + Environment.NewLine;

                        nv_msg += Environment.NewLine + Environment.NewLine + status.detail + Environment.NewLine + Environment.NewLine;
                    }
                }
                nv_msg += Environment.NewLine;
                log.Fatal(nv_msg);
                return false;
            }

            // Names are matched case-insensitively; a license product with no status entry, or
            // with a failed one, is left out. Clearing first means names from an earlier call
            // never remain.
            GlobalVariables.g_licensed_products.Clear();
            foreach (var product in GlobalVariables.g_rt.license.products)
            {
                var status = v_license_status.Where(m => string.Compare(m.name, product.name, true) == 0).FirstOrDefault();
                if (status != null && status.passed) { GlobalVariables.g_licensed_products.Add(product.name); }
            }
            return true;
        }

        /// <summary>
        /// Checks the install path and the service account before installing and returns the reason
        /// for a failure through err. The path default is filled first, a local service account
        /// skips every account check, and ConfigureInstallPath runs last, only after the account
        /// has passed.
        /// </summary>
        private static bool TestSvcInstallBasic(out string err)
        {
            err = string.Empty;
            // An empty path is replaced by OmegaSetupCore.GetDefaultInstallPath before anything
            // uses it.
            if (string.IsNullOrEmpty(GlobalVariables.g_InstallPath))
            {
                GlobalVariables.g_InstallPath = OmegaSetupCore.GetDefaultInstallPath();
            }

            // With the local service account no account checks apply; the result comes from
            // ConfigureInstallPath alone.
            if (GlobalVariables.g_bUseLocalServiceAccount) { return OmegaSetupCore.ConfigureInstallPath(GlobalVariables.g_InstallPath, out err); }

            // A trailing dollar sign switches to g_bUseGMSA: the sign is trimmed, so DOM\web$
            // becomes DOM\web, the password is dropped and GlobalVariables.TestGMSA runs. Any
            // exception from it becomes err. The sign is put back only for the administrator test
            // below.
            if (GlobalVariables.g_ServiceAcct.EndsWith("$"))
            {
                GlobalVariables.g_ServiceAcct = GlobalVariables.g_ServiceAcct.TrimEnd(new char[] { '$' });
                GlobalVariables.g_ServicePassword = null;
                GlobalVariables.g_bUseGMSA = true;
                try { GlobalVariables.TestGMSA(GlobalVariables.g_ServiceAcct); }
                catch (Exception ex) { err = ex.Message; return false; }
            }
            if (string.IsNullOrEmpty(GlobalVariables.g_ServiceAcct))
            {
                err = "Please specify service account";
                return false;
            }
            // A password is required unless g_bUseGMSA is set.
            if (!GlobalVariables.g_bUseGMSA && string.IsNullOrEmpty(GlobalVariables.g_ServicePassword))
            {
                err = "Please specify service logon password";
                return false;
            }

            if (GlobalVariables.g_ServiceAcct != Environment.UserDomainName + "\\" + Environment.UserName)
            {
                if (!NorriTix.OmegaSetupHelper.TestAdministrator(GlobalVariables.g_ServiceAcct + (GlobalVariables.g_bUseGMSA ? "$" : "")))
                {
                    err = "Specified service logon must be a local administrator";
                    return false;
                }
            }
            // The password is checked with TestLogonUser.TestPassword; the group list and the
            // status it returns are not used here.
            if (!GlobalVariables.g_bUseGMSA)
            {
                uint logonStatus;
                List<string> logonUserGroups = null;
                if (!TestLogonUser.TestPassword(GlobalVariables.g_ServiceAcct, GlobalVariables.g_ServicePassword, ref logonUserGroups, out logonStatus))
                {
                    err = "Could not validate password for service account";
                    return false;
                }
            }
            if (!OmegaSetupCore.ConfigureInstallPath(GlobalVariables.g_InstallPath, out err))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Tells whether g_Mother must be given. When the engine is part of this run, only
        /// secondary and offload engines need it; otherwise it is needed only when AAM is part of
        /// the run with a MAIL_ENGINE or SMS_ENGINE service type.
        /// </summary>
        private static bool TestRequireMother()
        {
            if (GlobalVariables.g_bDoOmega)
            {
                return GlobalVariables.g_eOmegaServiceType == EngineType.SECONDARY_GENERATOR || GlobalVariables.g_eOmegaServiceType == EngineType.OFFLOAD_GENERATOR;
            }
            return GlobalVariables.g_bDoAAM && (GlobalVariables.g_eAAMServiceType == AAMCommon.AAMServiceType.MAIL_ENGINE || GlobalVariables.g_eAAMServiceType == AAMCommon.AAMServiceType.SMS_ENGINE);
        }


        /// <summary>
        /// Pages the agreement text through CMD and MORE, then asks for Y or N on the console;
        /// returns true on accept and false on refusal. The lite or the full text is chosen by
        /// g_bLiteLicense and looked up in the input path, or the current assembly's directory when
        /// that is empty, and then in its parent directory. The parent path is used without
        /// checking that it exists.
        /// </summary>
        static bool ShowSLA()
        {
            string input_path = string.IsNullOrEmpty(GlobalVariables.g_InputPath) ?
                       DrareVel.Utilities.GetCurrentAssemblyDirectory() : GlobalVariables.g_InputPath;
            string baseSLA = input_path + "\\" + (GlobalVariables.g_bLiteLicense ? "SLA_Lite.TXT" : "SLA.TXT");
            if (!File.Exists(baseSLA)) { baseSLA = input_path + "\\..\\" + (GlobalVariables.g_bLiteLicense ? "SLA_Lite.TXT" : "SLA.TXT"); }

            using (Process proc = new Process())
            {
                proc.StartInfo.UseShellExecute = false;
                proc.StartInfo.FileName = "CMD.exe";
                // Quotes are removed from the path before it is wrapped in quotes, so the one pair
                // around it stays balanced. WaitForExit blocks until the paging command ends.
                proc.StartInfo.Arguments = "/C MORE /C \"" + baseSLA.Replace("\"", string.Empty) + "\"";
                proc.Start();
                proc.WaitForExit();
            }
            Console.WriteLine();
            Console.WriteLine();
            Console.WriteLine("Do you accept Pelvatra Software - Software License and Usage Agreement?");
            Console.WriteLine();

            // Y or y accepts; N, n, C or c returns false at once; any other key repeats the
            // prompt. ReadKey echoes the key, hence the blank lines after it.
            bool done = false;
            while (!done)
            {
                Console.Write("Press Y to accept, N to cancel ==> ");
                ConsoleKeyInfo key = Console.ReadKey();
                switch (key.KeyChar)
                {
                    case 'Y':
                    case 'y':
                        done = true;
                        Console.WriteLine(); 
                        Console.WriteLine();
                        break;
                    case 'N':
                    case 'n':
                    case 'C':
                    case 'c':
                        return false;
                    default:
                        Console.WriteLine();
                        Console.WriteLine();
                        break;
                }
            }
            return true;
        }

        /// <summary>
        /// Waits up to 20 rounds of 3000 ms, about one minute, for the named web API mutex to
        /// appear, then opens the local web UI on port 6100 through the shell and returns true.
        /// With g_bNoBrowser true, or after the timeout, it only prints that address and returns
        /// false; Install ignores the result.
        /// </summary>
        private static bool LaunchBrowser()
        {
            try
            {
                if (!g_bNoBrowser)
                {
                    Console.Write("Waiting for {0} service to start...", GlobalVariables.OmegaServiceDisplayName);
                    for (int i = 0; i < 20; i++)
                    {
                        Thread.Sleep(3000);
                        try
                        {
                            // OpenExisting throws until the mutex exists, and the empty catch
                            // turns each miss into a printed dot before the next round.
                            Mutex.OpenExisting("Global\\OmegaWebApiMutex");   // Make sure the mutex exists
                            Console.WriteLine();
                            Console.WriteLine("Started");
                            Process.Start(new ProcessStartInfo("http://localhost:" + 6100 + "/"));
                            return true;
                        }
                        catch { Console.Write("."); }
                    }
                    Console.WriteLine();
                    Console.WriteLine("Timeout");
                }

                Console.WriteLine();
                Console.WriteLine();
                Console.WriteLine("*** Point browser to http://localhost:{0}/ to open Web UI", 6100);
                Console.WriteLine();
                Console.WriteLine();
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
            return false;
        }

        /// <summary>
        /// Applies log4net settings through Log4NetWrapper with fixed flags. Any exception becomes
        /// false, and both callers ignore the result, so setup goes on even if logging could not be
        /// configured.
        /// </summary>
        static bool ConfigureLogger()
        {
            try
            {
                Log4NetWrapper logger = new Log4NetWrapper();
                return logger.ConfigureLog4Net(false, null, false, true, true);
            }
            catch (Exception)
            { return false; }
        }


        /// <summary>
        /// Hooks assembly resolution on the current domain before any other work. Keeping the rest
        /// in MainHelper means the types it uses are loaded when that method is first compiled,
        /// which happens after the hook is installed. The returned value becomes the process exit
        /// code.
        /// </summary>
        static int Main(string[] args)
        {
            PelvatraRTCore.MyResolveAssembly.HookAssemblyResolveEvent(AppDomain.CurrentDomain);
            return MainHelper(args);
        }
        /// <summary>
        /// Runs the whole setup sequence and returns 0 on success; 1 when the .NET test fails, when
        /// the setup mutex is not obtained, or when Install, Upgrade or Uninstall fail; and 9999
        /// for the other checks here. Every exit jumps to L_EXIT through the finally block, which
        /// releases any mutex stored in setupMtx and reports the log file. The /nginx path returns
        /// 0 early, even when the agreement is declined.
        /// </summary>
        static int MainHelper(string[] args)
        {
            Mutex setupMtx = null;
            string err;

            int retCode;
            try
            {
                RalriTor.DbConfigurationUsingModelStore.bDisabled = true;
                // Registers the three callbacks and must come first, since the parsing below
                // writes into GlobalVariables.
                OmegaSetupCore.Initialize(DisplayMessage, ShowProgress, ShowErrorMessage, true);

                ConfigureLogger();
                // The library parser sees the arguments first; ParseACLArguments then applies this
                // program's switches and environment fallbacks, and a false return from it ends
                // setup with 9999.
                OmegaSetupCore.ParseArguments(args);
                if (!ParseACLArguments(args)) { retCode = 9999; goto L_EXIT; }

                // Maps the numeric selection to g_operation; with no switch (-1) nothing is set
                // here and SelectProduct decides later.
                switch (g_opSelect)
                {
                    case 0:
                        GlobalVariables.g_operation = SetupOper.SETUP_INSTALL;
                        break;
                    case 1:
                        GlobalVariables.g_operation = SetupOper.SETUP_UPGRADE;
                        break;
                    case 2:
                        GlobalVariables.g_operation = SetupOper.SETUP_UNINSTALL;
                        break;
                }
                // Logging is configured a second time once the operation is known.
                ConfigureLogger();


                // err carries a message on success as well, which is logged at Info.
                if (!OmegaSetupCore.TestDotNet(out err))
                {
                    log.Error(err);
                    retCode = 1;
                    goto L_EXIT;
                }
                else
                {
                    log.Info(err);
                }

                try
                {
                    // If the setup mutex exists and is not obtained within 3000 ms, another setup
                    // is taken to be running and the exit code is 1. If it does not exist,
                    // OpenExisting throws and the catch creates it, requesting initial ownership.
                    setupMtx = Mutex.OpenExisting("Global\\OmegaSetupMutex");        // Make sure the named mutex exists
                    if (!setupMtx.WaitOne(3000))
                    {
                        log.Error("Another Pelvatra Omega Lite setup program is running. Please close the program before re-launching Pelvatra Omega Lite setup.");
                        retCode = 1;
                        goto L_EXIT;
                    }
                }
                catch { setupMtx = new Mutex(true, "Global\\OmegaSetupMutex"); }

                // The current process must pass the administrator test; the same helper checks the
                // service account in TestSvcInstallBasic.
                if (!OmegaSetupHelper.TestAdministrator(null))
                {
                    log.Error("Please run setup program as local Administrator");
                    retCode = 9999;
                    goto L_EXIT;
                }

                // The /nginx switch skips every other step: with /uninstall the component is
                // removed, otherwise the agreement must be accepted before it is installed. All of
                // these outcomes, a declined agreement included, exit with 0.
                if (g_bInstallNGINX)
                {
                    switch (g_opSelect)
                    {
                        case 2:
                            OmegaSetupCore.UninstallNGINX();
                            break;
                        default:
                            if (!ShowSLA())
                            {
                                retCode = 0;
                                goto L_EXIT;
                            }
                            OmegaSetupCore.InstallNGIX();
                            break;
                    }
                    retCode = 0;
                    goto L_EXIT;
                }

                // Runs before SelectProduct, which decides on g_bOmegaInstalled, g_bAAMInstalled
                // and g_bAOFInstalled.
                if (!OmegaSetupCore.TestInstalledComponents(out err))
                {
                    log.Error(err);
                    retCode = 9999;
                    goto L_EXIT;
                }
                // The type saved by ParseACLArguments is written back only when the engine is not
                // installed, so for an installed engine the current g_eOmegaServiceType stays in
                // force.
                if (!GlobalVariables.g_bOmegaInstalled && g_eOmegaServiceTypeSpecified != null)
                {
                    GlobalVariables.g_eOmegaServiceType = g_eOmegaServiceTypeSpecified.Value;
                }
                if (!SelectProduct())
                {
                    retCode = 9999;
                    goto L_EXIT;
                }

                //////////////////  Setup input path //////////////////////
                if (string.IsNullOrEmpty(GlobalVariables.g_InputPath))
                {
                    // An empty input path becomes the current assembly's directory; a given path
                    // that does not exist ends setup with 9999.
                    GlobalVariables.g_InputPath = DrareVel.Utilities.GetCurrentAssemblyDirectory();
                }
                else if (!Directory.Exists(GlobalVariables.g_InputPath))
                {
                    log.ErrorFormat("Invalid input path: {0}", GlobalVariables.g_InputPath);
                    retCode = 9999;
                    goto L_EXIT;
                }

                ////////    No need for license file in following cases   ///////
                switch (GlobalVariables.g_operation)
                {
                    // Only installs continue past this switch; upgrade and uninstall run their
                    // routine and leave, skipping the agreement, license, account and SQL checks
                    // below.
                    case SetupOper.SETUP_INSTALL:
                        OmegaSetupCore.TestRequireSql();
                        if (GlobalVariables.g_bDoOmega)
                        {
                            try
                            {
                                // The lookup runs on a background thread, so it cannot keep the
                                // process alive, and a failure to start it is ignored; it is
                                // started only when the engine is part of the install.
                                new Thread(IP2Location.DetermineLocationProc) { IsBackground = true }.Start();
                            }
                            catch (Exception) { }
                        }
                        break;
                    case SetupOper.SETUP_UPGRADE:
                        OmegaSetupCore.TestRequireSql();
                        retCode = Upgrade();
                        goto L_EXIT;
                    case SetupOper.SETUP_UNINSTALL:
                        retCode = Uninstall();
                        goto L_EXIT;
                }

                // Checks the selection using the numeric operation and product index.
                if (!OmegaSetupCore.VerifySelectComponent(g_opSelect, g_productSel, out err))
                {
                    log.Error(err);
                    retCode = 9999;
                    goto L_EXIT;
                }

                // With no cluster name given, a primary engine gets a fixed name and a secondary
                // one a unique pool name: Guid format N gives 32 hex digits without hyphens, which
                // are upper-cased and appended to Secondary_Generator_Pool_. Offload engines keep
                // an empty name.
                if (string.IsNullOrEmpty(GlobalVariables.g_ClusterName))
                {
                    if (GlobalVariables.g_eOmegaServiceType == EngineType.PRIMARY_GENERATOR)
                    {
                        GlobalVariables.g_ClusterName = "Pelvatra Advanced Clustering";
                    }
                    else if (GlobalVariables.g_eOmegaServiceType == EngineType.SECONDARY_GENERATOR)
                    {
                        GlobalVariables.g_ClusterName = "Secondary_Generator_Pool_" + Guid.NewGuid().ToString("N").ToUpper();
                    }
                }

                // With g_OtherMotor set and SQL required, g_bFirstMotor is cleared and the SQL
                // settings come from GetSqlSettingsByReg, passing g_OtherMotor and the registry
                // subkey of the first part in the run, in the order engine, AAM, AOF. Only SQL
                // Server is accepted, and a logon option with a value selects SQLMI. Marking the
                // type as specified keeps it from being reset to SQLite below.
                if (!string.IsNullOrEmpty(GlobalVariables.g_OtherMotor) && GlobalVariables.g_bRequireSql) 
                {
                    GlobalVariables.g_bFirstMotor = false;
                    string subkey = string.Empty;
                    if (GlobalVariables.g_bDoOmega)
                    {
                        subkey = "Software\\Pelvatra\\PELVATRA_OMEGA";
                    }
                    else if (GlobalVariables.g_bDoAAM)
                    {
                        subkey = "Software\\Pelvatra\\PELVATRA_ALERT_MECHANISM";
                    }
                    else if (GlobalVariables.g_bDoAOF)
                    {
                        subkey = "Software\\Pelvatra\\PELVATRA_OMEGA_FORECASTER";
                    }
                    else
                    {
                        subkey = "Software\\Pelvatra\\PELVATRA_OMEGA";
                    }
                    SQLType sqlType;
                    DrareVel.SQLMILogonOption? logonOption;
                    if (!DrareVel.Utilities.GetSqlSettingsByReg(
                        subkey,
                        out sqlType,
                        out NorriTix.GlobalVariables.g_SqlServer,
                        out NorriTix.GlobalVariables.g_SqlDatabase,
                        out logonOption,
                        out NorriTix.GlobalVariables.g_SqlLogon,
                        out NorriTix.GlobalVariables.g_SqlPassword,
                        out NorriTix.GlobalVariables.g_TrustServerCertificate,
                        out NorriTix.GlobalVariables.g_Encrypt,
                        out NorriTix.GlobalVariables.g_ConnectionStringExtra,
                        GlobalVariables.g_OtherMotor))
                    {
                        log.FatalFormat("*** Could not determine SQL backend for Pooled Generator '{0}'", GlobalVariables.g_OtherMotor);
                        retCode = 9999;
                        goto L_EXIT;
                    }
                    if (sqlType != SQLType.SQLServer)
                    {
                        log.FatalFormat("Generator '{0}' does not use SQL Server. It cannot be promoted to Pelvatra Advanced Clustering", GlobalVariables.g_OtherMotor);
                        retCode = 9999;
                        goto L_EXIT;
                    }
                    NorriTix.GlobalVariables.g_SqlType = !logonOption.HasValue ? MySQLType.SQLServer : MySQLType.SQLMI;
                    g_bSqlTypeSpecified = true;
                }

                // When a license is required, the agreement comes first and declining it exits
                // with 9999, unlike on the /nginx path. Then the /license value must be present,
                // name an existing file and pass VerifyLicenseFile.
                if (GlobalVariables.IsLicenseRequired())
                {
                    if (!ShowSLA())
                    {
                        retCode = 9999;
                        goto L_EXIT;
                    }
                    if (string.IsNullOrEmpty(GlobalVariables.g_LicenseFileName))
                    {
                        log.Error("Missing argument '/license'");
                        retCode = 9999;
                        goto L_EXIT;
                    }
                    if (!File.Exists(GlobalVariables.g_LicenseFileName))
                    {
                        log.ErrorFormat("Could not find license file: {0}", GlobalVariables.g_LicenseFileName);
                        retCode = 9999;
                        goto L_EXIT;
                    }
                    if (!VerifyLicenseFile())
                    {
                        retCode = 9999;
                        goto L_EXIT;
                    }
                }

                OmegaSetupCore.TestRequireSql();
                // Account and install path are checked before the mother and prerequisite tests;
                // any failure text is logged and ends setup with 9999.
                if (!TestSvcInstallBasic(out err)) { log.Error(err); retCode = 9999; goto L_EXIT; }
                // A required g_Mother must be given. For the engine the returned type is checked:
                // a secondary needs a PRIMARY_GENERATOR, while an offload engine is refused only
                // when the other side is also OFFLOAD_GENERATOR. For AAM, TestAAMMotherExist is
                // called. An exception from either test ends setup with 9999.
                if (TestRequireMother())
                {
                    if (string.IsNullOrEmpty(GlobalVariables.g_Mother))
                    {
                        log.Error("Missing argument '/mother:xxxxx'");
                        retCode = 9999;
                        goto L_EXIT;
                    }

                    try
                    {
                        if (GlobalVariables.g_bDoOmega)
                        {
                            EngineType serviceType;
                            OmegaSetupCore.TestOmegaMotherExist(GlobalVariables.g_Mother, GlobalVariables.g_MotherAlias, GlobalVariables.Remote, GlobalVariables.UseHttp, out serviceType);
                            if (GlobalVariables.g_eOmegaServiceType == EngineType.SECONDARY_GENERATOR)
                            {
                                if (serviceType != EngineType.PRIMARY_GENERATOR)
                                {
                                    log.ErrorFormat("Machine '{0}' is not a Mother Generator", Utilities.ComposeMotherAlias(GlobalVariables.g_Mother, GlobalVariables.g_MotherAlias));
                                    retCode = 9999;
                                    goto L_EXIT;
                                }
                            }
                            else if (GlobalVariables.g_eOmegaServiceType == EngineType.OFFLOAD_GENERATOR && serviceType == EngineType.OFFLOAD_GENERATOR) 
                            {
                                log.ErrorFormat("Machine '{0}' is not a Mother or Secondary Generator", Utilities.ComposeMotherAlias(GlobalVariables.g_Mother, GlobalVariables.g_MotherAlias));
                                retCode = 9999;
                                goto L_EXIT;
                            }
                        }
                        else if (GlobalVariables.g_bDoAAM)
                        {
                            OmegaSetupCore.TestAAMMotherExist(GlobalVariables.g_Mother, GlobalVariables.g_MotherAlias, GlobalVariables.Remote, GlobalVariables.UseHttp);
                        }

                    }
                    catch (Exception ex)
                    {
                        log.Error(ex.ExceptionToString());
                        retCode = 9999;
                        goto L_EXIT;
                    }
                }

                if (!OmegaSetupCore.TestBasicPrerequisites(out err))
                {
                    log.Error(err);
                    retCode = 9999;
                    goto L_EXIT;
                }
                // Without an explicit SQL choice SQLite is used. The two file-based types put the
                // database file in g_OmegaInstallPath with extension .db or .sdf and set both
                // g_SqlDatabase and g_Omega_Database; server types need a server and a database
                // name.
                if (GlobalVariables.g_bRequireSql)
                {
                    if (!g_bSqlTypeSpecified)
                    {
                        GlobalVariables.g_SqlType = MySQLType.SQLite;
                    }

                    if (GlobalVariables.g_SqlType == MySQLType.SQLite)
                    {
                        GlobalVariables.g_SqlDatabase = GlobalVariables.g_Omega_Database = GlobalVariables.g_OmegaInstallPath + "\\PelvatraOmega.db";
                    }
                    else if (GlobalVariables.g_SqlType == MySQLType.SQLServerCompact)
                    {
                        GlobalVariables.g_SqlDatabase = GlobalVariables.g_Omega_Database = GlobalVariables.g_OmegaInstallPath + "\\PelvatraOmega.sdf";
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(GlobalVariables.g_SqlServer))
                        {
                            log.Error("Please specify SQL server");
                            retCode = 9999;
                            goto L_EXIT;
                        }
                        if (string.IsNullOrEmpty(GlobalVariables.g_SqlDatabase))
                        {
                            log.Error("Please specify SQL database");
                            retCode = 9999;
                            goto L_EXIT;
                        }

                        // Only when g_bFirstMotor is set are the collation checked and the
                        // database required to hold no existing data; a connection failure there
                        // gets its own message. Later engines skip both tests.
                        if (GlobalVariables.g_bFirstMotor)
                        {
                            try { OmegaSetupCore.TestSqlCollation(); }
                            catch (Exception ex) { log.ErrorFormat(ex.ExceptionSimpleToString()); retCode = 9999; goto L_EXIT; }

                            try
                            {
                                if (OmegaSetupCore.TestSqlDatabaseUsed())
                                {
                                    log.ErrorFormat("SQL Database '{0}' contains Pelvatra Omega data already.\r\n\r\nDouble check to make sure not overwriting existing data.",
                                        GlobalVariables.g_SqlDatabase);
                                    retCode = 9999;
                                    goto L_EXIT;
                                }
                            }
                            catch (Exception ex)
                            {
                                log.ErrorFormat("Could not connect to SQL Database '{0}'. Exception:{1}\r\n\r\nDouble check to make sure SQL Server information is specified correctly.",
                                    GlobalVariables.g_SqlDatabase, ex.ExceptionSimpleToString());
                                retCode = 9999;
                                goto L_EXIT;
                            }

                        }

                        if (!OmegaSetupCore.TestSqlPrerequisites(out err))
                        {
                            log.Error(err);
                            retCode = 9999;
                            goto L_EXIT;
                        }
                    }

                    // On install, a non-empty g_EngineAlias is refused with SQL Server Compact or
                    // SQLite, except for a secondary engine that is also the first engine.
                    if (GlobalVariables.g_operation == SetupOper.SETUP_INSTALL && !string.IsNullOrEmpty(GlobalVariables.g_EngineAlias))
                    {
                        if (GlobalVariables.g_eOmegaServiceType != EngineType.SECONDARY_GENERATOR || !GlobalVariables.g_bFirstMotor)
                        {
                            if (GlobalVariables.g_SqlType == MySQLType.SQLServerCompact)
                            {
                                log.Fatal("Pelvatra Advanced Clustering is not supported using SQL Server Compact");
                                retCode = 9999;
                                goto L_EXIT;
                            }
                            if (GlobalVariables.g_SqlType == MySQLType.SQLite)
                            {
                                log.Fatal("Pelvatra Advanced Clustering is not supported using SQLite");
                                retCode = 9999;
                                goto L_EXIT;
                            }
                        }
                    }

                    // SQL Server Compact installs need the 4.0 runtime to be present already.
                    if (GlobalVariables.g_operation == SetupOper.SETUP_INSTALL && GlobalVariables.g_SqlType == MySQLType.SQLServerCompact && !OmegaSetupCore.TestSqlCEV40Installed())
                    {
                        log.Fatal("SQL Server Compact 4.0 must be installed first. Run OTHERS\\SSCERuntime_x64-ENU.exe");
                        retCode = 9999;
                        goto L_EXIT;
                    }

                    // File-based types repeat the alias check, this time only when
                    // g_relaxRequirement is false. Server types run one SQL test chosen by the
                    // first part in the run, in the order engine, AAM, AOF.
                    switch (GlobalVariables.g_SqlType)
                    {
                        case MySQLType.SQLServerCompact:
                        case MySQLType.SQLite:
                            if (GlobalVariables.g_operation == SetupOper.SETUP_INSTALL && !string.IsNullOrEmpty(GlobalVariables.g_EngineAlias) && !GlobalVariables.g_relaxRequirement)
                            {
                                if (GlobalVariables.g_eOmegaServiceType != EngineType.SECONDARY_GENERATOR || !GlobalVariables.g_bFirstMotor)
                                {
                                    if (GlobalVariables.g_SqlType == MySQLType.SQLServerCompact)
                                    {
                                        log.Error("Pelvatra Advanced Clustering is not supported using SQL Server Compact");
                                        retCode = 9999;
                                        goto L_EXIT;
                                    }
                                    if (GlobalVariables.g_SqlType == MySQLType.SQLite)
                                    {
                                        log.Error("Pelvatra Advanced Clustering is not supported using SQLite");
                                        retCode = 9999;
                                        goto L_EXIT;
                                    }
                                }
                            }
                            break;
                        default:
                            if (GlobalVariables.g_bDoOmega)
                            {
                                if (!OmegaSetupCore.TestOmegaSql(out err))
                                {
                                    log.Error(err);
                                    retCode = 9999;
                                    goto L_EXIT;
                                }
                            }
                            else if (GlobalVariables.g_bDoAAM)
                            {
                                if (!OmegaSetupCore.TestAAMSql(out err))
                                {
                                    log.Error(err);
                                    retCode = 9999;
                                    goto L_EXIT;
                                }
                            }
                            else if (GlobalVariables.g_bDoAOF)
                            {
                                if (!OmegaSetupCore.TestAOFSql(out err))
                                {
                                    log.Error(err);
                                    retCode = 9999;
                                    goto L_EXIT;
                                }
                            }
                            break;
                    }
                }
                // Every check passed: install, and exit with the 0 or 1 it returns.
                retCode = Install();
                goto L_EXIT;
            }
            catch (Exception ex)
            {
                // Any unhandled exception in the sequence is logged with its stack trace and gives
                // 9999.
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                retCode = 9999;
                goto L_EXIT;
            }
            finally
            {
                // Runs on every exit, including each goto out of the try block.
                if (setupMtx != null)
                {
                    setupMtx.ReleaseMutex();
                }

                // When the log file exists, it is opened through the shell if /show_log was given;
                // otherwise only its path is logged.
                string logfile = Utilities.GetLogFilePath();
                if (File.Exists(logfile))
                {
                    if (g_bShowLog)
                    {
                        Process.Start(logfile);
                    }
                    else
                    {
                        log.InfoFormat("Please review detail in log: {0}", logfile);
                    }
                }
            }
        // Single return point shared by every goto in MainHelper.
        L_EXIT:
            return retCode;
			}

        /// <summary>
        /// Forwards a message to the log at Info level.
        /// </summary>
        static void UpdateDatabaseMessage(string message)
        {
			log.Info(message);
		}

        /// <summary>
        /// Installs the engine when g_bDoOmega is set and, for a primary engine, then waits for the
        /// web UI. If the engine is not to be installed but is already present, only a warning is
        /// logged and AAM and AOF are left alone. Otherwise AAM and AOF are handled independently,
        /// each installed or, when already present, warned about. A MyUserException logs only its
        /// message and any other exception the full text; both return 1.
        /// </summary>
        public static int Install()
        {
            try
            {
                if (GlobalVariables.g_bDoOmega)
                {
                    OmegaSetupCore.InstallOmega();

                    if (GlobalVariables.g_eOmegaServiceType == EngineType.PRIMARY_GENERATOR)
                    {
                        LaunchBrowser();
                    }
                }
                else if (GlobalVariables.g_bOmegaInstalled)
                {
                    log.WarnFormat("{0} is already installed on Generator: {1}", "Pelvatra Omega", GlobalVariables.EngineName);
                }
                else
                {
                    if (GlobalVariables.g_bDoAAM)
                    {
                        OmegaSetupCore.InstallAAM();
                    }
                    else if (GlobalVariables.g_bAAMInstalled)
                    {
                        log.WarnFormat("{0} is already installed on Generator: {1}", "Pelvatra Alert Mechanism", GlobalVariables.EngineName);
                    }

                    if (GlobalVariables.g_bDoAOF)
                    {
                        OmegaSetupCore.InstallAOF();
                    }
                    else if (GlobalVariables.g_bAOFInstalled)
                    {
                        log.WarnFormat("{0} is already installed on Generator: {1}", "Pelvatra Forecaster", GlobalVariables.EngineName);
                    }
                }
                return 0;
            }
            catch (MyUserException ex)
            { log.Error(ex.Message); }
            catch (Exception ex)
            {
                log.ErrorFormat("Could not install {0} at machine {1}. Exception: {2}", "Pelvatra Omega", Environment.MachineName, ex.ExceptionToString());
            }
            return 1;
        }

        /// <summary>
        /// Upgrades by calling the same install routines as Install, taking either the engine alone
        /// or AAM and AOF independently. A part that is flagged but not installed only draws a
        /// warning, and its install routine still runs. Returns 0, or 1 after logging an exception.
        /// </summary>
        public static int Upgrade()
        {
            try
            {
                if (GlobalVariables.g_bDoOmega)
                {
                    if (!GlobalVariables.g_bOmegaInstalled)
                    {
                        log.WarnFormat("{0} is not installed on Generator: {1}", "Pelvatra Omega", GlobalVariables.EngineName);
                    }
                    OmegaSetupCore.InstallOmega();

                }
                else
                {
                    if (GlobalVariables.g_bDoAAM)
                    {
                        if (!GlobalVariables.g_bAAMInstalled)
                        {
                            log.WarnFormat("{0} is not installed on Generator: {1}", "Pelvatra Alert Mechanism", GlobalVariables.EngineName);
                        }
                        OmegaSetupCore.InstallAAM();
                    }
                    if (GlobalVariables.g_bDoAOF)
                    {
                        if (!GlobalVariables.g_bAOFInstalled)
                        {
                            log.WarnFormat("{0} is not installed on Generator: {1}", "Pelvatra Forecaster", GlobalVariables.EngineName);
                        }
                        OmegaSetupCore.InstallAOF();
                    }
                }
                return 0;
            }
            catch (MyUserException ex)
            { log.Error(ex.Message); }
            catch (Exception ex)
            {
                log.ErrorFormat("Could not upgrade {0} at machine {1}. Exception: {2}", "Pelvatra Omega", Environment.MachineName, ex.ExceptionToString());
            }
            return 1;
        }

        /// <summary>
        /// Removes only the engine when g_bDoOmega is set; otherwise AOF and then AAM, each only
        /// when flagged, with a warning for a part that is neither flagged nor installed.
        /// PostUninstall in the finally block runs after every outcome, including the nothing-to-do
        /// warning and exceptions. Returns 0, or 1 after logging an exception.
        /// </summary>
        public static int Uninstall()
        {
            try
            {
                if (!GlobalVariables.g_bDoOmega && !GlobalVariables.g_bDoAAM && !GlobalVariables.g_bDoAOF)
                {
                    log.WarnFormat("{0} is not installed on Generator: {1}", "Pelvatra Omega", GlobalVariables.EngineName);
                }
                else if (GlobalVariables.g_bDoOmega)
                {
                    OmegaSetupCore.UninstallOmega();
                }
                else
                {
                    if (GlobalVariables.g_bDoAOF)
                    {
                        OmegaSetupCore.UninstallAOF();
                    }
                    else if (!GlobalVariables.g_bAOFInstalled)
                    {
                        log.WarnFormat("{0} is not installed on Generator: {1}", "Pelvatra Forecaster", GlobalVariables.EngineName);
                    }

                    if (GlobalVariables.g_bDoAAM)
                    {
                        OmegaSetupCore.UninstallAAM();
                    }
                    else if (!GlobalVariables.g_bAAMInstalled)
                    {
                        log.WarnFormat("{0} is not installed on Generator: {1}", "Pelvatra Alert Mechanism", GlobalVariables.EngineName);
                    }
                }
                return 0;
            }
            catch (MyUserException ex)
            { log.Error(ex.Message); }
            catch (Exception ex)
            {
                log.ErrorFormat("Failed to uninstall {0} service. Exception: {1}", GlobalVariables.OmegaServiceDisplayName, ex.ExceptionToString());
            }
            finally
            {
                OmegaSetupCore.PostUninstall();
            }
            return 1;
        }
    }
}
