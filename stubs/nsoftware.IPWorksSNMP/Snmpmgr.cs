// Stand-in for the nsoftware IPWorks SNMP manager (library not served here): only the members that 018_AldeZo
// (test connect), 196_DalbeVel (network discovery) and 197_OmegaSnmpHelper call. SendGetRequest/SendGetNextRequest
// encode an SNMPv1 or v2c GetRequest/GetNextRequest (BER, RFC 1157 / RFC 3416) for the OIDs in Objects, send it by UDP
// to RemoteHost:RemotePort, and put the agent's answer (OIDs, types, values, ErrorStatus) back into Objects.
// SNMPv3 (user-based security) is not implemented here: Discover and requests in v3 throw.
// RuntimeLicense is kept as given: this stand-in has no licence of its own to check.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace nsoftware.IPWorksSNMP
{
    public enum SnmpmgrSNMPVersions { snmpverV1 = 1, snmpverV2c = 2, snmpverV3 = 3 }

    public partial class SNMPObject
    {
        public SNMPObject(string oid, string value, SNMPObjectTypes objectType) { Oid = oid; Value = value; ObjectType = objectType; }
        // the value's raw bytes as the agent sent them (set on objects of a response)
        public byte[] ValueB { get; set; } = new byte[0];
    }

    public class IPWorksSNMPSnmpmgrException : Exception
    {
        public IPWorksSNMPSnmpmgrException(int code, string message) : base(message) { Code = code; }
        public int Code { get; }
    }

    public class Snmpmgr : IDisposable
    {
        private readonly Dictionary<string, string> config = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private static int requestId = Environment.TickCount & 0x7FFFFFFF;

        /// <summary>
        /// RuntimeLicense is only stored in this stub and never checked, whereas IPWorks validates
        /// the runtime licence it is given.
        /// </summary>
        public string RuntimeLicense { get; set; }
        public SnmpmgrSNMPVersions SNMPVersion { get; set; } = SnmpmgrSNMPVersions.snmpverV2c;
        public string RemoteHost { get; set; }
        public int RemotePort { get; set; } = 161;
        public int Timeout { get; set; } = 60;
        public string Community { get; set; } = "public";
        /// <summary>
        /// User, AuthenticationPassword, AuthenticationProtocol, EncryptionPassword and
        /// EncryptionAlgorithm are never read in this stub, because requests in v3 throw first;
        /// IPWorks uses them for SNMPv3 user-based security.
        /// </summary>
        public string User { get; set; }
        public string AuthenticationPassword { get; set; }
        public SnmpmgrAuthenticationProtocols AuthenticationProtocol { get; set; } = SnmpmgrAuthenticationProtocols.authpHMACMD596;
        public string EncryptionPassword { get; set; }
        public SnmpmgrEncryptionAlgorithms EncryptionAlgorithm { get; set; } = SnmpmgrEncryptionAlgorithms.encraDES;
        public List<SNMPObject> Objects { get; } = new List<SNMPObject>();
        public int ErrorStatus { get; private set; }
        public int ErrorIndex { get; private set; }

        // "Name=Value" sets a setting, "Name" reads it
        public string Config(string configurationString)
        {
            int eq = configurationString.IndexOf('=');
            if (eq < 0) return config.TryGetValue(configurationString.Trim(), out string v) ? v : string.Empty;
            config[configurationString.Substring(0, eq).Trim()] = configurationString.Substring(eq + 1);
            return string.Empty;
        }

        /// <summary>
        /// In this stub this does nothing for v1 and v2c and throws for v3, whereas IPWorks runs
        /// SNMPv3 engine discovery against RemoteHost.
        /// </summary>
        public void Discover()
        {
            if (SNMPVersion == SnmpmgrSNMPVersions.snmpverV3)
                throw new IPWorksSNMPSnmpmgrException(301, "SNMPv3 engine discovery is not available in this stand-in");
        }

        public void SendGetRequest() { Send(0xA0); }
        public void SendGetNextRequest() { Send(0xA1); }

        private void Send(byte pduType)
        {
            if (SNMPVersion == SnmpmgrSNMPVersions.snmpverV3)
                throw new IPWorksSNMPSnmpmgrException(301, "SNMPv3 is not available in this stand-in");
            int id = System.Threading.Interlocked.Increment(ref requestId) & 0x7FFFFFFF;
            var varbinds = Objects.Select(o => Snmpagent.Tlv(0x30, Snmpagent.Oid(o.Oid), Snmpagent.Tlv(0x05))).ToArray();
            byte[] pdu = Snmpagent.Tlv(pduType, Snmpagent.Integer(id), Snmpagent.Integer(0), Snmpagent.Integer(0), Snmpagent.Tlv(0x30, varbinds));
            byte[] message = Snmpagent.Tlv(0x30, Snmpagent.Integer(SNMPVersion == SnmpmgrSNMPVersions.snmpverV1 ? 0 : 1),
                Snmpagent.Tlv(0x04, Encoding.UTF8.GetBytes(Community ?? string.Empty)), pdu);

            var remote = new IPEndPoint(Snmpagent.ResolveHost(RemoteHost), RemotePort);
            using (var udp = new UdpClient(remote.AddressFamily))
            {
                // A Timeout of 0 or less becomes a blocking one-second wait in this stub, whereas
                // IPWorks treats a Timeout of 0 as asynchronous operation.
                udp.Client.ReceiveTimeout = Math.Max(1, Timeout) * 1000;
                udp.Send(message, message.Length, remote);
                while (true)
                {
                    byte[] answer;
                    try
                    {
                        IPEndPoint from = null;
                        answer = udp.Receive(ref from);
                    }
                    catch (SocketException ex) when (ex.SocketErrorCode == SocketError.TimedOut)
                    {
                        throw new IPWorksSNMPSnmpmgrException(201, "Timeout while waiting for response");
                    }
                    if (ReadResponse(answer, id))
                        return;
                }
            }
        }

        // fills Objects from a GetResponse with the given request id; false when the datagram is another one
        private bool ReadResponse(byte[] data, int id)
        {
            int pos = 0;
            var message = Read(data, ref pos);
            int p = message.Start;
            Read(data, ref p);                    // version
            Read(data, ref p);                    // community
            var pdu = Read(data, ref p);
            if (pdu.Tag != 0xA2) return false;
            int q = pdu.Start;
            if (ReadInteger(data, Read(data, ref q)) != id) return false;
            ErrorStatus = (int)ReadInteger(data, Read(data, ref q));
            ErrorIndex = (int)ReadInteger(data, Read(data, ref q));
            var list = Read(data, ref q);
            Objects.Clear();
            int r = list.Start;
            while (r < list.End)
            {
                var vb = Read(data, ref r);
                int s = vb.Start;
                var oid = Read(data, ref s);
                var value = Read(data, ref s);
                Objects.Add(new SNMPObject(ReadOid(data, oid), ReadValue(data, value), (SNMPObjectTypes)value.Tag)
                    { ValueB = data.Skip(value.Start).Take(value.End - value.Start).ToArray() });
            }
            return true;
        }

        private struct Element { public byte Tag; public int Start; public int End; }

        private static Element Read(byte[] data, ref int pos)
        {
            byte tag = data[pos++];
            int len = data[pos++];
            if ((len & 0x80) != 0)
            {
                int n = len & 0x7F;
                len = 0;
                for (int i = 0; i < n; i++) len = (len << 8) | data[pos++];
            }
            var e = new Element { Tag = tag, Start = pos, End = pos + len };
            pos += len;
            return e;
        }

        private static long ReadInteger(byte[] data, Element e)
        {
            long v = e.End > e.Start && (data[e.Start] & 0x80) != 0 ? -1 : 0;
            for (int i = e.Start; i < e.End; i++) v = (v << 8) | data[i];
            return v;
        }

        private static ulong ReadUnsigned(byte[] data, Element e)
        {
            ulong v = 0;
            for (int i = e.Start; i < e.End; i++) v = (v << 8) | data[i];
            return v;
        }

        private static string ReadOid(byte[] data, Element e)
        {
            if (e.End <= e.Start) return string.Empty;
            var arcs = new List<ulong> { (ulong)(data[e.Start] / 40), (ulong)(data[e.Start] % 40) };
            ulong a = 0;
            for (int i = e.Start + 1; i < e.End; i++)
            {
                a = (a << 7) | (ulong)(data[i] & 0x7F);
                if ((data[i] & 0x80) == 0) { arcs.Add(a); a = 0; }
            }
            return string.Join(".", arcs);
        }

        private static string ReadValue(byte[] data, Element e)
        {
            switch (e.Tag)
            {
                case 0x02: return ReadInteger(data, e).ToString();
                case 0x06: return ReadOid(data, e);
                case 0x40: return new IPAddress(data.Skip(e.Start).Take(e.End - e.Start).ToArray()).ToString();
                case 0x41: case 0x42: case 0x43: case 0x46: return ReadUnsigned(data, e).ToString();
                case 0x05: case 0x80: case 0x81: case 0x82: return string.Empty;
                default: return Encoding.UTF8.GetString(data, e.Start, e.End - e.Start);
            }
        }

        public void Dispose() { }
    }
}
