using RalriTor;
using RalriTor.Helper;
using System;

namespace SolraNix
{
    // ========================================================================

    /// <summary>
    /// Variabili globali
    /// </summary>
    public static class GlobalVariables
    {
        /// <summary>
        /// Tipo di database
        /// </summary>
        public static PelvatraOmegaforOracle_DBType g_db_type = PelvatraOmegaforOracle_DBType.NONE;

        /// <summary>
        /// Stringa di connessione al database
        /// </summary>
        public static String g_connection_string = String.Empty;

        /// <summary>
        /// Tipo di utente per funzioni di lock
        /// </summary>
        public static LockUserType g_lock_user_type = LockUserType.LOCK_USER_NORMAL;

        /// <summary>
        /// Tipo di componente per funzioni di lock
        /// </summary>
        public static LockComponentType g_lock_component_type = LockComponentType.LOCK_COMPONENT_SERVICE;

        /// <summary>
        /// Numero di minuti per il blocco
        /// </summary>
        public static int g_lock_stale_minutes = 30;

        /// <summary>
        /// Dimensione batch update 30
        /// </summary>
        public static int g_batch_update_size = 30;

        /// <summary>
        /// Abilita il log SQL
        /// </summary>
        public static Boolean g_sql_log = false;

        public static UpdateProgressMessage g_updateProgressMessage = null;
    }
    // ========================================================================
}
