/*
 * Opens and closes an Exchange Online session in a PowerShell runspace by running embedded
 * scripts. Connect requires an organization name, then runs node-derived variable text ahead of
 * the connect script. Disconnect discards all output and errors.
 */
using NorviRa;
using DrareVel;
using log4net;
using System.Collections.ObjectModel;
using System.Management.Automation;
using System.Management.Automation.Runspaces;

namespace BelvaNix
{
    public static class ExchangeOnlineExtensions
    {
        public static bool ConnectExchangeOnline(this Runspace runspace, OmegaCMDBXEntity node, ref string reason)
        {
            if (string.IsNullOrEmpty(node.office365?.Organization))
            {
                reason = $"{Constants.Microsoft365Unit} '{node.name}' is not configured (Missing Organization Name)";
                return false;
            }

            string scriptText = PSExtensions.GetPSResource("ConnectExchange.ps");
            // Passes null where the SharePoint variant passes its URL; prepending makes this text
            // run before the script body.
            scriptText = PSExtensions.GetMicrosoft365ScriptVariables(node, null) + scriptText;

            return runspace.RunScript(scriptText, out Collection<PSObject> _, out reason);
        }

        public static void DisconnectExchangeOnline(this Runspace runspace)
        {
            string scriptText = PSExtensions.GetPSResource("DisconnectExchange.ps");
            runspace.RunScript(scriptText, out Collection<PSObject> _, out string _);
        }
    }
}
