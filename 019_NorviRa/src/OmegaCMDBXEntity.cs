/*
 * Holds one entity's settings as a serializable data contract and turns them into display strings
 * keyed by user-facing names. GetCMDBXVar is the central lookup. It resolves common keys and
 * maintenance-window keys first, then keys of the one primary sub-object that is set, then keys of
 * additional sub-objects, and finally falls back to reflection through GetCMDBXVarNative.
 * GetAuditPropertyChanges builds a change log between two entities: it runs every name in
 * g_arrAuditProperties through GetCMDBXVar on both, then compares a few direct fields, list fields
 * and extended properties, each trimmed and compared ignoring case. The remaining members derive
 * addresses, internal names, type labels, suspension state and printer location from whichever
 * sub-objects are non-null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Runtime.Serialization;
using BrireVia;
using DrareVel;
using ValroVan;

namespace NorviRa
{
    /// <summary>
    /// Only the [DataMember] properties take part in data-contract serialization; the static audit
    /// name table and the computed IsSQLType and HasDirectWindowsAccess carry no attribute. Most
    /// behaviour depends on which sub-object properties (windows, unix, ip and the rest) are
    /// non-null, so the relevant one must be set before names, addresses or type labels are asked
    /// for.
    /// </summary>
    [Serializable]
    [DataContract]
    public class OmegaCMDBXEntity : OmegaDbObject
    {
        /// <summary>
        /// Ordered display names compared by GetAuditPropertyChanges. Each name is passed to
        /// GetCMDBXVar on both entities, so it must be a key that GetCMDBXVar or its reflection
        /// fallback recognises, and its position fixes where its change entry appears in the
        /// output. Names that neither entity recognises are skipped. The suffixed 'Start Time#n',
        /// 'End Time#n' and 'Calendar#n' names depend on TryParseMaintenanceAuditProperty, which
        /// accepts n from 2 to 10 only. 'Logical Dependency', 'Installed Applications', 'Roles' and
        /// 'Licensed Products' are absent because the four lists are compared separately.
        /// </summary>
        private static readonly string[] g_arrAuditProperties =
        {
            "Name", "Global Security Object (GSO)", "Timeout", "Retry", "System Info Caching Minutes", "Monitoring Level", "Tier",
            "Tag 1", "Tag 2", "Tag 3", "Location", "Contact", "Owner Accounts", "Default Alert", "Default Email",
            "Default SMS", "Default Performance DataStore", "Default Archive Repository",
            "Preferred Generators", "Hosting Environment",
            "Processor Type", "Processor Cores", "Logical Processors", "Physical Memory (MB)", "Time Zone",
            "Daylight Saving Time", "Time Zone Query",
            "Start Time", "End Time", "Calendar",
            "Start Time#2", "End Time#2", "Calendar#2",
            "Start Time#3", "End Time#3", "Calendar#3",
            "Start Time#4", "End Time#4", "Calendar#4",
            "Start Time#5", "End Time#5", "Calendar#5",
            "Start Time#6", "End Time#6", "Calendar#6",
            "Start Time#7", "End Time#7", "Calendar#7",
            "Start Time#8", "End Time#8", "Calendar#8",
            "Start Time#9", "End Time#9", "Calendar#9",
            "Start Time#10", "End Time#10", "Calendar#10",
            "Use Local TZ", "Continue Collecting Data", "Vital", "Ignored", "Description",
            "Domain", "Domain Controller", "Netbios Name", "Operating System", "Service Pack", "64-bit OS", "Organization Unit",
            "Logon User", "Password", "RDP Credential",
            "Use Admin Console", "Use MSTSC", "PS Remoting Protocol", "PS Remoting Port", "Drives Not Monitored", "Read Windows Event Log",
            "Correlate Share Audit Event", "Dedicated Process", "KB5003635", "File Paths to Audit",
            "IP Address", "Version", "Port", "Logon Option", "Use PLINK", "SSH Timeout", "PPK", "Other Params",
            "Relay Agents", "Relay Use", "Logon Prompt", "Password Prompt", "Shell Prompt", "Dir Command",
            "Vendor", "Make", "Model", "Ignore Disabled Ports", "Use Meraki", "Access Point", "WIFI PS Rule", "Guest SSID",
            "Step Timeout", "Enter Key to Dismiss Banner", "Require Elevation", "Elevation Command", "Elevation Password", "Paging-Off Command", "Terminal Prompt", "Show MAC Address Command", "Show ARP Command",
            "Device Backup", "Keep Last Versions", "Backup Command", "Backup Command#1", "Backup Command#2", "Backup Command#3", "Timeout#1", "Timeout#2", "Timeout#3", "Validation Keywords",
            "Validation Keywords#1", "Validation Keywords#2", "Validation Keywords#3", "Skip Lines Before Validator", "Skip Lines Before Validator#1", "Skip Lines Before Validator#2", "Skip Lines Before Validator#3", "Ignore Top Lines", "Ignore Top Lines#1", "Ignore Top Lines#2", "Ignore Top Lines#3", "Ignore Lines", "Ignore Lines#1", "Ignore Lines#2", "Ignore Lines#3",
            "Use UTC",
            "Internal Name", "Cluster Name", "Computer Name", "Local Name", "Share Name",
            "SSH Port", "URL Path", "Auth Mode", "Service Port", "SSL Start Mode", "Type", "Destination Email Address", "Assoicated Object", "Proxy Server", "Proxy Server Port", "Proxy User", "Proxy Password", "Vital URLs To Check",
            "Azure Credential", "Organization", "SharePoint Url", "Exchange Test Account", "SKU", "Licensed Units",
            "FQDN", "End Point", "URI", "Database",
            "Device 1", "System Name 1", "Port 1", "Device 2", "System Name 2", "Port 2", "Devices In Between", "Link To Location",
            "Option", "Threshold",
            "Object Type UUID",
            "Object Id", "SNMP Managed", "SysObjectId", "SNMP Credential", "VMware Credential", "Xen Credential", "Hyper-V Credential",
            "Default Context Name",
            "Directly Connected", "Resource Group Name", "Azure Location", "Subscription Id", "Subscription",
            "Instance Name", "SQL Server Installed", "SQL Port", "Default Database", "SQL Logon", "SQL Password", "Use Trusted Connection",
            "Service Name", "Oracle Port", "Oracle Logon", "Oracle Password",
            "Exchange Version", "Connection Uri", "Exchange Authentication", "Use SSL",
            "Cluster Nodes", "Authentication"
        };

        /// <summary>
        /// When true, IsPingable returns false before any sub-object is inspected.
        /// </summary>
        [DataMember]
        public bool ping_blocked { get; set; }
        /// <summary>
        /// Reported as Yes or No under the audit name 'Vital'.
        /// </summary>
        [DataMember]
        public bool critical_flag { get; set; }
        /// <summary>
        /// Reported as Yes or No under the audit name 'Ignored'.
        /// </summary>
        [DataMember]
        public bool ignore_flag { get; set; }
        /// <summary>
        /// Zero or below is shown as 'Never' under 'System Info Caching Minutes'; a positive value
        /// is printed as the number.
        /// </summary>
        [DataMember]
        public int sysinfo_cache_minutes { get; set; }
        /// <summary>
        /// GetIPAddress prefers this over each sub-object's own address for most kinds. GetCMDBXVar
        /// answers the 'FQDN' key from it only inside the sqlmi branch.
        /// </summary>
        [DataMember]
        public string FQDN { get; set; }
        /// <summary>
        /// GetAuditPropertyChanges compares this directly under 'Alias' rather than through
        /// GetCMDBXVar. networkgroup, serial_number, category and subcategory are compared the same
        /// way.
        /// </summary>
        [DataMember]
        public string alias { get; set; }
        [DataMember]
        public string serial_number { get; set; }
        [DataMember]
        public string category { get; set; }
        [DataMember]
        public string subcategory { get; set; }
        [DataMember]
        public string networkgroup { get; set; }
        /// <summary>
        /// Read by GetCMDBXVar as 'Default Performance DataStore' and also compared directly under
        /// 'Datastore' by GetAuditPropertyChanges.
        /// </summary>
        [DataMember]
        public string datastore { get; set; }
        [DataMember]
        public string archive_repository { get; set; }
        /// <summary>
        /// Displayed through the enum's ToString, so a named member prints its name and an unnamed
        /// value prints its number.
        /// </summary>
        [DataMember]
        public MonitorLevel monitor_level { get; set; }
        /// <summary>
        /// Zero or negative is shown as 'Not Specified'.
        /// </summary>
        [DataMember]
        public int tier { get; set; }
        [DataMember]
        public string tag_1 { get; set; }
        [DataMember]
        public string tag_2 { get; set; }
        [DataMember]
        public string tag_3 { get; set; }
        [DataMember]
        public string location { get; set; }
        [DataMember]
        public string contact { get; set; }
        [DataMember]
        public OmegaContactInfo contactInfo { get; set; }
        /// <summary>
        /// May hold one name or two dot-separated parts; GetNodeDefaultAlert returns the last part,
        /// so 'a.b' gives 'b'.
        /// </summary>
        [DataMember]
        public string default_alert { get; set; }
        [DataMember]
        public string default_email { get; set; }
        [DataMember]
        public string default_sms { get; set; }
        [DataMember]
        public string default_alert_executor { get; set; }
        [DataMember]
        public string rdp { get; set; }
        /// <summary>
        /// Returned unchanged under the 'Time Zone' audit key.
        /// </summary>
        [DataMember]
        public string TZ { get; set; }
        /// <summary>
        /// Inverted for display: true is reported as 'No' under 'Daylight Saving Time', false as
        /// 'Yes'.
        /// </summary>
        [DataMember]
        public bool bNoDST { get; set; }
        /// <summary>
        /// Only 0 and 1 have labels, 'WMI' and 'PS'; any other value displays as an empty string.
        /// </summary>
        [DataMember]
        public int TZ_QUERY_METHOD { get; set; }
        [DataMember]
        public int Timeout { get; set; }
        [DataMember]
        public int Retry { get; set; }
        /// <summary>
        /// Reported under the 'Assoicated Object' key, which GetCMDBXVar recognises only when
        /// internet_object is set.
        /// </summary>
        [DataMember]
        public string AssociateEntity { get; set; }
        /// <summary>
        /// Joined with commas in stored order, without sorting, for 'Preferred Generators'. Null or
        /// empty gives an empty string.
        /// </summary>
        [DataMember]
        public List<string> preferred_engines { get; set; }
        [DataMember]
        public HostingEnvironment HostingEnv { get; set; }
        /// <summary>
        /// Interpreted by IsSuspended. 1 suspends between SuspendedStartUtc and SuspendedUntilUtc;
        /// 2 suspends from SuspendedStartUtc with no end; any other value means not suspended.
        /// </summary>
        [DataMember]
        public int SuspensionMode { get; set; }
        /// <summary>
        /// Optional start of suspension. Null means the suspension applies immediately in modes 1
        /// and 2.
        /// </summary>
        [DataMember]
        public DateTime? SuspendedStartUtc { get; set; }
        /// <summary>
        /// Only mode 1 uses this end. A null end in mode 1 leaves the entity not suspended.
        /// </summary>
        [DataMember]
        public DateTime? SuspendedUntilUtc { get; set; }
        /// <summary>
        /// Passed out by IsSuspended while suspended. When not suspended, that out value is always
        /// true.
        /// </summary>
        [DataMember]
        public bool SuspensionCollectData { get; set; }
        /// <summary>
        /// Shown as Yes under 'Use Local TZ' only when the first MaintenanceSchedule entry has a
        /// non-empty MaintenanceEnd; otherwise the key shows No regardless of this flag.
        /// </summary>
        [DataMember]
        public bool MaintenanceUseLocalTZ { get; set; }
        /// <summary>
        /// Follows the same rule under 'Continue Collecting Data': without a first schedule entry
        /// that has an end, the key shows No whatever this flag holds.
        /// </summary>
        [DataMember]
        public bool MaintenaceCollectData { get; set; }
        /// <summary>
        /// Entry 0 answers the unsuffixed 'Start Time', 'End Time' and 'Calendar' keys, and entry k
        /// answers the '#k+1' keys, so only the first ten entries reach the audit. An entry with an
        /// empty MaintenanceEnd shows blank in all three fields.
        /// </summary>
        [DataMember]
        public List<OmegaCMDBXEntityMaint> MaintenanceSchedule { get; set; }
        [DataMember]
        public int FN1 { get; set; }
        [DataMember]
        public int FN2 { get; set; }
        [DataMember]
        public int FN3 { get; set; }
        [DataMember]
        public string FS1 { get; set; }
        [DataMember]
        public string FS2 { get; set; }
        [DataMember]
        public string FS3 { get; set; }
        [DataMember]
        public string OwnerAccounts { get; set; }
        [DataMember]
        public string group_1 { get; set; }
        [DataMember]
        public string group_2 { get; set; }
        [DataMember]
        public string group_3 { get; set; }
        [DataMember]
        public string group_4 { get; set; }
        [DataMember]
        public string group_5 { get; set; }
        [DataMember]
        public string group_6 { get; set; }
        [DataMember]
        public string group_7 { get; set; }
        [DataMember]
        public string group_8 { get; set; }
        [DataMember]
        public string group_9 { get; set; }
        [DataMember]
        public string group_10 { get; set; }
        /// <summary>
        /// Null is shown as an empty string under 'Processor Type'.
        /// </summary>
        [DataMember]
        public string cpu { get; set; }
        /// <summary>
        /// Shown under 'Logical Processors'; null displays as empty.
        /// </summary>
        [DataMember]
        public int? processor { get; set; }
        /// <summary>
        /// Shown under 'Processor Cores'; null displays as empty.
        /// </summary>
        [DataMember]
        public int? core { get; set; }
        /// <summary>
        /// Shown under 'Physical Memory (MB)'; null displays as empty.
        /// </summary>
        [DataMember]
        public int? memory { get; set; }
        [DataMember]
        public DateTime? HardwareUtc { get; set; }
        /// <summary>
        /// Compared as a sorted comma list that ignores case, so reordering is not an audit change.
        /// RoleList, ApplicationList and LogicDependencyList are compared the same way.
        /// </summary>
        [DataMember]
        public List<string> LicensedProductList { get; set; }
        /// <summary>
        /// GetExtendedProperty treats an entry whose Vendor is empty or '*' as the vendor-neutral
        /// one. The audit keys each entry as Vendor.Key, or as just Key when Vendor is empty.
        /// </summary>
        [DataMember]
        public List<OmegaCMDBXExtendedProp> ExtendedPropertyList { get; set; }
        [DataMember]
        public List<string> RoleList { get; set; }
        [DataMember]
        public List<string> ApplicationList { get; set; }
        [DataMember]
        public List<string> LogicDependencyList { get; set; }

        /// <summary>
        /// GetCMDBXVar treats windows, unix, ip, as400, xen, cluster, printer, vmware_object,
        /// internet_object, office365, sqlmi, link, eap and generic as alternatives: only the first
        /// non-null one in that order is consulted. snmp, vmware, xenhost, hyperv, azure, sql,
        /// oracle and exchange are checked afterwards, each one independently.
        /// </summary>
        [DataMember]
        public OmegaCMDBXEntityPropWindows windows { get; set; }
        [DataMember]
        public OmegaCMDBXEntityPropUnix unix { get; set; }
        [DataMember]
        public OmegaCMDBXEntityPropIp ip { get; set; }
        [DataMember]
        public OmegaCMDBXEntityPropAS400 as400 { get; set; }
        [DataMember]
        public OmegaCMDBXEntityPropXenServer xen { get; set; }
        [DataMember]
        public OmegaCMDBXEntityPropCluster cluster { get; set; }
        [DataMember]
        public OmegaCMDBXEntityPropPrinter printer { get; set; }
        [DataMember]
        public OmegaCMDBXEntityPropVMware vmware { get; set; }
        [DataMember]
        public OmegaCMDBXEntityPropXenHost xenhost { get; set; }
        [DataMember]
        public OmegaCMDBXEntityPropHyperVHost hyperv { get; set; }
        [DataMember]
        public OmegaCMDBXEntityPropAzure azure { get; set; }
        /// <summary>
        /// Its presence alone makes 'SNMP Managed' Yes and turns an ip entity's type label into
        /// 'Managed Switch'.
        /// </summary>
        [DataMember]
        public OmegaCMDBXEntityPropSnmp snmp { get; set; }
        /// <summary>
        /// Its presence alone makes 'SQL Server Installed' Yes and IsSQLType true.
        /// </summary>
        [DataMember]
        public OmegaCMDBXEntityPropSQL sql { get; set; }
        [DataMember]
        public OmegaCMDBXEntityPropOracle oracle { get; set; }
        [DataMember]
        public OmegaCMDBXEntityPropExchange exchange { get; set; }
        [DataMember]
        public OmegaCMDBXEntityPropVMObject vmware_object { get; set; }
        [DataMember]
        public OmegaCMDBXEntityPropInternetObject internet_object { get; set; }
        [DataMember]
        public OmegaCMDBXEntityPropOffice365 office365 { get; set; }
        [DataMember]
        public OmegaCMDBXEntityPropSQLMI sqlmi { get; set; }
        [DataMember]
        public OmegaCMDBXEntityPropGeneric generic { get; set; }
        [DataMember]
        public OmegaCMDBXEntityPropLink link { get; set; }
        [DataMember]
        public OmegaCMDBXEntityPropEAP eap { get; set; }
        /// <summary>
        /// GetCredential lower-cases the key before lookup, so an entry is found only if it is
        /// stored under a lower-case key or the dictionary compares keys ignoring case.
        /// </summary>
        [DataMember]
        public Dictionary<string, OmegaCredential> credentials { get; set; }
        

        /// <summary>
        /// Returns null in three cases: credentials is null, the key is absent (the lookup
        /// exception is caught), or key itself is null (the ToLower call throws inside the try).
        /// </summary>
        public OmegaCredential GetCredential(string key)
        {
            try
            {
                return credentials?[key.ToLower()];
            }
            catch
            {
                // not found
                return null;
            }
        }

        /// <summary>
        /// Decides suspension from SuspensionMode and the current UTC time. bColl tells whether
        /// data collection continues: it is SuspensionCollectData while suspended and true
        /// otherwise. Example: mode 1 with a start an hour ago and an end an hour ahead returns
        /// true; the same window with the end an hour ago returns false with bColl true.
        /// </summary>
        public bool IsSuspended(out bool bColl)
        {
            bool bSuspend = false;
            DateTime dtUtc = DateTime.UtcNow;
            // Mode 2 is open-ended: once the start has passed, or when no start is set, the entity
            // stays suspended and no end is checked.
            if (SuspensionMode == 2)
            {
                if (SuspendedStartUtc.HasValue && dtUtc < SuspendedStartUtc.Value)
                {
                    bSuspend = false;
                }
                else
                {
                    bSuspend = true;
                }
            }
            else if (SuspensionMode == 1)
            {
                // Mode 1 needs a past or absent start and also a future end; a null
                // SuspendedUntilUtc leaves bSuspend false.
                if (SuspendedStartUtc.HasValue && dtUtc < SuspendedStartUtc.Value)
                {
                    bSuspend = false;
                }
                else if (SuspendedUntilUtc.HasValue && DateTime.UtcNow < SuspendedUntilUtc.Value)
                {
                    bSuspend = true;
                }
            }

            if (bSuspend)
            {
                bColl = SuspensionCollectData;
            }
            else
            {
                bColl = true;
            }

            return bSuspend;
        }

        /// <summary>
        /// Without a vendor, only entries whose Vendor is empty or '*' can match. With a vendor,
        /// Vendor must equal it ignoring case, so '*' entries are not a fallback. Keys compare
        /// ignoring case and the first match wins; null means no list or no match. Example: given
        /// {Vendor '', Key 'Rack', Value 'A'} and {Vendor 'v1', Key 'rack', Value 'B'}, ("RACK")
        /// gives 'A' and ("rack", "V1") gives 'B'.
        /// </summary>
        public string GetExtendedProperty(string name, string vendor = null)
        {
            string value = null;
            if (ExtendedPropertyList != null)
            {
                if (string.IsNullOrEmpty(vendor))
                {
                    OmegaCMDBXExtendedProp prop = ExtendedPropertyList.Where(e => (string.IsNullOrEmpty(e.Vendor) || e.Vendor == "*") && (string.Compare(e.Key, name, true)==0)).FirstOrDefault();
                    if (prop != null)
                    {
                        value = prop.Value;
                    }
                }
                else
                {
                    OmegaCMDBXExtendedProp prop = ExtendedPropertyList.Where(e => (string.Compare(e.Vendor, vendor, true)==0) && (string.Compare(e.Key, name, true) == 0)).FirstOrDefault();
                    if (prop != null)
                    {
                        value = prop.Value;
                    }
                }
            }

            return value;
        }

        /// <summary>
        /// Produces canonical text for a string list. Null and empty items are dropped, the rest
        /// are sorted ordinally ignoring case and joined with bare commas, and a null or
        /// effectively empty list gives an empty string. Duplicates are kept: ['b', '', 'A', 'b']
        /// becomes 'A,b,b'.
        /// </summary>
        private static string CascadeSortedList(IEnumerable<string> list)
        {
            if (list == null)
            {
                return string.Empty;
            }

            List<string> sorted = list.Where(m => !string.IsNullOrEmpty(m)).OrderBy(m => m, StringComparer.OrdinalIgnoreCase).ToList();
            if (sorted.Count <= 0)
            {
                return string.Empty;
            }

            return string.Join(",", sorted);
        }

        /// <summary>
        /// Returns null instead of throwing when the entity, its schedule or the requested index is
        /// missing. Indexes come from TryParseMaintenanceAuditProperty and so run from 0 to 9.
        /// </summary>
        private static OmegaCMDBXEntityMaint GetMaintenanceScheduleEntry(OmegaCMDBXEntity entity, int index)
        {
            if (entity?.MaintenanceSchedule == null || entity.MaintenanceSchedule.Count <= index)
            {
                return null;
            }

            return entity.MaintenanceSchedule[index];
        }

        /// <summary>
        /// Maps a parsed maintenance key to display text. An entry without MaintenanceEnd counts as
        /// unset, so all three fields come back empty even if a start or calendar is stored. A set
        /// entry with no start shows '00:00:00', and a null calendar shows an empty string. An
        /// unknown field name also gives an empty string.
        /// </summary>
        private static string GetMaintenanceAuditValue(OmegaCMDBXEntity entity, int index, string field)
        {
            OmegaCMDBXEntityMaint maint = GetMaintenanceScheduleEntry(entity, index);
            if (maint == null || string.IsNullOrEmpty(maint.MaintenanceEnd))
            {
                return string.Empty;
            }

            if (string.Compare(field, "start", true) == 0)
            {
                return !string.IsNullOrEmpty(maint.MaintenanceStart) ? maint.MaintenanceStart : "00:00:00";
            }

            if (string.Compare(field, "end", true) == 0)
            {
                return maint.MaintenanceEnd;
            }

            if (string.Compare(field, "calendar", true) == 0)
            {
                return maint.MaintenanceCalendar ?? string.Empty;
            }

            return string.Empty;
        }

        /// <summary>
        /// Recognises maintenance keys, ignoring case. Unsuffixed names map to schedule index 0,
        /// and a '#n' suffix with n from 2 to 10 maps to index n-1. Example: 'Calendar#3' gives
        /// index 2 and field 'calendar'. 'Start Time#1', 'Start Time#11' and 'End Time#x' return
        /// false, so GetCMDBXVar tries its later lookups for them.
        /// </summary>
        private static bool TryParseMaintenanceAuditProperty(string name, out int index, out string field)
        {
            index = 0;
            field = null;

            if (string.Compare(name, "Start Time", true) == 0)
            {
                field = "start";
                return true;
            }

            if (string.Compare(name, "End Time", true) == 0)
            {
                field = "end";
                return true;
            }

            if (string.Compare(name, "Calendar", true) == 0)
            {
                field = "calendar";
                return true;
            }

            string[] prefixes = { "Start Time#", "End Time#", "Calendar#" };
            string[] fields = { "start", "end", "calendar" };

            for (int i = 0; i < prefixes.Length; ++i)
            {
                string prefix = prefixes[i];
                // A bare prefix such as 'Calendar#' is skipped here because it leaves no digits to
                // parse.
                if (name.Length <= prefix.Length || !name.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                int value;
                if (!int.TryParse(name.Substring(prefix.Length), out value))
                {
                    continue;
                }

                // '#1' is not accepted, so index 0 is reachable only through the unsuffixed names.
                if (value >= 2 && value <= 10)
                {
                    index = value - 1;
                    field = fields[i];
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Translates a display name, compared ignoring case, into a display string and returns
        /// whether the name was recognised. Order matters: common entity keys and maintenance keys
        /// come first, then the single primary sub-object branch, then the additional sub-objects,
        /// then reflection through GetCMDBXVarNative. A recognised name backed by a null property
        /// returns true with a null value. Any exception, such as a null name reaching the
        /// maintenance parser, returns false with an empty value.
        /// </summary>
        public bool GetCMDBXVar(string name, out string value)
        {
            try
            {
                if (string.Compare(name, "Name", true) == 0)
                {
                    value = this.name;
                    return true;
                }
                else if (string.Compare(name, "Global Security Object (GSO)", true) == 0)
                {
                    value = this.gso;
                    return true;
                }
                else if (string.Compare(name, "Timeout", true) == 0)
                {
                    value = this.Timeout.ToString();
                    return true;
                }
                else if (string.Compare(name, "Retry", true) == 0)
                {
                    value = this.Retry.ToString();
                    return true;
                }
                else if (string.Compare(name, "System Info Caching Minutes", true) == 0)
                {
                    value = this.sysinfo_cache_minutes <= 0 ? "Never" : this.sysinfo_cache_minutes.ToString();
                    return true;
                }
                else if (string.Compare(name, "Monitoring Level", true) == 0)
                {
                    value = this.monitor_level.ToString();
                    return true;
                }
                else if (string.Compare(name, "Tier", true) == 0)
                {
                    value = this.tier <= 0 ? "Not Specified" : this.tier.ToString();
                    return true;
                }
                else if (string.Compare(name, "Tag 1", true) == 0)
                {
                    value = this.tag_1;
                    return true;
                }
                else if (string.Compare(name, "Tag 2", true) == 0)
                {
                    value = this.tag_2;
                    return true;
                }
                else if (string.Compare(name, "Tag 3", true) == 0)
                {
                    value = this.tag_3;
                    return true;
                }
                else if (string.Compare(name, "Location", true) == 0)
                {
                    value = this.location;
                    return true;
                }
                else if (string.Compare(name, "Contact", true) == 0)
                {
                    value = this.contact;
                    return true;
                }
                else if (string.Compare(name, "Owner Accounts", true) == 0)
                {
                    value = this.OwnerAccounts;
                    return true;
                }
                else if (string.Compare(name, "Default Alert", true) == 0)
                {
                    value = this.default_alert;
                    return true;
                }
                else if (string.Compare(name, "Default Email", true) == 0)
                {
                    value = this.default_email;
                    return true;
                }
                else if (string.Compare(name, "Default SMS", true) == 0)
                {
                    value = this.default_sms;
                    return true;
                }
                else if (string.Compare(name, "Default Performance DataStore", true) == 0)
                {
                    value = this.datastore;
                    return true;
                }
                else if (string.Compare(name, "Default Archive Repository", true) == 0)
                {
                    value = this.archive_repository;
                    return true;
                }
                else if (string.Compare(name, "Preferred Generators", true) == 0)
                {
                    value = this.preferred_engines != null && this.preferred_engines.Count > 0 ? string.Join(",", this.preferred_engines) : string.Empty;
                    return true;
                }
                else if (string.Compare(name, "Hosting Environment", true) == 0)
                {
                    value = this.HostingEnv.ToString();
                    return true;
                }
                else if (string.Compare(name, "Time Zone", true) == 0)
                {
                    value = this.TZ;
                    return true;
                }
                else if (string.Compare(name, "Daylight Saving Time", true) == 0)
                {
                    value = this.bNoDST ? "No" : "Yes";
                    return true;
                }
                else if (string.Compare(name, "Time Zone Query", true) == 0)
                {
                    value = this.TZ_QUERY_METHOD == 0 ? "WMI" : this.TZ_QUERY_METHOD == 1 ? "PS" : string.Empty;
                    return true;
                }
                else if (TryParseMaintenanceAuditProperty(name, out int maintenanceIndex, out string maintenanceField))
                {
                    value = GetMaintenanceAuditValue(this, maintenanceIndex, maintenanceField);
                    return true;
                }
                else if (string.Compare(name, "Use Local TZ", true) == 0)
                {
                    // This key and the next read only the first schedule entry to decide whether
                    // maintenance is configured; later entries do not affect them.
                    value = string.IsNullOrEmpty(this.MaintenanceSchedule?.FirstOrDefault()?.MaintenanceEnd) ? "No" : this.MaintenanceUseLocalTZ ? "Yes" : "No";
                    return true;
                }
                else if (string.Compare(name, "Continue Collecting Data", true) == 0)
                {
                    value = string.IsNullOrEmpty(this.MaintenanceSchedule?.FirstOrDefault()?.MaintenanceEnd) ? "No" : this.MaintenaceCollectData ? "Yes" : "No";
                    return true;
                }
                else if (string.Compare(name, "Vital", true) == 0)
                {
                    value = this.critical_flag ? "Yes" : "No";
                    return true;
                }
                else if (string.Compare(name, "Ignored", true) == 0)
                {
                    value = this.ignore_flag ? "Yes" : "No";
                    return true;
                }
                else if (string.Compare(name, "Logical Dependency", true) == 0)
                {
                    // These four list keys are missing from g_arrAuditProperties because
                    // AppendAuditListFieldChange compares the lists directly, using the same
                    // CascadeSortedList text.
                    value = CascadeSortedList(this.LogicDependencyList);
                    return true;
                }
                else if (string.Compare(name, "Installed Applications", true) == 0)
                {
                    value = CascadeSortedList(this.ApplicationList);
                    return true;
                }
                else if (string.Compare(name, "Roles", true) == 0)
                {
                    value = CascadeSortedList(this.RoleList);
                    return true;
                }
                else if (string.Compare(name, "Licensed Products", true) == 0)
                {
                    value = CascadeSortedList(this.LicensedProductList);
                    return true;
                }
                else if (string.Compare(name, "SNMP Managed", true) == 0)
                {
                    // 'SNMP Managed' and 'SQL Server Installed' are answered from the mere
                    // presence of the sub-object, not from any property inside it.
                    value = this.snmp != null ? "Yes" : "No";
                    return true;
                }
                else if (string.Compare(name, "SQL Server Installed", true) == 0)
                {
                    value = this.sql != null ? "Yes" : "No";
                    return true;
                }
                else if (string.Compare(name, "Processor Type", true) == 0)
                {
                    value = this.cpu == null ? string.Empty : this.cpu;
                    return true;
                }
                else if (string.Compare(name, "Processor Cores", true) == 0)
                {
                    // Null nullable counts print as an empty string; a non-null int? prints its
                    // number through ToString.
                    value = this.core == null ? string.Empty : this.core.ToString();
                    return true;
                }
                else if (string.Compare(name, "Logical Processors", true) == 0)
                {
                    value = this.processor == null ? string.Empty : this.processor.ToString();
                    return true;
                }
                else if (string.Compare(name, "Physical Memory (MB)", true) == 0)
                {
                    value = this.memory == null ? string.Empty : this.memory.ToString();
                    return true;
                }
                else if (string.Compare(name, "Description", true) == 0)
                {
                    value = this.description;
                    return true;
                }
                else if (this.windows != null)
                {
                    if (string.Compare(name, "Domain", true) == 0)
                    {
                        value = this.windows.Domain;
                        return true;
                    }
                    else if (string.Compare(name, "Domain Controller", true) == 0)
                    {
                        value = (this.windows.bDomainController == true) ? "Yes" : "No";
                        return true;
                    }
                    else if (string.Compare(name, "Netbios Name", true) == 0)
                    {
                        value = this.windows.netbios;
                        return true;
                    }
                    else if (string.Compare(name, "Operating System", true) == 0)
                    {
                        value = this.windows.os;
                        return true;
                    }
                    else if (string.Compare(name, "Service Pack", true) == 0)
                    {
                        value = this.windows.sp;
                        return true;
                    }
                    else if (string.Compare(name, "64-bit OS", true) == 0)
                    {
                        // Three states: null shows 'Unknown', false 'No' and true 'Yes'. The unix
                        // branch uses the same rule.
                        value = (this.windows.b64Bit == null) ? "Unknown" : (this.windows.b64Bit == false) ? "No" : "Yes";
                        return true;
                    }
                    else if (string.Compare(name, "Organization Unit", true) == 0)
                    {
                        value = this.windows.ou;
                        return true;
                    }
                    else if (string.Compare(name, "Authentication", true) == 0)
                    {
                        value = this.windows.Auth;
                        return true;
                    }
                    else if (string.Compare(name, "Logon User", true) == 0)
                    {
                        value = this.windows.Logon;
                        return true;
                    }
                    else if (string.Compare(name, "Password", true) == 0)
                    {
                        value = this.windows.Password;
                        return true;
                    }
                    else if (string.Compare(name, "RDP Credential", true) == 0)
                    {
                        value = this.windows.RDPAuth;
                        return true;
                    }
                    else if (string.Compare(name, "Use Admin Console", true) == 0)
                    {
                        value = this.windows.RDPAdminConsole ? "Yes" : "No";
                        return true;
                    }
                    else if (string.Compare(name, "Use MSTSC", true) == 0)
                    {
                        value = this.windows.RDPUseMSTSC ? "Yes" : "No";
                        return true;
                    }
                    else if (string.Compare(name, "PS Remoting Protocol", true) == 0)
                    {
                        value = this.windows.bPSHttps ? "https" : "http";
                        return true;
                    }
                    else if (string.Compare(name, "PS Remoting Port", true) == 0)
                    {
                        // A port of zero or below shows the literal '{default}' placeholder, like
                        // the other port and timeout keys in this method.
                        value = this.windows.PSPort <= 0 ? "{default}" : this.windows.PSPort.ToString();
                        return true;
                    }
                    else if (string.Compare(name, "Drives Not Monitored", true) == 0)
                    {
                        value = this.windows.DrivesNotMonitored;
                        return true;
                    }
                    else if (string.Compare(name, "Read Windows Event Log", true) == 0)
                    {
                        // Values 1 to 4 have fixed labels; 0 and anything else show 'Automatically
                        // Determined'.
                        switch (this.windows.EventLogAPI)
                        {
                            case 1:
                                value = "Windows Event Log API";
                                break;
                            case 2:
                                value = "Legacy Event Logging API";
                                break;
                            case 3:
                                value = "WMI";
                                break;
                            case 4:
                                value = "PowerShell Remoting";
                                break;
                            default:
                                value = "Automatically Determined";
                                break;
                        }
                        return true;
                    }
                    else if (string.Compare(name, "Correlate Share Audit Event", true) == 0)
                    {
                        value = this.windows.CorrelateShareAuditEvent ? "Yes" : "No";
                        return true;
                    }
                    else if (string.Compare(name, "Dedicated Process", true) == 0)
                    {
                        value = (this.windows.DedicatedProcess == true) ? "Yes" : "No";
                        return true;
                    }
                    else if (string.Compare(name, "KB5003635", true) == 0)
                    {
                        // Three-way label chosen by number: 0 and 1 each have their own text, and
                        // every other value shows the assumed-installed text.
                        value = (this.windows.KB5003635 == 0) ? "KB5003635 (WMI)" : (this.windows.KB5003635 == 1) ? "KB5003635 (PS)" : "KB5003635 (Assumed Installed)";
                        return true;
                    }
                    else if (string.Compare(name, "File Paths to Audit", true) == 0)
                    {
                        // Paths are joined with bare commas in stored order; a null list gives an
                        // empty string.
                        value = this.windows.FileAuditPaths == null ? string.Empty : string.Join(",", this.windows.FileAuditPaths);
                        return true;
                    }
                }
                else if (this.unix != null)
                {
                    if (string.Compare(name, "Domain", true) == 0)
                    {
                        value = this.unix.Domain;
                        return true;
                    }
                    else if (string.Compare(name, "IP Address", true) == 0)
                    {
                        value = this.unix.alternative_ipaddress;
                        return true;
                    }
                    else if (string.Compare(name, "Operating System", true) == 0)
                    {
                        value = this.unix.os;
                        return true;
                    }
                    else if (string.Compare(name, "Version", true) == 0)
                    {
                        value = this.unix.version;
                        return true;
                    }
                    else if (string.Compare(name, "64-bit OS", true) == 0)
                    {
                        value = (this.unix.b64Bit == null) ? "Unknown" : (this.unix.b64Bit == false) ? "No" : "Yes";
                        return true;
                    }
                    else if (string.Compare(name, "Authentication", true) == 0)
                    {
                        value = this.unix.Auth;
                        return true;
                    }
                    else if (string.Compare(name, "Logon User", true) == 0)
                    {
                        value = this.unix.Logon;
                        return true;
                    }
                    else if (string.Compare(name, "Password", true) == 0)
                    {
                        value = this.unix.Password;
                        return true;
                    }
                    else if (string.Compare(name, "Port", true) == 0)
                    {
                        // A null or non-positive Port shows '{default}'.
                        value = (!this.unix.Port.HasValue || this.unix.Port <= 0) ? "{default}" : this.unix.Port.ToString();
                        return true;
                    }
                    else if (string.Compare(name, "Logon Option", true) == 0)
                    {
                        // Only LOGON_PSWD and KB_INTERACTIVE have their own labels; every other
                        // enum value displays as 'PPK'.
                        switch (this.unix.LogonOption)
                        {
                            case UnixLogonOption.LOGON_PSWD:
                                value = "Logon Password";
                                break;
                            case UnixLogonOption.KB_INTERACTIVE:
                                value = "Keyboard Interactive";
                                break;
                            default:
                                value = "PPK";
                                break;
                        }
                        return true;
                    }
                    else if (string.Compare(name, "Use PLINK", true) == 0)
                    {
                        value = this.unix.bUsePLink ? "Yes" : "No";
                        return true;
                    }
                    else if (string.Compare(name, "SSH Timeout", true) == 0)
                    {
                        value = this.unix.SSHTimeout <= 0 ? "{default}" : this.unix.SSHTimeout.ToString();
                        return true;
                    }
                    else if (string.Compare(name, "PPK", true) == 0)
                    {
                        value = this.unix.PPK;
                        return true;
                    }
                    else if (string.Compare(name, "Other Params", true) == 0)
                    {
                        value = this.unix.PlinkOtherParameters;
                        return true;
                    }
                    else if (string.Compare(name, "Relay Agents", true) == 0)
                    {
                        value = this.unix.RelayHosts;
                        return true;
                    }
                    else if (string.Compare(name, "Relay Use", true) == 0)
                    {
                        // true shows 'Sequential' and false shows 'Randomly Select'.
                        value = this.unix.bUseRelaySequential ? "Sequential" : "Randomly Select";
                        return true;
                    }
                    else if (string.Compare(name, "Logon Prompt", true) == 0)
                    {
                        value = this.unix.LogonPrompt;
                        return true;
                    }
                    else if (string.Compare(name, "Password Prompt", true) == 0)
                    {
                        value = this.unix.PasswordPrompt;
                        return true;
                    }
                    else if (string.Compare(name, "Shell Prompt", true) == 0)
                    {
                        value = this.unix.ShellPrompt;
                        return true;
                    }
                    else if (string.Compare(name, "Dir Command", true) == 0)
                    {
                        value = this.unix.DirCommand;
                        return true;
                    }
                }
                else if (this.ip != null)
                {
                    if (string.Compare(name, "IP Address", true) == 0)
                    {
                        value = this.ip.alternative_ipaddress;
                        return true;
                    }
                    else if (string.Compare(name, "Vendor", true) == 0)
                    {
                        value = this.ip.vendor;
                        return true;
                    }
                    else if (string.Compare(name, "Make", true) == 0)
                    {
                        value = this.ip.make;
                        return true;
                    }
                    else if (string.Compare(name, "Model", true) == 0)
                    {
                        value = this.ip.model;
                        return true;
                    }
                    else if (string.Compare(name, "Ignore Disabled Ports", true) == 0)
                    {
                        value = ip.bIgnoreDisabledPorts ? "Yes" : "No";
                        return true;
                    }
                    else if (string.Compare(name, "Use Meraki", true) == 0)
                    {
                        value = (this.ip.bUseMeraki == true) ? "Yes" : "No";
                        return true;
                    }
                    else if (string.Compare(name, "Access Point", true) == 0)
                    {
                        value = (this.ip. AP == true) ? "Yes" : "No";
                        return true;
                    }
                    else if (string.Compare(name, "WIFI PS Rule", true) == 0)
                    {
                        value = this.ip.WifiScript;
                        return true;
                    }
                    else if (string.Compare(name, "Guest SSID", true) == 0)
                    {
                        value = this.ip.guestSSIDs;
                        return true;
                    }
                    else if (string.Compare(name, "Logon User", true) == 0)
                    {
                        value = this.ip.console?.Logon;
                        return true;
                    }
                    else if (string.Compare(name, "Password", true) == 0)
                    {
                        value = this.ip.console?.Password;
                        return true;
                    }
                    else if (string.Compare(name, "Port", true) == 0)
                    {
                        // When console is null, ip.console?.Port > 0 is false because a lifted
                        // comparison with null is false, so the placeholder is shown.
                        value = this.ip.console?.Port > 0 ? this.ip.console.Port.ToString() : "{default}";
                        return true;
                    }
                    else if (string.Compare(name, "Logon Option", true) == 0)
                    {
                        UnixLogonOption logonOption = this.ip.console?.LogonOption ?? UnixLogonOption.LOGON_PSWD;
                        switch (logonOption)
                        {
                            case UnixLogonOption.LOGON_PSWD:
                                value = "Logon Password";
                                break;
                            case UnixLogonOption.KB_INTERACTIVE:
                                value = "Keyboard Interactive";
                                break;
                            default:
                                value = "PPK";
                                break;
                        }

                        return true;
                    }
                    else if (string.Compare(name, "SSH Timeout", true) == 0)
                    {
                        value = this.ip.console?.SSHTimeout > 0 ? this.ip.console.SSHTimeout.ToString() : "{default}";
                        return true;
                    }
                    else if (string.Compare(name, "PPK", true) == 0)
                    {
                        value = this.ip.console?.PPK;
                        return true;
                    }
                    else if (string.Compare(name, "Other Params", true) == 0)
                    {
                        value = this.ip.console?.PlinkOtherParameters;
                        return true;
                    }
                    else if (string.Compare(name, "Logon Prompt", true) == 0)
                    {
                        value = this.ip.console?.LogonPrompt;
                        return true;
                    }
                    else if (string.Compare(name, "Password Prompt", true) == 0)
                    {
                        value = this.ip.console?.PasswordPrompt;
                        return true;
                    }
                    else if (string.Compare(name, "Step Timeout", true) == 0)
                    {
                        value = this.ip.console?.StepTimeout > 0 ? this.ip.console?.StepTimeout.ToString() : "{default}";
                        return true;
                    }
                    else if (string.Compare(name, "Enter Key to Dismiss Banner", true) == 0)
                    {
                        value = (this.ip.console?.RequireDismissBanner ?? false) ? "Yes" : "No";
                        return true;
                    }
                    else if (string.Compare(name, "Require Elevation", true) == 0)
                    {
                        value = (this.ip.console?.RequireElevate ?? false) ? "Yes" : "No";
                        return true;
                    }
                    else if (string.Compare(name, "Elevation Command", true) == 0)
                    {
                        value = this.ip.console?.ElevateCommand;
                        return true;
                    }
                    else if (string.Compare(name, "Elevation Password", true) == 0)
                    {
                        value = this.ip.console?.ElevatePassword;
                        return true;
                    }
                    else if (string.Compare(name, "Paging-Off Command", true) == 0)
                    {
                        value = this.ip.console?.TerminalCommand;
                        return true;
                    }
                    else if (string.Compare(name, "Terminal Prompt", true) == 0)
                    {
                        value = this.ip.console?.TerminalPrompt;
                        return true;
                    }
                    else if (string.Compare(name, "Show MAC Address Command", true) == 0)
                    {
                        value = this.ip.console?.ShowMacAddressTable;
                        return true;
                    }
                    else if (string.Compare(name, "Show ARP Command", true) == 0)
                    {
                        value = this.ip.console?.ShowARPTable;
                        return true;
                    }
                    else if (string.Compare(name, "Device Backup", true) == 0)
                    {
                        // A null backup counts as BACKUP_NONE, shown as 'Not Configured'. Any
                        // value other than the two named ones displays as 'SCP'.
                        IpDeviceBackup backupCommType = this.ip.backup?.CommOption ?? IpDeviceBackup.BACKUP_NONE;
                        switch (backupCommType)
                        {
                            case IpDeviceBackup.BACKUP_NONE:
                                value = "Not Configured";
                                break;
                            case IpDeviceBackup.BACKUP_SSH_TELNET:
                                value = "SSH/Telnet";
                                break;
                            default:
                                value = "SCP";
                                break;
                        }
                        return true;
                    }
                    else if (string.Compare(name, "Keep Last Versions", true) == 0)
                    {
                        // Falls back to 10 when backup is null or KeepLastVersions has no value; a
                        // stored 3 prints '3'.
                        int keepLastVersions = this.ip.backup?.KeepLastVersions.HasValue == true ? this.ip.backup.KeepLastVersions.Value : 10;
                        value = keepLastVersions.ToString();
                        return true;
                    }
                    else if (string.Compare(name, "Backup Command", true) == 0 || string.Compare(name, "Backup Command#1", true) == 0)
                    {
                        value = this.ip.backup?.BackupCommand_1;
                        return true;
                    }
                    else if (string.Compare(name, "Timeout#1", true) == 0)
                    {
                        value = this.ip.backup?.BackupCommandTimeout_1 > 0 ? this.ip.backup.BackupCommandTimeout_1.ToString() : "{default}";
                        return true;
                    }
                    else if (string.Compare(name, "Validation Keywords", true) == 0 || string.Compare(name, "Validation Keywords#1", true) == 0)
                    {
                        value = this.ip.backup?.Validator_1;
                        return true;
                    }
                    else if (string.Compare(name, "Skip Lines Before Validator", true) == 0 || string.Compare(name, "Skip Lines Before Validator#1", true) == 0)
                    {
                        // ?? binds tighter than ?:, so this reads (SkipBeforeValidator_1 ?? false)
                        // ? "Yes" : "No", and a null backup gives 'No'.
                        value = this.ip.backup?.SkipBeforeValidator_1 ?? false ? "Yes" : "No";
                        return true;
                    }
                    else if (string.Compare(name, "Ignore Top Lines", true) == 0 || string.Compare(name, "Ignore Top Lines#1", true) == 0)
                    {
                        // With backup null, the null-conditional chain leaves value null rather
                        // than '0'.
                        value = this.ip.backup?.IgnoreLines_1.ToString();
                        return true;
                    }
                    else if (string.Compare(name, "Ignore Lines", true) == 0 || string.Compare(name, "Ignore Lines#1", true) == 0)
                    {
                        value = this.ip.backup?.IgnoreLinePattern_1;
                        return true;
                    }
                    else if (string.Compare(name, "Backup Command#2", true) == 0)
                    {
                        value = this.ip.backup?.BackupCommand_2;
                        return true;
                    }
                    else if (string.Compare(name, "Timeout#2", true) == 0)
                    {
                        value = this.ip.backup?.BackupCommandTimeout_2 > 0 ? this.ip.backup.BackupCommandTimeout_2.ToString() : "{default}";
                        return true;
                    }
                    else if (string.Compare(name, "Validation Keywords#2", true) == 0)
                    {
                        value = this.ip.backup?.Validator_2;
                        return true;
                    }
                    else if (string.Compare(name, "Skip Lines Before Validator#2", true) == 0)
                    {
                        value = this.ip.backup?.SkipBeforeValidator_2 ?? false ? "Yes" : "No";
                        return true;
                    }
                    else if (string.Compare(name, "Ignore Top Lines#2", true) == 0)
                    {
                        value = this.ip.backup?.IgnoreLines_2.ToString();
                        return true;
                    }
                    else if (string.Compare(name, "Ignore Lines#2", true) == 0)
                    {
                        value = this.ip.backup?.IgnoreLinePattern_2;
                        return true;
                    }
                    else if (string.Compare(name, "Backup Command#3", true) == 0)
                    {
                        value = this.ip.backup?.BackupCommand_3;
                        return true;
                    }
                    else if (string.Compare(name, "Timeout#3", true) == 0)
                    {
                        value = this.ip.backup?.BackupCommandTimeout_3 > 0 ? this.ip.backup.BackupCommandTimeout_3.ToString() : "{default}";
                        return true;
                    }
                    else if (string.Compare(name, "Validation Keywords#3", true) == 0)
                    {
                        value = this.ip.backup?.Validator_3;
                        return true;
                    }
                    else if (string.Compare(name, "Skip Lines Before Validator#3", true) == 0)
                    {
                        value = this.ip.backup?.SkipBeforeValidator_3 ?? false ? "Yes" : "No";
                        return true;
                    }
                    else if (string.Compare(name, "Ignore Top Lines#3", true) == 0)
                    {
                        value = this.ip.backup?.IgnoreLines_3.ToString();
                        return true;
                    }
                    else if (string.Compare(name, "Ignore Lines#3", true) == 0)
                    {
                        value = this.ip.backup?.IgnoreLinePattern_3;
                        return true;
                    }
                }
                else if (this.as400 != null)
                {
                    if (string.Compare(name, "IP Address", true) == 0)
                    {
                        value = this.as400.alternative_ipaddress;
                        return true;
                    }
                    else if (string.Compare(name, "Authentication", true) == 0)
                    {
                        value = this.as400.Auth;
                        return true;
                    }
                    else if (string.Compare(name, "Logon User", true) == 0)
                    {
                        value = this.as400.Logon;
                        return true;
                    }
                    else if (string.Compare(name, "Password", true) == 0)
                    {
                        value = this.as400.Password;
                        return true;
                    }
                    else if (string.Compare(name, "Port", true) == 0)
                    {
                        value = (!this.as400.Port.HasValue || this.as400.Port <= 0) ? "{default}" : this.as400.Port.ToString();
                        return true;
                    }
                    else if (string.Compare(name, "Use UTC", true) == 0)
                    {
                        // Compared with true, so only a true value shows Yes.
                        value = (this.as400.bUseUTC == true) ? "Yes" : "No";
                        return true;
                    }
                }
                else if (this.xen != null)
                {
                    if (string.Compare(name, "Internal Name", true) == 0)
                    {
                        value = this.xen.internal_name;
                        return true;
                    }
                    else if (string.Compare(name, "Port", true) == 0)
                    {
                        value = (!this.xen.Port.HasValue || this.xen.Port <= 0) ? "{default}" : this.xen.Port.ToString();
                        return true;
                    }
                    else if (string.Compare(name, "Authentication", true) == 0)
                    {
                        value = this.xen.Auth;
                        return true;
                    }
                    else if (string.Compare(name, "Logon User", true) == 0)
                    {
                        value = this.xen.Logon;
                        return true;
                    }
                    else if (string.Compare(name, "Password", true) == 0)
                    {
                        value = this.xen.Password;
                        return true;
                    }
                    else if (string.Compare(name, "IP Address", true) == 0)
                    {
                        value = this.xen.alternative_ipaddress;
                        return true;
                    }
                }
                else if (this.cluster != null)
                {
                    if (string.Compare(name, "Cluster Name", true) == 0)
                    {
                        value = this.cluster.cluster;
                        return true;
                    }
                    else if (string.Compare(name, "Internal Name", true) == 0)
                    {
                        value = this.cluster.internal_name;
                        return true;
                    }
                    else if (string.Compare(name, "Authentication", true) == 0)
                    {
                        value = this.cluster.Auth;
                        return true;
                    }
                    else if (string.Compare(name, "Logon User", true) == 0)
                    {
                        value = this.cluster.Logon;
                        return true;
                    }
                    else if (string.Compare(name, "Password", true) == 0)
                    {
                        value = this.cluster.Password;
                        return true;
                    }
                }
                else if (this.printer != null)
                {
                    if (string.Compare(name, "Internal Name", true) == 0)
                    {
                        value = this.printer.internal_name;
                        return true;
                    }
                    else if (string.Compare(name, "Computer Name", true) == 0)
                    {
                        value = this.printer.computer;
                        return true;
                    }
                    else if (string.Compare(name, "Local Name", true) == 0)
                    {
                        value = this.printer.local_name;
                        return true;
                    }
                    else if (string.Compare(name, "Share Name", true) == 0)
                    {
                        value = this.printer.share_name;
                        return true;
                    }
                    else if (string.Compare(name, "Authentication", true) == 0)
                    {
                        value = this.printer.Auth;
                        return true;
                    }
                }
                else if (this.vmware_object != null)
                {
                    if (string.Compare(name, "Domain", true) == 0)
                    {
                        value = this.vmware_object.domain;
                        return true;
                    }
                    else if (string.Compare(name, "IP Address", true) == 0)
                    {
                        value = this.vmware_object.alternative_ipaddress;
                        return true;
                    }
                    else if (string.Compare(name, "Operating System", true) == 0)
                    {
                        value = this.vmware_object.os;
                        return true;
                    }
                    else if (string.Compare(name, "SSH Port", true) == 0)
                    {
                        // A port or timeout of zero or below shows the placeholder.
                        value = (this.vmware_object.SSHPort <= 0) ? "{default}" : this.vmware_object.SSHPort.ToString();
                        return true;
                    }
                    else if (string.Compare(name, "Logon Option", true) == 0)
                    {
                        switch (this.vmware_object.LogonOption)
                        {
                            case ESXLogonOption.LOGON_PSWD:
                                value = "Logon Password";
                                break;
                            case ESXLogonOption.KB_INTERACTIVE:
                                value = "Keyboard Interactive";
                                break;
                            default:
                                value = "PPK";
                                break;
                        }
                        return true;
                    }
                    else if (string.Compare(name, "Use PLINK", true) == 0)
                    {
                        value = this.vmware_object.bUsePLink ? "Yes" : "No";
                        return true;
                    }
                    else if (string.Compare(name, "SSH Timeout", true) == 0)
                    {
                        value = this.vmware_object.SSHTimeout <= 0 ? "{default}" : this.vmware_object.SSHTimeout.ToString();
                        return true;
                    }
                    else if (string.Compare(name, "PPK", true) == 0)
                    {
                        value = this.vmware_object.PPK;
                        return true;
                    }
                    else if (string.Compare(name, "Other Params", true) == 0)
                    {
                        value = this.vmware_object.PlinkOtherParameters;
                        return true;
                    }
                }
                else if (this.internet_object != null)
                {
                    // 'URL Path' and 'IP Address' are two names for the same internal_name value.
                    if (string.Compare(name, "URL Path", true) == 0 || string.Compare(name, "IP Address", true) == 0)
                    {
                        value = this.internet_object.internal_name;
                        return true;
                    }
                    else if (string.Compare(name, "Authentication", true) == 0)
                    {
                        value = this.internet_object.Auth;
                        return true;
                    }
                    else if (string.Compare(name, "Logon User", true) == 0)
                    {
                        value = this.internet_object.Logon;
                        return true;
                    }
                    else if (string.Compare(name, "Password", true) == 0)
                    {
                        value = this.internet_object.Password;
                        return true;
                    }
                    else if (string.Compare(name, "Auth Mode", true) == 0)
                    {
                        value = this.internet_object.AuthMode;
                        return true;
                    }
                    else if (string.Compare(name, "Service Port", true) == 0)
                    {
                        value = (!this.internet_object.Port.HasValue || this.internet_object.Port <= 0) ? "{default}" : this.internet_object.Port.ToString();
                        return true;
                    }
                    else if (string.Compare(name, "SSL Start Mode", true) == 0)
                    {
                        value = this.internet_object.SSLMode;
                        return true;
                    }
                    else if (string.Compare(name, "Type", true) == 0)
                    {
                        value = this.internet_object.Service;
                        return true;
                    }
                    else if (string.Compare(name, "Destination Email Address", true) == 0)
                    {
                        value = this.internet_object.DestinationEmailAddress;
                        return true;
                    }
                    else if (string.Compare(name, "Assoicated Object", true) == 0)
                    {
                        value = this.AssociateEntity;
                        return true;
                    }
                    else if (string.Compare(name, "Proxy Server", true) == 0)
                    {
                        value = this.internet_object.UrlProxyServer;
                        return true;
                    }
                    else if (string.Compare(name, "Proxy Server Port", true) == 0)
                    {
                        value = (!this.internet_object.UrlProxyPort.HasValue || this.internet_object.UrlProxyPort <= 0) ? "{default}" : this.internet_object.UrlProxyPort.ToString();
                        return true;
                    }
                    else if (string.Compare(name, "Proxy User", true) == 0)
                    {
                        value = this.internet_object.UrlProxyUser;
                        return true;
                    }
                    else if (string.Compare(name, "Proxy Password", true) == 0)
                    {
                        value = this.internet_object.UrlProxyPassword;
                        return true;
                    }
                    else if (string.Compare(name, "Vital URLs To Check", true) == 0)
                    {
                        // Each url element contributes its own ToString text, joined with commas;
                        // a null or empty list gives an empty string.
                        value = this.internet_object.urls != null && this.internet_object.urls.Count > 0 ? string.Join<OmegaCMDBXEntityPropInternetObjectUrl>(",", this.internet_object.urls) : string.Empty;
                        return true;
                    }
                }
                else if (this.office365 != null)
                {
                    // 'Azure Credential' maps to Hosting here, as it does in the sqlmi and azure
                    // branches.
                    if (string.Compare(name, "Azure Credential", true) == 0)
                    {
                        value = this.office365.Hosting;
                        return true;
                    }
                    else if (string.Compare(name, "Organization", true) == 0)
                    {
                        value = this.office365.Organization;
                        return true;
                    }
                    else if (string.Compare(name, "SharePoint Url", true) == 0)
                    {
                        value = this.office365.SPUrl;
                        return true;
                    }
                    else if (string.Compare(name, "Exchange Test Account", true) == 0)
                    {
                        value = this.office365.GlobalAdmin;
                        return true;
                    }
                    else if (string.Compare(name, "SKU", true) == 0)
                    {
                        value = this.office365.SKU;
                        return true;
                    }
                    else if (string.Compare(name, "Licensed Units", true) == 0)
                    {
                        // A null SKUEnabled shows '0' rather than an empty string.
                        value = this.office365.SKUEnabled == null ? "0" : this.office365.SKUEnabled.ToString();
                        return true;
                    }
                }
                else if (this.sqlmi != null)
                {
                    // 'FQDN' is answered only here, from the entity-level FQDN. 'End Point' maps
                    // PublicEndPoint to 'public' or 'private', and an empty EndPointUri shows
                    // '{default}'.
                    if (string.Compare(name, "Internal Name", true) == 0)
                    {
                        value = this.sqlmi.internal_name;
                        return true;
                    }
                    else if (string.Compare(name, "FQDN", true) == 0)
                    {
                        value = this.FQDN;
                        return true;
                    }
                    else if (string.Compare(name, "End Point", true) == 0)
                    {
                        value = this.sqlmi.PublicEndPoint ? "public" : "private";
                        return true;
                    }
                    else if (string.Compare(name, "URI", true) == 0)
                    {
                        value = string.IsNullOrEmpty(this.sqlmi.EndPointUri) ? "{default}" : this.sqlmi.EndPointUri;
                        return true;
                    }
                    else if (string.Compare(name, "Database", true) == 0)
                    {
                        value = this.sqlmi.database;
                        return true;
                    }
                    else if (string.Compare(name, "Azure Credential", true) == 0)
                    {
                        value = this.sqlmi.Hosting;
                        return true;
                    }
                    else if (string.Compare(name, "Logon Option", true) == 0)
                    {
                        // SQLSERVER and ADPASS have their own labels; every other value displays
                        // as 'Azure AD Integrated'.
                        switch (this.sqlmi.LogonOption)
                        {
                            case SQLMILogonOption.SQLSERVER:
                                value = "SQL Server Authentication";
                                break;
                            case SQLMILogonOption.ADPASS:
                                value = "Azure AD Password";
                                break;
                            default:
                                value = "Azure AD Integrated";
                                break;
                        }
                        return true;
                    }
                    else if (string.Compare(name, "Authentication", true) == 0)
                    {
                        value = this.sqlmi.Auth;
                        return true;
                    }
                    else if (string.Compare(name, "Logon User", true) == 0)
                    {
                        value = this.sqlmi.Logon;
                        return true;
                    }
                    else if (string.Compare(name, "Password", true) == 0)
                    {
                        value = this.sqlmi.Password;
                        return true;
                    }
                }
                else if (this.link != null)
                {
                    // Link keys return the stored strings unchanged.
                    if (string.Compare(name, "Device 1", true) == 0)
                    {
                        value = this.link.device_1;
                        return true;
                    }
                    else if (string.Compare(name, "System Name 1", true) == 0)
                    {
                        value = this.link.system_name_1;
                        return true;
                    }
                    else if (string.Compare(name, "Port 1", true) == 0)
                    {
                        value = this.link.port_1;
                        return true;
                    }
                    else if (string.Compare(name, "Device 2", true) == 0)
                    {
                        value = this.link.device_2;
                        return true;
                    }
                    else if (string.Compare(name, "System Name 2", true) == 0)
                    {
                        value = this.link.system_name_2;
                        return true;
                    }
                    else if (string.Compare(name, "Port 2", true) == 0)
                    {
                        value = this.link.port_2;
                        return true;
                    }
                    else if (string.Compare(name, "Devices In Between", true) == 0)
                    {
                        value = this.link.devices_in_between;
                        return true;
                    }
                    else if (string.Compare(name, "Link To Location", true) == 0)
                    {
                        value = this.link.link_to_location;
                        return true;
                    }
                }
                else if (this.eap != null)
                {
                    if (string.Compare(name, "Option", true) == 0)
                    {
                        // NORMAL shows 'Weighted', ONE_DOWN_ALL_DOWN has its own label, and every
                        // other value shows 'One Up All Up'.
                        switch (this.eap.option)
                        {
                            case EAPOption.NORMAL:
                                value = "Weighted";
                                break;
                            case EAPOption.ONE_DOWN_ALL_DOWN:
                                value = "One Down All Down";
                                break;
                            default:
                                value = "One Up All Up";
                                break;
                        }

                        return true;
                    }
                    else if (string.Compare(name, "Threshold", true) == 0)
                    {
                        // threshold is cast to double, formatted with two decimals and group
                        // separators in the current culture, and '%' is appended; 12.5 gives
                        // '12.50%' in an English culture.
                        value = (this.eap.threshold == null ? null : ((double)this.eap.threshold).ToString("n2")) + "%";
                        return true;
                    }
                }
                else if (this.generic != null)
                {
                    if (string.Compare(name, "Object Type UUID", true) == 0)
                    {
                        value = this.generic.ObjectTypeUUID.ToString();
                        return true;
                    }
                    else if (string.Compare(name, "Internal Name", true) == 0)
                    {
                        value = this.generic.internal_name;
                        return true;
                    }
                    else if (string.Compare(name, "Authentication", true) == 0)
                    {
                        value = this.generic.Auth;
                        return true;
                    }
                    else if (string.Compare(name, "Logon User", true) == 0)
                    {
                        value = this.generic.Logon;
                        return true;
                    }
                    else if (string.Compare(name, "Password", true) == 0)
                    {
                        value = this.generic.Password;
                        return true;
                    }
                }

                // From here on, each sub-object is checked whenever the earlier code has not
                // returned, so one entity can answer keys from several of them. When two define
                // the same key, such as 'Internal Name', the earlier block wins.
                if (this.snmp != null)
                {
                    if (string.Compare(name, "SysObjectId", true) == 0)
                    {
                        value = this.snmp.SysObjectId;
                        return true;
                    }
                     else if (string.Compare(name, "SNMP Credential", true) == 0)
                    {
                        value = this.snmp.Hosting;
                        return true;
                    }
                    else if (string.Compare(name, "Default Context Name", true) == 0)
                    {
                        value = this.snmp.DefaultContextName;
                        return true;
                    }
                }

                if (this.vmware != null)
                {
                    if (string.Compare(name, "Internal Name", true) == 0)
                    {
                        value = this.vmware.internal_name;
                        return true;
                    }
                    else if (string.Compare(name, "Object Id", true) == 0)
                    {
                        value = this.vmware.VMObjectId;
                        return true;
                    }
                    else if (string.Compare(name, "VMware Credential", true) == 0)
                    {
                        value = this.vmware.Hosting;
                        return true;
                    }
                }

                if (this.xenhost != null)
                {
                    if (string.Compare(name, "Internal Name", true) == 0)
                    {
                        value = this.xenhost.internal_name;
                        return true;
                    }
                    else if (string.Compare(name, "Xen Credential", true) == 0)
                    {
                        value = this.xenhost.Hosting;
                        return true;
                    }
                }

                if (this.hyperv != null)
                {
                    if (string.Compare(name, "Hyper-V Credential", true) == 0)
                    {
                        value = this.hyperv.Hosting;
                        return true;
                    }
                }

                // 'Directly Connected' shows the vpc flag, the same flag HasDirectWindowsAccess
                // reads.
                if (this.azure != null)
                {
                    if (string.Compare(name, "Internal Name", true) == 0)
                    {
                        value = this.azure.internal_name;
                        return true;
                    }
                    else if (string.Compare(name, "Directly Connected", true) == 0)
                    {
                        value = this.azure.vpc ? "Yes" : "No";
                        return true;
                    }
                    if (string.Compare(name, "Resource Group Name", true) == 0)
                    {
                        value = this.azure.resource_group;
                        return true;
                    }
                    else if (string.Compare(name, "Azure Location", true) == 0)
                    {
                        value = this.azure.az_location;
                        return true;
                    }
                    else if (string.Compare(name, "Subscription Id", true) == 0)
                    {
                        value = this.azure.subscription;
                        return true;
                    }
                    else if (string.Compare(name, "Subscription", true) == 0)
                    {
                        value = this.azure.subscription_name;
                        return true;
                    }
                    else if (string.Compare(name, "Azure Credential", true) == 0)
                    {
                        value = this.azure.Hosting;
                        return true;
                    }
                }

                if (this.sql != null)
                {
                    if (string.Compare(name, "Instance Name", true) == 0)
                    {
                        value = this.sql.instance;
                        return true;
                    }
                    else if (string.Compare(name, "SQL Port", true) == 0)
                    {
                        value = (!this.sql.port.HasValue || this.sql.port <= 0) ? "{default}" : this.sql.port.ToString();
                        return true;
                    }
                    else if (string.Compare(name, "Default Database", true) == 0)
                    {
                        value = this.sql.database;
                        return true;
                    }
                    else if (string.Compare(name, "SQL Logon", true) == 0)
                    {
                        value = this.sql.sql_logon;
                        return true;
                    }
                    else if (string.Compare(name, "SQL Password", true) == 0)
                    {
                        value = this.sql.sql_password;
                        return true;
                    }
                    else if (string.Compare(name, "Use Trusted Connection", true) == 0)
                    {
                        // Derived rather than stored: Yes exactly when sql_logon is empty.
                        value = string.IsNullOrEmpty(this.sql.sql_logon) ? "Yes" : "No";
                        return true;
                    }
                }

                if (this.oracle != null)
                {
                    if (string.Compare(name, "Service Name", true) == 0)
                    {
                        value = this.oracle.service_name;
                        return true;
                    }
                    else if (string.Compare(name, "Oracle Port", true) == 0)
                    {
                        value = (!this.oracle.port.HasValue || this.oracle.port <= 0) ? "{default}" : this.oracle.port.ToString();
                        return true;
                    }
                    else if (string.Compare(name, "Oracle Logon", true) == 0)
                    {
                        value = this.oracle.logon;
                        return true;
                    }
                    else if (string.Compare(name, "Oracle Password", true) == 0)
                    {
                        value = this.oracle.password;
                        return true;
                    }
                }

                if (this.exchange != null)
                {
                    if (string.Compare(name, "Exchange Version", true) == 0)
                    {
                        value = this.exchange.version.ToString();
                        return true;
                    }
                    else if (string.Compare(name, "Connection Uri", true) == 0)
                    {
                        // An empty connection_uri shows '{default}'; version is shown through its
                        // ToString.
                        value = string.IsNullOrEmpty(this.exchange.connection_uri) ? "{default}" : this.exchange.connection_uri;
                        return true;
                    }
                    else if (string.Compare(name, "Exchange Authentication", true) == 0)
                    {
                        // A null exchange_auth is treated as 0, which shows 'Default' along with
                        // any value outside 1 to 4.
                        switch (this.exchange.exchange_auth == null ? 0 : this.exchange.exchange_auth)
                        {
                            case 1:
                                value = "Basic";
                                break;
                            case 2:
                                value = "Credssp";
                                break;
                            case 3:
                                value = "Kerberos";
                                break;
                            case 4:
                                value = "Negotiate";
                                break;
                            default:
                                value = "Default";
                                break;
                        }

                        return true;
                    }
                    else if (string.Compare(name, "Use SSL", true) == 0)
                    {
                        value = (this.exchange.exchange_ssl == true) ? "Yes" : "No";
                        return true;
                    }
                    else if (string.Compare(name, "Cluster Nodes", true) == 0)
                    {
                        value = this.exchange.exchange_cluster_nodes;
                        return true;
                    }
                }

                // Names that no branch recognised go to reflection, whose result and value are
                // returned unchanged.
                return this.GetCMDBXVarNative(name, out value);
            }
            catch
            {
                // An exception anywhere in the lookup, including from the reflection fallback, is
                // reported as an unrecognised name with an empty value.
                value = string.Empty;
                return false;
            }
        }


        /// <summary>
        /// Builds a change log between two versions of an entity. Each difference becomes "UPDATED
        /// Property 'name': 'old' -&gt; 'new'" preceded by CR LF, so a non-empty result begins with
        /// a line break and an empty string means no reported change. Order: the audit table, then
        /// the direct fields, then the four lists, then extended properties sorted by key. A null
        /// entity on either side gives an empty string.
        /// </summary>
        public static string GetAuditPropertyChanges(OmegaCMDBXEntity oldEntity, OmegaCMDBXEntity newEntity)
        {
            if (oldEntity == null || newEntity == null)
            {
                return string.Empty;
            }

            StringBuilder sb = new StringBuilder();

            foreach (string sPropName in g_arrAuditProperties)
            {
                AppendAuditPropertyChange(oldEntity, newEntity, sPropName, sb);
            }

            // These fields have no GetCMDBXVar key of the same name, so they are compared directly
            // under the same trim-and-ignore-case rule.
            AppendAuditFieldChange(sb, "Alias", oldEntity.alias, newEntity.alias);
            AppendAuditFieldChange(sb, "Network Group", oldEntity.networkgroup, newEntity.networkgroup);
            AppendAuditFieldChange(sb, "Serial Number", oldEntity.serial_number, newEntity.serial_number);
            AppendAuditFieldChange(sb, "Category", oldEntity.category, newEntity.category);
            AppendAuditFieldChange(sb, "Subcategory", oldEntity.subcategory, newEntity.subcategory);
            AppendAuditFieldChange(sb, "Datastore", oldEntity.datastore, newEntity.datastore);
            AppendAuditListFieldChange(sb, "Logical Dependency", oldEntity.LogicDependencyList, newEntity.LogicDependencyList);
            AppendAuditListFieldChange(sb, "Installed Applications", oldEntity.ApplicationList, newEntity.ApplicationList);
            AppendAuditListFieldChange(sb, "Licensed Products", oldEntity.LicensedProductList, newEntity.LicensedProductList);
            AppendAuditListFieldChange(sb, "Roles", oldEntity.RoleList, newEntity.RoleList);
            AppendExtendedPropertyChanges(oldEntity, newEntity, sb);

            return sb.ToString();
        }

        /// <summary>
        /// Compares canonical list text, so order, empty items and letter case do not count.
        /// ['b','a'] against ['A','B'] gives 'a,b' and 'A,B', which compare equal, so nothing is
        /// written.
        /// </summary>
        private static void AppendAuditListFieldChange(StringBuilder sb, string propName, List<string> oldList, List<string> newList)
        {
            string oldValue = CascadeSortedList(oldList);
            string newValue = CascadeSortedList(newList);
            if (string.Compare(oldValue, newValue, true) == 0)
            {
                return;
            }

            sb.Append("\r\nUPDATED Property '");
            sb.Append(propName);
            sb.Append("': '");
            sb.Append(oldValue);
            sb.Append("' -> '");
            sb.Append(newValue);
            sb.Append("'");
        }

        /// <summary>
        /// Looks the name up on both entities. When only one side recognises it, the other side's
        /// leftover out value, after normalisation, is compared against it. Values are trimmed and
        /// compared ignoring case, so '  Web01' and 'web01' produce no entry.
        /// </summary>
        private static void AppendAuditPropertyChange(OmegaCMDBXEntity oldEntity, OmegaCMDBXEntity newEntity, string propName, StringBuilder sb)
        {
            string sOldValue;
            bool bOldValue = oldEntity.GetCMDBXVar(propName, out sOldValue);

            string sNewValue;
            bool bNewValue = newEntity.GetCMDBXVar(propName, out sNewValue);

            // Skipping names neither side recognises keeps keys that belong to other entity kinds
            // out of the log.
            if (!bOldValue && !bNewValue)
            {
                return;
            }

            sOldValue = NormalizeAuditValue(sOldValue);
            sNewValue = NormalizeAuditValue(sNewValue);

            if (string.Compare(sOldValue, sNewValue, true) == 0)
            {
                return;
            }

            // A name that contains 'Password' in any case, or equals 'PPK', is logged as
            // '(changed)' with neither value in the text. For example, 'SQL Password' changing
            // from 'a' to 'b' records only that it changed.
            if (IsPasswordAuditProperty(propName))
            {
                sb.Append("\r\nUPDATED Property '");
                sb.Append(propName);
                sb.Append("': (changed)");
                return;
            }

            sb.Append("\r\nUPDATED Property '");
            sb.Append(propName);
            sb.Append("': '");
            sb.Append(sOldValue);
            sb.Append("' -> '");
            sb.Append(sNewValue);
            sb.Append("'");
        }

        /// <summary>
        /// Same normalise-then-compare rule as the GetCMDBXVar path, applied to values passed in
        /// directly.
        /// </summary>
        private static void AppendAuditFieldChange(StringBuilder sb, string propName, string oldValue, string newValue)
        {
            oldValue = NormalizeAuditValue(oldValue);
            newValue = NormalizeAuditValue(newValue);

            if (string.Compare(oldValue, newValue, true) == 0)
            {
                return;
            }

            sb.Append("\r\nUPDATED Property '");
            sb.Append(propName);
            sb.Append("': '");
            sb.Append(oldValue);
            sb.Append("' -> '");
            sb.Append(newValue);
            sb.Append("'");
        }

        /// <summary>
        /// Unions the formatted keys of both lists in a set that ignores case, then walks them in
        /// sorted order. For each key, the first matching entry on each side is compared, and a
        /// missing side counts as empty. Example: old {Vendor 'v', Key 'k', Value '1'} with no new
        /// entry writes "UPDATED Property 'v.k': '1' -&gt; ''". The printed key keeps the spelling
        /// first added to the set, with old entries added before new.
        /// </summary>
        private static void AppendExtendedPropertyChanges(OmegaCMDBXEntity oldEntity, OmegaCMDBXEntity newEntity, StringBuilder sb)
        {
            List<OmegaCMDBXExtendedProp> oldProps = oldEntity.ExtendedPropertyList ?? new List<OmegaCMDBXExtendedProp>();
            // A null list is treated as empty, so entries added to or removed from a previously
            // null list are still reported.
            List<OmegaCMDBXExtendedProp> newProps = newEntity.ExtendedPropertyList ?? new List<OmegaCMDBXExtendedProp>();
            HashSet<string> keys = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            foreach (OmegaCMDBXExtendedProp prop in oldProps)
            {
                keys.Add(FormatExtendedPropertyKey(prop));
            }

            foreach (OmegaCMDBXExtendedProp prop in newProps)
            {
                keys.Add(FormatExtendedPropertyKey(prop));
            }

            // OrderBy uses the default culture-sensitive string comparer, not the set's
            // OrdinalIgnoreCase one.
            foreach (string key in keys.OrderBy(m => m))
            {
                // Each key rescans both lists, so the work grows with keys times list length. If a
                // list holds two entries with the same formatted key, only the first is compared.
                OmegaCMDBXExtendedProp oldProp = oldProps.FirstOrDefault(m => string.Compare(FormatExtendedPropertyKey(m), key, true) == 0);
                OmegaCMDBXExtendedProp newProp = newProps.FirstOrDefault(m => string.Compare(FormatExtendedPropertyKey(m), key, true) == 0);

                string oldValue = NormalizeAuditValue(oldProp?.Value);
                string newValue = NormalizeAuditValue(newProp?.Value);
                if (string.Compare(oldValue, newValue, true) == 0)
                {
                    continue;
                }

                sb.Append("\r\nUPDATED Property '");
                sb.Append(key);
                sb.Append("': '");
                sb.Append(oldValue);
                sb.Append("' -> '");
                sb.Append(newValue);
                sb.Append("'");
            }
        }

        /// <summary>
        /// An empty Vendor gives the bare Key, and a '*' vendor gives '*.Key', so the two
        /// vendor-neutral forms stay separate audit keys.
        /// </summary>
        private static string FormatExtendedPropertyKey(OmegaCMDBXExtendedProp prop)
        {
            if (string.IsNullOrEmpty(prop.Vendor))
            {
                return prop.Key;
            }

            return prop.Vendor + "." + prop.Key;
        }

        /// <summary>
        /// null, '' and whitespace-only values all become '', so they compare equal to each other.
        /// </summary>
        private static string NormalizeAuditValue(string value)
        {
            return string.IsNullOrEmpty(value) ? string.Empty : value.Trim();
        }

        /// <summary>
        /// The substring match ignores case, so 'Proxy Password', 'Elevation Password', 'SQL
        /// Password' and 'Oracle Password' all qualify.
        /// </summary>
        private static bool IsPasswordAuditProperty(string propName)
        {
            return propName.IndexOf("Password", StringComparison.OrdinalIgnoreCase) >= 0 || string.Compare(propName, "PPK", true) == 0;
        }

        /// <summary>
        /// Reflection fallback for GetCMDBXVar. StringExtensions.GetPropValue is asked first about
        /// the entity itself, and a non-null PropertyInfo counts as found. Otherwise the first
        /// non-null of one chain of alternatives is tried, then each additional sub-object in turn
        /// until one finds the name. Every attempt overwrites value, so value comes from the last
        /// attempt made.
        /// </summary>
        public bool GetCMDBXVarNative(string name, out string value)
        {
            value = null;
            System.Reflection.PropertyInfo prop = StringExtensions.GetPropValue(this, name, out value);
            if (prop == null)
            {
                // Unlike GetCMDBXVar's branches, this chain includes vmware and leaves out
                // vmware_object, which is tried among the later checks; here generic comes before
                // link and eap.
                if (this.windows != null)
                {
                    prop = StringExtensions.GetPropValue(this.windows, name, out value);
                }
                else if (this.unix != null)
                {
                    prop = StringExtensions.GetPropValue(this.unix, name, out value);
                }
                else if (this.ip != null)
                {
                    prop = StringExtensions.GetPropValue(this.ip, name, out value);
                }
                else if (this.as400 != null)
                {
                    prop = StringExtensions.GetPropValue(this.as400, name, out value);
                }
                else if (this.xen != null)
                {
                    prop = StringExtensions.GetPropValue(this.xen, name, out value);
                }
                else if (this.cluster != null)
                {
                    prop = StringExtensions.GetPropValue(this.cluster, name, out value);
                }
                else if (prop == null && this.printer != null)
                {
                    prop = StringExtensions.GetPropValue(this.printer, name, out value);
                }
                else if (this.vmware != null)
                {
                    prop = StringExtensions.GetPropValue(this.vmware, name, out value);
                }
                else if (this.internet_object != null)
                {
                    prop = StringExtensions.GetPropValue(this.internet_object, name, out value);
                }
                else if (this.office365 != null)
                {
                    prop = StringExtensions.GetPropValue(this.office365, name, out value);
                }
                else if (this.sqlmi != null)
                {
                    prop = StringExtensions.GetPropValue(this.sqlmi, name, out value);
                }
                else if (this.generic != null)
                {
                    prop = StringExtensions.GetPropValue(this.generic, name, out value);
                }
                else if (this.link != null)
                {
                    prop = StringExtensions.GetPropValue(this.link, name, out value);
                }
                else if (this.eap != null)
                {
                    prop = StringExtensions.GetPropValue(this.eap, name, out value);
                }
            }

            // From here each sub-object is tried only while nothing has been found, in the order
            // xenhost, hyperv, azure, snmp, sql, oracle, exchange, vmware_object.
            if (prop== null && this.xenhost != null)
            {
                prop = StringExtensions.GetPropValue(this.xenhost, name, out value);
            }

            if (prop == null && this.hyperv != null)
            {
                prop = StringExtensions.GetPropValue(this.hyperv, name, out value);
            }

            if (prop == null && this.azure != null)
            {
                prop = StringExtensions.GetPropValue(this.azure, name, out value);
            }

            if (prop == null && this.snmp != null)
            {
                prop = StringExtensions.GetPropValue(this.snmp, name, out value);
            }

            if (prop == null && this.sql != null)
            {
                prop = StringExtensions.GetPropValue(this.sql, name, out value);
            }

            if (prop == null && this.oracle != null)
            {
                prop = StringExtensions.GetPropValue(this.oracle, name, out value);
            }

            if (prop == null && this.exchange != null)
            {
                prop = StringExtensions.GetPropValue(this.exchange, name, out value);
            }

            if (prop == null && this.vmware_object != null)
            {
                prop = StringExtensions.GetPropValue(this.vmware_object, name, out value);
            }

            return prop != null;
        }

        public bool IsSQLType
        {
            get
            {
                return this.sql != null || this.sqlmi != null;
            }
        }

        /// <summary>
        /// False only when azure is set and its vpc flag is false. Any entity without azure, or
        /// with vpc true, counts as having direct access.
        /// </summary>
        public bool HasDirectWindowsAccess
        {
            get
            {
                if (this.azure != null && this.azure.vpc == false)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Prefers a non-empty windows.netbios and otherwise falls back to the entity name.
        /// GetInternalName uses it for windows entities.
        /// </summary>
        public string GetNetbios()
        {
            if (!string.IsNullOrEmpty(this.windows?.netbios))
            {
                return this.windows.netbios;
            }

            return this.name;
        }

        /// <summary>
        /// Returns the stored FQDN with no fallback, so the result can be null or empty.
        /// </summary>
        public string GetFQDN()
        {
            return this.FQDN;
        }

        /// <summary>
        /// ping_blocked overrides everything. After that, the first matching sub-object decides:
        /// cluster, printer, office365, sqlmi, generic, link and eap entities are not pingable, and
        /// vmware_object only when its type equals the enum's default value. Entities with windows,
        /// unix, ip or none of these sub-objects return true.
        /// </summary>
        public bool IsPingable()
        {
            if (ping_blocked)
            {
                return false;
            }

            if (this.cluster != null)
            {
                return false;
            }
            else if (this.printer != null)
            {
                return false;
            }
            else if (this.vmware_object != null)
            {
                // only ESX hosts can be pinged
                return this.vmware_object.type == default(VMwareObjectType);
            }
            else if (this.office365 != null)
            {
                return false;
            }
            else if (this.sqlmi != null)
            {
                return false;
            }
            else if (this.generic != null)
            {
                return false;
            }
            else if (this.link != null)
            {
                return false;
            }
            else if (this.eap != null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the best address string for the first matching sub-object, with the entity name
        /// as the final fallback. windows tries FQDN, netbios, then name; unix, ip, as400 and xen
        /// try FQDN, alternative_ipaddress, then name; vmware_object ignores FQDN; sqlmi uses FQDN,
        /// then name. Example: a unix entity with empty FQDN and alternative_ipaddress 'host-a'
        /// returns 'host-a'.
        /// </summary>
        public string GetIPAddress()
        {
            if (this.windows != null)
            {
                return !string.IsNullOrEmpty(this.FQDN) ? this.FQDN : !string.IsNullOrEmpty(this.windows.netbios) ? this.windows.netbios : this.name;
            }

            if (this.unix != null)
            {
                return !string.IsNullOrEmpty(this.FQDN) ? this.FQDN : !string.IsNullOrEmpty(this.unix.alternative_ipaddress) ? this.unix.alternative_ipaddress : this.name;
            }

            if (this.ip != null)
            {
                return !string.IsNullOrEmpty(this.FQDN) ? this.FQDN : !string.IsNullOrEmpty(this.ip.alternative_ipaddress) ? this.ip.alternative_ipaddress : this.name;
            }

            if (this.as400 != null)
            {
                return !string.IsNullOrEmpty(this.FQDN) ? this.FQDN : !string.IsNullOrEmpty(this.as400.alternative_ipaddress) ? this.as400.alternative_ipaddress : this.name;
            }

            if (this.xen != null)
            {
                return !string.IsNullOrEmpty(this.FQDN) ? this.FQDN : !string.IsNullOrEmpty(this.xen.alternative_ipaddress) ? this.xen.alternative_ipaddress : this.name;
            }

            if (this.vmware_object != null)
            {
                return !string.IsNullOrEmpty(this.vmware_object.alternative_ipaddress) ? this.vmware_object.alternative_ipaddress : this.name;
            }

            if (this.sqlmi != null)
            {
                return !string.IsNullOrEmpty(this.FQDN) ? this.FQDN : this.name;
            }

            if (this.internet_object != null)
            {
                if (string.IsNullOrEmpty(this.internet_object.internal_name))
                {
                    return this.name;
                }

                try
                {
                    switch (this.internet_object.type)
                    {
                        case InternetObjectType.URL:
                            Uri uri = new Uri(this.internet_object.internal_name);
                            return uri.Host;
                        default:
                            return this.internet_object.internal_name;
                    }
                }
                catch
                {
                    return this.name;
                }
            }

            return this.name;
        }

        /// <summary>
        /// windows delegates to GetNetbios, and unix to GetIPAddress, so a unix entity's FQDN takes
        /// precedence. vmware, xen, cluster, azure, internet_object and sqlmi use their own
        /// internal_name, falling back to the entity name.
        /// </summary>
        public string GetInternalName()
        {
            if (this.windows != null)
            {
                return GetNetbios();
            }

            if (this.unix != null)
            {
                return GetIPAddress();
            }

            if (this.vmware != null)
            {
                return !string.IsNullOrEmpty(this.vmware.internal_name) ? this.vmware.internal_name : this.name;
            }

            if (this.xen != null)
            {
                return !string.IsNullOrEmpty(this.xen.internal_name) ? this.xen.internal_name : this.name;
            }

            if (this.cluster != null)
            {
                return !string.IsNullOrEmpty(this.cluster.internal_name) ? this.cluster.internal_name : this.name;
            }

            if (this.azure != null)
            {
                return !string.IsNullOrEmpty(this.azure.internal_name) ? this.azure.internal_name : this.name;
            }

            if (this.internet_object != null)
            {
                return !string.IsNullOrEmpty(this.internet_object.internal_name) ? this.internet_object.internal_name : this.name;
            }

            if (this.sqlmi != null)
            {
                return !string.IsNullOrEmpty(this.sqlmi.internal_name) ? this.sqlmi.internal_name : this.name;
            }

            // A printer falls back in steps. First internal_name. Then, when computer is set, a
            // UNC-style path from computer and share_name (computer 'ps01' with share 'lab' gives
            // \\ps01\lab), or local_name when there is no share. Otherwise the entity name.
            if (this.printer != null)
            {
                if (!string.IsNullOrEmpty(this.printer.internal_name))
                {
                    return this.printer.internal_name;
                }

                if (!string.IsNullOrEmpty(this.printer.computer))
                {
                    if (!string.IsNullOrEmpty(this.printer.share_name))
                    {
                        return string.Format(@"\\{0}\{1}", this.printer.computer, this.printer.share_name);
                    }

                    if (!string.IsNullOrEmpty(this.printer.local_name))
                    {
                        return this.printer.local_name;
                    }
                }

                return this.name;
            }

            return this.name;
        }

        /// <summary>
        /// Labels the entity by its first non-null sub-object in a fixed order, ending with sqlmi
        /// and then 'Unknown Object Type'. An entity with only sub-objects this method does not
        /// check, such as vmware, azure or sql alone, gets that last label.
        /// </summary>
        public string GetTypeString()
        {
            if (this.windows != null)
            {
                return this.windows.bDomainController == true ? "Windows Domain Controller" : "Windows Machine";
            }

            if (this.unix != null)
            {
                // The os text is upper-cased and suffixed, so os 'abc' gives 'ABC Server'.
                return string.IsNullOrEmpty(this.unix.os) ? "LINUX/Unix Server" : (this.unix.os.ToUpper() + " Server");
            }

            if (this.ip != null)
            {
                // AP true takes precedence, then a present snmp sub-object; otherwise the label is
                // 'IP Address'.
                return ip.AP == true ? "Access Point" : (snmp != null ? "Managed Switch" : "IP Address");
            }

            if (this.as400 != null)
            {
                return "iSeries Server";
            }

            if (this.xen != null)
            {
                return "XenServer";
            }

            if (this.cluster != null)
            {
                switch (this.cluster.type)
                {
                    case WindowsClusterObjectType.ClusterGroup:
                        return "Cluster Group";
                    case WindowsClusterObjectType.ClusterNetwork:
                        return "Cluster Network";
                    case WindowsClusterObjectType.ClusterNetworkInterface:
                        return "Cluster Network Interface";
                    default:
                        return "Cluster Resource";
                }
            }

            if (this.printer != null)
            {
                return "Printer Queue";
            }

            if (this.vmware_object != null)
            {
                switch (this.vmware_object.type)
                {
                    case VMwareObjectType.Datacenter:
                        return "VMware DataCenter";
                    case VMwareObjectType.Cluster:
                        return "VMware Cluster";
                    case VMwareObjectType.ResourcePool:
                        return "VMware Resource Pool";
                    default:
                        return "ESX Host";
                }
            }

            if (this.internet_object != null)
            {
                switch (this.internet_object.type)
                {
                    case InternetObjectType.Mail:
                        return "Mail Object";
                    case InternetObjectType.FTP:
                        return "FTP Object";
                    default:
                        return "URL Object";
                }
            }

            if (this.office365 != null)
            {
                // The label comes from a shared constant rather than a literal.
                return DrareVel.Constants.Microsoft365Unit;
            }

            if (this.generic != null)
            {
                return "Generic Object";
            }

            if (this.link != null)
            {
                return "Link Object";
            }

            if (this.eap != null)
            {
                return "Enterprise Application Object";
            }

            return this.sqlmi != null ? "Azure SQL Managed Instance" : "Unknown Object Type";
        }

        /// <summary>
        /// Splits default_alert on '.'. One part returns it whole, and two parts return the second,
        /// so 'grp.alert' gives 'alert'. Three or more parts, or a null default_alert, return null.
        /// An empty string returns an empty string because Split yields one empty part.
        /// </summary>
        public string GetNodeDefaultAlert()
        {
            string[] arr = this.default_alert?.Split('.');
            if (arr != null && arr.Length == 1)
            {
                return arr[0];
            }
            else if (arr != null && arr.Length == 2)
            {
                return arr[1];
            }

            return null;
        }

        /// <summary>
        /// Resolves a printer's computer and queue name. A non-empty internal_name must look like
        /// \\computer\name; it then decides everything and marks the printer shared, and any other
        /// form throws 'Bad Printer Internal Name' without trying the other inputs. Without
        /// internal_name, machine gives the computer and share_name, if set, the name (shared),
        /// else local_name (not shared). If either part is still empty, entity_name is parsed the
        /// same way as a last resort, or 'Incomplete Printer Information' is thrown.
        /// </summary>
        public static void GetPrinterInfoHelper(string entity_name, string internal_name, string machine, string local_name, string share_name, out string computer, out string name, out bool bShared)
        {
            computer = string.Empty;
            name = string.Empty;
            bShared = false;

            if (!string.IsNullOrEmpty(internal_name))
            {
                // The greedy first group keeps extra backslashes in the computer part: \\a\b\c
                // yields computer 'a\b' and name 'c'.
                Match internalNameMatch = System.Text.RegularExpressions.Regex.Match(internal_name, @"^\\\\(.+)\\(.+)$");
                if (internalNameMatch?.Success == true)
                {
                    computer = internalNameMatch.Groups[1].Value;
                    name = internalNameMatch.Groups[2].Value;
                    bShared = true;
                    return;
                }

                throw new MyUserException("Bad Printer Internal Name");
            }

            computer = machine;
            if (string.IsNullOrEmpty(share_name))
            {
                name = local_name;
                bShared = false;
            }
            else
            {
                name = share_name;
                bShared = true;
            }

            if (string.IsNullOrEmpty(computer) || string.IsNullOrEmpty(name))
            {
                // entity_name is parsed only when computer or name is still empty; Regex.Match
                // throws ArgumentNullException if it is null.
                Match entityNameMatch = System.Text.RegularExpressions.Regex.Match(entity_name, @"^\\\\(.+)\\(.+)$");
                if (entityNameMatch?.Success == true)
                {
                    computer = entityNameMatch.Groups[1].Value;
                    name = entityNameMatch.Groups[2].Value;
                    bShared = true;
                    return;
                }

                throw new MyUserException("Incomplete Printer Information");
            }
        }

        /// <summary>
        /// Throws for an entity without a printer sub-object. Otherwise it passes the entity name
        /// and printer fields to the static helper, which can throw too.
        /// </summary>
        public void GetPrinterInfo(out string computer, out string name, out bool bShared)
        {
            if (this.printer == null)
            {
                throw new MyUserException("Not A Printer Object");
            }

            GetPrinterInfoHelper(this.name, this.printer.internal_name, this.printer.computer, this.printer.local_name, this.printer.share_name, out computer, out name, out bShared);
        }
    }
}
