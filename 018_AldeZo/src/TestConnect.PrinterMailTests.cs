/*
 * Single connectivity probes for a printer queue, a URL and an SMTP or POP3 server, each appending
 * timestamped UTC lines to the caller's ref report and raising a shared ref test counter. Every
 * probe numbers itself first and lets the status callback cancel by throwing MyUserException
 * before any work is done. Both printer probes read Win32_Printer rows, one over PowerShell
 * remoting and one through WMI, and judge the matching row with GetPrinterError; GetPrinterStatus
 * only makes the status text readable. The network probes configure an IPWorks component from
 * option names and succeed when one Get or Connect does not throw.
 */
using System;
using System.Management;
using nsoftware.IPWorks;
using log4net;
using ValroVan;
using DrareVel;
using System.Management.Automation.Runspaces;
using System.Management.Automation;
using System.Net.Sockets;

namespace AldeZo
{
    public static partial class TestConnect
    {
        /// <summary>
        /// Maps the two Win32_Printer numeric columns, passed as text, to a PQ_STATUS. The detected
        /// error state decides first; codes 1, 12, 13 and any unlisted code also look at the
        /// extended printer status. When the error text is null, empty or not a number, only the
        /// extended status is consulted, and anything other than 7, 9 or 18 counts as NO_ERROR.
        /// Examples: ("1", "18") gives PROCESSING, ("1", "5") gives PRINTER_ERROR, (null, "9")
        /// gives PAUSED, ("abc", null) gives NO_ERROR.
        /// </summary>
        public static PQ_STATUS GetPrinterError(string ExtendedPrinterError, string ExtendedPrinterStatus)
        {
            // -1 marks a status that was not supplied and matches none of the codes tested below.
            int extendedPrinterStatus = -1;
            int extendedDetectedErrorState = -1;

            // The parse result is ignored on purpose-free grounds of flow: a non-numeric status
            // makes TryParse store 0, which, like -1, matches none of 7, 9 or 18.
            if (!String.IsNullOrEmpty(ExtendedPrinterStatus))
                int.TryParse(ExtendedPrinterStatus, out extendedPrinterStatus);

            // Both conditions must hold to enter the switch, so a non-numeric error string skips
            // to the extended-status fallback below exactly as a missing one does.
            if (!String.IsNullOrEmpty(ExtendedPrinterError) && int.TryParse(ExtendedPrinterError, out extendedDetectedErrorState))
            {
                switch (extendedDetectedErrorState)
                {
                    // Code 1 is the generic state, so the extended status refines it: 7 offline, 9
                    // paused, 18 processing; any other value reports a plain printer error.
                    case 1:
                        if (extendedPrinterStatus == 7)
                            return PQ_STATUS.OFFLINE; // Offline 
                        if (extendedPrinterStatus == 9)
                            return PQ_STATUS.PAUSED; // Paused 
                        if (extendedPrinterStatus == 18)
                            return PQ_STATUS.PROCESSING; // Processing Job
                        return PQ_STATUS.PRINTER_ERROR; // 1 - Other
                    case 2:
                        return PQ_STATUS.NO_ERROR; // No Error
                    case 3:
                        return PQ_STATUS.PAPER_PROBLEM; // Low Paper
                    case 4:
                        return PQ_STATUS.OUT_OF_PAPER; // No Paper
                    case 5:
                        // Low toner maps to NO_ERROR, so the probes report the printer as OK in
                        // that state, while low paper (code 3) fails the test.
                        return PQ_STATUS.NO_ERROR; // Low Toner
                    case 6:
                        return PQ_STATUS.NO_TONER; // No Toner
                    case 7:
                        return PQ_STATUS.DOOR_OPEN; // Door Open
                    case 8:
                        return PQ_STATUS.PAPER_JAMMED; // Jammed
                    case 9:
                        return PQ_STATUS.OFFLINE; // Offline
                    case 10:
                        return PQ_STATUS.SERVICE_REQUIRED; // Service Requested
                    case 11:
                        return PQ_STATUS.OUTPUT_BIN_FULL; // Output Bin Full
                    case 12:
                        // Codes 12 and 13 report PAUSED unless the extended status shows a job
                        // being processed (18).
                        if (extendedPrinterStatus == 18)
                            return PQ_STATUS.PROCESSING; // Processing Job
                        return PQ_STATUS.PAUSED; // Paused
                    case 13:
                        if (extendedPrinterStatus == 18)
                            return PQ_STATUS.PROCESSING; // Processing Job
                        return PQ_STATUS.PAUSED; // Pending Deletion
                    case 14:
                        return PQ_STATUS.PRINTER_ERROR; // Error
                    default:
                        // Unlisted codes, such as 0 or 15, use the same extended-status checks; if
                        // none match the result is STATUS_NOT_AVAILABLE, which the probes count as
                        // a failure because it is not NO_ERROR.
                        if (extendedPrinterStatus == 7)
                            return PQ_STATUS.OFFLINE; // Offline
                        if (extendedPrinterStatus == 9)
                            return PQ_STATUS.PAUSED; // Paused
                        if (extendedPrinterStatus == 18)
                            return PQ_STATUS.PROCESSING; // Processing Job
                        return PQ_STATUS.STATUS_NOT_AVAILABLE; // Unknown
                }
            }

            //  Try using extended printer status as an alternate
            if (extendedPrinterStatus == 7)
                return PQ_STATUS.OFFLINE; // Offline

            if (extendedPrinterStatus == 9)
                return PQ_STATUS.PAUSED; // Paused

            if (extendedPrinterStatus == 18)
                return PQ_STATUS.PROCESSING; // Processing Job

            // No usable error code and none of the three known extended statuses, so missing WMI
            // data is treated as a healthy printer.
            return PQ_STATUS.NO_ERROR; // No Error - Assume OK
        }

