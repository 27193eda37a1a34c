// The setup engine's settings, written from their callers in OmegaSetupCore (069), SETUP (068) and SETUPGUI (067).
// The settings that the NorriTix setup helpers read as well live in NorriTix.GlobalVariables: the members of the
// same name here hand on to them, so that both see one value.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using AAMCommon;
using AOFCommon;
using DrareVel;
using NorriTix;
using PelvatraOmegaRTInfo;
using TellaVo;

namespace CalneNia
{
    /// <summary>
    /// Company and contact the 14-day Lite licence is written for
    /// </summary>
    public class LiteRequest
    {
        public string company { get; set; }
        public string contact { get; set; }
        public string email { get; set; }
    }

    /// <summary>
    /// Progress callback of the setup engine; its callers often pass the percentage alone
    /// </summary>
    public delegate string ShowProgress(int percent, string format = null, params object[] args);

    public static class GlobalVariables
    {
        #region Settings shared with NorriTix
        /// <summary>
        /// Nothing is stored here: every read and write goes straight through to
        /// NorriTix.GlobalVariables, so setup code and the NorriTix helpers always see the same
        /// value.
        /// </summary>
        public static DisplayMessage g_fnDisplayMessage { get => NorriTix.GlobalVariables.g_fnDisplayMessage; set => NorriTix.GlobalVariables.g_fnDisplayMessage = value; }
        /// <summary>
        /// The progress callback is the one setting kept locally, because NorriTix declares its own
        /// ShowProgress delegate type.
        /// </summary>
        static ShowProgress fnShowProgress = null;
        public static ShowProgress g_fnShowProgress
        {
            get => fnShowProgress;
            // The setter wraps the same target in NorriTix's delegate type through Invoke, so both
            // sides call one function. The getter hands back the original delegate, and setting
            // null clears both sides.
            set { fnShowProgress = value; NorriTix.GlobalVariables.g_fnShowProgress = value == null ? null : new NorriTix.ShowProgress(value.Invoke); }
        }
        public static ShowErrorMessage g_fnShowErrorMessage { get => NorriTix.GlobalVariables.g_fnShowErrorMessage; set => NorriTix.GlobalVariables.g_fnShowErrorMessage = value; }
        /// <summary>
        /// Program sets SETUP_INSTALL before opening the first page. IsLicenseRequired depends on
        /// that value.
        /// </summary>
        public static SetupOper g_operation { get => NorriTix.GlobalVariables.g_operation; set => NorriTix.GlobalVariables.g_operation = value; }
        public static string g_EngineAlias { get => NorriTix.GlobalVariables.g_EngineAlias; set => NorriTix.GlobalVariables.g_EngineAlias = value; }
        public static string g_InputPath { get => NorriTix.GlobalVariables.g_InputPath; set => NorriTix.GlobalVariables.g_InputPath = value; }
        /// <summary>
        /// Read-only view of the NorriTix value; there is no setter here.
        /// </summary>
        public static string InputPath => NorriTix.GlobalVariables.InputPath;
        public static MySQLType g_SqlType { get => NorriTix.GlobalVariables.g_SqlType; set => NorriTix.GlobalVariables.g_SqlType = value; }
        public static string g_SqlServer { get => NorriTix.GlobalVariables.g_SqlServer; set => NorriTix.GlobalVariables.g_SqlServer = value; }
        public static string g_SqlDatabase { get => NorriTix.GlobalVariables.g_SqlDatabase; set => NorriTix.GlobalVariables.g_SqlDatabase = value; }
        public static string g_SqlLogon { get => NorriTix.GlobalVariables.g_SqlLogon; set => NorriTix.GlobalVariables.g_SqlLogon = value; }
        public static string g_SqlPassword { get => NorriTix.GlobalVariables.g_SqlPassword; set => NorriTix.GlobalVariables.g_SqlPassword = value; }
        public static bool g_TrustServerCertificate { get => NorriTix.GlobalVariables.g_TrustServerCertificate; set => NorriTix.GlobalVariables.g_TrustServerCertificate = value; }
        public static bool g_Encrypt { get => NorriTix.GlobalVariables.g_Encrypt; set => NorriTix.GlobalVariables.g_Encrypt = value; }
        public static SQLMILogonOption? g_SMILogonOption { get => NorriTix.GlobalVariables.g_SMILogonOption; set => NorriTix.GlobalVariables.g_SMILogonOption = value; }
        public static string g_ConnectionStringExtra { get => NorriTix.GlobalVariables.g_ConnectionStringExtra; set => NorriTix.GlobalVariables.g_ConnectionStringExtra = value; }
        public static string g_OmegaInstallPath { get => NorriTix.GlobalVariables.g_OmegaInstallPath; set => NorriTix.GlobalVariables.g_OmegaInstallPath = value; }
        public static bool g_EnablePelvatraFreeMonitoring { get => NorriTix.GlobalVariables.g_EnablePelvatraFreeMonitoring; set => NorriTix.GlobalVariables.g_EnablePelvatraFreeMonitoring = value; }
        public static bool g_EmailLog { get => NorriTix.GlobalVariables.g_EmailLog; set => NorriTix.GlobalVariables.g_EmailLog = value; }
        public static string g_LicenseCompany { get => NorriTix.GlobalVariables.g_LicenseCompany; set => NorriTix.GlobalVariables.g_LicenseCompany = value; }
        public static string g_LicenseContact { get => NorriTix.GlobalVariables.g_LicenseContact; set => NorriTix.GlobalVariables.g_LicenseContact = value; }
        public static string g_LicenseEmail { get => NorriTix.GlobalVariables.g_LicenseEmail; set => NorriTix.GlobalVariables.g_LicenseEmail = value; }
        #endregion

