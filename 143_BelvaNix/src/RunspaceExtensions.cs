using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;

namespace BelvaNix
{
    // Gap: Runspace.RunScript, called by PSExtensions, ExchangeOnlineExtensions and SharePointOnlineExtensions and held nowhere
    public static class RunspaceExtensions
    {
        // Runs a PowerShell script in the open runspace: its output, or false and the errors
        public static bool RunScript(this Runspace runspace, string script, out Collection<PSObject> output, out string message)
        {
            message = string.Empty;
            output = null;
            try
            {
                using (var ps = PowerShell.Create())
                {
                    ps.Runspace = runspace;
                    ps.AddScript(script);
                    output = ps.Invoke();
                    if (ps.HadErrors)
                    {
                        message = string.Join(Environment.NewLine, ps.Streams.Error.Select(e => e.ToString()));
                        return false;
                    }
                    return true;
                }
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
        }
    }
}
