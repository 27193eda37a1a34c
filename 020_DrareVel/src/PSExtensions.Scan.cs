using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;

namespace DrareVel
{
    // Runspace helpers of the Azure network scan (196_DalbeVel) and test connect (018_AldeZo)
    public static partial class PSExtensions
    {
        // lets the session's web calls (module galleries, cloud logons) use TLS 1.2
        public static void UseTLS12(this Runspace runspace)
        {
            RunOrThrow(runspace, "[Net.ServicePointManager]::SecurityProtocol = [Net.ServicePointManager]::SecurityProtocol -bor [Net.SecurityProtocolType]::Tls12");
        }

        // the subscriptions of the logged-on Az account: id → name
        public static void GetAzureSubscriptionIds(this Runspace runspace, ref Dictionary<string, string> subscriptions)
        {
            Collection<PSObject> output;
            string reason;
            if (!runspace.RunScript("Get-AzSubscription -ErrorAction Stop | Select-Object Id, Name", out output, out reason))
                throw new Exception(reason);
            subscriptions = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (PSObject o in output.Where(o => o != null))
                subscriptions[o.Properties["Id"]?.Value?.ToString() ?? string.Empty] = o.Properties["Name"]?.Value?.ToString();
        }

        // the id of the current Az context's subscription, and its name
        public static string GetCurrentAzureSubscription(this Runspace runspace, ref string subscriptionName)
        {
            Collection<PSObject> output;
            string reason;
            if (!runspace.RunScript("(Get-AzContext -ErrorAction Stop).Subscription | Select-Object Id, Name", out output, out reason))
                throw new Exception(reason);
            PSObject o = output?.FirstOrDefault(p => p != null);
            if (o == null)
                throw new Exception("No current Azure subscription");
            subscriptionName = o.Properties["Name"]?.Value?.ToString();
            return o.Properties["Id"]?.Value?.ToString();
        }
    }
}
