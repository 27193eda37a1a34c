using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;

namespace DrareVel
{
    // Runspace helpers that the CMDB-X jobs (snapshots, start/stop of VMs, test connect) call: run a script in an open
    // runspace, and log on to / off VMware vCenter (PowerCLI), XenServer and Azure (Az) in it.
    public static partial class PSExtensions
    {
        // Runs the script in the open runspace: its output, or false and the errors
        public static bool RunScript(this Runspace runspace, string script, out Collection<PSObject> output, out string reason)
        {
            reason = string.Empty;
            output = null;
            try
            {
                using (PowerShell ps = PowerShell.Create())
                {
                    ps.Runspace = runspace;
                    ps.AddScript(script);
                    output = ps.Invoke();
                    if (ps.HadErrors)
                    {
                        reason = string.Join(Environment.NewLine, ps.Streams.Error.Select(e => e.ToString()));
                        return false;
                    }
                    return true;
                }
            }
            catch (Exception ex)
            {
                reason = ex.Message;
                return false;
            }
        }

        public static bool RunScript(this Runspace runspace, string script, out string reason)
        {
            Collection<PSObject> output;
            return runspace.RunScript(script, out output, out reason);
        }

        // Runs a logon script; throws when it fails, so that the caller never thinks itself connected
        private static void RunOrThrow(Runspace runspace, string script)
        {
            string reason;
            if (!runspace.RunScript(script, out reason))
                throw new Exception(reason);
        }

        private static string Quote(string s)
        {
            return "'" + (s ?? string.Empty).Replace("'", "''") + "'";
        }

        private static string PSCredentialScript(string logon, string password)
        {
            return string.Format("$cred = New-Object System.Management.Automation.PSCredential({0}, (ConvertTo-SecureString {1} -AsPlainText -Force))\r\n",
                Quote(logon), Quote(password));
        }

        public static void ConnectVIServer(this Runspace runspace, string server, string logon, string password, int port, bool bNoHttps)
        {
            RunOrThrow(runspace, PSCredentialScript(logon, password) +
                string.Format("Connect-VIServer -Server {0} -Port {1} -Protocol {2} -Credential $cred -ErrorAction Stop | Out-Null",
                    Quote(server), port, bNoHttps ? "http" : "https"));
        }

        // a vCenter record without a port: the default port of its protocol
        public static void ConnectVIServer(this Runspace runspace, string server, string logon, string password, int? port, bool bNoHttps)
        {
            ConnectVIServer(runspace, server, logon, password, port ?? (bNoHttps ? 80 : 443), bNoHttps);
        }

        public static void DisconnectVIServer(this Runspace runspace)
        {
            string reason;
            runspace.RunScript("Disconnect-VIServer -Server * -Force -Confirm:$false", out reason);
        }

        public static void ConnectXenServer(this Runspace runspace, string server, string logon, string password)
        {
            RunOrThrow(runspace, string.Format("Connect-XenServer -Server {0} -UserName {1} -Password {2} -SetDefaultSession -NoWarnCertificates -ErrorAction Stop | Out-Null",
                Quote(server), Quote(logon), Quote(password)));
        }

        public static void DisconnectXenServer(this Runspace runspace)
        {
            string reason;
            runspace.RunScript("Get-XenSession | Disconnect-XenServer", out reason);
        }

        // Azure environment name of a cloud instance
        private static string AzEnvironment(AzureCloudInstanceType instance)
        {
            switch (instance)
            {
                case AzureCloudInstanceType.CHINA: return "AzureChinaCloud";
                case AzureCloudInstanceType.GERMANY: return "AzureGermanCloud";
                case AzureCloudInstanceType.US:
                case AzureCloudInstanceType.DOD:
                case AzureCloudInstanceType.GCCHIGH: return "AzureUSGovernment";
                default: return "AzureCloud";
            }
        }

        // Logs on as the application (service principal) with the certificate of the thumbprint
        public static void ConnectAzAccount(this Runspace runspace, string applicationId, string tenantId, string thumbprint, AzureCloudInstanceType instance)
        {
            RunOrThrow(runspace, string.Format("Connect-AzAccount -ServicePrincipal -ApplicationId {0} -Tenant {1} -CertificateThumbprint {2} -Environment {3} -ErrorAction Stop | Out-Null",
                Quote(applicationId), Quote(tenantId), Quote(thumbprint), AzEnvironment(instance)));
        }

        public static void SelectAzureSubscription(this Runspace runspace, string subscription, out string subscriptionName)
        {
            Collection<PSObject> output;
            string reason;
            if (!runspace.RunScript(string.Format("(Set-AzContext -Subscription {0} -ErrorAction Stop).Subscription.Name", Quote(subscription)), out output, out reason))
                throw new Exception(reason);
            subscriptionName = output?.FirstOrDefault()?.ToString() ?? subscription;
        }

        public static void DisconnectAzAccount(this Runspace runspace)
        {
            string reason;
            runspace.RunScript("Disconnect-AzAccount | Out-Null", out reason);
        }
    }
}
