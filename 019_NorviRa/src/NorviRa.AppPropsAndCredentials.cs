/*
 * Defines data carriers for monitored-entity properties (SQL, Oracle, Exchange, internet checks,
 * Office365, SQLMI, generic, links, EAP rule sets), node selection, bulk web-API requests, display
 * filters, contact info, credentials, team channels and pending hotfixes. No class holds logic:
 * each has at most a parameterless constructor and auto-properties, so values pass through
 * unchanged and any check happens where they are filled or read. [DataContract] makes
 * DataContractSerializer write only the [DataMember] properties, under their property names, while
 * [Serializable] lets runtime formatters copy all fields. Several classes nest others as lists or
 * single objects, so a payload forms a small tree.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
using BrireVia;

namespace NorviRa
{

#region SQL

    /// <summary>
    /// SQL connection properties. Renaming a property changes its serialized member name and breaks
    /// existing payloads, which holds for every [DataMember] in this file.
    /// </summary>
    [DataContract]
    [Serializable]
	public class OmegaCMDBXEntityPropSQL
	{
        public OmegaCMDBXEntityPropSQL() {}

        [DataMember]
		public string instance { get; set; }
        /// <summary>
        /// Nullable so an unset port stays distinct from an explicit 0; DataContractSerializer
        /// writes null as a nil element and leaves the property null when the member is absent.
        /// </summary>
        [DataMember]
        public int? port { get; set; }
		[DataMember]
		public string database { get; set; }
        [DataMember]
        public string sql_logon { get; set; }
        [DataMember]
        public string sql_password { get; set; }
        /// <summary>
        /// impersonation is a string here, unlike the int Impersonation of the internet, SQLMI and
        /// generic property classes, so values cannot be copied between them without conversion.
        /// </summary>
        [DataMember]
        public string impersonation { get; set; }
        [DataMember]
        public string impersonation_user { get; set; }
        [DataMember]
        public string impersonation_password { get; set; }
        /// <summary>
        /// TrustServerCertificate and Encrypt are plain bools, so a payload that omits them reads
        /// back as false rather than as unset.
        /// </summary>
        [DataMember]
        public bool TrustServerCertificate { get; set; }
        [DataMember]
        public bool Encrypt { get; set; }
        /// <summary>
        /// Extra instances, each an OmegaCMDBXEntityPropSQLInstance. No constructor here creates
        /// the list, so it is null unless a caller or the payload supplies it, and code that
        /// iterates it needs a null check.
        /// </summary>
        [DataMember]
        public List<OmegaCMDBXEntityPropSQLInstance> sqlotherinstances { get; set; }
	}

#endregion SQL

#region Oracle

	/// <summary>
	/// One additional instance of an Oracle entity. It repeats the parent's port, service name and
	/// logon but has no list of its own, so instances nest only one level deep.
	/// </summary>
	[DataContract]
    [Serializable]
	public class OmegaCMDBXEntityPropOracleInstance
	{
        public OmegaCMDBXEntityPropOracleInstance() {}
        
        [DataMember]
        public int? port { get; set; }
        [DataMember]
        public string service_name { get; set; }
		[DataMember]
		public string logon { get; set; }
		[DataMember]
		public string password { get; set; }
	}

    /// <summary>
    /// Main Oracle connection values. oracleotherinstances holds further instances and, like the
    /// other lists in this file, is null until set.
    /// </summary>
    [DataContract]
    [Serializable]
	public class OmegaCMDBXEntityPropOracle
	{
        public OmegaCMDBXEntityPropOracle() {}

        [DataMember]
        public int? port { get; set; }
        [DataMember]
        public string service_name { get; set; }
        [DataMember]
        public string logon { get; set; }
        [DataMember]
        public string password { get; set; }
        [DataMember]
        public List<OmegaCMDBXEntityPropOracleInstance> oracleotherinstances { get; set; }
	}

#endregion Oracle

#region Exchange

    /// <summary>
    /// version is a non-nullable int, so an absent member reads back as 0, while exchange_auth and
    /// exchange_ssl are nullable and can stay unset.
    /// </summary>
    [DataContract]
    [Serializable]
    public class OmegaCMDBXEntityPropExchange
    {
        public OmegaCMDBXEntityPropExchange() {}
        
        [DataMember]
        public int version { get; set; }
        [DataMember]
        public string connection_uri { get; set; }
        [DataMember]
        public int? exchange_auth { get; set; }
        [DataMember]
        public bool? exchange_ssl { get; set; }
        /// <summary>
        /// All cluster nodes travel in this single string; splitting it into nodes is left to the
        /// code that reads it.
        /// </summary>
        [DataMember]
        public string exchange_cluster_nodes { get; set; }
    }

#endregion Exchange

#region Internet Object

    /// <summary>
    /// Wraps one URL so the urls list of OmegaCMDBXEntityPropInternetObject holds objects rather
    /// than bare strings.
    /// </summary>
    [DataContract]
    [Serializable]
    public class OmegaCMDBXEntityPropInternetObjectUrl
    {
        public OmegaCMDBXEntityPropInternetObjectUrl() { }

        [DataMember]
        public string url { get; set; }
    }

    /// <summary>
    /// Associated object of an internet object. It carries the parent's type, logon, port and mode
    /// fields but no proxy settings, URL list or associate of its own, so association is one level
    /// deep.
    /// </summary>
    [DataContract]
    [Serializable]
    public class OmegaCMDBXEntityPropInternetAssociateObject
    {
        public OmegaCMDBXEntityPropInternetAssociateObject() { }

        [DataMember]
        public ValroVan.InternetObjectType type { get; set; }
        [DataMember]
        public string internal_name { get; set; }
        [DataMember]
        public string Logon { get; set; }
        [DataMember]
        public string Password { get; set; }
        [DataMember]
        public int? Port { get; set; }
        [DataMember]
        public string AuthMode { get; set; }
        [DataMember]
        public string SSLMode { get; set; }
        [DataMember]
        public string Service { get; set; }
    }

	[DataContract]
    [Serializable]
	public class OmegaCMDBXEntityPropInternetObject
	{
		public OmegaCMDBXEntityPropInternetObject() {}

        [DataMember]
        public ValroVan.InternetObjectType type { get; set; }
        [DataMember]
        public string internal_name { get; set; }
        [DataMember]
        public string Logon { get; set; }
        [DataMember]
        public string Password { get; set; }
        [DataMember]
        public string Auth { get; set; }
        /// <summary>
        /// Impersonation is an int here, against the string impersonation of
        /// OmegaCMDBXEntityPropSQL.
        /// </summary>
        [DataMember]
        public int Impersonation { get; set; }
        [DataMember]
        public int? Port { get; set; }
        [DataMember]
        public string AuthMode { get; set; }
        [DataMember]
        public string SSLMode { get; set; }
        [DataMember]
        public string Service { get; set; }
        [DataMember]
        public string DestinationEmailAddress { get; set; }
        /// <summary>
        /// The UrlProxy* members group the proxy settings. UrlProxyPort is nullable, UrlProxySSL is
        /// a string rather than a bool, and UrlProxyAutoDetect is a separate flag, so how
        /// auto-detection combines with an explicit server is decided by the reader.
        /// </summary>
        [DataMember]
        public string UrlProxyServer { get; set; }
        [DataMember]
        public int? UrlProxyPort { get; set; }
        [DataMember]
        public string UrlProxyUser { get; set; }
        [DataMember]
        public string UrlProxyPassword { get; set; }
        [DataMember]
        public string UrlProxyAuthMode { get; set; }
        [DataMember]
        public string UrlProxySSL { get; set; }
        [DataMember]
        public bool UrlProxyAutoDetect { get; set; }
        /// <summary>
        /// A plain bool, so a payload without it reads back as false.
        /// </summary>
        [DataMember]
        public bool bAcceptAnyCert { get; set; }
        /// <summary>
        /// urls is a list and associate a single object; both are null unless set.
        /// </summary>
        [DataMember]
        public List<OmegaCMDBXEntityPropInternetObjectUrl> urls { get; set; }
        [DataMember]
        public OmegaCMDBXEntityPropInternetAssociateObject associate { get; set; }
	}

#endregion Internet Object

#region O365

    /// <summary>
    /// SKUEnabled is a nullable int rather than a bool, so it can stay unset or carry more than two
    /// values.
    /// </summary>
    [DataContract]
    [Serializable]
    public class OmegaCMDBXEntityPropOffice365
    {
        public OmegaCMDBXEntityPropOffice365() {}

        [DataMember]
        public string GlobalAdmin { get; set; }
        [DataMember]
        public string Hosting { get; set; }
        [DataMember]
        public string Organization { get; set; }
        [DataMember]
        public string SPUrl { get; set; }
        [DataMember]
        public string SKU { get; set; }
        [DataMember]
        public int? SKUEnabled { get; set; }
    }

#endregion O365

#region SQLMI

    /// <summary>
    /// Properties of a SQLMI entity. Like the internet and generic classes, it pairs Logon and
    /// Password with a string Auth and an int Impersonation.
    /// </summary>
    [DataContract]
    [Serializable]
    public class OmegaCMDBXEntityPropSQLMI
    {
        public OmegaCMDBXEntityPropSQLMI() {}

        [DataMember]
        public string internal_name { get; set; }
        /// <summary>
        /// DataContractSerializer writes enum values by member name, so renaming a
        /// DrareVel.SQLMILogonOption member breaks stored payloads, and a numeric value with no
        /// named member fails to serialize.
        /// </summary>
        [DataMember]
        public DrareVel.SQLMILogonOption LogonOption { get; set; }
        [DataMember]
        public int? Port { get; set; }
        [DataMember]
        public string database { get; set; }
        [DataMember]
        public string Logon { get; set; }
        [DataMember]
        public string Password { get; set; }
        [DataMember]
        public string Auth { get; set; }
        [DataMember]
        public int Impersonation { get; set; }
        /// <summary>
        /// PublicEndPoint is a plain bool that defaults to false, while EndPointUri is an
        /// independent string. Nothing in this class ties one to the other.
        /// </summary>
        [DataMember]
        public bool PublicEndPoint { get; set; }
        [DataMember]
        public string EndPointUri { get; set; }
        [DataMember]
        public string subscription { get; set; }
        [DataMember]
        public string subscription_name { get; set; }
        [DataMember]
        public string Hosting { get; set; }
    }

#endregion SQLMI

#region Generic

    /// <summary>
    /// Generic entity whose kind is given by ObjectTypeUUID instead of a dedicated class. An absent
    /// member deserializes as Guid.Empty.
    /// </summary>
    [DataContract]
    [Serializable]
    public class OmegaCMDBXEntityPropGeneric
    {
        public OmegaCMDBXEntityPropGeneric() {}

        [DataMember]
        public Guid ObjectTypeUUID { get; set; }
        [DataMember]
        public string internal_name { get; set; }
        [DataMember]
        public string Logon { get; set; }
        [DataMember]
        public string Password { get; set; }
        [DataMember]
        public string Auth { get; set; }
        [DataMember]
        public int Impersonation { get; set; }
    }

#endregion Generic

#region Link

    /// <summary>
    /// Link between two endpoints: each side, suffixed _1 and _2, has a device, a port and a system
    /// name, plus a neighbor flag.
    /// </summary>
    [DataContract]
    [Serializable]
    public class OmegaCMDBXEntityPropLink
    {
        public OmegaCMDBXEntityPropLink() {}
        
        [DataMember]
        public string device_1 { get; set; }
        [DataMember]
        public string port_1 { get; set; }
        [DataMember]
        public string system_name_1 { get; set; }
        [DataMember]
        public string device_2 { get; set; }
        [DataMember]
        public string port_2 { get; set; }
        [DataMember]
        public string system_name_2 { get; set; }
        /// <summary>
        /// devices_in_between and link_to_location are single strings, not lists, so any structure
        /// inside them is parsed by the reader.
        /// </summary>
        [DataMember]
        public string devices_in_between { get; set; }
        [DataMember]
        public string link_to_location { get; set; }
        [DataMember]
        public bool device_neighbor_1 { get; set; }
        [DataMember]
        public bool device_neighbor_2 { get; set; }
    }
#endregion Link

#region EAP

    /// <summary>
    /// One rule of an EAP object. weight is nullable so an unset weight stays distinct from 0.
    /// </summary>
    [DataContract]
    [Serializable]
    public class OmegaCMDBXEAPObjectRule
    {
        public OmegaCMDBXEAPObjectRule() {}
        
        [DataMember]
        public string toolset { get; set; }
        [DataMember]
        public string assemblyPrefix { get; set; }
        [DataMember]
        public string rule { get; set; }
        [DataMember]
        public bool use_outstanding_event { get; set; }
        [DataMember]
        public double? weight { get; set; }
    }
    
    /// <summary>
    /// One device entry of an EAP set, with its own weight, threshold, option and rule list.
    /// devicesOfMGroup and one_up_all_up are null when the payload omits them.
    /// </summary>
    [DataContract]
    [Serializable]
    public class OmegaCMDBXEAPObject
    {
        public OmegaCMDBXEAPObject() {}
        
        [DataMember]
        public string device { get; set; }
        [DataMember]
        public double? weight { get; set; }
        [DataMember]
        public DrareVel.EAPRuleOption option { get; set; }
        [DataMember]
        public double? threshold { get; set; }
        [DataMember]
        public List<OmegaCMDBXEAPObjectRule> rules { get; set; }
        [DataMember]
        public string[] devicesOfMGroup { get; set; }
        [DataMember]
        public bool? one_up_all_up { get; set; }
    }

    
	/// <summary>
	/// Root of the EAP tree, giving three levels: this object, its objects, and each object's
	/// rules. threshold appears both here and on each OmegaCMDBXEAPObject.
	/// </summary>
	[DataContract]
    [Serializable]
	public class OmegaCMDBXEntityPropEAP
	{
        public OmegaCMDBXEntityPropEAP() {}
        
        [DataMember]
        public DrareVel.EAPOption option { get; set; }
        [DataMember]
        public double? threshold { get; set; }
        [DataMember]
        public List<OmegaCMDBXEAPObject> objects { get; set; }
	}

#endregion EAP

#region SelectNode

    /// <summary>
    /// A selected node with its descriptive strings, suspension state and hosting environment.
    /// </summary>
    [DataContract]
    [Serializable]
    public class OmegaCMDBXSelectNode
    {
        public OmegaCMDBXSelectNode() {}

        [DataMember]
        public string name { get; set; }
        [DataMember]
        public string alias { get; set; }
        [DataMember]
        public string OS { get; set; }
        [DataMember]
        public string type { get; set; }
        [DataMember]
        public string subtype { get; set; }
        [DataMember]
        public string location { get; set; }
        [DataMember]
        public string contact { get; set; }
        [DataMember]
        public int SuspensionMode { get; set; }
        /// <summary>
        /// Nullable. The Utc suffix is only a name: this class neither sets nor checks
        /// DateTime.Kind.
        /// </summary>
        [DataMember]
        public DateTime? SuspendedUntilUtc { get; set; }
        [DataMember]
        public bool SuspensionCollectData { get; set; }
        [DataMember]
        public ValroVan.HostingEnvironment HostingEnv { get; set; }
        [DataMember]
        public bool bVCenter { get; set; }
        /// <summary>
        /// Carries any further string pairs. Keys are unique within the dictionary, and
        /// DataContractSerializer writes it as a list of key/value entries.
        /// </summary>
        [DataMember]
        public Dictionary<string, string> extra { get; set; }
    }


    /// <summary>
    /// Bulk license request over the listed products and nodes. remove_license is a plain bool, so
    /// it is false when absent.
    /// </summary>
    [DataContract]
    [Serializable]
    public class OmegaWebApiLicenseBulk
    {
        public OmegaWebApiLicenseBulk() {}

        [DataMember]
        public string[] products { get; set; }
        [DataMember]
        public string[] nodes { get; set; }
        [DataMember]
        public bool remove_license { get; set; }
    }

    /// <summary>
    /// Bulk flag request. critical, ignore, monitor_level and default_option are nullable, so a
    /// request can leave any of them unset.
    /// </summary>
    [DataContract]
    [Serializable]
    public class OmegaWebApiFlagBulk
    {
        public OmegaWebApiFlagBulk() {}

        [DataMember]
        public string[] nodes { get; set; }
        [DataMember]
        public bool? critical { get; set; }
        [DataMember]
        public bool? ignore { get; set; }
        [DataMember]
        public int? monitor_level { get; set; }
        [DataMember]
        public int? default_option { get; set; }
        [DataMember]
        public string default_value { get; set; }
    }

    /// <summary>
    /// bSuspend is required as a plain bool, while bCollectData and both times are nullable and may
    /// be omitted.
    /// </summary>
    [DataContract]
    [Serializable]
    public class OmegaWebApiSuspendBulk
    {
        public OmegaWebApiSuspendBulk() {}

        [DataMember]
        public string[] nodes { get; set; }
        [DataMember]
        public bool bSuspend { get; set; }
        [DataMember]
        public bool? bCollectData { get; set; }
        [DataMember]
        public DateTime? suspendUntilUtc { get; set; }
        [DataMember]
        public DateTime? suspendStartUtc { get; set; }
    }

    /// <summary>
    /// MaintenanceStart and MaintenanceEnd are strings rather than DateTime, so their format is
    /// checked only where they are parsed. MaintenaceCollectData is spelled as it stands, and that
    /// spelling is also its serialized member name.
    /// </summary>
    [DataContract]
    [Serializable]
    public class OmegaWebApiMaintBulk
    {
        public OmegaWebApiMaintBulk() {}

        [DataMember]
        public string[] nodes { get; set; }
        [DataMember]
        public string MaintenanceStart { get; set; }
        [DataMember]
        public string MaintenanceEnd { get; set; }
        [DataMember]
        public string MaintenanceCalendar { get; set; }
        [DataMember]
        public bool MaintenanceUseLocalTZ { get; set; }
        [DataMember]
        public bool MaintenaceCollectData { get; set; }
        [DataMember]
        public bool DoAppend { get; set; }
    }

    /// <summary>
    /// Node list plus a single engine string for a bulk test-connect request.
    /// </summary>
    [DataContract]
    [Serializable]
    public class OmegaWebApiTestConnectBulk
    {
        public OmegaWebApiTestConnectBulk() {}

        [DataMember]
        public string[] nodes { get; set; }
        [DataMember]
        public string engine { get; set; }
    }

#endregion SelectNode

#region Node Display

    /// <summary>
    /// show_node_option is a plain int code. network_groups, monitoring_groups and types are single
    /// strings, unlike the filterLicensedProducts array.
    /// </summary>
    [DataContract]
    [Serializable]
    public class OmegaCMDBXDisplay
    {
        public OmegaCMDBXDisplay() {}
        
        [DataMember]
        public int show_node_option { get; set; }
        [DataMember]
        public string[] filterLicensedProducts { get; set; }
        [DataMember]
        public string group_by { get; set; }
        [DataMember]
        public string network_groups { get; set; }
        [DataMember]
        public string monitoring_groups { get; set; }
        [DataMember]
        public string types { get; set; }
    }
#endregion Node Display

#region Contact Info

    /// <summary>
    /// Free-text contact fields. No format is enforced on the phone number, email address or URLs.
    /// </summary>
    [DataContract]
    [Serializable]
    public class OmegaContactInfo
    {
        public OmegaContactInfo() {}
        
        [DataMember]
        public string PointOfContact { get; set; }
        [DataMember]
        public string SecurityOfficer { get; set; }
        [DataMember]
        public string PhoneNumber { get; set; }
        [DataMember]
        public string EmailAddress { get; set; }
        [DataMember]
        public string SystemOwner { get; set; }
        [DataMember]
        public string SupportURL { get; set; }
        [DataMember]
        public string RemoteDesktop { get; set; }
    }

#endregion Contact Info

#region Credential
    /// <summary>
    /// Credential record that extends OmegaDbObject with one optional section per credential kind.
    /// The sections are separate properties, and nothing in this class limits how many are
    /// non-null.
    /// </summary>
    [DataContract]
    [Serializable]
    public class OmegaCredential : OmegaDbObject
    {
        public OmegaCredential() {}

        [DataMember]
        public OmegaCredentialUserPass userpass { get; set; }
        [DataMember]
        public OmegaCredentialVMware vmware { get; set; }
        [DataMember]
        public OmegaCredentialXen xen { get; set; }
        [DataMember]
        public OmegaCredentialAzure azure { get; set; }
        [DataMember]
        public OmegaCredentialHyperV hyperv { get; set; }
        [DataMember]
        public OmegaCredentialSnmp snmp { get; set; }
    }

    [DataContract]
    [Serializable]
    public class OmegaCredentialUserPass
    {
        public OmegaCredentialUserPass() {}
        
        [DataMember]
        public string logon { get; set; }
        [DataMember]
        public string password { get; set; }
    }

    /// <summary>
    /// VMPort is a non-nullable int, so an absent port reads back as 0, unlike the nullable ports
    /// of the Xen and SNMP sections.
    /// </summary>
    [DataContract]
    [Serializable]
    public class OmegaCredentialVMware
    {
        public OmegaCredentialVMware() {}
        
        [DataMember]
        public string vm_logon { get; set; }
        [DataMember]
        public string vm_password { get; set; }
        [DataMember]
        public int VMPort { get; set; }
        [DataMember]
        public bool bNoHttps { get; set; }
        [DataMember]
        public string VCenter { get; set; }
    }

    [DataContract]
    [Serializable]
    public class OmegaCredentialXen
    {
        public OmegaCredentialXen() {}
        
        [DataMember]
        public string XenServer { get; set; }
        [DataMember]
        public int? Port { get; set; }
        [DataMember]
        public string Logon { get; set; }
        [DataMember]
        public string Password { get; set; }
    }

    /// <summary>
    /// This section has no password field; it holds an application id, a directory id, a
    /// certificate thumbprint and an int cloud-instance code.
    /// </summary>
    [DataContract]
    [Serializable]
    public class OmegaCredentialAzure
    {
        public OmegaCredentialAzure() {}
        
        [DataMember]
        public string ApplicationId { get; set; }
        [DataMember]
        public string DirectoryId { get; set; }
        [DataMember]
        public string CertificateThumbPrint { get; set; }
        [DataMember]
        public int AzureCloudInstance { get; set; }
    }

    /// <summary>
    /// PSPort is non-nullable, so it reads back as 0 when absent, and bPSHttps reads back as false.
    /// </summary>
    [DataContract]
    [Serializable]
    public class OmegaCredentialHyperV
    {
        public OmegaCredentialHyperV() {}
        
        [DataMember]
        public string HyperVHost { get; set; }
        [DataMember]
        public bool bPSHttps { get; set; }
        [DataMember]
        public int PSPort { get; set; }
        [DataMember]
        public string Logon { get; set; }
        [DataMember]
        public string Password { get; set; }
    }

    /// <summary>
    /// Carries both the community string and the user-based fields. version is a plain int, while
    /// AuthenticationProtocol, EncryptionAlgorithm and Port are nullable codes that can stay unset.
    /// </summary>
    [DataContract]
    [Serializable]
    public class OmegaCredentialSnmp
    {
        public OmegaCredentialSnmp() {}
        
        [DataMember]
        public int version { get; set; }
        [DataMember]
        public string Community { get; set; }
        [DataMember]
        public string SnmpUser { get; set; }
        [DataMember]
        public string SnmpAuthPassword { get; set; }
        [DataMember]
        public string SnmpEncryptPassword { get; set; }
        [DataMember]
        public int? AuthenticationProtocol { get; set; }
        [DataMember]
        public int? EncryptionAlgorithm { get; set; }
        [DataMember]
        public int? Port { get; set; }
    }

#endregion Credential

    #region TeamObject
    /// <summary>
    /// A team and a channel, each identified by both a name and an id.
    /// </summary>
    [DataContract]
    [Serializable]
    public class TeamChannel
    {
        [DataMember]
        public string TeamName { get; set; }
        [DataMember]
        public string TeamId { get; set; }
        [DataMember]
        public string ChannelName { get; set; }
        [DataMember]
        public string ChannelId { get; set; }

        public TeamChannel() { }
    }
    #endregion TeamObject

    #region Pending HF
    /// <summary>
    /// utcLastDeploymentChangeTime is nullable, and Severity and Type are free strings. The class
    /// declares no constructor, so the compiler's default one applies.
    /// </summary>
    [DataContract]
    [Serializable]
    public class PendingHotFixInfo
    {
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string Severity { get; set; }
        [DataMember]
        public string Type { get; set; }
        [DataMember]
        public DateTime? utcLastDeploymentChangeTime { get; set; }
        [DataMember]
        public bool bOptional { get; set; }
    }
    #endregion Pending HF
}
