/*
 * Stamps a product folder tree. Every .exe, .dll, .dlz and .msi file is recorded in a package.json
 * at the root, with its name, length, UTC last write time, CRC and the relative folders it appears
 * in. That list is guarded by an MD5 over its indented JSON, and folders and some files are given
 * one fixed write time. The second argument picks one of four actions: stamp, verify files against
 * that manifest, refresh its entries in place, or trim files found in several folders into a root
 * COMMON folder. With no option, stamp runs and then trim. The shared statics topPath, timestamp
 * and exceptions are set by MainHelper or VerifyFolder before the recursive helpers read them.
 */
using PelvatraOmegaFileInfo;
using PelvatraRTCore;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

//
//  Stamp files & folders for a product
//
namespace SYVIVO
{
    class Program
    {
        /// <summary>
        /// Lower-case extensions that decide which files are recorded, verified, refreshed or
        /// trimmed; each use lower-cases Path.GetExtension before the lookup, so FOO.DLL matches.
        /// </summary>
        static string[] extensions = new string[] { ".exe", ".dll", ".dlz", ".msi" };
        /// <summary>
        /// Root of the tree as given on the command line minus one trailing backslash;
        /// StampFolderHelper cuts this prefix off each folder path to get the relative folder names
        /// kept in the manifest.
        /// </summary>
        static string topPath = string.Empty;
        /// <summary>
        /// Write time given to folders, the stamp file and extensionless or .dlz files; it starts
        /// as today at midnight and only the /stamp: forms replace it, so /refresh, /trim, plain
        /// /stamp and the one-argument call use midnight.
        /// </summary>
        static DateTime timestamp = DateTime.Now.Date;

        static int Main(string[] args)
        {
            // The resolve hook goes in before MainHelper is called, so it is active before
            // MainHelper is compiled and the referenced assemblies its code uses are first loaded.
            MyResolveAssembly.HookAssemblyResolveEvent(AppDomain.CurrentDomain);
            return MainHelper(args);
        }

