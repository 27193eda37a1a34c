/*
 * Connects to a remote desktop host from the command line. It reads slash-prefixed arguments into
 * static fields, prompts on the console for a missing host, username or password, sets up logging,
 * then opens an RdpConnection and waits on it. Connection events never log directly: they queue
 * strings and signal an event, and a background thread drains the queue into the logger. The
 * process exit code is 0 if still connected after the wait, 1 if not, 9999 for missing input or a
 * caught exception, and a fatal error's own code when that handler exits the process.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Reflection;
using DrareVel;

namespace TalsaRio
{
    /// <summary>
    /// Severity levels ordered from least to most severe, INFORMATIONAL 0 through CRITICAL 3.
    /// </summary>
    public enum OmegaErrLevel { INFORMATIONAL = 0, WARNING = 1, ERROR = 2, CRITICAL = 3 };

    public delegate bool IsShuttingDownCallback(int sleep);
    public delegate void LogLineCallback(OmegaErrLevel severity, string message, object data);

    class Program
    {
        public static string host;
        public static string username;
        public static string password;
        /// <summary>
        /// Null when /port is absent, in which case Connect receives 3389.
        /// </summary>
        public static int? port;
        /// <summary>
        /// Seconds to stay running after the connection is established; null means 3 seconds.
        /// </summary>
        public static int? waitAfterConnect;

        /// <summary>
        /// Any exception during setup is swallowed and reported as false; Main ignores the result,
        /// so the program continues without working logging.
        /// </summary>
        static bool ConfigureLogger()
        {
            try
            {
                Log4NetWrapper wrapper = new Log4NetWrapper();
                return wrapper.ConfigureLog4Net();
            }
            catch (Exception)
            {
                return false;
            }
        }

        static void ShowUsage()
        {
           
            string exeName = System.IO.Path.GetFileName(System.Reflection.Assembly.GetEntryAssembly().Location);
            Console.WriteLine($"Usage: {exeName} /host:server_name /user:username [/password:xxxxx] [/port:nnnn] [/admin]");
        }
               
        
        /// <summary>
        /// Each text ends with its numeric code, and any code not listed falls to the default, so 7
        /// yields "Unknown error code. (error: 7)".
        /// </summary>
        public static string GetDisconnectReasonDescription(int code)
        {
            switch (code)
            {
                case 0: return "No specific reason. (error: 0)";
                case 1: return "Remote disconnection by user or server. (error: 1)";
                case 2: return "Server failed to respond. (error: 2)";
                case 3: return "Connection timeout. (error: 3)";
                case 4: return "Internal client error. (error: 4)";
                case 5: return "Internal server error. (error: 5)";
                case 516: return "Network error: connection broken. (error: 516)";
                case 518: return "Unexpected connection loss. (error: 518)";
                case 2308: return "SSL certificate validation failure. (error: 2308)";
                case 2309: return "SSL negotiation failed. (error: 2309)";
                case 2310: return "Security package error. (error: 2310)";
                case 2603: return "Network Level Authentication (NLA) failure. (error: 2603)";
                case 2605: return "Remote Desktop licensing protocol error. (error: 2605)";
                case 3335: return "Authentication failure (e.g., invalid credentials). (error: 3335)";
                // RDP-specific logon and disconnection codes
                case 11: return "Server denied the connection. (error: 11)";
                case 12: return "Client denied access by policy. (error: 12)";
                case 13: return "Logon failure (invalid credentials or locked account). (error: 13)";
                case 19: return "User forcibly disconnected (e.g., another user logged in). (error: 19)";
                case 22: return "License issue or exceeded user limit. (error: 22)";
                default: return $"Unknown error code. (error: {code})";
            }
        }

        /// <summary>
        /// The logger is named after the declaring type, Program, found through reflection.
        /// </summary>
        static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Set wakes the drain thread once, so several posts before it wakes collapse into one
        /// signal; the inner loop still empties the whole queue.
        /// </summary>
        static readonly AutoResetEvent MessageEvent = new AutoResetEvent(false);
        static readonly Queue<string> MessageQueue = new Queue<string>();
        static readonly object QueueLock = new object();


        static int Main(string[] args)
        {
            // Prefixes match case-insensitively while values keep their case; unknown arguments
            // are ignored, and a repeated one overwrites the earlier value. A non-numeric /port or
            // /wait makes int.Parse throw before the try block below.
            foreach (string arg in args)
            {
                if (arg.ToLower().StartsWith("/host:"))
                    host = arg.Substring("/host:".Length);
                else if (arg.ToLower().StartsWith("/user:"))
                    username = arg.Substring("/user:".Length);
                else if (arg.ToLower().StartsWith("/password:"))
                    password = arg.Substring("/password:".Length);
                else if (arg.ToLower().StartsWith("/port:"))
                    port = int.Parse(arg.Substring("/port:".Length));
                else if (arg.ToLower() == "/admin")
                    adminMode = true;
                else if (arg.ToLower().StartsWith("/remotebatch:"))
                    remoteBatchFile = arg.Substring("/remotebatch:".Length);
                else if (arg.ToLower().StartsWith("/wait:"))
                    waitAfterConnect = int.Parse(arg.Substring("/wait:".Length));
            }

            ConfigureLogger();

            // Prompting happens only when the argument was absent; an empty reply ends the program
            // with 9999 after the usage text.
            if (string.IsNullOrEmpty(host))
            {
                Console.Write("Server (hostname or IP): ");
                host = Console.ReadLine();
                if (string.IsNullOrEmpty(host))
                {
                    log.Error("Missing Parameter '/host'");
                    ShowUsage();
                    return 9999;
                }
            }

            if (string.IsNullOrEmpty(username))
            {
                Console.Write("Username: ");
                username = Console.ReadLine();
                if (string.IsNullOrEmpty(username))
                {
                    log.Error("Missing Parameter '/user'");
                    ShowUsage();
                    return 9999;
                }
            }

            if (string.IsNullOrEmpty(password))
            {
                Console.Write("Password: ");
                // Typed characters are echoed as asterisks rather than shown.
                password = ReadPassword();
                if (string.IsNullOrEmpty(password))
                {
                    log.Error("Missing Parameter '/password'");
                    ShowUsage();
                    return 9999;
                }
            }

            // The queue is drained and logged while the lock is held, so PostMessage callers block
            // until the current batch has been written.
            Thread messageThread = new Thread(() =>
            {
                while (true)
                {
                    MessageEvent.WaitOne();

                    lock (QueueLock)
                    {
                        while (MessageQueue.Count > 0)
                        {
                            string msg = MessageQueue.Dequeue();
                            log.Info(msg);
                        }
                    }
                }
            });
            // As a background thread it does not keep the process alive once Main returns.
            messageThread.IsBackground = true;
            messageThread.Start();

            log.Info("Started RDP Connection Manager");
            try
            {
                using (var rdp = new RdpConnection())
                {
                    rdp.Connected += (s, e) => PostMessage("Connected");
                    rdp.Disconnected += (s, e) => PostMessage($"Disconnected from remote desktop. Reason: {GetDisconnectReasonDescription(e.DisconnectReason)}");

                    // Code -1 is reported as an authentication failure. The 3000 ms sleep gives
                    // the drain thread time to log the message before Environment.Exit ends the
                    // process with the error code as exit code.
                    rdp.FatalError += (s, e) =>
                    {
                        string errorMsg;
                        switch (e.ErrorCode)
                        {
                            case -1: errorMsg = "Authentication failed"; break;
                            default: errorMsg = $"Error code: {e.ErrorCode}"; break;
                        }
                        PostMessage($"Error occurred: {errorMsg}");

                        // Delay to let the message be logged before exit
                        Thread.Sleep(3000);
                        Environment.Exit(e.ErrorCode);
                    };

                    log.InfoFormat("Connecting to host '{0}' (logon: {1}) by remote desktop...", host, username);
                    // No argument sets logoffOnDisconnect, so it is passed as false.
                    rdp.Connect(host, username, password, remoteBatchFile, port.HasValue ? port.Value : 3389, adminMode, logoffOnDisconnect);

                    rdp.WaitForConnection();
                    // The wait is in whole seconds: /wait:10 sleeps 10000 ms, and no /wait sleeps
                    // 3000 ms.
                    Thread.Sleep((waitAfterConnect.HasValue ? waitAfterConnect.Value : 3) * 1000);

                    messageThread.Abort();

                    // The result reflects whether the connection is still up after the wait, not
                    // only whether it was ever made.
                    return rdp.IsConnected ? 0 : 1;
                }
            }
            catch (Exception ex)
            {
                // The message is queued for the drain thread rather than logged here.
                PostMessage($"Error: {ex.Message}");
            }
            finally
            {
                // Runs on every exit from the try, including the return inside the using block.
                log.Info("Disconnected");
            }

            // Reached only after a caught exception.
            return 9999;
        }

        /// <summary>
        /// Enqueue happens under the lock shared with the drain thread; the signal is raised after
        /// the lock is released.
        /// </summary>
        static void PostMessage(string message)
        {
            lock (QueueLock)
            {
                MessageQueue.Enqueue(message);
            }

            MessageEvent.Set();
        }

        /// <summary>
        /// Keys are read with interception so nothing typed appears. Backspace drops the last
        /// character and erases one asterisk with "\b \b"; on an empty password it does nothing.
        /// Any other key appends its KeyChar, so typing a, b, Backspace, c returns "ac" with two
        /// asterisks shown.
        /// </summary>
        static string ReadPassword()
        {
            string password = "";
            ConsoleKeyInfo key;
            do
            {
                key = Console.ReadKey(intercept: true);
                if (key.Key != ConsoleKey.Enter)
                {
                    if (key.Key == ConsoleKey.Backspace && password.Length > 0)
                    {
                        password = password.Substring(0, password.Length - 1);
                        Console.Write("\b \b");
                    }
                    else if (key.Key != ConsoleKey.Backspace)
                    {
                        password += key.KeyChar;
                        Console.Write("*");
                    }
                }
            } while (key.Key != ConsoleKey.Enter);
            Console.WriteLine();
            return password;
        }

        /// <summary>
        /// Set to true by the /admin argument and passed to Connect.
        /// </summary>
        public static bool adminMode = false;
        public static string remoteBatchFile = null;
        public static bool logoffOnDisconnect = false;
    }
    /// <summary>
    /// Supplies product name, version, machine name and log file path to the shared logging base.
    /// </summary>
    class Log4NetWrapper : Log4NetWrapperBase
    {
        public override string GetProductName()
        {
            return GlobalVariables.ProductName;
        }
        public override string GetProductVersion()
        {
            // Combines display and build versions as "display (Build Version: build)".
            return String.Format ("{0} (Build Version: {1})", GlobalVariables.ProductDisplayVersion, GlobalVariables.ProductVersion);
        }
        protected override string GetEngineName()
        {
            return System.Environment.MachineName;
        }
        public override bool IsServiceCode()
        {
            return true;
        }

        protected override string GetLogFilePath()
        {
            // Path is relative to the current directory and named after the executing assembly, so
            // TalsaRio.exe logs to LOGS\TalsaRio_log.txt.
            return "LOGS\\" + System.IO.Path.GetFileNameWithoutExtension(System.Reflection.Assembly.GetExecutingAssembly().Location) + "_log.txt";
        }
    }
}
