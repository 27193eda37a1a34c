/*
 * Database kinds; NONE is -1, so SQLServer, SQLServerCompact and SQLite are 0, 1 and 2.
 */
namespace LorriLix
{
    public enum PelvatraComplianceAutomator_DBType
    {
        NONE = -1,
        SQLServer,
        SQLServerCompact,
        SQLite
    }
}
