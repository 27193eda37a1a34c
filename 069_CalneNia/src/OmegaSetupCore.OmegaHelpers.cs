// Members of the setup engine that its callers use and that were missing, written from those callers.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.IO.Compression;
using System.Linq;
using DrareVel;
using NorriTix;
using TellaVo;
using TalbeVo;
using ObnoLia;
using JalroRio;
using ZalriLix;
using MivoVio;
using CAL_DAL;
using AOF_DAL;

namespace CalneNia
{
    /// <summary>
    /// Run state of a generator as written to its engine record
    /// </summary>
    public enum RemoteAppStatus { NotRunning = 0, Running = 1 }

    /// <summary>
    /// Error body of a generator's Web API answer
    /// </summary>
    class SimpleHttpResponse
    {
        public string Message { get; set; }
    }

    public static partial class SetupExtensions
    {
        public static T Int2Enum<T>(this MySQLType value, T defaultValue) where T : struct
        {
            return ((int)value).Int2Enum(defaultValue);
        }

        /// <summary>
        /// Compares two dotted version strings field by field (a missing field counts as 0)
        /// </summary>
        public static int CompareOmegaVersion(this string version, string other)
        {
            int[] a = (version ?? string.Empty).Split('.').Select(m => int.TryParse(m, out int n) ? n : 0).ToArray();
            int[] b = (other ?? string.Empty).Split('.').Select(m => int.TryParse(m, out int n) ? n : 0).ToArray();
            for (int i = 0; i < Math.Max(a.Length, b.Length); i++)
            {
                int x = i < a.Length ? a[i] : 0, y = i < b.Length ? b[i] : 0;
                if (x != y) return x.CompareTo(y);
            }
            return 0;
        }
    }

    public static partial class OmegaSetupCore
    {
        const string MSGraphEmailZip = "MSGraphEmail.zip";

        static string GetOmegaShare()
        {
            return string.IsNullOrEmpty(GlobalVariables.g_EngineAlias) ? "PelvatraOmega" : DrareVel.Utilities.GetMotorShare(GlobalVariables.g_EngineAlias, Environment.MachineName, "PelvatraOmega");
        }

        /// <summary>
        /// Accounts of an installation share: everyone reads, the administrators and the service account have full control
        /// </summary>
        static void GetDomainUsersShareACE(out List<string> readAccounts, out List<string> fullAccounts)
        {
            readAccounts = new List<string>() { "Everyone" };
            fullAccounts = new List<string>() { "Administrators" };
            if (!GlobalVariables.g_bUseLocalServiceAccount && !string.IsNullOrEmpty(GlobalVariables.g_ServiceAcct))
                fullAccounts.Add(GlobalVariables.g_bUseGMSA ? GlobalVariables.g_ServiceAcct.TrimEnd('$') + "$" : GlobalVariables.g_ServiceAcct);
        }

