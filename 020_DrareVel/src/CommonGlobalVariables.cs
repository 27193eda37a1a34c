namespace DrareVel
{
    // Settings shared by the CMDB-X engines (network discovery 196_DalbeVel, test connect 018_AldeZo)
    public static class CommonGlobalVariables
    {
        // true: the ping scan pings each address on its own thread (old implementation); false: FastScanIP
        public static bool g_UseOldPingImpl = false;
        // API key of the Cisco Meraki dashboard; empty when Meraki is not configured
        public static string g_MerakiAPIKey = string.Empty;
    }
}
