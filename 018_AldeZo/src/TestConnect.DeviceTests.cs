/*
 * Runs reachability probes against SNMP agents, device command shells, Meraki-listed devices,
 * iSeries hosts, Windows cluster objects over WMI and Windows print queues. It also has methods
 * that only record "not configured". Each probe pre-increments the shared iTestCount and builds a
 * timestamped heading. It offers the heading to the status callback; a true reply throws
 * MyUserException before any work. It then appends the heading to the caller's reason text,
 * followed by result or exception lines. TestSnmp's sysObjectId output is the same kind of value
 * TestIpDeviceConsole takes to look up a vendor command table.
 */
using ValroVan;
using NorviRa;
using JalroRio;
using QuaroVia;
using ATMDll;
using ATMWebApiData;
using PrineTor;
using DrareVel;
using ZalriLix;
using ArgentGSO_DATA;
using PelvatraOmegaHelperCPP;
using PelvatraUnixCommon;
using log4net;
using Microsoft.Win32;
using nsoftware.IPWorks;
using nsoftware.IPWorksSNMP;
using nsoftware.IPWorksSSH;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Runtime.CompilerServices;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Threading;

namespace AldeZo
{
    public static partial class TestConnect
    {
        /// <summary>
        /// Returns true only when a reply carries the expected sysName object as its first entry.
        /// sysname and sysObjectId are set to null up front and stay null on every failing path.
        /// </summary>
        public static bool TestSnmp(string machine, int version, string Community, string SnmpUser, string SnmpAuthPassword, string SnmpEncryptPassword, int? AuthenticationProtocol, int? EncryptionAlgorithm, string ContextName, int? Port, int timeout, int retry, ref int iTestCount, ref string reason, out string sysname, out string sysObjectId, UpdateTestConnectStatus fnUpdateTestConnectStatus)
        {
            string SNMP_MANAGER_TITLE = "{0} - Test {1}: Access Of SNMP Manager" + Environment.NewLine;
            string strMsg = string.Format(SNMP_MANAGER_TITLE, DateTime.UtcNow.ToString("HH:mm:ss"), ++iTestCount);
            if (fnUpdateTestConnectStatus?.Invoke(WEBAPI_WO_Status.PROCESSING, strMsg, false) == true)
                throw new MyUserException("User Cancelled");
            reason += strMsg;

            bool result = false;
            sysname = null;
            sysObjectId = null;
            // Declared outside the try so the finally block can dispose it even when setup fails
            // part way through.
            Snmpmgr snmp = null;

            try
            {
                snmp = new Snmpmgr();
                snmp.RuntimeLicense = "YOUR_IPWORKS_SNMP_RUNTIME_LICENSE";
                if (!string.IsNullOrEmpty(ContextName))
                    snmp.Config("ContextName=" + ContextName);
                // Any version other than 3 or 2, including 0 or a negative number, falls back to
                // SNMPv1.
                if (version == 3)
                    snmp.SNMPVersion = SnmpmgrSNMPVersions.snmpverV3;
                else if (version == 2)
                    snmp.SNMPVersion = SnmpmgrSNMPVersions.snmpverV2c;
                else
                    snmp.SNMPVersion = SnmpmgrSNMPVersions.snmpverV1;
                snmp.RemoteHost = machine;
                // A null or non-positive port leaves the component's own default remote port. A
                // non-positive timeout likewise keeps the component's default.
                if ((Port.HasValue) && (Port > 0))
                    snmp.RemotePort = Port.Value;
                if (timeout > 0)
                    snmp.Timeout = timeout;

                // v1 and v2c use a community string, "public" when none is given. v3 uses the user
                // settings in the else branch instead.
                if (version != 3)
                {
                    if (!string.IsNullOrEmpty(Community))
                        snmp.Community = Community;
                    else
                        snmp.Community = "public";
                }
                else
                {
                    snmp.User = SnmpUser;
                    // This is a lifted comparison, so a null AuthenticationProtocol compares
                    // false. Both null and 0 therefore mean an empty password with the HMAC-MD5-96
                    // value set. Otherwise the stored password goes through
                    // EncryptOrDecryptPassword with isEncrypt false, keyed by the user name.
                    if ((AuthenticationProtocol > 0))
                    {
                        snmp.AuthenticationPassword = Utilities.EncryptOrDecryptPassword(SnmpUser, SnmpAuthPassword, isEncrypt: false);
                        snmp.AuthenticationProtocol = AuthenticationProtocol.Value.Int2Enum(SnmpmgrAuthenticationProtocols.authpHMACMD596);
                    }
                    else
                    {
                        snmp.AuthenticationPassword = string.Empty;
                        snmp.AuthenticationProtocol = SnmpmgrAuthenticationProtocols.authpHMACMD596;
                    }
                    // Privacy follows the same rule: null or 0 clears the encryption password and
                    // sets DES.
                    if ((EncryptionAlgorithm > 0))
                    {
                        snmp.EncryptionPassword = Utilities.EncryptOrDecryptPassword(SnmpUser, SnmpEncryptPassword, isEncrypt: false);
                        snmp.EncryptionAlgorithm = EncryptionAlgorithm.Value.Int2Enum(SnmpmgrEncryptionAlgorithms.encraDES);
                    }
                    else
                    {
                        snmp.EncryptionPassword = string.Empty;
                        snmp.EncryptionAlgorithm = SnmpmgrEncryptionAlgorithms.encraDES;
                    }
                    // Discover is called only for v3, after all credentials are set and before the
                    // first request.
                    snmp.Discover();
                }

                // reason is passed along so SendSnmpRequest can write its own lines. When it
                // returns false, this method adds nothing further and returns false.
                if (SendSnmpRequest(snmp, retry, ref reason))
                {
                    // If the first returned object is missing or has another OID and a context
                    // name was used, the context is cleared and the request is sent once more. A
                    // failed resend returns false at once, still passing through finally.
                    if ((snmp.Objects.Count <= 0) || (snmp.Objects[0].Oid != "1.3.6.1.2.1.1.5.0"))
                    {
                        if (!string.IsNullOrEmpty(ContextName))
                        {
                            snmp.Config("ContextName=");
                            if (!SendSnmpRequest(snmp, retry, ref reason))
                                return false;
                        }
                    }
                    // Reached with a bad reply when no context was set or after the resend.
                    // Throwing routes the message through the catch, so it is logged like any
                    // other error.
                    if ((snmp.Objects.Count <= 0) || (snmp.Objects[0].Oid != "1.3.6.1.2.1.1.5.0"))
                        throw new MyUserException("Failed read value of OID: 1.3.6.1.2.1.1.5.0");

                    reason += string.Format("{0} - [VALID] sysName = {1}" + Environment.NewLine, DateTime.UtcNow.ToString("HH:mm:ss"), snmp.Objects[0].Value);
                    sysname = snmp.Objects[0].Value;

                    // The second object is used only when present and its OID matches. Otherwise
                    // sysObjectId stays null even though the test succeeds.
                    if (snmp.Objects.Count >= 2)
                    {
                        if (snmp.Objects[1].Oid == "1.3.6.1.2.1.1.2.0")
                            sysObjectId = snmp.Objects[1].Value;
                    }
                    result = true;
                }
            }
            catch (Exception ex)
            {
                reason += string.Format("{0} - *** Exception *** {1}" + Environment.NewLine, DateTime.UtcNow.ToString("HH:mm:ss"), ex.ExceptionSimpleToString());
            }
            finally
            {
                // Runs on every path, including the early return, so the manager is always
                // disposed and the separator always appended.
                snmp?.Dispose();
                reason += Environment.NewLine + Environment.NewLine + Environment.NewLine;
            }
            return result;
        }