        static int MainHelper(string[] args)
        {
            try
            {
                // Exit codes: 0 for success, 1 for bad arguments, a missing directory or a failed
                // operation, 9999 for a bad stamp token or an exception that escapes an operation.
                if (args.Length != 1 && args.Length != 2)
                {
                    Console.WriteLine("Usage: {0} directory [/stamp | /trim | /verify | /refresh]", Path.GetFileName(Assembly.GetEntryAssembly().Location));
                    return 1;
                }

                string path = args[0];
                // Only one trailing backslash is removed; topPath's length and the later path +
                // "\..." concatenations depend on the path not ending in a separator.
                if (path.EndsWith(@"\"))
                {
                    path = path.Substring(0, path.Length - 1);
                }
                topPath = path;
                if (Directory.Exists(path) == false)
                {
                    Console.WriteLine("Directory does not exist ({0})", path);
                    return 1;
                }

                if (args.Length == 2)
                {
                    // The whole argument is lower-cased, so option names match in any case and the
                    // /stamp: token that reaches DateTime.Parse is lower-case too.
                    string option = args[1].ToLower();
                    if (option == "/trim")
                    {
                        return TrimFolder(path) ? 0 : 1;
                    }
                    else if (option == "/verify")
                    {
                        return VerifyFolder(path) ? 0 : 1;
                    }
                    else if (option == "/refresh")
                    {
                        return RefreshFolder(path) ? 0 : 1;
                    }
                    else if (option == "/stamp")
                    {
                        return StampFolder(path) ? 0 : 1;
                    }
                    else if (option.StartsWith("/stamp:"))
                    {
                        string token = option.Substring("/stamp:".Length);
                        if (token == "now")
                        {
                            // now: today's date at 01:01:01 rather than midnight.
                            timestamp = DateTime.Now.Date.Add(new TimeSpan(1, 1, 1));
                        }
                        else if (token == "build")
                        {
                            // build: the entry assembly's Version.Build must read as exactly four
                            // digits YYMM with MM from 00 to 12, giving year 2000 + YY and month
                            // MM; the stamp becomes the 1st of that month at 01:01:01.
                            string buildNo = Assembly.GetEntryAssembly().GetName().Version.Build.ToString();
                            Regex regex = new Regex(@"^(\d\d)(0\d|1[0-2])$");
                            Match match = regex.Match(buildNo);
                            if (!match.Success || match.Groups.Count != 3)
                            {
                                Console.WriteLine("Invalid Build Number in version string: {0}", System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString());
                                return 9999;
                            }

                            int year = 2000 + int.Parse(match.Groups[1].Value);
                            int month = int.Parse(match.Groups[2].Value);

                            timestamp = new DateTime(year, month, 1, 1, 1, 1, DateTimeKind.Local);
                        }
                        else if (token == "release")
                        {
                            string s = GlobalVariables.ProductDisplayVersion;
                            // release: the display version must be digit.digit plus an upper-case
                            // letter, a dash, four digits YYMM, a dash and one upper-case letter;
                            // YY and MM give year and month as for build.
                            Regex regex = new Regex(@"^\d\.\d[A-Z]-(\d\d)(0\d|1[0-2])-([A-Z])$");
                            Match match = regex.Match(s);
                            if (!match.Success || match.Groups.Count != 4)
                            {
                                Console.WriteLine("Invalid version string: {0}", s);
                                return 9999;
                            }

                            int year = 2000 + int.Parse(match.Groups[1].Value);
                            int month = int.Parse(match.Groups[2].Value);
                            // The final letter is passed in the minute position of the stamp (A
                            // gives 1, C gives 1 + 2 = 3, Z gives 26), so releases in the same
                            // month get distinct times.
                            int second = 1 + (match.Groups[3].Value.ToUpper()[0] - 'A');

                            timestamp = new DateTime(year, month, 1, 1, second, 1, DateTimeKind.Local);
                        }
                        else
                        {
                            // Any other token is parsed as a date and time by the current
                            // culture's rules; an unparsable one ends with 9999 without touching
                            // the folder.
                            try
                            {
                                timestamp = DateTime.Parse(token);
                            }
                            catch
                            {
                                Console.WriteLine("Invalid Time Stamp: {0}", token);
                                return 9999;
                            }
                        }
                        // Every /stamp: form only stamps; unlike the one-argument call, no trim
                        // follows.
                        return StampFolder(path) ? 0 : 1;
                    }
                    else
                    {
                        Console.WriteLine("Unknown option: {0}", args[1]);
                        return 1;
                    }
                }
                else
                {
                    // With only a directory, stamp runs first and trim runs only if it succeeded,
                    // since trim reads the package.json that stamping writes.
                    if (StampFolder(path) == false)
                    {
                        return 1;
                    }

                    return TrimFolder(path) ? 0 : 1;
                }
            }
            catch (Exception ex)
            {
                // Exceptions not handled inside an operation print their message and exit with
                // 9999.
                Console.WriteLine(ex.Message);
                return 9999;
            }
            finally
            {
                // Runs on every return path, including the early usage and validation exits.
                Console.WriteLine();
            }
        }

        static string GetStampFile(string path)
        {
            // Manifest location at the root of the given folder; relies on MainHelper having
            // stripped a trailing backslash.
            return path + @"\package.json";
        }

        /// <summary>
        /// File names read from package.patch whose changes are reported but not counted as
        /// failures; VerifyFolder assigns it before calling VerifyFolderHelper, which reads it.
        /// </summary>
        static string[] exceptions = null;
        /// <summary>
        /// Walks the tree depth-first, checking each listed-extension file against the manifest
        /// entry with the same lower-cased name; files with no entry are reported as skipped and do
        /// not fail. It keeps going after a change so every difference is printed, and returns
        /// false if any file here or below changed without being excused, or if a folder could not
        /// be read. Unlike stamping and trimming, wwwroot is not skipped here.
        /// </summary>
        static bool VerifyFolderHelper(string path, Dictionary<string, FileStampInfo> dictInfo)
        {
            bool success = true;
            try
            {
                // Folders whose names start with a dot, and everything under them, are not
                // checked; this also applies when the starting folder itself has such a name.
                if (Path.GetFileName(path).StartsWith("."))
                {
                    return true;
                }

                List<string> files = Directory.GetFiles(path).Where(m => extensions.Contains(Path.GetExtension(m).ToLower())).ToList();
                foreach (string file in files)
                {
                    // Entries are keyed by file name alone, so a file of that name in any folder
                    // is compared with the single manifest entry.
                    string key = Path.GetFileName(file).ToLower();
                    if (dictInfo.ContainsKey(key) == false)
                    {
                        Console.WriteLine();
                        Console.WriteLine("SKIPPED checking file: {0}", Path.GetFileName(file));
                        continue;
                    }

                    FileStampInfo info = dictInfo[key];
                    FileInfo fi = new FileInfo(file);
                    bool changed = false;
                    // Length is compared first; the CRC is computed only when lengths match,
                    // because a length difference already proves a change.
                    if (info.length != fi.Length)
                    {
                        Console.WriteLine("File Length: {0} => {1}", info.length, fi.Length);
                        changed = true;
                    }
                    else
                    {
                        string crcstr = FileListInfo.GetFileCrc(file);
                        if (info.checksum != crcstr)
                        {
                            Console.WriteLine("File CRC: {0} => {1}", info.checksum, crcstr);
                            changed = true;
                        }
                    }

                    if (changed)
                    {
                        // Each package.patch line must equal the whole file name, ignoring case;
                        // surrounding spaces are not trimmed.
                        if (exceptions.Any(m => m.ToUpper() == Path.GetFileName(file).ToUpper()))
                        {
                            Console.WriteLine("*** Potential Hacking *** File '{0}' has been changed. Exception applied", Path.GetFileName(file));
                            changed = false;
                        }
                        else
                        {
                            success = false;
                            Console.WriteLine();
                            Console.WriteLine("*** CHANGED file: {0}", Path.GetFileName(file));
                            continue;
                        }
                    }

                    // One dot per file that matched or was excused by the patch list.
                    Console.Write(".");
                }

                string[] folders = Directory.GetDirectories(path);
                foreach (string folder in folders)
                {
                    // A failing subfolder marks the result, but the remaining subfolders are still
                    // checked.
                    if (!VerifyFolderHelper(folder, dictInfo))
                    {
                        success = false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as an unreadable folder or file, fails this folder and stops
                // checking its remaining files and subfolders; siblings handled by the caller
                // continue.
                Console.WriteLine("Could not verify folder '{0}'. Exception: {1}", path, ex.Message);
                success = false;
            }
            return success;
        }
        /// <summary>
        /// A missing manifest counts as success. Otherwise the manifest must pass its integrity
        /// check before its entries are loaded into a name dictionary and the patch list is read; a
        /// failed check or read error prints a message and returns false.
        /// </summary>
        static bool VerifyFolder(string path)
        {
            try
            {
                string stampFile = GetStampFile(path);
                if (File.Exists(stampFile) == false)
                {
                    Console.WriteLine("SKIPPED. Stamp file does not exist: {0}", stampFile);
                    return true; // some product may not have stamp information
                }

                // check for stampfile to validate the integerity of the stamp file
                string stampStr = File.ReadAllText(stampFile);
                JsonSerializerSettings jsonSetting = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto };
                FileListInfo savedListInfo = JsonConvert.DeserializeObject<FileListInfo>(stampStr, jsonSetting);
                List<FileStampInfo> fileController = savedListInfo.infoList;
                // The saved checksum is an MD5 over the entry list alone, serialized indented with
                // nulls omitted exactly as StampFolder and RefreshFolder write it; re-serializing
                // the loaded list must reproduce that text, so any edited entry changes the hash.
                stampStr = JsonConvert.SerializeObject(fileController, Formatting.Indented, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                if (savedListInfo.checksum != FileListInfo.CalculateStringMD5(stampStr))
                {
                    throw new Exception("Corrupted package file information");
                }

                Dictionary<string, FileStampInfo> fileDictionary = new Dictionary<string, FileStampInfo>();
                foreach (var m in fileController)
                {
                    // Lower-cased names are the keys; if two entries share a name, the later one
                    // in the list wins.
                    fileDictionary[m.name.ToLower()] = m;
                }

                // Optional patch list, one file name per line; without it no change is excused.
                string patchFile = path + @"\package.patch";
                if (File.Exists(patchFile))
                {
                    exceptions = File.ReadAllLines(patchFile);
                }
                else
                {
                    exceptions = new string[0];
                }

                return VerifyFolderHelper(path, fileDictionary);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Could not stamp folder '{0}'. Exception: {1}", path, ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Post-order walk that skips wwwroot and dot folders, recursing before handling this
        /// folder's own files. For each listed-extension file it rewrites checksum, length and UTC
        /// write time on the dictionary entry whenever any of the three differs, changing the
        /// shared FileStampInfo objects that RefreshFolder then saves. Folder lists in the entries
        /// are left as they were, files not in the manifest are only reported and never added, and
        /// the first failing subfolder stops the walk with false.
        /// </summary>
        static bool RefreshFolderHelper(string path, Dictionary<string, FileStampInfo> dictInfo)
        {
            try
            {
                string[] folders = Directory.GetDirectories(path);
                foreach (string folder in folders)
                {
                    if (Path.GetFileName(folder).ToLower() == "wwwroot")
                    {
                        continue; // skip wwwroot for teller UI location
                    }
                    if (Path.GetFileName(folder).StartsWith("."))
                    {
                        continue; // skip lock folder for the folder that can not be changled
                    }
                    if (!RefreshFolderHelper(folder, dictInfo))
                    {
                        return false;
                    }
                }

                Console.WriteLine();
                Console.WriteLine("Directory ====> {0}", path);

                List<string> files = Directory.GetFiles(path).Where(m => extensions.Contains(Path.GetExtension(m).ToLower())).ToList();
                foreach (string file in files)
                {
                    string name = Path.GetFileName(file);
                    // The CRC is computed outside the inner try, so a file that cannot be read
                    // fails this whole folder through the outer catch instead of being reported as
                    // not found.
                    string checksum = FileListInfo.GetFileCrc(file);
                    try
                    {
                        // A name missing from the dictionary throws here and lands in the catch
                        // below, which reports it and moves on.
                        FileStampInfo info = dictInfo[name.ToLower()];
                        FileInfo fi = new FileInfo(file);
                        // Write time is compared too, so a file touched with identical content
                        // still has its entry rewritten.
                        if (info.checksum != checksum || info.length != fi.Length || info.modify_time_utc != fi.LastWriteTimeUtc)
                        {
                            info.checksum = checksum;
                            info.length = fi.Length;
                            info.modify_time_utc = fi.LastWriteTimeUtc;
                            Console.WriteLine();
                            Console.WriteLine("*** {0}: {1}", name, checksum);
                        }
                        else
                        {
                            Console.Write(".");
                        }
                    }
                    catch
                    {
                        Console.WriteLine();
                        Console.WriteLine("!!! Not Found in Original File List: {0}", file);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Could not stamp folder '{0}'. Exception: {1}", path, ex.Message);
            }
            return false;
        }
        /// <summary>
        /// Loads and checks the manifest as VerifyFolder does, refreshes its entries from the files
        /// on disk, then rewrites package.json with a new checksum and the current timestamp. A
        /// missing manifest is skipped with success; a corrupted one, a failed walk or a failed
        /// write returns false.
        /// </summary>
        static bool RefreshFolder(string path)
        {
            try
            {
                string stampFile = GetStampFile(path);
                if (File.Exists(stampFile) == false)
                {
                    Console.WriteLine("SKIPPED. Stamp file does not exist: {0}", stampFile);
                    return true; // some product may not have stamp information
                }

                // check for stampfile to validate the integerity of the stamp file
                string stampStr = File.ReadAllText(stampFile);
                JsonSerializerSettings jsonSetting = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto };
                FileListInfo savedListInfo = JsonConvert.DeserializeObject<FileListInfo>(stampStr, jsonSetting);
                List<FileStampInfo> fileController = savedListInfo.infoList;
                stampStr = JsonConvert.SerializeObject(fileController, Formatting.Indented, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                if (savedListInfo.checksum != FileListInfo.CalculateStringMD5(stampStr))
                {
                    throw new Exception("Corrupted package file information");
                }

                Dictionary<string, FileStampInfo> fileDictionary = new Dictionary<string, FileStampInfo>();
                foreach (var m in fileController)
                {
                    fileDictionary[m.name.ToLower()] = m;
                }

                if (!RefreshFolderHelper(path, fileDictionary))
                {
                    return false;
                }

                // The list is rebuilt from the dictionary, so entries that shared a lower-cased
                // name are collapsed into one.
                fileController = fileDictionary.Values.ToList();

                // stamp file
                stampStr = JsonConvert.SerializeObject(fileController, Formatting.Indented, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                // Two passes as in StampFolder: the MD5 is taken over the indented list alone,
                // then the list and that checksum are wrapped and serialized again, which is the
                // form VerifyFolder re-checks.
                stampStr = JsonConvert.SerializeObject(new FileListInfo { infoList = fileController, checksum = FileListInfo.CalculateStringMD5(stampStr) }, Formatting.Indented, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                try
                {
                    File.WriteAllText(stampFile, stampStr);
                    // Set after writing, because the write itself would leave the file with the
                    // current time.
                    File.SetLastWriteTime(stampFile, timestamp);
                    Console.WriteLine();
                    Console.WriteLine("*** Successfully Refresh and Stamp Folder: {0}\r\n", path);
                    Console.WriteLine(stampFile);
                }
                catch (Exception ex)
                {
                    Console.WriteLine();
                    Console.WriteLine("Could not write to file: {0} ({1})", stampFile, ex.Message);
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Could not stamp folder '{0}'. Exception: {1}", path, ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Post-order walk, skipping wwwroot and dot folders, that fills the shared infoList. In
        /// each folder it sets the folder's write time, gives files with no extension or .dlz the
        /// timestamp, and records each listed-extension file. A name already in the list, ignoring
        /// case, only gains this folder, while a new name gets a fresh entry, so the first entry
        /// for a name keeps its length, time and CRC.
        /// </summary>
        static bool StampFolderHelper(string path, ref List<FileStampInfo> infoList)
        {
            try
            {
                string[] folders = Directory.GetDirectories(path);
                foreach (string folder in folders)
                {
                    if (Path.GetFileName(folder).ToLower() == "wwwroot")
                    {
                        continue; // skip wwwroot for teller UI location
                    }
                    if (Path.GetFileName(folder).StartsWith("."))
                    {
                        continue; // skip lock folder for the folder that can not be changled
                    }
                    if (!StampFolderHelper(folder, ref infoList))
                    {
                        return false;
                    }
                }

                Console.WriteLine("Directory ====> {0}", path);
                // Path relative to the root: with topPath C:\pkg and path C:\pkg\bin\x this is
                // bin\x, and the root itself gives an empty string.
                string folderRelationship = path.Substring(topPath.Length).TrimStart('\\');

                // processing all files inside of this directory
                try
                {
                    // hard code default file types to the same date
                    Directory.SetLastWriteTime(path, timestamp);
                }
                catch
                {
                }
                // This runs before the entries below are made, so a .dlz entry records the stamped
                // time as modify_time_utc, while .exe, .dll and .msi entries keep their real write
                // time.
                List<string> filesDefault = Directory.GetFiles(path).Where(m => new List<string> { "", ".dlz" }.Contains(Path.GetExtension(m).ToLower())).ToList();
                foreach (string file in filesDefault)
                {
                    System.IO.File.SetLastWriteTime(file, timestamp);
                }

                // other file types
                List<string> files = Directory.GetFiles(path).Where(m => extensions.Contains(Path.GetExtension(m).ToLower())).ToList();
                foreach (string file in files)
                {
                    string ext = Path.GetExtension(file).ToLower();
                    if (string.IsNullOrEmpty(ext) || ext == ".dlz")
                    {
                        System.IO.File.SetLastWriteTime(file, timestamp);
                    }
                    string name = Path.GetFileName(file);
                    // Linear, case-insensitive search of the list built so far.
                    FileStampInfo info = infoList.Where(m => string.Compare(m.name, name, true) == 0).FirstOrDefault();
                    if (info != null)
                    {
                        // An entry listed under more than one folder is what GetCommonFiles later
                        // treats as common.
                        info.folders.Add(folderRelationship);
                        if (FileListInfo.GetFileCrc(file) != info.checksum)
                        {
                            // Differing content is only reported; stamping still succeeds and the
                            // first copy's data stays in the manifest.
                            Console.WriteLine("{1}*** DIFFERENT VERSION *** {0}{1}", file, Environment.NewLine);
                        }
                    }
                    else
                    {
                        string checksum = FileListInfo.GetFileCrc(file);
                        FileInfo fi = new FileInfo(file);
                        info = new FileStampInfo
                        {
                            name = Path.GetFileName(file),
                            modify_time_utc = fi.LastWriteTimeUtc,
                            length = fi.Length,
                            checksum = checksum,
                        };
                        info.folders.Add(folderRelationship);
                        infoList.Add(info);
                    }
                    Console.WriteLine("{0}: {1} {2} {3}", info.name, info.length, info.modify_time_utc, info.checksum);
                }
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Could not stamp folder '{0}'. Exception: {1}", path, ex.Message);
            }
            return false;
        }
        /// <summary>
        /// Starts from an empty list, so the manifest is rebuilt from scratch each time and the old
        /// one is never read. If any listed-extension file was found, package.json is written with
        /// its checksum and given the timestamp; if none was, an existing package.json is deleted
        /// and any error from the delete is ignored.
        /// </summary>
        static bool StampFolder(string path)
        {
            try
            {
                List<FileStampInfo> infoList = new List<FileStampInfo>();
                if (!StampFolderHelper(path, ref infoList))
                {
                    return false;
                }

                // stamp file
                string stampFile = GetStampFile(path);
                if (infoList.Count > 0)
                {
                    // The checksum covers only the indented list; VerifyFolder and RefreshFolder
                    // recompute it the same way.
                    string json = JsonConvert.SerializeObject(infoList, Formatting.Indented, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                    json = JsonConvert.SerializeObject(new FileListInfo { infoList = infoList, checksum = FileListInfo.CalculateStringMD5(json) }, Formatting.Indented, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                    try
                    {
                        File.WriteAllText(stampFile, json);
                        File.SetLastWriteTime(stampFile, timestamp);
                        Console.WriteLine("*** Successfully Stamped Folder: {0}\r\n", path);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Could not write to file: {0} ({1})", stampFile, ex.Message);
                        return false;
                    }
                }
                else
                {
                    try
                    {
                        File.Delete(stampFile); // delete all stamp files exist
                    }
                    catch
                    {
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Could not stamp folder '{0}'. Exception: {1}", path, ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Reads package.json without checking its MD5 and returns the lower-cased names of entries
        /// recorded in more than one folder; a missing or unreadable manifest throws to TrimFolder.
        /// </summary>
        static List<string> GetCommonFiles(string path)
        {
            string json = File.ReadAllText(GetStampFile(path));
            JsonSerializerSettings setting = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto };
            FileListInfo obj = JsonConvert.DeserializeObject<FileListInfo>(json, setting);
            return obj.infoList.Where(m => m.folders.Count > 1).Select(m => m.name.ToLower()).ToList();
        }
        /// <summary>
        /// Lower-cased names of listed-extension files directly in the root, not in its subfolders.
        /// </summary>
        static List<string> GetRootFiles(string path)
        {
            return Directory.GetFiles(path).Where(m => extensions.Contains(Path.GetExtension(m).ToLower())).Select(m => Path.GetFileName(m).ToLower()).ToList();
        }

        /// <summary>
        /// Depth-first: subfolders are trimmed first, each given the timestamp before it is
        /// entered. Then, in every folder other than the root, each file with a common name is
        /// deleted; if the root has no file of that name, a copy is first put into the COMMON
        /// folder, created on first need. Folders named common in any case, wwwroot or starting
        /// with a dot are left untouched along with everything below them.
        /// </summary>
        static void TrimFolderHelper(string path, string commonFolder, List<string> rootFiles, List<string> commonFiles)
        {
            string folderName = Path.GetFileName(path).ToLower();
            // Also keeps the walk out of the COMMON folder this method fills.
            if (folderName == "common")
            {
                return;
            }
            if (folderName == "wwwroot")
            {
                return; // not moving teller UI files
            }
            if (Path.GetFileName(path).StartsWith("."))
            {
                return;
            }

            string[] folders = Directory.GetDirectories(path);
            foreach (string folder in folders)
            {
                try
                {
                    Directory.SetLastWriteTime(folder, timestamp);
                }
                catch
                {
                }
                TrimFolderHelper(folder, commonFolder, rootFiles, commonFiles);
            }

            // all folders are at the same level, skip those files
            if (string.Compare(path, Path.GetDirectoryName(commonFolder), true) == 0)
            {
                // Path.GetDirectoryName(commonFolder) is the root, compared ignoring case, so
                // files directly in the root stay where they are.
                return;
            }

            bool commonFolderCreated = false;
            List<string> files = Directory.GetFiles(path).Where(m => extensions.Contains(Path.GetExtension(m).ToLower())).ToList();
            foreach (string file in files)
            {
                string fileName = Path.GetFileName(file).ToLower();
                if (commonFiles.Contains(fileName))
                {
                    if (!rootFiles.Contains(fileName))
                    {
                        if (!commonFolderCreated)
                        {
                            if (!Directory.Exists(commonFolder))
                            {
                                Directory.CreateDirectory(commonFolder);
                            }

                            commonFolderCreated = true;
                        }
                        string commonFile = commonFolder + @"\" + Path.GetFileName(file);
                        // The first copy met wins and later copies of the same name never replace
                        // it; with a.dll in bin and lib but not in the root, whichever folder is
                        // visited first supplies COMMON's copy and the other's is simply deleted.
                        if (!File.Exists(commonFile))
                        {
                            File.Copy(file, commonFile, true);
                        }
                    }
                    // Deleted even when the root already holds the file, so the root copy then
                    // serves every folder.
                    File.Delete(file);
                }
            }

            Console.WriteLine("*** Successfully Trimmed Folder: {0}\r\n", path);
        }
        /// <summary>
        /// Gives the folder and every folder below it, including wwwroot and dot folders, the
        /// timestamp, ignoring folders that refuse; copying and deleting during trim can otherwise
        /// leave folders with the current time.
        /// </summary>
        static void SetFolderLastWriteTime(string path)
        {
            string[] folders = Directory.GetDirectories(path);
            foreach (string folder in folders)
            {
                try
                {
                    Directory.SetLastWriteTime(folder, timestamp);
                }
                catch
                {
                }
                SetFolderLastWriteTime(folder);
            }
            try
            {
                Directory.SetLastWriteTime(path, timestamp);
            }
            catch
            {
            }
        }
        /// <summary>
        /// Root files and common names are gathered before anything moves, so files copied into
        /// COMMON never count as root files. Any exception, including a missing package.json,
        /// prints a message and returns false.
        /// </summary>
        static bool TrimFolder(string path)
        {
            try
            {
                List<string> rootFiles = GetRootFiles(path);
                List<string> commonFiles = GetCommonFiles(path);
                // COMMON sits at the root, and TrimFolderHelper recognises it by name in any case.
                string commonFolder = path + @"\COMMON";
                TrimFolderHelper(path, commonFolder, rootFiles, commonFiles);

                SetFolderLastWriteTime(path);

                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Could not trim folder '{0}'. Exception: {1}", path, ex.Message);
            }
            return false;
        }
    }
}
