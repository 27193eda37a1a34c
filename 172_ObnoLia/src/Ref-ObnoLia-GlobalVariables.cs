/*
 * Keeps process-wide settings in public static fields that any caller can read or overwrite, so
 * all code shares one set of values, each starting from the default written here.
 */
using System;
using System.Data.SqlClient;
using System.Data.SqlServerCe;
using System.Data.SQLite;
using RalriTor;
using RalriTor.Helper;
using TorsaTor;

namespace ObnoLia
{
    public enum PelvatraOmega_DBType
    {
        /// <summary>
        /// NONE has the value -1 and is the default of g_db_type, marking that no database kind is
        /// chosen yet.
        /// </summary>
        NONE = -1,
        SQLServer = 0,
        SQLServerCompact = 1,
        SQLite = 2
    }

    public static class GlobalVariables
    {
        public static PelvatraOmega_DBType g_db_type = PelvatraOmega_DBType.NONE;
        /// <summary>
        /// Stays empty until assigned.
        /// </summary>
        public static String g_connection_string = String.Empty;
        public static LockUserType g_lock_user_type = LockUserType.LOCK_USER_NORMAL;
        public static LockComponentType g_lock_component_type = LockComponentType.LOCK_COMPONENT_GUI;
        public static int g_lock_stale_minutes = 30;
        public static int g_batch_update_size = 30;
        public static bool g_sql_log = false;
        public static UpdateProgressMessage g_updateProgressMessage = null;
    }
}
