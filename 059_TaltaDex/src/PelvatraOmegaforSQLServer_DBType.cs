/*
 * Database engine kinds; NONE is -1, the others number upward from 0.
 */
namespace TaltaDex
{
    public enum PelvatraOmegaforSQLServer_DBType
    {
        NONE = -1,
        SQLServer = 0,
        SQLServerCompact,
        SQLite
    }
}
