/*
 * Process-wide settings shared by the purge run: the SQL configuration, the engine alias, the data
 * store filter, the batch size and the slow-mode delay, plus product name and version read from
 * assembly metadata. Program fills these fields while parsing arguments and initializing, and the
 * purge SQL builders read them later.
 */
using System;
using System.Reflection;
using System.Security.Principal;
using DrareVel;
using RalriTor;

namespace AOFPurge
{
    internal static class GlobalVariables
    {
        /// <summary>
        /// Falls back to the machine name whenever no alias is set, so an empty or null alias never
        /// reaches the logs.
        /// </summary>
        public static string EngineName
        {
            get
            {
                if (String.IsNullOrEmpty(g_EngineAlias))
                    return Environment.MachineName;

                return g_EngineAlias;
            }
        }
        /// <summary>
        /// Filled in place by Program.GetProductSqlSetting, which is passed this field by ref.
        /// </summary>
        public static SQLDbCfgInfo g_SQLDbCfgInfo = new SQLDbCfgInfo();
        public static bool g_bSqlLog = false;
        static public String g_EngineAlias = null;
        static public String g_datastore = null;
        static public int g_PurgeBatchSize = Constants.defaultPurgeTopCount;
        /// <summary>
        /// Null means no pause between delete batches; a positive value adds a WAITFOR DELAY of
        /// that many minutes.
        /// </summary>
        static public int? g_iSlowMinutes = null;

        public static String ProductName
        {
            get
            {
                AssemblyProductAttribute productAttribute = (AssemblyProductAttribute)System.Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyProductAttribute), false);
                return productAttribute.Product;
            }
        }

        public static String ProductVersion
        {
            get
            {
                return System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString();
            }
        }

        public static String ProductDisplayVersion
        {
            get
            {
                return "2.2A-2607-A";
            }
        }

        /// <summary>
        /// Only SQL Server uses a schema prefix; unrecognized types also fall back to "dbo".
        /// </summary>
        public static string GetDBSchema()
        {
            switch (g_SQLDbCfgInfo.SqlType)
            {
                case SQLType.SQLServer:
                    return "dbo";
                case SQLType.SQLServerCompact:
                case SQLType.SQLite:
                    return String.Empty;
            }
            return "dbo";
        }

    } ;
}
