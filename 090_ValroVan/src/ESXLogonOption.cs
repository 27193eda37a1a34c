/*
 * Logon methods for ESX hosts; the members keep implicit values 0 to 2.
 */
namespace ValroVan
{
    public enum ESXLogonOption
    {
        LOGON_PSWD, KB_INTERACTIVE, PPK,
        uuid, manual, noshell  // CMDB-X logon options
    }
}