        /// <summary>
        /// Replaces a numeric PrinterStatus string in place with its display text for codes 1 to 7
        /// and returns the parsed number. Null or empty input returns -1 and non-numeric input
        /// returns 0, TryParse's failure value; in those cases and for numbers outside 1 to 7 the
        /// string is left unchanged. Example: "4" becomes "Printing" and 4 is returned, while "9"
        /// stays "9". The callers in this file use only the rewritten text.
        /// </summary>
        public static int GetPrinterStatus(ref string PrinterStatus)
        {
            int printerStatus = -1;

            if (!String.IsNullOrEmpty(PrinterStatus) && int.TryParse(PrinterStatus, out printerStatus))
            {
                switch (printerStatus)
                {
                    case 1:
                        PrinterStatus = "Other";
                        break;
                    case 2:
                        PrinterStatus = "Unknown";
                        break;
                    case 3:
                        PrinterStatus = "Idle";
                        break;
                    case 4:
                        PrinterStatus = "Printing";
                        break;
                    case 5:
                        PrinterStatus = "Warming Up";
                        break;
                    case 6:
                        PrinterStatus = "Stopped Printing";
                        break;
                    case 7:
                        PrinterStatus = "Offline";
                        break;
                }
            }

            return printerStatus;
        }

        /// <summary>
        /// Checks one printer through a PowerShell remoting runspace, matching rows by share name
        /// when bShared is set and by printer name otherwise, both ignoring case. Returns true only
        /// when a matching row maps to NO_ERROR; an open failure, a query failure, no match or an
        /// error state return false with the cause in reason. The first matching row decides the
        /// result and later rows are not examined.
        /// </summary>
        public static bool TestPrinterByPS (string machine, string logon, string password, bool bHttps, int port, string name, bool bShared, ref int iTestCount, ref string reason, UpdateTestConnectStatus fnUpdateTestConnectStatus)
        {
            bool bRetStatus = true;

            //  Update User
            string strReason = String.Format("{0} - Test {1}: Query of Windows Printer\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), ++iTestCount);
            // The counter is incremented before the callback is asked, so a cancelled test still
            // uses up a number. The throw happens outside the try, so the exception reaches the
            // caller and no closing blank lines are added.
            if (fnUpdateTestConnectStatus != null && fnUpdateTestConnectStatus(WEBAPI_WO_Status.PROCESSING, strReason, false) == true)
                throw new MyUserException("User Cancelled");

            // The header line enters the report only once the callback has declined to cancel.
            reason += strReason;

            try
            {
                // Setup the PowerShell connection
                using (Runspace runspace = DrareVel.PSExtensions.GetPSRemotingRunspace(machine, logon, password, port, bHttps, true))
                {
                    // An open failure is reported with its own message; the early return still
                    // passes through the outer finally, which appends the separator.
                    try
                    {
                        // Open the runspace
                        runspace.Open();
                    }
                    catch (Exception e)
                    {
                        reason += String.Format("{0} - *** Error *** {1}\r\n\t", DateTime.UtcNow.ToString("HH:mm:ss"), e.ExceptionSimpleToString());
                        bRetStatus = false;
                        return bRetStatus;
                    }

                    // OK we're connected
                    using (Pipeline pipeline = runspace.CreatePipeline("Get-WmiObject Win32_Printer | Select-Object -Property Name, ShareName, PrinterStatus, ExtendedDetectedErrorState, ExtendedPrinterStatus"))
                    {
                        // Parse the results into objects
                        foreach ( var result in pipeline.Invoke() )
                        {
                            // Each row is handled in its own try so a row whose properties cannot
                            // be read is skipped instead of ending the scan.
                            try
                            {
                                // Check the device name from the features node
                                string nameFromQueue = (result.Properties["Name"].Value)?.ToString();
                                // A missing value stays null; String.Compare treats two nulls as
                                // equal, so a null name would match a row whose compared column is
                                // also null.
                                string shareFromQueue = (result.Properties["ShareName"].Value)?.ToString();
                                if (bShared)
                                {
                                    // Case is ignored, so "Queue1" and "queue1" match; a
                                    // non-matching row moves to the next one.
                                    if (String.Compare(shareFromQueue, name, true) != 0)
                                        continue;
                                } 
                                else
                                {
                                    if (String.Compare(nameFromQueue, name, true) != 0)
                                        continue;
                                }

                                String strPrinterStatus = (result.Properties["PrinterStatus"].Value)?.ToString();
                                // Rewrites the text in place, e.g. "3" to "Idle", for the success
                                // message only; the verdict comes from the two extended columns
                                // read next.
                                GetPrinterStatus (ref strPrinterStatus);
                                String strExtendedDetectedErrorState = (result.Properties["ExtendedDetectedErrorState"].Value)?.ToString();
                                String strExtendedPrinterStatus = (result.Properties["ExtendedPrinterStatus"].Value)?.ToString();
                                PQ_STATUS printerError = GetPrinterError(strExtendedDetectedErrorState, strExtendedPrinterStatus);

                                // Only NO_ERROR counts as success; STATUS_NOT_AVAILABLE and every
                                // other status fail the test.
                                if (printerError == PQ_STATUS.NO_ERROR)
                                {
                                    reason += String.Format("{0} - [VALID] Found Printer and Printer Status Is OK {1}\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), (String.IsNullOrEmpty(strPrinterStatus) ? "" : "("+ strPrinterStatus + ")"));
                                    bRetStatus = true;
                                }
                                else
                                {
                                    reason += String.Format("{0} - *** Found Printer and Detected Error State {1} ***\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), printerError.GetEnumDescription());
                                    bRetStatus = false;
                                }

                                // Returning from inside the loop disposes the pipeline and
                                // runspace through their using blocks, and the finally still
                                // appends the separator.
                                return bRetStatus;
                            }
                            catch (Exception)
                            {
                                // Ignore the get and goto next entry
                            }
                        }

                        // OK we're connected but not found
                        if (!bShared)
                            reason += String.Format("{0} - *** Could Not Find Local Printer '{1}' On Computer '{2}'\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), name, machine);
                        else
                            reason += String.Format("{0} - *** Could Not Find Printer Share '{1}' On Computer '{2}'\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), name, machine);

                        // Reached when every row was skipped or threw while being read; the
                        // message above says whether a share or a local name was sought.
                        bRetStatus = false;
                        return bRetStatus;
                    }
                }
            }
            catch (Exception e)
            {
                // Covers failures building the runspace or invoking the query; execution then
                // falls through to the final return with false.
                reason += String.Format("{0} - *** Failed to reach printer queue *** {1}\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), e.ExceptionSimpleToString());
                bRetStatus = false;
            }
            finally
            {
                // Runs on every exit from the try, including the early returns, so each test block
                // in the report ends with three line breaks.
                reason = reason + Environment.NewLine + Environment.NewLine + Environment.NewLine;
            }

            return bRetStatus;
        }

        /// <summary>
        /// Same check as TestPrinterByPS but through System.Management against root\cimv2 on the
        /// local or a remote machine. Unlike the PowerShell variant, an error while reading a row
        /// is not caught per row: it ends the scan and is reported by the outer catch as a failure
        /// to reach the queue.
        /// </summary>
        public static bool TestPrinterByWMI(string machine, string logon, string password, string name, bool bShared, ref int iTestCount, ref string reason, UpdateTestConnectStatus fnUpdateTestConnectStatus)
        {
            bool bRetStatus = true;

            //  Update User
            string strReason = String.Format("{0} - Test {1}: Query of Windows Printer\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), ++iTestCount);
            if (fnUpdateTestConnectStatus != null && fnUpdateTestConnectStatus(WEBAPI_WO_Status.PROCESSING, strReason, false) == true)
                throw new MyUserException("User Cancelled");

            reason += strReason;

            try
            {
                // Start WMI Environment
                bool bLocal = Utilities.IsLocalMachine(machine);

                var connOptions = new ConnectionOptions();
                // With no logon the process identity is used at Impersonate level; otherwise the
                // given user and password go into the connection options.
                if (String.IsNullOrEmpty(logon))
                    connOptions.Impersonation = ImpersonationLevel.Impersonate;
                else
                {
                    connOptions.Username = logon;
                    connOptions.Password = password;
                }

                String scope;
                // A local target uses the namespace without a server part, \root\cimv2, while a
                // remote machine SRV1 gives \\SRV1\root\cimv2.
                if (bLocal) 
                    scope = @"\root\cimv2";
                else
                    scope = string.Format(@"\\{0}\root\cimv2", machine);

                var managementScope = new ManagementScope(scope, connOptions);
                try
                {
                    // Connecting first lets a connect failure be reported with the namespace path
                    // before any query runs; the return passes through the finally.
                    managementScope.Connect();
                }
                catch (Exception e)
                {
                    reason += String.Format("{0} - *** Failed to connect to WMI namespace {1} *** {2}\r\n\t", DateTime.UtcNow.ToString("HH:mm:ss"), scope, e.ExceptionSimpleToString());
                    bRetStatus = false;
                    return bRetStatus;
                }

                // Every printer on the host is returned and filtered here by name, so the cost
                // grows with the number of queues.
                var objectQuery = new ObjectQuery("SELECT * FROM Win32_Printer");
                using (var searcher = new ManagementObjectSearcher(managementScope, objectQuery))
                using (var queryResults = searcher.Get())
                {
                foreach (ManagementObject queryObj in queryResults)
                {
                    // Check the device name object
                    string nameFromQueue = queryObj["Name"]?.ToString();
                    string shareFromQueue = queryObj["ShareName"]?.ToString();
                    // Same matching as the PowerShell path: share name when bShared, otherwise
                    // printer name, ignoring case.
                    if (bShared)
                    {
                        if (String.Compare(shareFromQueue, name, true) != 0)
                            continue;
                    } else {
                        if (String.Compare(nameFromQueue, name, true) != 0)
                            continue;
                    }

                    String strPrinterStatus = queryObj["PrinterStatus"]?.ToString();
                    GetPrinterStatus(ref strPrinterStatus);
                    String strExtendedDetectedErrorState = queryObj["ExtendedDetectedErrorState"]?.ToString();
                    String strExtendedPrinterStatus = queryObj["ExtendedPrinterStatus"]?.ToString();
                    PQ_STATUS printerError = GetPrinterError(strExtendedDetectedErrorState, strExtendedPrinterStatus);

                    if (printerError == PQ_STATUS.NO_ERROR)
                    {
                        reason += String.Format("{0} - [VALID] Found Printer and Printer Status Is OK {1}\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), (String.IsNullOrEmpty(strPrinterStatus) ? "" : "(" + strPrinterStatus + ")"));
                        bRetStatus = true;
                    }
                    else
                    {
                        reason += String.Format("{0} - *** Found Printer and Detected Error State {1} ***\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), printerError.GetEnumDescription());
                        bRetStatus = false;
                    }

                    // The first matching printer decides the result; the using blocks dispose the
                    // searcher and the result collection on this return.
                    return bRetStatus;
                }
                }

                // OK we're connected but not found
                if (!bShared)
                    reason += String.Format("{0} - *** Could Not Find Local Printer '{1}' On Computer '{2}'\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), name, machine);
                else
                    reason += String.Format("{0} - *** Could Not Find Printer Share '{1}' On Computer '{2}'\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), name, machine);

                // Reached only after the whole collection was enumerated without a match.
                bRetStatus = false;
                return bRetStatus;
            }
            catch (Exception e)
            {
                // Catches failures outside the connect step, such as the query or reading a row,
                // and falls through to return false.
                reason += String.Format("{0} - *** Failed to reach printer queue *** {1}\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), e.ExceptionSimpleToString());
                bRetStatus = false;
            }
            finally
            {
                reason = reason + Environment.NewLine + Environment.NewLine + Environment.NewLine;
            }

            return bRetStatus;
        }

        /// <summary>
        /// Issues one HTTP GET with the given port, credentials, authentication scheme, certificate
        /// handling and proxy, and returns true when Get does not raise an IPWorksException.
        /// Redirects are always followed, so success reflects the final target. Option names are
        /// matched ignoring case, and an unrecognised value leaves the component default in place.
        /// </summary>
        public static bool TestURL(string url, int? port
                                        , string logon, string password, string auth
                                        , bool bAcceptAnyCert
                                        , string UrlProxyServer, int? UrlProxyPort, string UrlProxyUser, string UrlProxyPassword, string UrlProxyAuthMode, string UrlProxySSL, bool UrlProxyAutoDetect
                                        , ref int iTestCount, ref string reason, UpdateTestConnectStatus fnUpdateTestConnectStatus)
        {
            bool bRetStatus = true;

            //  Update User
            string strReason = String.Format("{0} - Test {1}: Access of URL '{2}'\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), ++iTestCount, url);
            if (fnUpdateTestConnectStatus != null && fnUpdateTestConnectStatus(WEBAPI_WO_Status.PROCESSING, strReason, false) == true)
                throw new MyUserException("User Cancelled");

            reason += strReason;

            try
            {
                var HttpTest = new nsoftware.IPWorks.Http();
                HttpTest.RuntimeLicense = "YOUR_IPWORKS_RUNTIME_LICENSE";
                HttpTest.FollowRedirects = HttpFollowRedirects.frAlways;

                // A null, zero or negative port leaves the port implied by the URL.
                if (port != null && port > 0)
                     HttpTest.URLPort = (int)port;

                if (!string.IsNullOrEmpty(logon))
                {
                    HttpTest.User = logon;
                    HttpTest.Password = password;
                }

                // Empty or "None" leaves AuthScheme at its default; any other unrecognised name
                // does too.
                if (!String.IsNullOrEmpty(auth) && String.Compare(auth,"None",true) != 0)
                {
                    if (String.Compare(auth, "Basic", true) == 0)
                        HttpTest.AuthScheme = HttpAuthSchemes.authBasic;
                    else  if (String.Compare(auth, "Digest", true) == 0)
                        HttpTest.AuthScheme = HttpAuthSchemes.authDigest;
                    else if (String.Compare(auth, "NTLM", true) == 0)
                        HttpTest.AuthScheme = HttpAuthSchemes.authNtlm;
                    else if (String.Compare(auth, "Negotiate", true) == 0)
                        HttpTest.AuthScheme = HttpAuthSchemes.authNegotiate;
                }

                // With bAcceptAnyCert the handler below accepts whatever certificate the server
                // presents, so certificate problems do not fail the test.
                if (bAcceptAnyCert)
                    HttpTest.OnSSLServerAuthentication += Http_OnSSLServerAuthentication;

                // Auto-detection applies even without a proxy server name; the remaining proxy
                // options are set only when a server name is given.
                if (UrlProxyAutoDetect)
                    HttpTest.Proxy.AutoDetect = true;

                if (!string.IsNullOrEmpty(UrlProxyServer))
                {
                    HttpTest.Proxy.Server = UrlProxyServer;
                    if (UrlProxyPort != null && UrlProxyPort > 0)
                        HttpTest.Proxy.Port = (int)UrlProxyPort;
                    if (!string.IsNullOrEmpty(UrlProxyUser))
                    {
                        HttpTest.Proxy.User = UrlProxyUser;
                        HttpTest.Proxy.Password = UrlProxyPassword;
                    }

                    // Proxy auth and SSL names are only read when a proxy server is configured;
                    // unknown names keep the component defaults.
                    if (!string.IsNullOrEmpty(UrlProxyAuthMode))
                    {
                        if (String.Compare(UrlProxyAuthMode, "None", true) == 0)
                            HttpTest.Proxy.AuthScheme = ProxyAuthSchemes.authNone;
                        else if (String.Compare(UrlProxyAuthMode, "Basic", true) == 0)
                            HttpTest.Proxy.AuthScheme = ProxyAuthSchemes.authBasic;
                        else if (String.Compare(UrlProxyAuthMode, "Digest", true) == 0)
                            HttpTest.Proxy.AuthScheme = ProxyAuthSchemes.authDigest;
                        else if (String.Compare(UrlProxyAuthMode, "NTLM", true) == 0)
                            HttpTest.Proxy.AuthScheme = ProxyAuthSchemes.authNtlm;
                        else if (String.Compare(UrlProxyAuthMode, "Negotiate", true) == 0)
                            HttpTest.Proxy.AuthScheme = ProxyAuthSchemes.authNegotiate;
                    }

                    if (!string.IsNullOrEmpty(UrlProxySSL))
                    {
                        if (String.Compare(UrlProxySSL, "Automatic", true) == 0)
                            HttpTest.Proxy.SSL = ProxySSLTypes.psAutomatic;
                        else if (String.Compare(UrlProxySSL, "Always", true) == 0)
                            HttpTest.Proxy.SSL = ProxySSLTypes.psAlways;
                        else if (String.Compare(UrlProxySSL, "Never", true) == 0)
                            HttpTest.Proxy.SSL = ProxySSLTypes.psNever;
                        else if (String.Compare(UrlProxySSL, "Tunnel", true) == 0)
                            HttpTest.Proxy.SSL = ProxySSLTypes.psTunnel;
                    }
                }

                try
                {
                    // Only whether Get throws decides the result; the response is not otherwise
                    // inspected.
                    HttpTest.Get(url);
                    reason += String.Format("{0} - [VALID]\r\n", DateTime.UtcNow.ToString("HH:mm:ss"));
                    bRetStatus = true;
                }
                catch (IPWorksException ex)
                {
                    // IPWorks errors carry a numeric Code shown in the report; any other exception
                    // goes to the outer catch and is reported without one.
                    reason += String.Format("{0} - *** Error *** {1} (Code: {2})\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), ex.ExceptionSimpleToString(), ex.Code);
                    bRetStatus = false;
                }
                return bRetStatus;
            }
            catch (Exception e)
            {
                reason += String.Format("{0} - *** Exception *** {1}\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), e.ExceptionSimpleToString());
                //  Unable to connect so failed
                return false;
            }
            finally
            {
                // Runs after both the normal return and the catch, so the separator is appended to
                // the caller's reason in every case.
                reason = reason + Environment.NewLine + Environment.NewLine + Environment.NewLine;
            }
        }

        /// <summary>
        /// Sets Accept on the certificate event so the handshake continues regardless of the
        /// certificate's validation result.
        /// </summary>
        private static void Http_OnSSLServerAuthentication(object sender, HttpSSLServerAuthenticationEventArgs e)
        {
            e.Accept = true;
        }

        /// <summary>
        /// Opens and closes one SMTP session, returning true when Connect succeeds; no mail is
        /// sent. Recognised auth names, ignoring case, are "User Password", "NTLM" and "Kerberos",
        /// and SSL modes are "None", "Automatic", "Implicit" and "Explicit"; any other value keeps
        /// the component default.
        /// </summary>
        public static bool TestSMTP(string machine, int? port, string logon, string password,
                                    string auth, string sslmode,
                                    ref int iTestCount, ref string reason, UpdateTestConnectStatus fnUpdateTestConnectStatus)
        {
            bool bRetStatus = true;

            //  Update User
            string strReason = String.Format("{0} - Test {1}: Access of SMTP Mail\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), ++iTestCount);
            if (fnUpdateTestConnectStatus != null && fnUpdateTestConnectStatus(WEBAPI_WO_Status.PROCESSING, strReason, false) == true)
                throw new MyUserException("User Cancelled");

            reason += strReason;

            try
            {
                // SMTP check 
                Smtp smtpTest = new Smtp();
                 smtpTest.RuntimeLicense = "YOUR_IPWORKS_RUNTIME_LICENSE";
                smtpTest.MailServer = machine;
                // A null, zero or negative port keeps the component's default mail port.
                if (port != null && port > 0)
                    smtpTest.MailPort = (int)port;
                if (!string.IsNullOrEmpty(logon))
                {
                    smtpTest.User = logon;
                    smtpTest.Password = password;
                }
                if (!String.IsNullOrEmpty(auth) && String.Compare(auth, "None", true) != 0)
                {
                    if (String.Compare(auth, "User Password", true) == 0)
                        smtpTest.AuthMechanism = SmtpAuthMechanisms.amUserPassword;
                    else if (String.Compare(auth, "NTLM", true) == 0)
                        smtpTest.AuthMechanism = SmtpAuthMechanisms.amNTLM;
                    else if (String.Compare(auth, "Kerberos", true) == 0)
                        smtpTest.AuthMechanism = SmtpAuthMechanisms.amKerberos;
                }
                if (!string.IsNullOrEmpty(sslmode))
                {
                    if (String.Compare(sslmode, "None", true) == 0)
                        smtpTest.SSLStartMode = SmtpSSLStartModes.sslNone;
                    else if (String.Compare(sslmode, "Automatic", true) == 0)
                        smtpTest.SSLStartMode = SmtpSSLStartModes.sslAutomatic;
                    else if (String.Compare(sslmode, "Implicit", true) == 0)
                        smtpTest.SSLStartMode = SmtpSSLStartModes.sslImplicit;
                    else if (String.Compare(sslmode, "Explicit", true) == 0)
                        smtpTest.SSLStartMode = SmtpSSLStartModes.sslExplicit;
                }

                try
                {
                    // Connect alone decides the result.
                    smtpTest.Connect();
                    reason += String.Format("{0} - [VALID]\r\n", DateTime.UtcNow.ToString("HH:mm:ss"));
                    bRetStatus = true;
                }
                catch (IPWorksException ex)
                {
                    reason += String.Format("{0} - *** Error *** {1} (Code: {2})\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), ex.ExceptionSimpleToString(), ex.Code);
                    bRetStatus = false;
                }
                finally
                {
                    // Disconnect runs even after a failed Connect and its IPWorks errors are
                    // discarded, so cleanup of that kind does not change the verdict; Dispose then
                    // releases the component.
                    try { smtpTest.Disconnect(); } catch (IPWorksException) { }
                    smtpTest.Dispose();
                }

                return bRetStatus;
            }
            catch (Exception e)
            {
                // Exceptions other than IPWorksException, such as one from configuring the
                // component, are reported here as a failed test.
                reason += String.Format("{0} - *** Exception *** {1}\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), e.ExceptionSimpleToString());
                //  Unable to connect so failed
                return false;
            }
            finally
            {
                reason = reason + Environment.NewLine + Environment.NewLine + Environment.NewLine;
            }
        }

        /// <summary>
        /// Same connect-and-disconnect probe as TestSMTP against a POP3 server, using the Pop
        /// component and its own enum types for auth mechanism and SSL start mode.
        /// </summary>
        public static bool TestPOP3(string machine, int? port, string logon, string password,
                                    string auth, string sslmode,
                                    ref int iTestCount, ref string reason, UpdateTestConnectStatus fnUpdateTestConnectStatus)
        {
            bool bRetStatus = true;

            //  Update User
            string strReason = String.Format("{0} - Test {1}: Access of POP3 Mail\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), ++iTestCount);
            if (fnUpdateTestConnectStatus != null && fnUpdateTestConnectStatus(WEBAPI_WO_Status.PROCESSING, strReason, false) == true)
                throw new MyUserException("User Cancelled");

            reason += strReason;

            try
            {
                // POP3 check 
                Pop popTest = new Pop();
                popTest.RuntimeLicense = "YOUR_IPWORKS_RUNTIME_LICENSE";
                popTest.MailServer = machine;
                if (port != null && port > 0)
                    popTest.MailPort = (int)port;
                if (!string.IsNullOrEmpty(logon))
                {
                    popTest.User = logon;
                    popTest.Password = password;
                }
                if (!String.IsNullOrEmpty(auth) && String.Compare(auth, "None", true) != 0)
                {
                    if (String.Compare(auth, "User Password", true) == 0)
                        popTest.AuthMechanism = PopAuthMechanisms.amUserPassword;
                    else if (String.Compare(auth, "NTLM", true) == 0)
                        popTest.AuthMechanism = PopAuthMechanisms.amNTLM;
                    else if (String.Compare(auth, "Kerberos", true) == 0)
                        popTest.AuthMechanism = PopAuthMechanisms.amKerberos;
                }
                if (!string.IsNullOrEmpty(sslmode))
                {
                    if (String.Compare(sslmode, "None", true) == 0)
                        popTest.SSLStartMode = PopSSLStartModes.sslNone;
                    else if (String.Compare(sslmode, "Automatic", true) == 0)
                        popTest.SSLStartMode = PopSSLStartModes.sslAutomatic;
                    else if (String.Compare(sslmode, "Implicit", true) == 0)
                        popTest.SSLStartMode = PopSSLStartModes.sslImplicit;
                    else if (String.Compare(sslmode, "Explicit", true) == 0)
                        popTest.SSLStartMode = PopSSLStartModes.sslExplicit;
                }

                try
                {
                    popTest.Connect();
                    reason += String.Format("{0} - [VALID]\r\n", DateTime.UtcNow.ToString("HH:mm:ss"));
                    bRetStatus = true;
                }
                catch (IPWorksException ex)
                {
                    reason += String.Format("{0} - *** Error *** {1} (Code: {2})\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), ex.ExceptionSimpleToString(), ex.Code);
                    bRetStatus = false;
                }
                finally
                {
                    // As in TestSMTP, cleanup runs on both outcomes and IPWorks errors from
                    // Disconnect are ignored.
                    try { popTest.Disconnect(); } catch (IPWorksException) { }
                    popTest.Dispose();
                }

                return bRetStatus;
            }
            catch (Exception e)
            {
                reason += String.Format("{0} - *** Exception *** {1}\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), e.ExceptionSimpleToString());
                //  Unable to connect so failed
                return false;
            }
            finally
            {
                reason = reason + Environment.NewLine + Environment.NewLine + Environment.NewLine;
            }
        }
    }
}
