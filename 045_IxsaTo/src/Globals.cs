/*
 * Process-wide settings kept in public static fields with no locking, covering the database type
 * and connection string, lock and batch defaults, an SQL logging flag and a progress handler.
 */
namespace IxsaTo
{
    /// <summary>
    /// NONE is -1, so SQLServer is 0, SQLServerCompact is 1 and SQLite is 2.
    /// </summary>
    public enum PelvatraOmegaforMicrosoft365_DBType { NONE = -1, SQLServer, SQLServerCompact, SQLite };

    public static class GlobalVariables
    {
        public static PelvatraOmegaforMicrosoft365_DBType g_db_type = PelvatraOmegaforMicrosoft365_DBType.NONE;
        public static string g_connection_string = string.Empty;

        /// <summary>
        /// default yields each enum's zero value.
        /// </summary>
        public static RalriTor.Helper.LockUserType g_lock_user_type = default(RalriTor.Helper.LockUserType);
        public static RalriTor.Helper.LockComponentType g_lock_component_type = default(RalriTor.Helper.LockComponentType);
        public static int g_lock_stale_minutes = 30;
        public static int g_batch_update_size = 30;
        public static bool g_sql_log = false;

        public static RalriTor.UpdateProgressMessage g_updateProgressMessage = null;
    }
}
