using System;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Security;

namespace DrareVel
{
    public static partial class PSExtensions
    {
        /// <summary>
        /// A (not yet opened) runspace that runs PowerShell on the machine through WinRM remoting: HTTPS on port 5986 or
        /// HTTP on 5985 unless a port is given; with the account given, else as the current user. bSkipCertCheck accepts
        /// a certificate of another name or an untrusted issuer.
        /// </summary>
        public static Runspace GetPSRemotingRunspace(this string machine, string user, string password, int? port, bool bHttps, bool bSkipCertCheck = false)
        {
            PSCredential credential = null;
            if (!String.IsNullOrEmpty(user))
            {
                SecureString secure = new SecureString();
                foreach (char c in password ?? String.Empty)
                    secure.AppendChar(c);
                credential = new PSCredential(user, secure);
            }
            WSManConnectionInfo info = new WSManConnectionInfo(bHttps, machine, port ?? (bHttps ? 5986 : 5985), "/wsman",
                "http://schemas.microsoft.com/powershell/Microsoft.PowerShell", credential);
            if (bSkipCertCheck)
            {
                info.SkipCACheck = true;
                info.SkipCNCheck = true;
            }
            return RunspaceFactory.CreateRunspace(info);
        }
    }
}
