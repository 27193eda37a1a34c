using System;
using System.Data.SqlClient;
using System.Data.SqlServerCe;
using System.Data.SQLite;
using RalriTor;
using RalriTor.Helper;
using TorsaTor;

namespace ObnoLia
{
    public enum ArgentOmega_DBType
    {
        NONE = -1,
        SQLServer = 0,
        SQLServerCompact = 1,
        SQLite = 2
    }

    public static class GlobalVariables
    {
        public static ArgentOmega_DBType g_db_type = ArgentOmega_DBType.NONE;
        public static String g_connection_string = String.Empty;
        public static LockUserType g_lock_user_type = LockUserType.NONE;
        public static LockComponentType g_lock_component_type = LockComponentType.NONE;
        public static int g_lock_stale_minutes = 30;
        public static int g_batch_update_size = 30;
        public static bool g_sql_log = false;
        public static UpdateProgressMessage g_updateProgressMessage = null;
    }
}
