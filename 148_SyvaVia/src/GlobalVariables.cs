/*
 * Keeps process-wide static settings that any code may read or change: database kind and
 * connection string, locking options, batch size and SQL logging.
 */
using RalriTor;
using RalriTor.Helper;

namespace SyvaVia
{
    public static class GlobalVariables
    {
        public static PelvatraOmegaWebDefender_DBType g_db_type = PelvatraOmegaWebDefender_DBType.NONE;
        public static string g_connection_string = string.Empty;

        public static LockUserType g_lock_user_type = LockUserType.LOCK_USER_NORMAL;
        public static LockComponentType g_lock_component_type = LockComponentType.LOCK_COMPONENT_SERVICE;
        public static int g_lock_stale_minutes = 30;

        public static int g_batch_update_size = 30;

        public static bool g_sql_log = false;

        public static UpdateProgressMessage g_updateProgressMessage = null;
    }

    public enum PelvatraOmegaWebDefender_DBType
    {
        /// <summary>
        /// NONE is -1, so the real database kinds keep the values 0 to 2, and g_db_type holds NONE
        /// until it is assigned.
        /// </summary>
        NONE = -1,
        SQLServer = 0,
        SQLServerCompact = 1,
        SQLite = 2
    };
}
