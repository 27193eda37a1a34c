/*
 * Per-request scan state plus two worker routines that probe one host at a time. ScanPendingResult
 * gathers the messages, cancel event, results and credentials for one request stored in
 * GlobalVariables.g_ScanResponses. Each PingHost takes a PingWorkItem as a plain object, fitting a
 * thread-start or thread-pool callback. It writes into a results object shared by all workers,
 * locking that object or the collection being changed. In its finally block each worker decrements
 * runningCount once, so a caller can wait for the count to fall as workers end. The SNMP worker
 * can also pull more addresses from a shared queue and keep scanning on the same thread.
 */
using NorviRa;
using DrareVel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;

namespace DalbeVel
{
    /// <summary>
    /// One instance per scan request, reached through GlobalVariables.g_ScanResponses by its Guid.
    /// </summary>
    public class ScanPendingResult
    {
        public DateTime dtLastUpdateUtc { get; set; }
        public bool bTouched { get; set; }

        public Exception e { get; set; }

        public List<string> messages { get; set; } = new List<string>();
        public List<string> all_messages { get; set; } = new List<string>();
        /// <summary>
        /// Manual-reset and initially unsignaled. GlobalVariables.IsTaskCancelled polls it, and
        /// once Set it stays signaled.
        /// </summary>
        public EventWaitHandle eventCancel = new EventWaitHandle(false, EventResetMode.ManualReset);

        public SnmpNetworkScanResults snmpScanResults;
        public List<OmegaCMDBXNetworkScanFoundItem> FoundItems = new List<OmegaCMDBXNetworkScanFoundItem>();

        public List<OmegaCMDBXEntity> importEntities;
        public Dictionary<string, List<FoundNeighbor>> mrkIP2Neighbors;

        public OmegaCredentialUserPass userpass { get; set; }

        public OmegaCredentialVMware vmware { get; set; }

        public OmegaCredentialAzure azure { get; set; }
    }


    // this class is used for pinging device. 
    public class PingNetworkScanResults
    {
        /// <summary>
        /// Seconds; PingHost multiplies by 1000 for Ping.Send. retry counts extra attempts, so the
        /// default of 1 allows two sends.
        /// </summary>
        public int timeout = 3;
        public int retry = 1;

        /// <summary>
        /// Maps each reachable IP string to its reverse-DNS host name, or an empty string when
        /// lookup fails. Workers lock the dictionary itself when writing.
        /// </summary>
        public Dictionary<string, string> foundIPAddressList = new Dictionary<string, string>();

        /// <summary>
        /// Each PingHost decrements this under lock(result) in its finally block, whether the ping
        /// succeeded or threw.
        /// </summary>
        public int runningCount = 0;

