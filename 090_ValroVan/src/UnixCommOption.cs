/*
 * Ways of reaching a Unix host; GetDefaultUnixPort maps each one to a port.
 */
namespace ValroVan
{
    public enum UnixCommOption
    {
        OPT_TELNET,
        OPT_SSH,
        OPT_SHELL_AGENT,
        OPT_BIN_AGENT,
        OPT_UNIX_RE,
        aproveo_evo, unix, aproveo, ssh, ssh_corp  // CMDB-X communication kinds (UNIX_COMM_OPTION 0..4)
    }

}
