/*
 * Names server applications that can be installed on a monitored server.
 */
namespace ValroVan
{
    public enum InstalledServerApp
    {
        SNMP,
        SQLSERVER,
        ORACLE,
        EXCHANGE
    }

}