        /// <summary>
        /// Unlike TestAzureSQLNotConfigured, this offers its heading to the callback, so a cancel
        /// still throws before anything is appended.
        /// </summary>
        public static bool TestSnmpNotConfigured(ref int iTestCount, ref string reason, UpdateTestConnectStatus fnUpdateTestConnectStatus)
        {
            string SNMP_MANAGER_TITLE = "{0} - Test {1}: Access of SNMP Manager" + Environment.NewLine;
            string strMsg = string.Format(SNMP_MANAGER_TITLE, DateTime.UtcNow.ToString("HH:mm:ss"), ++iTestCount);
            if (fnUpdateTestConnectStatus?.Invoke(WEBAPI_WO_Status.PROCESSING, strMsg, false) == true)
                throw new MyUserException("User Cancelled");
            reason += strMsg;

            reason += String.Format("{0} - *** Not Configured ***" + Environment.NewLine, DateTime.UtcNow.ToString("HH:mm:ss"));
            reason += Environment.NewLine + Environment.NewLine + Environment.NewLine;
            return false;
        }

        /// <summary>
        /// Runs one command through logonInfo and copies the echoed command and every output line
        /// into reason. True means only that RunCommand did not throw, whatever the device printed.
        /// </summary>
        public static bool TestIpDeviceConsole(string ipaddress, string sysObjectId, OmegaIpDeviceShell logonInfo, string command, ref int iTestCount, ref string reason, UpdateTestConnectStatus fnUpdateTestConnectStatus)
        {
            string SHELL_SERVICE_TITLE = "{0} - Test {1}: Access of Device Terminal" + Environment.NewLine;
            string strMsg = string.Format(SHELL_SERVICE_TITLE, DateTime.UtcNow.ToString("HH:mm:ss"), ++iTestCount);
            if (fnUpdateTestConnectStatus?.Invoke(WEBAPI_WO_Status.PROCESSING, strMsg, false) == true)
                throw new MyUserException("User Cancelled");
            reason += strMsg;

            bool result = false;

            VendorFeatureCliTable vendorShowMacAddressTable = null;

            // An explicit MAC-table command with both column indexes from logonInfo is used first.
            // Failing that, a non-empty sysObjectId selects the vendor table for "Dot1dTpFdb".
            // With neither, the table stays null.
            if (!string.IsNullOrEmpty(logonInfo.ShowMacAddressTable) && logonInfo.ShowMacAddressMacColumn.HasValue && logonInfo.ShowMacAddressPortColumn.HasValue)
            {
                vendorShowMacAddressTable = new VendorFeatureCliTable()
                {
                    command = logonInfo.ShowMacAddressTable,
                    columns = new Dictionary<string, int>() { { "Mac Address", logonInfo.ShowMacAddressMacColumn.Value }, { "Port", logonInfo.ShowMacAddressPortColumn.Value } }
                };
            }
            else if (!string.IsNullOrEmpty(sysObjectId))
                vendorShowMacAddressTable = ATMDll.GlobalVariables.GetVendorSpecificFeatureCLI(ipaddress, sysObjectId, "Dot1dTpFdb");

            // TerminalCommand is filled only when empty, from the table's pageoff. With no table
            // it becomes null.
            if (string.IsNullOrEmpty(logonInfo.TerminalCommand))
                logonInfo.TerminalCommand = vendorShowMacAddressTable?.pageoff;

            try
            {
                // The caller's command comes first, then the table's command, then "show
                // running-config" when both are absent.
                if (string.IsNullOrEmpty(command))
                    command = vendorShowMacAddressTable?.command ?? "show running-config";

                List<string> result1 = logonInfo.RunCommand(ipaddress, command);
                reason += string.Format("{0} - [OUTPUT] {1}" + Environment.NewLine, DateTime.UtcNow.ToString("HH:mm:ss"), command);
                reason += string.Join(Environment.NewLine, result1) + Environment.NewLine;

                result = true;
            }
            catch (Exception ex)
            {
                // Unlike the other probes, no path in this method appends the three-newline
                // separator. The exception line ends with a tab instead.
                reason += string.Format("{0} - *** Exception *** {1}" + Environment.NewLine + "\t", DateTime.UtcNow.ToString("HH:mm:ss"), ex.ExceptionSimpleToString());
                return false;
            }
            return result;
        }