        #region Product
        public const string ProductName = "Pelvatra Omega";
        public const string ProductDisplayVersion = "2.2";
        /// <summary>
        /// Read from this assembly at run time; the setup pages show it as the build version in
        /// every window title.
        /// </summary>
        public static string ProductVersion => typeof(GlobalVariables).Assembly.GetName().Version.ToString();
        public const string OmegaProcess = "PelmeRo.exe";
        public const int HttpPort = 6100;
        public const int SSLPort = 6101;
        #endregion

        #region Operation and components
        public static string g_InstallPath = string.Empty;
        public static string g_AAMInstallPath = string.Empty;
        public static string g_AOFInstallPath = string.Empty;
        public static string g_ParentPath = string.Empty;
        public static string g_OmegaVersion = string.Empty;
        public static string g_AAMVersion = string.Empty;
        public static string g_AOFVersion = string.Empty;
        /// <summary>
        /// The order of these component names follows the Omega, AAM and AOF flags below.
        /// </summary>
        public static string[] g_InstallComponents = new string[] { "OMEGA", "AAM", "AOF" };
        public static int g_TotalComponentsToInstall = 1;
        public static int g_BaseProgressPer = 0;
        public static int g_OrgProgessPer = 0;
        /// <summary>
        /// The Progress page installs only the first of these three flags that is set, in the order
        /// Omega, AAM, AOF.
        /// </summary>
        public static bool g_bDoOmega = false;
        public static bool g_bDoAAM = false;
        public static bool g_bDoAOF = false;
        /// <summary>
        /// Whether Omega is already installed; together with g_operation and the Lite flag, it
        /// decides whether IsLicenseRequired asks for a licence file.
        /// </summary>
        public static bool g_bOmegaInstalled = false;
        public static bool g_bAAMInstalled = false;
        public static bool g_bAOFInstalled = false;
        public static bool g_bSingleUpgrade = false;
        public static bool g_forceUpgradeAllEngine = false;
        public static bool g_relaxRequirement = false;
        public static bool g_bRunACL = false;
        /// <summary>
        /// Defaults to true, so DatabaseOrProgress opens the SQL page unless this is cleared.
        /// </summary>
        public static bool g_bRequireSql = true;
        public static bool g_bFirstMotor = true;
        public static bool g_bCleanDatabase = true;
        public static bool g_bDR = false;
        public static List<string> g_PostUninstallFolders = new List<string>();
        public static string g_OtherAppDomainMsg = null;
        #endregion

