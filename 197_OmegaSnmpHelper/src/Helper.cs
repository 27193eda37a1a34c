/*
 * Runs SNMP and ICMP reachability checks against network devices and discovers local network
 * segments. TestSnmp calls TestSnmpPorts, which opens a MySnmpMgr session using credentials built
 * by GetSnmpCredential and reads the system object ID. It can then gather VLANs, port status,
 * bridge port numbers, spanning-tree states and CDP or LLDP neighbors into the caller's ref lists.
 * BrowseOids walks OIDs with get-next, and GetLinkDevice resolves one end of a link to an address
 * and SNMP credential. PingBlastInfo holds counters that concurrent HandleOnePing calls update
 * under a lock on the shared instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

using log4net;
using System.Reflection;

using nsoftware.IPWorks;
using nsoftware.IPWorksSNMP;

using DrareVel;
using TellaVo;
using NorviRa;

using ATMDll;
using ATMCommon;
using ATMWebApiData;

namespace OmegaSnmpHelper
{
    public static class Helper
    {
        /// <summary>
        /// Logger shared by all static helpers; failures in the interface queries are written here
        /// instead of being returned to the caller.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #region Common Helper
        /// <summary>
        /// Appends a reason to a comment in place. A short single-line reason goes in parentheses,
        /// so "Down" with "timeout" becomes "Down (timeout)". A reason with a newline, or 100 or
        /// more characters, goes on a new line. A null or empty reason leaves the comment
        /// unchanged.
        /// </summary>
        public static void ExpandComment(ref String comment, string reason)
        {
            if ((!string.IsNullOrEmpty(reason)) && (reason.IndexOf('\n') < 0) && (reason.Length < 100))
            {
                comment = comment + " (" + reason + ")";
            }
            else if ((!string.IsNullOrEmpty(reason)))
            {
                comment = comment + Environment.NewLine;
                comment = comment + reason;
            }
        }

        /// <summary>
        /// Pings once with a timeout given in seconds. It returns the reply status, or null if Send
        /// threw, because the exception is swallowed and reply stays null. rtt stays 0 unless the
        /// status is Success.
        /// </summary>
        public static IPStatus? TestPing(string ip, int timeout, out long rtt)
        {
            rtt = 0;
            PingReply reply = null;
            try
            {
                using (System.Net.NetworkInformation.Ping pingSender = new System.Net.NetworkInformation.Ping())
                {
                    // The timeout is given in seconds, but Ping.Send expects milliseconds, so 5
                    // becomes 5000.
                    reply = pingSender.Send(ip, timeout * 1000);
                }

                if ((reply != null) && (reply.Status == IPStatus.Success))
                {
                    rtt = reply.RoundtripTime;
                }
            }
            catch { }

            return reply?.Status;
        }

        /// <summary>
        /// Maps a stored SNMP credential onto the ScanCredential shape that MySnmpMgr sessions
        /// take. The version is copied as is, and it decides which fields are filled.
        /// </summary>
        public static ScanCredential GetSnmpCredential(this OmegaCredentialSnmp snmp, String DefaultContextName)
        {
            ScanCredential param = new ScanCredential()
            {
                snmpver = snmp.version
            };
            switch (snmp.version)
            {
                case 1:
                case 2:
                // Versions 1 and 2, and any value other than 3, are treated as community-based, so
                // only the community string is copied.
                default:
                    param.community = snmp.Community;
                    break;
                case 3:
                    {
                        param.user = snmp.SnmpUser;
                        param.authenticate_password = snmp.SnmpAuthPassword;
                        param.authenticate_protocol = snmp.AuthenticationProtocol;
                        param.encrypt_password = snmp.SnmpEncryptPassword;
                        param.encrypt_algorithm = snmp.EncryptionAlgorithm;
                        // The context name comes from the entity's SNMP properties, not from the
                        // credential, and is null when the caller passed no properties.
                        param.context_names = DefaultContextName;
                        break;
                    }
            }

            return param;
        }

        /// <summary>
        /// Connects with SNMP and, when the ref lists are non-null, fills them. It returns false
        /// only if the sysObjectID read fails, the port status query fails, or an exception occurs.
        /// A failed bridge-port or neighbor query only sets err or leaves a list empty, and the
        /// method still returns true. bTimeout is true only when the first read failed without a
        /// noSuchObject answer.
        /// </summary>
        public static bool TestSnmpPorts(String ip, OmegaCMDBXEntityPropSnmp snmp, OmegaCredentialSnmp cred, int timeout, int? retry, ref List<DevicePort> ports, ref List<FoundNeighbor> neighbors, string engine, ref OmegaOneMachineResWO result, out bool bTimeout, out string err, out long rtt)
        {
            rtt = 0;
            bTimeout = false;
            err = string.Empty;
            try
            {
                ScanCredential param = cred.GetSnmpCredential(snmp?.DefaultContextName);

                bool bRetVal;

                using (MySnmpMgr snmpmgr = new MySnmpMgr())
                {
                    // A credential port of zero, negative or null falls back to the standard SNMP
                    // port 161.
                    snmpmgr.SetSessionProperties(ip, cred.Port > 0 ? cred.Port.Value : 161, param, timeout);

                    String sysoid = String.Empty;
                    SNMPObjectTypes sysoid_type;
                    Boolean noSuchObject;

                    // The start time is taken just before the single get, so rtt measures only
                    // that one request, retries included.
                    DateTime timestamp_start = DateTime.UtcNow;
                    bRetVal = snmpmgr.GetSingleValue("1.3.6.1.2.1.1.2.0", out sysoid, out sysoid_type, out noSuchObject, retry);

                    if (bRetVal)
                    {
                        rtt = (long)DateTime.UtcNow.Subtract(timestamp_start).TotalMilliseconds;
                        result.LogTrace(engine, OmegaErrLevel.INFORMATIONAL, "Successfully connected and queried sysObjectId: " + sysoid);
                    }
                    else if (noSuchObject)
                    {
                        bTimeout = false;
                        err = string.Format("OID '{0}' either does not exist or access denied", "1.3.6.1.2.1.1.2.0");
                        result.LogTrace(engine, OmegaErrLevel.INFORMATIONAL, err);
                    }
                    else
                    {
                        bTimeout = true;
                        err = "Timeout";
                        result.LogTrace(engine, OmegaErrLevel.INFORMATIONAL, "Failed to connect with SNMP protocol");
                    }

                    // Every later query depends on a working session and a known sysoid, so
                    // nothing else is attempted after a failed first read.
                    if (!bRetVal) return false;

                    if (ports != null)
                    {
                        Dictionary<String, String> stp_vlan_vlanname = new Dictionary<string, string>();
                        List<String> vlans = new List<string>();
                        // The log messages name this sysObjectID prefix as a CISCO device. Only
                        // such devices are asked for their VLAN table, and they are tried first
                        // for CDP neighbors.
                        if (sysoid.StartsWith("1.3.6.1.4.1.9."))
                        {
                            bRetVal = snmpmgr.QueryVLAN(out stp_vlan_vlanname, retry);
                            if (!bRetVal)
                            {
                                result.LogTrace(engine, OmegaErrLevel.INFORMATIONAL, String.Format("Not supported vtpVLanTable for CISCO device '{0}'", ip));
                            }
                            else
                            {
                                vlans = stp_vlan_vlanname.Keys.ToList();
                                if (vlans.Count <= 0)
                                {
                                    result.LogTrace(engine, OmegaErrLevel.INFORMATIONAL, String.Format("No data in vtpVLanTable for CISCO device '{0}'", ip));
                                }
                                else
                                {
                                    result.LogTrace(engine, OmegaErrLevel.INFORMATIONAL, String.Format("Found VLANs ({0}): {1}", ip, String.Join(",", vlans)));
                                }
                            }
                        }

                        DateTime query_ports_time_start = DateTime.UtcNow;
                        // ports is replaced here by a new list from the manager. Any list the
                        // caller passed in only signals that port data is wanted.
                        bRetVal = snmpmgr.QueryDevicePorts(query_ports_time_start, out bool bQueryPortFunctioningProperly, out ports, retry);
                        if (!bRetVal)
                        {
                            err = "Failed to query port status";
                            return false;
                        }
                        else
                        {
                            result.LogTrace(engine, OmegaErrLevel.INFORMATIONAL, String.Format("Successfully queried port status"));
                        }

                        Dictionary<String, String> stp_portNumber_port = new Dictionary<string, string>();
                        Dictionary<String, String> stp_state_portNumber = new Dictionary<string, string>();
                        Dictionary<String, bool?> interface_ifindex_disabled = new Dictionary<string, bool?>();

                        // Per-VLAN queries are made only when more than one VLAN exists and the
                        // session is not SNMPv3, because they work by changing the community
                        // string.
                        if (vlans.Count > 1 && snmpmgr.SNMPVersion != SnmpmgrSNMPVersions.snmpverV3)
                        {
                            String community = snmpmgr.Community;

                            bool bOnceSuccessful = false;

                            foreach (String vlan in vlans)
                            {
                                // Each VLAN is queried by appending "@" and the VLAN id to the
                                // base community, so "public" becomes "public@10" for VLAN 10.
                                snmpmgr.Community = community + "@" + vlan;

                                Dictionary<String, String> vlan_state_portNumber;
                                Dictionary<String, bool?> vlan_ifindex_disabled;
                                Dictionary<String, String> vlan_portNumber_port;
                                snmpmgr.QueryDeviceBridgePortStpStates(out vlan_state_portNumber, out vlan_ifindex_disabled, retry);
                                // Results from all VLANs are merged into one set of maps keyed by
                                // interface index. A later VLAN overwrites an earlier one for the
                                // same key.
                                MergeInto(stp_state_portNumber, vlan_state_portNumber);
                                MergeInto(interface_ifindex_disabled, vlan_ifindex_disabled);

                                bRetVal = snmpmgr.QueryDeviceBridgePorts(out vlan_portNumber_port, retry);
                                if (bRetVal)
                                {
                                    MergeInto(stp_portNumber_port, vlan_portNumber_port);
                                    result.LogTrace(engine, OmegaErrLevel.INFORMATIONAL, "Successfully queried port numbers for VLAN: " + vlan);
                                    bOnceSuccessful = true;
                                }
                                else
                                {
                                    result.LogTrace(engine, OmegaErrLevel.INFORMATIONAL, "Failed to query port numbers for VLAN: " + vlan);
                                }
                            }

                            // The base community is restored before any later query, such as the
                            // fallback and neighbor queries that follow, reuses the session.
                            snmpmgr.Community = community;
                            bRetVal = bOnceSuccessful;

                            // If no VLAN answered, the merged maps are discarded, because the out
                            // parameters replace them, and a single query with the plain community
                            // is made instead.
                            if (!bOnceSuccessful)
                            {
                                snmpmgr.QueryDeviceBridgePortStpStates(out stp_state_portNumber, out interface_ifindex_disabled, retry);

                                bRetVal = snmpmgr.QueryDeviceBridgePorts(out stp_portNumber_port, retry);
                            }
                        }
                        else
                        {
                            snmpmgr.QueryDeviceBridgePortStpStates(out stp_state_portNumber, out interface_ifindex_disabled, retry);

                            bRetVal = snmpmgr.QueryDeviceBridgePorts(out stp_portNumber_port, retry);
                        }

                        // At this point bRetVal reflects only the bridge-port query. Failure or
                        // empty data is recorded in err but does not stop the method from
                        // returning true.
                        if (!bRetVal)
                        {
                            result.LogTrace(engine, OmegaErrLevel.INFORMATIONAL, "Failed to query port numbers");

                            err = String.Format("Not supported dot1dBasePortTable for SNMP device '{0}'", ip);
                        }
                        else if (stp_portNumber_port.Count <= 0)
                        {
                            err = String.Format("No data in dot1dBasePortTable for SNMP device '{0}'", ip);
                        }
                        else
                        {
                            result.LogTrace(engine, OmegaErrLevel.INFORMATIONAL, "Successfully queried port numbers");

                            // Each port is reset to unknown spanning-tree state and disabled flag
                            // before lookup, so a port missing from the maps never keeps stale
                            // values.
                            foreach (DevicePort port in ports)
                            {
                                port.stp_state = null;
                                port.disabled = null;

                                try
                                {
                                    // This indexer throws when the port's ifindex is not in the
                                    // bridge-port map. The catch below then skips the rest for
                                    // that port, leaving port.port unchanged and both state fields
                                    // null.
                                    port.port = stp_portNumber_port[port.ifindex];
                                    int stp_state;
                                    // A state is stored only when it parses as an integer.
                                    // Non-numeric values leave stp_state null.
                                    if (stp_state_portNumber.ContainsKey(port.ifindex) && int.TryParse(stp_state_portNumber[port.ifindex], out stp_state))
                                    {
                                        port.stp_state = stp_state;
                                    }

                                    if (interface_ifindex_disabled.ContainsKey(port.ifindex))
                                    {
                                        port.disabled = interface_ifindex_disabled[port.ifindex];
                                    }
                                }
                                catch { }
                            }
                        }

                        // Neighbor discovery tries CDP on devices with the CISCO prefix and falls
                        // back to LLDP if CDP fails or was not tried. The outcome does not change
                        // the return value.
                        if (neighbors != null)
                        {
                            if (sysoid.StartsWith("1.3.6.1.4.1.9."))
                            {
                                bRetVal = snmpmgr.QueryCDPRemoteSystem(out neighbors, retry);
                            }
                            else
                            {
                                bRetVal = false;
                            }

                            if (!bRetVal)
                            {
                                bRetVal = snmpmgr.QueryLLPDRemoteSystem(out neighbors, retry);
                            }
                        }

                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                // Any exception is reported as a non-timeout failure, with err set to the
                // exception text.
                err = ex.ExceptionSimpleToString();
                bTimeout = false;
                return false;
            }
        }

        /// <summary>
        /// Copies every source entry into the target, overwriting values for keys that already
        /// exist. A null source, which a failed per-VLAN query may leave, is ignored.
        /// </summary>
        private static void MergeInto<T>(Dictionary<String, T> target, Dictionary<String, T> source)
        {
            if (source == null) return;
            foreach (KeyValuePair<String, T> kv in source)
            {
                target[kv.Key] = kv.Value;
            }
        }

        /// <summary>
        /// Runs TestSnmpPorts and, when a port name is given, also checks that the named switch
        /// port exists. The port list is allocated only for a non-empty name, so port and VLAN
        /// queries are skipped otherwise, and a null or empty port makes the result depend only on
        /// the SNMP test.
        /// </summary>
        public static bool TestSnmp(String ip, String port, OmegaCMDBXEntityPropSnmp snmp, OmegaCredentialSnmp cred, int timeout, int? retry, ref List<FoundNeighbor> neighbors, string engine, ref OmegaOneMachineResWO result, out bool bTimeout, out string err, out long rtt)
        {
            rtt = 0;
            bTimeout = false;
            err = string.Empty;
            try
            {
                bool bRetVal;

                List<DevicePort> ports = null;
                if (!string.IsNullOrEmpty(port))
                {
                    ports = new List<DevicePort>();
                }

                bRetVal = TestSnmpPorts(ip, snmp, cred, timeout, retry, ref ports, ref neighbors, engine, ref result, out bTimeout, out err, out rtt);

                if (!bRetVal)
                {
                    return false;
                }

                if (!string.IsNullOrEmpty(port))
                {
                    bool bFound = false;

                    foreach (DevicePort dev in ports)
                    {
                        // A port matches, ignoring case, either on the name built by GetPortName
                        // from its index, name and bridge port number, or on its interface alias.
                        // The first match ends the search.
                        if (string.Compare(port, ATMCommon.Constants.GetPortName(dev.ifindex, dev.ifname, dev.port), true) == 0 ||
                            string.Compare(port, dev.ifalias, true) == 0)
                        {
                            bFound = true;

                            if (dev.status == 1)
                            {
                                bRetVal = false;
                                bTimeout = false;
                                err = String.Format("Port '{0}' of managed switch {1} is down", port, ip);
                            }
                            else
                            {
                                bRetVal = true;
                            }

                            break;
                        }
                    }

                    // A missing port is a failure even though SNMP answered, and it is reported as
                    // a non-timeout error.
                    if (!bFound)
                    {
                        bRetVal = false;
                        bTimeout = false;
                        err = String.Format("Port '{0}' of managed switch {1} is not found", port, ip);
                    }
                }

                return bRetVal;
            }
            catch (Exception ex)
            {
                err = ex.ExceptionSimpleToString();
                bTimeout = false;
                return false;
            }
        }

        /// <summary>
        /// Walks the OID tree with repeated get-next requests, starting after the given OID, for at
        /// most limit entries. Each step starts from the OID returned by the step before. The walk
        /// stops early at the first failed request, and a limit of zero or less gives an empty
        /// list. Exceptions are not caught here and reach the caller.
        /// </summary>
        public static List<OidBrowseInfo> BrowseOids(String ip, OmegaCMDBXEntityPropSnmp snmp, OmegaCredentialSnmp cred, int timeout, string oid, int limit = 100)
        {
            ScanCredential param = cred.GetSnmpCredential(snmp?.DefaultContextName);

            using (MySnmpMgr snmpmgr = new MySnmpMgr())
            {
                List<OidBrowseInfo> retVal = new List<OidBrowseInfo>();
                snmpmgr.SetSessionProperties(ip, cred.Port > 0 ? cred.Port.Value : 161, param, timeout);

                for (int i = 0; i < limit; i++)
                {
                    String retrieved_oid;
                    String value;
                    SNMPObjectTypes value_type;

                    if (!snmpmgr.GetNextSingleValue(oid, true, out retrieved_oid, out value, out value_type))
                        break;

                    retVal.Add(new OidBrowseInfo() { Oid = retrieved_oid, Value = value, type = value_type });

                    oid = retrieved_oid;
                }

                return retVal;
            }
        }

        /// <summary>
        /// Resolves one end of a link: bLeft picks device_1, otherwise device_2. When that device
        /// is a known reference node, its IP address is returned. Otherwise the raw device string
        /// is returned unchanged. The out credential is null when bUseSnmp is false.
        /// </summary>
        public static String GetLinkDevice(OmegaCMDBXEntity node, Dictionary<string, OmegaCMDBXEntity> reference_nodes, bool bLeft, out OmegaCredentialSnmp snmp, bool bUseSnmp = true)
        {
            String destination_device = bLeft ? node.link.device_1 : node.link.device_2;

            OmegaCMDBXEntity destination_node;
            try
            {
                // Keys are looked up upper-cased, so reference_nodes must be keyed in upper case.
                // A missing key, a null device name or a null map all end with destination_node
                // set to null.
                destination_node = reference_nodes?[destination_device.ToUpper()];
            }
            catch { destination_node = null; }

            if (destination_node == null)
            {
                // For an unresolved device, the link node's own SNMP credential is used.
                snmp = bUseSnmp ? node.GetCredential("snmp")?.snmp : null;
                return destination_device;
            }

            if (!bUseSnmp)
                snmp = null;
            else
                snmp = destination_node.GetCredential("snmp")?.snmp ?? node.GetCredential("snmp")?.snmp;

            return destination_node.GetIPAddress();
        }

        public static bool QueryLocalHostDeviceInterfaces(ref List<ScanNetworkSegment> result)
        {
            IPAddress address_start, address_end;
            try
            {
                foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if ((adapter.OperationalStatus == OperationalStatus.Up) && (adapter.Supports(NetworkInterfaceComponent.IPv4)))
                    {
                        foreach (UnicastIPAddressInformation ipAddrInfo in adapter.GetIPProperties().UnicastAddresses)
                        {
                            if (ipAddrInfo.Address.AddressFamily == AddressFamily.InterNetwork && ipAddrInfo.Address.ToString() != "127.0.0.1")
                            {
                                ATMDll.SnmpMgrExtension.GetIPRange(ipAddrInfo.Address, ipAddrInfo.IPv4Mask, out address_start, out address_end);
                                ScanNetworkSegment segment = new ScanNetworkSegment()
                                {
                                    start_ip_address = address_start.ToString(),
                                    end_ip_address = address_end.ToString(),
                                    network_mask = ipAddrInfo.IPv4Mask.ToString()
                                };
                                result.Add(segment);
                                // Only the first qualifying address of an adapter is used, so
                                // extra IPv4 addresses on the same adapter add no segments.
                                break;
                            }
                        }
                    }
                }

                return true;
            }
            catch (MyUserException e)
            {
                log.Error(e.Message);
            }
            catch (Exception e)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, e.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", e.StackTrace);
            }

            return false;
        }
        
        /// <summary>
        /// Opens a session to the device and delegates the interface walk to
        /// QueryDeviceInterfacesHelper. The port is always the global SNMP port, not one from the
        /// credential. Any exception is logged and gives false.
        /// </summary>
        public static bool QueryDeviceInterfaces(string ipaddress, ScanCredential credential, int? timeout, int? retry, ref List<ScanNetworkSegment> result)
        {
            try
            {
                using (MySnmpMgr snmpmgr = new MySnmpMgr())
                {
                    snmpmgr.SetSessionProperties(ipaddress, GlobalVariables.g_iSnmpPort, credential, timeout);

                    return snmpmgr.QueryDeviceInterfacesHelper(ref result, retry);
                }
            }
            catch (MyUserException e)
            {
                log.Error(e.Message);
            }
            catch (Exception e)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, e.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", e.StackTrace);
            }

            return false;
        }

        #endregion

    }

    /// <summary>
    /// One row from BrowseOids: the OID that was returned, its value as text, and its SNMP type.
    /// </summary>
    public class OidBrowseInfo
    {
        public String Oid { get; set; }
        public String Value { get; set; }
        public SNMPObjectTypes type { get; set; }
    }

    /// <summary>
    /// Shared state for a batch of concurrent pings to one host. Every update made by HandleOnePing
    /// locks on the instance itself, so any other code reading these counters while pings run needs
    /// the same lock.
    /// </summary>
    public class PingBlastInfo
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Sends one ping to info.ip and records the outcome. The object parameter lets the method
        /// be used directly as a callback. A reply adds its response time and counts a success. An
        /// IPWorksException counts a loss. Any other exception is only logged and counts as
        /// neither.
        /// </summary>
        public static void HandleOnePing(object obj)
        {
            PingBlastInfo info = obj as PingBlastInfo;
            try
            {
                nsoftware.IPWorks.Ping pingIPWorks = new nsoftware.IPWorks.Ping();

                pingIPWorks.RuntimeLicense = "YOUR_IPWORKS_RUNTIME_LICENSE";

                // Without explicit settings, the ping uses a TTL of 60 and a 32-byte packet.
                pingIPWorks.TimeToLive = info.ping_blast_ttl ?? 60;
                pingIPWorks.PacketSize = info.ping_blast_buffer_size ?? 32;

                try
                {
                    pingIPWorks.PingHost(info.ip);
                    lock (info)
                    {
                        info.ResponseTime += pingIPWorks.ResponseTime;
                        info.Success++;
                    }
                }
                catch (IPWorksException)
                {
                    lock (info) info.Loss++;
                }
            }
            catch (Exception e)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, e.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", e.StackTrace);
            }
            finally
            {
                // TotalRunning is decremented on every path, so a caller must increment it before
                // starting each ping and can wait for it to reach zero.
                lock (info)
                    info.TotalRunning--;
            }
        }

        /// <summary>
        /// Counters shared by all pings in a batch. ResponseTime is a running sum, so three replies
        /// of 20, 30 and 40 leave 90, and the average is ResponseTime divided by Success.
        /// </summary>
        public int TotalRunning, Success, Loss, ResponseTime;
        public String ip { get; set; }
        public int timeout { get; set; }
        public int? ping_blast_buffer_size { get; set; }
        public int? ping_blast_ttl { get; set; }
    }

}
