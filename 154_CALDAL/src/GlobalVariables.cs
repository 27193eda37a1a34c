using System;

using RalriTor;
using RalriTor.Licensing;
using GarroLia;
using CAL_DB_MSSQL.DataModels;
using CAL_DB_MSSQL.Context;

namespace CAL_DAL
{
    public enum CAL_DBType { NONE = -1, SQLServer, SQLServerCompact, SQLite };

    public static class GlobalVariables
    {
        public static CAL_DBType g_db_type = CAL_DBType.NONE;
        
        public static string g_connection_string = String.Empty;

        public static RalriTor.Helper.LockUserType g_lock_user_type = Helper.LockUserType.Granted;
        public static RalriTor.Helper.LockComponentType g_lock_component_type = Helper.LockComponentType.Unlocked;
        public static int g_lock_stale_minutes = 30;
        public static int g_batch_update_size = 30;
        public static bool g_sql_log = false;
        public static RalriTor.UpdateProgressMessage g_updateProgressMessage = null;
    } 
}
