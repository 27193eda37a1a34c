/*
 * Wraps the IPWorks SNMP manager. Each query puts one OID in the inherited Objects list, sends a
 * Get or GetNext through Request, and reads the reply back from Objects and ErrorStatus.
 * SetSessionProperties has to run first, because the host, port, timeout, version and credentials
 * it sets are used by every later request. Walk repeats GetNext down one table column and keys
 * each row by its index suffix. The Query methods walk several columns and join them on that
 * shared index to build ports, VLAN names, bridge and STP maps, CDP or LLDP neighbors and address
 * segments. Every method clears and refills Objects, so each call overwrites the previous reply.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;

using nsoftware.IPWorksSNMP;

using DrareVel;
using ATMWebApiData;

namespace ATMDll
{
    // SNMP manager session of the topology manager: one device, the credential of a scan, and the standard MIB tables
    // (IF-MIB, BRIDGE-MIB, IP-MIB, LLDP-MIB, CISCO-CDP/VTP) read by GetNext walks.
    public class MySnmpMgr : Snmpmgr
    {
        /// <summary>
        /// Column OIDs are formed by appending the column number to these entry OIDs, for example
        /// IF_TABLE + ".2" for ifDescr.
        /// </summary>
        public const string IF_TABLE = "1.3.6.1.2.1.2.2.1";
        public const string IF_X_TABLE = "1.3.6.1.2.1.31.1.1.1";
        public const string IP_ADDR_TABLE = "1.3.6.1.2.1.4.20.1";
        public const string DOT1DBASEPORT_TABLE = "1.3.6.1.2.1.17.1.4.1";
        public const string DOT1DSTPPORT_TABLE = "1.3.6.1.2.1.17.2.15.1";
        public const string VTPVLANTABLE = "1.3.6.1.4.1.9.9.46.1.3.1.1";
        public const string CDPCACHETABLE = "1.3.6.1.4.1.9.9.23.1.2.1.1";
        public const string LLDPREMTABLE = "1.0.8802.1.1.2.1.4.1.1";

        /// <summary>
        /// snmpver 1 picks v1 and 3 picks v3; any other value, or a null credential, gives v2c. A
        /// null credential sets nothing more, so the community or v3 user keeps whatever the
        /// component already held. A null timeout, or one of zero or less, keeps the current
        /// Timeout.
        /// </summary>
        public void SetSessionProperties(string ip, int port, ScanCredential credential, int? timeout)
        {
            RemoteHost = ip;
            RemotePort = port;
            if (timeout.HasValue && timeout.Value > 0)
                Timeout = timeout.Value;
            switch (credential?.snmpver)
            {
                case 1: SNMPVersion = SnmpmgrSNMPVersions.snmpverV1; break;
                case 3: SNMPVersion = SnmpmgrSNMPVersions.snmpverV3; break;
                default: SNMPVersion = SnmpmgrSNMPVersions.snmpverV2c; break;
            }
            if (credential == null) return;
            // v1 and v2c only use the community string, and the v3 fields below stay untouched in
            // that case.
            if (SNMPVersion != SnmpmgrSNMPVersions.snmpverV3)
            {
                Community = credential.community;
                return;
            }
            User = credential.user;
            AuthenticationPassword = credential.authenticate_password;
            // The stored protocol and algorithm numbers are cast straight to the component's
            // enums, so they must use that numbering. When a number is absent, the component's
            // current setting stays.
            if (credential.authenticate_protocol.HasValue)
                AuthenticationProtocol = (SnmpmgrAuthenticationProtocols)credential.authenticate_protocol.Value;
            EncryptionPassword = credential.encrypt_password;
            if (credential.encrypt_algorithm.HasValue)
                EncryptionAlgorithm = (SnmpmgrEncryptionAlgorithms)credential.encrypt_algorithm.Value;
            // An empty or null context name leaves any earlier ContextName setting in place.
            if (!string.IsNullOrEmpty(credential.context_names))
                Config("ContextName=" + credential.context_names);
        }

        // one request, sent again on timeout up to retry times; false when no answer came
        private bool Request(bool bNext, int? retry)
        {
            // Attempt i is retried only while i is below retry, so retry 2 allows three sends in
            // all and a null retry allows one. Error code 201 within that limit waits 100 ms and
            // loops. Any other component error, or 201 after the last attempt, returns false.
            // Exceptions of other types are not caught here.
            for (int i = 0; ; i++)
            {
                try
                {
                    if (bNext) SendGetNextRequest(); else SendGetRequest();
                    return true;
                }
                catch (IPWorksSNMPSnmpmgrException ex) when (ex.Code == 201 && i < (retry ?? 0))
                {
                    System.Threading.Thread.Sleep(100);
                }
                catch (IPWorksSNMPSnmpmgrException)
                {
                    return false;
                }
            }
        }

        private static bool IsException(SNMPObjectTypes type)
        {
            // These three varbind types are reported in place of a value, so callers treat them
            // like a missing object rather than as data.
            return type == SNMPObjectTypes.sotNoSuchObject || type == SNMPObjectTypes.sotNoSuchInstance || type == SNMPObjectTypes.sotEndOfMibView;
        }

        public bool GetSingleValue(string oid, out string value, out SNMPObjectTypes type, out bool noSuchObject, int? retry)
        {
            value = string.Empty;
            type = SNMPObjectTypes.sotNoSuchObject;
            noSuchObject = false;
            Objects.Clear();
            Objects.Add(new SNMPObject(oid.TrimStart('.')));
            if (!Request(false, retry)) return false;
            if (ErrorStatus == 2 || (Objects.Count > 0 && IsException(Objects[0].ObjectType)))
            {
                noSuchObject = true;
                return false;
            }
            if (ErrorStatus != 0 || Objects.Count <= 0) return false;
            type = Objects[0].ObjectType;
            value = Objects[0].Value;
            return true;
        }

        // the next OID after oid; unless bLongWalk, false once the walk leaves the subtree of oid
        public bool GetNextSingleValue(string oid, bool bLongWalk, out string next_oid, out string value, out SNMPObjectTypes type, int? retry = null)
        {
            next_oid = string.Empty;
            value = string.Empty;
            type = SNMPObjectTypes.sotNoSuchObject;
            oid = oid.TrimStart('.');
            Objects.Clear();
            Objects.Add(new SNMPObject(oid));
            if (!Request(true, retry) || ErrorStatus != 0 || Objects.Count <= 0) return false;
            next_oid = Objects[0].Oid;
            // The prefix test appends a dot, so a walk of 1.3.6.1.2.1.2 does not count
            // 1.3.6.1.2.1.20.1 as inside it. next_oid is already set when this check or the
            // exception check returns false, so a caller can still see where the walk went.
            if (!bLongWalk && !next_oid.StartsWith(oid + ".")) return false;
            if (IsException(Objects[0].ObjectType)) return false;
            type = Objects[0].ObjectType;
            value = Objects[0].Value;
            return true;
        }

        // the rows of one column: index (OID suffix) → object; null when the device did not answer
        private Dictionary<string, SNMPObject> Walk(string column, int? retry)
        {
            var rows = new Dictionary<string, SNMPObject>();
            string oid = column;
            while (true)
            {
                Objects.Clear();
                Objects.Add(new SNMPObject(oid));
                // A failed send ends the walk. It returns null if nothing was read yet, otherwise
                // the rows gathered so far, so a device that stops answering midway yields a
                // partial column.
                if (!Request(true, retry))
                    return rows.Count > 0 ? rows : null;
                // An error status, a reply outside the column, or an exception type ends the walk
                // normally. This gives an empty dictionary, not null, when the first reply is
                // already outside the column.
                if (ErrorStatus != 0 || Objects.Count <= 0) break;
                SNMPObject o = Objects[0];
                if (!o.Oid.StartsWith(column + ".") || IsException(o.ObjectType)) break;
                // The key is the index after the column and its dot: column 1.3.6.1.2.1.2.2.1.2
                // with reply OID 1.3.6.1.2.1.2.2.1.2.10 gives "10". A repeated OID overwrites its
                // row.
                rows[o.Oid.Substring(column.Length + 1)] = o;
                // The next GetNext starts from the OID just returned, which moves the walk forward
                // one row.
                oid = o.Oid;
            }
            return rows;
        }

        /// <summary>
        /// Each byte becomes two uppercase hex digits joined by dashes, so bytes 0x0A, 0x1B give
        /// "0A-1B". An empty array gives an empty string.
        /// </summary>
        private static string FormatMac(byte[] bytes)
        {
            return string.Join("-", bytes.Select(b => b.ToString("X2")));
        }

        /// <summary>
        /// Returns false only when the ifDescr walk gets no answer. Every other column is optional,
        /// and a missing column leaves its field null. Ports come from the ifDescr rows, so an
        /// interface absent there is not listed.
        /// </summary>
        public bool QueryDevicePorts(DateTime poll_time_utc, out bool bQueryPortFunctioningProperly, out List<DevicePort> ports, int? retry)
        {
            bQueryPortFunctioningProperly = false;
            ports = new List<DevicePort>();
            var descr = Walk(IF_TABLE + ".2", retry);
            if (descr == null) return false;
            var types = Walk(IF_TABLE + ".3", retry) ?? new Dictionary<string, SNMPObject>();
            var speeds = Walk(IF_TABLE + ".5", retry) ?? new Dictionary<string, SNMPObject>();
            var macs = Walk(IF_TABLE + ".6", retry) ?? new Dictionary<string, SNMPObject>();
            // Unlike the other columns, status is kept as null so the flag below can tell an
            // unanswered ifOperStatus from an empty one.
            var status = Walk(IF_TABLE + ".8", retry);
            var names = Walk(IF_X_TABLE + ".1", retry) ?? new Dictionary<string, SNMPObject>();
            var aliases = Walk(IF_X_TABLE + ".18", retry) ?? new Dictionary<string, SNMPObject>();
            // The flag is true only when ifOperStatus answered with as many rows as ifDescr. It
            // compares counts, not the indexes themselves.
            bQueryPortFunctioningProperly = status != null && status.Count == descr.Count;

            foreach (var row in descr)
            {
                var port = new DevicePort
                {
                    ifindex = row.Key,
                    ifdesc = row.Value.Value,
                    ifname = names.TryGetValue(row.Key, out SNMPObject name) ? name.Value : null,
                    ifalias = aliases.TryGetValue(row.Key, out SNMPObject alias) ? alias.Value : null,
                    type = types.TryGetValue(row.Key, out SNMPObject type) ? type.Value : null,
                    mac_address = macs.TryGetValue(row.Key, out SNMPObject mac) ? FormatMac(mac.ValueB) : null,
                    last_poll_time_utc = poll_time_utc,
                    status = (int)DevicePortStatus.UNDETERMINED
                };
                // ifSpeed is in bits per second and is stored in whole megabits: 100000000 gives
                // 100, and 1500000 gives 1 after integer division. A value that does not parse as
                // a long leaves line_speed unset.
                if (speeds.TryGetValue(row.Key, out SNMPObject speed) && long.TryParse(speed.Value, out long bps))
                    port.line_speed = (int)(bps / 1000000);
                // Any ifOperStatus value other than the three below keeps UNDETERMINED, as does a
                // port with no status row.
                if (status != null && status.TryGetValue(row.Key, out SNMPObject oper))
                {
                    // ifOperStatus: up(1), down(2), testing(3)
                    switch (oper.Value)
                    {
                        case "1": port.status = (int)DevicePortStatus.PORT_UP; break;
                        case "2": port.status = (int)DevicePortStatus.PORT_DOWN; break;
                        case "3": port.status = (int)DevicePortStatus.PORT_TESTING; break;
                    }
                }
                ports.Add(port);
            }
            return true;
        }

        // Cisco VTP: VLAN number → VLAN name
        public bool QueryVLAN(out Dictionary<string, string> vlan_name, int? retry)
        {
            vlan_name = new Dictionary<string, string>();
            var rows = Walk(VTPVLANTABLE + ".4", retry);
            if (rows == null) return false;
            foreach (var row in rows)
                vlan_name[row.Key.Substring(row.Key.LastIndexOf('.') + 1)] = row.Value.Value;
            return true;
        }

        // BRIDGE-MIB dot1dBasePortIfIndex: ifIndex → bridge port number
        public bool QueryDeviceBridgePorts(out Dictionary<string, string> ifindex_port, int? retry)
        {
            ifindex_port = new Dictionary<string, string>();
            var rows = Walk(DOT1DBASEPORT_TABLE + ".2", retry);
            if (rows == null) return false;
            // The row index is the bridge port and the value is the ifIndex, so the map is
            // inverted: row "3" with value "10003" gives ifindex_port["10003"] = "3". If two ports
            // name the same ifIndex, the last one is kept.
            foreach (var row in rows)
                ifindex_port[row.Value.Value] = row.Key;
            return true;
        }

        // dot1dStpPortState and dot1dStpPortEnable (disabled = 2) keyed by ifIndex
        public bool QueryDeviceBridgePortStpStates(out Dictionary<string, string> ifindex_state, out Dictionary<string, bool?> ifindex_disabled, int? retry)
        {
            ifindex_state = new Dictionary<string, string>();
            ifindex_disabled = new Dictionary<string, bool?>();
            var ports = Walk(DOT1DBASEPORT_TABLE + ".2", retry);
            var states = Walk(DOT1DSTPPORT_TABLE + ".3", retry);
            // The STP columns are indexed by bridge port, so they are joined through
            // dot1dBasePortIfIndex to key the results by ifIndex. Both of these walks must answer,
            // while the enable column is optional.
            if (ports == null || states == null) return false;
            var enables = Walk(DOT1DSTPPORT_TABLE + ".4", retry) ?? new Dictionary<string, SNMPObject>();
            foreach (var port in ports)
            {
                string ifindex = port.Value.Value;
                if (states.TryGetValue(port.Key, out SNMPObject state))
                    ifindex_state[ifindex] = state.Value;
                // A port with no enable row gets no entry in ifindex_disabled, rather than false.
                if (enables.TryGetValue(port.Key, out SNMPObject enable))
                    ifindex_disabled[ifindex] = enable.Value == "2";
            }
            return true;
        }

        // CISCO-CDP-MIB cdpCacheTable; false when the device knows no CDP neighbor
        public bool QueryCDPRemoteSystem(out List<FoundNeighbor> neighbors, int? retry)
        {
            neighbors = new List<FoundNeighbor>();
            var ids = Walk(CDPCACHETABLE + ".6", retry);
            if (ids == null || ids.Count == 0) return false;
            var addresses = Walk(CDPCACHETABLE + ".4", retry) ?? new Dictionary<string, SNMPObject>();
            var ports = Walk(CDPCACHETABLE + ".7", retry) ?? new Dictionary<string, SNMPObject>();
            foreach (var row in ids)
            {
                // Only a four-byte address value becomes dotted IPv4 text; any other length leaves
                // ip_address null. Address and port rows are matched on the same index as the
                // device id.
                neighbors.Add(new FoundNeighbor
                {
                    sysname = row.Value.Value,
                    ip_address = addresses.TryGetValue(row.Key, out SNMPObject address) && address.ValueB.Length == 4 ? new IPAddress(address.ValueB).ToString() : null,
                    port_name = ports.TryGetValue(row.Key, out SNMPObject port) ? port.Value : null
                });
            }
            return true;
        }

        // LLDP-MIB lldpRemTable: chassis id (a MAC address when 6 bytes), port id, system name
        public bool QueryLLPDRemoteSystem(out List<FoundNeighbor> neighbors, int? retry)
        {
            neighbors = new List<FoundNeighbor>();
            var names = Walk(LLDPREMTABLE + ".9", retry);
            // Unlike the CDP query, an answered but empty system-name column still returns true
            // with no neighbors.
            if (names == null) return false;
            var chassis = Walk(LLDPREMTABLE + ".5", retry) ?? new Dictionary<string, SNMPObject>();
            var ports = Walk(LLDPREMTABLE + ".7", retry) ?? new Dictionary<string, SNMPObject>();
            foreach (var row in names)
            {
                // Neighbors come from the system-name rows, so a remote entry without a name is
                // not listed. Chassis ids of any length other than 6 leave mac_address null.
                neighbors.Add(new FoundNeighbor
                {
                    sysname = row.Value.Value,
                    mac_address = chassis.TryGetValue(row.Key, out SNMPObject id) && id.ValueB.Length == 6 ? FormatMac(id.ValueB) : null,
                    port_name = ports.TryGetValue(row.Key, out SNMPObject port) ? port.Value : null
                });
            }
            return true;
        }

        // IP-MIB ipAdEntNetMask: one segment per address of the device (loopback left out)
        public bool QueryDeviceInterfacesHelper(ref List<ScanNetworkSegment> result, int? retry)
        {
            var masks = Walk(IP_ADDR_TABLE + ".3", retry);
            if (masks == null) return false;
            foreach (var row in masks)
            {
                // ipAddrTable is indexed by the address itself, so the row key parses as the
                // address and the value as its mask. Rows that fail to parse, and loopback
                // addresses, are skipped. result is appended to, not replaced, so it must be
                // non-null.
                if (!IPAddress.TryParse(row.Key, out IPAddress address) || !IPAddress.TryParse(row.Value.Value, out IPAddress mask) || IPAddress.IsLoopback(address))
                    continue;
                SnmpMgrExtension.GetIPRange(address, mask, out IPAddress start, out IPAddress end);
                result.Add(new ScanNetworkSegment { start_ip_address = start.ToString(), end_ip_address = end.ToString(), network_mask = mask.ToString() });
            }
            return true;
        }
    }
}
