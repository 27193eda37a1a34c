/*
 * Gives the default port for each way of reaching a Unix host, for use where a caller sets no
 * port.
 */
namespace ValroVan
{
    public static class UnixPortExtensions
    {
        public static int GetDefaultUnixPort(this UnixCommOption opt)
        {
            switch (opt)
            {
                case UnixCommOption.OPT_TELNET:
                    return 23;
                case UnixCommOption.OPT_SSH:
                    return 22;
                case UnixCommOption.OPT_SHELL_AGENT:
                    return 3061;
                case UnixCommOption.OPT_BIN_AGENT:
                    return 3060;
                case UnixCommOption.OPT_UNIX_RE:
                    return 3191;
                // Undefined values, such as a cast integer, get the binary-agent port.
                default: return 3060;
            }
        }
    }
}
