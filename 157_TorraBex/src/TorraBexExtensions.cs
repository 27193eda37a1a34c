using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Text;

namespace TorraBex
{
    // helpers called by Test.ReadDefinitionXml and TestExtension.Test(PSModule)
    internal static class TorraBexExtensions
    {
        // the XML text as a readable stream
        public static Stream GenerateStreamFromString(this string s)
        {
            return new MemoryStream(Encoding.UTF8.GetBytes(s ?? string.Empty));
        }

        // highest installed version of a PowerShell module in the runspace.
        // false with an empty errorMsg: the module is not installed; false with errorMsg: it could not be tested
        public static bool GetInstalledModuleInfo(this Runspace runspace, string moduleName, out string version, out string errorMsg)
        {
            version = string.Empty;
            errorMsg = string.Empty;
            try
            {
                using (PowerShell ps = PowerShell.Create())
                {
                    ps.Runspace = runspace;
                    ps.AddCommand("Get-Module").AddParameter("ListAvailable").AddParameter("Name", moduleName);
                    Collection<PSObject> results = ps.Invoke();
                    Version best = null;
                    foreach (PSObject obj in results)
                    {
                        Version v = obj?.Properties["Version"]?.Value as Version;
                        if (v != null && (best == null || v > best)) best = v;
                    }
                    if (best == null) return false;
                    version = best.ToString();
                    return true;
                }
            }
            catch (Exception e)
            {
                errorMsg = e.Message;
                return false;
            }
        }
    }
}