        public static bool TestDeviceConsoleNotConfigured(bool bMissingSysObjectId, ref int iTestCount, ref string reason, UpdateTestConnectStatus fnUpdateTestConnectStatus)
        {
            string SHELL_SERVICE_TITLE = "{0} - Test {1}:Access of Device Terminal" + Environment.NewLine;
            string strMsg = string.Format(SHELL_SERVICE_TITLE, DateTime.UtcNow.ToString("HH:mm:ss"), ++iTestCount);
            if (fnUpdateTestConnectStatus?.Invoke(WEBAPI_WO_Status.PROCESSING, strMsg, false) == true)
                throw new MyUserException("User Cancelled");
            reason += strMsg;

            // A missing sysObjectId gives a SKIPPED line rather than Not Configured. Both cases
            // return false.
            if (bMissingSysObjectId)
                reason += String.Format("{0} - *** [SKIPPED] Device SysObjectId Is Not Determined Or Specified ***" + Environment.NewLine, DateTime.UtcNow.ToString("HH:mm:ss"));
            else
                reason += String.Format("{0} - *** Not Configured ***" + Environment.NewLine, DateTime.UtcNow.ToString("HH:mm:ss"));
            reason += Environment.NewLine + Environment.NewLine + Environment.NewLine;
            return false;
        }

