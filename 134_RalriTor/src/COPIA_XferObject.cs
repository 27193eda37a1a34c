/*
 * Declares the COPIA_Object contract, whose four methods report big-int id use, standard header
 * support, lock support and unique keys as strings, plus a change-type enumeration.
 */
using System.Data.SqlClient;
using System.Data.SqlServerCe;
using System.Data.SQLite;

namespace RalriTor
{
    /// <summary>
    /// Minimal interface for xfered objects
    /// </summary>
    public interface COPIA_Object
    {
        bool UseBigIntId();
        bool StandardHeaderSupported();
        bool LockSupported();
        string[] GetUniqueKeys();
    }

    public enum Object_Change_Type
    {
        /// <summary>
        /// Explicit values 0 to 3 keep each member's integer fixed when cast to or from int.
        /// </summary>
        NO_CHANGE = 0,
        CHANGED = 1,
        NEW = 2,
        REMOVED = 3
    }
}
