// Stand-in for the nsoftware IPWorks SNMP agent (library not served here): only the members that 084_BrabeNor's
// SnmpTrap calls. SendTrap encodes an SNMPv1 or v2c trap (BER, RFC 1157 / RFC 3416) and sends it by UDP to the
// manager at the port that the appSettings key "SnmpTrapPort" (else the environment variable SNMP_TRAP_PORT) gives
// (default 162). SNMPv3 is not implemented here.
// RuntimeLicense is kept as given: this stand-in has no licence of its own to check.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace nsoftware.IPWorksSNMP
{
    public enum SnmpagentSNMPVersions { snmpverV1 = 1, snmpverV2c = 2, snmpverV3 = 3 }
    public enum SnmpmgrAuthenticationProtocols { authpHMACMD596 = 1, authpHMACSHA96 = 2 }
    public enum SnmpmgrEncryptionAlgorithms { encraDES = 1, encraAES = 2, encra3DES = 3 }
    public enum SNMPObjectTypes
    {
        otInteger = 2, otOctetString = 4, otNull = 5, otObjectID = 6,
        otIPAddress = 64, otCounter32 = 65, otGauge32 = 66, otTimeTicks = 67, otOpaque = 68, otCounter64 = 70,
        sotString = 4, sotObjectIdentifier = 6, sotOpaque = 68, sotNSAP = 69, sotNoSuchObject = 0x80, sotNoSuchInstance = 0x81, sotEndOfMibView = 0x82
    }

    public partial class SNMPObject
    {
        public SNMPObject(string oid) { Oid = oid; }
        public string Oid { get; set; }
        public SNMPObjectTypes ObjectType { get; set; } = SNMPObjectTypes.otOctetString;
        public string Value { get; set; }
    }

    public class Snmpagent : IDisposable
    {
        private readonly Dictionary<string, string> config = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private UdpClient udp;
        private int requestId = new Random().Next(1, int.MaxValue);

        /// <summary>
        /// RuntimeLicense is only stored in this stub and never checked, whereas IPWorks validates
        /// the runtime licence it is given.
        /// </summary>
        public string RuntimeLicense { get; set; }
        public SnmpagentSNMPVersions SNMPVersion { get; set; } = SnmpagentSNMPVersions.snmpverV2c;
        /// <summary>
        /// LocalEngineId is never read in this stub; in IPWorks it is the engine ID the agent uses
        /// for SNMPv3.
        /// </summary>
        public string LocalEngineId { get; set; }
        public long SysUpTime { get; set; }
        public int LocalPort { get; set; }
        public List<SNMPObject> Objects { get; } = new List<SNMPObject>();

        public bool Active
        {
            get { return udp != null; }
            set
            {
                if (value && udp == null) udp = new UdpClient(LocalPort) { EnableBroadcast = true };
                else if (!value && udp != null) { udp.Close(); udp = null; }
            }
        }

        // "Name=Value" sets a setting; "Name" reads it back
        public string Config(string configurationString)
        {
            int i = configurationString.IndexOf('=');
            if (i < 0) return config.TryGetValue(configurationString.Trim(), out string v) ? v : string.Empty;
            config[configurationString.Substring(0, i).Trim()] = configurationString.Substring(i + 1);
            return string.Empty;
        }

        public void SendTrap(string sendTo, string trapOID)
        {
            if (SNMPVersion == SnmpagentSNMPVersions.snmpverV3)
                throw new NotSupportedException("SNMPv3 traps need SendSecureTrap");
            byte[] packet = EncodeTrap(trapOID);
            int port = 162;
            string setting = ConfigurationManager.AppSettings["SnmpTrapPort"] ?? Environment.GetEnvironmentVariable("SNMP_TRAP_PORT");
            if (!string.IsNullOrEmpty(setting)) port = int.Parse(setting);
            Active = true;
            udp.Send(packet, packet.Length, new IPEndPoint(ResolveHost(sendTo), port));
        }

        /// <summary>
        /// Always throws NotSupportedException in this stub and ignores every argument, whereas
        /// IPWorks sends an SNMPv3 trap with the given user, authentication and privacy settings.
        /// </summary>
        public void SendSecureTrap(string sendTo, string trapOID, string user, int authenticationProtocol, string authenticationPassword, int encryptionAlgorithm, string encryptionPassword)
        {
            throw new NotSupportedException("SNMPv3 (USM authentication and privacy) is not available in this SNMP stand-in");
        }

        public void Dispose() { Active = false; }

        internal static IPAddress ResolveHost(string host)
        {
            if (IPAddress.TryParse(host, out IPAddress ip)) return ip;
            return Dns.GetHostAddresses(host).First(a => a.AddressFamily == AddressFamily.InterNetwork);
        }

        private byte[] EncodeTrap(string trapOID)
        {
            string community = Config("TrapCommunity");
            if (string.IsNullOrEmpty(community)) community = "public";
            var varbinds = new List<byte[]>();
            byte[] pdu;
            if (SNMPVersion == SnmpagentSNMPVersions.snmpverV1)
            {
                // trapOID is "generic.specific"
                string[] parts = trapOID.Split('.');
                string enterprise = Config("TrapEnterprise");
                foreach (var o in Objects) varbinds.Add(VarBind(o.Oid, o.ObjectType, o.Value));
                pdu = Tlv(0xA4, Oid(string.IsNullOrEmpty(enterprise) ? "1.3.6.1.4.1" : enterprise),
                    Tlv(0x40, new byte[] { 127, 0, 0, 1 }),
                    Integer(long.Parse(parts[0])), Integer(parts.Length > 1 ? long.Parse(parts[1]) : 0),
                    Tlv(0x43, UnsignedBytes(SysUpTime)), Tlv(0x30, varbinds.ToArray()));
            }
            else
            {
                varbinds.Add(VarBind("1.3.6.1.2.1.1.3.0", SNMPObjectTypes.otTimeTicks, SysUpTime.ToString()));
                varbinds.Add(VarBind("1.3.6.1.6.3.1.1.4.1.0", SNMPObjectTypes.otObjectID, trapOID));
                foreach (var o in Objects) varbinds.Add(VarBind(o.Oid, o.ObjectType, o.Value));
                pdu = Tlv(0xA7, Integer(requestId++), Integer(0), Integer(0), Tlv(0x30, varbinds.ToArray()));
            }
            int version = SNMPVersion == SnmpagentSNMPVersions.snmpverV1 ? 0 : 1;
            return Tlv(0x30, Integer(version), Tlv(0x04, Encoding.UTF8.GetBytes(community)), pdu);
        }

        private static byte[] VarBind(string oid, SNMPObjectTypes type, string value)
        {
            value = value ?? string.Empty;
            byte[] v;
            switch (type)
            {
                case SNMPObjectTypes.otInteger: v = Integer(long.Parse(value)); break;
                case SNMPObjectTypes.otNull: v = Tlv(0x05); break;
                case SNMPObjectTypes.otObjectID: v = Oid(value); break;
                case SNMPObjectTypes.otIPAddress: v = Tlv(0x40, IPAddress.Parse(value).GetAddressBytes()); break;
                case SNMPObjectTypes.otCounter32:
                case SNMPObjectTypes.otGauge32:
                case SNMPObjectTypes.otTimeTicks:
                case SNMPObjectTypes.otCounter64: v = Tlv((byte)type, UnsignedBytes(long.Parse(value))); break;
                default: v = Tlv((byte)type, Encoding.UTF8.GetBytes(value)); break;
            }
            return Tlv(0x30, Oid(oid), v);
        }

        internal static byte[] Integer(long n)
        {
            var bytes = new List<byte>();
            do { bytes.Insert(0, (byte)(n & 0xFF)); n >>= 8; }
            while (!((n == 0 && (bytes[0] & 0x80) == 0) || (n == -1 && (bytes[0] & 0x80) != 0)));
            return Tlv(0x02, bytes.ToArray());
        }

        internal static byte[] UnsignedBytes(long n)
        {
            var bytes = new List<byte>();
            do { bytes.Insert(0, (byte)(n & 0xFF)); n = (long)((ulong)n >> 8); } while (n != 0);
            if ((bytes[0] & 0x80) != 0) bytes.Insert(0, 0);
            return bytes.ToArray();
        }

        internal static byte[] Oid(string oid)
        {
            uint[] arcs = oid.Trim('.').Split('.').Select(uint.Parse).ToArray();
            var body = new List<byte> { (byte)(arcs[0] * 40 + (arcs.Length > 1 ? arcs[1] : 0)) };
            for (int i = 2; i < arcs.Length; i++)
            {
                uint a = arcs[i];
                var chunk = new List<byte> { (byte)(a & 0x7F) };
                while ((a >>= 7) != 0) chunk.Insert(0, (byte)(0x80 | (a & 0x7F)));
                body.AddRange(chunk);
            }
            return Tlv(0x06, body.ToArray());
        }

        internal static byte[] Tlv(byte tag, params byte[][] contents)
        {
            var ms = new MemoryStream();
            int len = contents.Sum(c => c.Length);
            ms.WriteByte(tag);
            if (len < 0x80) ms.WriteByte((byte)len);
            else
            {
                byte[] l = UnsignedBytes(len).SkipWhile(b => b == 0).ToArray();
                ms.WriteByte((byte)(0x80 | l.Length));
                ms.Write(l, 0, l.Length);
            }
            foreach (var c in contents) ms.Write(c, 0, c.Length);
            return ms.ToArray();
        }
    }
}
