/*
 * Static helpers shared across the program cover passwords, files, wildcard patterns, SQL
 * connection strings, versions, network shares, service and alias names, machine checks, child
 * processes, registry settings, time zones, shard suffixes and sequential Guids. Registry data
 * flows into connection strings: GetSqlSettingsByReg reads the setup values, decrypts the password
 * with the logon as key, and its outputs fit the parameters of MakeConnectionString. Process
 * handling is layered: PrepareShareFolder and DeleteShareFolder call RunNet, which uses
 * RunProcessAndRedirectOutput, which calls TerminateProcessAndChildren on timeout. IsLocalMachine
 * decides whether registry reads use the local hive or a remote one, and ParseUtcOffset serves
 * both time zone readers. The only state declared here is read-only: compiled regexes, a format
 * table and a key path.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using log4net;
using Microsoft.Win32;

namespace DrareVel
{
    public static partial class Utilities
    {
        #region Passwords

        /// <summary>
        /// Encrypts (isEncrypt) or decrypts a stored password; the logon takes part in the key, so a password
        /// decrypts only with the logon it was encrypted with. A plain (not encrypted) value decrypts to itself.
        /// </summary>
        public static string EncryptOrDecryptPassword(string logon, string password, bool isEncrypt = false, string seed = null, bool bRaw = false)
        {
            // All arguments are forwarded unchanged, so the logon pairing and the plain-value
            // behaviour in the summary come from that helper.
            return DrasaRex.CoreHelper.EncryptOrDecryptPassword(logon, password, isEncrypt, seed, bRaw);
        }

        /// <summary>
        /// Null and empty give an empty string, and any other password gives eight asterisks
        /// whatever its length, so the mask never reveals how long the password is.
        /// </summary>
        public static string MaskPasswordString(string password)
        {
            return String.IsNullOrEmpty(password) ? String.Empty : "********";
        }

        #endregion

        #region Folders and files

        /// <summary>
        /// CodeBase is a file URI. UriBuilder.Path extracts its path part and UnescapeDataString
        /// turns escapes such as %20 back into spaces before the folder is taken.
        /// </summary>
        public static string GetCurrentAssemblyDirectory()
        {
            string codeBase = Assembly.GetExecutingAssembly().CodeBase;
            string path = Uri.UnescapeDataString(new UriBuilder(codeBase).Path);
            return Path.GetDirectoryName(path);
        }

        /// <summary>
        /// Null or empty names and folders that already exist are skipped, so callers can pass an
        /// optional folder without checking it first.
        /// </summary>
        public static void MyCreateDirectory(string dir)
        {
            if (!String.IsNullOrEmpty(dir) && !Directory.Exists(dir))
                Directory.CreateDirectory(dir);
        }

        /// <summary>
        /// Copies depth first. The target folder is created before its files, then each subfolder
        /// recurses into a same-named folder under the target. With overwrite false, File.Copy
        /// throws when a target file already exists, which stops the copy partway.
        /// </summary>
        public static void CopyDirectory(string sourceDir, string targetDir, bool overwrite = false)
        {
            MyCreateDirectory(targetDir);
            foreach (string file in Directory.GetFiles(sourceDir))
                File.Copy(file, Path.Combine(targetDir, Path.GetFileName(file)), overwrite);
            foreach (string dir in Directory.GetDirectories(sourceDir))
                CopyDirectory(dir, Path.Combine(targetDir, Path.GetFileName(dir)), overwrite);
        }

        /// <summary>
        /// Opens any .config file as if it were the configuration of an executable, so its settings
        /// can be read without that file being the running program's own.
        /// </summary>
        public static Configuration GetExternalConfiguration(string configFile)
        {
            var map = new ExeConfigurationFileMap { ExeConfigFilename = configFile };
            return ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
        }

        /// <summary>
        /// The file is created or truncated (append false) and written as UTF-8; T must be
        /// serializable by XmlSerializer.
        /// </summary>
        public static void XmlSerializeToFile<T>(string file, T obj)
        {
            var serializer = new XmlSerializer(typeof(T));
            using (var writer = new StreamWriter(file, false, Encoding.UTF8))
                serializer.Serialize(writer, obj);
        }

        /// <summary>
        /// The reader is disposed as the cast result returns; malformed XML or a root not matching
        /// T makes Deserialize throw.
        /// </summary>
        public static T XmlDeserializeFromString<T>(string xml)
        {
            var serializer = new XmlSerializer(typeof(T));
            using (var reader = new StringReader(xml))
                return (T)serializer.Deserialize(reader);
        }

        #endregion

        #region Wildcards

        /// <summary>
        /// Converts a wildcard (* and ?) to a regex: whole string unless partial; bWholeWord keeps a partial match on word bounds.
        /// </summary>
        public static Regex IsLikeRegEx(this string pattern, bool caseSensitive = false, bool partial = false, bool bWholeWord = false)
        {
            // The steps must keep this order. Backslashes are doubled first so that backslashes
            // added by later steps are not doubled again.
            pattern = pattern.Replace(@"\", @"\\");
            // Escapes the regex metacharacters + [ ] ( ) ^ { } | by prefixing each match ($0) with
            // a backslash.
            pattern = Regex.Replace(pattern, @"[+\[\]()^{}|]", @"\$0");
            pattern = pattern.Replace(".", @"\.");
            pattern = pattern.Replace("$", @"\$");
            // "?" becomes "." before "*" is handled, so the "?" of the lazy ".*?" added next is
            // not turned into a dot.
            pattern = pattern.Replace("?", ".");
            pattern = pattern.Replace("*", @".*?");
            // A space in the pattern matches any single whitespace character, e.g. "my file*" also
            // matches a tab between the words.
            pattern = pattern.Replace(" ", @"\s");

            // A full match anchors both ends, so "a*c" matches "abc" but not "xabcx". A partial
            // match without bWholeWord matches anywhere in the text.
            if (!partial)
                pattern = "^" + pattern + "$";
            else if (bWholeWord)
                pattern = @"\b(" + pattern + @")\b";

            return new Regex(pattern, caseSensitive ? RegexOptions.None : RegexOptions.IgnoreCase);
        }

        #endregion

        #region Enums

        /// <summary>
        /// Falls back to the name when the value has no field of its own, such as a combined flags
        /// value like "A, B" or an undefined number, or when the field has no [Description].
        /// </summary>
        public static string GetEnumDescription<T>(this T value) where T : struct, IConvertible
        {
            string name = value.ToString();
            FieldInfo field = typeof(T).GetField(name);
            if (field == null)
                return name;
            var attribute = field.GetCustomAttributes(typeof(DescriptionAttribute), false).FirstOrDefault() as DescriptionAttribute;
            return attribute == null ? name : attribute.Description;
        }

        #endregion

        #region SQL connection strings

        /// <summary>
        /// Builds the connection string of a database: SQL Server by logon (SQL or Azure AD) or Windows integrated
        /// security; SQLite and SQL Server Compact by their file (server).
        /// </summary>
        public static string MakeConnectionString(SQLType sqlType, string server, string database, SQLMILogonOption? logonOption,
            string logon, string password, bool? trustServerCertificate = null, bool? encrypt = null)
        {
            // SQLite and Compact use only the file in server: database, logon, password and the
            // TLS flags are ignored.
            if (sqlType != SQLType.SQLServer)
                return "Data Source=" + server;

            var builder = new SqlConnectionStringBuilder();
            builder.DataSource = server;
            if (!String.IsNullOrEmpty(database))
                builder.InitialCatalog = database;

            // The Authentication keyword is appended as text after the builder has produced its
            // string, quoted because the value contains spaces.
            string authentication = null;
            // Integrated AD logon sets neither a user id nor Integrated Security. With no logon
            // and any other option, Windows integrated security is used. With a logon, SQL
            // credentials are used, and ADPASS adds the AD password mode.
            if (logonOption == SQLMILogonOption.ADINTEGRATE)
                authentication = "Active Directory Integrated";
            else if (String.IsNullOrEmpty(logon))
                builder.IntegratedSecurity = true;
            else
            {
                builder.UserID = logon;
                // A null password is stored as empty so the builder always has a value when a user
                // id is set.
                builder.Password = password ?? String.Empty;
                if (logonOption == SQLMILogonOption.ADPASS)
                    authentication = "Active Directory Password";
            }
            // Unset (null) flags are left out, so the driver's own defaults apply; only explicit
            // true or false values are written.
            if (trustServerCertificate.HasValue)
                builder.TrustServerCertificate = trustServerCertificate.Value;
            if (encrypt.HasValue)
                builder.Encrypt = encrypt.Value;

            string connectionString = builder.ConnectionString;
            if (authentication != null)
                connectionString += ";Authentication=\"" + authentication + "\"";
            return connectionString;
        }

        /// <summary>
        /// The key group keeps the "password=" or "pwd=" text with its spacing. The value is a
        /// double-quoted string, a single-quoted string, or everything up to the next semicolon, so
        /// a quoted password containing ';' is masked whole.
        /// </summary>
        private static readonly Regex rePasswordPair = new Regex(@"(?<key>\b(password|pwd)\s*=\s*)(?<value>""[^""]*""|'[^']*'|[^;]*)", RegexOptions.IgnoreCase);
        /// <summary>
        /// "user id" is tried before "user", so "User ID=sa" is matched as one key; \b keeps these
        /// words from matching inside longer keywords.
        /// </summary>
        private static readonly Regex reUserPair = new Regex(@"(?<key>\b(user id|uid|user)\s*=\s*)(?<value>""[^""]*""|'[^']*'|[^;]*)", RegexOptions.IgnoreCase);

        /// <summary>
        /// Hides the password of a connection string (for logs and messages); bMaskUser hides the user id too.
        /// </summary>
        public static string MaskConnectionString(this string connectionString, bool bMaskUser = true)
        {
            if (String.IsNullOrEmpty(connectionString))
                return connectionString;
            // Only the value is replaced, e.g. "Server=s;User ID=sa;Password='a;b'" becomes
            // "Server=s;User ID=********;Password=********" when the user is masked too.
            string masked = rePasswordPair.Replace(connectionString, m => m.Groups["key"].Value + "********");
            if (bMaskUser)
                masked = reUserPair.Replace(masked, m => m.Groups["key"].Value + "********");
            return masked;
        }

        // An Azure SQL Managed Instance host name: name.public.zone on port 3342 for the public end point, else name.zone on 1433.
        public static string GetAzureSQLMIFqdn(string machine_prefix, string fqdn, bool publicEndPoint, out int? port)
        {
            // fqdn must start with machine_prefix for the public name: for prefix "mi1" and fqdn
            // "mi1.zone" the result is "mi1.public.zone" on 3342. An fqdn shorter than the prefix
            // makes Substring throw.
            if (!publicEndPoint)
            {
                port = 1433;
                return fqdn;
            }
            port = 3342;
            return machine_prefix + ".public" + fqdn.Substring(machine_prefix.Length);
        }

        public static string GetAzureSQLMIConnectionString(SQLMILogonOption method, string fqdn, int port, string logon, string password, string database, int timeoutSeconds)
        {
            // Port is attached SQL Server style as "host,port", encryption is forced on, trust of
            // the server certificate is left to the driver default, and the timeout is appended
            // after any Authentication keyword.
            return MakeConnectionString(SQLType.SQLServer, fqdn + "," + port, database, method, logon, password, null, true) + ";Connect Timeout=" + timeoutSeconds;
        }

        // Reads the collation of the connection's database; true when it compares case-insensitively (_CI_), as the product needs.
        public static bool TestSQLCollation(string connectionString, out string collation)
        {
            // Connection and query failures are not caught, so they reach the caller; collation is
            // assigned only when the query ran.
            using (var conn = new SqlConnection(connectionString))
            using (var cmd = new SqlCommand("SELECT CONVERT(nvarchar(128), DATABASEPROPERTYEX(DB_NAME(), 'Collation'))", conn))
            {
                conn.Open();
                collation = cmd.ExecuteScalar() as string;
            }
            // A null result, for example when the database property cannot be read, gives false.
            // "SQL_Latin1_General_CP1_CI_AS" gives true because it contains _CI_.
            return collation != null && collation.IndexOf("_CI_", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        public static void ParseConnectionString(string connectionString, out string address, out string catalog)
        {
            // Throws on a malformed string. Values absent from the string come back as the
            // builder's empty defaults.
            var builder = new SqlConnectionStringBuilder(connectionString);
            address = builder.DataSource;
            catalog = builder.InitialCatalog;
        }

        #endregion

        #region Versions and counters

        // Compares dotted versions part by part as numbers (missing parts count 0); the digits of each part only.
        public static int CompareVersions(string version1, string version2)
        {
            // Each side becomes its list of numbers. The shorter list is padded with zeros, so
            // "1.0" equals "1" and a null or empty version equals "0".
            int[] a = VersionParts(version1), b = VersionParts(version2);
            for (int i = 0; i < Math.Max(a.Length, b.Length); i++)
            {
                int x = i < a.Length ? a[i] : 0, y = i < b.Length ? b[i] : 0;
                if (x != y)
                    return x.CompareTo(y);
            }
            return 0;
        }

        // Product versions such as 2.2.2408.1 or 2.2A-2607-A: the numbers in order.
        public static int CompareOmegaVersion(string version1, string version2)
        {
            // Same rule as CompareVersions: "2.2A-2607-A" gives 2,2,2607 and "2.2.2408.1" gives
            // 2,2,2408,1, so the first is greater at the third number.
            return CompareVersions(version1, version2);
        }

        private static int[] VersionParts(string version)
        {
            if (String.IsNullOrEmpty(version))
                return new int[0];
            // Letters and separators are dropped, so only the runs of digits count. Each run keeps
            // at most its first nine digits, which is below int.MaxValue, so int.Parse cannot
            // overflow.
            return Regex.Matches(version, @"\d+").Cast<Match>().Select(m => int.Parse(m.Value.Length > 9 ? m.Value.Substring(0, 9) : m.Value)).ToArray();
        }

        // \\machine\object(instance)\counter; machine and instance optional.
        public static string ComposeCounterPath(string machine, string perf_object, string perf_counter, string perf_instance)
        {
            // Machine "M", object "Processor", instance "_Total", counter "% Processor Time" give
            // \\M\Processor(_Total)\% Processor Time; without machine and instance the result is
            // \Processor\% Processor Time.
            return (String.IsNullOrEmpty(machine) ? String.Empty : @"\\" + machine) + @"\" + perf_object
                + (String.IsNullOrEmpty(perf_instance) ? String.Empty : "(" + perf_instance + ")") + @"\" + perf_counter;
        }

        #endregion

        #region Shares

        // The share of an engine installed under an alias: product_ALIAS, else the product.
        public static string GetMotorShare(string engineAlias, string machine, string product)
        {
            // The alias is upper-cased, so "east" gives product_EAST; no alias gives the bare
            // product name.
            return String.IsNullOrEmpty(engineAlias) ? product : product + "_" + engineAlias.ToUpper();
        }

        // \\machine\share of a remote engine, else its home folder through the admin share; empty when neither is known.
        public static string GetRemoteEngineShare(string motorName, string machine, string homePath, string share, string product)
        {
            // A named share takes precedence over the home folder. The home path loses its
            // trailing backslash before it goes to GetUNCPath.
            if (!String.IsNullOrEmpty(share))
                return @"\\" + machine + @"\" + share;
            if (!String.IsNullOrEmpty(homePath))
                return GetUNCPath(machine, homePath.TrimEnd('\\'), false);
            return String.Empty;
        }

        // Shares the folder (net share): readAccounts get READ, fullAccounts FULL; empty names are skipped.
        public static bool PrepareShareFolder(string path, string shareName, string description, string[] readAccounts, string[] fullAccounts)
        {
            // The folder is created first so net share has an existing path to share.
            MyCreateDirectory(path);
            // Builds arguments such as share "NAME=C:\dir" "/GRANT:acct,READ" "/GRANT:acct2,FULL"
            // "/REMARK:text". Each part is quoted so names and paths with spaces stay single
            // arguments. A null description gives an empty remark.
            var args = new StringBuilder(String.Format("share \"{0}={1}\"", shareName, path.TrimEnd('\\')));
            foreach (string account in (readAccounts ?? new string[0]).Where(m => !String.IsNullOrEmpty(m)))
                args.AppendFormat(" \"/GRANT:{0},READ\"", account);
            foreach (string account in (fullAccounts ?? new string[0]).Where(m => !String.IsNullOrEmpty(m)))
                args.AppendFormat(" \"/GRANT:{0},FULL\"", account);
            args.AppendFormat(" \"/REMARK:{0}\"", description);
            return RunNet(args.ToString());
        }

        public static bool DeleteShareFolder(string shareName)
        {
            // /y answers net's confirmation prompt, so the command cannot wait for input from a
            // user.
            return RunNet(String.Format("share \"{0}\" /delete /y", shareName));
        }

        private static bool RunNet(string arguments)
        {
            int exitCode;
            bool bTimedout;
            string errMessage;
            // Success needs both a run that ended within 60 seconds and exit code 0. A non-zero
            // exit leaves errMessage null, so the warning then shows the exit code instead.
            if (RunProcessAndRedirectOutput("net.exe", arguments, 60, null, out exitCode, out bTimedout, out errMessage) && exitCode == 0)
                return true;
            log.WarnFormat("net {0} failed: {1}", arguments, errMessage ?? exitCode.ToString());
            return false;
        }

        #endregion

        #region Services, engines and aliases

        // Service name of an engine installed under an alias (a second instance on the same machine): base$ALIAS.
        public static string GetServiceInternalString(string strBaseName, string EngineMachineName)
        {
            // "Svc" with "EAST" gives "Svc$EAST", and an empty second argument keeps the base
            // name.
            return String.IsNullOrEmpty(EngineMachineName) ? strBaseName : strBaseName + "$" + EngineMachineName;
        }

        public static string GetServiceDisplayString(string strBaseDisplayName, string EngineMachineName)
        {
            // "Agent" with "EAST" gives "Agent (EAST)".
            return String.IsNullOrEmpty(EngineMachineName) ? strBaseDisplayName : strBaseDisplayName + " (" + EngineMachineName + ")";
        }

        // The engine name: the alias, else this machine.
        public static string GetServiceEngineString(string strBaseDisplayName, string EngineMachineName)
        {
            // The display-name argument does not affect the result; only the second argument or
            // the local machine name is returned.
            return String.IsNullOrEmpty(EngineMachineName) ? Environment.MachineName : EngineMachineName;
        }

        // A mother generator given as MACHINE or MACHINE\ALIAS.
        public static string ComposeMotherAlias(string mother, string alias)
        {
            // ParseMotherAlias reverses this: "HOST" with alias "A" gives "HOST\A", which parses
            // back to "HOST" and "A".
            return String.IsNullOrEmpty(alias) ? mother : mother + "\\" + alias;
        }

        /// <summary>
        /// Splits at the first backslash and trims both sides. "HOST\A " gives "HOST" with alias
        /// "A", "HOST\" gives alias null, and null or empty input is returned unchanged with alias
        /// null.
        /// </summary>
        public static string ParseMotherAlias(string mother, out string alias)
        {
            alias = null;
            if (String.IsNullOrEmpty(mother))
                return mother;
            int n = mother.IndexOf('\\');
            if (n < 0)
                return mother.Trim();
            alias = mother.Substring(n + 1).Trim();
            if (alias.Length == 0)
                alias = null;
            return mother.Substring(0, n).Trim();
        }

        public static bool IsSLACounter(string perf_object, string perf_counter)
        {
            // Both names are compared to the SLA constants case-insensitively, and both must
            // match.
            return String.Compare(perf_object, Constants.SLAObject, true) == 0 && String.Compare(perf_counter, Constants.SLACounter, true) == 0;
        }

        #endregion

        #region Machines and network

        public static bool IsLocalMachine(this string machine)
        {
            // Null, empty, "." and "localhost" count as local without any DNS lookup.
            if (String.IsNullOrEmpty(machine) || machine == "." || String.Compare(machine, "localhost", true) == 0)
                return true;
            string name = machine.Split('.')[0];
            if (String.Compare(name, Environment.MachineName, true) == 0)
                return true;
            IPAddress address;
            // A literal address is local when it is loopback (127.x or ::1) or is one of the
            // addresses DNS returns for this host; host names that are not literals are never
            // resolved.
            if (IPAddress.TryParse(machine, out address))
                return IPAddress.IsLoopback(address) || GetHostIPAddress(Dns.GetHostName()).Contains(address.ToString());
            return false;
        }

        public static List<string> GetHostIPAddress(string host)
        {
            try
            {
                // Any resolution failure is logged at debug level and gives an empty list, so
                // callers such as IsLocalMachine never see the exception.
                return Dns.GetHostAddresses(host).Select(m => m.ToString()).ToList();
            }
            catch (Exception e)
            {
                log.DebugFormat("Could not resolve {0}: {1}", host, e.Message);
                return new List<string>();
            }
        }

        public static string GetFQDN()
        {
            string host = Dns.GetHostName();
            try
            {
                // Only a SocketException falls back to the short host name; other exceptions
                // propagate.
                return Dns.GetHostEntry(host).HostName;
            }
            catch (SocketException)
            {
                return host;
            }
        }

        public static string GetLocalIPAddress()
        {
            foreach (IPAddress address in Dns.GetHostAddresses(Dns.GetHostName()))
            {
                if (address.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(address))
                    return address.ToString();
            }
            return IPAddress.Loopback.ToString();
        }

        // DOMAIN\user or user@domain: logon becomes the user, domain the rest (null when none).
        public static void ParseUserDomain(ref string logon, out string domain)
        {
            domain = null;
            if (String.IsNullOrEmpty(logon))
                return;
            int n = logon.IndexOf('\\');
            if (n >= 0)
            {
                domain = logon.Substring(0, n);
                logon = logon.Substring(n + 1);
                return;
            }
            // The last '@' is used, so "a@b@corp" gives logon "a@b" and domain "corp".
            n = logon.LastIndexOf('@');
            if (n >= 0)
            {
                domain = logon.Substring(n + 1);
                logon = logon.Substring(0, n);
            }
        }

        #endregion

        #region Processes

        public static Process GetParentProcess()
        {
            return GetParentProcess(Process.GetCurrentProcess());
        }

        // The parent of a process, or null when it is gone.
        public static Process GetParentProcess(Process process)
        {
            // An id of 0 means no parent was found (see GetParentProcessId).
            int parentId = GetParentProcessId(process.Id);
            if (parentId <= 0)
                return null;
            try
            {
                // GetProcessById throws ArgumentException when no process has that id, e.g. when
                // the parent has already exited.
                return Process.GetProcessById(parentId);
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        private static int GetParentProcessId(int pid)
        {
            // On Linux, /proc/<pid>/stat is read. On Windows that file does not exist and WMI is
            // queried instead.
            string stat = "/proc/" + pid + "/stat";
            if (File.Exists(stat))
            {
                // pid (comm) state ppid ...
                string text = File.ReadAllText(stat);
                // The command name in parentheses may contain spaces or ')', so the split starts
                // two characters after the last ')'. Field 0 is then the state and field 1 the
                // parent id.
                string[] fields = text.Substring(text.LastIndexOf(')') + 2).Split(' ');
                return int.Parse(fields[1]);
            }
            // Needs System.Management. The first row's ParentProcessId is returned, and a pid with
            // no row gives 0.
            using (var searcher = new System.Management.ManagementObjectSearcher("SELECT ParentProcessId FROM Win32_Process WHERE ProcessId=" + pid))
            {
                foreach (System.Management.ManagementObject mo in searcher.Get())
                    return Convert.ToInt32(mo["ParentProcessId"]);
            }
            return 0;
        }

        /// <summary>
        /// Kills the children of a process (all descendants, those named in excludes aside) and, if bKillSelf, the process itself;
        /// bWait waits up to timeoutSeconds for each to exit.
        /// </summary>
        public static void TerminateProcessAndChildren(this Process process, bool bKillSelf, string[] excludes = null, ILog logger = null, bool bWait = false, int timeoutSeconds = 0)
        {
            // Without a logger the class's own log is used, so the logger is never null below.
            logger = logger ?? log;
            int pid = process.Id;
            foreach (Process child in Process.GetProcesses())
            {
                try
                {
                    // Each process on the machine is tested for being a direct child; the
                    // recursive call then handles its children, so descendants die before their
                    // parent.
                    if (child.Id == pid || GetParentProcessId(child.Id) != pid)
                        continue;
                    // Excludes are matched against ProcessName case-insensitively. An excluded
                    // child and its whole subtree are left running.
                    if (excludes != null && excludes.Any(m => String.Compare(m, child.ProcessName, true) == 0))
                        continue;
                    TerminateProcessAndChildren(child, true, excludes, logger, bWait, timeoutSeconds);
                }
                catch (Exception e)
                {
                    // A failure on one child, such as a process that exits or denies access
                    // meanwhile, is logged at debug level and the scan goes on.
                    logger.DebugFormat("Could not terminate child process {0}: {1}", child.Id, e.Message);
                }
            }

            // The process itself is killed only when asked and only when it is still running, so a
            // repeated call does not throw on an exited process.
            if (!bKillSelf || process.HasExited)
                return;
            logger.InfoFormat("Terminating process {0} ({1})", process.Id, process.ProcessName);
            process.Kill();
            if (bWait)
                process.WaitForExit(timeoutSeconds * 1000);
        }

        /// <summary>
        /// Runs a program to its end or the timeout (then kills it), its standard output and error going to outputFile
        /// (appended) when given. False when it could not start or timed out, with the reason in errMessage.
        /// </summary>
        public static bool RunProcessAndRedirectOutput(string fileName, string arguments, int timeoutSeconds, string outputFile, out int exitCode, out bool bTimedout, out string errMessage)
        {
            // Start values: -1 stays the exit code whenever the program timed out or could not
            // start.
            exitCode = -1;
            bTimedout = false;
            errMessage = null;
            var output = new StringBuilder();
            try
            {
                using (var p = new Process())
                {
                    p.StartInfo = new ProcessStartInfo(fileName, arguments ?? String.Empty)
                    {
                        UseShellExecute = false,
                        CreateNoWindow = true,
                        RedirectStandardOutput = true,
                        RedirectStandardError = true,
                    };
                    // Output and error lines arrive on separate threads, so both handlers lock the
                    // shared builder. A null Data marks the end of a stream and is skipped.
                    p.OutputDataReceived += (s, e) => { if (e.Data != null) lock (output) output.AppendLine(e.Data); };
                    p.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (output) output.AppendLine(e.Data); };
                    p.Start();
                    p.BeginOutputReadLine();
                    p.BeginErrorReadLine();
                    // A timeout of 0 or less becomes -1, which waits without limit.
                    if (!p.WaitForExit(timeoutSeconds > 0 ? timeoutSeconds * 1000 : -1))
                    {
                        bTimedout = true;
                        // A timed-out program is killed together with its child processes, so
                        // helpers it started do not keep running.
                        p.TerminateProcessAndChildren(true);
                        errMessage = String.Format("Process '{0}' timed out after {1} seconds", fileName, timeoutSeconds);
                    }
                    // The parameterless WaitForExit also waits until both redirected streams have
                    // been read to their end, so the output file gets the last lines.
                    p.WaitForExit();
                    if (!bTimedout)
                        exitCode = p.ExitCode;
                }
            }
            catch (Exception e)
            {
                errMessage = String.Format("Could not run '{0}': {1}", fileName, e.Message);
                return false;
            }
            finally
            {
                // Runs on success, timeout and exception alike, so whatever output was collected
                // is appended even when the run failed.
                if (!String.IsNullOrEmpty(outputFile))
                    File.AppendAllText(outputFile, output.ToString());
            }
            // Returns true for any exit code when the program finished in time; callers such as
            // RunNet check exitCode themselves.
            return !bTimedout;
        }

        // CPU affinity for the child processes: the CPUAffinity setting, a mask such as 0x3 or 3 (empty: not used).
        public static bool IsCPUAffinityUsed()
        {
            return GetCPUAffinity() != 0;
        }

        public static void SetChildProcessAffinity(Process p)
        {
            long mask = GetCPUAffinity();
            // Each set bit allows one CPU: a mask of 3 limits the child to CPUs 0 and 1. A mask of
            // 0 leaves the affinity unchanged.
            if (mask != 0)
                p.ProcessorAffinity = (IntPtr)mask;
        }

        /// <summary>
        /// "0x3" is parsed as hexadecimal after the prefix and "3" as decimal; both give 3.
        /// Unparsable text gives 0, which disables the feature instead of throwing.
        /// </summary>
        private static long GetCPUAffinity()
        {
            string cfg = ConfigurationManager.AppSettings["CPUAffinity"];
            if (String.IsNullOrEmpty(cfg))
                return 0;
            cfg = cfg.Trim();
            long mask;
            if (cfg.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                return long.TryParse(cfg.Substring(2), System.Globalization.NumberStyles.HexNumber, null, out mask) ? mask : 0;
            return long.TryParse(cfg, out mask) ? mask : 0;
        }

        #endregion

        #region Registry (HKLM\Software\Pelvatra\<product>)

        private static RegistryKey OpenLocalMachine(string remoteMachine)
        {
            // Local names use the local hive directly; other names open the remote registry, which
            // throws when that machine cannot be reached.
            return String.IsNullOrEmpty(remoteMachine) || IsLocalMachine(remoteMachine)
                ? Registry.LocalMachine
                : RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, remoteMachine);
        }

        // An engine installed under an alias keeps its folder in HOME_PATH@ALIAS, the default one in HOME_PATH.
        public static bool GetHomePathByReg(string subkey, string engineAlias, out string homePath)
        {
            homePath = null;
            // Always reads the local machine's registry; a missing key, a missing value or a
            // non-string value gives false.
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(subkey))
            {
                if (key == null)
                    return false;
                // Alias "east" reads HOME_PATH@EAST; without an alias, HOME_PATH is read.
                string name = String.IsNullOrEmpty(engineAlias) ? "HOME_PATH" : "HOME_PATH@" + engineAlias.ToUpper();
                homePath = key.GetValue(name) as string;
                return !String.IsNullOrEmpty(homePath);
            }
        }

        public static bool GetAnyHomePathByReg(string subkey, out List<string> homePaths)
        {
            homePaths = new List<string>();
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(subkey))
            {
                if (key == null)
                    return false;
                // Collects the default HOME_PATH and every HOME_PATH@ALIAS value in registry
                // order; empty and non-string values are skipped.
                foreach (string name in key.GetValueNames().Where(m => m.StartsWith("HOME_PATH", StringComparison.OrdinalIgnoreCase)))
                {
                    string path = key.GetValue(name) as string;
                    if (!String.IsNullOrEmpty(path))
                        homePaths.Add(path);
                }
            }
            return homePaths.Count > 0;
        }

        // Looks for an installed program by its display name in the uninstall keys (64 and 32 bit).
        public static bool TestInstalledProgram(string displayName, out string version)
        {
            version = null;
            // The 64-bit uninstall key is searched before the 32-bit WOW6432Node view, and the
            // first exact case-insensitive DisplayName match wins.
            foreach (string subkey in new[] { @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall", @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall" })
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(subkey))
                {
                    if (key == null)
                        continue;
                    foreach (string name in key.GetSubKeyNames())
                    {
                        using (RegistryKey program = key.OpenSubKey(name))
                        {
                            if (program != null && String.Compare(program.GetValue("DisplayName") as string, displayName, true) == 0)
                            {
                                // A match without DisplayVersion still returns true, with version
                                // null.
                                version = program.GetValue("DisplayVersion") as string;
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        private const string NDPKey = @"SOFTWARE\Microsoft\NET Framework Setup\NDP";

        // .NET Framework 4.5 or later sets Release under NDP\v4\Full (378389 is 4.5).
        public static bool TestDotNet45PlusVersion(string machine, out string version, out string errorMessage)
        {
            version = null;
            errorMessage = null;
            try
            {
                using (RegistryKey hklm = OpenLocalMachine(machine))
                using (RegistryKey key = hklm.OpenSubKey(NDPKey + @"\v4\Full"))
                {
                    // A missing v4\Full key gives false with errorMessage left null; errors are
                    // reported only when reading throws.
                    if (key == null)
                        return false;
                    // Version is returned even when Release is below the 4.5 value and the result
                    // is false.
                    version = key.GetValue("Version") as string;
                    object release = key.GetValue("Release");
                    return release != null && Convert.ToInt32(release) >= 378389;
                }
            }
            catch (Exception e)
            {
                errorMessage = String.Format("Could not read the .NET Framework version of {0}: {1}", machine, e.Message);
                return false;
            }
        }

        // The .NET Framework versions installed on a machine (NDP\v*\[Full|Client] Version values).
        public static bool GetDotNetVersWindows(string machine, ref List<string> DotNetVers, ref string errorMsg)
        {
            try
            {
                // An existing list is appended to, not replaced, so entries from earlier calls
                // stay and count toward the result.
                if (DotNetVers == null)
                    DotNetVers = new List<string>();
                using (RegistryKey hklm = OpenLocalMachine(machine))
                using (RegistryKey ndp = hklm.OpenSubKey(NDPKey))
                {
                    if (ndp == null)
                    {
                        errorMsg = String.Format("No .NET Framework found on {0}", machine);
                        return false;
                    }
                    // Only subkeys starting with "v" (v2.0.50727, v4 and so on) are versions; the
                    // others are skipped.
                    foreach (string name in ndp.GetSubKeyNames().Where(m => m.StartsWith("v")))
                    {
                        using (RegistryKey ver = ndp.OpenSubKey(name))
                        {
                            // The subkey's own Version is used first. Only when it is missing are
                            // Full and then Client tried, and the loop stops at the first found.
                            string v = ver?.GetValue("Version") as string;
                            foreach (string sub in new[] { "Full", "Client" })
                            {
                                if (v != null)
                                    break;
                                using (RegistryKey profile = ver?.OpenSubKey(sub))
                                    v = profile?.GetValue("Version") as string;
                            }
                            // Versions already in the list are not added twice, e.g. when two
                            // subkeys report the same version.
                            if (v != null && !DotNetVers.Contains(v))
                                DotNetVers.Add(v);
                        }
                    }
                }
                return DotNetVers.Count > 0;
            }
            catch (Exception e)
            {
                errorMsg = String.Format("Could not read the .NET Framework versions of {0}: {1}", machine, e.Message);
                return false;
            }
        }

        public static SQLType String2SQLType(string sqlType)
        {
            if (String.IsNullOrEmpty(sqlType))
                return SQLType.SQLServer;
            // Spaces are removed so "SQL Server", the text SQLType2String writes, parses back to
            // SQLServer. Unknown or empty names fall back to SQLServer.
            string name = sqlType.Replace(" ", String.Empty);
            foreach (SQLType t in Enum.GetValues(typeof(SQLType)))
            {
                if (String.Compare(name, t.ToString(), true) == 0)
                    return t;
            }
            return SQLType.SQLServer;
        }

        public static string SQLType2String(SQLType sqlType)
        {
            return sqlType == SQLType.SQLServer ? "SQL Server" : sqlType.ToString();
        }

        /// <summary>
        /// Reads the database settings that setup writes under the product key (SQL_TYPE, SQL_SERVER, SQL_DATABASE,
        /// SQLMI_AUTH, SQL_LOGON, SQL_PASSWORD encrypted, TRUST_SERVER_CERTIFICATE, ENCRYPT, CONNECTION_STRING_EXTRA).
        /// </summary>
        public static bool GetSqlSettingsByReg(string subkey, out SQLType sqlType, out string sqlServer, out string sqlDatabase, out SQLMILogonOption? sqlmi,
            out string sqlLogon, out string sqlPassword, out bool trust_server_certificate, out bool encrypt, out string connectionStringExtra, string remoteMachine = null)
        {
            // Defaults apply when the key or a value is missing: SQL Server, empty strings, no
            // SQLMI option, trust of the certificate on and encryption off.
            sqlType = SQLType.SQLServer;
            sqlServer = sqlDatabase = sqlLogon = sqlPassword = connectionStringExtra = String.Empty;
            sqlmi = null;
            trust_server_certificate = true;
            encrypt = false;
            try
            {
                using (RegistryKey hklm = OpenLocalMachine(remoteMachine))
                using (RegistryKey key = hklm.OpenSubKey(subkey))
                {
                    if (key == null)
                        return false;
                    sqlType = String2SQLType(key.GetValue("SQL_TYPE") as string);
                    sqlServer = key.GetValue("SQL_SERVER") as string ?? String.Empty;
                    sqlDatabase = key.GetValue("SQL_DATABASE") as string ?? String.Empty;
                    sqlLogon = key.GetValue("SQL_LOGON") as string ?? String.Empty;
                    // The password is decrypted only when a logon exists, because the logon is
                    // part of the decryption key.
                    if (!String.IsNullOrEmpty(sqlLogon))
                        sqlPassword = EncryptOrDecryptPassword(sqlLogon, key.GetValue("SQL_PASSWORD") as string) ?? String.Empty;
                    string auth = key.GetValue("SQLMI_AUTH") as string;
                    // SQLMI_AUTH is honoured only for SQL Server. An unrecognised value still
                    // gives an option, SQLSERVER, instead of null.
                    if (sqlType == SQLType.SQLServer && !String.IsNullOrEmpty(auth))
                    {
                        SQLMILogonOption option;
                        sqlmi = Enum.TryParse(auth, true, out option) ? option : SQLMILogonOption.SQLSERVER;
                    }
                    object trust = key.GetValue("TRUST_SERVER_CERTIFICATE");
                    // The flags are read as numbers and any non-zero value means true.
                    if (trust != null)
                        trust_server_certificate = Convert.ToInt32(trust) != 0;
                    object enc = key.GetValue("ENCRYPT");
                    if (enc != null)
                        encrypt = Convert.ToInt32(enc) != 0;
                    connectionStringExtra = key.GetValue("CONNECTION_STRING_EXTRA") as string ?? String.Empty;
                    // Non-SQL Server types succeed without a server value; SQL Server needs a
                    // non-empty SQL_SERVER.
                    return sqlType != SQLType.SQLServer || !String.IsNullOrEmpty(sqlServer);
                }
            }
            catch (Exception e)
            {
                // The failure is logged and false is returned; out values keep whatever was read
                // before the exception.
                log.ErrorFormat("Could not read SQL settings from registry {0}: {1}", subkey, e.Message);
                return false;
            }
        }

        #endregion

        #region Time zones

        /// <summary>
        /// The prefix and the colon are optional, and the minutes may be missing. The match can
        /// start anywhere in the text, so a "(UTC+05:30) ..." display name also parses.
        /// </summary>
        private static readonly Regex reUtcOffset = new Regex(@"(?:UTC|GMT)?\s*(?<sign>[+-])(?<h>\d{1,2}):?(?<m>\d{2})?", RegexOptions.IgnoreCase);

        private static int? ParseUtcOffset(string text)
        {
            Match m = reUtcOffset.Match(text ?? String.Empty);
            if (!m.Success)
                return null;
            // "+05:30" gives 5*60+30 = 330, "-0800" gives -480, and "+1" gives 60.
            int minutes = int.Parse(m.Groups["h"].Value) * 60 + (m.Groups["m"].Success ? int.Parse(m.Groups["m"].Value) : 0);
            return m.Groups["sign"].Value == "-" ? -minutes : minutes;
        }

        /// <summary>
        /// Reads the output of date +'%:z %Z' (e.g. "+01:00 CET"): tz is the display name of a time zone now at that
        /// offset (one in daylight saving time when the abbreviation says so), bDST whether that zone observes DST.
        /// </summary>
        public static bool ParseLinuxTZInfo(string output, out string tz, out bool? bDST)
        {
            tz = null;
            bDST = null;
            string[] parts = (output ?? String.Empty).Trim().Split(new char[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            // The first token must be an offset; without one the method returns false and both
            // outputs stay null.
            int? offset = parts.Length > 0 ? ParseUtcOffset(parts[0]) : null;
            if (!offset.HasValue)
                return false;
            string abbreviation = parts.Length > 1 ? parts[1].ToUpper() : String.Empty;
            // Abbreviations ending in DT (such as EDT), plus BST, CEST, EEST and WEST, mean
            // daylight saving time is in effect now.
            bool dstNow = abbreviation.EndsWith("DT") || abbreviation == "BST" || abbreviation == "CEST" || abbreviation == "EEST" || abbreviation == "WEST";

            DateTime now = DateTime.UtcNow;
            // Candidates are the system zones whose offset at this moment equals the reported one,
            // so the choice depends on today's DST state.
            var zones = TimeZoneInfo.GetSystemTimeZones().Where(z => (int)z.GetUtcOffset(now).TotalMinutes == offset.Value).ToList();
            // A zone whose current DST state agrees with the abbreviation is preferred, otherwise
            // the first zone at that offset is taken.
            TimeZoneInfo zone = zones.FirstOrDefault(z => z.IsDaylightSavingTime(now) == dstNow) ?? zones.FirstOrDefault();
            if (zone != null)
            {
                tz = zone.DisplayName;
                bDST = zone.SupportsDaylightSavingTime;
            }
            else
            {
                // With no matching zone the standard offset is derived: "-04:00 EDT" gives -240-60
                // = -300, written "(UTC-05:00)" with bDST true.
                int standard = offset.Value - (dstNow ? 60 : 0);
                tz = String.Format("(UTC{0}{1:00}:{2:00})", standard < 0 ? "-" : "+", Math.Abs(standard) / 60, Math.Abs(standard) % 60);
                bDST = dstNow;
            }
            return true;
        }

        /// <summary>
        /// Minutes to add to UTC for a node's time zone (an id, display or standard name, or a (UTC+hh:mm) offset), at atUtc
        /// (now when null); bNoDST takes the standard offset. defaultDiff when the zone is unknown.
        /// </summary>
        public static int CalcTZUtcDiff(string TZ, bool bNoDST, DateTime? atUtc, List<TimeZoneInfo> TZInfoList, int defaultDiff)
        {
            if (String.IsNullOrEmpty(TZ))
                return defaultDiff;
            // The zone is matched case-insensitively by Id, display name or standard name. A null
            // TZInfoList falls back to the system's zones.
            TimeZoneInfo zone = (TZInfoList ?? TimeZoneInfo.GetSystemTimeZones().ToList()).FirstOrDefault(z =>
                String.Compare(z.Id, TZ, true) == 0 || String.Compare(z.DisplayName, TZ, true) == 0 || String.Compare(z.StandardName, TZ, true) == 0);
            if (zone != null)
                return (int)(bNoDST ? zone.BaseUtcOffset : zone.GetUtcOffset(atUtc ?? DateTime.UtcNow)).TotalMinutes;
            // Unknown names still work when they contain an offset, e.g. "(UTC+05:30) Custom"
            // gives 330.
            return ParseUtcOffset(TZ) ?? defaultDiff;
        }

        #endregion

        #region Sharding

        /// <summary>
        /// Longest format first, so each suffix length (10, 8, 6 or 4 digits) matches only its own
        /// format when parsed.
        /// </summary>
        private static readonly string[] shardingFormats = { "yyyyMMddHH", "yyyyMMdd", "yyyyMM", "yyyy" };

        // Table name suffix of the shard holding dt: yyyyMMddHH, yyyyMMdd, yyyyMM or yyyy by unit; empty when not sharded.
        public static string GetShardingSufix(DateTime dt, int sharding, DS_SHARDING unit)
        {
            // Sharding off (0 or less) gives an empty suffix, so the table name stays unchanged.
            if (sharding <= 0)
                return String.Empty;
            switch (unit)
            {
                case DS_SHARDING.SHARDING_HOUR: return dt.ToString(shardingFormats[0]);
                case DS_SHARDING.SHARDING_MONTH: return dt.ToString(shardingFormats[2]);
                case DS_SHARDING.SHARDING_YEAR: return dt.ToString(shardingFormats[3]);
                // Day sharding and any other unit use the 8-digit day format.
                default: return dt.ToString(shardingFormats[1]);
            }
        }

        public static bool ParseShardingSufix(string sufix, out DateTime dt)
        {
            // Any of the four lengths is accepted whatever unit wrote it, using the invariant
            // culture; other text returns false.
            return DateTime.TryParseExact(sufix, shardingFormats, System.Globalization.CultureInfo.InvariantCulture,
                System.Globalization.DateTimeStyles.None, out dt);
        }

        #endregion

        // A Guid that sorts after the ones made before it (time in the last six bytes, as SQL Server orders them).
        public static Guid NewSequentialGuid()
        {
            // The first ten bytes keep the random part of a new Guid.
            byte[] bytes = Guid.NewGuid().ToByteArray();
            // Ticks are made big-endian so the most significant bytes come first.
            byte[] ticks = BitConverter.GetBytes(DateTime.UtcNow.Ticks);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(ticks);
            // Bytes 2 to 7 of the ticks, the low six bytes, go into Guid bytes 10 to 15. Guid
            // keeps those bytes in order, so later times give larger values in the part SQL Server
            // compares first.
            Array.Copy(ticks, 2, bytes, 10, 6);
            return new Guid(bytes);
        }
    }
}
