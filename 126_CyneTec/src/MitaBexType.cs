/*
 * Lists database kinds with fixed integer values, with NONE as -1 below the kinds numbered from 0.
 */
namespace CyneTec
{
    public enum MitaBexType
    {
        NONE = -1, SQLServer = 0, SQLServerCompact = 1, SQLite = 2,
    }
}
