/*
 * Process-wide settings for the data layer: database kind, connection string, lock options, batch
 * size, SQL logging and a progress callback; all fields are public mutable statics, so every
 * caller sees any change.
 */
using System;
using RalriTor.Helper;
using AOF_DATA;
using System.Data.Entity;

namespace AOF_DAL
{
    public static class GlobalVariables
    {
        public static AOF_DBType g_db_type = AOF_DBType.NONE;
        public static string g_connection_string = String.Empty;
        public static LockUserType g_lock_user_type = LockUserType.LOCK_USER_NORMAL;
        public static LockComponentType g_lock_component_type = LockComponentType.LOCK_COMPONENT_SERVICE;
        public static int g_lock_stale_minutes = 30;

        public static int g_batch_update_size = 30;

        //Logging Entity Context Database Interactions
        public static bool g_sql_log = false; //Generic logging.

        public static RalriTor.UpdateProgressMessage g_updateProgressMessage = null;
    }
    public enum AOF_DBType
    {
        /// <summary>
        /// At -1, NONE stays apart from the zero-based real database kinds and marks g_db_type as
        /// unset.
        /// </summary>
        NONE = -1,
        SQLServer = 0,
        SQLServerCompact = 1,
        SQLite = 2
    }
}
