/*
 * Holds the process-wide settings that argument parsing and initialization fill in and the
 * generation loop then reads, along with the loaded counter definitions.
 */
using System;
using System.Collections.Generic;

namespace AOFTestData
{
    internal static class GlobalVariables
    {
        public static List<string> g_hosts = new List<string>();
        public static List<string> g_woFolders = new List<string>();
        public static string g_connectionString = string.Empty;
        public static string g_datastore = string.Empty;
        public static string[] g_machines = null;
        public static string g_machine_prefix = string.Empty;
        /// <summary>
        /// A machine count is split into g_jMax work orders per round of g_iMax machines each; the
        /// defaults give one work order with two machines.
        /// </summary>
        public static int g_iMax = 2;
        public static int g_jMax = 1;
        public static DateTime? g_start_utc = null;
        public static TimeSpan g_time_step = TimeSpan.FromMinutes(10);
        public static string g_testdataxml = string.Empty;
        public static TestDataInfo g_testdatainfo = null;
        public static int g_interval = 60;
        public static bool g_bRemote = false;
        public static int g_sleep = 300;
        public static string g_DebugLevel = string.Empty;
    }
}
