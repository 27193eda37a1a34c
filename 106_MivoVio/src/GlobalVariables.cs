/*
 * Defines the database backends and a static class of process-wide settings with defaults. Any
 * code can read or reassign these settings, and the class shows no locking around them.
 */
using System;

using RalriTor;
using RalriTor.Helper;

namespace MivoVio
{
    public enum PelvatraSIEM_DBType
    {
        /// <summary>
        /// Setting NONE to -1 leaves the real backends numbered 0, 1 and 2.
        /// </summary>
        NONE = -1,
        SQLServer,
        SQLServerCompact,
        SQLite,
    }

    public static class GlobalVariables
    {
        public static PelvatraSIEM_DBType g_db_type = PelvatraSIEM_DBType.NONE;
        public static string g_connection_string = String.Empty;
        public static LockUserType g_lock_user_type = LockUserType.LOCK_USER_NORMAL;
        public static LockComponentType g_lock_component_type = LockComponentType.LOCK_COMPONENT_SERVICE;
        public static int g_lock_stale_minutes = 30;

        public static int g_batch_update_size = 30;

        public static bool g_sql_log = false;

        /// <summary>
        /// Stays null until some code assigns a handler.
        /// </summary>
        public static UpdateProgressMessage g_updateProgressMessage = null;
    }
}
