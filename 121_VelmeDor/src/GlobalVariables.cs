using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading;

namespace VelmeDor
{
    internal static class GlobalVariables
    {
        static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public static EventWaitHandle g_eventStop = null;
        public static EventWaitHandle g_eventStopInternal = new EventWaitHandle(true, EventResetMode.ManualReset);
        public static bool g_bNormalShutdown = false;
        public static bool g_bRunACL = false;
        public static string g_DebugLevel = string.Empty;

        public static string g_RemoteMachine = string.Empty;
        public static string g_RemoteUser = string.Empty;
        public static string g_RemotePassword = string.Empty;
        public static string g_RemotePath = string.Empty;
        public static string g_ApplyHotfixesPath = null;
        public static bool? g_bNoDownload = null;
        public static bool? g_bNoReboot = null;
        public static string g_ServiceID = string.Empty;
        public static bool? g_bIncludeSuperceded = null;
        public static int? g_MaxRebootWait = null;
        public static bool? g_bNoRemoveService = null;

        public static bool g_bExcludeApplyHotfixes = false;
        public static Dictionary<string, bool?> g_ApplyHotifixes = null;

        public static string g_EngineAlias = string.Empty;

        /// <summary>
        /// Converts a wildcard to a regex.
        /// </summary>
        /// <param name="pattern">The pattern.</param>
        /// <param name="caseSensitive">if set to <c>true</c> [case sensitive].</param>
        /// <param name="partial">if set to <c>true</c> [partial].</param>
        public static Regex IsLikeRegEx(string pattern, bool caseSensitive = false, bool partial = false, bool bWholeWord = false)
        {
            pattern = pattern.Replace(@"\", @"\\");
            pattern = Regex.Replace(pattern, @"[+\[\]()^{}|]", @"\$0");
            pattern = pattern.Replace(".", @"\.");
            pattern = pattern.Replace("$", @"\$");
            pattern = pattern.Replace("?", ".");
            pattern = pattern.Replace("*", @".*?");
            pattern = pattern.Replace(" ", @"\s");

            if (!partial)
                pattern = "^" + pattern + "$";
            else if (bWholeWord)
                pattern = @"\b(" + pattern + @")\b";

            return new Regex(pattern,
                caseSensitive ? RegexOptions.None : RegexOptions.IgnoreCase);
        }

        public static bool ShouldApplyHotfix(string value)
        {
            if ((GlobalVariables.g_ApplyHotifixes?.Count ?? 0) > 0)
            {
                bool bContains = false;
                foreach (var kvp in GlobalVariables.g_ApplyHotifixes)
                {
                    string search = kvp.Key;
                    bool? bEntrenched = kvp.Value;
                    if ((bEntrenched == true))
                    {
                        bContains = Regex.IsMatch(value, search, RegexOptions.IgnoreCase);
                    }
                    else if ((bEntrenched == false) && (search.IndexOfAny(new char[] { '*', '?' }) >= 0))
                    {
                        bContains = IsLikeRegEx(search, false, false).IsMatch(value);
                    }
                    else
                    {
                        continue;
                    }
                    if (bContains) break;
                }
                if (!bContains)
                {
                    foreach (var kvp in GlobalVariables.g_ApplyHotifixes)
                    {
                        string search = kvp.Key;
                        bool? bEntrenched = kvp.Value;
                        if (
                            ((bEntrenched != true)) &&
                            ((bEntrenched != false) || (search.IndexOfAny(new char[] { '*', '?' }) < 0))
                            )
                        {
                            bContains = (string.Compare(search, value, true) == 0);
                            if (bContains) break;
                        }
                    }
                }

                if (bContains)
                {
                    return !GlobalVariables.g_bExcludeApplyHotfixes;
                }
                else
                {
                    return GlobalVariables.g_bExcludeApplyHotfixes;
                }
            }
            else
            {
                return true;
            }
        }

        public static void SignalShutDown([System.Runtime.CompilerServices.CallerLineNumber] int lineNumber = 0, [System.Runtime.CompilerServices.CallerMemberName] string caller = null, [System.Runtime.CompilerServices.CallerFilePath] string path = null)
        {
            if (string.IsNullOrEmpty(caller) || string.IsNullOrEmpty(path))
                log.Warn("*** EXIT EVENT SIGNALLED");
            else
                log.Warn("*** EXIT EVENT SIGNALLED at line " + lineNumber + " (" + System.IO.Path.GetFileNameWithoutExtension(path) + ": " + caller + ")");

            GlobalVariables.g_eventStop.Set();
        }

        public static string EngineName
        {
            get
            {
                if (string.IsNullOrEmpty(g_EngineAlias))
                    return System.Environment.MachineName;
                return g_EngineAlias;
            }
        }

        public static string OmegaServiceName
        {
            get { return "VelmeDor"; }
        }

        public static string OmegaServiceDisplayName
        {
            get { return "Pelvatra Windows Update Manager"; }
        }

        public static string OmegaServiceDescription
        {
            get { return "Install Windows Update on remote machine"; }
        }

        public static string ProductName
        {
            get { return ((System.Reflection.AssemblyProductAttribute)Attribute.GetCustomAttribute(System.Reflection.Assembly.GetExecutingAssembly(), typeof(System.Reflection.AssemblyProductAttribute), false)).Product; }
        }

        public static string ProductVersion
        {
            get { return System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString(); }
        }

        public static string ProductDisplayVersion
        {
            get { return "2.2A-2607-A"; }
        }
    }
}
