/*
 * Runs connection tests for IMAP, FTP, SFTP, Azure AD and Exchange Online, all built on one
 * pattern. Each test bumps the shared counter and reports a PROCESSING status through the
 * callback, throwing MyUserException if the callback answers true. It then appends timestamped
 * lines to the caller's reason text and returns whether access worked. The mail and file tests
 * configure an IPWorks component from plain string options and count a component exception as a
 * failed test. The cloud tests open a PowerShell runspace, require a module, run scripts with
 * values quoted by ToPowerShellLiteral, and inspect the output.
 */
using System;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Mail;
using System.Linq;
using System.Text.RegularExpressions;

using nsoftware.IPWorks;
using nsoftware.IPWorksSSH;
using nsoftware.IPWorksSNMP;

using DrareVel;
using TorraBex;

namespace AldeZo
{
    public static partial class TestConnect
    {
        #region IMAP Test Connections
        /// <summary>
        /// Returns true only when Connect succeeds. iTestCount is incremented before the status
        /// text is built, so a count of 3 on entry makes this "Test 4".
        /// </summary>
        public static bool TestIMAP(string machine, int? port, string logon, string password,  string auth, string sslmode,
            ref int iTestCount, ref string reason, UpdateTestConnectStatus fnUpdateTestConnectStatus)
        {
            string statusText = string.Format("{0} - Test {1}: Access of IMAP Mail\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), ++iTestCount);
            // A true answer from the callback means the user cancelled. That exception escapes to
            // the caller because the try block starts later.
            bool? bOkay = fnUpdateTestConnectStatus?.Invoke(WEBAPI_WO_Status.PROCESSING, statusText, false);
            if (bOkay == true)
                throw new MyUserException("User Cancelled");

            reason += statusText;

            try
            {
                nsoftware.IPWorks.Imap imap = new nsoftware.IPWorks.Imap();
                imap.RuntimeLicense = "<IPWORKS_RUNTIME_LICENSE>";

                imap.MailServer = machine;

                // A null or non-positive port keeps the component's default port.
                if (port != null)
                {
                    if (port > 0)
                        imap.MailPort = (int)port;
                }

                if (!string.IsNullOrEmpty(logon))
                {
                    imap.User = logon;
                    imap.Password = password;
                }

                // Auth names match case-insensitively. "None" and any unrecognised name leave the
                // mechanism at the component's default.
                if (!string.IsNullOrEmpty(auth))
                {
                    if (string.Compare(auth, "None", true) == 0)
                    {
                    }
                    else if (string.Compare(auth, "User Password", true) == 0)
                    {
                        imap.AuthMechanism = nsoftware.IPWorks.ImapAuthMechanisms.amUserPassword;
                    }
                    else if (string.Compare(auth, "NTLM", true) == 0)
                    {
                        imap.AuthMechanism = nsoftware.IPWorks.ImapAuthMechanisms.amNTLM;
                    }
                    else if (string.Compare(auth, "Kerberos", true) == 0)
                    {
                        imap.AuthMechanism = nsoftware.IPWorks.ImapAuthMechanisms.amKerberos;
                    }
                }

                // SSL modes match case-insensitively, and unrecognised names are ignored as with
                // auth.
                if (!string.IsNullOrEmpty(sslmode))
                {
                    if (string.Compare(sslmode, "None", true) == 0)
                    {
                        imap.SSLStartMode = nsoftware.IPWorks.ImapSSLStartModes.sslNone;
                    }
                    else if (string.Compare(sslmode, "Automatic", true) == 0)
                    {
                        imap.SSLStartMode = nsoftware.IPWorks.ImapSSLStartModes.sslAutomatic;
                    }
                    else if (string.Compare(sslmode, "Implicit", true) == 0)
                    {
                        imap.SSLStartMode = nsoftware.IPWorks.ImapSSLStartModes.sslImplicit;
                    }
                    else if (string.Compare(sslmode, "Explicit", true) == 0)
                    {
                        imap.SSLStartMode = nsoftware.IPWorks.ImapSSLStartModes.sslExplicit;
                    }
                }

                // Only an IPWorksException from Connect is logged with its error code. Any other
                // exception falls to the outer catch.
                try
                {
                    imap.Connect();
                }
                catch (IPWorksException iwe)
                {
                    reason += string.Format("{0} - *** Error *** {1} (Code: {2})\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), iwe.ExceptionSimpleToString(), iwe.Code);

                    return false;
                }

                reason += string.Format("{0} - [VALID]\r\n", DateTime.UtcNow.ToString("HH:mm:ss"));

                return true;

            }
            catch (Exception err)
            {
                // Any other failure is logged here, and control falls through to the final return
                // false.
                reason += string.Format("{0} - *** Exception *** {1}\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), err.ExceptionSimpleToString());
            }
            finally
            {
                // Runs on every exit from the try, including the early returns. Because reason is
                // a ref parameter, the blank lines added after return true or false still reach
                // the caller.
                reason += Environment.NewLine + Environment.NewLine + Environment.NewLine;
            }

            // Reached only through the outer catch.
            return false;
        }
        #endregion

        #region FTP Test Connections
        /// <summary>
        /// Same flow as TestIMAP without an auth mechanism; the test passes when Logon returns
        /// without throwing.
        /// </summary>
        public static bool TestFTP(string machine, int? port, string logon, string password, string sslmode,
            ref int iTestCount, ref string reason, UpdateTestConnectStatus fnUpdateTestConnectStatus)
        {
            string statusText = string.Format("{0} - Test {1}: Access of FTP Server\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), ++iTestCount);
            bool? bOkay = fnUpdateTestConnectStatus?.Invoke(WEBAPI_WO_Status.PROCESSING, statusText, false);
            if (bOkay == true)
                throw new MyUserException("User Cancelled");

            reason += statusText;

            try
            {
                nsoftware.IPWorks.Ftp ftp = new nsoftware.IPWorks.Ftp();
                ftp.RuntimeLicense = "<IPWORKS_RUNTIME_LICENSE>";

                ftp.RemoteHost = machine;

                if (port != null)
                {
                    if (port > 0)
                        ftp.RemotePort = (int)port;
                }

                if (!string.IsNullOrEmpty(logon))
                {
                    ftp.User = logon;
                    ftp.Password = password;
                }

                if (!string.IsNullOrEmpty(sslmode))
                {
                    if (string.Compare(sslmode, "None", true) == 0)
                    {
                        ftp.SSLStartMode = nsoftware.IPWorks.FtpSSLStartModes.sslNone;
                    }
                    else if (string.Compare(sslmode, "Automatic", true) == 0)
                    {
                        ftp.SSLStartMode = nsoftware.IPWorks.FtpSSLStartModes.sslAutomatic;
                    }
                    else if (string.Compare(sslmode, "Implicit", true) == 0)
                    {
                        ftp.SSLStartMode = nsoftware.IPWorks.FtpSSLStartModes.sslImplicit;
                    }
                    else if (string.Compare(sslmode, "Explicit", true) == 0)
                    {
                        ftp.SSLStartMode = nsoftware.IPWorks.FtpSSLStartModes.sslExplicit;
                    }
                }

                try
                {
                    // An IPWorksException from Logon is logged with its code, and the test fails.
                    ftp.Logon();
                }
                catch (IPWorksException iwe)
                {
                    reason += string.Format("{0} - *** Error *** {1} (Code: {2})\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), iwe.ExceptionSimpleToString(), iwe.Code);

                    return false;
                }

                reason += string.Format("{0} - [VALID]\r\n", DateTime.UtcNow.ToString("HH:mm:ss"));

                return true;

            }
            catch (Exception err)
            {
                reason += string.Format("{0} - *** Exception *** {1}\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), err.ExceptionSimpleToString());
            }
            finally
            {
                reason += Environment.NewLine + Environment.NewLine + Environment.NewLine;
            }

            return false;
        }
        #endregion

        #region SFTP Test Connections
        /// <summary>
        /// Same flow as TestIMAP; the test passes when SSHLogon returns without an
        /// IPWorksSSHException.
        /// </summary>
        public static bool TestSFTP(string machine, int? port, string logon, string password, string auth,
            ref int iTestCount, ref string reason, UpdateTestConnectStatus fnUpdateTestConnectStatus)
        {
            string statusText = string.Format("{0} - Test {1}: Access of SFTP Server\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), ++iTestCount);
            bool? bOkay = fnUpdateTestConnectStatus?.Invoke(WEBAPI_WO_Status.PROCESSING, statusText, false);
            if (bOkay == true)
                throw new MyUserException("User Cancelled");

            reason += statusText;

            try
            {
                MySftp sftp = new MySftp();
                sftp.RuntimeLicense = "<IPWORKS_SSH_RUNTIME_LICENSE>";

                // Accepts whatever host key the server presents, so an unknown server key does not
                // make the test fail.
                sftp.Config("SSHAcceptAnyServerHostKey=true");

                if (!string.IsNullOrEmpty(logon))
                {
                    sftp.SSHUser = logon;
                    sftp.SSHPassword = password;
                }

                // "Keyboard Interactive" also hooks the instance's own handler for server prompts.
                // Any other name except "Password" keeps the default auth mode.
                if (!string.IsNullOrEmpty(auth))
                {
                    if (string.Compare(auth, "Keyboard Interactive", true) == 0)
                    {
                        sftp.SSHAuthMode = SftpSSHAuthModes.amKeyboardInteractive;
                        sftp.OnSSHKeyboardInteractive += new  nsoftware.IPWorksSSH.Sftp.OnSSHKeyboardInteractiveHandler(sftp.Ssh_OnSSHKeyboardInteractive);
                    }
                    else if (string.Compare(auth, "Password", true) == 0)
                    {
                        sftp.SSHAuthMode = SftpSSHAuthModes.amPassword;
                    }
                }

                try
                {
                    // Connects to port 22 unless a positive port is given.
                    sftp.SSHLogon(machine, ((port != null) && (port > 0)) ? (int)port : 22 );
                }
                catch (IPWorksSSHException iwsshe)
                {
                    reason += string.Format("{0} - *** Error *** {1}\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), iwsshe.ExceptionSimpleToString(), iwsshe.Code);

                    return false;
                }

                reason += string.Format("{0} - [VALID]\r\n", DateTime.UtcNow.ToString("HH:mm:ss"));

                return true;

            }
            catch (Exception err)
            {
                reason += string.Format("{0} - *** Exception *** {1}\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), err.ExceptionSimpleToString());
            }
            finally
            {
                reason += Environment.NewLine + Environment.NewLine + Environment.NewLine;
            }

            return false;
        }
        #endregion

        #region Azure AD Test Connections
        /// <summary>
        /// Wraps a value as a single-quoted PowerShell string and doubles every straight or curly
        /// single quote, since PowerShell treats each of them as a quote. For example, O'Neil
        /// becomes 'O''Neil' and null becomes ''. No $ expansion happens inside single quotes.
        /// </summary>
        private static string ToPowerShellLiteral(string value)
        {
            return "'" + Regex.Replace(value ?? string.Empty, "['\u2018\u2019\u201A\u201B]", "$0$0") + "'";
        }

        /// <summary>
        /// Connects the given runspace to Azure AD with certificate authentication. The session
        /// stays in that runspace, so later cmdlets run by TestAzureAD use it.
        /// </summary>
        private static bool TestAzureADWithThumbprint(Runspace runspace, string applicationId, string directoryId,
            string thumbprint, AzureCloudInstanceType instance, ref string reason)
        {
            string cmd = string.Format("$applicationID = {0}\r\n\r\n" +
                                       "$tenantID = {1}\r\n\r\n" +
                                       "$thumbprint = {2}\r\n\r\n" +
                                       "Connect-AzureAD -TenantId $tenantID -ApplicationId $applicationID -CertificateThumbprint $thumbprint",
                                       ToPowerShellLiteral(applicationId), ToPowerShellLiteral(directoryId), ToPowerShellLiteral(thumbprint));

            // Any other instance value adds no -Environment switch and so uses the module's
            // default cloud.
            if (instance == AzureCloudInstanceType.CHINA)
                cmd += " -Environment AzureChinaCloud";
            else if (instance == AzureCloudInstanceType.GERMANY)
                cmd += " -Environment AzureGermanCloud";
            else if ((instance == AzureCloudInstanceType.US) ||
                     (instance == AzureCloudInstanceType.GCCHIGH) ||
                     (instance == AzureCloudInstanceType.DOD))
                cmd += " -Environment AzureUSGovernment";

            // On failure the error text from RunScript is logged; on success the output is
            // ignored.
            if (!runspace.RunScript(cmd, out _, out string errorInfo))
            {
                string timeNow = DateTime.UtcNow.ToString("HH:mm:ss");

                reason += string.Format("{0} - *** Error *** {1}\r\n", timeNow, errorInfo);

                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns false when a required value is missing, the module is absent, or the connection
        /// fails. Once connected it returns true even if roles, domains or licences cannot be read,
        /// which only adds warnings. SKU and SKUEnabled stay null and 0 unless a qualifying licence
        /// is found.
        /// </summary>
        public static bool TestAzureAD(string machine, string applicationId, string directoryId, string thumbprint,
            AzureCloudInstanceType instance, string organization,
            ref int iTestCount, ref string reason,
            out string SKU, out int SKUEnabled,
            UpdateTestConnectStatus fnUpdateTestConnectStatus)
        {
            SKU = null;
            SKUEnabled = 0;

            string statusText = string.Format("{0} - Test {1}: Access of Azure Active Directory\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), ++iTestCount);
            bool? bOkay = fnUpdateTestConnectStatus?.Invoke(WEBAPI_WO_Status.PROCESSING, statusText, false);
            if (bOkay == true)
                throw new MyUserException("User Cancelled");

            reason += statusText;

            if (string.IsNullOrEmpty(applicationId))
            {
                reason += string.Format("{0} - *** SKIPPED *** Application Id is not specified\r\n", DateTime.UtcNow.ToString("HH:mm:ss"));

                return false;
            }

            if (string.IsNullOrEmpty(directoryId))
            {
                reason += string.Format("{0} - *** SKIPPED *** Tenant or Directory Id is not specified\r\n", DateTime.UtcNow.ToString("HH:mm:ss"));

                return false;
            }

            using Runspace runspace = RunspaceFactory.CreateRunspace();
            // The using declaration disposes the runspace on every return from here on.
            runspace.Open();

            string moduleName = "AzureAD";
            if (!runspace.GetInstalledModuleInfo(moduleName, out string modulePath, out string versionError ))
            {
                reason += string.Format("{0} - *** SKIPPED *** PowerShell Module '{1}' is NOT installed\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), moduleName);

                return false;
            }
            reason += string.Format("{0} - PowerShell Module '{1}' (Version: {2})\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), moduleName, modulePath);

            if (!TestAzureADWithThumbprint(runspace, applicationId, directoryId, thumbprint, instance, ref reason))
            {
                return false;
            }

            // Each result contributes its DisplayName. A result without that member throws inside
            // the loop and is skipped by the catch.
            if (runspace.RunScript( "Get-AzureADDirectoryRole | select DisplayName", out Collection<PSObject> CollectionOut, out string errorInfo))
            {
                List<string> roles = new List<string>();

                foreach (PSObject result in CollectionOut)
                {
                    PSMemberInfoCollection<PSMemberInfo> results = result.Members;

                    try
                    {
                        string role = results["DisplayName"].Value?.ToString();

                        roles.Add(role);
                    }
                    catch (Exception)
                    {
                        // Ignore
                    }
                }

                reason += string.Format("{0} - [VALID] Registered App has roles: {1}\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), string.Join(",",roles));

                // Only an exact, case-sensitive "Global Administrator" entry avoids the warning.
                if (false == roles.Contains("Global Administrator"))
                    reason += string.Format("{0} - *** WARNING *** Logon App is not a Global Administrator\r\n", DateTime.UtcNow.ToString("HH:mm:ss"));
            }
            else
            {
                reason += string.Format("{0} - [VALID] Connected to Azure AD but failed to determine AD roles ({1})\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), errorInfo);
                reason += string.Format("{0} - *** WARNING *** Logon App might not have role of Global Administrator\r\n", DateTime.UtcNow.ToString("HH:mm:ss"));
            }

            // The same runspace session is reused to list the verified domain names.
            if (runspace.RunScript( "Get-AzureADDomain | select-object Name", out CollectionOut, out errorInfo))
            {
                List<string> azureDomains = new List<string>();

                foreach (PSObject result in CollectionOut)
                {
                    PSMemberInfoCollection<PSMemberInfo> results = result.Members;

                    try
                    {
                        string name = results["Name"].Value?.ToString();

                        azureDomains.Add(name);
                    }
                    catch (Exception)
                    {
                        // Ignore
                    }
                }

                reason += string.Format("{0} - Found Azure Domains: {1}\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), string.Join(",", azureDomains));

                if (!string.IsNullOrEmpty(organization))
                {
                    // Organization must equal one domain name exactly, case included, so
                    // "Example.com" does not match "example.com".
                    if (false == azureDomains.Contains(organization))
                        reason += string.Format("{0} - *** WARNING *** Organization '{1}' does not match Azure Domains\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), organization);
                }
            }
            else
            {
                reason += string.Format("{0} - [VALID] Connected to Azure AD But Failed to Find Azure Domains ({1})\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), errorInfo);
            }

            // -ExpandProperty PrepaidUnits puts Enabled, Suspended and Warning on each result next
            // to SkuPartNumber and ConsumedUnits, which is where the loop reads them.
            if( runspace.RunScript( "Get-AzureADSubscribedSku | Select -Property SkuPartNumber, ConsumedUnits -ExpandProperty PrepaidUnits", out CollectionOut, out errorInfo))
            {
                string skuPartNumber = string.Empty;
                int consumedUnits = 0;
                int enabled = 0;

                foreach (PSObject result in CollectionOut)
                {
                    PSMemberInfoCollection<PSMemberInfo> results = result.Members;

                    try
                    {
                        string skuPart = results["SkuPartNumber"].Value?.ToString();

                        // Only part numbers starting with O365_BUSINESS, in any case, count. A
                        // null part number throws, and that row is skipped.
                        if (false == skuPart.ToUpper().StartsWith("O365_BUSINESS"))
                            continue;

                        // int.Parse throws on a missing or non-integer value, which drops the
                        // whole row through the catch.
                        int consumed = int.Parse(results["ConsumedUnits"].Value?.ToString());
                        int enable = int.Parse(results["Enabled"].Value?.ToString());
                        int suspended = int.Parse(results["Suspended"].Value?.ToString());
                        int warning = int.Parse(results["Warning"].Value?.ToString());

                        // Rows with any suspended units are skipped.
                        if (suspended > 0)
                            continue;

                        // Keeps the row with the most consumed units. Because of >=, a later tie
                        // wins and even a row with 0 consumed replaces the empty start. For
                        // example, rows consuming 5 and then 12 leave 12 with that row's Enabled
                        // count.
                        if (consumed >= consumedUnits)
                        {
                            skuPartNumber = skuPart;
                            consumedUnits = consumed;
                            enabled = enable;
                        }

                    }
                    catch (Exception)
                    {
                        // Ignore
                    }
                }

                // An empty part number means no row qualified.
                if( string.IsNullOrEmpty(skuPartNumber) )
                { 
                    reason += string.Format("{0} - *** WARNING *** Failed to determined Microsoft 365 License information\r\n", DateTime.UtcNow.ToString("HH:mm:ss"));
                }
                else
                {
                    SKU = skuPartNumber;
                    SKUEnabled = enabled;
                    // The n0 format prints the counts with group separators, for example 1,250.
                    reason += string.Format("{0} - Microsoft 365 License ({1}): {2:n0} (ConsumedUnits) {3:n0} (Enabled)\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), skuPartNumber, consumedUnits, enabled);
                }
            }
            else
            {
                reason += string.Format("{0} - *** WARNING *** Failed to determined SKU information\r\n", DateTime.UtcNow.ToString("HH:mm:ss"));
            }

            // Reached after a successful connection whatever the role, domain and licence lookups
            // found.
            return true;
        }
        #endregion
 
        /// <summary>
        /// One script connects, reads the SharePoint URL from the organization config and
        /// disconnects. The discovered URL is then compared with spUrl. Returns false when a value
        /// is missing, the module is absent, the script does not complete, it writes any error, or
        /// it throws; otherwise it returns true.
        /// </summary>
        public static bool TestExchangeOnline(string machine, string applicationId, string thumbprint, string organization, string spUrl,
            ref int iTestCount, ref string reason, UpdateTestConnectStatus fnUpdateTestConnectStatus)
        {
            string statusText = string.Format("{0} - Test {1}: Access of Exchange Online\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), ++iTestCount);
            bool? bOkay = fnUpdateTestConnectStatus?.Invoke(WEBAPI_WO_Status.PROCESSING, statusText, false);
            if (bOkay == true)
                throw new MyUserException("User Cancelled");

            reason += statusText;

            if (string.IsNullOrEmpty(applicationId))
            {
                reason += string.Format("{0} - *** SKIPPED *** Application Id is not specified\r\n", DateTime.UtcNow.ToString("HH:mm:ss"));
                return false;
            }

            if (string.IsNullOrEmpty(organization))
            {
                reason += string.Format("{0} - *** SKIPPED *** Organization Name is not specified\r\n", DateTime.UtcNow.ToString("HH:mm:ss"));
                return false;
            }

            if (string.IsNullOrEmpty(thumbprint))
            {
                reason += string.Format("{0} - *** SKIPPED *** Certificate Thumbprint is not specified\r\n", DateTime.UtcNow.ToString("HH:mm:ss"));
                return false;
            }

            using Runspace runspace = RunspaceFactory.CreateRunspace();
            // The using declaration disposes this runspace on every return.
            runspace.Open();

            string moduleName = "ExchangeOnlineManagement";
            if (!runspace.GetInstalledModuleInfo(moduleName, out string modulePath, out string versionError))
            {
                reason += string.Format("{0} - *** SKIPPED *** PowerShell Module '{1}' is NOT installed\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), moduleName);
                return false ;
            }

            reason += string.Format("{0} - PowerShell Module: {1} ({2})\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), moduleName, modulePath);

            // The script's last line emits $SharePointURL as its only intended output. Values pass
            // through ToPowerShellLiteral, so quotes inside them stay data.
            string cmd = string.Format("$applicationID = {0}\r\n\r\n" +
                                       "$organization = {1}\r\n\r\n" +
                                       "$thumbprint = {2}\r\n\r\n" +
                                       "Connect-ExchangeOnline -CertificateThumbPrint $thumbprint -AppID $applicationID -Organization $organization\r\n\r\n" +
                                       "$SharePointURL = (Get-OrganizationConfig).SharePointURL\r\n\r\n" +
                                       "Disconnect-ExchangeOnline -confirm:$false\r\n\r\n" +
                                       "$SharePointURL\r\n",
                                        ToPowerShellLiteral(applicationId), ToPowerShellLiteral(organization), ToPowerShellLiteral(thumbprint) );

            Pipeline pipeline = runspace.CreatePipeline(cmd);
            try
            {
                // A terminating script error makes Invoke throw, and it is handled by the
                // RuntimeException catch below.
                Collection<PSObject> results = pipeline.Invoke();

                if (pipeline.PipelineStateInfo.State != PipelineState.Completed)
                {
                    reason += string.Format( "{0} - *** Error *** Failed to connect\r\n", DateTime.UtcNow.ToString( "HH:mm:ss"));
                    return false;
                }

                // Non-terminating errors, for example from Connect-ExchangeOnline, collect on the
                // error pipe. Each is logged, and any one of them fails the test.
                PipelineReader<object> reader = pipeline.Error;

                if ((reader != null) && (reader.Count > 0))
                {
                    foreach (object o in reader.ReadToEnd())
                    {
                        reason += string.Format("{0} - *** Error *** {1}\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), o.ToString());
                    }

                    return false;
                }

                if (!string.IsNullOrEmpty(spUrl))
                {
                    if (!spUrl.ToLower().StartsWith("http://") && !spUrl.ToLower().StartsWith("https://"))
                        spUrl = "https://" + spUrl;
                }

                string onlineSPUrl = string.Empty;
                // Takes the first output object with trailing slashes removed. With no output, the
                // discovered URL stays empty.
                foreach (PSObject result in results)
                {
                    onlineSPUrl = result.ToString().TrimEnd(new Char[] { '/' } );
                    break;
                }

                reason += string.Format("{0} - [VALID]", DateTime.UtcNow.ToString("HH:mm:ss"));

                if (spUrl == onlineSPUrl)
                    reason += string.Format(" Matched SharePoint URL: {0}", onlineSPUrl);
                else if (string.IsNullOrEmpty(spUrl)){
                    reason += string.Format(" *** Use SharePoint URL: {0}", onlineSPUrl);
                }
                else
                {
                    reason += string.Format(" *** Wrong SharePoint URL specified. Use discovered value: {0}", onlineSPUrl);
                }

                reason += Environment.NewLine;

                return true;
            }
            catch (System.Management.Automation.RuntimeException psre)
            {
                // PowerShell runtime errors thrown by Invoke are logged under their own label and
                // fail the test.
                reason += string.Format("{0} - *** Runtime Error *** {1}\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), psre.ExceptionSimpleToString());
                return false;

            }
            catch (Exception err)
            {
                reason += string.Format("{0} - *** Exception *** {1}\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), err.ExceptionSimpleToString());
                return false;
            }
        }
    }
}
