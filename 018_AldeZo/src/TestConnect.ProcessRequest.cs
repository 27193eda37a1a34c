/*
 * Runs the full connection test for one configured entity found by name and returns a readable
 * report. DoProcessOneTestConnectReqHelper loads the entity, branches on its table type, resolves
 * credentials, and calls the per-protocol Test* helpers, which share the ref test counter, the ref
 * report text and the cancel callback. For Windows and Unix servers, facts the probes discover,
 * such as OS, bitness, time zone and hardware, are written back to the entity and saved.
 * Impersonation or a stored Windows connection set up early is undone in the finally.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Management;
using System.Management.Automation;
using System.Threading;
using System.Text.RegularExpressions;
using System.Net.Sockets;
using System.Security.Principal;
using Microsoft.Win32;
using Oracle.ManagedDataAccess.Client;
using nsoftware.IPWorksSSH;
using log4net;
using PelreVel;
using ValroVan;
using JalroRio;
using QuaroVia.Models;
using NorviRa;
using ZalriLix;
using DrareVel;
using PelvatraOmegaHelperCPP;
using ATMWebApiData;
using TalbeVo;
using TorraBex;
using ATMDll;
using PelvatraUnixCommon;
using MerakiApi;

namespace AldeZo
{
    public static partial class TestConnect
    {
        #region "New Interface"
        /// <summary>
        /// Returns false only when the entity name is unknown or an exception escapes, including a
        /// user cancel; otherwise it returns true even if individual tests failed, so each test's
        /// verdict lives in reason. bUseHeader prefixes a product banner. machine is reused as the
        /// address actually probed and is reassigned per entity type, e.g. to the NETBIOS name or
        /// an alternative IP address.
        /// </summary>
        public static bool DoProcessOneTestConnectReqHelper(string machine, bool bUseHeader, UpdateTestConnectStatus fnUpdateTestConnectStatus, out string reason)
        {
            // Set only when WindowsConnectAs stored a connection, so the finally removes one
            // exactly when one was made.
            bool bWindowsConnectAsSetted = false;
            // Impersonation context for the Windows branch; it stays entered for all later tests
            // of the entity and is left in the finally.
            WrapperImpersonationContext ctx = null;
            // These collect values discovered by the probes; null means not discovered, and only
            // non-null values are written back to the entity near the end of a branch.
            string strOperatingSystem = null;
            bool? bool64BitOS = null;
            string strTimeZone = null;
            bool? boolNoDST = null;
            // Holds a discovered Exchange version only when it differs from the stored one.
            int? exchangeVersion = null;
            // Three states: null when WMI was never tested, which leaves UseWMI untouched at
            // write-back.
            bool? bCanUseWMI = null;
            string cpu = null;
            int? core = null;
            int? processor = null;
            int? memory = null;

            // Assigned before the try so the out parameter has a value even when an exception is
            // caught.
            reason = String.Empty;

            try
            {
                // Starts at 0 because each Test* helper pre-increments it, so the first test in
                // the report is Test 1.
                int test_count = 0;
                if (bUseHeader)
                {
                    // The banner's year comes from local time, while every timestamp in the report
                    // uses UTC.
                    reason = string.Format("{0} {1} Copyright (c) {2} Pelvatra Software\r\n\r\nFor Pelvatra Instant Help 7 by 24 with an Pelvatra engineer, please see https://instanthelp.vendor.example\r\n\r\n",
                        GlobalVariables.ProductName, GlobalVariables.ProductVersion, DateTime.Now.Year);
                }
                else
                {
                    reason = string.Empty;
                }
                // The context stays open for the whole run so entity changes made by the branches
                // can be saved at several points.
                using (QuaroVia.QuaroViaContext db = PelvatraAtlas_COPIA.GetDbContext())
                {
                    EntityTable found = db.GetEntityByName(machine);
                    // An unknown name replaces the report entirely, dropping any banner, and
                    // returns false before any probe runs.
                    if (found == null)
                    {
                        reason = String.Format("Could not find server or device definition ({0})", machine);
                        return false;
                    }
                    // The context lines record the target, the host running the test, the UTC time
                    // and the process's Windows account, so a saved report reads on its own.
                    reason += String.Format("Target Machine:\t\t{0}\r\n\r\n", machine);

                    reason += String.Format("Test At:\t\t\t{0}\r\n\r\n", Environment.MachineName);
                    reason += String.Format("Test Time:\t\t\t{0}\r\n\r\n", DateTime.UtcNow.ToString("ddd, dd MMM yyyy HH:mm:ss (UTC)"));
                    using (WindowsIdentity current = WindowsIdentity.GetCurrent())
                        reason += String.Format("Test User:\t\t\t{0}\r\n\r\n", current.Name);

                    // Windows server branch: pick the address, resolve credentials, impersonate or
                    // store a connection, run the direct or the cloud probe set, then the hosting,
                    // SNMP, Exchange, SQL and Oracle checks, and finally write discovered
                    // properties back.
                    if (found is WindowServerTable)
                    {
                        WindowServerTable server = (found as WindowServerTable);

                        // A NETBIOS name replaces the entity name as the probe address for the
                        // rest of this branch, including the DisconnectAs call in the finally.
                        if (!String.IsNullOrEmpty(server.NETBIOS))
                        {
                            machine = server.NETBIOS;
                            reason += String.Format("Netbios:\t\t\t{0}\r\n\r\n", server.NETBIOS);
                        }
                        else
                        {
                            // Without a NETBIOS name the entity name is probed as entered.
                            machine = server.name;
                        }
                        if (!String.IsNullOrEmpty(server.alias))
                        {
                            reason += String.Format("Alias:\t\t\t{0}\r\n\r\n", server.alias);
                        }

                        // Start empty so a server with neither a named credential nor a logon runs
                        // under the process account.
                        string user = string.Empty;
                        string password = string.Empty;

                        // A named credential from omegacredentials takes precedence over the logon
                        // and password stored on the server. Stored passwords are decrypted with
                        // EncryptOrDecryptPassword, passing the logon first and false as the last
                        // argument.
                        if (!String.IsNullOrEmpty(server.Auth))
                        {
                            OmegaCredentialPasswordTable authCredential = (from m in db.omegacredentials.OfType<OmegaCredentialPasswordTable>() where m.name == server.Auth select m).FirstOrDefault();
                            user = authCredential?.logon;
                            password = Utilities.EncryptOrDecryptPassword(authCredential.logon, authCredential.password, false);
                        }
                        else
                        {
                            user = server.Logon;
                            password = Utilities.EncryptOrDecryptPassword(server.Logon, server.Password, false);
                        }

                        // Without a user, tests run as the process account, which is what the
                        // report shows as the logon.
                        if (String.IsNullOrEmpty(user))
                        {
                            reason += String.Format("Logon As:\t\t\t{0}\\{1}\r\n\r\n", Environment.UserDomainName, Environment.UserName);
                        }
                        else
                        {
                            // Any Impersonation setting other than NONE makes this thread act as
                            // the user; otherwise the credentials are registered against the
                            // machine with WindowsConnectAs instead.
                            if ((server.Impersonation.Int2Enum(OmegaImpersonation.NONE)) != OmegaImpersonation.NONE)
                            {
                                {
                                    string domain;

                                    string strLogon = user;
                                    // strLogon is passed by ref and the domain comes out
                                    // separately, so the context receives the two apart.
                                    Utilities.ParseUserDomain(ref strLogon, out domain);
                                    ctx = new WrapperImpersonationContext(domain, strLogon, password);
                                    // A failed impersonation is reported but does not stop the
                                    // run; ctx stays assigned so the finally still calls Leave.
                                    try
                                    {
                                        if (ctx.Enter(false))
                                        {
                                            reason += String.Format("Impersonation:\t\t\t{0}\r\n\r\n", user);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        reason += String.Format("*** Failed to impersonate logon credential '{0}' ({1})\r\n\r\n", user, ex.ExceptionSimpleToString());
                                    }
                                }
                            }
                            else
                            {
                                // On failure bWindowsConnectAsSetted stays false, so no
                                // DisconnectAs is attempted, and the report shows the process
                                // account as the effective logon.
                                bWindowsConnectAsSetted = WindowsConnectAs.ConnectAs(machine, user, password, WindowsConnectAs.CRED_TYPE.DOMAIN_PASSWORD);
                                if (!bWindowsConnectAsSetted)
                                {
                                    reason += String.Format("Logon As:\t\t\t{0}\\{1}\r\n\r\n", Environment.UserDomainName, Environment.UserName);
                                    reason += String.Format("*** Failed to connect machine with logon credential '{0}'\r\n\r\n", user);
                                }
                                else
                                {
                                    reason += String.Format("Logon As:\t\t\t{0}\r\n\r\n", user);
                                }
                            }
                        }

                        // Filled by the PowerShell and WMI tests through ref parameters; null or
                        // empty means nothing was learned.
                        string strOSArchitecture = string.Empty;
                        bool? bOS64Bit = null;
                        bool? bSSHedOS = null;
                        string time_zone = string.Empty;
                        bool? bDST = null;
                        bool? bIsWS = null;
                        // Servers with no Azure record, or whose Azure record has vpc set, get the
                        // full set of direct Windows probes; other Azure servers are reached only
                        // by ping and PowerShell remoting through their FQDN.
                        bool bLocalMachine = (server.entityazure == null || server.entityazure.vpc);
                        // Set from the legacy security log test: 2 when it returns true, 1
                        // otherwise; only 1 is ever written back.
                        int? reading_option = null;
                        if (bLocalMachine)
                        {
                            // The probes run in a fixed order so test numbers stay stable between
                            // runs: ping, five registry hives, three event logs, the legacy
                            // security log, performance counters, the service control manager and
                            // the admin share.
                            TestPing(machine, server.ping_blocked, server.Timeout, server.Retry, ref test_count, ref reason, fnUpdateTestConnectStatus);
                            TestRegistry(machine, "HKEY_LOCAL_MACHINE", ref test_count, ref reason, fnUpdateTestConnectStatus);
                            TestRegistry(machine, "HKEY_CLASSES_ROOT", ref test_count, ref reason, fnUpdateTestConnectStatus);
                            TestRegistry(machine, "HKEY_CURRENT_USER", ref test_count, ref reason, fnUpdateTestConnectStatus);
                            TestRegistry(machine, "HKEY_USERS", ref test_count, ref reason, fnUpdateTestConnectStatus);
                            TestRegistry(machine, "HKEY_PERFORMANCE_DATA", ref test_count, ref reason, fnUpdateTestConnectStatus);

                            // The event log API counts as usable when the stored version is empty
                            // or at least 6.0; e.g. "6.1" qualifies and "5.2" does not.
                            bool bReadyForEventLogAPI = (String.IsNullOrEmpty(server.version) || Utilities.CompareVersions(server.version, "6.0") >= 0);

                            TestEventLog(machine, server.Logon, password, "System", bReadyForEventLogAPI, ref test_count, ref reason, fnUpdateTestConnectStatus);
                            TestEventLog(machine, server.Logon, password, "Security", bReadyForEventLogAPI, ref test_count, ref reason, fnUpdateTestConnectStatus);
                            TestEventLog(machine, server.Logon, password, "Application", bReadyForEventLogAPI, ref test_count, ref reason, fnUpdateTestConnectStatus);
                            // Its boolean result feeds reading_option below rather than the report
                            // alone.
                            bool bNewSecurityLog = TestLegacySecurityLog(machine, ref test_count, ref reason, fnUpdateTestConnectStatus);
                            reading_option = bNewSecurityLog ? 2 : (int?)1;

                            TestPerfCounter(machine, ref test_count, ref reason, fnUpdateTestConnectStatus);

                            TestSCM(machine, ref test_count, ref reason, fnUpdateTestConnectStatus);
                            TestAdminShare(machine, ref test_count, ref reason, fnUpdateTestConnectStatus);

                            // PowerShell remoting runs before WMI and fills the OS, bitness, time
                            // zone and DST refs; its result later decides whether hardware can be
                            // read over PowerShell when WMI is unavailable.
                            bSSHedOS = TestPSRemoting(machine, server.Logon, password, server.bPSHttps, server.PSPort, false, ref test_count, ref reason, ref strOSArchitecture, ref bOS64Bit, ref time_zone, ref bDST, ref bIsWS, fnUpdateTestConnectStatus, false);

                            // The PowerShell values are captured now because the WMI test below
                            // takes the same ref variables and may change them.
                            if (!String.IsNullOrEmpty(strOSArchitecture))
                            {
                                strOperatingSystem = strOSArchitecture;
                            }
                            if (bOS64Bit.HasValue)
                            {
                                bool64BitOS = bOS64Bit;
                            }
                            if (bDST.HasValue)
                            {
                                strTimeZone = time_zone;
                                boolNoDST = bDST;
                            }

                            // WMI can refine the same values; its outcome is kept in bCanUseWMI
                            // and later fills UseWMI when that is still unset.
                            bCanUseWMI = TestWMI(machine, server.Logon, password, false, ref test_count, ref reason, ref strOSArchitecture, ref bOS64Bit, ref time_zone, ref bDST, ref bIsWS, fnUpdateTestConnectStatus);
                            // Without WMI, audit policies and file audit flags are skipped, and
                            // hardware details come from PowerShell only if remoting worked.
                            if (bCanUseWMI == false)
                            {
                                reason += "\r\n*** WMI Not Available *** SKIPPED Testing Audit Policies Or Setting File Audit Flags";
                                reason += "\r\n\r\n";
                                if (bSSHedOS == true)
                                {
                                    // There is no native API to get CPU architecutre. Have to use ASP CIM

                                    StringExtensions.GetHardwareInfoByPS(machine, server.Logon, password, server.bPSHttps, server.PSPort, ref cpu, ref core, ref processor, ref memory);
                                }
                            }
                            else
                            {
                                // With WMI available, hardware details come from WMI and the audit
                                // checks below run.
                                StringExtensions.GetHardwareInfoByWMI(machine, server.Logon, password, ref cpu, ref core, ref processor, ref memory);

                                List<AuditEnableStatus> list;
                                // Audit settings are read with the resolved user and password, and
                                // the domain controller flag is passed along; list is filled as an
                                // out parameter.
                                TestExtension.TestAuditEnabled(machine, user, password, server.bDomainController == true, out list);
                                if (list.Count > 0)
                                {
                                    foreach (AuditEnableStatus obj in list)
                                    {
                                        // The two logon categories are reported for both success
                                        // and failure auditing, the five categories in the next
                                        // branch for success only, and any other category returned
                                        // is ignored. Settings that are off are prefixed with ***.
                                        if (String.Compare(obj.Category, "AuditAccountLogon", true) == 0 || String.Compare(obj.Category, "AuditLogonEvents", true) == 0)
                                        {
                                            if (!obj.bAuditSuccessEnabled)
                                            {
                                                reason += string.Format("\r\n*** {0} (Success) is not enabled", obj.Category);
                                            }
                                            else
                                            {
                                                reason += string.Format("\r\n{0} (Success) is enabled", obj.Category);
                                            }
                                            if (!obj.bAuditFailureEnabled)
                                            {
                                                reason += string.Format("\r\n*** {0} (Failure) is not enabled", obj.Category);
                                            }
                                            else
                                            {
                                                reason += string.Format("\r\n{0} (Failure) is enabled", obj.Category);
                                            }


                                        }
                                        else if (String.Compare(obj.Category, "AuditAccountManage", true) == 0 || String.Compare(obj.Category, "AuditPolicyChange", true) == 0 ||
                                            String.Compare(obj.Category, "AuditSystemEvents", true) == 0 || String.Compare(obj.Category, "AuditObjectAccess", true) == 0 || String.Compare(obj.Category, "AuditDSAccess", true) == 0)
                                        {
                                            if (!obj.bAuditSuccessEnabled)
                                            {
                                                reason += string.Format("\r\n*** {0} (Success) is not enabled", obj.Category);
                                            }
                                            else
                                            {
                                                reason += string.Format("\r\n{0} (Success) is enabled", obj.Category);
                                            }
                                        }
                                    }
                                    // A blank line closes the audit block only when the list had
                                    // entries.
                                    reason += "\r\n\r\n";
                                }

                                // Each line of FileAuditPaths is one path; every path is tried on
                                // its own so one failure does not stop the rest.
                                if (!String.IsNullOrEmpty(server.FileAuditPaths))
                                {
                                    string[] arFiles = server.FileAuditPaths.ParseStringByNewLine(true, false);
                                    Helper oHelper = new Helper();
                                    foreach (string strFile in arFiles)
                                    {
                                        try
                                        {
                                            // false is passed as the third argument; a false
                                            // return and an exception are both reported as a
                                            // failed file audit.
                                            if (oHelper.SetFileAudit(machine, strFile, false))
                                            {
                                                reason += "\r\n" + string.Format("File Audit Enabled: {0}", strFile);
                                            }
                                            else
                                            {
                                                reason += "\r\n" + string.Format("*** Failed to Set File Audit: {0}", strFile);
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            reason += "\r\n" + string.Format("*** Failed to Set File Audit: {0} ({1})", strFile, ex.ExceptionSimpleToString());
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Cloud servers outside vpc never use WMI here, so UseWMI becomes
                            // false if it was unset.
                            bCanUseWMI = false;
                            // Without an FQDN such a server gets no ping or remoting test, only
                            // the checks that follow.
                            if (!String.IsNullOrEmpty(server.FQDN))
                            {
                                TestPing(server.FQDN, server.ping_blocked, server.Timeout, server.Retry, ref test_count, ref reason, fnUpdateTestConnectStatus);

                                bSSHedOS = TestPSRemoting(server.FQDN, server.Logon, password, server.bPSHttps, server.PSPort, false, ref test_count, ref reason, ref strOSArchitecture, ref bOS64Bit, ref time_zone, ref bDST, ref bIsWS, fnUpdateTestConnectStatus, false);
                                if (bSSHedOS == true)
                                {
                                    // There is no native API to get CPU architecutre. Have to use ASP CIM

                                    StringExtensions.GetHardwareInfoByPS(machine, server.Logon, password, server.bPSHttps, server.PSPort, ref cpu, ref core, ref processor, ref memory);
                                }
                            }
                        }

                        // RDP is tested only when a named RDP credential exists and its logon is
                        // non-empty.
                        if (!String.IsNullOrEmpty(server.RDPAuth))
                        {

                            OmegaCredentialPasswordTable authRDPCredential = (from m in db.omegacredentials.OfType<OmegaCredentialPasswordTable>() where m.name == server.RDPAuth select m).FirstOrDefault();
                            string rdp_user = authRDPCredential?.logon;
                            string rdp_password = Utilities.EncryptOrDecryptPassword(authRDPCredential.logon, authRDPCredential.password, false);

                            if (!String.IsNullOrEmpty(rdp_user))
                            {
                                string connect;
                                // Connect address priority: FQDN, then alternative IP, then
                                // NETBIOS, then the entity name. The first argument to TestRDP is
                                // the NETBIOS name or the entity name.
                                if (!String.IsNullOrEmpty(server.FQDN))
                                {
                                    connect = server.FQDN;
                                }
                                else if (!String.IsNullOrEmpty(server.alternative_ipaddress))
                                {
                                    connect = server.alternative_ipaddress;
                                }
                                else if (!String.IsNullOrEmpty(server.NETBIOS))
                                {
                                    connect = server.NETBIOS;
                                }
                                else
                                {
                                    connect = server.name;
                                }

                                TestRDP((string.IsNullOrEmpty(server.NETBIOS) ? server.name : server.NETBIOS), connect, rdp_user, rdp_password, server.RDPAdminConsole, server.RDPPort, server.RDPUseMSTSC, ref test_count, ref reason, fnUpdateTestConnectStatus);
                            }
                        }



                        // Captures again, because the WMI test or the cloud path may have set
                        // values after the earlier capture; only present values replace the
                        // pending ones.
                        if (!String.IsNullOrEmpty(strOSArchitecture))
                        {
                            strOperatingSystem = strOSArchitecture;
                        }
                        if (bOS64Bit.HasValue)
                        {
                            bool64BitOS = bOS64Bit;
                        }
                        if (bOS64Bit.HasValue)
                        {
                            bool64BitOS = bOS64Bit;
                        }
                        if (bDST.HasValue)
                        {
                            strTimeZone = time_zone;
                            boolNoDST = bDST;
                        }

                        // A cluster name on the server adds a cluster test using the server's
                        // stored logon and the resolved password.
                        if (!String.IsNullOrEmpty(server.cluster))
                        {
                            TestCluster(server.cluster, machine, server.Logon, password, WindowsClusterObjectType.windows, ref test_count, ref reason, fnUpdateTestConnectStatus);
                        }

                        // The hosting environment adds one check of the platform hosting this
                        // server; NONE or an unmapped value adds none.
                        HostingEnvironment hosting_env = server.HostingEnv.Int2Enum(HostingEnvironment.NONE);
                        if (hosting_env == HostingEnvironment.VMWARE)
                        {
                            string name_to_connect;
                            // The VM is sought on the hypervisor by its internal name if set, else
                            // by the entity name.
                            if (!String.IsNullOrEmpty(server.internal_name))
                            {
                                name_to_connect = server.internal_name;
                            }
                            else
                            {
                                name_to_connect = server.name;
                            }
                            string hosting_credential = server.Hosting;
                            // Hosting credential resolution: an empty or "{default}" value, in any
                            // case, falls back to the network group's credential, using "First
                            // Network Group" when the server has no group. A missing group or
                            // credential yields null and a not-configured entry.
                            if (String.IsNullOrEmpty(hosting_credential) || String.Compare(hosting_credential, "{default}", true) == 0)
                            {
                                string gname = String.IsNullOrEmpty(server.network_group) ? "First Network Group" : server.network_group;
                                NetworkGroupTable neggrp = (from m in db.networkgroups where m.name == gname select m).FirstOrDefault();
                                hosting_credential = neggrp?.vmware;
                            }
                            OmegaCredentialVMwareTable vcenter = String.IsNullOrEmpty(hosting_credential) ? null : (from m in db.omegacredentials.OfType<OmegaCredentialVMwareTable>() where m.name == hosting_credential select m).FirstOrDefault();
                            if (vcenter == null)
                            {
                                TestVMwareNotConfigured(ref test_count, ref reason, fnUpdateTestConnectStatus);
                            }
                            else
                            {
                                // Module presence is reported as its own test; its result is not
                                // checked, so TestVMware runs either way.
                                TestPSModuleInstalled("VMware.VimAutomation.Core", ref test_count, ref reason, fnUpdateTestConnectStatus);

                                // password is overwritten here with the hosting credential's
                                // password, and later checks in this branch that read password,
                                // such as Exchange, see this value.
                                password = Utilities.EncryptOrDecryptPassword(vcenter.logon, vcenter.password, false);

                                TestVMware(name_to_connect, null, vcenter.VCenter, vcenter.port, vcenter.bNoHttps, vcenter.logon, password, ref test_count, ref reason, fnUpdateTestConnectStatus);
                            }
                        }
                        else if (hosting_env == HostingEnvironment.XENSERVER)
                        {
                            string name_to_connect;
                            if (!String.IsNullOrEmpty(server.internal_name))
                            {
                                name_to_connect = server.internal_name;
                            }
                            else
                            {
                                name_to_connect = server.name;
                            }
                            string hosting_credential = server.Hosting;
                            // Same default fallback as the VMWARE case, but reading the group's
                            // xenserver credential.
                            if (String.IsNullOrEmpty(hosting_credential) || String.Compare(hosting_credential, "{default}", true) == 0)
                            {
                                string gname = String.IsNullOrEmpty(server.network_group) ? "First Network Group" : server.network_group;
                                NetworkGroupTable neggrp = (from m in db.networkgroups where m.name == gname select m).FirstOrDefault();
                                hosting_credential = neggrp?.xenserver;
                            }
                            OmegaCredentialXenTable xenhost = String.IsNullOrEmpty(hosting_credential) ? null : (from m in db.omegacredentials.OfType<OmegaCredentialXenTable>() where m.name == hosting_credential select m).FirstOrDefault();
                            if (xenhost == null)
                            {
                                TestXenHostNotConfigured(ref test_count, ref reason, fnUpdateTestConnectStatus);
                            }
                            else
                            {
                                // As with VMware, the module test is reported but does not gate
                                // TestXenHost.
                                TestPSModuleInstalled("XenServerPSModule", ref test_count, ref reason, fnUpdateTestConnectStatus);

                                password = Utilities.EncryptOrDecryptPassword(xenhost.Logon, xenhost.Password, false);

                                TestXenHost(name_to_connect, xenhost.XenServer, xenhost.Port, xenhost.Logon, password, ref test_count, ref reason, fnUpdateTestConnectStatus);
                            }
                        }
                        else if (hosting_env == HostingEnvironment.HYPERV)
                        {
                            string hosting_credential = server.Hosting;
                            // Same default fallback, reading the group's hyperv credential; the VM
                            // is identified to the host by machine.
                            if (String.IsNullOrEmpty(hosting_credential) || String.Compare(hosting_credential, "{default}", true) == 0)
                            {
                                string gname = String.IsNullOrEmpty(server.network_group) ? "First Network Group" : server.network_group;
                                NetworkGroupTable neggrp = (from m in db.networkgroups where m.name == gname select m).FirstOrDefault();
                                hosting_credential = neggrp?.hyperv;
                            }
                            OmegaCredentialHyperVTable hypervhost = String.IsNullOrEmpty(hosting_credential) ? null : (from m in db.omegacredentials.OfType<OmegaCredentialHyperVTable>() where m.name == hosting_credential select m).FirstOrDefault();
                            if (hypervhost == null)
                            {
                                TestHyperVHostNotConfigured(ref test_count, ref reason, fnUpdateTestConnectStatus);
                            }
                            else
                            {
                                password = Utilities.EncryptOrDecryptPassword(hypervhost.Logon, hypervhost.Password, false);

                                TestHyperV(hypervhost.HyperVHost, hypervhost.Logon, password, hypervhost.bPSHttps, hypervhost.PSPort, machine, ref test_count, ref reason, fnUpdateTestConnectStatus);
                            }
                        }
                        else if (hosting_env == HostingEnvironment.AZURE)
                        {
                            string hosting_credential = server.Hosting;
                            // Same default fallback, reading the group's azure credential.
                            if (String.IsNullOrEmpty(hosting_credential) || String.Compare(hosting_credential, "{default}", true) == 0)
                            {
                                string gname = String.IsNullOrEmpty(server.network_group) ? "First Network Group" : server.network_group;
                                NetworkGroupTable neggrp = (from m in db.networkgroups where m.name == gname select m).FirstOrDefault();
                                hosting_credential = neggrp?.azure;
                            }
                            OmegaCredentialAzureTable az = string.IsNullOrEmpty(hosting_credential) ? null : (from m in db.omegacredentials.OfType<OmegaCredentialAzureTable>() where m.name == hosting_credential select m).FirstOrDefault();
                            if (az == null)
                            {
                                TestAzureNotConfigured(ref test_count, ref reason, fnUpdateTestConnectStatus);
                            }
                            else if (TestPSModuleInstalled("Az.Compute", ref test_count, ref reason, fnUpdateTestConnectStatus))
                            {
                                TestAzureVMConnect(String.IsNullOrEmpty(server.internal_name) ? server.name : server.internal_name, server.entityazure?.subscription, az.ApplicationId, az.DirectoryId, az.CertificateThumbPrint, az.AzureCloudInstance.Int2Enum(AzureCloudInstanceType.PUBLIC), ref test_count, ref reason, out string FQDN, out string rg, out string loc, fnUpdateTestConnectStatus);
                                // Resource group and location from Azure are stored when either is
                                // non-empty, replacing both fields, and saved at once.
                                if (!String.IsNullOrEmpty(rg) || !String.IsNullOrEmpty(loc))
                                {
                                    server.entityazure.resource_group = rg;
                                    server.entityazure.az_location = loc;
                                    db.SaveChanges();
                                }
                            }
                        }

                        // SNMP uses its own Hosting field with the same default fallback, reading
                        // the group's snmp credential. Both SNMP secrets are decrypted with
                        // SnmpUser as the first argument.
                        if (server.entitysnmp != null)
                        {
                            string hosting_credential = server.entitysnmp.Hosting;
                            if (String.IsNullOrEmpty(hosting_credential) || String.Compare(hosting_credential, "{default}", true) == 0)
                            {
                                string gname = String.IsNullOrEmpty(server.network_group) ? "First Network Group" : server.network_group;
                                NetworkGroupTable neggrp = (from m in db.networkgroups where m.name == gname select m).FirstOrDefault();
                                hosting_credential = neggrp?.snmp;
                            }
                            OmegaCredentialSnmpTable snmp = String.IsNullOrEmpty(hosting_credential) ? null : (from m in db.omegacredentials.OfType<OmegaCredentialSnmpTable>() where m.name == hosting_credential select m).FirstOrDefault();
                            if (snmp == null)
                            {
                                TestSnmpNotConfigured(ref test_count, ref reason, fnUpdateTestConnectStatus);
                            }
                            else
                            {
                                string authPassword = Utilities.EncryptOrDecryptPassword(snmp.SnmpUser, snmp.SnmpAuthPassword, false);
                                string encryptPassword = Utilities.EncryptOrDecryptPassword(snmp.SnmpUser, snmp.SnmpEncryptPassword, false);
                                TestSnmp(machine, snmp.version, snmp.Community, snmp.SnmpUser, authPassword, encryptPassword, snmp.AuthenticationProtocol, snmp.EncryptionAlgorithm, server.entitysnmp.DefaultContextName, snmp.Port, server.Timeout, server.Retry, ref test_count, ref reason, out string sysDisplayName, out string sysObjectId, fnUpdateTestConnectStatus);
                                // The discovered display name and sysObjectId fill only empty
                                // fields, so values already set are kept; the save runs either
                                // way.
                                if (String.IsNullOrEmpty(server.alias))
                                {
                                    server.alias = sysDisplayName;
                                }
                                if (String.IsNullOrEmpty(server.entitysnmp.SysObjectId))
                                {
                                    server.entitysnmp.SysObjectId = sysObjectId;
                                }
                                db.SaveChanges();
                            }
                        }
                        // Exchange connection details come from its sub-record; a missing auth
                        // becomes 0 and a missing SSL flag false.
                        if (server.entityexchange != null)
                        {
                            string BaseObject = (String.IsNullOrEmpty(server.NETBIOS) ? server.name : server.NETBIOS);
                            string Logon = server.Logon;
                            string Password = password;
                            string ConnectionUrl = server.entityexchange.connection_uri;
                            int Auth = server.entityexchange.exchange_auth ?? 0;
                            bool Ssl = server.entityexchange.exchange_ssl ?? false;
                            // A version is kept only when the test passed, returned a value, and
                            // it differs from the stored one.
                            if (TestExchangeServer(BaseObject, Logon, Password, ConnectionUrl, Auth, Ssl, ref test_count, ref reason, out int? version, fnUpdateTestConnectStatus) && version.HasValue)
                            {
                                if (version != server.entityexchange.version)
                                {
                                    exchangeVersion = version;
                                }
                            }
                        }
                        // GetSqlParameters may replace sql with settings resolved for the network
                        // group; false means no usable SQL settings and gives a not-configured
                        // entry.
                        if (server.entitysql != null)
                        {
                            EntitySQLTable sql = server.entitysql;
                            if (!GetSqlParameters(db, server.network_group, ref sql))
                            {
                                TestSQLNotConfigured(ref test_count, ref reason, fnUpdateTestConnectStatus);
                            }
                            else
                            {
                                string BaseObject = (String.IsNullOrEmpty(server.NETBIOS) ? server.name : server.NETBIOS);

                                // The target is base[\instance][,port]; e.g. SRV1 with instance
                                // INST and port 1500 gives SRV1\INST,1500, while port 0 omits the
                                // port part.
                                string connection = BaseObject;
                                if (!String.IsNullOrEmpty(sql.instance))
                                {
                                    connection += "\\" + sql.instance;
                                }
                                if (sql.port > 0)
                                {
                                    connection += string.Format(",{0}", sql.port);
                                }

                                String DecryptedPassword = Utilities.EncryptOrDecryptPassword(sql.Logon, sql.Password, false);
                                WrapperImpersonationContext sqlctx = null;
                                try
                                {
                                    // SQL impersonation applies only when the SQL record has no
                                    // logon of its own and names an impersonation credential.
                                    if (String.IsNullOrEmpty(sql.Logon) && !String.IsNullOrEmpty(sql.impersonation))
                                    {
                                        OmegaCredentialPasswordTable sapCredential = (from m in db.omegacredentials.OfType<OmegaCredentialPasswordTable>() where m.name == sql.impersonation select m).FirstOrDefault();
                                        string domainSql = sapCredential?.logon;
                                        string passwordSql = Utilities.EncryptOrDecryptPassword(sapCredential.logon, sapCredential.password, false);

                                        if (!string.IsNullOrEmpty(domainSql))
                                        {
                                            string domain;

                                            string strLogonSql = domainSql;
                                            Utilities.ParseUserDomain(ref strLogonSql, out domain);
                                            sqlctx = new WrapperImpersonationContext(domain, strLogonSql, passwordSql);

                                            try
                                            {
                                                // A failed Enter is reported, and the SQL tests
                                                // still run under the current identity.
                                                if (sqlctx.Enter(false))
                                                {
                                                    reason += String.Format("SQL Impersonation:\t\t\t{0}\r\n\r\n", sapCredential?.logon);
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                reason += String.Format("*** Failed to impersonate logon credential '{0}' ({1})\r\n\r\n", sapCredential?.logon, ex.ExceptionSimpleToString());
                                            }
                                        }
                                    }
                                    // The primary instance is tested first, then the extra
                                    // instances.
                                    TestSQLServer(connection, sql.database, sql.Logon, DecryptedPassword, sql.TrustServerCertificate, sql.Encrypt, ref test_count, ref reason, fnUpdateTestConnectStatus);

                                    if (server.entitysql.entitysqlotherinstances?.Count > 0)
                                    {
                                        // Extra instances are sorted by instance name so their
                                        // test numbers stay stable between runs.
                                        foreach (EntitySQLOtherInstanceTable other in server.entitysql.entitysqlotherinstances.OrderBy(m => m.instance).ToList())
                                        {
                                            // connection restarts from BaseObject for each
                                            // instance so suffixes from the previous one do not
                                            // accumulate.
                                            connection = BaseObject;
                                            if (!String.IsNullOrEmpty(other.instance))
                                            {
                                                connection += "\\" + other.instance;
                                            }
                                            if (other.port > 0)
                                            {
                                                connection += string.Format(",{0}", other.port);
                                            }

                                            DecryptedPassword = Utilities.EncryptOrDecryptPassword(other.Logon, other.Password, false);
                                            TestSQLServer(connection, other.database, other.Logon, other.Password, other.TrustServerCertificate, other.Encrypt, ref test_count, ref reason, fnUpdateTestConnectStatus);
                                        }
                                    }
                                }
                                finally
                                {
                                    // Leave runs even if a SQL test throws, and its own errors are
                                    // ignored so they cannot mask the original exception.
                                    try { sqlctx?.Leave(); }
                                    catch { };
                                }
                            }
                        }
                        // Oracle targets use BaseObject with each instance's port and service
                        // name; extra instances are sorted by service name.
                        if (server.entityoracle != null)
                        {
                            EntityOracleTable oracle = server.entityoracle;
                            string BaseObject = (String.IsNullOrEmpty(server.NETBIOS) ? server.name : server.NETBIOS);
                            TestOracle(BaseObject, oracle.port, oracle.service_name, oracle.Logon, oracle.Password, ref test_count, ref reason, fnUpdateTestConnectStatus);

                            if (server.entityoracle.entityoracleotherinstances?.Count > 0)
                            {
                                foreach (EntityOracleOtherInstanceTable other in server.entityoracle.entityoracleotherinstances.OrderBy(m => m.service_name).ToList())
                                {
                                    TestOracle(BaseObject, other.port, other.service_name, other.Logon, other.Password, ref test_count, ref reason, fnUpdateTestConnectStatus);
                                }
                            }
                        }

                        // Write-back phase: only values discovered in this run replace stored
                        // properties, each change gets an UPDATED line in the report, and one
                        // SaveChanges at the end persists them.
                        if (!String.IsNullOrEmpty(strOperatingSystem))
                        {
                            server.OS = strOperatingSystem;
                            // The workstation flag is derived from the OS text; an undecided null
                            // result leaves bWS as it was.
                            bool? bWorkstation = StringExtensions.IsWorkstation(strOperatingSystem);
                            if (bWorkstation.HasValue)
                            {
                                server.bWS = bWorkstation;
                            }

                            reason += "\r\nUPDATED Property 'Operating System': " + strOperatingSystem;
                        }
                        if (bool64BitOS.HasValue)
                        {
                            server.b64Bit = bool64BitOS;

                            reason += "\r\nUPDATED Property '64-bit OS': " + (bool64BitOS.Value ? "Yes" : "No");
                        }
                        // When bWS is still unknown, a direct query is tried for servers probed
                        // directly; a failure there is only reported.
                        if (server.bWS == null && bLocalMachine)
                        {
                            try
                            {
                                server.bWS = Helper.IsWorkstation(machine);
                            }
                            catch (Exception ex)
                            {
                                reason += "\r\n*** " + ex.ExceptionSimpleToString();
                            }
                        }
                        if (!String.IsNullOrEmpty(strTimeZone))
                        {
                            server.TZ = strTimeZone;

                            reason += "\r\nUPDATED Property 'Time Zone': " + strTimeZone;
                        }

                        // boolNoDST holds the DST flag as the probes return it, so the stored
                        // bNoDST is its negation: a true reading stores false and reports "Yes".
                        if (boolNoDST.HasValue)
                        {
                            server.bNoDST = boolNoDST == false;

                            reason += "\r\nUPDATED Property 'Daylight Saving Time': " + (boolNoDST == true ? "Yes" : "No");
                        }

                        if (server.bWS.HasValue)
                        {
                            // The subtype string follows bWS, whether it was just discovered or
                            // already stored.
                            server.entity_subtype = server.bWS.Value ? "workstation" : "server";
                        }
                        // Only the fallback reading option 1 is written, and only while
                        // EventLogAPI is 0 or negative; option 2 leaves the setting alone.
                        if (reading_option == 1 && server.EventLogAPI <= 0)
                        {
                            server.EventLogAPI = reading_option.Value;
                            reason += "\r\nUPDATED Property 'Read Windows Event Log': Windows Event Log API";
                        }
                        if (exchangeVersion.HasValue)
                        {
                            server.entityexchange.version = exchangeVersion.Value;
                            // EX_VERSIONS supplies the display name; an index outside the array
                            // still stores the version but adds no report line.
                            if (exchangeVersion >= 0 && exchangeVersion < EX_VERSIONS.Length)
                            {
                                reason += "\r\nUPDATED Property 'Exchange Version': " + EX_VERSIONS[exchangeVersion.Value];
                            }
                        }
                        // UseWMI is filled once; an existing true or false is never overwritten by
                        // a later run.
                        if (server.UseWMI == null)
                        {
                            server.UseWMI = bCanUseWMI;

                            reason += "\r\nUPDATED Property 'WMI Allowed': " + (bCanUseWMI == true ? "Yes" : "No");
                        }
                        if (!string.IsNullOrEmpty(cpu))
                        {
                            server.cpu = cpu;
                            reason += "\r\nUPDATED Property 'Processor Type': " + cpu;
                        }
                        if (core.HasValue)
                        {
                            server.core = core;
                            reason += "\r\nUPDATED Property 'Processor Cores': " + core;
                        }
                        if (processor.HasValue)
                        {
                            server.processor = processor;
                            reason += "\r\nUPDATED Property 'Logical Processors': " + processor;
                        }
                        if (memory.HasValue)
                        {
                            server.memory = memory;
                            reason += "\r\nUPDATED Property 'Physical Memory (MB)': " + memory;
                        }
                        // Saves every property change of the Windows branch in one call.
                        db.SaveChanges();
                    }
                    else if (found is UnixServerTable)
                    {
                        // Unix branch: the address is the FQDN, then the alternative IP, then the
                        // name; credentials are resolved as for Windows. After ping, CommOption
                        // picks the transport probe, then the hosting, SNMP, SQL and Oracle checks
                        // run and discovered properties are saved.
                        UnixServerTable server = (found as UnixServerTable);

                        if (!String.IsNullOrEmpty(server.FQDN))
                        {
                            machine = server.FQDN;
                        }
                        else if (!String.IsNullOrEmpty(server.alternative_ipaddress))
                        {
                            machine = server.alternative_ipaddress;
                        }
                        else
                        {
                            machine = server.name;
                        }
                        string strUser = string.Empty;
                        string strPassword = string.Empty;
                        if (!String.IsNullOrEmpty(server.Auth))
                        {
                            OmegaCredentialPasswordTable authCredential = (from m in db.omegacredentials.OfType<OmegaCredentialPasswordTable>() where m.name == server.Auth select m).FirstOrDefault();
                            strUser = authCredential?.logon;
                            strPassword = Utilities.EncryptOrDecryptPassword(authCredential.logon, authCredential.password, false);
                        }
                        else
                        {
                            strUser = server.Logon;
                            strPassword = Utilities.EncryptOrDecryptPassword(server.Logon, server.Password, false);
                        }
                        TestPing(machine, server.ping_blocked, server.Timeout, server.Retry, ref test_count, ref reason, fnUpdateTestConnectStatus);
                        // Cases match by value, so default covers 1 and any unlisted value even
                        // though 2, 3 and 4 appear after it. 0 selects Telnet with the configured
                        // prompts.
                        switch (server.CommOption)
                        {
                            case 0:
                                {
                                    TestTelnet(machine, strUser, strPassword, server.Port, server.Timeout, server.LogonPrompt, server.PasswordPrompt, server.ShellPrompt, ref test_count, ref reason, fnUpdateTestConnectStatus);
                                    break;
                                }
                            default:
                                {

                                    // Relay hosts take precedence over direct SSH. A "{default}"
                                    // relay list is replaced by the DEFAULT_RELAY_AGENTS value
                                    // from the common configuration before testing, and TestRelay
                                    // then overwrites all discovered OS and hardware values
                                    // through its out parameters.
                                    if (!string.IsNullOrEmpty(server.RelayHosts))
                                    {
                                        OmegaCMDBXEntity omega_cmdb = found.GetEntity(db, true);
                                        if (omega_cmdb.unix != null && omega_cmdb.unix.RelayHosts == "{default}")
                                        {
                                            using (ArgentGSO_DATA.ArgentGSO_DataContext dbGso = ZalriLix.PelvatraGSO_COPIA.GetDbContext())
                                            {
                                                ArgentGSO_DATA.Models.CommonConfigTable conf1_1 = (from m in dbGso.commonconfigs where m.key_name == "DEFAULT_RELAY_AGENTS" select m).FirstOrDefault();
                                                omega_cmdb.unix.RelayHosts = conf1_1?.key_value;
                                            }
                                        }
                                        TestRelay(omega_cmdb, true, out bool? relayCanUseWindowsApi, out strOperatingSystem, out bool64BitOS, out strTimeZone, out boolNoDST, out cpu, out core, out processor, out memory, ref test_count, ref reason, fnUpdateTestConnectStatus);
                                    }
                                    else if (!server.bUsePLink)
                                    {
                                        bool bTestSSH;
                                        // LogonOption 1 passes true as the fourth argument, 2 adds
                                        // the PPK key, and 0 or any other value uses plain
                                        // password logon.
                                        switch (server.LogonOption)
                                        {
                                            case 0:
                                                bTestSSH = TestSSH(machine, strUser, strPassword, false, null, server.Port, server.SSHTimeout, ref test_count, ref reason, fnUpdateTestConnectStatus);
                                                break;
                                            case 1:
                                                bTestSSH = TestSSH(machine, strUser, strPassword, true, null, server.Port, server.SSHTimeout, ref test_count, ref reason, fnUpdateTestConnectStatus);
                                                break;
                                            case 2:
                                                bTestSSH = TestSSH(machine, strUser, strPassword, false, server.PPK, server.Port, server.SSHTimeout, ref test_count, ref reason, fnUpdateTestConnectStatus);
                                                break;
                                            default:
                                                bTestSSH = TestSSH(machine, strUser, strPassword, false, null, server.Port, server.SSHTimeout, ref test_count, ref reason, fnUpdateTestConnectStatus);
                                                break;
                                        }
                                        // The follow-up commands run only after SSH works; each is
                                        // its own call, and its failures are reported without a
                                        // test number.
                                        if (bTestSSH)
                                        {
                                            bool bIsALinuxSystem = false;
                                            bTestSSH = GetLinuxSystemInfoSSH(machine, strUser, strPassword, server.LogonOption == 1, server.PPK, server.Port, server.SSHTimeout, "uname -r -o", out string strResult);
                                            if (!bTestSSH)
                                            {
                                                reason += String.Format("{0} - *** Encounter errors when running 'uname -r -o' ***. {1}\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), strResult);
                                                reason += Environment.NewLine + Environment.NewLine + Environment.NewLine;
                                            }
                                            else
                                            {
                                                // Output containing "linux" in any case marks a
                                                // Linux system, e.g. "5.15.0 GNU/Linux"; anything
                                                // else is reported and no further facts are
                                                // gathered.
                                                if (strResult?.ToLower().IndexOf("linux") >= 0)
                                                {
                                                    bIsALinuxSystem = true;
                                                }
                                                else
                                                {
                                                    reason += String.Format("{0} - *** Not a Linux OS *** ({1})\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), strResult);
                                                }
                                            }
                                            if (bIsALinuxSystem)
                                            {
                                                // The raw uname output becomes the OS property.
                                                strOperatingSystem = strResult;

                                                // Hardware details are read over the same SSH
                                                // settings as the checks around it.
                                                GetLinuxHardwareInfo(machine, strUser, strPassword, server.LogonOption == 1, server.PPK, server.Port, server.SSHTimeout, ref cpu, ref core, ref processor, ref memory);

                                                bTestSSH = GetLinuxSystemInfoSSH(machine, strUser, strPassword, server.LogonOption == 1, server.PPK, server.Port, server.SSHTimeout, "uname -m", out strResult);
                                                if (bTestSSH)
                                                {
                                                    if (!string.IsNullOrEmpty(strResult))
                                                    {
                                                        // Only "x86_64" and "x86_32" set bitness; any other
                                                        // machine type, such as aarch64, leaves it
                                                        // undiscovered.
                                                        if (strResult == "x86_64")
                                                        {
                                                            bool64BitOS = true;
                                                        }
                                                        else if (strResult == "x86_32")
                                                        {
                                                            bool64BitOS = false;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        reason += String.Format("{0} - *** Empty response when running 'uname -m' ***\r\n", DateTime.UtcNow.ToString("HH:mm:ss"));
                                                        reason += Environment.NewLine + Environment.NewLine + Environment.NewLine;
                                                    }
                                                }
                                                else
                                                {
                                                    reason += String.Format("{0} - *** Encounter errors when running 'uname -m' ***. {1}\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), strResult);
                                                    reason += Environment.NewLine + Environment.NewLine + Environment.NewLine;
                                                }
                                                bTestSSH = GetLinuxSystemInfoSSH(machine, strUser, strPassword, server.LogonOption == 1, server.PPK, server.Port, server.SSHTimeout, "date +'%:z %Z'", out strResult);
                                                if (bTestSSH)
                                                {
                                                    if (!string.IsNullOrEmpty(strResult))
                                                    {
                                                        // Both the time zone and the DST flag are taken only
                                                        // when parsing succeeds and yields a flag; otherwise
                                                        // the raw output is reported.
                                                        bTestSSH = Utilities.ParseLinuxTZInfo(strResult, out string strTZ, out bool? bDST);
                                                        if (bTestSSH && bDST.HasValue)
                                                        {

                                                            strTimeZone = strTZ;
                                                            boolNoDST = bDST;
                                                        }
                                                        else
                                                        {
                                                            reason += String.Format("{0} - *** Could not parse output of command \"date +'%:z %Z'\" ***. {1}\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), strResult);
                                                            reason += Environment.NewLine + Environment.NewLine + Environment.NewLine;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        reason += String.Format("{0} - *** Empty response when running \"date +'%:z %Z'\" ***\r\n", DateTime.UtcNow.ToString("HH:mm:ss"));
                                                        reason += Environment.NewLine + Environment.NewLine + Environment.NewLine;
                                                    }
                                                }
                                                else
                                                {
                                                    reason += String.Format("{0} - *** Encounter errors when running \"date +'%:z %Z'\" ***. {1}\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), strResult);
                                                    reason += Environment.NewLine + Environment.NewLine + Environment.NewLine;
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Plink passes the PPK key only for LogonOption 2, plus
                                        // any extra plink parameters.
                                        TestPlink(machine, strUser, strPassword, (server.LogonOption == 2 ? server.PPK : null), server.PlinkOtherParameters, server.Port, server.SSHTimeout, ref test_count, ref reason, fnUpdateTestConnectStatus);
                                    }
                                    break;
                                }
                            case 2:
                            case 3:
                                {
                                    OmegaCMDBXEntity omega_cmdb = found.GetEntity(db, true);

                                    // Cases 2 and 3 use the secure agent test, which, like the
                                    // relay test, overwrites all discovered OS and hardware values
                                    // through its out parameters.
                                    TestSecureAgent(omega_cmdb, true, out bool? agentCanUseWindowsApi, out strOperatingSystem, out bool64BitOS, out strTimeZone, out boolNoDST, out cpu, out core, out processor, out memory, ref test_count, ref reason, fnUpdateTestConnectStatus);
                                    break;
                                }
                            case 4:
                                {
                                    // Without a configured port the default for the comm option is
                                    // used, with OPT_BIN_AGENT as the fallback enum value; the
                                    // comm option itself is passed with OPT_SSH as its fallback.
                                    TestSocket(machine, server.Port ?? server.CommOption.Int2Enum(UnixCommOption.OPT_BIN_AGENT).GetDefaultUnixPort(), server.Timeout, server.CommOption.Int2Enum(UnixCommOption.OPT_SSH), ref test_count, ref reason, fnUpdateTestConnectStatus);
                                    break;
                                }
                        }

                        // Unix hosting covers VMWARE, HYPERV and AZURE; a XENSERVER setting adds
                        // no check here.
                        HostingEnvironment hosting_env = server.HostingEnv.Int2Enum(HostingEnvironment.NONE);
                        if (hosting_env == HostingEnvironment.VMWARE)
                        {
                            string name_to_connect;
                            if (!String.IsNullOrEmpty(server.internal_name))
                            {
                                name_to_connect = server.internal_name;
                            }
                            else
                            {
                                name_to_connect = server.name;
                            }
                            string hosting_credential = server.Hosting;
                            if (String.IsNullOrEmpty(hosting_credential) || String.Compare(hosting_credential, "{default}", true) == 0)
                            {
                                string gname = String.IsNullOrEmpty(server.network_group) ? "First Network Group" : server.network_group;
                                NetworkGroupTable neggrp = (from m in db.networkgroups where m.name == gname select m).FirstOrDefault();
                                hosting_credential = neggrp?.vmware;
                            }
                            OmegaCredentialVMwareTable vcenter = String.IsNullOrEmpty(hosting_credential) ? null : (from m in db.omegacredentials.OfType<OmegaCredentialVMwareTable>() where m.name == hosting_credential select m).FirstOrDefault();
                            if (vcenter == null)
                            {
                                TestVMwareNotConfigured(ref test_count, ref reason, fnUpdateTestConnectStatus);
                            }
                            else
                            {
                                TestPSModuleInstalled("VMware.VimAutomation.Core", ref test_count, ref reason, fnUpdateTestConnectStatus);

                                // strPassword is overwritten with the hosting password; the SQL
                                // and Oracle checks below take passwords from their own records.
                                strPassword = Utilities.EncryptOrDecryptPassword(vcenter.logon, vcenter.password, false);

                                TestVMware(name_to_connect, null, vcenter.VCenter, vcenter.port, vcenter.bNoHttps, vcenter.logon, strPassword, ref test_count, ref reason, fnUpdateTestConnectStatus);
                            }
                        }
                        else if (hosting_env == HostingEnvironment.HYPERV)
                        {
                            string hosting_credential = server.Hosting;
                            if (String.IsNullOrEmpty(hosting_credential) || String.Compare(hosting_credential, "{default}", true) == 0)
                            {
                                string gname = String.IsNullOrEmpty(server.network_group) ? "First Network Group" : server.network_group;
                                NetworkGroupTable neggrp = (from m in db.networkgroups where m.name == gname select m).FirstOrDefault();
                                hosting_credential = neggrp?.hyperv;
                            }
                            OmegaCredentialHyperVTable hypervhost = String.IsNullOrEmpty(hosting_credential) ? null : (from m in db.omegacredentials.OfType<OmegaCredentialHyperVTable>() where m.name == hosting_credential select m).FirstOrDefault();
                            if (hypervhost == null)
                            {
                                TestHyperVHostNotConfigured(ref test_count, ref reason, fnUpdateTestConnectStatus);
                            }
                            else
                            {
                                strPassword = Utilities.EncryptOrDecryptPassword(hypervhost.Logon, hypervhost.Password, false);

                                // The host receives the entity's name rather than the resolved
                                // probe address.
                                TestHyperV(hypervhost.HyperVHost, hypervhost.Logon, strPassword, hypervhost.bPSHttps, hypervhost.PSPort, found.name, ref test_count, ref reason, fnUpdateTestConnectStatus);
                            }
                        }
                        else if (hosting_env == HostingEnvironment.AZURE)
                        {
                            string hosting_credential = server.Hosting;
                            if (String.IsNullOrEmpty(hosting_credential) || String.Compare(hosting_credential, "{default}", true) == 0)
                            {
                                string gname = String.IsNullOrEmpty(server.network_group) ? "First Network Group" : server.network_group;
                                NetworkGroupTable neggrp = (from m in db.networkgroups where m.name == gname select m).FirstOrDefault();
                                hosting_credential = neggrp?.azure;
                            }
                            OmegaCredentialAzureTable az = string.IsNullOrEmpty(hosting_credential) ? null : (from m in db.omegacredentials.OfType<OmegaCredentialAzureTable>() where m.name == hosting_credential select m).FirstOrDefault();
                            if (az == null)
                            {
                                TestAzureNotConfigured(ref test_count, ref reason, fnUpdateTestConnectStatus);
                            }
                            else if (TestPSModuleInstalled("Az.Compute", ref test_count, ref reason, fnUpdateTestConnectStatus))
                            {
                                TestAzureVMConnect(String.IsNullOrEmpty(server.internal_name) ? server.name : server.internal_name, server.entityazure?.subscription, az.ApplicationId, az.DirectoryId, az.CertificateThumbPrint, az.AzureCloudInstance.Int2Enum(AzureCloudInstanceType.PUBLIC), ref test_count, ref reason, out string FQDN, out string rg, out string loc, fnUpdateTestConnectStatus);
                                if (!String.IsNullOrEmpty(rg) || !String.IsNullOrEmpty(loc))
                                {
                                    server.entityazure.resource_group = rg;
                                    server.entityazure.az_location = loc;
                                    db.SaveChanges();
                                }
                            }
                        }


                        // SNMP for Unix uses the same credential fallback and fill-only-empty rule
                        // as for Windows.
                        if (server.entitysnmp != null)
                        {
                            string hosting_credential = server.entitysnmp.Hosting;
                            if (String.IsNullOrEmpty(hosting_credential) || String.Compare(hosting_credential, "{default}", true) == 0)
                            {
                                string gname = String.IsNullOrEmpty(server.network_group) ? "First Network Group" : server.network_group;
                                NetworkGroupTable neggrp = (from m in db.networkgroups where m.name == gname select m).FirstOrDefault();
                                hosting_credential = neggrp?.snmp;
                            }
                            OmegaCredentialSnmpTable snmp = String.IsNullOrEmpty(hosting_credential) ? null : (from m in db.omegacredentials.OfType<OmegaCredentialSnmpTable>() where m.name == hosting_credential select m).FirstOrDefault();
                            if (snmp == null)
                            {
                                TestSnmpNotConfigured(ref test_count, ref reason, fnUpdateTestConnectStatus);
                            }
                            else
                            {
                                string AuthPassword = Utilities.EncryptOrDecryptPassword(snmp.SnmpUser, snmp.SnmpAuthPassword, false);
                                string EncryptPassword = Utilities.EncryptOrDecryptPassword(snmp.SnmpUser, snmp.SnmpEncryptPassword, false);
                                TestSnmp(machine, snmp.version, snmp.Community, snmp.SnmpUser, AuthPassword, EncryptPassword, snmp.AuthenticationProtocol, snmp.EncryptionAlgorithm, server.entitysnmp.DefaultContextName, snmp.Port, server.Timeout, server.Retry, ref test_count, ref reason, out string sysDisplayName, out string sysObjectId, fnUpdateTestConnectStatus);
                                if (String.IsNullOrEmpty(server.alias))
                                {
                                    server.alias = sysDisplayName;
                                }
                                if (String.IsNullOrEmpty(server.entitysnmp.SysObjectId))
                                {
                                    server.entitysnmp.SysObjectId = sysObjectId;
                                }
                                db.SaveChanges();
                            }
                        }

                        if (server.entitysql != null)
                        {
                            EntitySQLTable sql = server.entitysql;
                            if (!GetSqlParameters(db, server.network_group, ref sql))
                            {
                                TestSQLNotConfigured(ref test_count, ref reason, fnUpdateTestConnectStatus);
                            }
                            else
                            {
                                // Unix SQL and Oracle targets use the alternative IP when set,
                                // else the entity name, not the FQDN used by the other probes.
                                string BaseObject = (String.IsNullOrEmpty(server.alternative_ipaddress) ? server.name : server.alternative_ipaddress);
                                string connection = BaseObject;
                                if (!String.IsNullOrEmpty(sql.instance))
                                {
                                    connection += "\\" + sql.instance;
                                }
                                if (sql.port > 0)
                                {
                                    connection += string.Format(",{0}", sql.port);
                                }
                                TestSQLServer(connection, sql.database, sql.Logon, sql.Password, sql.TrustServerCertificate, sql.Encrypt, ref test_count, ref reason, fnUpdateTestConnectStatus);

                                if (server.entitysql.entitysqlotherinstances?.Count > 0)
                                {
                                    foreach (EntitySQLOtherInstanceTable other in server.entitysql.entitysqlotherinstances.OrderBy(m => m.instance).ToList())
                                    {
                                        connection = BaseObject;
                                        if (!String.IsNullOrEmpty(other.instance))
                                        {
                                            connection += "\\" + other.instance;
                                        }
                                        if (other.port > 0)
                                        {
                                            connection += string.Format(",{0}", other.port);
                                        }
                                        TestSQLServer(connection, other.database, other.Logon, other.Password, other.TrustServerCertificate, other.Encrypt, ref test_count, ref reason, fnUpdateTestConnectStatus);
                                    }
                                }
                            }
                        }
                        if (server.entityoracle != null)
                        {
                            EntityOracleTable oracle = server.entityoracle;
                            string BaseObject = (String.IsNullOrEmpty(server.alternative_ipaddress) ? server.name : server.alternative_ipaddress);
                            TestOracle(BaseObject, oracle.port, oracle.service_name, oracle.Logon, oracle.Password, ref test_count, ref reason, fnUpdateTestConnectStatus);

                            if (server.entityoracle.entityoracleotherinstances?.Count > 0)
                            {
                                foreach (EntityOracleOtherInstanceTable other in server.entityoracle.entityoracleotherinstances.OrderBy(m => m.service_name).ToList())
                                {
                                    TestOracle(BaseObject, other.port, other.service_name, other.Logon, other.Password, ref test_count, ref reason, fnUpdateTestConnectStatus);
                                }
                            }
                        }

                        // Same write-back as the Windows branch, without workstation detection and
                        // the Exchange, event log and WMI properties.
                        if (!String.IsNullOrEmpty(strOperatingSystem))
                        {
                            server.OS = strOperatingSystem;

                            reason += "\r\nUPDATED Property 'Operating System': " + strOperatingSystem;
                        }
                        if (bool64BitOS.HasValue)
                        {
                            server.b64Bit = bool64BitOS;

                            reason += "\r\nUPDATED Property '64-bit OS': " + (bool64BitOS.Value ? "Yes" : "No");
                        }

                        if (!String.IsNullOrEmpty(strTimeZone))
                        {
                            server.TZ = strTimeZone;

                            reason += "\r\nUPDATED Property 'Time Zone': " + strTimeZone;
                        }

                        if (boolNoDST.HasValue)
                        {
                            server.bNoDST = boolNoDST == false;

                            reason += "\r\nUPDATED Property 'Daylight Saving Time': " + (boolNoDST == true ? "Yes" : "No");
                        }
                        if (!string.IsNullOrEmpty(cpu))
                        {
                            server.cpu = cpu;
                            reason += "\r\nUPDATED Property 'Processor Type': " + cpu;
                        }
                        if (core.HasValue)
                        {
                            server.core = core;
                            reason += "\r\nUPDATED Property 'Processor Cores': " + core;
                        }
                        if (processor.HasValue)
                        {
                            server.processor = processor;
                            reason += "\r\nUPDATED Property 'Logical Processors': " + processor;
                        }
                        if (memory.HasValue)
                        {
                            server.memory = memory;
                            reason += "\r\nUPDATED Property 'Physical Memory (MB)': " + memory;
                        }
                        db.SaveChanges();
                    }
                    else if (found is IpDeviceTable)
                    {
                        // IP device branch: the address is the alternative IP if set, else the
                        // name; after ping come SNMP, the optional Meraki check and the console
                        // test.
                        IpDeviceTable device = (found as IpDeviceTable);

                        if (!String.IsNullOrEmpty(device.alternative_ipaddress))
                        {
                            machine = device.alternative_ipaddress;
                        }
                        else
                        {
                            machine = device.name;
                        }
                        TestPing(machine, device.ping_blocked, device.Timeout, device.Retry, ref test_count, ref reason, fnUpdateTestConnectStatus);

                        if (device.entitysnmp != null)
                        {
                            string hosting_credential = device.entitysnmp.Hosting;
                            if (String.IsNullOrEmpty(hosting_credential) || String.Compare(hosting_credential, "{default}", true) == 0)
                            {
                                string gname = String.IsNullOrEmpty(device.network_group) ? "First Network Group" : device.network_group;
                                NetworkGroupTable neggrp = (from m in db.networkgroups where m.name == gname select m).FirstOrDefault();
                                hosting_credential = neggrp?.snmp;
                            }
                            OmegaCredentialSnmpTable snmp = String.IsNullOrEmpty(hosting_credential) ? null : (from m in db.omegacredentials.OfType<OmegaCredentialSnmpTable>() where m.name == hosting_credential select m).FirstOrDefault();
                            if (snmp == null)
                            {
                                TestSnmpNotConfigured(ref test_count, ref reason, fnUpdateTestConnectStatus);
                            }
                            else
                            {
                                string authPassword = Utilities.EncryptOrDecryptPassword(snmp.SnmpUser, snmp.SnmpAuthPassword, false);
                                string encryptPassword = Utilities.EncryptOrDecryptPassword(snmp.SnmpUser, snmp.SnmpEncryptPassword, false);
                                TestSnmp(machine, snmp.version, snmp.Community, snmp.SnmpUser, authPassword, encryptPassword, snmp.AuthenticationProtocol, snmp.EncryptionAlgorithm, device.entitysnmp.DefaultContextName, snmp.Port, device.Timeout, device.Retry, ref test_count, ref reason, out string sysDisplayName, out string sysObjectId, fnUpdateTestConnectStatus);

                                // bDeviceChg only adds a closing line break after the UPDATED
                                // lines; the save runs regardless.
                                bool bDeviceChg = false;
                                if (String.IsNullOrEmpty(device.alias))
                                {
                                    device.alias = sysDisplayName;

                                    reason += "\r\nUPDATED Property 'Alias': " + sysDisplayName;
                                    bDeviceChg = true;
                                }
                                if (String.IsNullOrEmpty(device.entitysnmp.SysObjectId))
                                {
                                    device.entitysnmp.SysObjectId = sysObjectId;

                                    reason += "\r\nUPDATED Property 'SysObjectId': " + sysObjectId;
                                    bDeviceChg = true;
                                }
                                if (bDeviceChg)
                                {
                                    reason += "\r\n";
                                }
                                db.SaveChanges();
                            }
                        }

                        // Meraki is tested only when enabled on the device and a global API key is
                        // set; with no key a not-configured entry is written.
                        if (device.bUseMeraki == true)
                        {
                            if (string.IsNullOrEmpty(CommonGlobalVariables.g_MerakiAPIKey))
                            {
                                TestMerakiNotConfigured(ref test_count, ref reason, fnUpdateTestConnectStatus);
                            }
                            else
                            {
                                TestMeraki(device.name, device.alternative_ipaddress, ref test_count, ref reason, fnUpdateTestConnectStatus);
                            }
                        }

                        // Without console settings a not-configured entry is written, with false
                        // as its flag.
                        if (device.ipdeviceconsole == null)
                        {
                            TestDeviceConsoleNotConfigured(false, ref test_count, ref reason, fnUpdateTestConnectStatus);
                        }
                        else
                        {
                            // Shell settings come from the console sub-record; both the login and
                            // the elevation password are decrypted with the device logon. Unmapped
                            // comm and logon options fall back to SSH and password logon.
                            OmegaIpDeviceShell obj = new OmegaIpDeviceShell
                            {
                                Logon = device.Logon,
                                Password = Utilities.EncryptOrDecryptPassword(device.Logon, device.Password, false),
                                CommunicationOpiton = device.ipdeviceconsole.CommOption.Int2Enum(DeviceCommOption.SSH),
                                Port = device.ipdeviceconsole.Port,
                                LogonOption = device.ipdeviceconsole.LogonOption.Int2Enum(UnixLogonOption.LOGON_PSWD),
                                SSHTimeout = device.ipdeviceconsole.SSHTimeout,
                                StepTimeout = device.ipdeviceconsole.StepTimeout,
                                PPK = device.ipdeviceconsole.PPK,
                                PlinkOtherParameters = device.ipdeviceconsole.PlinkOtherParameters,
                                LogonPrompt = device.ipdeviceconsole.LogonPrompt,
                                PasswordPrompt = device.ipdeviceconsole.PasswordPrompt,
                                RequireElevate = device.ipdeviceconsole.RequireElevate,
                                ElevateCommand = device.ipdeviceconsole.ElevateCommand,
                                TerminalCommand = device.ipdeviceconsole.TerminalCommand,
                                TerminalPrompt = device.ipdeviceconsole.TerminalPrompt,
                                ElevatePassword = Utilities.EncryptOrDecryptPassword(device.Logon, device.ipdeviceconsole.ElevatePassword, false),
                                RequireDismissBanner = device.ipdeviceconsole.RequireDismissBanner,
                                ShowMacAddressTable = device.ipdeviceconsole.ShowMacAddressTable,
                                ShowMacAddressMacColumn = device.ipdeviceconsole.ShowMacAddressMacColumn,
                                ShowMacAddressPortColumn = device.ipdeviceconsole.ShowMacAddressPortColumn,
                                ShowARPTable = device.ipdeviceconsole.ShowARPTable,
                                ShowARPMacColumn = device.ipdeviceconsole.ShowARPMacColumn,
                                ShowARPIPColumn = device.ipdeviceconsole.ShowARPIPColumn
                            };
                            // Only BackupCommand_1 is passed to the console test.
                            string BackupCommand = device.ipdevicebackup.BackupCommand_1;

                            // The stored sysObjectId, possibly just discovered above, is passed
                            // when SNMP is configured, else null.
                            TestIpDeviceConsole(machine, device.entitysnmp?.SysObjectId, obj, BackupCommand, ref test_count, ref reason, fnUpdateTestConnectStatus);
                        }
                    }
                    else if (found is AS400ServerTable)
                    {
                        // AS400 branch: the address is the alternative IP, else the name, and it
                        // is pinged first.
                        AS400ServerTable server = (found as AS400ServerTable);

                        if (!String.IsNullOrEmpty(server.alternative_ipaddress))
                        {
                            machine = server.alternative_ipaddress;
                        }
                        else
                        {
                            machine = server.name;
                        }
                        TestPing(machine, server.ping_blocked, server.Timeout, server.Retry, ref test_count, ref reason, fnUpdateTestConnectStatus);

                        string strUser = string.Empty;
                        string strPassword = string.Empty;
                        if (!String.IsNullOrEmpty(server.Auth))
                        {
                            OmegaCredentialPasswordTable authCredential = (from m in db.omegacredentials.OfType<OmegaCredentialPasswordTable>() where m.name == server.Auth select m).FirstOrDefault();
                            strUser = authCredential?.logon;
                            strPassword = Utilities.EncryptOrDecryptPassword(authCredential.logon, authCredential.password, false);
                        }
                        else
                        {
                            strUser = server.Logon;
                            strPassword = Utilities.EncryptOrDecryptPassword(server.Logon, server.Password, false);
                        }
                        // The AS400 test takes address, port and timeout; a host name it reports
                        // that differs from internal_name is stored, saved and listed.
                        TestAS400(machine, server.Port, server.Timeout, ref test_count, ref reason, out string as400Name, fnUpdateTestConnectStatus);
                        if (!string.IsNullOrEmpty(as400Name) && found.internal_name != as400Name)
                        {
                            found.internal_name = as400Name;
                            db.SaveChanges();
                            reason += "\r\nUPDATED Property 'Host Name': " + as400Name;
                        }
                    }
                    else if (found is XenServerTable)
                    {
                        // Two addresses: machine (internal name, else name) identifies the server
                        // to TestXenServer and SNMP, while XenMachine (alternative IP, else name)
                        // is what is pinged and connected to.
                        XenServerTable server = (found as XenServerTable);

                        string XenMachine = string.Empty;
                        if (!String.IsNullOrEmpty(server.internal_name))
                        {
                            machine = server.internal_name;
                        }
                        else
                        {
                            machine = server.name;
                        }
                        if (!String.IsNullOrEmpty(server.alternative_ipaddress))
                        {
                            XenMachine = server.alternative_ipaddress;
                        }
                        else
                        {
                            XenMachine = server.name;
                        }
                        string strUser = string.Empty;
                        string strPassword = string.Empty;
                        if (!String.IsNullOrEmpty(server.Auth))
                        {
                            OmegaCredentialPasswordTable authCredential = (from m in db.omegacredentials.OfType<OmegaCredentialPasswordTable>() where m.name == server.Auth select m).FirstOrDefault();
                            strUser = authCredential?.logon;
                            strPassword = Utilities.EncryptOrDecryptPassword(authCredential.logon, authCredential.password, false);
                        }
                        else
                        {
                            strUser = server.Logon;
                            strPassword = Utilities.EncryptOrDecryptPassword(server.Logon, server.Password, false);
                        }
                        TestPing(XenMachine, server.ping_blocked, server.Timeout, server.Retry, ref test_count, ref reason, fnUpdateTestConnectStatus);
                        TestXenServer(machine, XenMachine, server.Port, strUser, strPassword, ref test_count, ref reason, fnUpdateTestConnectStatus);

                        // SNMP for Xen uses the same fallback and fill-only-empty rule, probing
                        // machine rather than XenMachine.
                        if (server.entitysnmp != null)
                        {
                            string hosting_credential = server.entitysnmp.Hosting;
                            if (String.IsNullOrEmpty(hosting_credential) || String.Compare(hosting_credential, "{default}", true) == 0)
                            {
                                string gname = String.IsNullOrEmpty(server.network_group) ? "First Network Group" : server.network_group;
                                NetworkGroupTable neggrp = (from m in db.networkgroups where m.name == gname select m).FirstOrDefault();
                                hosting_credential = neggrp?.snmp;
                            }
                            OmegaCredentialSnmpTable snmp = String.IsNullOrEmpty(hosting_credential) ? null : (from m in db.omegacredentials.OfType<OmegaCredentialSnmpTable>() where m.name == hosting_credential select m).FirstOrDefault();
                            if (snmp == null)
                            {
                                TestSnmpNotConfigured(ref test_count, ref reason, fnUpdateTestConnectStatus);
                            }
                            else
                            {
                                string authPassword = Utilities.EncryptOrDecryptPassword(snmp.SnmpUser, snmp.SnmpAuthPassword, false);
                                string encryptPassword = Utilities.EncryptOrDecryptPassword(snmp.SnmpUser, snmp.SnmpEncryptPassword, false);
                                TestSnmp(machine, snmp.version, snmp.Community, snmp.SnmpUser, authPassword, encryptPassword, snmp.AuthenticationProtocol, snmp.EncryptionAlgorithm, server.entitysnmp.DefaultContextName, snmp.Port, server.Timeout, server.Retry, ref test_count, ref reason, out string sysDisplayName, out string sysObjectId, fnUpdateTestConnectStatus);
                                if (String.IsNullOrEmpty(server.alias))
                                {
                                    server.alias = sysDisplayName;
                                }
                                if (String.IsNullOrEmpty(server.entitysnmp.SysObjectId))
                                {
                                    server.entitysnmp.SysObjectId = sysObjectId;
                                }
                                db.SaveChanges();
                            }
                        }
                    }
                    else if (found is WindowClusterTable)
                    {
                        // Cluster branch: the internal name, else the name, is the target, with
                        // credentials resolved as elsewhere.
                        WindowClusterTable cluster = found as WindowClusterTable;

                        if (!String.IsNullOrEmpty(cluster.internal_name))
                        {
                            machine = cluster.internal_name;
                        }
                        else
                        {
                            machine = cluster.name;
                        }

                        string strUser = String.Empty;
                        string strPassword = String.Empty;
                        if (!String.IsNullOrEmpty(cluster.Auth))
                        {
                            OmegaCredentialPasswordTable authCredential = (from m in db.omegacredentials.OfType<OmegaCredentialPasswordTable>() where m.name == cluster.Auth select m).FirstOrDefault();
                            strUser = authCredential?.logon;
                            strPassword = Utilities.EncryptOrDecryptPassword(authCredential.logon, authCredential.password, false);
                        }
                        else
                        {
                            strUser = cluster.Logon;
                            strPassword = Utilities.EncryptOrDecryptPassword(cluster.Logon, cluster.Password, false);
                        }
                        // An unmapped cluster type falls back to a Windows cluster.
                        TestCluster(cluster.cluster, machine, strUser, strPassword, cluster.type.Int2Enum(WindowsClusterObjectType.windows), ref test_count, ref reason, fnUpdateTestConnectStatus);
                    }
                    else if (found is PrinterQueueTable)
                    {
                        // Printer branch: the printer tests run inside their own try.
                        PrinterQueueTable printer = found as PrinterQueueTable;

                        try
                        {
                            string strUser = string.Empty;
                            string strPassword = string.Empty;
                            if (!String.IsNullOrEmpty(printer.Auth))
                            {
                                OmegaCredentialPasswordTable authCredential = (from m in db.omegacredentials.OfType<OmegaCredentialPasswordTable>() where m.name == printer.Auth select m).FirstOrDefault();
                                strUser = authCredential?.logon;
                                strPassword = Utilities.EncryptOrDecryptPassword(authCredential.logon, authCredential.password, false);
                            }
                            else
                            {
                                strUser = printer.Logon;
                                strPassword = Utilities.EncryptOrDecryptPassword(printer.Logon, printer.Password, false);
                            }
                            // Derives the computer, the printer name and whether it is published
                            // (shared) from the stored name fields.
                            OmegaCMDBXEntity.GetPrinterInfoHelper(printer.name, printer.internal_name, printer.COMPUTER, printer.LOCAL_NAME, printer.SHARE_NAME, out string localComputer, out string printerName, out bool isPublished);
                            // METHOD 1 uses WMI, 2 PowerShell remoting, and 0 or any other value
                            // the native queue API, which serves only published printers; private
                            // ones fall back to WMI with a note.
                            switch (printer.METHOD)
                            {
                                case 1:
                                    {
                                        TestPrinterByWMI(localComputer, strUser, strPassword, printerName, isPublished, ref test_count, ref reason, fnUpdateTestConnectStatus);

                                        break;
                                    }
                                case 2:
                                    {
                                        TestPrinterByPS(localComputer, strUser, strPassword, printer.bPSHttps, printer.PSPort, printerName, isPublished, ref test_count, ref reason, fnUpdateTestConnectStatus);

                                        break;
                                    }
                                case 0:
                                default:
                                    {
                                        if (isPublished)
                                        {
                                            TestPrinterQueue(localComputer, printerName, isPublished, ref test_count, ref reason, fnUpdateTestConnectStatus);
                                        }
                                        else
                                        {
                                            reason += "\r\n*** Native API is not available for Private Printer. Use WMI instead\r\n";
                                            TestPrinterByWMI(localComputer, strUser, strPassword, printerName, isPublished, ref test_count, ref reason, fnUpdateTestConnectStatus);
                                        }

                                        break;
                                    }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any exception in the printer block, including MyUserException from a
                            // cancel, is reported here as invalid configuration, and the run
                            // continues to return true.
                            reason += String.Format("{0} - *** INVALID CMDB-X Information *** {1}\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), ex.ExceptionSimpleToString());
                        }
                    }
                    else if (found is VMwareObjectTable)
                    {
                        // Type 0 is a VM tested over SSH or plink, then vCenter and optional SNMP;
                        // types 1 to 3 only query vCenter; any other type runs nothing beyond
                        // credential resolution.
                        VMwareObjectTable vm = found as VMwareObjectTable;

                        if (!String.IsNullOrEmpty(vm.alternative_ipaddress))
                        {
                            machine = vm.alternative_ipaddress;
                        }
                        else
                        {
                            machine = vm.name;
                        }
                        string strUser = string.Empty;
                        string strPassword = string.Empty;
                        if (!String.IsNullOrEmpty(vm.Auth))
                        {
                            OmegaCredentialPasswordTable authCredential = (from m in db.omegacredentials.OfType<OmegaCredentialPasswordTable>() where m.name == vm.Auth select m).FirstOrDefault();
                            strUser = authCredential?.logon;
                            strPassword = Utilities.EncryptOrDecryptPassword(authCredential.logon, authCredential.password, false);
                        }
                        else
                        {
                            strUser = vm.Logon;
                            strPassword = Utilities.EncryptOrDecryptPassword(vm.Logon, vm.Password, false);
                        }
                        switch (vm.type)
                        {
                            case 0: //VM
                                {
                                    TestPing(machine, vm.ping_blocked, vm.Timeout, vm.Retry, ref test_count, ref reason, fnUpdateTestConnectStatus);
                                    if (!vm.bUsePLink)
                                    {
                                        // The SSH test becomes a not-configured entry when its
                                        // credential is missing: a user for the password logons
                                        // (0, 1 and others) or a PPK key for option 2.
                                        switch (vm.LogonOption)
                                        {
                                            case 0:
                                            default:
                                                if (String.IsNullOrEmpty(strUser))
                                                {
                                                    TestSSHNotConfigured(ref test_count, ref reason, fnUpdateTestConnectStatus);
                                                }
                                                else
                                                {
                                                    TestSSH(machine, strUser, strPassword, false, null, vm.SSHPort, vm.SSHTimeout, ref test_count, ref reason, fnUpdateTestConnectStatus);
                                                }
                                                break;
                                            case 1:
                                                if (String.IsNullOrEmpty(strUser))
                                                {
                                                    TestSSHNotConfigured(ref test_count, ref reason, fnUpdateTestConnectStatus);
                                                }
                                                else
                                                {
                                                    TestSSH(machine, strUser, strPassword, true, null, vm.SSHPort, vm.SSHTimeout, ref test_count, ref reason, fnUpdateTestConnectStatus);
                                                }
                                                break;
                                            case 2:
                                                if (String.IsNullOrEmpty(vm.PPK))
                                                {
                                                    TestSSHNotConfigured(ref test_count, ref reason, fnUpdateTestConnectStatus);
                                                }
                                                else
                                                {
                                                    TestSSH(machine, strUser, strPassword, false, vm.PPK, vm.SSHPort, vm.SSHTimeout, ref test_count, ref reason, fnUpdateTestConnectStatus);
                                                }
                                                break;
                                        }
                                    }
                                    else if ((vm.LogonOption != 2 && String.IsNullOrEmpty(strUser)) ||
                                        (vm.LogonOption == 2 && String.IsNullOrEmpty(vm.PPK)))
                                    {
                                        TestSSHNotConfigured(ref test_count, ref reason, fnUpdateTestConnectStatus);
                                    }
                                    else
                                    {
                                        TestPlink(machine, strUser, strPassword, (vm.LogonOption == 2 ? vm.PPK : null), vm.PlinkOtherParameters, vm.SSHPort, vm.SSHTimeout, ref test_count, ref reason, fnUpdateTestConnectStatus);
                                    }
                                    // Same hosting fallback as the server branches, reading the
                                    // group's vmware credential.
                                    string hosting_credential = vm.Hosting;
                                    if (String.IsNullOrEmpty(hosting_credential) || String.Compare(hosting_credential, "{default}", true) == 0)
                                    {
                                        string gname = String.IsNullOrEmpty(vm.network_group) ? "First Network Group" : vm.network_group;
                                        NetworkGroupTable neggrp = (from m in db.networkgroups where m.name == gname select m).FirstOrDefault();
                                        hosting_credential = neggrp?.vmware;
                                    }
                                    OmegaCredentialVMwareTable vcenter = String.IsNullOrEmpty(hosting_credential) ? null : (from m in db.omegacredentials.OfType<OmegaCredentialVMwareTable>() where m.name == hosting_credential select m).FirstOrDefault();
                                    if (vcenter == null)
                                    {
                                        TestVMwareNotConfigured(ref test_count, ref reason, fnUpdateTestConnectStatus);
                                    }
                                    else
                                    {
                                        strPassword = string.Empty;
                                        if (!string.IsNullOrEmpty(vcenter?.logon))
                                        {
                                            strPassword = Utilities.EncryptOrDecryptPassword(vcenter.logon, vcenter.password, false);
                                        }
                                        // From here the VM's internal name, if set, replaces the
                                        // address for the vCenter query and the SNMP test below.
                                        if (!String.IsNullOrEmpty(vm.internal_name))
                                        {
                                            machine = vm.internal_name;
                                        }
                                        else
                                        {
                                            machine = vm.name;
                                        }
                                        TestPSModuleInstalled("VMware.VimAutomation.Core", ref test_count, ref reason, fnUpdateTestConnectStatus);

                                        string VCenter;
                                        // vCenter address priority: the credential's VCenter, then
                                        // the VM's alternative IP, then its name.
                                        if (!String.IsNullOrEmpty(vcenter.VCenter))
                                        {
                                            VCenter = vcenter.VCenter;
                                        }
                                        else if (!String.IsNullOrEmpty(vm.alternative_ipaddress))
                                        {
                                            VCenter = vm.alternative_ipaddress;
                                        }
                                        else
                                        {
                                            VCenter = vm.name;
                                        }
                                        strPassword = Utilities.EncryptOrDecryptPassword(vcenter.logon, vcenter.password, false);

                                        // An unmapped type falls back to VM here.
                                        TestVMware(machine, vm.type.Int2Enum(VMwareObjectType.VM), VCenter, vcenter.port, vcenter.bNoHttps, vcenter.logon, strPassword, ref test_count, ref reason, fnUpdateTestConnectStatus);
                                    }
                                    // break leaves this case early, skipping SNMP when the VM has
                                    // no SNMP record or no credential.
                                    if (vm.entitysnmp == null)
                                    {
                                        break;
                                    }
                                    hosting_credential = vm.entitysnmp.Hosting;
                                    if (String.IsNullOrEmpty(hosting_credential) || String.Compare(hosting_credential, "{default}", true) == 0)
                                    {
                                        string gname = String.IsNullOrEmpty(vm.network_group) ? "First Network Group" : vm.network_group;
                                        NetworkGroupTable neggrp = (from m in db.networkgroups where m.name == gname select m).FirstOrDefault();
                                        hosting_credential = neggrp?.snmp;
                                    }
                                    OmegaCredentialSnmpTable snmp = String.IsNullOrEmpty(hosting_credential) ? null : (from m in db.omegacredentials.OfType<OmegaCredentialSnmpTable>() where m.name == hosting_credential select m).FirstOrDefault();
                                    if (snmp == null)
                                    {
                                        TestSnmpNotConfigured(ref test_count, ref reason, fnUpdateTestConnectStatus);
                                        break;
                                    }
                                    string authPassword = Utilities.EncryptOrDecryptPassword(snmp.SnmpUser, snmp.SnmpAuthPassword, false);
                                    string encryptPassword = Utilities.EncryptOrDecryptPassword(snmp.SnmpUser, snmp.SnmpEncryptPassword, false);
                                    // The alias and sysObjectId fill only empty fields, as for
                                    // servers.
                                    TestSnmp(machine, snmp.version, snmp.Community, snmp.SnmpUser, authPassword, encryptPassword, snmp.AuthenticationProtocol, snmp.EncryptionAlgorithm, vm.entitysnmp.DefaultContextName, snmp.Port, vm.Timeout, vm.Retry, ref test_count, ref reason, out string sysDisplayName, out string sysObjectId, fnUpdateTestConnectStatus);
                                    if (String.IsNullOrEmpty(vm.alias))
                                    {
                                        vm.alias = sysDisplayName;
                                    }
                                    if (String.IsNullOrEmpty(vm.entitysnmp.SysObjectId))
                                    {
                                        vm.entitysnmp.SysObjectId = sysObjectId;
                                    }
                                    db.SaveChanges();
                                    break;
                                }
                            case 1:
                            case 2: //vCenter
                            case 3:
                                {
                                    // Types 1 to 3 always query the credential's VCenter with the
                                    // internal name, else the name, as the object.
                                    string Hosting = vm.Hosting;
                                    if (!String.IsNullOrEmpty(vm.internal_name))
                                    {
                                        machine = vm.internal_name;
                                    }
                                    else
                                    {
                                        machine = vm.name;
                                    }
                                    if (String.IsNullOrEmpty(Hosting) || String.Compare(Hosting, "{default}", true) == 0)
                                    {
                                        string gname = String.IsNullOrEmpty(vm.network_group) ? "First Network Group" : vm.network_group;
                                        NetworkGroupTable neggrp = (from m in db.networkgroups where m.name == gname select m).FirstOrDefault();
                                        Hosting = neggrp?.vmware;
                                    }
                                    OmegaCredentialVMwareTable vcenter = String.IsNullOrEmpty(Hosting) ? null : (from m in db.omegacredentials.OfType<OmegaCredentialVMwareTable>() where m.name == Hosting select m).FirstOrDefault();
                                    strPassword = String.Empty;
                                    if (vcenter == null)
                                    {
                                        TestVMwareNotConfigured(ref test_count, ref reason, fnUpdateTestConnectStatus);
                                        break;
                                    }
                                    TestPSModuleInstalled("VMware.VimAutomation.Core", ref test_count, ref reason, fnUpdateTestConnectStatus);
                                    strPassword = Utilities.EncryptOrDecryptPassword(vcenter.logon, vcenter.password, false);

                                    // An unmapped type falls back to vCenter here.
                                    TestVMware(machine, vm.type.Int2Enum(VMwareObjectType.vCenter), vcenter.VCenter, vcenter.port, vcenter.bNoHttps, vcenter.logon, strPassword, ref test_count, ref reason, fnUpdateTestConnectStatus);
                                    break;
                                }
                        }
                    }
                    else if (found is InternetObjectTable)
                    {
                        // Internet branch: the internal name, else the name, is the target and,
                        // for type 0, the URL itself.
                        InternetObjectTable internet = found as InternetObjectTable;

                        if (!String.IsNullOrEmpty(internet.internal_name))
                        {
                            machine = internet.internal_name;
                        }
                        else
                        {
                            machine = internet.name;
                        }
                        string strUser = string.Empty;
                        string strPassword = string.Empty;
                        if (!String.IsNullOrEmpty(internet.Auth))
                        {
                            OmegaCredentialPasswordTable authCredential = (from m in db.omegacredentials.OfType<OmegaCredentialPasswordTable>() where m.name == internet.Auth select m).FirstOrDefault();
                            strUser = authCredential?.logon;
                            strPassword = Utilities.EncryptOrDecryptPassword(authCredential.logon, authCredential.password, false);
                        }
                        else
                        {
                            strUser = internet.Logon;
                            strPassword = Utilities.EncryptOrDecryptPassword(internet.Logon, internet.Password, false);
                        }
                        switch (internet.type)
                        {
                            case 0: //URL
                            default:
                                // proxyUser receives the decrypted proxy password and is passed in
                                // TestURL's proxy password position; it stays null unless both a
                                // proxy server and a proxy user are set.
                                String proxyUser = null;
                                if (!String.IsNullOrEmpty(internet.UrlProxyServer) && !String.IsNullOrEmpty(internet.UrlProxyUser))
                                {
                                    proxyUser = Utilities.EncryptOrDecryptPassword(internet.UrlProxyUser, internet.UrlProxyPassword, false);
                                }

                                TestURL(machine, internet.Port, strUser, strPassword, internet.AuthMode, internet.bAcceptAnyCert, internet.UrlProxyServer, internet.UrlProxyPort, internet.UrlProxyUser, proxyUser, internet.UrlProxyAuthMode, internet.UrlProxySSL, internet.UrlProxyAutoDetect, ref test_count, ref reason, fnUpdateTestConnectStatus);
                                break;
                            case 1: //Email
                                // "IMAP" or "POP3", in any case, picks that protocol; any other
                                // value, empty included, tests SMTP.
                                if (String.Compare(internet.Service, "IMAP", true) == 0)
                                {
                                    TestIMAP(machine, internet.Port, strUser, strPassword, internet.AuthMode, internet.SSLMode, ref test_count, ref reason, fnUpdateTestConnectStatus);
                                }
                                else if (String.Compare(internet.Service, "POP3", true) == 0)
                                {
                                    TestPOP3(machine, internet.Port, strUser, strPassword, internet.AuthMode, internet.SSLMode, ref test_count, ref reason, fnUpdateTestConnectStatus);
                                }
                                else
                                {
                                    TestSMTP(machine, internet.Port, strUser, strPassword, internet.AuthMode, internet.SSLMode, ref test_count, ref reason, fnUpdateTestConnectStatus);
                                }
                                break;
                            case 2: // File Transfer Service
                                // Only "SFTP" uses SFTP; every other value tests FTP with the SSL
                                // mode.
                                if (String.Compare(internet.Service, "SFTP", true) == 0)
                                {
                                    TestSFTP(machine, internet.Port, strUser, strPassword, internet.AuthMode, ref test_count, ref reason, fnUpdateTestConnectStatus);
                                }
                                else
                                {
                                    TestFTP(machine, internet.Port, strUser, strPassword, internet.SSLMode, ref test_count, ref reason, fnUpdateTestConnectStatus);
                                }

                                break;
                        }
                    }
                    else if (found is Office365Table)
                    {
                        // Office 365 branch: the Azure credential is resolved with the same
                        // default fallback, reading the group's azure credential.
                        Office365Table objOffice365 = (found as Office365Table);

                        string hosting_credential = objOffice365.Hosting;
                        if (String.IsNullOrEmpty(hosting_credential) || String.Compare(hosting_credential, "{default}", true) == 0)
                        {
                            string gname = String.IsNullOrEmpty(objOffice365.network_group) ? "First Network Group" : objOffice365.network_group;
                            NetworkGroupTable neggrp = (from m in db.networkgroups where m.name == gname select m).FirstOrDefault();
                            hosting_credential = neggrp?.azure;
                        }
                        OmegaCredentialAzureTable az = string.IsNullOrEmpty(hosting_credential) ? null : (from m in db.omegacredentials.OfType<OmegaCredentialAzureTable>() where m.name == hosting_credential select m).FirstOrDefault();

                        TestOffice365(machine, az.ApplicationId, az.DirectoryId, az.CertificateThumbPrint, az.AzureCloudInstance.Int2Enum(AzureCloudInstanceType.PUBLIC), objOffice365.Organization, objOffice365.SPUrl, ref test_count, ref reason, out string strLicenseNumber, out int iEnabledCount, fnUpdateTestConnectStatus);
                        // SKU and enabled count are saved when a SKU came back and either value
                        // differs from the stored one.
                        if (!String.IsNullOrEmpty(strLicenseNumber) && (objOffice365.SKU != strLicenseNumber || objOffice365.SKUEnabled != iEnabledCount))
                        {
                            objOffice365.SKU = strLicenseNumber;
                            objOffice365.SKUEnabled = iEnabledCount;
                            db.SaveChanges();

                            // n0 formats the count with group separators and no decimals, e.g.
                            // 1,500 under an English culture.
                            reason += string.Format("\r\nUPDATED Property 'SKU': {0} (Licensed: {1:n0})", strLicenseNumber, iEnabledCount);
                        }
                    }
                    else if (found is AzureSQLMITable)
                    {
                        // Azure SQL managed instance branch: FQDN, Port and strValue are filled by
                        // the Azure lookup when it runs, and strValue stays null otherwise.
                        string FQDN = string.Empty;
                        int? Port = null;
                        bool bVmStarted = false;
                        string strValue = null;

                        AzureSQLMITable objAzureSQLMI = (found as AzureSQLMITable);

                        string hosting_credential = objAzureSQLMI.Hosting;
                        if (String.IsNullOrEmpty(hosting_credential) || String.Compare(hosting_credential, "{default}", true) == 0)
                        {
                            string gname = String.IsNullOrEmpty(objAzureSQLMI.network_group) ? "First Network Group" : objAzureSQLMI.network_group;
                            NetworkGroupTable neggrp = (from m in db.networkgroups where m.name == gname select m).FirstOrDefault();
                            hosting_credential = neggrp?.azure;
                        }
                        OmegaCredentialAzureTable az = string.IsNullOrEmpty(hosting_credential) ? null : (from m in db.omegacredentials.OfType<OmegaCredentialAzureTable>() where m.name == hosting_credential select m).FirstOrDefault();
                        if (az == null)
                        {
                            TestAzureNotConfigured(ref test_count, ref reason, fnUpdateTestConnectStatus);
                        }
                        else if (TestPSModuleInstalled("Az.Compute", ref test_count, ref reason, fnUpdateTestConnectStatus))
                        {
                            // On a successful lookup an empty stored FQDN is filled from Azure and
                            // saved; a differing stored one is kept and only a warning is written.
                            if (TestAzureSQLMIConnect(String.IsNullOrEmpty(objAzureSQLMI.internal_name) ? objAzureSQLMI.name : objAzureSQLMI.internal_name, objAzureSQLMI.entityazure.subscription, az.ApplicationId, az.DirectoryId, az.CertificateThumbPrint, az.AzureCloudInstance.Int2Enum(AzureCloudInstanceType.PUBLIC), objAzureSQLMI.database, ref test_count, ref reason, out FQDN, out bVmStarted, out strValue, fnUpdateTestConnectStatus))
                            {
                                if (String.IsNullOrEmpty(objAzureSQLMI.FQDN))
                                {
                                    if (!String.IsNullOrEmpty(FQDN))
                                    {
                                        objAzureSQLMI.FQDN = FQDN;
                                        objAzureSQLMI.Port = Port;
                                        db.SaveChanges();

                                        reason += "\r\nUPDATED Property 'FQDN': " + FQDN;
                                    }
                                }

                                else if (String.Compare(objAzureSQLMI.FQDN, FQDN, true) != 0)
                                {
                                    reason += string.Format("{0} - *** Warning *** Specified FQDN ({1}) does not match what is reported by Azure ({2})\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), objAzureSQLMI.FQDN, FQDN);
                                }
                            }
                        }
                        // Three outcomes: no FQDN means not configured; a database state other
                        // than "online" is reported as a numbered test without connecting;
                        // otherwise a real connection is tried. A null strValue counts as online.
                        if (String.IsNullOrEmpty(objAzureSQLMI.FQDN))
                        {
                            TestAzureSQLNotConfigured(ref test_count, ref reason, fnUpdateTestConnectStatus);
                        }
                        else if (!String.IsNullOrEmpty(strValue) && String.Compare(strValue, "online", true) != 0)
                        {
                            // No helper runs here, so the counter is incremented inline to keep
                            // numbering continuous.
                            reason += string.Format("{0} - Test {1}: Access of Azure SQL Database\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), ++test_count);

                            reason += string.Format("{0} - *** Database Status: {1}\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), strValue);
                        }
                        else
                        {
                            string strUser = String.Empty;
                            string strPassword = String.Empty;


                            // Both Active Directory logon options need the ADAL check first; its
                            // block gets the usual three-line separator here.
                            if (objAzureSQLMI.LogonOption.Int2Enum(SQLMILogonOption.SQLSERVER) == SQLMILogonOption.ADINTEGRATE ||
                                objAzureSQLMI.LogonOption.Int2Enum(SQLMILogonOption.SQLSERVER) == SQLMILogonOption.ADPASS)
                            {
                                TestADAL(ref test_count, ref reason, fnUpdateTestConnectStatus);
                                reason += Environment.NewLine;
                                reason += Environment.NewLine;
                                reason += Environment.NewLine;
                            }


                            strUser = string.Empty;
                            strPassword = string.Empty;
                            if (!String.IsNullOrEmpty(objAzureSQLMI.Auth))
                            {
                                OmegaCredentialPasswordTable authCredential = (from m in db.omegacredentials.OfType<OmegaCredentialPasswordTable>() where m.name == objAzureSQLMI.Auth select m).FirstOrDefault();
                                strUser = authCredential?.logon;
                                strPassword = Utilities.EncryptOrDecryptPassword(authCredential.logon, authCredential.password, false);
                            }
                            else
                            {
                                strUser = objAzureSQLMI.Logon;
                                strPassword = Utilities.EncryptOrDecryptPassword(objAzureSQLMI.Logon, objAzureSQLMI.Password, false);
                            }
                            Port = null;
                            // An explicit endpoint URI wins. Otherwise an FQDN starting with the
                            // machine name plus a dot, but not with machine.public. or
                            // machine.internal., is rewritten by GetAzureSQLMIFqdn, which may also
                            // return a port; e.g. for machine mi1, mi1.x is rewritten and
                            // mi1.public.x is used as stored.
                            if (!String.IsNullOrEmpty(objAzureSQLMI.EndPointUri))
                            {
                                FQDN = objAzureSQLMI.EndPointUri;
                            }
                            else
                            {
                                string machine_prefix = machine.ToLower();
                                FQDN = objAzureSQLMI.FQDN.ToLower();
                                if (FQDN.StartsWith(machine_prefix + ".") && !FQDN.StartsWith(machine_prefix + ".public.") && !FQDN.StartsWith(machine_prefix + ".internal."))
                                {
                                    FQDN = Utilities.GetAzureSQLMIFqdn(machine_prefix, FQDN, objAzureSQLMI.PublicEndPoint, out Port);
                                }
                                else
                                {
                                    FQDN = objAzureSQLMI.FQDN;
                                }
                            }

                            // The port comes from GetAzureSQLMIFqdn when it gave one, else 3342
                            // for a public endpoint and 1433 otherwise.
                            TestAzureSQLConnect(machine, FQDN, Port ?? (objAzureSQLMI.PublicEndPoint ? 3342 : 1433), objAzureSQLMI.LogonOption.Int2Enum(SQLMILogonOption.SQLSERVER), strUser, strPassword, objAzureSQLMI.database, ref test_count, ref reason, fnUpdateTestConnectStatus);
                        }
                    }
                    else if (found is GenericObjectTable)
                    {
                        // Generic branch: internal name, else name, with the object type UUID
                        // selecting the test.
                        GenericObjectTable generic = found as GenericObjectTable;

                        if (!String.IsNullOrEmpty(generic.internal_name))
                        {
                            machine = generic.internal_name;
                        }
                        else
                        {
                            machine = generic.name;
                        }
                        string strUser = string.Empty;
                        string strPassword = string.Empty;
                        if (!String.IsNullOrEmpty(generic.Auth))
                        {
                            OmegaCredentialPasswordTable authCredential = (from m in db.omegacredentials.OfType<OmegaCredentialPasswordTable>() where m.name == generic.Auth select m).FirstOrDefault();
                            strUser = authCredential?.logon;
                            strPassword = Utilities.EncryptOrDecryptPassword(authCredential.logon, authCredential.password, false);
                        }
                        else
                        {
                            strUser = generic.Logon;
                            strPassword = Utilities.EncryptOrDecryptPassword(generic.Logon, generic.Password, false);
                        }
                        TestGeneric(machine, generic.ObjectTypeUUID, strUser, strPassword, ref test_count, ref reason, fnUpdateTestConnectStatus);
                    }
                    else if (found is LinkTable)
                    {
                        // A link tests both ends. Each known endpoint is pinged at its alternative
                        // IP, else its name, with the link's ping settings, and IP devices with
                        // SNMP also get an SNMP test. An unknown endpoint name is pinged as
                        // written with defaults false, 10 and 1.
                        LinkTable link = found as LinkTable;

                        string entity = link.device_1;
                        EntityTable source = db.GetEntityByName(link.device_1);
                        if (source != null)
                        {
                            if (!String.IsNullOrEmpty(source.alternative_ipaddress))
                            {
                                entity = source.alternative_ipaddress;
                            }
                            else
                            {
                                entity = source.name;
                            }
                            TestPing(entity, link.ping_blocked, link.Timeout, link.Retry, ref test_count, ref reason, fnUpdateTestConnectStatus);

                            if (source is IpDeviceTable)
                            {
                                IpDeviceTable device = (source as IpDeviceTable);

                                if (device.entitysnmp != null)
                                {
                                    // The SNMP credential is looked up by the Hosting name alone;
                                    // the network-group fallback used in the other branches does
                                    // not apply here.
                                    OmegaCredentialSnmpTable snmp = String.IsNullOrEmpty(device.entitysnmp.Hosting) ? null : (from m in db.omegacredentials.OfType<OmegaCredentialSnmpTable>() where m.name == device.entitysnmp.Hosting select m).FirstOrDefault();
                                    if (snmp == null)
                                    {
                                        TestSnmpNotConfigured(ref test_count, ref reason, fnUpdateTestConnectStatus);
                                    }
                                    else
                                    {
                                        string authPassword = Utilities.EncryptOrDecryptPassword(snmp.SnmpUser, snmp.SnmpAuthPassword, false);
                                        string encryptPassword = Utilities.EncryptOrDecryptPassword(snmp.SnmpUser, snmp.SnmpEncryptPassword, false);
                                        TestSnmp(entity, snmp.version, snmp.Community, snmp.SnmpUser, authPassword, encryptPassword, snmp.AuthenticationProtocol, snmp.EncryptionAlgorithm, device.entitysnmp.DefaultContextName, snmp.Port, link.Timeout, link.Retry, ref test_count, ref reason, out string sysDisplayName, out string sysObjectId, fnUpdateTestConnectStatus);
                                    }
                                }
                            }
                        }
                        else
                        {
                            TestPing(entity, false, 10, 1, ref test_count, ref reason, fnUpdateTestConnectStatus);
                        }

                        // The second endpoint is handled exactly like the first.
                        entity = link.device_2;
                        EntityTable target = db.GetEntityByName(link.device_2);
                        if (target != null)
                        {
                            if (!String.IsNullOrEmpty(target.alternative_ipaddress))
                            {
                                entity = target.alternative_ipaddress;
                            }
                            else
                            {
                                entity = target.name;
                            }
                            TestPing(entity, link.ping_blocked, link.Timeout, link.Retry, ref test_count, ref reason, fnUpdateTestConnectStatus);

                            if (target is IpDeviceTable)
                            {
                                IpDeviceTable device = (target as IpDeviceTable);

                                if (device.entitysnmp != null)
                                {
                                    OmegaCredentialSnmpTable snmp = String.IsNullOrEmpty(device.entitysnmp.Hosting) ? null : (from m in db.omegacredentials.OfType<OmegaCredentialSnmpTable>() where m.name == device.entitysnmp.Hosting select m).FirstOrDefault();
                                    if (snmp == null)
                                    {
                                        TestSnmpNotConfigured(ref test_count, ref reason, fnUpdateTestConnectStatus);
                                    }
                                    else
                                    {
                                        string authPassword = Utilities.EncryptOrDecryptPassword(snmp.SnmpUser, snmp.SnmpAuthPassword, false);
                                        string encryptPassword = Utilities.EncryptOrDecryptPassword(snmp.SnmpUser, snmp.SnmpEncryptPassword, false);
                                        TestSnmp(entity, snmp.version, snmp.Community, snmp.SnmpUser, authPassword, encryptPassword, snmp.AuthenticationProtocol, snmp.EncryptionAlgorithm, device.entitysnmp.DefaultContextName, snmp.Port, link.Timeout, link.Retry, ref test_count, ref reason, out string sysDisplayName, out string sysObjectId, fnUpdateTestConnectStatus);
                                    }
                                }
                            }
                        }
                        else
                        {
                            TestPing(entity, false, 10, 1, ref test_count, ref reason, fnUpdateTestConnectStatus);
                        }
                    }
                    else if (found is EAPTable)
                    {
                        // EAP entities are tested by name only.
                        TestEAP(found.name, ref test_count, ref reason, fnUpdateTestConnectStatus);
                    }
                }
            }
            catch (MyUserException ex)
            {
                // A user cancel ends the run: its message is appended and false returned, and
                // tests already written stay in the report.
                reason += ex.Message;
                return false;
            }
            catch (Exception ex)
            {
                // Any other exception also ends the run, reported with its message.
                reason += String.Format("Exception error: {0}\r\n\r\n", ex.Message);
                return false;
            }
            finally
            {
                // Cleanup runs on every exit. DisconnectAs uses machine, which the Windows branch
                // set before ConnectAs and does not change afterwards.
                if (bWindowsConnectAsSetted)
                {
                    WindowsConnectAs.DisconnectAs(machine, WindowsConnectAs.CRED_TYPE.DOMAIN_PASSWORD);
                }
                // Errors from Leave are swallowed so cleanup does not replace the result or an
                // exception in flight.
                try { ctx?.Leave(); }
                catch { }
            }

            // Reaching here means the entity was found and its branch ran to the end; individual
            // test outcomes exist only in reason.
            return true;
        }
        #endregion
    }
}