        /// <summary>
        /// Same shape as TestSnmpNotConfigured, with a Meraki heading.
        /// </summary>
        public static bool TestMerakiNotConfigured(ref int iTestCount, ref string reason, UpdateTestConnectStatus fnUpdateTestConnectStatus)
        {
            string MERAKI_API_TITLE = "{0} - Test {1}:Access of Meraki API" + Environment.NewLine;
            string strMsg = string.Format(MERAKI_API_TITLE, DateTime.UtcNow.ToString("HH:mm:ss"), ++iTestCount);
            if (fnUpdateTestConnectStatus?.Invoke(WEBAPI_WO_Status.PROCESSING, strMsg, false) == true)
                throw new MyUserException("User Cancelled");
            reason += strMsg;

            reason += String.Format("{0} - *** Not Configured ***" + Environment.NewLine, DateTime.UtcNow.ToString("HH:mm:ss"));
            reason += Environment.NewLine + Environment.NewLine + Environment.NewLine;
            return false;
        }

        public static bool TestMeraki(string machine, string alternative_ipaddress, ref int iTestCount, ref string reason, UpdateTestConnectStatus fnUpdateTestConnectStatus)
        {
            string MERAKI_API_TITLE = "{0} - Test {1}: Access Of Meraki API" + Environment.NewLine;
            string strMsg = string.Format(MERAKI_API_TITLE, DateTime.UtcNow.ToString("HH:mm:ss"), ++iTestCount);
            if (fnUpdateTestConnectStatus?.Invoke(WEBAPI_WO_Status.PROCESSING, strMsg, false) == true)
                throw new MyUserException("User Cancelled");
            reason += strMsg;

            bool bResult = false;
            // The key is set before the try, so an exception from this call reaches the caller
            // with no exception line or separator.
            MerakiApi.MrkInfrastructure.SetApiKey(CommonGlobalVariables.g_MerakiAPIKey);
            try
            {
                MerakiApi.MrkDevice device = null;
                // Organizations are scanned in the order returned. The first device whose LAN IP
                // equals machine, or the alternative address when it is non-empty, ends the
                // search.
                foreach (var org in MerakiApi.MrkInfrastructure.GetOrganizations(Environment.MachineName, 5).organizations)
                {
                    device = org.devices.Where(m => ((m.lanIp == machine) || (!string.IsNullOrEmpty(alternative_ipaddress) && (m.lanIp == alternative_ipaddress)))).FirstOrDefault();
                    if (device != null)
                        break;
                }

                if (device != null)
                {
                    reason += string.Format("{0} - [VALID] Device Status: {1}" + Environment.NewLine, DateTime.UtcNow.ToString("HH:mm:ss"), device.status);
                    bResult = true;
                }
                else
                    reason += string.Format("{0} - [VALID] Found no matching device: {1}" + Environment.NewLine, DateTime.UtcNow.ToString("HH:mm:ss"), machine);
            }
            catch (Exception ex)
            {
                reason += string.Format("{0} - *** Exception *** {1}" + Environment.NewLine, DateTime.UtcNow.ToString("HH:mm:ss"), ex.ExceptionSimpleToString());
            }
            finally
            {
                reason += Environment.NewLine + Environment.NewLine + Environment.NewLine;
            }
            return bResult;
        }

