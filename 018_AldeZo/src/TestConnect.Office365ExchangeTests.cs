/*
 * Runs connectivity checks against Office 365 services, an on-premises Exchange server, locally
 * installed PowerShell modules and VMware objects, each inside a PowerShell runspace. The tests
 * that take a status callback check for cancellation first, where a true return from the callback
 * throws MyUserException. They then number themselves through the shared iTestCount and append
 * timestamped lines to the shared reason text, so the caller builds one running log across several
 * tests. Inputs reach the scripts as runspace variables set through SessionStateProxy rather than
 * being pasted into the script text. TestOffice365 chains four service tests into one log, and the
 * VMware overload that takes connection details opens a vCenter session, delegates to the runspace
 * overload and disconnects afterwards.
 */
using System;
using System.Collections.ObjectModel;
using System.Management.Automation.Runspaces;
using System.Management.Automation;
using System.Security.Cryptography.X509Certificates;
using DrareVel;
using PelreVel;
using ValroVan;
using System.Reflection;
using TalbeVo;
using BelvaNix;
using TorraBex;

namespace AldeZo
{
    public static partial class TestConnect
    {
        /// <summary>
        /// Test the SharePoint Online application.
        /// </summary>
        public static bool TestSharePointOnline(string machine, string applicationId, string thumbprint, string organization, string spUrl, ref int iTestCount, ref string reason, UpdateTestConnectStatus fnUpdateTestConnectStatus)
        {
            // at the start check for a user cancellation
            string sText = String.Format("{0} - Test {1}: Access of SharePoint Online\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), ++iTestCount);
            // A null callback makes the ?. expression null, which is not equal to true, so the
            // test goes on. Only an explicit true return counts as cancellation, and because the
            // heading is appended afterwards, a cancelled test leaves no heading in reason.
            if (fnUpdateTestConnectStatus?.Invoke(WEBAPI_WO_Status.PROCESSING, sText, false) == true)
            {
                throw new MyUserException("User Cancelled");
            }
            reason += sText;

            // Required inputs are checked in a fixed order: application id, organization,
            // SharePoint URL, thumbprint. The first null or empty one is logged as SKIPPED and the
            // test returns false without creating a runspace.
            if (string.IsNullOrEmpty(applicationId))
            {
                reason += String.Format("{0} - *** SKIPPED *** Application Id is not specified\r\n", DateTime.UtcNow.ToString("HH:mm:ss"));
                return false;
            }
            if (string.IsNullOrEmpty(organization))
            {
                reason += String.Format("{0} - *** SKIPPED *** Organization Name is not specified\r\n", DateTime.UtcNow.ToString("HH:mm:ss"));
                return false;
            }
            if (string.IsNullOrEmpty(spUrl))
            {
                reason += String.Format("{0} - *** SKIPPED *** SharePoint URL is not specified\r\n", DateTime.UtcNow.ToString("HH:mm:ss"));
                return false;
            }
            if (string.IsNullOrEmpty(thumbprint))
            {
                reason += String.Format("{0} - *** SKIPPED *** Certificate Thumbprint is not specified\r\n", DateTime.UtcNow.ToString("HH:mm:ss"));
                return false;
            }

            // locally, check if the PowerShell module is installed
            using (Runspace runspace = RunspaceFactory.CreateRunspace())
            {
                bool bRet;

                // The runspace must be open before the module lookup and the variable assignments
                // below. The using block disposes it on every return path, including the early
                // SKIPPED return.
                runspace.Open();
                string moduleName = "SharePointPnPPowerShellOnline";
                // When the module lookup reports failure the test stops here as SKIPPED; on
                // success only the reported version goes into the log.
                if (!runspace.GetInstalledModuleInfo(moduleName, out string sVersion, out string sPath))
                {
                    reason += string.Format("{0} - *** SKIPPED *** PowerShell Module '{1}' is NOT installed\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), moduleName);
                    return false;
                }
                reason += string.Format("{0} - PowerShell Module: {1} ({2})\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), moduleName, sVersion);

                // The four inputs become the PowerShell variables $applicationID, $organization,
                // $thumbprint and $SharePointURL, which the script refers to by name, so their
                // values are never parsed as script text. Renaming one here needs the same change
                // in the script below.
                runspace.SessionStateProxy.SetVariable("applicationID", applicationId);
                runspace.SessionStateProxy.SetVariable("organization", organization);
                runspace.SessionStateProxy.SetVariable("thumbprint", thumbprint);
                runspace.SessionStateProxy.SetVariable("SharePointURL", spUrl);

                // Connects with certificate-based app authentication and disconnects at once, so a
                // successful connect is the whole test; -WarningAction Ignore suppresses warning
                // output from the connect call.
                string psScript = @"Connect-PnPOnline -Url $SharePointURL -ClientId $applicationID -Tenant $organization -Thumbprint $thumbprint -WarningAction Ignore

Disconnect-PnPOnline
";

                Pipeline pipeLine = runspace.CreatePipeline(psScript);
                try
                {
                    // execute script
                    pipeLine.Invoke();

                    // A pipeline that did not reach Completed is reported with a generic failure
                    // line; only a completed run goes on to inspect the error stream.
                    if (pipeLine.PipelineStateInfo.State != PipelineState.Completed)
                    {
                        reason += String.Format("{0} - *** Error *** Failed to connect\r\n", DateTime.UtcNow.ToString("HH:mm:ss"));
                        bRet = false;
                    }
                    else
                    {
                        PipelineReader<object> errorStream = pipeLine.Error;

                        // Completion alone is not success: errors the script recorded without
                        // stopping land in the error stream, and each one is logged before the
                        // test is marked failed.
                        if (errorStream != null && errorStream.Count > 0)
                        {
                            foreach (var psError in errorStream.ReadToEnd())
                                reason += String.Format("{0} - *** Error *** {1}\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), psError.ToString());

                            bRet = false;
                        }
                        else
                        {
                            reason += String.Format("{0} - [VALID]\r\n", DateTime.UtcNow.ToString("HH:mm:ss"));
                            bRet = true;
                        }
                    }
                }
                catch (RuntimeException e)
                {
                    // PowerShell's RuntimeException is caught ahead of the general handler so
                    // script-level failures are labelled Runtime Error while anything else is
                    // labelled Exception. Both handlers end the test with false.
                    reason += String.Format("{0} - *** Runtime Error *** {1}\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), e.ExceptionSimpleToString());
                    return false;
                }
                catch (Exception e)
                {
                    reason += String.Format("{0} - *** Exception *** {1}\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), e.ExceptionSimpleToString());
                    return false;
                }

                // Every path through the try that does not return assigns bRet, and the using
                // block disposes the runspace after this return.
                return bRet;
            }
        }


        /// <summary>
        /// Test the Microsoft Teams (Office 365) application.
        /// </summary>
        public static bool TestMicrosoftTeams(string machine, string applicationId, string directoryId, string thumbprint, ref int iTestCount, ref string reason, UpdateTestConnectStatus fnUpdateTestConnectStatus)
        {
            // at the start check for a user cancellation
            string sText = String.Format("{0} - Test {1}: Access of Microsoft Teams\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), ++iTestCount);
            if (fnUpdateTestConnectStatus?.Invoke(WEBAPI_WO_Status.PROCESSING, sText, false) == true)
            {
                throw new MyUserException("User Cancelled");
            }
            reason += sText;

            // Here the directory id takes the place of organization and URL. Inputs are checked in
            // the order application id, directory id, thumbprint, and the first missing one ends
            // the test as SKIPPED.
            if (string.IsNullOrEmpty(applicationId))
            {
                reason += String.Format("{0} - *** SKIPPED *** Application Id is not specified\r\n", DateTime.UtcNow.ToString("HH:mm:ss"));
                return false;
            }
            if (string.IsNullOrEmpty(directoryId))
            {
                reason += String.Format("{0} - *** SKIPPED *** Tenant or Directory Id is not specified\r\n", DateTime.UtcNow.ToString("HH:mm:ss"));
                return false;
            }
            if (string.IsNullOrEmpty(thumbprint))
            {
                reason += String.Format("{0} - *** SKIPPED *** Certificate Thumbprint is not specified\r\n", DateTime.UtcNow.ToString("HH:mm:ss"));
                return false;
            }

            // locally, check if the PowerShell module is installed
            using (Runspace runspace = RunspaceFactory.CreateRunspace())
            {
                bool bRet;

                runspace.Open();
                string moduleName = "MicrosoftTeams";
                if (!runspace.GetInstalledModuleInfo(moduleName, out string sVersion, out string sPath))
                {
                    reason += string.Format("{0} - *** SKIPPED *** PowerShell Module '{1}' is NOT installed\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), moduleName);
                    return false;
                }
                reason += string.Format("{0} - Found installed PowerShell Module '{1}' (Version: {2})\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), moduleName, sVersion);

                runspace.SessionStateProxy.SetVariable("applicationID", applicationId);
                // The directory id is exposed to the script as $tenantID, matching the -TenantId
                // argument below.
                runspace.SessionStateProxy.SetVariable("tenantID", directoryId);
                runspace.SessionStateProxy.SetVariable("thumbprint", thumbprint);

                // Authenticates with the certificate thumbprint and application id, then
                // disconnects right away so a successful test leaves no open session.
                string psScript = @"Connect-MicrosoftTeams -CertificateThumbPrint $thumbprint -ApplicationId $applicationID -TenantId $tenantID

Disconnect-MicrosoftTeams
";


                Pipeline pipeLine = runspace.CreatePipeline(psScript);
                try
                {
                    // execute script
                    pipeLine.Invoke();

                    if (pipeLine.PipelineStateInfo.State != PipelineState.Completed)
                    {
                        reason += String.Format("{0} - *** Error *** Failed to connect\r\n", DateTime.UtcNow.ToString("HH:mm:ss"));
                        bRet = false;
                    }
                    else
                    {
                        PipelineReader<object> errorStream = pipeLine.Error;

                        // Error-stream handling matches the SharePoint test: any recorded error
                        // fails the test even when the pipeline completed.
                        if (errorStream != null && errorStream.Count > 0)
                        {
                            foreach (var psError in errorStream.ReadToEnd())
                                reason += String.Format("{0} - *** Error *** {1}\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), psError.ToString());

                            bRet = false;
                        }
                        else
                        {
                            reason += String.Format("{0} - [VALID]\r\n", DateTime.UtcNow.ToString("HH:mm:ss"));
                            bRet = true;
                        }
                    }
                }
                catch (RuntimeException e)
                {
                    reason += String.Format("{0} - *** Runtime Error *** {1}\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), e.ExceptionSimpleToString());
                    return false;
                }
                catch (Exception e)
                {
                    reason += String.Format("{0} - *** Exception *** {1}\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), e.ExceptionSimpleToString());
                    return false;
                }

                return bRet;
            }
        }


        /// <summary>
        /// Test the Office 365 (Azure AD, Exchange Online, SharePoint Online, and Microsoft Teams) application.
        /// </summary>
        public static bool TestOffice365(string machine, string applicationId, string directoryId, string thumbprint, AzureCloudInstanceType instance, string organization, string spUrl, ref int iTestCount, ref string reason, out string SDK, out int SDKEnabled, UpdateTestConnectStatus fnUpdateTestConnectStatus)
        {
            // The four sub-tests share iTestCount and reason, so their numbering continues and
            // their output accumulates in one log. SDK and SDKEnabled come only from the Azure AD
            // test.
            var bAzureAD = TestAzureAD(machine, applicationId, directoryId, thumbprint, instance, organization, ref iTestCount, ref reason, out SDK, out SDKEnabled, fnUpdateTestConnectStatus);

            // Three line breaks separate each sub-test's section of the log.
            reason += Environment.NewLine + Environment.NewLine + Environment.NewLine;
            var bEAP = TestExchangeOnline(machine, applicationId, thumbprint, organization, spUrl, ref iTestCount, ref reason, fnUpdateTestConnectStatus);

            reason += Environment.NewLine + Environment.NewLine + Environment.NewLine;
            var bSharePointOnline = TestSharePointOnline(machine, applicationId, thumbprint, organization, spUrl, ref iTestCount, ref reason, fnUpdateTestConnectStatus);

            reason += Environment.NewLine + Environment.NewLine + Environment.NewLine;
            var bMTeams = TestMicrosoftTeams(machine, applicationId, directoryId, thumbprint, ref iTestCount, ref reason, fnUpdateTestConnectStatus);

            reason += Environment.NewLine + Environment.NewLine + Environment.NewLine;

            // Each sub-test has already run into its own variable, so every service is tested and
            // logged even after an earlier failure, and the result is true only if all four
            // passed. A MyUserException from any sub-test's cancellation check propagates and
            // stops the ones after it.
            return bAzureAD & bEAP & bSharePointOnline & bMTeams;
        }


        /// <summary>
        /// Test the Generic application.
        /// </summary>
        public static bool TestGeneric(string machine, Guid objectUUID, string logon, string password, ref int iTestCount, ref string reason, UpdateTestConnectStatus fnUpdateTestConnectStatus)
        {
            // at the start check for a user cancellation
            if (fnUpdateTestConnectStatus?.Invoke(WEBAPI_WO_Status.PROCESSING, "Generic", false) == true)
            {
                throw new MyUserException("User Cancelled");
            }

            // The counter increments only here, after the cancellation check, so cancelling leaves
            // iTestCount unchanged. The callback received the bare label "Generic" rather than the
            // formatted heading the other tests pass.
            reason += String.Format("{0} - Test {1}: Access of Generic Object\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), ++iTestCount);
            reason += String.Format("{0} - *** NOT TESTED *** \r\n", DateTime.UtcNow.ToString("HH:mm:ss"));

            reason += Environment.NewLine + Environment.NewLine + Environment.NewLine;
            // No connection is attempted, so this test always returns false.
            return false;
        }

        /// <summary>
        /// Test the - Enterprise Application Proxy - application.
        /// </summary>
        public static bool TestEAP(string machine, ref int iTestCount, ref string reason, UpdateTestConnectStatus fnUpdateTestConnectStatus)
        {
            // at the start check for a user cancellation
            String sText = String.Format("{0} - Test {1}: Access of Enterprise Application Object\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), ++iTestCount);
            if (fnUpdateTestConnectStatus?.Invoke(WEBAPI_WO_Status.PROCESSING, sText, false) == true)
            {
                throw new MyUserException("User Cancelled");
            }
            reason += sText;

            // Enterprise application objects are only recorded as NOT TESTED and always report
            // false; unlike TestGeneric, no trailing separator is appended.
            reason += String.Format("{0} - *** NOT TESTED *** \r\n", DateTime.UtcNow.ToString("HH:mm:ss"));
            return false;
        }


        /// <summary>
        /// Records an Exchange Server entry as Not Configured so the log still numbers and lists
        /// it, and always returns false.
        /// </summary>
        public static bool TestExchangeNotConfigured(ref int iTestCount, ref string reason, UpdateTestConnectStatus fnUpdateTestConnectStatus)
        {
            // at the start check for a user cancellation
            String sText = String.Format("{0} - Test {1}: Access of Exchange Server\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), ++iTestCount);
            if (fnUpdateTestConnectStatus?.Invoke(WEBAPI_WO_Status.PROCESSING, sText, false) == true)
            {
                throw new MyUserException("User Cancelled");
            }
            reason += sText;

            reason += String.Format("{0} - *** Not Configured ***\r\n", DateTime.UtcNow.ToString("HH:mm:ss"));

            reason += Environment.NewLine + Environment.NewLine + Environment.NewLine;
            return false;
        }


        /// <summary>
        /// Test the Exchange Server application.
        /// </summary>
        public static bool TestExchangeServer(string sExchangeServer, string sWindowsLogon, string sLogonPassword, string sConnectionUri, int iAuthentication, bool bSSL, ref int iTestCount, ref string reason, out int? iVersion, UpdateTestConnectStatus fnUpdateTestConnectStatus)
        {
            // The out parameter is given null before anything can return or throw.
            iVersion = null;

            // at the start check for a user cancellation
            String sText = String.Format("{0} - Test {1}: Access of Exchange Server ({2})\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), ++iTestCount, sExchangeServer);
            if (fnUpdateTestConnectStatus?.Invoke(WEBAPI_WO_Status.PROCESSING, sText, false) == true)
            {
                throw new MyUserException("User Cancelled");
            }
            reason += sText;

            // runspace and bConnected are declared outside the try so the finally block can see
            // them. That block removes the remote session only when bConnected is true, then
            // closes and disposes the runspace.
            Runspace runspace = null;
            bool bConnected = false;
            string sErrorMsg = string.Empty;
            try
            {
                if (string.IsNullOrEmpty(sConnectionUri))
                {
                    sConnectionUri = string.Format("http://{0}/powershell?serializationLevel=Full", sExchangeServer);
                }
                runspace = RunspaceFactory.CreateRunspace();
                runspace.Open();
                // Imports the remote Exchange session using the credentials, authentication mode
                // and SSL flag. On failure the error text placed in sErrorMsg is logged with the
                // URI, and the test returns before bConnected is set, so finally skips session
                // removal.
                if (!runspace.ImportRemoteSession(sWindowsLogon, sLogonPassword, sConnectionUri, "http://schemas.microsoft.com/powershell/Microsoft.Exchange", iAuthentication, bSSL, ref sErrorMsg))
                {
                    reason += String.Format("{0} - *** Could not connect to remote session '{1}', Error: {2}\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), sConnectionUri, sErrorMsg);
                    return false;
                }
                bConnected = true;

                string sRole;
                string sVersion;
                // The server name is passed as $exchangeServer so Get-ExchangeServer looks up the
                // configured server, and Select trims the output to role and version.
                runspace.SessionStateProxy.SetVariable("exchangeServer", sExchangeServer);
                string HairySelectCommandForCancelOutput = "Get-ExchangeServer $exchangeServer|Select ServerRole, ExchangeVersion";
                using (Pipeline pipeLine = runspace.CreatePipeline())
                {
                    pipeLine.Commands.AddScript(HairySelectCommandForCancelOutput);
                    Collection<PSObject> resultObj = pipeLine.Invoke();

                    // sErrorMsg is reset so text from the import step does not mix in; several
                    // errors are joined with newlines and logged as one failure.
                    sErrorMsg = String.Empty;
                    PipelineReader<object> errorStream = pipeLine.Error;
                    if (errorStream != null && errorStream.Count > 0)
                    {
                        foreach (var psError in errorStream.ReadToEnd())
                        {
                            if (sErrorMsg.Length > 0) sErrorMsg += Environment.NewLine;
                            sErrorMsg += psError.ToString();
                        }
                        reason += String.Format("{0} - *** Failed to connect to Exchange Server. {1}\r\n\t", DateTime.UtcNow.ToString("HH:mm:ss"), sErrorMsg);

                        return false;
                    }

                    // Only the first returned object is read: its ServerRole and ExchangeVersion
                    // are logged and the test returns true. A null property value logs as empty
                    // text.
                    foreach (var aObj in resultObj)
                    {
                        PSMemberInfoCollection<PSMemberInfo> members = aObj.Members;
                        sRole = members["ServerRole"].Value?.ToString();
                        sVersion = members["ExchangeVersion"].Value?.ToString();
                        reason += String.Format("{0} - [VALID] Exchange Version ={1}, Role: {2}\r\n\t", DateTime.UtcNow.ToString("HH:mm:ss"), sVersion, sRole);
                        return true;
                    }
                    // Reached only when the command recorded no error and returned no objects.
                    reason += String.Format("{0} - *** Empty result is returned\r\n\t", DateTime.UtcNow.ToString("HH:mm:ss"));

                    return false;
                }
            }
            catch (Exception e)
            {
                // Exceptions from creating, opening or querying the runspace are logged and turned
                // into false. The cancellation exception is thrown before this try, so it still
                // propagates.
                reason += String.Format("{0} - *** Failed to connect to Exchange Server. Exception: {1}\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), e.ExceptionSimpleToString());
                return false;
            }
            finally
            {
                if (bConnected)
                {
                    // The remote session is removed while the runspace is still open, before the
                    // close below.
                    BelvaNix.PSExtensions.RemoveRemoteSession(runspace);
                }

                if (runspace != null)
                {
                    // Errors from Close or Dispose are swallowed, so cleanup cannot replace the
                    // method's result or its exception.
                    try
                    {
                        runspace.Close();
                        runspace.Dispose();
                    }
                    catch
                    {
                    }
                }
            }
        }



        /// <summary>
        /// Check if the PowerShell module installed on the communication host..
        /// </summary>
        public static bool TestPSModuleInstalled(string module, ref int iTestCount, ref string reason, UpdateTestConnectStatus fnUpdateTestConnectStatus)
        {
            // at the start check for a user cancellation
            String sText = String.Format("{0} - Test {1}: PowerShell Module '{2}'\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), ++iTestCount, module);
            if (fnUpdateTestConnectStatus?.Invoke(WEBAPI_WO_Status.PROCESSING, sText, false) == true)
            {
                throw new MyUserException("User Cancelled");
            }
            reason += sText;

            // The try has no catch: exceptions from the runspace or module lookup propagate to the
            // caller, but finally still appends the separator.
            try
            {
                using (Runspace runspace = RunspaceFactory.CreateRunspace())
                {
                    runspace.Open();
                    if (!runspace.GetInstalledModuleInfo(module, out string sVersion, out string sPath))
                    {
                        reason += string.Format("{0} - *** NOT INSTALLED ***\r\n", DateTime.UtcNow.ToString("HH:mm:ss"));
                        return false;
                    }

                    // Success writes an extra blank line after the version, ahead of the separator
                    // that finally adds on every path.
                    reason += string.Format("{0} - [VALID] Version: {1}\r\n\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), sVersion);
                    return true;
                }
            }
            finally
            {
                reason += Environment.NewLine + Environment.NewLine + Environment.NewLine;
            }
        }


        /// <summary>
        /// Test the status for a VMware Object using the runspace to the vCenter Server.
        /// </summary>
        public static bool TestVMware(Runspace runspace, string vmobject, VMwareObjectType? type, out bool bFound, out string overallStatus)
        {
            bFound = false;
            overallStatus = string.Empty;
            bool bRet = false;
            string script;
            // type selects the PowerCLI script. Null means a virtual machine, and any value not
            // listed throws MyUserException before the runspace is touched.
            if (type == VMwareObjectType.ESX)
            {
                // Each script looks up $name and throws when nothing or more than one object
                // matches, so output comes only from a single match. The ESX and Cluster scripts
                // return the object itself, while the others return just an OverallStatus
                // property; the result handling below relies on that split.
                script = @"$vm = get-vmhost $name
if (-not $vm) { throw ""There is no matching ESX Host"" }
if ($vm -is [array]) { throw ""There are multiple ESX Hosts matching internal name"" }
$vm
";
            }
            else if (type == VMwareObjectType.Datacenter)
            {
                script = @"$vm = get-datacenter $name
if (-not $vm) { throw ""There is no matching Datacenter"" }
if ($vm -is [array]) { throw ""There are multiple Datacenters matching internal name"" }
$vw = get-view $vm.id
$vw | select-object OverallStatus
";
            }
            else if (type == VMwareObjectType.Cluster)
            {
                script = @"$vm = get-cluster $name
if (-not $vm) { throw ""There is no matching Cluster"" }
if ($vm -is [array]) { throw ""There are multiple Clusters matching internal name"" }
$vm
";
            }
            else if (type == VMwareObjectType.ResourcePool)
            {
                script = @"$vm = get-resourcepool $name
if (-not $vm) { throw ""There is no matching Resource Pool"" }
if ($vm -is [array]) { throw ""There are multiple Resource Pools matching internal name"" }
$vw = get-view $vm.id
$vw.summary.runtime | select-object OverallStatus
";
            }
            else if (type == null)
            {
                script = @"$vm = get-vm $name
if (-not $vm) { throw ""There is no matching VM"" }
if ($vm -is [array]) { throw ""There are multiple VM matching internal name"" }
$vw = get-view $vm.id
$vw | select-object OverallStatus
";
            }
            else
                throw new MyUserException("Unknown VMware Object Type");

            // The runspace must already be connected to a vCenter server; $name is the variable
            // every script uses for its lookup.
            runspace.SessionStateProxy.SetVariable("name", vmobject);

            // When RunScript reports failure, its error text becomes part of a MyUserException, so
            // a failed lookup surfaces as an exception rather than a false return.
            if (!runspace.RunScript(script, out Collection<PSObject> resultObj, out string sProcessError))
            {
                throw new MyUserException("Failed to get VMware Object OverallStatus. {0}", sProcessError);
            }

            // Only the first result object is examined. An empty result leaves bFound false and
            // returns false.
            foreach (var aObj in resultObj)
            {
                PSMemberInfoCollection<PSMemberInfo> members = aObj.Members;
                if (type == VMwareObjectType.ESX)
                {
                    // Hosts are judged by their State property, and only a case-insensitive match
                    // of Connected counts as healthy; any other state gives bFound true and a
                    // false return.
                    overallStatus = members["State"].Value?.ToString();
                    bFound = true;
                    bRet = string.Compare(overallStatus, "Connected", true) == 0;
                    break;
                }
                else if (type == VMwareObjectType.Cluster)
                {
                    // Clusters get no health check: finding one is enough, and the status is
                    // reported as Available.
                    bFound = true;
                    bRet = true;
                    overallStatus = "Available";
                    break;
                }
                // Datacenters, resource pools and VMs pass only when OverallStatus equals green,
                // ignoring case. A value of yellow, for example, gives bFound true and a false
                // return.
                overallStatus = members["OverallStatus"].Value?.ToString();
                bFound = true;
                bRet = string.Compare(overallStatus, "green", true) == 0;
                break;
            }
            return bRet;
        }


        /// <summary>
        /// Test the status for a VMware Object using a runspace connected to the vCenter Server.
        /// </summary>
        public static bool TestVMware(string vmobject, VMwareObjectType? type, string vCenter, int? port, bool bNoHttps, string logon, string password, out bool bConnected, out bool bFound, out string overallStatus)
        {
            // Both outputs get defaults before the runspace is created, so they hold defined
            // values even if connecting throws; bConnected starts false inside the using block.
            bFound = false;
            overallStatus = string.Empty;
            using (Runspace runspace = RunspaceFactory.CreateRunspace())
            {
                bConnected = false;
                try
                {
                    runspace.Open();
                    // bConnected becomes true only after ConnectVIServer returns without throwing,
                    // so finally disconnects only a session that was opened. Exceptions from
                    // opening, connecting or the status test are not caught and reach the caller
                    // after cleanup.
                    runspace.ConnectVIServer(vCenter, logon, password, port, bNoHttps);
                    bConnected = true;
                    return TestVMware(runspace, vmobject, type, out bFound, out overallStatus);
                }
                finally
                {
                    if (bConnected)
                    {
                        // Disconnecting happens before the using block disposes the runspace.
                        runspace.DisconnectVIServer();
                    }
                }
            }
        }
    }
}
