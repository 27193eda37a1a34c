using System.Collections.Generic;

namespace ATMDll
{
    /// <summary>A vendor's CLI command that prints a table, and the columns to read from its output.</summary>
    public class VendorFeatureCliTable
    {
        public string command { get; set; }
        public string pageoff { get; set; }
        public Dictionary<string, int> columns { get; set; }
    }

    public static partial class GlobalVariables
    {
        /// <summary>Vendor CLI commands by sysObjectID prefix and feature; the tree ships none, so
        /// every device falls back to its own logon settings (018 AldeZo TestIpDeviceConsole).</summary>
        public static readonly Dictionary<string, Dictionary<string, VendorFeatureCliTable>> VendorFeatureCLI
            = new Dictionary<string, Dictionary<string, VendorFeatureCliTable>>();

        public static VendorFeatureCliTable GetVendorSpecificFeatureCLI(string ipaddress, string sysObjectId, string feature)
        {
            foreach (var vendor in VendorFeatureCLI)
                if (sysObjectId != null && sysObjectId.StartsWith(vendor.Key) && vendor.Value.TryGetValue(feature, out var table))
                    return table;
            return null;
        }
    }
}
