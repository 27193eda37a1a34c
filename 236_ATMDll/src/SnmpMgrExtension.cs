/*
 * Holds the helper that turns an interface address and mask into a segment's first and last
 * address, and the default SNMP port.
 */
using System;
using System.Net;

namespace ATMDll
{
    public static class SnmpMgrExtension
    {
        // first and last address of the IPv4 network that address lies in under mask
        public static void GetIPRange(IPAddress address, IPAddress mask, out IPAddress address_start, out IPAddress address_end)
        {
            byte[] ip = address.GetAddressBytes();
            byte[] m = mask.GetAddressBytes();
            if (ip.Length != m.Length)
                throw new ArgumentException("Address and mask differ in length");
            byte[] start = new byte[ip.Length], end = new byte[ip.Length];
            for (int i = 0; i < ip.Length; i++)
            {
                start[i] = (byte)(ip[i] & m[i]);
                end[i] = (byte)(ip[i] | ~m[i]);
            }
            address_start = new IPAddress(start);
            address_end = new IPAddress(end);
        }
    }

    public static partial class GlobalVariables
    {
        /// <summary>
        /// 161 is the standard SNMP agent port.
        /// </summary>
        public static int g_iSnmpPort = 161;
    }
}