        /// <summary>
        /// Points the Omega data layers (Omega, GSO, CMDB, CAL and SIEM) at the selected database
        /// </summary>
        static void InitializeCOPIA()
        {
            RalriTor.DbConfigurationUsingModelStore.bDisabled = true;
            string database = GlobalVariables.GetOmegaDatabase();
            string extra = GlobalVariables.g_ConnectionStringExtra;
            log.InfoFormat("Pelvatra Omega Database: {0}", database);
            bool bRet;
            switch (GlobalVariables.g_SqlType)
            {
                case MySQLType.SQLServerCompact:
                    {
                        string json = PelvatraOmega_COPIA.GetSqlServerCompactJson(database);
                        bRet = PelvatraOmega_COPIA.Initialize(PelvatraOmega_DBType.SQLServerCompact, json, extra);
                        PelvatraGSO_COPIA.Initialize(PelvatraGSO_DBType.SQLServerCompact, json, extra);
                        PelvatraAtlas_COPIA.Initialize(PelvatraAtlas_DBType.SQLServerCompact, json, extra);
                        CAL_COPIA.Initialize(CAL_DBType.SQLServerCompact, json, extra);
                        PelvatraSIEM_COPIA.Initialize(PelvatraSIEM_DBType.SQLServerCompact, PelvatraSIEM_COPIA.GetSqlServerCompactJson(GlobalVariables.g_SIEM_Database), extra);
                    }
                    break;
                case MySQLType.SQLite:
                    {
                        string json = PelvatraOmega_COPIA.GetSqliteJson(database);
                        bRet = PelvatraOmega_COPIA.Initialize(PelvatraOmega_DBType.SQLite, json, extra);
                        PelvatraGSO_COPIA.Initialize(PelvatraGSO_DBType.SQLite, json, extra);
                        PelvatraAtlas_COPIA.Initialize(PelvatraAtlas_DBType.SQLite, json, extra);
                        CAL_COPIA.Initialize(CAL_DBType.SQLite, json, extra);
                        PelvatraSIEM_COPIA.Initialize(PelvatraSIEM_DBType.SQLite, PelvatraSIEM_COPIA.GetSqliteJson(GlobalVariables.g_SIEM_Database), extra);
                    }
                    break;
                default:
                    {
                        string json = PelvatraOmega_COPIA.GetSqlServerJson(GlobalVariables.g_SqlServer, database, GlobalVariables.g_SMILogonOption?.GetEnumDescription(), GlobalVariables.g_SqlLogon, GlobalVariables.g_SqlPassword, GlobalVariables.g_TrustServerCertificate, GlobalVariables.g_Encrypt);
                        bRet = PelvatraOmega_COPIA.Initialize(PelvatraOmega_DBType.SQLServer, json, extra);
                        PelvatraGSO_COPIA.Initialize(PelvatraGSO_DBType.SQLServer, json, extra);
                        PelvatraAtlas_COPIA.Initialize(PelvatraAtlas_DBType.SQLServer, json, extra);
                        CAL_COPIA.Initialize(CAL_DBType.SQLServer, json, extra);
                        PelvatraSIEM_COPIA.Initialize(PelvatraSIEM_DBType.SQLServer, json, extra);
                    }
                    break;
            }
            if (!bRet) throw new MyUserException("Could not open Pelvatra Omega database: {0}", database);
        }

        /// <summary>
        /// Creates or checks the Forecaster tables; a clean install empties them first
        /// </summary>
        static void PrepareAOFDatabase(bool bClean)
        {
            InitializeAOFCOPIA();
            if (bClean && GlobalVariables.g_SqlType != MySQLType.SQLServer && GlobalVariables.g_SqlType != MySQLType.SQLMI && File.Exists(GlobalVariables.GetAOFDatabase()) && GlobalVariables.GetAOFDatabase() != GlobalVariables.GetOmegaDatabase())
            {
                File.Delete(GlobalVariables.GetAOFDatabase());
                InitializeAOFCOPIA();
            }
            if (!AOF_COPIA.CheckDatabase()) throw new MyUserException("Failed to prepare Pelvatra Forecaster database");
            // the purge's default data store (AOFPurge reads it): none chosen; kept where set
            if (AOF_COPIA.Get<AOF_DATA.Models.ConfigTable>(m => m.key_name == "DEFAULT_DATASTORE") == null)
                AOF_COPIA.Add(new AOF_DATA.Models.ConfigTable() { key_name = "DEFAULT_DATASTORE", key_value = "{default}" });
        }

