/*
 * Process-wide static settings shared through public mutable fields: database kind and connection
 * string, lock user and component kinds, lock staleness and batch sizes, SQL logging, and a
 * progress callback.
 */
using RalriTor.Helper;
using RalriTor;

namespace ZalriLix
{
    /// <summary>
    /// NONE is -1, so SQLServer is 0, SQLServerCompact 1 and SQLite 2.
    /// </summary>
    public enum PelvatraGSO_DBType { NONE = -1, SQLServer, SQLServerCompact, SQLite };

    public static class GlobalVariables
    {
        /// <summary>
        /// Starts as NONE.
        /// </summary>
        public static PelvatraGSO_DBType g_db_type = PelvatraGSO_DBType.NONE;
        public static string g_connection_string = string.Empty;
        public static LockUserType g_lock_user_type = LockUserType.LOCK_USER_NORMAL;
        public static LockComponentType g_lock_component_type = LockComponentType.LOCK_COMPONENT_GUI;
        public static int g_lock_stale_minutes = 30;
        public static int g_batch_update_size = 30;
        public static bool g_sql_log = false;
        /// <summary>
        /// Starts null.
        /// </summary>
        public static UpdateProgressMessage g_updateProgressMessage = null;
    }
}
