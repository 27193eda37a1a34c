// Setup-engine steps that the console (068) and window (067) installers call and that were missing, written from
// those callers: argument parsing, the checks before an install, the install folders, NGINX and the post-uninstall clean-up.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Microsoft.Win32;
using AAMCommon;
using AOFCommon;
using DalbeLio;
using Utilities = DrareVel.Utilities;
using DrareVel;
using NorriTix;
using TellaVo;
using Newtonsoft.Json;

namespace CalneNia
{
    public static partial class OmegaSetupCore
    {
        public const string OmegaHive = @"Software\Pelvatra\PELVATRA_OMEGA";
        public const string AAMHive = @"Software\Pelvatra\PELVATRA_ALERT_MECHANISM";
        public const string AOFHive = @"Software\Pelvatra\PELVATRA_OMEGA_FORECASTER";
        /// <summary>
        /// File name of the folder list written to the temp folder by PostUninstall and handed to
        /// the clean-up program as its first argument.
        /// </summary>
        const string PostUninstallList = "OmegaPostUninstall.txt";

        /// <summary>
        /// Reads the arguments the engine itself takes (/name:value or /flag); the installer programs read the others.
        /// A known argument without its value is refused.
        /// </summary>
        public static void ParseArguments(string[] args)
        {
            // Names that match no case are skipped without error, so the installer programs can
            // read their own arguments from the same array.
            foreach (string arg in args)
            {
                // Only the first colon splits name from value, so "/input_path:C:\data" gives name
                // "/input_path" and value "C:\data"; a flag such as "/relax" has no colon and a
                // null value.
                int colon = arg.IndexOf(':');
                // Lowercasing makes argument names case-insensitive ("/DR" matches "/dr"); values
                // keep their case, except the engine alias, which is uppercased.
                string name = (colon < 0 ? arg : arg.Substring(0, colon)).ToLower();
                // Surrounding double quotes are removed from both ends, so /cluster:"A B" yields A
                // B.
                string value = colon < 0 ? null : arg.Substring(colon + 1).Trim('"');
                switch (name)
                {
                    case "/engine_alias": GlobalVariables.g_EngineAlias = RequireValue(arg, value).ToUpper(); break;
                    case "/input_path": GlobalVariables.g_InputPath = RequireValue(arg, value); break;
                    case "/cluster": GlobalVariables.g_ClusterName = RequireValue(arg, value); break;
                    case "/other_motor": GlobalVariables.g_OtherMotor = RequireValue(arg, value); break;
                    case "/google_api_key": GlobalVariables.g_GoogleAPIKey = RequireValue(arg, value); break;
                    case "/company": GlobalVariables.g_LicenseCompany = RequireValue(arg, value); break;
                    case "/contact": GlobalVariables.g_LicenseContact = RequireValue(arg, value); break;
                    case "/email": GlobalVariables.g_LicenseEmail = RequireValue(arg, value); break;
                    case "/relax": GlobalVariables.g_relaxRequirement = true; break;
                    case "/force_upgrade": GlobalVariables.g_forceUpgradeAllEngine = true; break;
                    case "/single_upgrade": GlobalVariables.g_bSingleUpgrade = true; break;
                    case "/dr": GlobalVariables.g_bDR = true; break;
                    // /keep_data clears a flag rather than setting one: the database is cleaned
                    // unless this argument is given.
                    case "/keep_data": GlobalVariables.g_bCleanDatabase = false; break;
                    case "/local_service": GlobalVariables.g_bUseLocalServiceAccount = true; break;
                    case "/no_email_log": GlobalVariables.g_EmailLog = false; break;
                }
            }
        }

        static string RequireValue(string arg, string value)
        {
            // Both a missing colon (null) and an empty value after it ("/cluster:" or
            // "/cluster:\"\"") end up here, and the whole parse stops with a user error naming the
            // raw argument.
            if (string.IsNullOrEmpty(value)) throw new MyUserException("Invalid argument: {0} (a value is required)", arg);
            return value;
        }

