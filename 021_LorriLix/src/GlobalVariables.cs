/*
 * Holds process-wide settings in public static mutable fields that any code can read or overwrite,
 * starting from the defaults given here.
 */
namespace LorriLix
{
    public static class GlobalVariables
    {
        /// <summary>
        /// Starts at NONE, the enum's -1 value, until a database type is assigned.
        /// </summary>
        public static PelvatraComplianceAutomator_DBType g_db_type = PelvatraComplianceAutomator_DBType.NONE;
        public static string g_connection_string = string.Empty;
        public static RalriTor.Helper.LockUserType g_lock_user_type = RalriTor.Helper.LockUserType.LOCK_USER_NORMAL;
        public static RalriTor.Helper.LockComponentType g_lock_component_type = RalriTor.Helper.LockComponentType.LOCK_COMPONENT_SERVICE;
        public static int g_lock_stale_minutes = 30;
        public static int g_batch_update_size = 30;
        public static bool g_sql_log = false;
        public static RalriTor.UpdateProgressMessage g_updateProgressMessage = null;
    }
}