        #region Generators
        /// <summary>
        /// ConfigurationPage and the Omega service name, display name and description all switch on
        /// this value. It defaults to the primary generator.
        /// </summary>
        public static EngineType g_eOmegaServiceType = EngineType.PRIMARY_GENERATOR;
        public static AAMServiceType g_eAAMServiceType = AAMServiceType.NORMAL;
        public static AOFServiceType g_eAOFServiceType = AOFServiceType.NORMAL;
        public static string g_Mother = string.Empty;
        public static string g_MotherAlias = string.Empty;
        public static string g_OtherMotor = string.Empty;
        public static string g_ClusterName = string.Empty;
        public static string g_UsedDaughterClusterName = string.Empty;
        /// <summary>
        /// Left null until decided. Remote reads an unset value as false.
        /// </summary>
        public static bool? g_bRemote = null;
        public static bool Remote => g_bRemote ?? false;
        public static bool UseHttp = false;

        /// <summary>
        /// Uses the alias when one is set, otherwise the machine's own name.
        /// </summary>
        public static string EngineName => string.IsNullOrEmpty(g_EngineAlias) ? Environment.MachineName : g_EngineAlias;

        /// <summary>
        /// Secondary and offload generators get their own base names. Any other type, including the
        /// primary generator, falls through to the Omega base name. The alias is passed along for
        /// the helper to combine.
        /// </summary>
        public static string OmegaServiceName
        {
            get
            {
                switch (g_eOmegaServiceType)
                {
                    case EngineType.SECONDARY_GENERATOR: return Utilities.GetServiceInternalString("PelvatraSecondaryGeneratorService", g_EngineAlias);
                    case EngineType.OFFLOAD_GENERATOR: return Utilities.GetServiceInternalString("PelvatraOffloadGeneratorService", g_EngineAlias);
                }
                return Utilities.GetServiceInternalString("PelvatraOmegaService", g_EngineAlias);
            }
        }

        public static string OmegaServiceDisplayName
        {
            get
            {
                switch (g_eOmegaServiceType)
                {
                    case EngineType.SECONDARY_GENERATOR: return Utilities.GetServiceDisplayString("Pelvatra Omega Secondary Generator", g_EngineAlias);
                    case EngineType.OFFLOAD_GENERATOR: return Utilities.GetServiceDisplayString("Pelvatra Omega Offload Generator", g_EngineAlias);
                }
                return Utilities.GetServiceDisplayString("Pelvatra Omega", g_EngineAlias);
            }
        }

        public static string OmegaServiceDescription
        {
            get
            {
                switch (g_eOmegaServiceType)
                {
                    case EngineType.SECONDARY_GENERATOR: return "Download control information from Mother Generator, Schedule and execute monitoring tasks, and fire Alerts through the Pelvatra Alert Mechanism.";
                    case EngineType.OFFLOAD_GENERATOR: return "Execute monitoring tasks scheduled by Pelvatra Omega service.";
                }
                return "Schedule and execute monitoring tasks, and fire Alerts through the Pelvatra Alert Mechanism.";
            }
        }

        /// <summary>
        /// Both use the current alias; call GetAAMServiceName or GetAAMServiceDisplayName directly
        /// to build names for another alias.
        /// </summary>
        public static string AAMServiceName => GetAAMServiceName(g_EngineAlias);
        public static string AAMServiceDisplayName => GetAAMServiceDisplayName(g_EngineAlias);
        public static string AAMServiceDescription
        {
            get
            {
                switch (g_eAAMServiceType)
                {
                    case AAMServiceType.MAIL_ENGINE: return "Send and receive Pelvatra Alert Mechanism emails.";
                    case AAMServiceType.SMS_ENGINE: return "Send and receive Pelvatra Alert Mechanism SMS messages.";
                }
                return "Receive, escalate and answer Alerts of the Pelvatra Alert Mechanism.";
            }
        }

        /// <summary>
        /// Mail and SMS engines have their own base names, and any other AAM type uses the alert
        /// mechanism service. The chosen type always comes from g_eAAMServiceType, whatever alias
        /// is passed in.
        /// </summary>
        public static string GetAAMServiceName(string motor)
        {
            switch (g_eAAMServiceType)
            {
                case AAMServiceType.MAIL_ENGINE: return Utilities.GetServiceInternalString("AAMMail", motor);
                case AAMServiceType.SMS_ENGINE: return Utilities.GetServiceInternalString("AAMSMS", motor);
            }
            return Utilities.GetServiceInternalString("AAMSvc", motor);
        }

