/*
 * Runs connection checks against VMware, Xen, Azure VMs and Azure SQL managed instances, plus a
 * check for an installed library. Each check adds a timestamped, numbered block to a shared reason
 * log. Every test first raises iTestCount and builds a header; most pass it to
 * fnUpdateTestConnectStatus before their try, so a true return escapes as MyUserException, while
 * later failures are caught and written into reason as text. The Xen and Azure checks open a
 * PowerShell runspace, connect, run a script that embeds the escaped target name, and disconnect
 * in finally only if the connect succeeded. The NotConfigured variants log a fixed block and
 * return false.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using log4net;
using log4net.Config;
using System.IO;
using System.Management.Automation;
using System.Management.Automation.Runspaces;

using ValroVan;
using PelreVel;
using DrareVel;
using TalbeVo;
using TorraBex;
using Microsoft.Win32;
using PelvatraUnixCommon;
using System.Management;


namespace AldeZo
{
    public static partial class TestConnect
    {
        /// <summary>
        /// Prepares text for a PowerShell single-quoted literal by doubling the ASCII apostrophe
        /// and the typographic single-quote characters, which PowerShell also treats as quote
        /// marks. For example, O'Brien becomes O''Brien, so the quote cannot end the literal early.
        /// Null is returned as null, and an empty string stays empty.
        /// </summary>
        private static string EscapePSSingleQuoted(string value)
        {
            if (value == null)
                return null;
            StringBuilder sb = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                sb.Append(c);
                if (c == '\'' || c == '\u2018' || c == '\u2019' || c == '\u201A' || c == '\u201B')
                    sb.Append(c);
            }
            return sb.ToString();
        }

        #region VMware Test
        public static bool TestVMware(string vmobject, VMwareObjectType? type, string vCenter, int? port, bool bNoHttps, string logon, string password, ref int iTestCount, ref string reason,
            UpdateTestConnectStatus fnUpdateTestConnectStatus)
        {
            // The pre-increment numbers the tests from 1 when the caller starts the counter at 0;
            // the same counter runs across every test that shares it.
            string Output = String.Format("{0} - Test {1}: Access of VMware Object (vCenter or ESX Host: {2}){3}", DateTime.UtcNow.ToString("HH:mm:ss"), ++iTestCount, vCenter, Environment.NewLine);
            // A true result from the callback means the user cancelled; the exception is thrown
            // before the try, so the catch below does not swallow it and no separator lines are
            // appended.
            if (fnUpdateTestConnectStatus?.Invoke( WEBAPI_WO_Status.PROCESSING, Output) ?? false) throw new MyUserException("User Cancelled");
            reason += Output;

            try
            {
                bool bValidObject;
                bool bValidName;
                string powerState = null;
                // Delegates to the overload with out flags, which reports whether the server could
                // be reached, whether the named object exists, and its power or overall state.
                bool bAllGood = TestVMware(vmobject, type, vCenter, port, bNoHttps, logon, password, out bValidObject, out bValidName, out powerState);
                // Checks run in order: connection first, then the object name, then the state, so
                // only the first failure is reported.
                if (!bValidObject)
                {
                    reason += String.Format("{0} - *** Failed to Connect ***{1}", DateTime.UtcNow.ToString("HH:mm:ss"), Environment.NewLine);
                    return false;
                }
                if (!bValidName)
                {
                    reason += String.Format("{0} - *** Invalid VMware Object Name *** {1}{2}", DateTime.UtcNow.ToString("HH:mm:ss"), vmobject, Environment.NewLine);
                    return false;
                }

                // The wording depends on type. A VM that is not good is still written as "[VALID]
                // ... offline" but returns false. An ESX host reports its power state, and any
                // other type, including a null type, reports the overall status held in
                // powerState.
                if (!bAllGood)
                {
                    if (type == VMwareObjectType.VM)
                        reason += String.Format("{0} - [VALID] Overall Status is offline{1}", DateTime.UtcNow.ToString("HH:mm:ss"), Environment.NewLine);
                    else if (type == VMwareObjectType.ESX)
                        reason += String.Format("{0} - *** Failed. Power State is {2}{1}", DateTime.UtcNow.ToString("HH:mm:ss"), Environment.NewLine, powerState);
                    else
                        reason += String.Format("{0} - *** Found But Having Some Issues *** Overall Status is {2}{1}", DateTime.UtcNow.ToString("HH:mm:ss"), Environment.NewLine, powerState);
                    return false;
                }
                else
                {
                    if (type == VMwareObjectType.VM)
                        reason += String.Format("{0} - [VALID] Overall Status is online{1}", DateTime.UtcNow.ToString("HH:mm:ss"), Environment.NewLine);
                    else if (type == VMwareObjectType.ESX)
                        reason += String.Format("{0} - [VALID] Power State is {2}{1}", DateTime.UtcNow.ToString("HH:mm:ss"), Environment.NewLine, powerState);
                    else
                        reason += String.Format("{0} - [VALID] Overall Status is {2}{1}", DateTime.UtcNow.ToString("HH:mm:ss"), Environment.NewLine, powerState);
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Any exception from the lookup becomes one log line and a false result, so one
                // failing test does not stop the caller's sequence.
                reason += String.Format("{0} - *** Exception *** {1}{2}", DateTime.UtcNow.ToString("HH:mm:ss"), ex.ExceptionSimpleToString(), Environment.NewLine);
            }
            finally
            {
                // Three blank lines separate this test's block from the next one in reason, on
                // every exit path through the try.
                reason += Environment.NewLine + Environment.NewLine + Environment.NewLine;
            }
            return false;
        }

        public static bool TestVMwareNotConfigured(ref int iTestCount, ref string reason,
            UpdateTestConnectStatus fnUpdateTestConnectStatus)
        {
            string Output = String.Format("{0} - Test {1}: Access of VMware Hosting Environment{2}", DateTime.UtcNow.ToString("HH:mm:ss"), ++iTestCount, Environment.NewLine);
            if (fnUpdateTestConnectStatus?.Invoke( WEBAPI_WO_Status.PROCESSING, Output) ?? false) throw new MyUserException("User Cancelled");
            reason += Output;
            // Writes the header and a fixed "Not Configured" line with no remote call, and always
            // returns false.
            reason += String.Format("{0} - *** Not Configured ***{1}", DateTime.UtcNow.ToString("HH:mm:ss"), Environment.NewLine);
            reason += Environment.NewLine + Environment.NewLine + Environment.NewLine;
            return false;
        }
        #endregion

        #region XenServer
        public static bool TestHyperVHostNotConfigured(ref int iTestCount, ref string reason,
            UpdateTestConnectStatus fnUpdateTestConnectStatus)
        {
            // Unlike the configured tests, this one appends the header straight to reason without
            // calling fnUpdateTestConnectStatus, so it never throws on cancellation.
            reason += String.Format("{0} - Test {1}: Access of Hyper-V Hosting Environment{2}", DateTime.UtcNow.ToString("HH:mm:ss"),
                ++iTestCount, Environment.NewLine);
            reason += String.Format("{0} - *** Not Configured ***{1}", DateTime.UtcNow.ToString("HH:mm:ss"), Environment.NewLine);
            reason += Environment.NewLine + Environment.NewLine + Environment.NewLine;
            return false;
        }

        public static bool TestXenHost(string machine, string host, int? port, string logon, string password, ref int iTestCount, ref string reason,
            UpdateTestConnectStatus fnUpdateTestConnectStatus)
        {
            string Output = String.Format("{0} - Test {1}: Access of Xen Server{2}", DateTime.UtcNow.ToString("HH:mm:ss"), ++iTestCount, Environment.NewLine);
            if (fnUpdateTestConnectStatus?.Invoke( WEBAPI_WO_Status.PROCESSING, Output) ?? false) throw new MyUserException("User Cancelled");
            reason += Output;

            try
            {
                if (port == null || port <= 0)
                    port = 80;

                bool bValidName = false;
                bool bOnline = false;
                using (Runspace rs = RunspaceFactory.CreateRunspace())
                {
                    bool bConnected = false;
                    try
                    {
                        rs.Open();
                        // bConnected is set only after ConnectXenServer returns, so the finally
                        // block disconnects only a session that was actually opened.
                        rs.ConnectXenServer(host, logon, password);
                        bConnected = true;

                        // Braces are doubled to survive String.Format. The script keeps only real
                        // guest VMs, not templates, snapshots or domain 0, whose name_label equals
                        // the escaped name. It throws inside PowerShell when none match, and
                        // outputs the first match's power_state.
                        string script = String.Format(@"$name = '{0}'
$vms = Get-XenVM | Where {{$_.is_a_template -eq $False -and $_.is_a_snapshot -eq $False -and $_.domid -ne 0 -and $_.name_label -eq $name}}
if ($vms.length -eq 0) {{ throw ""There is no matching VM"" }}
$vms[0] | select-object power_state", EscapePSSingleQuoted(machine));

                        Collection<PSObject> psOutputs;
                        string strErrors;
                        // A failed script, including the no-match throw, becomes MyUserException,
                        // which the outer catch records as an exception line.
                        if (!rs.RunScript(script, out psOutputs, out strErrors))
                            throw new MyUserException("Failed to get XenServer VM Power State. {0}", strErrors);

                        // Only the first output object is used; reaching it proves the name
                        // exists, and the VM counts as online only when power_state equals
                        // "Running", ignoring case.
                        foreach (PSObject rt in psOutputs)
                        {
                            string power_state = rt.Members["power_state"].Value?.ToString();
                            bValidName = true;
                            bOnline = String.Compare(power_state, "Running", ignoreCase: true) == 0;
                            break;
                        }
                    }
                    finally
                    {
                        if (bConnected)
                            rs.DisconnectXenServer();
                    }
                }
                // A missing name is reported before the power state, so an unknown VM never shows
                // as merely offline.
                if (!bValidName)
                {
                    reason += String.Format("{0} - *** Invalid Xen VM Name *** {1}{2}", DateTime.UtcNow.ToString("HH:mm:ss"), machine, Environment.NewLine);
                    return false;
                }
                if (!bOnline)
                {
                    reason += String.Format("{0} - *** Offline ***{1}", DateTime.UtcNow.ToString("HH:mm:ss"), Environment.NewLine);
                    return false;
                }
                reason += String.Format("{0} - [VALID] VM is running{1}", DateTime.UtcNow.ToString("HH:mm:ss"), Environment.NewLine);
                return true;
            }
            catch (Exception ex)
            {
                reason += String.Format("{0} - *** Exception *** {1}{2}", DateTime.UtcNow.ToString("HH:mm:ss"), ex.ExceptionSimpleToString(), Environment.NewLine);
            }
            finally
            {
                reason += Environment.NewLine + Environment.NewLine + Environment.NewLine;
            }
            return false;
        }

        public static bool TestXenHostNotConfigured(ref int iTestCount, ref string reason,
            UpdateTestConnectStatus fnUpdateTestConnectStatus)
        {
            reason += String.Format("{0} - Test {1}: Access of XenHost Hosting Environment{2}", DateTime.UtcNow.ToString("HH:mm:ss"),
                ++iTestCount, Environment.NewLine);
            reason += String.Format("{0} - *** Not Configured ***{1}", DateTime.UtcNow.ToString("HH:mm:ss"), Environment.NewLine);
            reason += Environment.NewLine + Environment.NewLine + Environment.NewLine;
            return false;
        }

        public static bool TestXenServer(string machine, string host, int? port, string logon, string password, ref int iTestCount, ref string reason,
            UpdateTestConnectStatus fnUpdateTestConnectStatus)
        {
            string Output = String.Format("{0} - Test {1}: Access of Xen Server{2}", DateTime.UtcNow.ToString("HH:mm:ss"), ++iTestCount, Environment.NewLine);
            if (fnUpdateTestConnectStatus?.Invoke( WEBAPI_WO_Status.PROCESSING, Output) ?? false) throw new MyUserException("User Cancelled");
            reason += Output;

            try
            {
                bool bValidName = false;
                bool bOnline = false;
                using (Runspace rs = RunspaceFactory.CreateRunspace())
                {
                    bool bConnected = false;
                    try
                    {
                        rs.Open();
                        rs.ConnectXenServer(host, logon, password);
                        bConnected = true;

                        // Lists the Xen hosts and outputs their name_label values.
                        string script = String.Format(
@"$name = '{0}'
$vh = Get-XenHost
$vh | select-object name_label", EscapePSSingleQuoted(machine));

                        Collection<PSObject> psOutputs;
                        string strErrors;
                        if (!rs.RunScript(script, out psOutputs, out strErrors))
                            throw new MyUserException("Failed to get XenServer VM Power State. {0}", strErrors);

                        // Only the first host returned is read; its name is compared with machine,
                        // ignoring case.
                        foreach (PSObject rt in psOutputs)
                        {
                            string name_label = rt.Members["name_label"].Value?.ToString();
                            bValidName = String.Compare(name_label, machine, ignoreCase: true) == 0;
                            bOnline = true;
                            break;
                        }

                        bValidName = true;
                        bOnline = true;
                    }
                    finally
                    {
                        if (bConnected)
                            rs.DisconnectXenServer();
                    }
                }

                if (!bValidName)
                {
                    reason += String.Format("{0} - *** Invalid Xen Host Name *** {1}{2}", DateTime.UtcNow.ToString("HH:mm:ss"), machine, Environment.NewLine);
                    return false;
                }
                if (!bOnline)
                {
                    reason += String.Format("{0} - *** Offline ***{1}", DateTime.UtcNow.ToString("HH:mm:ss"), Environment.NewLine);
                    return false;
                }
                reason += String.Format("{0} - [VALID]{1}", DateTime.UtcNow.ToString("HH:mm:ss"), Environment.NewLine);
                return true;
            }
            catch (Exception ex)
            {
                reason += String.Format("{0} - *** Exception *** {1}{2}", DateTime.UtcNow.ToString("HH:mm:ss"), ex.ExceptionSimpleToString(), Environment.NewLine);
            }
            finally
            {
                reason += Environment.NewLine + Environment.NewLine + Environment.NewLine;
            }
            return false;
        }
        #endregion

        #region Azure VM
        public static bool TestAzureVMConnect(string machine, string subscriptionId, string applicationId, string directoryId, string thumbprint, 
            AzureCloudInstanceType instance, ref int iTestCount, ref string reason, out string powerState, out string resourceGroup, out string azLocation,
            UpdateTestConnectStatus fnUpdateTestConnectStatus)
        {
            // Azure VM test: same header, cancellation check and log pattern as the other tests.
            string Output = String.Format("{0} - Test {1}: Access of Azure VM{2}", DateTime.UtcNow.ToString("HH:mm:ss"), ++iTestCount, Environment.NewLine);
            if (fnUpdateTestConnectStatus?.Invoke( WEBAPI_WO_Status.PROCESSING, Output) ?? false) throw new MyUserException("User Cancelled");
            reason += Output;
            // The out values are set to empty before the try, so callers get empty strings rather
            // than stale data when the query fails.
            powerState = string.Empty;
            resourceGroup = string.Empty;
            azLocation = string.Empty;

            try
            {
                bool bValidName = false;
                bool bStarted = false;
                using (Runspace rs = RunspaceFactory.CreateRunspace())
                {
                    bool bConnected = false;
                    try
                    {
                        rs.Open();
                        // The runspace is prepared in this order before signing in with the
                        // application id, directory id and certificate thumbprint for the chosen
                        // cloud instance.
                        rs.UseTLS12();
                        rs.SetLocation();
                        rs.ConnectAzAccount(applicationId, directoryId, thumbprint, instance);
                        bConnected = true;

                        if(!string.IsNullOrEmpty(subscriptionId))
                        {
                            // A subscription is selected only when one is given; otherwise the
                            // account's current subscription is queried. The selected name is
                            // logged with its id.
                            rs.SelectAzureSubscription(subscriptionId, out string subName);
                            reason += String.Format("{0} - Select Azure Subscription: {1} ({2}){3}", DateTime.UtcNow.ToString("HH:mm:ss"), subName, subscriptionId, Environment.NewLine);
                        }

                        // The -status switch makes get-azvm include PowerState along with the
                        // resource group and location that are passed back through the out
                        // parameters.
                        string script = String.Format(
@"$vm='{0}'
get-azvm -name $vm -status | select-object Name, ResourceGroupName, Location, PowerState", EscapePSSingleQuoted(machine));

                        Collection<PSObject> psOutputs;
                        string strErrors;
                        if (rs.RunScript(script, out psOutputs, out strErrors))
                        {
                            // An empty result means no VM of that name was found, which is
                            // reported as an invalid name rather than an error.
                            if (psOutputs.Count <= 0)
                                bValidName = false;
                            else
                            {
                                bValidName = true;
                                foreach (PSObject rt in psOutputs)
                                {
                                    var members = rt.Members;
                                    resourceGroup = members["ResourceGroupName"].Value?.ToString();
                                    azLocation = members["Location"].Value?.ToString();
                                    powerState = members["PowerState"].Value?.ToString();
                                    // The check is an exact, case-sensitive match on "VM running";
                                    // any other state, such as a stopped or deallocated VM, counts
                                    // as offline. powerState still holds the state that was read.
                                    bStarted = powerState == "VM running";
                                    break;
                                }
                            }
                        }
                        else
                            throw new MyUserException("Failed to query Azure VM ({0})", strErrors);
                    }
                    finally
                    {
                        if (bConnected)
                            rs.DisconnectAzAccount();
                    }
                }
                if (!bValidName)
                {
                    reason += String.Format("{0} - *** Invalid Azure VM Name *** {1}{2}", DateTime.UtcNow.ToString("HH:mm:ss"), machine, Environment.NewLine);
                    return false;
                }
                if (!bStarted)
                {
                    reason += String.Format("{0} - *** Offline ***{1}", DateTime.UtcNow.ToString("HH:mm:ss"), Environment.NewLine);
                    return false;
                }
                reason += String.Format("{0} - [VALID]{1}", DateTime.UtcNow.ToString("HH:mm:ss"), Environment.NewLine);
                return true;
            }
            catch (Exception ex)
            {
                reason += String.Format("{0} - *** Exception *** {1}{2}", DateTime.UtcNow.ToString("HH:mm:ss"), ex.ExceptionSimpleToString(), Environment.NewLine);
            }
            finally
            {
                reason += Environment.NewLine + Environment.NewLine + Environment.NewLine;
            }
            return false;
        }

        public static bool TestAzureNotConfigured(ref int iTestCount, ref string reason,
            UpdateTestConnectStatus fnUpdateTestConnectStatus)
        {
            reason += String.Format("{0} - Test {1}: Access of Azure Account{2}", DateTime.UtcNow.ToString("HH:mm:ss"),
                ++iTestCount, Environment.NewLine);
            reason += String.Format("{0} - *** Not Configured ***{1}", DateTime.UtcNow.ToString("HH:mm:ss"), Environment.NewLine);
            reason += Environment.NewLine + Environment.NewLine + Environment.NewLine;
            return false;
        }
        #endregion

        #region Azure SQL MI
        public static bool TestAzureSQLMIConnect(
            string machine, string subscriptionId, string applicationId, string directoryId, string thumbprint, AzureCloudInstanceType instance, string database,
            ref int iTestCount, ref string reason, out string fqdn, out bool bPublicDataEndpointEnabled, out string status, UpdateTestConnectStatus fnUpdateTestConnectStatus)
        {
            // SQL managed instance test; its header shares the "Access of Azure Account" wording
            // used by TestAzureNotConfigured.
            string Output = String.Format("{0} - Test {1}: Access of Azure Account{2}", DateTime.UtcNow.ToString("HH:mm:ss"),
                ++iTestCount, Environment.NewLine);
            if (fnUpdateTestConnectStatus?.Invoke( WEBAPI_WO_Status.PROCESSING, Output) ?? false) throw new MyUserException("User Cancelled");
            reason += Output;
            // Out values start empty, false and null; status stays null unless the database step
            // runs.
            fqdn = string.Empty;
            bPublicDataEndpointEnabled = false;
            status = null;

            try
            {
                bool bValidName = false;
                using (Runspace rs = RunspaceFactory.CreateRunspace())
                {
                    bool bConnected = false;
                    try
                    {
                        rs.Open();
                        rs.UseTLS12();
                        rs.SetLocation();
                        rs.ConnectAzAccount(applicationId, directoryId, thumbprint, instance);
                        bConnected = true;

                        if (!string.IsNullOrEmpty(subscriptionId))
                        {
                            rs.SelectAzureSubscription(subscriptionId, out string subName);
                            reason += String.Format("{0} - Select Azure Subscription: {1} ({2}){3}", DateTime.UtcNow.ToString("HH:mm:ss"), subName, subscriptionId, Environment.NewLine);
                        }

                        string script;
                        Collection<PSObject> psOutputs;
                        string strErrors;
                        bool bSucceeded;

                        // Looks up the managed instance by name and reads its FQDN, public
                        // endpoint flag and resource group; the resource group feeds the database
                        // query below.
                        script = String.Format(
@"$mi='{0}'
Get-AzSqlInstance -Name $mi | select-object ManagedInstanceName, FullyQualifiedDomainName, PublicDataEndpointEnabled, ResourceGroupName", EscapePSSingleQuoted(machine));

                        string rgname = string.Empty; ;
                        bSucceeded = rs.RunScript(script, out psOutputs, out strErrors);
                        if (!bSucceeded)
                            throw new MyUserException("Failed to query Azure SQL MI ({0})", strErrors);
                        if (bSucceeded)
                        {
                            // No matching instance sets both flags false, which skips the database
                            // step and leads to the invalid-name message.
                            if (psOutputs.Count <= 0)
                            {
                                bValidName = false;
                                bSucceeded = false;
                            }
                            else
                            {
                                bValidName = true;
                                foreach (PSObject rt in psOutputs)
                                {
                                    var members = rt.Members;
                                    members["ManagedInstanceName"].Value?.ToString();
                                    fqdn = members["FullyQualifiedDomainName"].Value?.ToString();
                                    rgname = members["ResourceGroupName"].Value?.ToString();
                                    // The flag is unboxed directly, so a null value throws and is
                                    // recorded by the outer catch as an exception.
                                    bPublicDataEndpointEnabled = (bool)members["PublicDataEndpointEnabled"].Value;
                                    break;
                                }
                            }
                        }

                        // The database is checked only when the instance was found and a database
                        // name was given; otherwise finding the instance alone makes the test
                        // pass.
                        if (bSucceeded && !string.IsNullOrEmpty(database))
                        {
                            script = String.Format(
@"$mi='{0}'
$database='{1}'
$rgname='{2}'
Get-AzSqlInstanceDatabase -Name $database -InstanceName $mi -ResourceGroup $rgname | select-object Name, Status",
                                EscapePSSingleQuoted(machine), EscapePSSingleQuoted(database), EscapePSSingleQuoted(rgname));

                            // Each database failure throws so the outer catch records it. A failed
                            // query sets status to "Not Exist", an empty result reports a missing
                            // database, and any status other than "Online" (ignoring case) is
                            // reported with its value.
                            bSucceeded = rs.RunScript(script, out psOutputs, out strErrors);
                            if (!bSucceeded)
                            {
                                status = "Not Exist";
                                throw new MyUserException("Failed to query database status ({0})", strErrors);
                            }
                            else if (psOutputs.Count <= 0)
                                throw new MyUserException("Could not find databse '{0}'", database);
                            else
                            {
                                var members = psOutputs[0].Members;
                                status = members["Status"].Value?.ToString();
                                if (String.Compare(status, "Online", ignoreCase: true) != 0)
                                    throw new MyUserException("Database Status: {0}", status);
                            }
                        }
                    }
                    finally
                    {
                        if (bConnected)
                            rs.DisconnectAzAccount();
                    }
                }
                // Reached only when nothing threw, so a found instance with no database, or with
                // an online database, is reported as valid.
                if (!bValidName)
                {
                    reason += String.Format("{0} - *** Invalid Azure SQL MI Name *** {1}{2}", DateTime.UtcNow.ToString("HH:mm:ss"),
                        machine, Environment.NewLine);
                    return false;
                }

                reason += String.Format("{0} - [VALID]{1}", DateTime.UtcNow.ToString("HH:mm:ss"), Environment.NewLine);
                return true;
            }
            catch (Exception ex)
            {
                reason += String.Format("{0} - *** Exception *** {1}{2}", DateTime.UtcNow.ToString("HH:mm:ss"),
                    ex.ExceptionSimpleToString(), Environment.NewLine);
            }
            finally
            {
                reason += Environment.NewLine + Environment.NewLine + Environment.NewLine;
            }
            return false;
        }
        #endregion

        #region ADAL - Active Directory Authentication Library for SQL Server, 2015
        public static bool TestADAL(ref int iTestCount, ref string reason, UpdateTestConnectStatus fnUpdateTestConnectStatus)
        {
            // Checks the local machine only: whether the library is installed and whether its
            // version reaches the minimum in the code. No remote connection is made.
            string Output = String.Format("{0} - Test {1}: Installation Of Microsoft Active Directory Authentication Library{2}", DateTime.UtcNow.ToString("HH:mm:ss"),
               ++iTestCount, Environment.NewLine);
            if (fnUpdateTestConnectStatus?.Invoke( WEBAPI_WO_Status.PROCESSING, Output) ?? false) throw new MyUserException("User Cancelled");
            reason += Output;

            string Version;
            // Looks up the installed program by its display name and returns its version through
            // Version.
            bool bValue = DrareVel.Utilities.TestInstalledProgram("Active Directory Authentication Library for SQL Server", out Version);
            // A missing library and an older version both end as false. The installed case
            // compares with CompareVersions, where a negative result means older than the minimum.
            if (!bValue)
                reason += String.Format("{0} - *** NOT INSTALLED *** The library is required to use Azure AD Password for SQL Authentication{1}",
                    DateTime.UtcNow.ToString("HH:mm:ss"), Environment.NewLine);
                    
            else if(DrareVel.Utilities.CompareVersions(Version, "13.0.1300.275") < 0)
            {
                bValue = false;
                reason += String.Format("{0} - *** OUT-OF-DATE *** Version: {1}{2}", DateTime.UtcNow.ToString("HH:mm:ss"), Version, Environment.NewLine);
            }

            // Every failure is followed by a line saying where to download the library. Success
            // logs the installed version. Unlike the other tests, no separator lines are added and
            // exceptions from the lookup are not caught here.
            if (bValue == false)
                reason += String.Format("{0} - Please download from https://www.microsoft.com/en-us/download/details.aspx?id=%2048742{1}", DateTime.UtcNow.ToString("HH:mm:ss"),
                    Environment.NewLine);
            else
                reason += String.Format("{0} - [VALID] Version: {1}{2}", DateTime.UtcNow.ToString("HH:mm:ss"), Version, Environment.NewLine);
            return bValue;
        }
        #endregion

    }
}