        public static bool TestDotNet(out string err)
        {
            // Tries the registry-based check first; only when it fails does the Mono fallback run,
            // and that fallback returns true with err holding a description of the runtime found
            // rather than an error.
            if (OmegaSetupHelper.TestDotNet(GlobalVariables.ProductName, out err)) return true;
            // Mono keeps no .NET Framework registry entries: the runtime this program runs on is the framework
            Type mono = Type.GetType("Mono.Runtime");
            if (mono == null) return false;
            // GetDisplayName is a non-public static method found by reflection; the
            // null-conditional call leaves an empty name if it is absent, and Environment.Version
            // supplies the runtime version.
            err = string.Format("Discovered Mono {0} (.NET Framework {1})", mono.GetMethod("GetDisplayName", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)?.Invoke(null, null), Environment.Version);
            return true;
        }

        /// <summary>
        /// Returns null both when the hive is absent (key is then null) and when the value is
        /// missing or not a string; a caller that gets a key is responsible for disposing it.
        /// </summary>
        static string ReadHomePath(string hive, string alias, out RegistryKey key)
        {
            key = Registry.LocalMachine.OpenSubKey(hive);
            if (key == null) return null;
            // With alias "east" the value read is "HOME_PATH@EAST"; without an alias it is plain
            // "HOME_PATH", so several aliased engines can share one hive.
            return key.GetValue(string.IsNullOrEmpty(alias) ? "HOME_PATH" : "HOME_PATH@" + alias.ToUpper()) as string;
        }