        public static bool TestAS400(string machine, int? port, int timeout, ref int iTestCount, ref string reason, out string hostname, UpdateTestConnectStatus fnUpdateTestConnectStatus)
        {
            string AS400_TITLE = "{0} - Test {1}: Access Of iSeries" + Environment.NewLine;
            string strMsg = string.Format(AS400_TITLE, DateTime.UtcNow.ToString("HH:mm:ss"), ++iTestCount);
            if (fnUpdateTestConnectStatus?.Invoke(WEBAPI_WO_Status.PROCESSING, strMsg, false) == true)
                throw new MyUserException("User Cancelled");
            reason += strMsg;

            // A null, zero or negative port becomes 3093 before the iSeries object is built.
            if ((port == null) || (port <= 0))
                port = 3093;
            hostname = string.Empty;
            bool bResult = false;
            try
            {
                iSeries iSeriesObj = new iSeries(machine, port.Value, timeout, string.Empty);
                string errorMessage = string.Empty;
                // TestConnect fills hostname and errorMessage through ref. Its return value alone
                // decides which line is written and what this method returns.
                bResult = iSeriesObj.TestConnect(ref hostname, ref errorMessage);
                if (bResult)
                    reason += string.Format("{0} - [VALID] Host Name: {1}" + Environment.NewLine + "\t", DateTime.UtcNow.ToString("HH:mm:ss"), hostname);
                else
                    reason += string.Format("{0} - *** Failed to connect *** {1}" + Environment.NewLine, DateTime.UtcNow.ToString("HH:mm:ss"), errorMessage);
            }
            catch (Exception ex)
            {
                reason += string.Format("{0} - *** Exception *** {1}" + Environment.NewLine, DateTime.UtcNow.ToString("HH:mm:ss"), ex.ExceptionSimpleToString());
            }
            finally
            {
                reason += Environment.NewLine + Environment.NewLine + Environment.NewLine;
            }
            return bResult;
        }

