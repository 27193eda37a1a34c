/*
 * Data contracts for network discovery: parameter types for AD, AD attribute, printer, IP range,
 * SNMP, Vim and Azure scans, and the item type a scan reports. There is also a wrapper that adds a
 * completion flag and messages to found items, and a request that stores chosen items into a
 * group. Defaults come from property initializers, so they hold only for objects built with new.
 * DataContractSerializer creates objects without running constructors, so on that path a member
 * absent from the payload keeps its type default instead.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NorviRa
{
    /// <summary>
    /// One vendor-scoped key and value pair; OmegaCMDBXNetworkGroup carries a list of these.
    /// </summary>
    [global::System.Serializable, DataContract]
    public class OmegaCMDBXExtendedProp
    {
        [DataMember]
        public string Vendor { get; set; }
        [DataMember]
        public string Key { get; set; }
        [DataMember]
        public string Value { get; set; }
    }

    /// <summary>
    /// One discovered item: identity and OS fields, printer fields, hosting and cloud placement
    /// fields and an OU. Strings left unset are null.
    /// </summary>
    [global::System.Serializable, DataContract]
    public class OmegaCMDBXNetworkScanFoundItem
    {
        [DataMember]
        public string name { get; set; }
        [DataMember]
        public string type { get; set; }
        [DataMember]
        public string subtype { get; set; }
        [DataMember]
        public bool is_domain_controller { get; set; }
        [DataMember]
        public string domain { get; set; }
        [DataMember]
        public string cluster { get; set; }
        /// <summary>
        /// Guid is a value type, so an unset object_type_uuid is Guid.Empty, not null.
        /// </summary>
        [DataMember]
        public Guid object_type_uuid { get; set; }
        [DataMember]
        public string os { get; set; }
        [DataMember]
        public string osver { get; set; }
        [DataMember]
        public string sysobjectid { get; set; }
        [DataMember]
        public string vendor { get; set; }
        [DataMember]
        public string make { get; set; }
        [DataMember]
        public string model { get; set; }
        [DataMember]
        public string internalName { get; set; }
        [DataMember]
        public string printer_local_name { get; set; }
        [DataMember]
        public string printer_share_name { get; set; }
        [DataMember]
        public string printer_computer { get; set; }
        /// <summary>
        /// Plain int, so an item with no method set reads as 0.
        /// </summary>
        [DataMember]
        public int printer_method { get; set; }
        [DataMember]
        public string alternative_ipaddress { get; set; }
        [DataMember]
        public string displayName { get; set; }
        [DataMember]
        public string description { get; set; }
        [DataMember]
        public bool public_end_point_enabled { get; set; }
        [DataMember]
        public ValroVan.HostingEnvironment HostingEnv { get; set; }
        /// <summary>
        /// Nullable so an unknown setting stays null instead of false; the save request uses a
        /// plain bool of the same name.
        /// </summary>
        [DataMember]
        public bool? bUseMeraki { get; set; }
        [DataMember]
        public DrareVel.ScanCredential SnmpCredential { get; set; }
        [DataMember]
        public string region { get; set; }
        [DataMember]
        public string resourceGroupName { get; set; }
        [DataMember]
        public string subscription { get; set; }
        [DataMember]
        public string subscription_name { get; set; }
        [DataMember]
        public string ou { get; set; }
        /// <summary>
        /// Nullable so an item whose liveness was not checked can be told apart from one found not
        /// alive.
        /// </summary>
        [DataMember]
        public bool? alive { get; set; }
    }

    /// <summary>
    /// Groups a completion flag, found items and text messages. messages starts empty when
    /// constructed, while foundItems has no initializer and is null until set.
    /// </summary>
    [global::System.Serializable, DataContract]
    public class OmegaCMDBXNetworkScanFoundItemsAsync
    {
        [DataMember]
        public bool bCompleted { get; set; }
        [DataMember]
        public List<OmegaCMDBXNetworkScanFoundItem> foundItems { get; set; }
        [DataMember]
        public List<string> messages { get; set; } = new List<string>();
    }

    /// <summary>
    /// Request to store scanned items into save_to_group, with keep_original_group and bUseMeraki
    /// as plain flags. reqUuid reads as Guid.Empty when left unset.
    /// </summary>
    [global::System.Serializable, DataContract]
    public class OmegaCMDBXSaveScanResults
    {
        [DataMember]
        public List<OmegaCMDBXNetworkScanFoundItem> items { get; set; }
        [DataMember]
        public string save_to_group { get; set; }
        [DataMember]
        public bool keep_original_group { get; set; }
        [DataMember]
        public bool bUseMeraki { get; set; }
        [DataMember]
        public Guid reqUuid { get; set; }
    }

    /// <summary>
    /// AD scan options: connection details and an OU, an OS filter qualified by the os_include and
    /// os_regex flags, and flags for servers only, live machines, dead machines and printers.
    /// </summary>
    [global::System.Serializable, DataContract]
    public class OmegaCMDBXADScanParams
    {
        [DataMember]
        public string domainController { get; set; }
        [DataMember]
        public string user { get; set; }
        [DataMember]
        public string password { get; set; }
        [DataMember]
        public string ou { get; set; }
        [DataMember]
        public bool os_include { get; set; }
        [DataMember]
        public string os { get; set; }
        [DataMember]
        public bool os_regex { get; set; }
        [DataMember]
        public bool server_only { get; set; }
        [DataMember]
        public bool liveOnly { get; set; }
        [DataMember]
        public bool bIncludeDeadMachines { get; set; }
        [DataMember]
        public bool bIncludePrinters { get; set; }
        [DataMember]
        public bool bSavePrintersOnly { get; set; }
    }

    /// <summary>
    /// Printer scan options for one machine, with an excludePrinters string and an int method whose
    /// values are not defined here.
    /// </summary>
    [global::System.Serializable, DataContract]
    public class OmegaCMDBXPrinterScanParams
    {
        [DataMember]
        public string machine { get; set; }
        [DataMember]
        public string excludePrinters { get; set; }
        [DataMember]
        public int method { get; set; }
        /// <summary>
        /// Both flags default to true for objects built with new, so a caller must clear them to
        /// widen or narrow the scan.
        /// </summary>
        [DataMember]
        public bool bLicensedOnly { get; set; } = true;
        [DataMember]
        public bool bIncludePrivate { get; set; } = true;
    }



    /// <summary>
    /// AD attribute query: ad_type and ad_path choose where to search, and class_name_value and
    /// custom_filter narrow it. append_to_ad_path is a flag on that path. limit is nullable, so it
    /// can stay unset instead of 0.
    /// </summary>
    public class OmegaCMDBXADScanAttributeParams
    {
        [DataMember]
        public string domainController { get; set; }
        [DataMember]
        public string user { get; set; }
        [DataMember]
        public string password { get; set; }
        [DataMember]
        public int ad_type { get; set; }
        [DataMember]
        public string ad_path { get; set; }
        [DataMember]
        public bool append_to_ad_path { get; set; }
        [DataMember]
        public string class_name_value { get; set; }
        [DataMember]
        public string custom_filter { get; set; }
        [DataMember]
        public string attrib_name { get; set; }
        [DataMember]
        public int? limit { get; set; }
    }

    /// <summary>
    /// One attribute's name and type with lists of distinguished names and of values. more is
    /// nullable, so true, false and unknown stay distinct.
    /// </summary>
    public class OmegaCMDBXADScanAttributeValue
    {
        [DataMember]
        public string attrib_name { get; set; }
        [DataMember]
        public string type { get; set; }
        [DataMember]
        public List<string> distinguishedNames { get; set; }
        [DataMember]
        public List<string> attrib_values { get; set; }
        [DataMember]
        public bool? more { get; set; }
    }

    /// <summary>
    /// IP range scan over DrareVel segments. A request built with new and given only ipranges
    /// carries timeout 3, retry 1 and threadLimit 30.
    /// </summary>
    [global::System.Serializable, DataContract]
    public class OmegaCMDBXIPScanParams
    {
        [DataMember]
        public List<DrareVel.ScanNetworkSegment> ipranges { get; set; }
        [DataMember]
        public int timeout { get; set; } = 3;
        [DataMember]
        public int retry { get; set; } = 1;
        [DataMember]
        public int threadLimit { get; set; } = 30;
    }

    /// <summary>
    /// SNMP scan options: the same timeout, retry and threadLimit defaults as the IP scan, plus a
    /// nullable port that may stay unset. It also holds a credential list, segments, console logon
    /// details and flags for neighbor polling, down ports and links.
    /// </summary>
    [global::System.Serializable, DataContract]
    public class OmegaCMDBXSnmpScanParams
    {
        [DataMember]
        public int? port { get; set; }
        [DataMember]
        public int timeout { get; set; } = 3;
        [DataMember]
        public int retry { get; set; } = 1;
        [DataMember]
        public int threadLimit { get; set; } = 30;
        [DataMember]
        public bool poll_neighbors { get; set; }
        [DataMember]
        public bool set_downport_flag { get; set; }
        [DataMember]
        public string console_logon { get; set; }
        [DataMember]
        public string console_password { get; set; }
        [DataMember]
        public List<DrareVel.ScanCredential> credentials { get; set; }
        [DataMember]
        public List<DrareVel.ScanNetworkSegment> segments { get; set; }
        [DataMember]
        public bool include_links { get; set; }
    }

    /// <summary>
    /// Vim scan options. VMPort defaults to 443, the standard HTTPS port, and bNoHttps is a
    /// separate flag that this class does not tie to the port.
    /// </summary>
    [global::System.Serializable, DataContract]
    public class OmegaCMDBXVimScanParams
    {
        [DataMember]
        public string credential { get; set; }
        [DataMember]
        public string vm_logon { get; set; }
        [DataMember]
        public string vm_password { get; set; }
        [DataMember]
        public int VMPort { get; set; } = 443;
        [DataMember]
        public bool bNoHttps { get; set; }
        /// <summary>
        /// All five include flags default to true, so a new object requests every listed kind until
        /// the caller clears some.
        /// </summary>
        [DataMember]
        public bool includeVirtualMachine { get; set; } = true;
        [DataMember]
        public bool includeESX { get; set; } = true;
        [DataMember]
        public string VCenter { get; set; }
        [DataMember]
        public bool includeDatacenter { get; set; } = true;
        [DataMember]
        public bool includeCluster { get; set; } = true;
        [DataMember]
        public bool includeResourcePool { get; set; } = true;
    }

    /// <summary>
    /// Azure scan options: a credential name, application and tenant ids, a thumbprint, and region,
    /// resource group and subscription filters. AzureCloudInstance is a plain int whose values are
    /// not defined here.
    /// </summary>
    [global::System.Serializable, DataContract]
    public class OmegaCMDBXAzureScanParams
    {
        [DataMember]
        public string credential { get; set; }
        [DataMember]
        public string applicationId { get; set; }
        [DataMember]
        public string tenantId { get; set; }
        [DataMember]
        public string thumbprint { get; set; }
        [DataMember]
        public int AzureCloudInstance { get; set; }
        [DataMember]
        public string region { get; set; }
        [DataMember]
        public string resource_group { get; set; }
        [DataMember]
        public string subscription { get; set; }
        [DataMember]
        public bool liveOnly { get; set; }
        /// <summary>
        /// Built with new, both include flags start true; liveOnly starts false.
        /// </summary>
        [DataMember]
        public bool includeVirtualMachine { get; set; } = true;
        [DataMember]
        public bool includeSQLMI { get; set; } = true;
    }
}
