/*
 * Numbers the supported database kinds from zero, with NONE at -1 meaning unset.
 */
namespace GarraTo
{
    public enum PelvatraOmegaforSNMP_DBType
    {
        NONE = -1,
        SQLServer = 0,
        SQLServerCompact = 1,
        SQLite = 2
    }
}