        public static string GetAAMServiceDisplayName(string motor)
        {
            switch (g_eAAMServiceType)
            {
                case AAMServiceType.MAIL_ENGINE: return Utilities.GetServiceDisplayString("Pelvatra Mail Generator", motor);
                case AAMServiceType.SMS_ENGINE: return Utilities.GetServiceDisplayString("Pelvatra SMS Generator", motor);
            }
            return Utilities.GetServiceDisplayString("Pelvatra Alert Mechanism", motor);
        }

        public static string AOFServiceName => Utilities.GetServiceInternalString(AOFCommon.Constants.AOFServiceString, g_EngineAlias);
        public static string AOFServiceDisplayName => Utilities.GetServiceDisplayString("Pelvatra Forecaster", g_EngineAlias);
        #endregion

        #region Service account
        public static string g_ServiceAcct = string.Empty;
        public static string g_ServicePassword = string.Empty;
        public static bool g_bUseGMSA = false;
        public static bool g_bUseLocalServiceAccount = false;

        /// <summary>
        /// The group managed service accounts of the domain (through the ActiveDirectory PowerShell module); none where it is absent
        /// </summary>
        public static List<string> GetGMSAList()
        {
            // Returns an empty list instead of throwing when the module folder is missing. The
            // catch below also swallows every PowerShell error, so an empty list may mean either
            // no accounts or a failed query.
            List<string> list = new List<string>();
            if (!IsGMSAModuleInstalled()) return list;
            try
            {
                using (var ps = System.Management.Automation.PowerShell.Create())
                {
                    ps.AddScript("Import-Module ActiveDirectory; Get-ADServiceAccount -Filter * | Select-Object -ExpandProperty SamAccountName");
                    // Makes each name end in exactly one '$'. TrimEnd removes all trailing '$'
                    // before one is added back, so "svc", "svc$" and "svc$$" all become "svc$".
                    foreach (var item in ps.Invoke()) list.Add(item.ToString().TrimEnd('$') + "$");
                }
            }
            catch (Exception) { }
            return list;
        }

        public static bool IsGMSAModuleInstalled()
        {
            string system = Environment.GetFolderPath(Environment.SpecialFolder.System);
            // The module counts as installed when its folder exists under the system folder's
            // Windows PowerShell modules path. An empty system folder path counts as not
            // installed.
            return !string.IsNullOrEmpty(system) && Directory.Exists(Path.Combine(system, @"WindowsPowerShell\v1.0\Modules\ActiveDirectory"));
        }

        /// <summary>
        /// Throws when the account is no group managed service account this machine may use
        /// </summary>
        public static void TestGMSA(string account)
        {
            // Trailing '$' is ignored on both sides and case is ignored, so "SVC" matches a listed
            // "svc$". When the module is absent the list is empty, and every account is rejected.
            string name = account.TrimEnd('$');
            if (!GetGMSAList().Any(m => string.Compare(m.TrimEnd('$'), name, true) == 0))
                throw new MyUserException("'{0}' is not a group managed service account of this domain", account);
        }
        #endregion

        #region Licence
        public static string g_LicenseFileName = string.Empty;
        public static bool g_bLiteLicense = false;
        public static RTInfo g_rt = null;
        public static string g_rt_value = string.Empty;
        public static List<string> g_licensed_products = new List<string>();
        /// <summary>
        /// Builds a new object on each read. ?? only replaces null, so a null company falls back to
        /// the user's domain name and a null contact to the user's name, while empty strings are
        /// kept. Email may stay null.
        /// </summary>
        public static LiteRequest g_LiteRequest => new LiteRequest() { company = g_LicenseCompany ?? Environment.UserDomainName, contact = g_LicenseContact ?? Environment.UserName, email = g_LicenseEmail };

        /// <summary>
        /// A new Omega installation needs a licence file unless it runs on the Lite licence
        /// </summary>
        public static bool IsLicenseRequired()
        {
            // All four conditions must hold. An upgrade over an installed Omega, an AAM or AOF
            // install, or a Lite choice needs no licence file.
            return g_operation == SetupOper.SETUP_INSTALL && g_bDoOmega && !g_bOmegaInstalled && !g_bLiteLicense;
        }
        #endregion

