/*
 * Holds the fixed strings shared across the code: default group names, a credential name prefix,
 * and the type and subtype names of each monitored entity.
 */
namespace ValroVan
{
    public static class Constants
    {
        /// <summary>
        /// These are const, so other assemblies copy the values in at compile time and keep the old
        /// text until they are rebuilt.
        /// </summary>
        public const string defaultNetworkGroup = "First Network Group";
        public const string defaultEAPGroup = "Enterprise Applications";
        public const string defaultMonitoringGroup = "&MG_DEMO";
        public const string credentialPrefix = "&CRED_";

        /// <summary>
        /// Top-level entity type names; each group of EntitySubType strings below refines the type
        /// listed just before it.
        /// </summary>
        public const string EntityTypeWindows = "windows";
        public const string EntityTypeUnix = "unix";
        public const string EntityTypeIPAddress = "ip";
        public const string EntityTypeiSeries = "as400";
        public const string EntityTypeXenServer = "xenserver";
        public const string EntityTypeCluster = "windows_cluster";
        /// <summary>
        /// Cluster subtype names contain spaces, unlike the other type strings, which use
        /// underscores, so matches on them must include the space.
        /// </summary>
        public const string EntitySubTypeClusterNode = "cluster node";
        public const string EntitySubTypeClusterGroup = "cluster group";
        public const string EntitySubTypeClusterNetwork = "cluster network";
        public const string EntitySubTypeClusterInterface = "cluster interface";
        public const string EntitySubTypeClusterResource = "cluster resource";
        public const string EntityTypePrinterQueue = "printer_queue";
        public const string EntityTypeVMware = "vmware";
        public const string EntitySubTypeVMwareESX = "esx";
        public const string EntitySubTypeVMwareDatacenter = "vm_datacenter";
        public const string EntitySubTypeVMwareCluster = "vm_cluster";
        public const string EntitySubTypeVMwareResourcePool = "vm_rspl";
        public const string EntityTypeInternet = "internet_object";
        public const string EntitySubTypeInternetUrl = "url";
        public const string EntitySubTypeInternetFtp = "ftp";
        public const string EntitySubTypeInternetEmail = "mail";
        public const string EntityTypeOffice365 = "office365";
        public const string EntityTypeSQLMI = "sqlmi";
        public const string EntityTypeGeneric = "generic";
        public const string EntityTypeLink = "link";
        public const string EntityTypeEAP = "eap";
    }
}
