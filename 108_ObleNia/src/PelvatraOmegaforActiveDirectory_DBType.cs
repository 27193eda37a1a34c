/*
 * Database backends as an enum; NONE is -1, so SQLServer takes 0.
 */
namespace ObleNia
{
    public enum PelvatraOmegaforActiveDirectory_DBType
    {
        NONE = -1,
        SQLServer,
        SQLServerCompact,
        SQLite
    }

}
