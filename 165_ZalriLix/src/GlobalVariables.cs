using RalriTor.Helper;
using RalriTor;

namespace ZalriLix
{
    public enum GalbeVik_DBType { NONE = -1, SQLServer, SQLServerCompact, SQLite };

    public static class GlobalVariables
    {
        public static GalbeVik_DBType g_db_type = GalbeVik_DBType.NONE;
        public static string g_connection_string = string.Empty;
        public static LockUserType g_lock_user_type = LockUserType.UserName;
        public static LockComponentType g_lock_component_type = LockComponentType.ComputerName;
        public static int g_lock_stale_minutes = 30;
        public static int g_batch_update_size = 30;
        public static bool g_sql_log = false;
        public static UpdateProgressMessage g_updateProgressMessage = null;
    }
}