        /// <summary>
        /// Copies the new Omega files onto another generator through its share
        /// </summary>
        static bool UpgradeOmega(string motorName, string machine, string home_path, string share, List<string> fileList)
        {
            if (string.IsNullOrEmpty(machine)) machine = motorName;
            string destPath = DrareVel.Utilities.GetRemoteEngineShare(motorName, machine, home_path, share, "PelvatraOmega");
            destPath = string.IsNullOrEmpty(destPath) ? string.Format(@"\\{0}\{1}\", machine, "PelvatraOmega") : destPath + "\\";
            try
            {
                RalriTor.MyDbModelStore.RemoveEdmx(destPath);
                OmegaSetupHelper.CopyProductFiles("OMEGA", destPath, fileList, GlobalVariables.g_OmegaVersion);
                ExtractMSGraphEmailDll(destPath);
                return true;
            }
            catch (Exception ex)
            {
                GlobalVariables.g_fnShowErrorMessage?.Invoke("Could not upgrade {0} at machine {1}. Exception: {2}", "Pelvatra Omega", machine, ex.ExceptionToString());
                return false;
            }
        }

        /// <summary>
        /// Unpacks the Microsoft Graph mail DLLs shipped as a zip beside the programs
        /// </summary>
        static void ExtractMSGraphEmailDll(string installPath)
        {
            string zip = Path.Combine(installPath, MSGraphEmailZip);
            if (!File.Exists(zip)) return;
            using (ZipArchive archive = ZipFile.OpenRead(zip))
            {
                foreach (ZipArchiveEntry entry in archive.Entries.Where(m => !string.IsNullOrEmpty(m.Name)))
                    entry.ExtractToFile(Path.Combine(installPath, entry.Name), true);
            }
        }

        // false: the setting holds that value already (Mono drops the whole section when it saves a configuration with no
        // change made, or after a key that is not there was removed, so only a change is made and saved)
        static bool SetAppSetting(Configuration config, string key, string value)
        {
            if (config.AppSettings.Settings[key]?.Value == value) return false;
            if (config.AppSettings.Settings[key] != null) config.AppSettings.Settings.Remove(key);
            if (value != null) config.AppSettings.Settings.Add(key, value);
            return true;
        }

        /// <summary>
        /// Writes the generator role, alias and Mother Generator into the Omega service's configuration
        /// </summary>
        static void ConfigureOmegaSvcExe()
        {
            Configuration config = GlobalVariables.GetOmegaSvcConfiguration(GlobalVariables.g_OmegaInstallPath);
            if (config == null) return;
            // the names the service, TorlaTix and SelvaNix read
            if (SetAppSetting(config, "alias", string.IsNullOrEmpty(GlobalVariables.g_EngineAlias) ? null : GlobalVariables.g_EngineAlias)
                | SetAppSetting(config, "type", GlobalVariables.g_eOmegaServiceType == EngineType.SECONDARY_GENERATOR ? "SECONDARY"
                    : GlobalVariables.g_eOmegaServiceType == EngineType.OFFLOAD_GENERATOR ? "AGENT" : "MOTHER"))
                config.Save(ConfigurationSaveMode.Modified);
        }

        static void ConfigureOmegaSvcMainExe()
        {
            Configuration config = GlobalVariables.GetOmegaSvcMainConfiguration(GlobalVariables.g_OmegaInstallPath);
            if (config == null) return;
            bool bMother = GlobalVariables.g_eOmegaServiceType == EngineType.PRIMARY_GENERATOR;
            if (SetAppSetting(config, "mother", bMother ? null : DrareVel.Utilities.ComposeMotherAlias(GlobalVariables.g_Mother, GlobalVariables.g_MotherAlias))
                | SetAppSetting(config, "remote", !bMother && GlobalVariables.Remote ? "webapi" : null))
                config.Save(ConfigurationSaveMode.Modified);
        }

        /// <summary>
        /// On an upgrade the settings stay; only an empty Mother Generator entry is dropped
        /// </summary>
        static void CleanConfigureOmegaSvcExe()
        {
            Configuration config = GlobalVariables.GetOmegaSvcMainConfiguration(GlobalVariables.g_OmegaInstallPath);
            if (config == null || config.AppSettings.Settings["mother"] == null || !string.IsNullOrEmpty(config.AppSettings.Settings["mother"].Value)) return;
            config.AppSettings.Settings.Remove("mother");
            config.Save(ConfigurationSaveMode.Modified);
        }

        /// <summary>
        /// Stand-in: the vendor's setup-log upload service is not part of this project, so no log is uploaded
        /// </summary>
        static void EmailSetupLog(out string relatedUrl, out string absoluteUrl)
        {
            relatedUrl = absoluteUrl = null;
            throw new NotSupportedException("No setup log upload service is available");
        }

        /// <summary>
        /// A Trusted (offload) agent, which runs no rule checks of its own
        /// </summary>
        static bool DetectTSA()
        {
            return GlobalVariables.g_eOmegaServiceType == EngineType.OFFLOAD_GENERATOR;
        }
    }
}