        /// <summary>
        /// Finds from the registry which products are installed on this generator, where, and on which database
        /// </summary>
        public static bool TestInstalledComponents(out string err)
        {
            err = string.Empty;
            try
            {
                string alias = GlobalVariables.g_EngineAlias;
                RegistryKey key;
                string path = ReadHomePath(OmegaHive, alias, out key);
                EngineType type = EngineType.PRIMARY_GENERATOR;
                // No primary entry: the first key is released before the out parameter is
                // overwritten, and the secondary-generator hive is tried with the same alias.
                if (path == null)
                {
                    key?.Dispose();
                    path = ReadHomePath(OmegaHive + "@DAUGHTER", alias, out key);
                    type = EngineType.SECONDARY_GENERATOR;
                }
                // A non-null path implies the key was opened, so the key accesses below cannot
                // meet a null key.
                GlobalVariables.g_bOmegaInstalled = path != null;
                if (path != null)
                {
                    GlobalVariables.g_OmegaInstallPath = path;
                    GlobalVariables.g_OmegaVersion = GetInstalledVersion(path);
                    // A primary-generator entry without an SQL_TYPE value is classed as an offload
                    // generator; a secondary keeps its type whatever SQL_TYPE holds.
                    GlobalVariables.g_eOmegaServiceType = type == EngineType.PRIMARY_GENERATOR && key.GetValue("SQL_TYPE") == null ? EngineType.OFFLOAD_GENERATOR : type;
                    // key.Name starts with "HKEY_LOCAL_MACHINE\", so cutting at the first
                    // backslash yields the subkey path relative to HKLM, which is passed on with
                    // the install folder.
                    OmegaSetupHelper.GetSqlSettings(key.Name.Substring(key.Name.IndexOf('\\') + 1), path);
                }
                key?.Dispose();

                // For the AAM and Forecaster only the path is needed, so the key is disposed at
                // once.
                path = ReadHomePath(AAMHive, alias, out key);
                key?.Dispose();
                GlobalVariables.g_bAAMInstalled = path != null;
                if (path != null)
                {
                    GlobalVariables.g_AAMInstallPath = path;
                    GlobalVariables.g_AAMVersion = GetInstalledVersion(path);
                    // the generator kind the install wrote into the AAM service's configuration (none: the AAM of an Omega generator)
                    string generator = GlobalVariables.GetAAMSvcConfiguration(path)?.AppSettings.Settings["generator"]?.Value;
                    // Any missing or unrecognised "generator" value, including an unreadable
                    // configuration, maps to NORMAL.
                    GlobalVariables.g_eAAMServiceType = generator == "standalone" ? AAMServiceType.STANDALONE : generator == "mail" ? AAMServiceType.MAIL_ENGINE : generator == "sms" ? AAMServiceType.SMS_ENGINE : AAMServiceType.NORMAL;
                }

                path = ReadHomePath(AOFHive, alias, out key);
                key?.Dispose();
                GlobalVariables.g_bAOFInstalled = path != null;
                if (path != null) { GlobalVariables.g_AOFInstallPath = path; GlobalVariables.g_AOFVersion = GetInstalledVersion(path); }
                // True means the registry was read, not that anything is installed; the
                // g_b*Installed flags carry that result, and false comes only from an exception.
                return true;
            }
            catch (Exception ex)
            {
                err = string.Format("Could not determine installed components: {0}", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Reads the version of the executable named by OmegaProcess inside the given folder; an
        /// absent file gives an empty string rather than an error.
        /// </summary>
        static string GetInstalledVersion(string path)
        {
            string exe = Path.Combine(path, GlobalVariables.OmegaProcess);
            return File.Exists(exe) ? FileVersionInfo.GetVersionInfo(exe).FileVersion : string.Empty;
        }

        /// <summary>
        /// A Trusted agent and the AAM Mail/SMS generators keep no database of their own
        /// </summary>
        public static void TestRequireSql()
        {
            // Omega takes precedence: if Omega is chosen or already installed, its type decides
            // even when the AAM is also chosen. A Forecaster-only or empty selection always
            // requires SQL.
            if (GlobalVariables.g_bDoOmega || GlobalVariables.g_bOmegaInstalled)
                GlobalVariables.g_bRequireSql = GlobalVariables.g_eOmegaServiceType != EngineType.OFFLOAD_GENERATOR;
            else if (GlobalVariables.g_bDoAAM)
                GlobalVariables.g_bRequireSql = GlobalVariables.g_eAAMServiceType != AAMServiceType.MAIL_ENGINE && GlobalVariables.g_eAAMServiceType != AAMServiceType.SMS_ENGINE;
            else
                GlobalVariables.g_bRequireSql = true;
        }

        /// <summary>
        /// Turns the operation and product choice into the products to install: 0-2 Omega (primary, secondary, trusted agent),
        /// 3 Alert Mechanism, 4 Forecaster, 5 Mail generator, 6 SMS generator
        /// </summary>
        public static bool VerifySelectComponent(int opSelect, int productSel, out string err)
        {
            err = string.Empty;
            // Any operation other than 0 leaves the current product flags and types untouched.
            if (opSelect != 0) return true;
            // All three flags are reset first so that exactly one product is selected after this
            // call.
            GlobalVariables.g_bDoOmega = GlobalVariables.g_bDoAAM = GlobalVariables.g_bDoAOF = false;
            switch (productSel)
            {
                case 0: case 1: case 2:
                    GlobalVariables.g_bDoOmega = true;
                    GlobalVariables.g_eOmegaServiceType = productSel == 0 ? EngineType.PRIMARY_GENERATOR : productSel == 1 ? EngineType.SECONDARY_GENERATOR : EngineType.OFFLOAD_GENERATOR;
                    break;
                case 3: case 5: case 6:
                    GlobalVariables.g_bDoAAM = true;
                    // Selection 3 maps to STANDALONE; 5 and 6 pick the Mail and SMS generators.
                    GlobalVariables.g_eAAMServiceType = productSel == 5 ? AAMServiceType.MAIL_ENGINE : productSel == 6 ? AAMServiceType.SMS_ENGINE : AAMServiceType.STANDALONE;
                    break;
                case 4:
                    GlobalVariables.g_bDoAOF = true;
                    GlobalVariables.g_eAOFServiceType = AOFServiceType.STANDALONE;
                    break;
                default:
                    err = string.Format("Invalid product selection: {0}", productSel);
                    return false;
            }
            // Only a primary generator counts as three components; every other choice, including a
            // secondary generator or trusted agent, counts as one.
            GlobalVariables.g_TotalComponentsToInstall = GlobalVariables.g_bDoOmega && GlobalVariables.g_eOmegaServiceType == EngineType.PRIMARY_GENERATOR ? 3 : 1;
            // Runs last because it reads the flags and service types just set.
            TestRequireSql();
            return true;
        }

        /// <summary>
        /// Free disk space on the install drive and a writable install folder
        /// </summary>
        public static bool TestBasicPrerequisites(out string err)
        {
            err = string.Empty;
            // Falls back to the default folder when no install path has been configured yet, so
            // the check can run before ConfigureInstallPath.
            string path = string.IsNullOrEmpty(GlobalVariables.g_InstallPath) ? GetDefaultInstallPath() : GlobalVariables.g_InstallPath;
            string root = Path.GetPathRoot(Path.GetFullPath(path));
            // Picks the drive whose name is the longest prefix of the full path: for "/home/u/app"
            // with drives "/" and "/home", "/home" wins. If none matches, the path's root is used.
            DriveInfo drive = DriveInfo.GetDrives().Where(m => Path.GetFullPath(path).StartsWith(m.Name, StringComparison.OrdinalIgnoreCase)).OrderByDescending(m => m.Name.Length).FirstOrDefault() ?? new DriveInfo(root);
            // Integer division truncates, so 1,572,864 free bytes count as 1 MB.
            long freeMB = drive.AvailableFreeSpace / (1024 * 1024);
            if (freeMB < Constants.minDiskSpaceMB)
            {
                err = string.Format("Not enough disk space on {0}: {1} MB free, {2} MB needed", drive.Name, freeMB, Constants.minDiskSpaceMB);
                return false;
            }
            return true;
        }

        public static string GetDefaultInstallPath()
        {
            string programs = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            // Where the platform reports no Program Files folder, the root of the current
            // directory is used; for example, a current directory of /opt/x gives /Pelvatra.
            return Path.Combine(string.IsNullOrEmpty(programs) ? Path.GetPathRoot(Environment.CurrentDirectory) : programs, "Pelvatra");
        }

        /// <summary>
        /// Sets the product folders under the install folder and makes sure they can be written
        /// </summary>
        public static bool ConfigureInstallPath(string installPath, out string err)
        {
            err = string.Empty;
            // Relative paths are refused, so the product folders below are always absolute.
            if (string.IsNullOrEmpty(installPath) || !Path.IsPathRooted(installPath))
            {
                err = string.Format("Invalid installation path: {0}", installPath);
                return false;
            }
            GlobalVariables.g_InstallPath = installPath.TrimEnd(Constants.charsToTrim);
            // Products already found installed keep the folder read from the registry; only
            // products not yet installed get a folder under the new install path, so this should
            // follow TestInstalledComponents.
            if (!GlobalVariables.g_bOmegaInstalled) GlobalVariables.g_OmegaInstallPath = Path.Combine(GlobalVariables.g_InstallPath, "PelvatraOmega");
            if (!GlobalVariables.g_bAAMInstalled) GlobalVariables.g_AAMInstallPath = Path.Combine(GlobalVariables.g_InstallPath, "PelvatraAlertMechanism");
            if (!GlobalVariables.g_bAOFInstalled) GlobalVariables.g_AOFInstallPath = Path.Combine(GlobalVariables.g_InstallPath, "PelvatraForecaster");
            // The folder is created before the write probe, since the probe needs an existing
            // folder; CreateDirectory does nothing if it already exists.
            try { Directory.CreateDirectory(GlobalVariables.g_InstallPath); }
            catch (Exception ex) { err = string.Format("Could not create installation path {0}: {1}", installPath, ex.Message); return false; }
            if (!GlobalVariables.g_InstallPath.IsFolderWritable())
            {
                err = string.Format("Installation path is not writable: {0}", installPath);
                return false;
            }
            return true;
        }

        public static bool TestSqlCEV40Installed()
        {
            // SQL Server Compact 4.0 counts as installed only if its registry key exists and has a
            // Version value.
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server Compact Edition\v4.0"))
                return key != null && key.GetValue("Version") != null;
        }

        /// <summary>
        /// Runs the SQL Server Compact 4.0 runtime installer of the install medium (OTHERS\SSCERuntime_x64-ENU.exe)
        /// </summary>
        public static bool InstallSqlCEV40(out string err)
        {
            err = string.Empty;
            string exe = System.IO.Path.Combine(GlobalVariables.InputPath, "OTHERS", "SSCERuntime_x64-ENU.exe");
            if (!File.Exists(exe)) { err = string.Format("Could not find {0}", exe); return false; }
            try
            {
                // UseShellExecute is false, so the executable is started directly; setup blocks
                // until the installer exits.
                using (Process proc = Process.Start(new ProcessStartInfo(exe, "/i /passive") { UseShellExecute = false }))
                    proc.WaitForExit();
            }
            catch (Exception ex) { err = ex.Message; return false; }
            // The exit code is not read; success is judged by checking the registry again after
            // the installer finishes.
            if (!TestSqlCEV40Installed()) { err = "SQL Server Compact 4.0 is still not installed"; return false; }
            return true;
        }

        /// <summary>
        /// The local SQL Server instance the database page proposes (the default or the first named instance)
        /// </summary>
        public static string GetDefaultSQLServer()
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server\Instance Names\SQL"))
            {
                // Value names are instance names; sorting puts MSSQLSERVER (the default instance)
                // first, and OrderBy is stable, so named instances keep registry order.
                string instance = key?.GetValueNames().OrderBy(m => m == "MSSQLSERVER" ? 0 : 1).FirstOrDefault();
                if (instance == null) return Environment.MachineName;
                // The default instance is addressed by machine name alone, a named one as
                // machine\instance, e.g. "HOST\SQLEXPRESS"; with no key or no instances the bare
                // machine name is returned.
                return instance == "MSSQLSERVER" ? Environment.MachineName : Environment.MachineName + "\\" + instance;
            }
        }

        static string AskMother(string mother, string alias, SSLServerRequest request, object info)
        {
            // Shared by all the Mother Generator queries: open an SSL connection on SSLPort, send
            // the request with a JSON payload, and return the answer text.
            using (MyIpport rptr = new MyIpport() { bWaitData = true })
            {
                rptr.ConnectSSL(mother, GlobalVariables.SSLPort);
                rptr.SendReqData(request, JsonConvert.SerializeObject(info));
                // Waits at most 60 seconds for the reply; a timeout and a non-OK status both raise
                // the same user error, which includes the status.
                if (!rptr.eventDone.WaitOne(TimeSpan.FromSeconds(60)) || rptr.status != SSLClientStatus.OK)
                    throw new MyUserException("Could not reach Mother Generator '{0}' ({1})", Utilities.ComposeMotherAlias(mother, alias), rptr.status);
                return rptr.data;
            }
        }

        /// <summary>
        /// Asks the Mother Generator which kind of generator it is; throws when it cannot be reached or is no Omega generator
        /// </summary>
        public static void TestOmegaMotherExist(string mother, string alias, bool remote, bool useHttp, out EngineType engineType)
        {
            // The answer must be an EngineType name, matched case-insensitively; any other text is
            // treated as a machine that is not a generator.
            string answer = AskMother(mother, alias, SSLServerRequest.IsMotherEngine, new { engine = Utilities.ComposeMotherAlias(mother, alias) });
            if (!Enum.TryParse(answer, true, out engineType))
                throw new MyUserException("Machine '{0}' is not a Pelvatra Omega Generator", Utilities.ComposeMotherAlias(mother, alias));
        }

        public static void TestAAMMotherExist(string mother, string alias, bool remote, bool useHttp)
        {
            TestOmegaMotherExist(mother, alias, remote, useHttp, out EngineType type);
            // An offload generator is rejected as an AAM mother; every other generator type
            // returned passes.
            if (type == EngineType.OFFLOAD_GENERATOR)
                throw new MyUserException("Machine '{0}' runs no Pelvatra Alert Mechanism", Utilities.ComposeMotherAlias(mother, alias));
        }

        public static bool TestOmegaEngineExist(string mother, string alias, bool remote, bool useHttp, string engine)
        {
            string answer = AskMother(mother, alias, SSLServerRequest.EngineExist, new { engine });
            // Only an answer that parses as true ("true" or "True") means the engine exists; any
            // other text gives false, while an unreachable mother still throws from AskMother.
            return bool.TryParse(answer, out bool exist) && exist;
        }

        /// <summary>
        /// Unpacks NGINX (OTHERS\nginx*.zip of the input folder) into the install folder and points it at the Web UI
        /// </summary>
        public static void InstallNGIX()
        {
            // Takes the first matching package; with none present a user error names the searched
            // folder.
            string zip = Directory.GetFiles(Path.Combine(GlobalVariables.InputPath, "OTHERS"), "nginx*.zip").FirstOrDefault()
                ?? throw new MyUserException("NGINX package not found in {0}", Path.Combine(GlobalVariables.InputPath, "OTHERS"));
            string install = GetNginxPath();
            // Any earlier NGINX folder is deleted first, so extraction never meets existing files
            // and no old configuration survives.
            if (Directory.Exists(install)) Directory.Delete(install, true);
            ZipFile.ExtractToDirectory(zip, install);
            // nginx.conf is searched at any depth because the package may nest its files under a
            // top folder; if none is found, conf\nginx.conf is created.
            string conf = Directory.GetFiles(install, "nginx.conf", SearchOption.AllDirectories).FirstOrDefault() ?? Path.Combine(install, "conf", "nginx.conf");
            Directory.CreateDirectory(Path.GetDirectoryName(conf));
            // The shipped configuration is replaced: NGINX listens for TLS on 443 and forwards
            // every request to the local HTTP port of the Web UI.
            File.WriteAllText(conf, string.Join(Environment.NewLine, new[] {
                "events { worker_connections 1024; }",
                "http {",
                "  server {",
                "    listen 443 ssl;",
                "    ssl_certificate cert.pem;",
                "    ssl_certificate_key cert.key;",
                "    location / { proxy_pass http://127.0.0.1:" + GlobalVariables.HttpPort + "; }",
                "  }",
                "}" }));
            log.InfoFormat("NGINX installed in {0}", install);
        }

        public static void UninstallNGINX()
        {
            // Resolves the folder the same way as InstallNGIX, so both must see the same
            // g_InstallPath; the log line is written even when nothing was there.
            string install = GetNginxPath();
            if (Directory.Exists(install)) Directory.Delete(install, true);
            log.InfoFormat("NGINX removed from {0}", install);
        }

        static string GetNginxPath()
        {
            // Without a configured install path this resolves under the default install folder,
            // e.g. ...\Pelvatra\nginx.
            return Path.Combine(string.IsNullOrEmpty(GlobalVariables.g_InstallPath) ? GetDefaultInstallPath() : GlobalVariables.g_InstallPath, "nginx");
        }

        /// <summary>
        /// Hands the folders that could not be removed while setup ran to OmegaPostUninstall.exe, which deletes them once setup has exited
        /// </summary>
        public static void PostUninstall()
        {
            // Null, empty and already-deleted entries are dropped and exact duplicates removed;
            // with nothing left, no file is written and no process started.
            List<string> folders = GlobalVariables.g_PostUninstallFolders.Where(m => !string.IsNullOrEmpty(m) && Directory.Exists(m)).Distinct().ToList();
            if (folders.Count == 0) return;
            string list = Path.Combine(Path.GetTempPath(), PostUninstallList);
            File.WriteAllLines(list, folders);
            // The clean-up program is expected next to the running assembly; if absent, the folder
            // list stays in the temp folder and the folders are only logged.
            string exe = Path.Combine(Utilities.GetCurrentAssemblyDirectory(), "OmegaPostUninstall.exe");
            if (!File.Exists(exe)) { log.WarnFormat("Could not find {0}; remove by hand: {1}", exe, string.Join(", ", folders)); return; }
            // Arguments are the list file and this process's id; under Mono the program runs
            // through the mono launcher, with its own path as the first argument.
            ProcessStartInfo psi = Type.GetType("Mono.Runtime") == null
                ? new ProcessStartInfo(exe, string.Format("\"{0}\" {1}", list, Process.GetCurrentProcess().Id))
                : new ProcessStartInfo("mono", string.Format("\"{0}\" \"{1}\" {2}", exe, list, Process.GetCurrentProcess().Id));
            psi.UseShellExecute = false;
            // Started without waiting, so setup can exit and release the folders.
            Process.Start(psi);
        }
    }

    /// <summary>
    /// Stand-in for the geo-location web service the installer asks for this machine's city: no such service is
    /// reachable here, so the location stays undetermined and the engine's default location is used.
    /// </summary>
    public static class IP2Location
    {
        public static void DetermineLocationProc()
        {
            // Every call clears the flag, so a location found earlier is also discarded.
            GlobalVariables.g_GeoLocationDetermined = false;
        }
    }

    public static partial class SetupExtensions
    {
        /// <summary>
        /// True when a file can be created in the folder
        /// </summary>
        public static bool IsFolderWritable(this string folder)
        {
            try
            {
                // A GUID in "N" format gives a 32-hex-digit name that will not overwrite an
                // existing file.
                string probe = Path.Combine(folder, Guid.NewGuid().ToString("N") + ".tmp");
                File.WriteAllText(probe, string.Empty);
                File.Delete(probe);
                // Any exception in writing or deleting yields false; if only the delete fails, the
                // probe file is left behind.
                return true;
            }
            catch (Exception) { return false; }
        }
    }
}
