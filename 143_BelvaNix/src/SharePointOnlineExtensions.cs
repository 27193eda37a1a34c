/*
 * Opens and closes a SharePoint Online session in a PowerShell runspace by running embedded
 * scripts. Connect requires both an organization name and a configured SharePoint URL, then runs
 * node-derived variable text ahead of the connect script. Disconnect discards all output and
 * errors.
 */
using NorviRa;
using DrareVel;
using System.Collections.ObjectModel;
using System.Management.Automation;
using System.Management.Automation.Runspaces;

namespace BelvaNix
{
    public static class SharePointOnlineExtensions
    {
        public static bool ConnectSharePointOnline(this Runspace runspace, OmegaCMDBXEntity node, string SPUrl, ref string reason)
        {
            if (string.IsNullOrEmpty(node.office365?.Organization))
            {
                reason = $"{Constants.Microsoft365Unit} '{node.name}' is not configured (Missing Organization Name)";
                return false;
            }

            if (string.IsNullOrEmpty(node.office365?.SPUrl))
            {
                reason = $"{Constants.Microsoft365Unit} '{node.name}' is not configured (Missing SharePoint URL)";
                return false;
            }

            string scriptText = PSExtensions.GetPSResource("ConnectSPO.ps");
            // The SPUrl argument, not the node's configured URL checked above, is what goes into
            // the variable text.
            scriptText = PSExtensions.GetMicrosoft365ScriptVariables(node, SPUrl) + scriptText;

            return runspace.RunScript(scriptText, out Collection<PSObject> _, out reason);
        }

        public static void DisconnectSharePointOnline(this Runspace runspace)
        {
            string scriptText = PSExtensions.GetPSResource("DisconnectSPO.ps");
            runspace.RunScript(scriptText, out Collection<PSObject> _, out string _);
        }
    }
}
