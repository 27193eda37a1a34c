/*
 * Holds process-wide mutable settings in static fields that any code in the assembly can read or
 * overwrite, plus read-only properties that build a session token and report version strings.
 */
using System;
using NorviRa;
using System.Reflection;
using System.IO;

namespace JalteDor
{
    internal static class GlobalVariables
    {
        /// <summary>
        /// Null until assigned, so it carries a third, unset state beside true and false.
        /// </summary>
        public static Boolean? g_bRecorder = null;
        public static String g_baseUrl = "http://localhost:6100";
        /// <summary>
        /// Evaluated once, on first use of the class, from the entry assembly's file location.
        /// </summary>
        public static string g_HomePath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
        
        public static string g_RTPName = string.Empty;
        public static string g_URLName = string.Empty;

        public static string g_Engine = string.Empty;
        public static string g_User = string.Empty;
        public static string g_Expiration = string.Empty;
        public static string g_Token = string.Empty;
        public static OmegaCMDBXEntity g_URLObject = null;
        public static string g_Chrome_Path = string.Empty;
        public static string g_Chrome_Version = string.Empty;
        public static long g_Driver_Timeout = 0;

        public static int g_Test_VUserId = 0;

        public static bool g_bDisableDownloadBytes = false;

        /// <summary>
        /// Joins four fields with tildes: engine E, user U, expiration X and token T give E~U~X~T,
        /// and with all four still empty the result is just three tildes.
        /// </summary>
        public static string Token
        {
            get
            {
                return g_Engine + "~" + g_User + "~" + g_Expiration + "~" + g_Token;
            }
        }

        public static string ProductVersion
        {
            get
            {
                return Assembly.GetEntryAssembly().GetName().Version.ToString();
            }
        }

        public static string ProductDisplayVersion
        {
            get
            {
                return "2.2A-2607-A";
            }
        }

        public static IntPtr g_JobDaughterProcess = IntPtr.Zero;
    }
}