        /// <summary>
        /// Connects to the cluster's root\mscluster WMI namespace, reads the State of the named
        /// object, and maps that number to online or offline by object type. Every return inside
        /// the try still runs the finally, so each exit appends the separator.
        /// </summary>
        public static bool TestCluster(string cluster_name, string cluster_object, string logon, string password, WindowsClusterObjectType type, ref int iTestCount, ref string reason, UpdateTestConnectStatus fnUpdateTestConnectStatus)
        {
            string CLUSTER_TITLE = "{0} - Test {1}: Query of Cluster '{2}'" + Environment.NewLine;
            string strMsg = string.Format(CLUSTER_TITLE, DateTime.UtcNow.ToString("HH:mm:ss"), ++iTestCount, cluster_name);
            if (fnUpdateTestConnectStatus?.Invoke(WEBAPI_WO_Status.PROCESSING, strMsg, false) == true)
                throw new MyUserException("User Cancelled");
            reason += strMsg;

            try
            {
                ConnectionOptions conn = new ConnectionOptions();
                // With no logon the current identity is impersonated. Otherwise the given user
                // name and password are sent.
                if (string.IsNullOrEmpty(logon))
                    conn.Impersonation = ImpersonationLevel.Impersonate;
                else
                {
                    conn.Username = logon;
                    conn.Password = password;
                }
                string pathStr = string.Format(@"\\{0}\root\mscluster", cluster_name);
                ManagementScope scope = new ManagementScope(pathStr, conn);

                // A connect failure gets its own line naming the namespace path, then returns
                // false.
                try
                {
                    scope.Connect();
                }
                catch (Exception scexc)
                {
                    reason += string.Format("{0} - *** Failed to connect to WMI namespace {1} *** {2}" + Environment.NewLine, DateTime.UtcNow.ToString("HH:mm:ss"), pathStr, scexc.ExceptionSimpleToString());
                    return false;
                }

                // Backslashes are doubled and single quotes escaped so the name stays inside the
                // quoted WQL literal; null becomes an empty name. For example, O'Neil\A becomes
                // O\'Neil\\A.
                string safeObject = (cluster_object ?? string.Empty).Replace("\\", "\\\\").Replace("'", "\\'");
                string wqlQuery;
                // Each known type maps to one MSCluster class. Any other enum value logs an
                // unknown-type line and returns false before a query is built.
                switch (type)
                {
                    case WindowsClusterObjectType.ClusterNode:
                        {
                            wqlQuery = string.Format("Select * from MSCluster_Node where Name = '{0}'", safeObject);
                            break;
                        }
                    case WindowsClusterObjectType.ClusterGroup:
                        {
                            wqlQuery = string.Format("Select * from MSCluster_ResourceGroup where Name = '{0}'", safeObject);
                            break;
                        }
                    case WindowsClusterObjectType.ClusterNetwork:
                        {
                            wqlQuery = string.Format("Select * from MSCluster_Network where Name = '{0}'", safeObject);
                            break;
                        }
                    case WindowsClusterObjectType.ClusterNetworkInterface:
                        {
                            wqlQuery = string.Format("Select * from MSCluster_NetworkInterface where Name = '{0}'", safeObject);
                            break;
                        }
                    case WindowsClusterObjectType.ClusterResource:
                        {
                            wqlQuery = string.Format("Select * from MSCluster_Resource where Name = '{0}'", safeObject);
                            break;
                        }
                    default: // unknown type!
                        {
                            reason += string.Format("{0} - *** Unknown cluster type: {1} ***" + Environment.NewLine, DateTime.UtcNow.ToString("HH:mm:ss"), type);
                            return false;
                        }
                }

                ObjectQuery objectQuery = new ObjectQuery(wqlQuery);
                int istate = -1;
                bool bResult = false;
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(scope, objectQuery))
                using (ManagementObjectCollection queryCollection = searcher.Get())
                foreach (ManagementObject item in queryCollection)
                {
                    object objState = item["State"];
                    if (objState != null)
                    {
                        bResult = Int32.TryParse(objState.ToString(), out istate);
                        if (bResult)
                            break;
                    }
                }
                if (bResult == false)
                {
                    reason += string.Format("{0} - *** Failed to run query *** {1}" + Environment.NewLine, DateTime.UtcNow.ToString("HH:mm:ss"), wqlQuery);
                    return false;
                }

                // The online value differs by class: 0 for nodes and groups, 3 for networks and
                // interfaces, 2 for resources. Any other state reports Offline and returns false.
                switch (type)
                {
                case WindowsClusterObjectType.ClusterNode:
                    {
                        bResult = (istate == 0);
                        break;
                    }
                case WindowsClusterObjectType.ClusterGroup:
                    {
                        bResult = (istate == 0);
                        break;
                    }
                case WindowsClusterObjectType.ClusterNetwork:
                    {
                        bResult = (istate == 3);
                        break;
                    }
                case WindowsClusterObjectType.ClusterNetworkInterface:
                    {
                        bResult = (istate == 3);
                        break;
                    }
                case WindowsClusterObjectType.ClusterResource:
                    {
                        bResult = (istate == 2);
                        break;
                    }
                }

                if (bResult)
                    reason += string.Format("{0} - [VALID] Cluster object is online" + Environment.NewLine, DateTime.UtcNow.ToString("HH:mm:ss"));
                else
                    reason += string.Format("{0} - *** Offline ***" + Environment.NewLine, DateTime.UtcNow.ToString("HH:mm:ss"));

                return bResult;
            }
            catch (Exception ex)
            {
                reason += string.Format("{0} - *** Exception *** {1}" + Environment.NewLine, DateTime.UtcNow.ToString("HH:mm:ss"), ex.ExceptionSimpleToString());
            }
            finally
            {
                reason += Environment.NewLine + Environment.NewLine + Environment.NewLine;
            }
            return false;
        }

