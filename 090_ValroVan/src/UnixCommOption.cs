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
        OPT_UNIX_RE
    }

}