        /// <summary>
        /// obj must be a PingWorkItem whose result is a PingNetworkScanResults shared with the
        /// other workers.
        /// </summary>
        public static void PingHost(object obj)
        {
            var args = (PingWorkItem)obj;
            PingNetworkScanResults result = (args.result as PingNetworkScanResults);

            bool bReachable = false;
            string hostname = string.Empty;
            System.Net.NetworkInformation.Ping pingSender = null;

            try
            {
                ScanNetworkHelper.UpdateScanResponse(args.reqUuid, string.Format("Querying: {0}", args.ip));

                pingSender = new System.Net.NetworkInformation.Ping();

                // Create a buffer of 32 bytes of data to be transmitted.
                System.Net.NetworkInformation.PingOptions options = new System.Net.NetworkInformation.PingOptions();

                // With DontFragment set, the echo is not split on the way.
                options.DontFragment = true;
                string data = "aaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaa";
                byte[] buffer = System.Text.Encoding.ASCII.GetBytes(data);

                int timeout = result.timeout * 1000;

                // Runs retry + 1 times, e.g. retry = 1 gives attempts i = 0 and i = 1. A
                // non-success reply such as a timeout moves on to the next attempt. A success
                // records the host and stops. An exception from Send stops at once with no further
                // attempts.
                for (int i = 0; i <= result.retry; i++)
                {
                    try
                    {
                        System.Net.NetworkInformation.PingReply reply = pingSender.Send(args.ip, timeout, buffer, options);

                        if (reply.Status == System.Net.NetworkInformation.IPStatus.Success)
                        {
                            bReachable = true;
                            try
                            {
                                // Reverse lookup runs only after a successful reply; any failure
                                // leaves hostname empty and the host still counts as reachable.
                                System.Net.IPHostEntry host = System.Net.Dns.GetHostEntry(args.ip);
                                if (host != null)
                                {
                                    hostname = host.HostName;
                                }
                            }
                            catch
                            {
                            }

                            var obj2 = result.foundIPAddressList;
                            // Locks the dictionary because many workers add to it at once.
                            lock (obj2)
                            {
                                result.foundIPAddressList[args.ip.ToString()] = hostname;
                            }

                            break;
                        }
                    }
                    catch
                    {
                        break;
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // Dispose, the progress report and the decrement all run in finally, so they
                // happen even when the ping path throws.
                if (pingSender != null) pingSender.Dispose();

                if (bReachable == true)
                {
                    // The message includes the host name only when reverse DNS gave one.
                    if (string.IsNullOrEmpty(hostname))
                    {
                        ScanNetworkHelper.UpdateScanResponse(args.reqUuid, "Found {0}", args.ip);
                    }
                    else
                    {
                        ScanNetworkHelper.UpdateScanResponse(args.reqUuid, "Found {0} ({1})", args.ip, hostname);
                    }
                }
                else
                {
                    ScanNetworkHelper.UpdateScanResponse(args.reqUuid, "Failed to reach: {0}", args.ip);
                }

                // mark as completed.
                lock (result)
                {
                    // Locks the results object, not the dictionary, matching the other decrement
                    // sites.
                    result.runningCount--;
                }
            }
        }
    }


    /// <summary>
    /// snmp network scan results
    /// </summary>
    public class SnmpNetworkScanResults
    {
        /// <summary>
        /// When true, neighbors found on a device are queued and scanned by the same worker once it
        /// finishes its current address.
        /// </summary>
        public bool poll_neighbors;
        public bool set_downport_flag;

        /// <summary>
        /// Passed to the GET request and to every follow-up query helper below.
        /// </summary>
        public int retry;

        // found ip addresses
        public List<string> foundIPAddressList = new List<string>();

        public Dictionary<string, OmegaCMDBXEntityPropLink> dictConnctions = new Dictionary<string, OmegaCMDBXEntityPropLink>();

        public Dictionary<string, string> IP2SysObjectId = new Dictionary<string, string>();
        public Dictionary<string, string> IP2DeviceType = new Dictionary<string, string>();
        public Dictionary<string, string> IP2SysName = new Dictionary<string, string>();

        /// <summary>
        /// Replaced on each successful query for an address, and removed when the query fails.
        /// </summary>
        public Dictionary<string, List<OmegaCMDBXEntityPropIpDevicePort>> IP2Ports = new Dictionary<string, List<OmegaCMDBXEntityPropIpDevicePort>>();
        public Dictionary<string, List<FoundNeighbor>> IP2Neighbors = new Dictionary<string, List<FoundNeighbor>>();

        /// <summary>
        /// Records the credential that first produced a valid sysObjectID answer for each address.
        /// </summary>
        public Dictionary<string, ScanCredential> IP2Credentials = new Dictionary<string, ScanCredential>();

        /// <summary>
        /// Shared work queue of addresses still to visit, read from the front.
        /// </summary>
        public List<System.Net.IPAddress> IPsToScan = new List<System.Net.IPAddress>();
        /// <summary>
        /// Tri-state per address: null while it is being queried or when a neighbor address could
        /// not be parsed; true if it answered; false if no credential worked. Any key here, even
        /// null, stops the address from being queued or scanned again.
        /// </summary>
        public Dictionary<string, bool?> IPsScanned = new Dictionary<string, bool?>();

        /// <summary>
        /// Seconds; a zero or negative value falls back to 3 when the SNMP session is set up.
        /// </summary>
        public int timeout = 3;

        public string console_logon = string.Empty;
        public string console_password = string.Empty;

        public int runningCount = 0;

        /// <summary>
        /// Scans the address in the work item, then keeps taking unscanned addresses from IPsToScan
        /// until none is left. One call can therefore cover many hosts but still decrements
        /// runningCount only once.
        /// </summary>
        public static void PingHost(object obj)
        {
            var args = (PingWorkItem)obj;
            
            String ip_address = args.ip.ToString();
            SnmpNetworkScanResults result = (args.result as SnmpNetworkScanResults);

            try
            {
                while (true)
                {
                    ScanNetworkHelper.UpdateScanResponse(args.reqUuid, string.Format("Querying: {0}", ip_address));

                    // Marking the address before querying lets other workers' neighbor checks skip
                    // it while this scan is in progress.
                    lock (result) result.IPsScanned[ip_address] = null;

                    bool found_response = false;
                    // Credentials are tried in list order. The first one whose GET returns
                    // sysObjectID is kept and ends the loop through the break at the end of the
                    // using block. A continue inside the switch below skips to the next
                    // credential, because continue targets the foreach and not the switch.
                    foreach (ScanCredential cred in args.credentials)
                    {
                        try
                        {
                        using (var ipWorksSnmp = new nsoftware.IPWorksSNMP.Snmpmgr())
                        {
                            ipWorksSnmp.RuntimeLicense = "YOUR_IPWORKS_SNMP_RUNTIME_LICENSE";
                            ipWorksSnmp.RemoteHost = ip_address;

                            // A port of zero, a negative port or no port at all leaves the
                            // library's default remote port in place.
                            if (args.port is int && args.port > 0)
                            {
                                ipWorksSnmp.RemotePort = (int)args.port;
                            }

                            /////////////////////////////////////////////////////////
                            // set time out and retry
                            ///////////////////////////////////////////////////////
                            int retry;
                            // Timeout and retry are read under the lock because other threads
                            // share the results object.
                            lock (result)
                            {
                                if (result.timeout > 0)
                                {
                                    ipWorksSnmp.Timeout = result.timeout;
                                }
                                else
                                {
                                    ipWorksSnmp.Timeout = 3;
                                }

                                retry = result.retry;
                            }

                            // snmpver is converted with SNMPv1 as the supplied default. Any value
                            // that is not v3 or v2c takes the default branch and is sent as v1.
                            SnmpVersion v = (cred.snmpver).Int2Enum(SnmpVersion.SNMPv1);
                            switch (v)
                            {
                                case SnmpVersion.SNMPv3:
                                    ipWorksSnmp.SNMPVersion = nsoftware.IPWorksSNMP.SnmpmgrSNMPVersions.snmpverV3;
                                    ipWorksSnmp.User = cred.user;

                                    // With no authentication password, both passwords are cleared
                                    // and the default protocol and algorithm are set. With an
                                    // authentication password only, encryption stays empty. With
                                    // both passwords, the stored protocol and algorithm are used,
                                    // falling back to HMAC-MD5-96 and DES.
                                    if (string.IsNullOrEmpty(cred.authenticate_password))
                                    {
                                        ipWorksSnmp.AuthenticationPassword = string.Empty;
                                        ipWorksSnmp.AuthenticationProtocol = nsoftware.IPWorksSNMP.SnmpmgrAuthenticationProtocols.authpHMACMD596;
                                        ipWorksSnmp.EncryptionPassword = string.Empty;
                                        ipWorksSnmp.EncryptionAlgorithm = nsoftware.IPWorksSNMP.SnmpmgrEncryptionAlgorithms.encraDES;
                                    }
                                    else
                                    {
                                        if (string.IsNullOrEmpty(cred.encrypt_password))
                                        {
                                            ipWorksSnmp.AuthenticationPassword = cred.authenticate_password;
                                            ipWorksSnmp.AuthenticationProtocol = ((int)cred.authenticate_protocol).Int2Enum(nsoftware.IPWorksSNMP.SnmpmgrAuthenticationProtocols.authpHMACMD596);
                                            ipWorksSnmp.EncryptionPassword = string.Empty;
                                            ipWorksSnmp.EncryptionAlgorithm = nsoftware.IPWorksSNMP.SnmpmgrEncryptionAlgorithms.encraDES;
                                        }
                                        else
                                        {
                                            ipWorksSnmp.AuthenticationPassword = cred.authenticate_password;
                                            ipWorksSnmp.AuthenticationProtocol = ((int)cred.authenticate_protocol).Int2Enum(nsoftware.IPWorksSNMP.SnmpmgrAuthenticationProtocols.authpHMACMD596);
                                            ipWorksSnmp.EncryptionPassword = cred.encrypt_password;
                                            ipWorksSnmp.EncryptionAlgorithm = ((int)cred.encrypt_algorithm).Int2Enum(nsoftware.IPWorksSNMP.SnmpmgrEncryptionAlgorithms.encraDES);
                                        }
                                    }

                                    try
                                    {
                                        // If the v3 discovery exchange fails, the next credential
                                        // is tried.
                                        ipWorksSnmp.Discover();
                                    }
                                    catch
                                    {
                                        continue;
                                    }

                                    break;

                                case SnmpVersion.SNMPv2c:
                                    ipWorksSnmp.SNMPVersion = nsoftware.IPWorksSNMP.SnmpmgrSNMPVersions.snmpverV2c;
                                    // An empty community string falls back to "public", here and
                                    // in the v1 branch.
                                    if (string.IsNullOrEmpty(cred.community))
                                    {
                                        ipWorksSnmp.Community = "public";
                                    }
                                    else
                                    {
                                        ipWorksSnmp.Community = cred.community;
                                    }
                                    break;

                                default:
                                    ipWorksSnmp.SNMPVersion = nsoftware.IPWorksSNMP.SnmpmgrSNMPVersions.snmpverV1;

                                    if (string.IsNullOrEmpty(cred.community))
                                    {
                                        ipWorksSnmp.Community = "public";
                                    }
                                    else
                                    {
                                        ipWorksSnmp.Community = cred.community;
                                    }
                                    break;
                            }

                            
                            // These are the standard MIB-II system-group instances; one GET asks
                            // for both.
                            string sysObjectIdOid = "1.3.6.1.2.1.1.2.0"; // sysObjectID
                            string sysNameOid = "1.3.6.1.2.1.1.5.0"; // sysName

                            ipWorksSnmp.Objects.Clear();
                            ipWorksSnmp.Objects.Add(new nsoftware.IPWorksSNMP.SNMPObject(sysObjectIdOid, null, nsoftware.IPWorksSNMP.SNMPObjectTypes.otOctetString));
                            ipWorksSnmp.Objects.Add(new nsoftware.IPWorksSNMP.SNMPObject(sysNameOid, null, nsoftware.IPWorksSNMP.SNMPObjectTypes.otOctetString));

                            try
                            {
                                ipWorksSnmp.ProtectSendGetRequest(retry);
                            }
                            catch
                            {
                                continue;
                            }

                            // An error status, an empty reply or a first object other than
                            // sysObjectID counts as no answer, and the next credential is tried.
                            if (ipWorksSnmp.ErrorStatus != 0) continue;

                            if (ipWorksSnmp.Objects.Count <= 0) continue;

                            if (ipWorksSnmp.Objects[0].Oid != sysObjectIdOid) continue;

                            // Set before the follow-up queries, so an exception in them breaks out
                            // of the credential loop in the catch below instead of trying more
                            // credentials; the data already stored is kept.
                            found_response = true;

                            string sysObjectIdValue = ipWorksSnmp.Objects[0].Value;

                            Dictionary<string, string> oid2Device = new Dictionary<string, string>();

                            var obj3 = GlobalVariables.g_oid2DetectType;
                            // The detection table loads lazily under a lock on the dictionary, so
                            // the first worker to get here fills it. If LoadDetection returns null
                            // the table stays empty, and a later worker tries again. Later entries
                            // overwrite earlier ones with the same OID.
                            lock (obj3)
                            {
                                if (GlobalVariables.g_oid2DetectType.Count <= 0)
                                {
                                    var detections = GlobalVariables.LoadDetection();
                                    if (detections != null)
                                    {
                                        foreach (var detect in detections)
                                        {
                                            GlobalVariables.g_oid2DetectType[detect.oid] = detect.type;
                                        }
                                    }
                                }

                                foreach (var entry in GlobalVariables.g_oid2DetectType)
                                {
                                    // Copying the table lets the slow SNMP walks below run without
                                    // holding the global lock.
                                    oid2Device[entry.Key] = entry.Value;
                                }
                            }

                            lock (result)
                            {
                                result.foundIPAddressList.Add(ip_address);
                                result.IP2SysObjectId[ip_address] = sysObjectIdValue;

                                // sysName is stored only when the second returned object really is
                                // sysName.
                                if (ipWorksSnmp.Objects[1].Oid == sysNameOid)
                                {
                                    result.IP2SysName[ip_address] = ipWorksSnmp.Objects[1].Value;
                                }

                                result.IP2Credentials[ip_address] = cred;
                            }

                            // For each detection OID a GETNEXT is tried, then a plain GET. Every
                            // success overwrites IP2DeviceType, so the last matching OID in the
                            // dictionary's enumeration order decides the type.
                            foreach (string oid in oid2Device.Keys)
                            {
                                string value;
                                string index;

                                nsoftware.IPWorksSNMP.SNMPObjectTypes type; 
                                bool bSuccess = ipWorksSnmp.GetNextSingleValue(oid, false, 1, out index, out value, out type, DrareVel.SnmpValueDisplayFormat.Normal);
                                if (bSuccess == false)
                                {
                                    bool success;
                                    bSuccess = ipWorksSnmp.GetSingleValue(oid, 1, out value, out type, out success, DrareVel.SnmpValueDisplayFormat.Normal);
                                }

                                if (bSuccess)
                                {
                                    lock (result)
                                    {
                                        result.IP2DeviceType[ip_address] = oid2Device[oid];
                                    }
                                }
                            }

                            // Both maps are filled by reference; if a query fails, the map may
                            // stay empty, which the lookups below tolerate.
                            var index2port = new Dictionary<string, string>();
                            ipWorksSnmp.QueryDeviceBridgePorts(retry, ref index2port);

                            var port2vlan = new Dictionary<string, string>();
                            ipWorksSnmp.QueryPort2VLAN(retry, ref port2vlan);

                            // query ports
                            var devicePorts = new List<OmegaCMDBXEntityPropIpDevicePort>();
                            bool success2 = ipWorksSnmp.QueryDevicePorts(retry, ref devicePorts);
                            if (success2)
                            {
                                foreach (var port in devicePorts)
                                {
                                    try
                                    {
                                        // Maps the interface index to its bridge port name. A
                                        // missing index throws, and the empty catch leaves the
                                        // port name unchanged.
                                        port.port = index2port[port.ifindex];
                                    }
                                    catch
                                    {
                                    }

                                    // VLAN lookup runs only when a VLAN map exists and the port
                                    // has a name to look up.
                                    if (port2vlan.Count > 0 && !string.IsNullOrEmpty(port.port))
                                    {
                                        try
                                        {
                                            port.vlan = port2vlan[port.port];
                                        }
                                        catch
                                        {
                                        }
                                    }
                                }
                            }

                            lock (result)
                            {
                                if (success2)
                                {
                                    result.IP2Ports[ip_address] = devicePorts;
                                }
                                else
                                {
                                    // A failed port query removes any entry already stored for
                                    // this address.
                                    result.IP2Ports.Remove(ip_address);
                                }
                            }

                            // query neigbhors
                            var neighbors = new List<FoundNeighbor>();

                            // CDP is tried only for this enterprise prefix. LLDP is the fallback
                            // whenever CDP was skipped or failed.
                            if (sysObjectIdValue.StartsWith("1.3.6.1.4.1.9."))
                            {
                                // cisco device, query cdp
                                success2 = ipWorksSnmp.QueryCDPRemoteSystem(retry, ref neighbors);   // not LLDP
                            }
                            else
                            {
                                success2 = false;
                            }

                            if (!success2)
                            {
                                success2 = ipWorksSnmp.QueryLLPDRemoteSystem(retry, ref neighbors);
                            }

                            // As with ports, neighbors are replaced on success and removed on
                            // failure.
                            lock (result)
                            {
                                if (success2)
                                {
                                    result.IP2Neighbors[ip_address] = neighbors;
                                }
                                else
                                {
                                    result.IP2Neighbors.Remove(ip_address);
                                }
                            }

                            break;
                        }
                        }
                        catch (Exception e)
                        {
                            // Every exception is reported as progress. Once a credential has
                            // answered, no further credentials are tried.
                            ScanNetworkHelper.UpdateScanResponse(args.reqUuid, string.Format("Error querying {0}: {1}", ip_address, e.Message));
                            if (found_response) break;
                        }
                    }

                    if (found_response)
                    {
                        ScanNetworkHelper.UpdateScanResponse(args.reqUuid, string.Format("Found {0}", ip_address));
                    }
                    else
                    {
                        ScanNetworkHelper.UpdateScanResponse(args.reqUuid, string.Format("{0} is not a managed device", ip_address));
                    }

                    bool bScanNext = false;
                    lock (result)
                    {
                        // Replaces the null placed before querying with the final outcome.
                        result.IPsScanned[ip_address] = found_response;

                        if (result.poll_neighbors)
                        {
                            try
                            {
                                // A missing neighbor entry throws KeyNotFoundException, and the
                                // outer empty catch skips neighbor polling for this address.
                                foreach (var neighbor in result.IP2Neighbors[ip_address])
                                {
                                    if (result.IPsScanned.ContainsKey(neighbor.ip_address) == false)
                                    {
                                        try
                                        {
                                            // Duplicates are checked by string form against the
                                            // pending queue, and already-seen addresses against
                                            // IPsScanned.
                                            bool bFound = result.IPsToScan.Any(m => m.ToString() == neighbor.ip_address);
                                            if (bFound == false)
                                            {
                                                result.IPsToScan.Add(System.Net.IPAddress.Parse(neighbor.ip_address));
                                            }
                                        }
                                        catch
                                        {
                                            // An address that IPAddress.Parse rejects is marked
                                            // null, so it is never queued again.
                                            result.IPsScanned[neighbor.ip_address] = null;
                                        }
                                    }
                                }
                            }
                            catch
                            { }
                        }

                        // Takes addresses from the front until it finds one not yet seen. For
                        // example, with the queue [A, B] and A already scanned, A is dropped and B
                        // becomes the next ip_address.
                        while (result.IPsToScan.Count > 0)
                        {
                            // restart it again
                            ip_address = result.IPsToScan[0].ToString();
                            result.IPsToScan.RemoveAt(0);
                            if (result.IPsScanned.ContainsKey(ip_address)) continue;

                            bScanNext = true;
                            break;
                        }
                    }

                    // Restarts the outer loop with the new address, still holding the same work
                    // item and credentials.
                    if (bScanNext) continue;

                    break;
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // Runs once per call, however many addresses the loop visited, and also after an
                // unexpected exception.
                lock (result)
                {
                    result.runningCount--;
                }
            }
        }
    }
}
