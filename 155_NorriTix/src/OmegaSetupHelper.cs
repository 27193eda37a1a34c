/*
 * Deploys product files and records product configuration for a setup program, taking all its
 * settings from the shared static fields of GlobalVariables. CopyProductFiles moves files from the
 * input folder, or a subfolder of it, into the install folder. It asks IsFileNotToCopy which files
 * to skip, adds the shared files that GetCommonFiles finds in package.json, and reports progress
 * through g_fnShowProgress when a window has set it. ConfigureProducts writes the SQL
 * configuration XML and the values under HKLM\Software\Pelvatra, PrepareUninstallStub adds or
 * removes the Windows uninstall entry, and GetSqlSettings reads saved SQL settings back into the
 * globals. TestDotNet, TestAdministrator and GrantLogonAsServiceRight check or prepare the machine
 * and the service account. Copy failures surface as ApplicationException, while the registry and
 * check methods log the error and return false.
 */
using DrareVel;
using RalriTor;
using PelvatraOmegaFileInfo;
using PelvatraOmegaHelperCPP;
using TalbeVo;
using log4net;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.DirectoryServices.AccountManagement;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.Text.RegularExpressions;

namespace NorriTix
{
    public static class OmegaSetupHelper
    {
        /// <summary>
        /// Logger named after OmegaSetupHelper, shared by every method here for info, warning,
        /// error and fatal entries.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Empties path and returns false if any file or nested folder could not be removed; a path
        /// that does not exist counts as success. With bRecursive false only the top-level files
        /// are deleted, and subfolders and the folder itself stay; with true the folder itself is
        /// removed as well.
        /// </summary>
        public static bool ClearDirectory(string path, bool bRecursive)
        {
            bool result = true;
            try
            {
                if (!Directory.Exists(path))
                {
                    return result;
                }

                // Fast path: try to delete the whole tree in one call and return at once. If it
                // throws, for example on a locked or read-only file, the error is swallowed and
                // the slower per-item pass below runs, so each file that cannot be deleted gets
                // its own warning.
                if (bRecursive)
                {
                    try
                    {
                        Directory.Delete(path, true);
                        return result;
                    }
                    catch
                    {
                        ;
                    }

                }

                // Each file is deleted on its own so that one failure does not stop the rest; a
                // failure is logged and only lowers the result.
                foreach (var path1 in Directory.GetFiles(path))
                {
                    try
                    {
                        File.Delete(path1);
                    }
                    catch (Exception ex)
                    {
                        log.WarnFormat("Failed to delete file '{0}' {1}", path1, ex.ExceptionToString());
                        result = false;
                    }
                }

                if (bRecursive)
                {
                    // Child folders are cleared by this same method, so a failure deep in the tree
                    // comes back up as false.
                    foreach (var path2 in Directory.GetDirectories(path))
                    {
                        if (!ClearDirectory(path2, true))
                        {
                            result = false;
                        }
                    }
                }

                // Once the contents are cleared, a second attempt removes the folder itself; its
                // failure is ignored because result already reflects the files that could not be
                // deleted.
                if (bRecursive)
                {
                    try
                    {
                        Directory.Delete(path, true);
                    }
                    catch
                    {
                        ;
                    }

                }
            }
            catch (Exception ex)
            {
                log.WarnFormat("Failed to delete directory '{0}' {1}", path, ex.ExceptionToString());
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Mirrors localPath into toPath, overwriting existing files and creating missing
        /// destination folders. Unlike ClearDirectory, any failure throws ApplicationException, so
        /// a partial copy can be left behind and the caller has to treat the exception as fatal.
        /// </summary>
        public static void CopyDirectory(string localPath, string toPath, bool bRecursive)
        {
            log.InfoFormat("Copy Directory: {0} => {1}", localPath, toPath);
            if (!Directory.Exists(toPath))
            {
                Directory.CreateDirectory(toPath);
            }

            string[] files = null;
            try
            {
                files = Directory.GetFiles(localPath);
            }
            catch (Exception ex)
            {
                throw new System.ApplicationException(string.Format("Failed to read files in folder: {0} ({1})", localPath, ex.ExceptionToString()));
            }

            foreach (var file in files)
            {
                // Progress is reported with 0 percent here, so only the text changes; because of
                // the null-conditional call nothing happens when no setup window has set the
                // delegate.
                GlobalVariables.g_fnShowProgress?.Invoke(0, "Copying file: " + Path.GetFileName(file));
                try
                {
                    File.Copy(file, toPath + "\\" + Path.GetFileName(file), true);
                    log.InfoFormat("Copied: {0}", Path.GetFileName(file));
                }
                catch (Exception ex)
                {
                    log.FatalFormat("Could not copy file: {0} ({1})", file, ex.ExceptionToString());
                    throw new System.ApplicationException("File copy failed");
                }
            }

            if (bRecursive)
            {
                string[] folders = null;
                try
                {
                    folders = Directory.GetDirectories(localPath);
                }
                catch (Exception ex)
                {
                    throw new System.ApplicationException(string.Format("Failed to read subfolders in folder: {0} ({1})", localPath, ex.ExceptionToString()));
                }

                foreach (var folder in folders)
                {
                    // The destination subfolder keeps the source folder's name; for example,
                    // C:\src\bin copied under D:\app becomes D:\app\bin.
                    CopyDirectory(folder, toPath + "\\" + Path.GetFileName(folder), true);
                }
            }
        }

        /// <summary>
        /// The stamp file is package.json in the given folder; IsFileNotToCopy skips the same name,
        /// and CopyFileListJson copies it separately.
        /// </summary>
        private static string GetStampFile(string path)
        {
            return path + @"\package.json";
        }

        /// <summary>
        /// Returns the names of shared files that package.json assigns to productPath but that are
        /// not already shipped as .exe or .dll in path\productPath. Without package.json the list
        /// is empty, so CopyProductFiles copies no common files. Example: the manifest lists A.dll
        /// and B.dll for "Engine" and path\Engine contains a.DLL, so the result is just B.dll.
        /// </summary>
        public static List<string> GetCommonFiles(string path, string productPath)
        {
            string[] extensions = new string[2] { ".exe", ".dll" };
            string stampFile = GetStampFile(path);
            if (File.Exists(stampFile))
            {
                List<string> result;
                List<string> files;
                string json = File.ReadAllText(stampFile);

                // TypeNameHandling.None keeps the deserializer from honouring $type entries in the
                // manifest, so only FileListInfo and its declared member types are built.
                JsonSerializerSettings settings = new JsonSerializerSettings
                {
                    TypeNameHandling = TypeNameHandling.None
                };
                FileListInfo fileListInfo = JsonConvert.DeserializeObject<FileListInfo>(json, settings);

                // Manifest entries keep their name as written, which may include a folder; only
                // the file-name part of it is compared when entries are removed below.
                result = (from m in fileListInfo.infoList
                          where m.folders.Contains(productPath)
                          select m.name).ToList();

                // Only .exe and .dll files in the product folder count as already present; entries
                // with other extensions stay in the result even when a copy exists there.
                files = (from m in Directory.GetFiles(path + @"\" + productPath)
                         where extensions.Contains(Path.GetExtension(m).ToLower())
                         select Path.GetFileName(m)).ToList();

                // The comparison ignores case, so "Common.DLL" in the folder removes "common.dll"
                // from the manifest list.
                result.RemoveAll((string m) => files.Contains(Path.GetFileName(m), StringComparer.OrdinalIgnoreCase));
                return result;
            }

            return new List<string>();
        }

        /// <summary>
        /// Returns true when the file should be skipped. toPath is joined to the file name by plain
        /// concatenation, so it must already end with a backslash. installedVersion is consulted
        /// only for the report config and may be null or empty.
        /// </summary>
        public static bool IsFileNotToCopy(string file, string toPath, string installedVersion)
        {
            var fileName = Path.GetFileName(file).ToLower();

            // Any prerequisite description ending in _prereq.xml is never copied.
            if (fileName.EndsWith("_prereq.xml"))
                return true;

            switch (fileName.ToLower())
            {
                // Setup-time helpers and the manifest are never copied here; CopyFileListJson
                // writes package.json separately.
                case "argentloghelper.dll":
                case "argentprerequisitexml.dll":
                case "pelvatra_bootstrap.exe":
                case "pelvatra_prerequisites_test.exe":
                case "install.cmd":
                case "package.json":
                    return true;
                // On a fresh install this config is copied. An existing copy is kept when the
                // installed version is at least 2.2.2408.1 and is overwritten otherwise. Example:
                // installed 2.2.2408.1 with the file present gives true (skip); installed 2.1.x
                // gives false (overwrite).
                case "argentomegareport.exe.config":
                    if (!File.Exists(toPath + Path.GetFileName(file)))
                        return false;
                    else if (!String.IsNullOrEmpty(installedVersion) && Utilities.CompareOmegaVersion(installedVersion, "2.2.2408.1") >= 0)
                        // local test environment does jump versions without upgrade path through the install order preventing the creation of new config to overwrite the existing.
                        return true;
                    else
                        return false;
                // The bundled runtime DLL is copied only when the system folder from
                // SpecialFolder.System has no msvcr100.dll; otherwise the system copy is relied
                // on.
                case "msvcr100.dll":
                    var vcRedist = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "msvcr100.dll");
                    if (!File.Exists(vcRedist))
                    {
                        log.Info("Installing local copy of msvcr100.dll");
                        return false;
                    }
                    else
                        return true;
                default:
                    switch (Path.GetExtension(file).ToLower())
                    {
                        // Binaries and .conf files are always copied, overwriting what is
                        // installed.
                        case ".exe":
                        case ".dll":
                        case ".dlz":
                        case ".conf":
                            return false;
                        // Settings files are copied only on first deployment; an existing copy at
                        // the destination is kept, so local edits survive an upgrade. When no copy
                        // exists, break leads to the final return false and the file is copied.
                        case ".config":
                        case ".xml":
                        case ".ini":
                            if (File.Exists(toPath + Path.GetFileName(file)))
                                return true;
                            break;
                        // Every other extension is skipped unless the file matches one of the
                        // allow rules below; each break here falls through to return false, which
                        // means copy.
                        default:
                            {
                                string lowerFileName = fileName.ToLower();
                                if (string.Compare(fileName, "sla.txt", true) == 0 || string.Compare(fileName, "sla_lite.txt", true) == 0)
                                    break;
                                // These template files are copied only during an install, so an
                                // upgrade does not replace data the user may have edited.
                                if (GlobalVariables.g_operation == SetupOper.SETUP_INSTALL && (string.Compare(fileName, "SMS_EMAIL_GATEWAYS.TXT", true) == 0 || string.Compare(fileName, "SIMULATE_TMPL.json", true) == 0 || string.Compare(fileName, "LOCATIONS_TMPL.xls", true) == 0))
                                    break;
                                if (lowerFileName == "setup.msi" || lowerFileName == "local-chromium.zip" || lowerFileName == "waterfall.zip" || lowerFileName == "selrenia_bin.zip")
                                    break;
                                // Versioned nginx archives are copied when they match the pattern,
                                // in which a dot matches any character. "nginx-1.24.0.zip" passes
                                // as 1, any char, 2, then "4." for .+, 0, any char, zip. An
                                // nginx-*.zip that does not match is skipped.
                                if (lowerFileName.EndsWith(".zip") && lowerFileName.StartsWith("nginx-"))
                                {
                                    if (new Regex(@"^nginx-[\d]+.[\d].+[\d]+.zip$").Match(lowerFileName).Success)
                                        break;
                                }
                                else if (fileName.ToUpper().StartsWith("LICENSE."))
                                    break;
                                // Reached by any unlisted file with another extension, for example
                                // readme.txt, which is therefore not copied.
                                return true;
                            }
                    }
                    break;
            }

            // Reached after a break in either switch, so the file is copied.
            return false;
        }

        /// <summary>
        /// Copies the manifest from the input folder into toPath, which must end with a backslash.
        /// The read-only flag is cleared and the old copy deleted first, because deleting or
        /// overwriting a read-only file fails. Nothing happens when the input folder has no
        /// package.json.
        /// </summary>
        public static void CopyFileListJson(string toPath)
        {
            string path1 = GlobalVariables.InputPath + @"\package.json";
            if (File.Exists(path1))
            {
                string path2 = toPath + "package.json";
                if (File.Exists(path2))
                {
                    File.SetAttributes(path2, File.GetAttributes(path2) & ~FileAttributes.ReadOnly);
                    File.Delete(path2);
                }
                File.Copy(path1, path2, true);
            }
        }

        /// <summary>
        /// Copies the product's own files from InputPath, or InputPath\subFolder, to toPath, then
        /// each file named in commonFiles. toPath must end with a backslash and commonFiles must
        /// not be null. Any read or copy failure is logged and then throws ApplicationException.
        /// </summary>
        public static void CopyProductFiles(string subFolder, string toPath, List<string> commonFiles, string installedVersion)
        {
            var fromPath = GlobalVariables.InputPath;
            if (!string.IsNullOrEmpty(subFolder))
                fromPath = $@"{fromPath}\{subFolder}";

            string[] files = null;
            try
            {
                files = Directory.GetFiles(fromPath);
            }
            catch (Exception ex)
            {
                throw new System.ApplicationException(string.Format("Failed to read files in folder: {0} ({1})", fromPath, ex.ExceptionToString()));
            }
            log.InfoFormat("*** Install Path: {0}", toPath);
            var i = 0;
            // The manifest is placed first and outside the filter, because IsFileNotToCopy always
            // skips package.json.
            CopyFileListJson(toPath);
            foreach (var file in files)
            {
                if (IsFileNotToCopy(file, toPath, installedVersion))
                    continue;

                // Progress runs from 20 toward 50 percent across product and common files, using
                // integer division. Example: with 10 product files and 5 common files, the third
                // copy gives 20 + 3*30/15 = 26. Skipped files do not advance i, so the last value
                // can stay below 50.
                GlobalVariables.g_fnShowProgress?.Invoke(20 + ((++i) * 30) / (files.Length + commonFiles.Count), "Copying file: " + Path.GetFileName(file));
                try
                {
                    File.Copy(file, toPath + Path.GetFileName(file), true);
                    // A .dlz replaces the .dll of the same name at the destination; the old .dll
                    // is deleted so that only the new form remains.
                    if (Path.GetExtension(file).ToLower() == ".dlz" && File.Exists(toPath + Path.GetFileNameWithoutExtension(file) + ".dll"))
                        File.Delete(toPath + Path.GetFileNameWithoutExtension(file) + ".dll");
                    log.InfoFormat("Copied: {0}", Path.GetFileName(file));
                }
                catch (Exception ex)
                {
                    log.FatalFormat("Could not copy file: {0} ({1})", file, ex.ExceptionToString());
                    throw new System.ApplicationException("File copy failed");
                }
            }

            // Common files bypass IsFileNotToCopy and are always copied, overwriting the
            // destination.
            foreach (var commonFile in commonFiles)
            {
                // Search order is the product subfolder, then InputPath, its parent folder and
                // InputPath\COMMON; the first path that exists wins. A file found in none of them
                // aborts the copy.
                var file = $@"{fromPath}\{commonFile}";
                if (!File.Exists(file))
                    file = $@"{GlobalVariables.InputPath}\{commonFile}";

                if (!File.Exists(file))
                    file = $@"{GlobalVariables.InputPath}\..\{commonFile}";

                if (!File.Exists(file))
                    file = $@"{GlobalVariables.InputPath}\COMMON\{commonFile}";

                if (!File.Exists(file))
                {
                    log.FatalFormat("Missing common file: {0}", commonFile);
                    throw new System.ApplicationException("File copy failed");
                }

                GlobalVariables.g_fnShowProgress?.Invoke(20 + ((++i) * 30) / (files.Length + commonFiles.Count), "Copying file: " + Path.GetFileName(file));
                try
                {
                    File.Copy(file, toPath + Path.GetFileName(file), true);
                    if (Path.GetExtension(commonFile).ToLower() == ".dlz" && File.Exists(toPath + Path.GetFileNameWithoutExtension(commonFile) + ".dll"))
                        File.Delete(toPath + Path.GetFileNameWithoutExtension(commonFile) + ".dll");
                    log.InfoFormat("Copied: {0}", Path.GetFileName(file));
                }
                catch (Exception ex)
                {
                    log.FatalFormat("Could not copy file: {0} ({1})", file, ex.ExceptionToString());
                    throw new System.ApplicationException("File copy failed");
                }
                // A companion config such as X.dll.config is copied only when it is absent at the
                // destination, so an installed config is never overwritten here.
                if (File.Exists(file + ".config"))
                {
                    var fileConfig = file + ".config";
                    var destFileConfig = toPath + Path.GetFileName(fileConfig);
                    if (!File.Exists(destFileConfig))
                    {
                        try
                        {
                            File.Copy(fileConfig, destFileConfig, true);
                            log.InfoFormat("Copied: {0}", Path.GetFileName(fileConfig));
                        }
                        catch (Exception ex)
                        {
                            log.FatalFormat("Could not copy file: {0} ({1})", fileConfig, ex.ExceptionToString());
                            throw new System.ApplicationException("File copy failed");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes or removes the product's values under HKLM\Software\Pelvatra\regHiveKey in the
        /// default registry view. Returns true on success, or on removal when there is nothing to
        /// remove; any exception is logged and gives false. bNoSql limits an install to the home
        /// path value.
        /// </summary>
        private static bool PrepareProductRegHive(string regHiveKey, string InstallPath, bool bRemove, bool bNoSql = false)
        {
            bool result, atRoot;
            try
            {
                using (RegistryKey localMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default))
                {
                    string valueKey;
                    if (bRemove)
                    {
                        // On removal, a missing Pelvatra or hive key means nothing is registered,
                        // so the method succeeds without changes.
                        using (RegistryKey pelvatraKey = localMachine.OpenSubKey(@"Software\Pelvatra", true))
                        {
                            if (pelvatraKey == null)
                            {
                                return true;
                            };
                            atRoot = false;
                            using (RegistryKey hiveKey = pelvatraKey.OpenSubKey(regHiveKey, true))
                            {
                                if (hiveKey == null)
                                {
                                    return true;
                                };
                                hiveKey.GetValueNames();
                                // The value name is HOME_PATH, or HOME_PATH@ALIAS with the engine
                                // alias upper-cased; for example, alias "east" gives
                                // HOME_PATH@EAST, so several engines can share one hive.
                                valueKey = "HOME_PATH";
                                if (!string.IsNullOrEmpty(GlobalVariables.g_EngineAlias))
                                {
                                    valueKey += "@" + GlobalVariables.g_EngineAlias.ToUpper();
                                }
                                hiveKey.DeleteValue(valueKey, false);
                                // The hive is deleted only when no HOME_PATH value of any engine
                                // remains, so removing one alias leaves the others registered.
                                if (hiveKey.GetValueNames().Where(m => m.StartsWith("HOME_PATH")).Count() <= 0)
                                {
                                    atRoot = true;
                                }
                            }
                            if (atRoot)
                            {
                                // A failure to delete the hive is only logged, and the method
                                // still returns true.
                                try
                                {
                                    pelvatraKey.DeleteSubKey(regHiveKey, false);
                                }
                                catch (Exception ex)
                                {
                                    log.WarnFormat("Could not remove regitry: SOFTWARE\\Pelvatra\\{0} ({1})", regHiveKey, ex.ExceptionToString());
                                }
                            }
                        }
                    }
                    else
                    {
                        // These keys are disposed in the finally block rather than in using
                        // statements, because either one may be replaced by a newly created key.
                        var pelvatraKey = localMachine.OpenSubKey(@"Software\Pelvatra", true);
                        RegistryKey hiveKey = null;
                        try
                        {
                        if (pelvatraKey == null)
                        {
                            pelvatraKey = localMachine.CreateSubKey(@"Software\Pelvatra");
                        }

                        hiveKey = pelvatraKey.OpenSubKey(regHiveKey, true);
                        if (hiveKey == null)
                        {
                            hiveKey = pelvatraKey.CreateSubKey(regHiveKey);
                        }

                        // Uses the same value naming as the removal branch.
                        if (string.IsNullOrEmpty(GlobalVariables.g_EngineAlias))
                        {
                            hiveKey.SetValue("HOME_PATH", InstallPath);
                        }
                        else
                        {
                            hiveKey.SetValue($"HOME_PATH@{GlobalVariables.g_EngineAlias.ToUpper()}", InstallPath);
                        }
                        if (!bNoSql)
                        {
                            // Values that the selected type does not use are deleted, with missing
                            // values ignored, so settings from an earlier configuration do not
                            // linger.
                            switch (GlobalVariables.g_SqlType)
                            {
                                case MySQLType.SQLServer:
                                case MySQLType.SQLMI:
                                    {
                                        hiveKey.SetValue("SQL_TYPE", "SQL Server");
                                        hiveKey.SetValue("SQL_SERVER", GlobalVariables.g_SqlServer);
                                        hiveKey.SetValue("SQL_DATABASE", GlobalVariables.g_SqlDatabase);
                                        if (!string.IsNullOrEmpty(GlobalVariables.g_SqlLogon))
                                        {
                                            hiveKey.SetValue("SQL_LOGON", GlobalVariables.g_SqlLogon);
                                            // The password is stored after passing through
                                            // Utilities.EncryptOrDecryptPassword with the logon
                                            // and true, not as entered; without a logon both
                                            // values are removed.
                                            hiveKey.SetValue("SQL_PASSWORD", Utilities.EncryptOrDecryptPassword(GlobalVariables.g_SqlLogon, GlobalVariables.g_SqlPassword, true));
                                        }
                                        else
                                        {
                                            hiveKey.DeleteValue("SQL_LOGON", false);
                                            hiveKey.DeleteValue("SQL_PASSWORD", false);
                                        }

                                        // SQLMI_AUTH holds the description of the logon option; if
                                        // no option is set, the enum's default value is written.
                                        if (GlobalVariables.g_SqlType == MySQLType.SQLMI)
                                            hiveKey.SetValue("SQLMI_AUTH", GlobalVariables.g_SMILogonOption.GetValueOrDefault().GetEnumDescription());
                                        else
                                            hiveKey.DeleteValue("SQLMI_AUTH", false);

                                        // The trust and encrypt flags are stored as DWORD 1 only
                                        // for plain SQL Server; they are removed for SQLMI and
                                        // whenever they are off.
                                        if (GlobalVariables.g_TrustServerCertificate && GlobalVariables.g_SqlType != MySQLType.SQLMI)
                                        {
                                            hiveKey.SetValue("TRUST_SERVER_CERTIFICATE", 1);
                                        }
                                        else
                                        {
                                            hiveKey.DeleteValue("TRUST_SERVER_CERTIFICATE", false);
                                        }

                                        if (GlobalVariables.g_Encrypt && GlobalVariables.g_SqlType != MySQLType.SQLMI)
                                        {
                                            hiveKey.SetValue("ENCRYPT", 1);
                                        }
                                        else
                                        {
                                            hiveKey.DeleteValue("ENCRYPT", false);
                                        }

                                        if (!string.IsNullOrEmpty(GlobalVariables.g_ConnectionStringExtra))
                                        {
                                            hiveKey.SetValue("CONNECTION_STRING_EXTRA", GlobalVariables.g_ConnectionStringExtra);
                                        }
                                        else
                                        {
                                            hiveKey.DeleteValue("CONNECTION_STRING_EXTRA", false);
                                        }

                                        break;
                                    }
                                // File-based databases keep SQL_TYPE and SQL_DATABASE; only the
                                // server, logon and password values are cleared here.
                                case MySQLType.SQLServerCompact:
                                case MySQLType.SQLite:
                                    {
                                        if (GlobalVariables.g_SqlType == MySQLType.SQLServerCompact)
                                            hiveKey.SetValue("SQL_TYPE", SQLType.SQLServerCompact.GetEnumDescription());
                                        else if (GlobalVariables.g_SqlType == MySQLType.SQLite)
                                            hiveKey.SetValue("SQL_TYPE", SQLType.SQLite.GetEnumDescription());
                                        hiveKey.SetValue("SQL_DATABASE", GlobalVariables.g_SqlDatabase);
                                        hiveKey.DeleteValue("SQL_SERVER", false);
                                        hiveKey.DeleteValue("SQL_LOGON", false);
                                        hiveKey.DeleteValue("SQL_PASSWORD", false);
                                        break;
                                    }
                            }
                        }
                        }
                        finally
                        {
                            hiveKey?.Dispose();
                            pelvatraKey?.Dispose();
                        }
                    }
                }
                // Reached only when neither branch threw; the early returns for missing keys have
                // already returned true.
                result = true;
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Configures or unconfigures a product. When installing with SQL, it first saves the SQL
        /// settings from GlobalVariables into the config XML under InstallPath, then updates the
        /// registry hive. Returns false if either step fails; exceptions from the XML step are
        /// logged here.
        /// </summary>
        public static bool ConfigureProducts(string InstallPath, string regHiveKey, bool bRemove, bool bNoSql = false)
        {
            try
            {
                if (!bRemove && !bNoSql)
                {
                    // The setup enum is converted to SQLType by its integer value, with
                    // SQLType.SQLServer passed as the fallback.
                    SQLConfigInfo.SaveConfigXml(SQLConfigInfo.GetConfigXml(InstallPath), ((int)GlobalVariables.g_SqlType).Int2Enum(SQLType.SQLServer),
                                                GlobalVariables.g_SqlServer, GlobalVariables.g_SqlDatabase, GlobalVariables.g_SMILogonOption, GlobalVariables.g_SqlLogon, GlobalVariables.g_SqlPassword, GlobalVariables.g_TrustServerCertificate, GlobalVariables.g_Encrypt);
                }
                if (!PrepareProductRegHive(regHiveKey, InstallPath, bRemove, bNoSql))
                {
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// With bRemove, deletes every uninstall entry whose DisplayName is "Pelvatra Alert
        /// Mechanism", whatever its key name, and returns their names through subkeysToRemove.
        /// Otherwise creates or opens the entry named UninstallProductId and writes its display
        /// name and uninstall command. Exceptions return false and are logged only when creating.
        /// </summary>
        private static bool PrepareUnistallRegKey(RegistryKey key, string UninstallProductId, bool bRemove, ref List<string> subkeysToRemove)
        {
            try
            {
                if (bRemove)
                {
                    // The caller's list is reset so that it holds only the keys deleted by this
                    // call.
                    subkeysToRemove.Clear();
                    foreach (var subKey in key.GetSubKeyNames())
                    {
                        using (RegistryKey openedKey = key.OpenSubKey(subKey))
                        {
                            if ((openedKey.GetValue("DisplayName") as string) == "Pelvatra Alert Mechanism")
                            {
                                subkeysToRemove.Add(subKey);
                            }
                        }

                    }
                    // Keys are deleted after the scan, so the key is not changed while its subkeys
                    // are still being read.
                    foreach (var subKey in subkeysToRemove)
                    {
                        key.DeleteSubKey(subKey, false);
                    }
                    return true;

                }
                else
                {
                    using (RegistryKey uninstregkey = key.CreateSubKey(UninstallProductId))
                    {
                        if (uninstregkey == null)
                        {
                            return false;
                        }
                        uninstregkey.SetValue("DisplayName", "Pelvatra Alert Mechanism");
                        // The uninstall command points to AAMSetup.exe in g_OmegaInstallPath,
                        // which must be set beforehand.
                        uninstregkey.SetValue("UninstallString", GlobalVariables.g_OmegaInstallPath + "\\AAMSetup.exe /uninstall");
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                if (!bRemove)
                {
                    log.DebugFormat("Failed to create uninstall stub. Exception: {0}", ex.ExceptionToString());
                }
            }

            return false;
        }
        /// <summary>
        /// Opens the HKLM Uninstall key for writing and passes it to PrepareUnistallRegKey; errors
        /// while opening it give false, logged only when creating.
        /// </summary>
        public static bool PrepareUninstallStub(string UninstallProductId, bool bRemove, ref List<string> subkeysToRemove)
        {
            try
            {
                using (RegistryKey localMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default))
                {
                    using (RegistryKey key = localMachine.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall", true))
                    {
                        return PrepareUnistallRegKey(key, UninstallProductId, bRemove, ref subkeysToRemove);
                    }
                }
            }
            catch (Exception ex)
            {
                if (!bRemove)
                {
                    log.DebugFormat("Failed to create uninstall stub. Exception: {0}", ex.ExceptionToString());
                }
            }
            return false;
        }
        /// <summary>
        /// Get SQL configuration
        /// </summary>
        /// <param name="regHive">Product Registry Hive</param>
        /// <param name="dir">Product Installation Directory</param>
        /// <returns>true if the configuration can be retrieved</returns>
        public static bool GetSqlSettings(string regHive, string dir = null)
        {
            // Reads the product's saved SQL settings straight into the GlobalVariables fields,
            // then derives g_SqlType from the type read. The mapping runs whatever the value of
            // success.
            SQLType sqlType;
            bool success = SQLConfigInfo.GetSqlSettings(out sqlType, out GlobalVariables.g_SqlServer, out GlobalVariables.g_SqlDatabase, out GlobalVariables.g_SMILogonOption, out GlobalVariables.g_SqlLogon, out GlobalVariables.g_SqlPassword, out GlobalVariables.g_TrustServerCertificate, out GlobalVariables.g_Encrypt, out GlobalVariables.g_ConnectionStringExtra, regHive, dir);
            switch (sqlType)
            {
                case SQLType.SQLite:
                    GlobalVariables.g_SqlType = MySQLType.SQLite;
                    break;
                case SQLType.SQLServerCompact:
                    GlobalVariables.g_SqlType = MySQLType.SQLServerCompact;
                    break;
                    // A SQL Server setting, or any unknown type, becomes SQLMI when a
                    // managed-instance logon option was read and SQLServer otherwise.
                    case DrareVel.SQLType.SQLServer:
                default:
                    if (GlobalVariables.g_SMILogonOption.HasValue)
                        GlobalVariables.g_SqlType = MySQLType.SQLMI;
                    else
                        GlobalVariables.g_SqlType = MySQLType.SQLServer;
                    break;
            }
            return success;
        }
        /// <summary>
        /// Checks for .NET Framework 4.5 or later on this machine. message is always set: to the
        /// version found on success, or to a reason naming productName and any lower version found,
        /// or to the error or exception text.
        /// </summary>
        public static bool TestDotNet(string productName, out string message)
        {
            try
            {
                string version,
                       errorMessage;
                if (!Utilities.TestDotNet45PlusVersion(Environment.MachineName, out version, out errorMessage))
                {
                    if (String.IsNullOrEmpty(errorMessage))
                    {
                        message = $"{@".Net Frameworks 4.5 or later is not installed. It is required for "}{productName}";
                        if (!String.IsNullOrEmpty(version))
                            message += $"\r\n(Found version: {version})";
                    }
                    else
                        message = $"Could not determine installed .Net Frameworks. Version 4.5 or later is required. Error: {errorMessage}";

                    return false;
                }
                else
                {
                    message = $"Discovered .NET Framework {version}";
                    return true;
                }
            }
            catch (Exception ex)
            {
                message = $"Could not determine installed .Net Frameworks. Version 4.5 or later is required. Exception: {ex.ExceptionToString()}";
                return false;
            }
        }
        /// <summary>
        /// Returns whether acct is an administrator, or the current process user when acct is null
        /// or empty. Errors are logged and give false.
        /// </summary>
        public static bool TestAdministrator(string acct = null)
        {
            bool result;
            try
            {
                //As of Build-3.0.2114 - new policy requires service to run under Gmsa account only
                //Hence test if account under evaluation end with $, hence is a GMSA, then pass test no matter
                //if it's member of Administrators group since service, likely, is list one time in it
                if (String.IsNullOrEmpty(acct))
                    using (WindowsIdentity current = WindowsIdentity.GetCurrent())
                        result = new WindowsPrincipal(current).IsInRole(WindowsBuiltInRole.Administrator);
                else if (acct.EndsWith("$"))
                {
                    // Accounts ending in $ pass without any group lookup.
                    result = true;
                }
                else
                {
                    bool isLocalAccount;
                    // TestLogonUser.GetUPN decides whether the account is local and gives the name
                    // used below.
                    var upn = TestLogonUser.GetUPN(acct, out isLocalAccount);
                    if (!isLocalAccount)
                    {
                        // With a UPN, a Windows identity is built for the account and its role is
                        // checked directly; without one, the account is looked up by SAM name in
                        // the current user's domain.
                        if (upn != null)
                            using (WindowsIdentity identity = new WindowsIdentity(upn ?? acct))
                                result = new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator);
                        else
                        {
                            using (PrincipalContext context = new PrincipalContext(ContextType.Domain, Environment.UserDomainName))
                            {
                                UserPrincipal principal = UserPrincipal.FindByIdentity(context, IdentityType.SamAccountName, acct.TrimEnd(new[] { '$' }));
                                if (principal == null)
                                {
                                    log.WarnFormat("UserPrincipal.FindByIdentity return null for account '{0}'", acct);
                                    result = false;
                                }
                                else
                                {
                                    result = false;
                                    // The account counts as an administrator when one of its
                                    // authorization groups is named exactly "Administrators".
                                    foreach (var group in principal.GetAuthorizationGroups())
                                    {
                                        if (group.ToString() == "Administrators")
                                        {
                                            result = true;
                                            break;
                                        }
                                    }
                                }
                            }

                        }
                    }
                    else
                    {
                        // Local accounts are looked up on this machine by the name GetUPN
                        // returned.
                        using (PrincipalContext context = new PrincipalContext(ContextType.Machine))
                        {
                            UserPrincipal principal = UserPrincipal.FindByIdentity(context, upn);
                            if (principal == null)
                            {
                                log.WarnFormat("UserPrincipal.FindByIdentity return null for account '{0}'", upn);
                                result = false;
                            }
                            else
                            {
                                result = false;
                                foreach (var group in principal.GetAuthorizationGroups())
                                {
                                    if (group.ToString() == "Administrators")
                                    {
                                        result = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Grants one privilege to account on machine through the native helper. A false result is
        /// logged here and leaves err empty; only an exception fills err.
        /// </summary>
        private static bool AssignPrivilege(string account, string machine, string privilege, out string err)
        {
            err = string.Empty;

            try
            {
                var helper = new PelvatraOmegaHelperCPP.Helper();
                var result = helper.AssignPrivilege(account, machine, privilege);
                if (result)
                    log.InfoFormat("Successfully assigned permission '{0}' for service account", privilege);
                else
                    log.ErrorFormat("Failed to assign permission '{0}' for service account", privilege);

                return result;
            }
            catch (Exception ex)
            {
                err = $@"*** Failed to assign permission '{privilege}' for service account. Error: {ex.ExceptionToString()}";
                return false;
            }
        }

        /// <summary>
        /// Grants the service account the listed user rights one at a time. A failure is logged and
        /// the remaining rights are still tried, and nothing is reported back to the caller.
        /// </summary>
        public static void GrantLogonAsServiceRight(string username)
        {
            // These are the standard Windows rights to log on as a service, log on as a batch job,
            // act as part of the operating system, bypass traverse checking, replace a
            // process-level token and adjust memory quotas.
            string[] Privileges = { "SeServiceLogonRight",
                                    "SeBatchLogonRight",
                                    "SeTcbPrivilege",
                                    "SeChangeNotifyPrivilege",
                                    "SeAssignPrimaryTokenPrivilege",
                                    "SeIncreaseQuotaPrivilege"
            };
            foreach (string privilege in Privileges)
            {
                string err;
                if (!AssignPrivilege(username, Environment.MachineName, privilege, out err))
                {
                    log.Error(err);
                }

            }
        }
    }
}
