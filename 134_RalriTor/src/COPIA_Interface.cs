using System;
using System.Data.SqlClient;

namespace RalriTor
    {
    /// <summary>
    /// Minimal interface for xfered objects
    /// </summary>
    public interface COPIA_Interface
        {
        // initialize
        bool Initialize(string Json, out string connectionString, out COPIA_InitExtra parameters); // initialize the parameters - use JSON-formatted string
        // basic checks and utilities
        bool TestSqlTable(string connectionString, string sqlTable); // see if the supplied table exists in the supplied database
        void ClearSqlTable(string connectionString, string sqlTable, bool bUseTruncate = true);
        UpdateProgressMessage updateProgressMessage { get; set; }  // called as updateProgressMessage(message); - where message = object being processed
        }

    /// <summary>
    /// Set of operations to be used when restoring specific objects to the database
    /// </summary>
    public enum OmegaRestoreOperation
    {
        SKIPPED,
        DELETE,
        UPDATE,
        INSERT,
        RENAME,
        WHOLE_TABLE_NO_CHANGE,
        ERROR
    }

    /// <summary>
    /// Set of operations to be seen by the logger
    /// </summary>
    public delegate void OmegaXferLogger(Guid taskUuid, string category, OmegaRestoreOperation operation, string name, string old_name = null);

    /// <summary>
    /// What to do if an object being restored already exists in the Database
    /// </summary>
    public enum OmegaRestoreOption
    {
        RESTORE,        // apply saved values and overwrite
        OVERWRITE,      // Apply the definition in the JSON file without regard to the object in the database
        RENAME          // Create a new object, and rename the old one with a "_n" suffix
    }

    /// <summary>
    /// Called by the COPIA_Interface to post progress messages while backing up/restoring the Pelvatra and Omega DB objects
    /// </summary>
    /// <param name="message"></param>
    public delegate void UpdateProgressMessage(string message);
}
