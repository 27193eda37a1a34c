/*
 * Holds process-wide settings and decides whether a remote IP string may connect: loopback and
 * this machine's first IPv4 address pass first, then exact entries in a set, then a list of
 * regexes. Both allow-lists start null, so only loopback and the local address pass until they are
 * assigned.
 */
namespace SelreNia
{
    using System;
    using System.Collections.Generic;
    using System.Text.RegularExpressions;
    using System.Net;
    using System.Net.Sockets;
    using System.Linq;

    public static class GlobalVariables
    {
        public static bool g_bAfterStart = false;
        public static bool g_bKeepSignedIn = false;
        public static int g_iTokenExpireHours = 6;
        public static HashSet<string> AllowedIPs = null;
        public static Regex[] AllowedIPWildcards = null;

        public static bool IsIPAllowed(string remoteIP)
        {
            // Reading LocalIPAddress runs a DNS lookup, so every check that isn't a loopback
            // string resolves the host name again.
            if (remoteIP == "127.0.0.1" || remoteIP == "::1" || remoteIP == LocalIPAddress)
            {
                return true;
            }

            // With a null set, the lifted comparison null > 0 is false, so null and empty lists
            // both fall through.
            if (AllowedIPs?.Count > 0 && AllowedIPs.Contains(remoteIP))
            {
                return true;
            }

            // IsMatch finds a match anywhere in the string, so a pattern admits partial matches
            // unless it is anchored.
            return AllowedIPWildcards?.Length > 0 && AllowedIPWildcards.Any(m => m.IsMatch(remoteIP));
        }

        public static string LocalIPAddress
        {
            get
            {
                // Returns the first IPv4 address in resolver order, or null when the host has
                // none.
                IPHostEntry host = Dns.GetHostEntry(Dns.GetHostName());
                foreach (IPAddress ip in host.AddressList)
                {
                    if (ip.AddressFamily == AddressFamily.InterNetwork)
                    {
                        return ip.ToString();
                    }
                }

                return null;
            }
        }
    }
}