        /// <summary>
        /// Searches the server's queues for the first one whose share name (when bShared) or queue
        /// name matches, ignoring case. Finding it counts as success even if it reports an error
        /// state.
        /// </summary>
        public static bool TestPrinterQueue(string server, string name, bool bShared, ref int iTestCount, ref string reason, UpdateTestConnectStatus fnUpdateTestConnectStatus)
        {
            string PRINTER_TITLE = "{0} - Test {1}: Query of Windows Printer Queue" + Environment.NewLine;
            string strMsg = string.Format(PRINTER_TITLE, DateTime.UtcNow.ToString("HH:mm:ss"), ++iTestCount);
            if (fnUpdateTestConnectStatus?.Invoke(WEBAPI_WO_Status.PROCESSING, strMsg, false) == true)
                throw new MyUserException("User Cancelled");
            reason += strMsg;

            bool result = false;
            System.Printing.PrintServer ps = null;
            List<System.Printing.PrintQueue> queues = null;
            try
            {
                ps = new System.Printing.PrintServer(@"\\" + server, System.Printing.PrintSystemDesiredAccess.AdministrateServer);
                // The queues are copied into a list so the finally block can dispose each one
                // after the loop.
                queues = ps.GetPrintQueues().ToList();
                foreach (var queue in queues)
                {
                    if (bShared)
                    {
                        if (string.Compare(queue.ShareName, name, ignoreCase: true) != 0)
                            continue;
                    }
                    else if (string.Compare(queue.Name, name, ignoreCase: true) != 0)
                        continue;

                    // Only the first matching queue is checked. When several problem flags are
                    // set, GetPrinterQueueError reports just the one it tests first.
                    PQ_STATUS err = GetPrinterQueueError(queue);
                    if (err == DrareVel.PQ_STATUS.NO_ERROR)
                    {
                        reason += string.Format("{0} - [VALID] Found Printer Queue and Status Is OK" + Environment.NewLine, DateTime.UtcNow.ToString("HH:mm:ss"), queue.NumberOfJobs, ((queue.NumberOfJobs > 1) ? "s" : ""));
                        result = true;
                    }
                    else
                    {
                        reason += string.Format("{0} - *** Found Printer Queue and Detected Error State {1} ***" + Environment.NewLine, DateTime.UtcNow.ToString("HH:mm:ss"), Utilities.GetEnumDescription(err));
                        result = true; // still valid
                    }
                    break;
                }
                // result can still be false here only when no queue matched the name.
                if (!result)
                {
                    reason += string.Format("{0} - *** NOT FOUND *** {1}" + Environment.NewLine, DateTime.UtcNow.ToString("HH:mm:ss"), name);
                    result = false;
                }
            }
            catch (Exception ex)
            {
                reason += string.Format("{0} - *** Failed to reach printer queue *** {1}" + Environment.NewLine, DateTime.UtcNow.ToString("HH:mm:ss"), ex.ExceptionSimpleToString());
                result = false;
            }
            finally
            {
                // Disposes every queue and the server on all paths, including after an exception,
                // then appends the separator.
                if (queues != null) foreach (var q in queues) q.Dispose();
                ps?.Dispose();
                reason += Environment.NewLine + Environment.NewLine + Environment.NewLine;
            }
            return result;
        }

        // Analyze the printer queue and return the error state.
        public static PQ_STATUS GetPrinterQueueError(System.Printing.PrintQueue q)
        {
            // Take the most likely errors first, these can be caused 
            // by the user.
            if (q.IsOutOfPaper)
                return PQ_STATUS.OUT_OF_PAPER;
            else if (q.IsTonerLow)
                return PQ_STATUS.NO_TONER;
            else if (q.IsDoorOpened)
                return PQ_STATUS.DOOR_OPEN;

            // Now the other errors
            else if (q.IsPaperJammed)
                return PQ_STATUS.PAPER_JAMMED;
            else if (q.IsOffline)
                return PQ_STATUS.OFFLINE;
            else if (q.IsOutputBinFull)
                return PQ_STATUS.OUTPUT_BIN_FULL;
            else if (q.HasPaperProblem)
                return PQ_STATUS.PAPER_PROBLEM;
            else if (q.IsOutOfMemory)
                return PQ_STATUS.OUT_OF_MEMORY;
            else if (q.IsServerUnknown)
                return PQ_STATUS.STATUS_NOT_AVAILABLE;
            else if (q.IsInError)
                return PQ_STATUS.PRINTER_ERROR;
            else if (q.IsManualFeedRequired)
                return PQ_STATUS.MANUAL_FEED_REQUIRED;

            // If we get here, the printer should be ok
            return PQ_STATUS.NO_ERROR;
        }

    }
}