        #region Location
        public static bool g_GeoLocationDetermined = false;
        public static string g_Computer_City = null;
        public static string g_Computer_Region = null;
        public static string g_Computer_Country = null;
        public static double g_Computer_Latitude = 0;
        public static double g_Computer_Longitude = 0;
        public static string g_GoogleAPIKey = null;
        /// <summary>
        /// Upper-cases the city only when the location was determined and the city is not empty.
        /// Otherwise it returns the fixed default.
        /// </summary>
        public static string ComputerLocation => g_GeoLocationDetermined && !string.IsNullOrEmpty(g_Computer_City) ? g_Computer_City.ToUpper() : "NEW YORK CITY";
        #endregion

        #region Databases
        public static string g_Omega_Database = string.Empty;
        public static string g_AAM_Database = string.Empty;
        public static string g_AOF_Database = string.Empty;
        public static string g_SIEM_Database = string.Empty;
        public static SQLDbCfgInfo g_AAM_SQLDbCfgInfo = null;
        public static SQLDbCfgInfo g_AOF_SQLDbCfgInfo = null;

        /// <summary>
        /// SQLite and SQL Server Compact count as file databases. Every other SQL type is treated
        /// as a server.
        /// </summary>
        static bool IsFileDatabase => g_SqlType == MySQLType.SQLite || g_SqlType == MySQLType.SQLServerCompact;

        /// <summary>
        /// For file databases, a non-empty Omega database name takes priority. For server types,
        /// g_SqlDatabase is always used. AAM and AOF use their own name when set and otherwise
        /// share Omega's.
        /// </summary>
        public static string GetOmegaDatabase() => IsFileDatabase && !string.IsNullOrEmpty(g_Omega_Database) ? g_Omega_Database : g_SqlDatabase;
        public static string GetAAMDatabase() => string.IsNullOrEmpty(g_AAM_Database) ? GetOmegaDatabase() : g_AAM_Database;
        public static string GetAOFDatabase() => string.IsNullOrEmpty(g_AOF_Database) ? GetOmegaDatabase() : g_AOF_Database;
        /// <summary>
        /// File databases get no schema name; every server type uses dbo.
        /// </summary>
        public static string GetDBSchema() => IsFileDatabase ? null : "dbo";
        #endregion

        #region Program configuration files
        /// <summary>
        /// Returns null, without throwing, when the program has no .config file beside it. A null
        /// folder is treated as empty, so the path becomes relative to the current directory. For
        /// example, folder X and PelmeRo.exe open X\PelmeRo.exe.config.
        /// </summary>
        static Configuration OpenExeConfiguration(string folder, string exe)
        {
            string path = Path.Combine(folder ?? string.Empty, exe);
            if (!File.Exists(path + ".config")) return null;
            ExeConfigurationFileMap map = new ExeConfigurationFileMap() { ExeConfigFilename = path + ".config" };
            return ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
        }

        /// <summary>
        /// Both Omega getters open the same PelmeRo.exe.config.
        /// </summary>
        public static Configuration GetOmegaSvcMainConfiguration(string folder) => OpenExeConfiguration(folder, OmegaProcess);
        public static Configuration GetOmegaSvcConfiguration(string folder) => OpenExeConfiguration(folder, OmegaProcess);
        public static Configuration GetAAMSvcMainConfiguration(string folder) => OpenExeConfiguration(folder, AAMCommon.Constants.AAMWebApiProcess);
        public static Configuration GetAAMSvcConfiguration(string folder) => OpenExeConfiguration(folder, AAMCommon.Constants.AAMSvcProcess);
        public static Configuration GetAAMMailSvcConfiguration(string folder) => OpenExeConfiguration(folder, AAMCommon.Constants.AAMMailProcess);
        public static Configuration GetAAMSMSSvcConfiguration(string folder) => OpenExeConfiguration(folder, AAMCommon.Constants.AAMSMSProcess);
        public static Configuration GetAOFSvcMainConfiguration(string folder) => OpenExeConfiguration(folder, AOFCommon.Constants.AOFWebApiProcess);
        public static Configuration GetAOFSvcConfiguration(string folder) => OpenExeConfiguration(folder, AOFCommon.Constants.AOFSvcProcess);
        #endregion
    }
}
