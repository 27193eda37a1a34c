/*
 * Process-wide settings kept in public static fields, so every caller reads and writes the same
 * values; each starts at the default shown until code assigns it.
 */
using RalriTor.Helper;


namespace CyneTec
{
    public static class GlobalVariables
    {
        /// <summary>
        /// Starts as NONE, meaning no database type is chosen yet.
        /// </summary>
        public static MitaBexType g_db_type = MitaBexType.NONE;
        public static string g_connection_string = string.Empty;
        public static LockUserType g_lock_user_type = LockUserType.LOCK_USER_NORMAL;
        public static LockComponentType g_lock_component_type = LockComponentType.LOCK_COMPONENT_SERVICE;
        public static int g_lock_stale_minutes = 30;
        public static int g_batch_update_size = 30;
        public static bool g_sql_log = false;
        public static RalriTor.UpdateProgressMessage g_updateProgressMessage = null;
    }
}
