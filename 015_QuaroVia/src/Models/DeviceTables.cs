/*
 * Defines the entity tables that extend EntityTable and the child tables they own, and builds each
 * entity's checksum from its own values and its children's checksums. Every EntityTable subtype
 * here overrides calculateCheckSumHelper: it appends child checksums to the list it is given, then
 * passes itself and that list to Utilities.calculateCheckSum. The child tables do not extend
 * EntityTable and each has its own calculateCheckSum, which passes null as the child list, except
 * EAPObjectTable, which first gathers its rules. Children point back through a virtual parent
 * property.
 */
using RalriTor;
using RalriTor.Helper;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace QuaroVia.Models
{
    #region Entity Ip Device

    /// <summary>
    /// Entity owning two child collections, ports and neighbors, and two single children, console
    /// and backup settings; all four feed its checksum through calculateCheckSumHelper below.
    /// </summary>
    public class IpDeviceTable : EntityTable
    {
        #region simple columns
        public string mac_address { get; set; }
        public string vendor { get; set; }
        public string make { get; set; }
        public string model { get; set; }

        public bool bIgnoreDisabledPorts { get; set; } = false;
        public Nullable<bool> bUseMeraki { get; set; }
        public Nullable<bool> AP { get; set; }
        public string WifiScript { get; set; }

        public string guestSSIDs { get; set; }
        #endregion

        #region One to Many

        /// <summary>
        /// Either collection may be null, and the checksum helper treats null exactly like empty.
        /// </summary>
        public virtual ICollection<IpDevicePortTable> ipdeviceports { get; set; }
        public virtual ICollection<IpDeviceNeighborTable> ipdeviceneighbors { get; set; }

        #endregion

        #region One to One

        public virtual IpDeviceConsoleTable ipdeviceconsole { get; set; }
        public virtual IpDeviceBackupTable ipdevicebackup { get; set; }

        #endregion

        /// <summary>
        /// Appends in a fixed order after whatever the caller already put in the list: every port,
        /// then every neighbor, then the console entry, then the backup entry. Within a collection,
        /// the order is the collection's enumeration order. A null collection or reference adds
        /// nothing, so children that were never loaded give the same list as no children. The list
        /// must not be null, since Add is called on it directly. Example: two ports, one neighbor,
        /// a console and no backup grow the list by four entries.
        /// </summary>
        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            if (ipdeviceports != null)
            {
                foreach (var child in ipdeviceports)
                {
                    childCheckSums.Add(child.calculateCheckSum());
                }
            }

            if (ipdeviceneighbors != null)
            {
                foreach (var child in ipdeviceneighbors)
                {
                    childCheckSums.Add(child.calculateCheckSum());
                }
            }

            if (ipdeviceconsole != null)
            { 
                childCheckSums.Add(ipdeviceconsole.calculateCheckSum()); 
            }

            if (ipdevicebackup != null)
            { 
                childCheckSums.Add(ipdevicebackup.calculateCheckSum()); 
            }

            return Utilities.calculateCheckSum(this, childCheckSums);
        }
    }

    /// <summary>
    /// Port row owned by an IpDeviceTable and reached through its ipdeviceports collection; it has
    /// no children of its own.
    /// </summary>
    public class IpDevicePortTable
    {
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        public string ifindex { get; set; }
        public string port { get; set; }
        public string mac_address { get; set; }
        public string ifdesc { get; set; }
        public string ifname { get; set; }
        public string ifalias { get; set; }
        public Nullable<int> line_speed { get; set; }
        public string vlan { get; set; }
        public string type { get; set; }
        public Nullable<int> tier { get; set; }
        public string tag_1 { get; set; }
        public string tag_2 { get; set; }
        public string tag_3 { get; set; }
        /// <summary>
        /// ignore_flag is a plain bool and always holds a value, while is_wan_port, tier and
        /// line_speed are nullable and may hold none.
        /// </summary>
        public bool ignore_flag { get; set; }
        public Nullable<bool> is_wan_port { get; set; }
        public string description { get; set; }
        public virtual IpDeviceTable parent { get; set; }


        /// <summary>
        /// Passes null rather than a list because a port has no children; the returned string
        /// becomes one entry in the owning device's list.
        /// </summary>
        public string calculateCheckSum()
        {
            return Utilities.calculateCheckSum(this, null);
        }
    }

    public class IpDeviceNeighborTable
    {
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        public string neighbor_sysname { get; set; }
        public string neighbor_mac_address { get; set; }
        public string neighbor_ip_address { get; set; }
        public string neighbor_port_name { get; set; }
        public string local_ifindex { get; set; }
        public string neighbor_polling_method { get; set; }
        public virtual IpDeviceTable parent { get; set; }
        public string calculateCheckSum()
        {
            return Utilities.calculateCheckSum(this, null);
        }
    }

    /// <summary>
    /// Console settings held as a single child of an IpDeviceTable through ipdeviceconsole; unlike
    /// the port and neighbor rows it has no mother_uuid, only uuid and the parent reference.
    /// </summary>
    public class IpDeviceConsoleTable
    {
        public Guid uuid { get; set; }
        public int CommOption { get; set; }
        public Nullable<int> Port { get; set; }
        public int LogonOption { get; set; }
        public Nullable<int> StepTimeout { get; set; }
        public int SSHTimeout { get; set; }
        public string PPK { get; set; }
        public string PlinkOtherParameters { get; set; }
        public string LogonPrompt { get; set; }
        public string PasswordPrompt { get; set; }
        public bool RequireElevate { get; set; }
        public string ElevateCommand { get; set; }
        public string TerminalCommand { get; set; }
        public string ElevatePassword { get; set; }
        public bool RequireDismissBanner { get; set; }
        public string ShowMacAddressTable { get; set; }
        public Nullable<int> ShowMacAddressMacColumn { get; set; }
        public Nullable<int> ShowMacAddressPortColumn { get; set; }
        public string ShowARPTable { get; set; }
        public Nullable<int> ShowARPMacColumn { get; set; }
        public Nullable<int> ShowARPIPColumn { get; set; }
        public string TerminalPrompt { get; set; }
        public virtual IpDeviceTable parent { get; set; }
        public string calculateCheckSum()
        {
            return Utilities.calculateCheckSum(this, null);
        }
    }

    /// <summary>
    /// Backup settings held as a single child of an IpDeviceTable through ipdevicebackup, with
    /// three parallel field groups suffixed _1, _2 and _3. In each group only the timeout is
    /// nullable, while IgnoreLines is a plain int and SkipBeforeValidator a plain bool.
    /// </summary>
    public class IpDeviceBackupTable
    {
        public Guid uuid { get; set; }
        public int CommOption { get; set; }

        public string SCPSourcePath { get; set; }
        public string SCPDestinationPath { get; set; }

        public bool SCPAppendDateTimeSufix { get; set; }
        public bool SCPTestChange { get; set; }

        public Nullable<int> KeepLastVersions { get; set; }

        public string BackupCommand_1 { get; set; }
        public Nullable<int> BackupCommandTimeout_1 { get; set; }
        public int IgnoreLines_1 { get; set; }
        public string Validator_1 { get; set; }
        public bool SkipBeforeValidator_1 { get; set; }
        public string IgnoreLinePattern_1 { get; set; }

        public string BackupCommand_2 { get; set; }
        public Nullable<int> BackupCommandTimeout_2 { get; set; }
        public int IgnoreLines_2 { get; set; }
        public string Validator_2 { get; set; }
        public bool SkipBeforeValidator_2 { get; set; }
        public string IgnoreLinePattern_2 { get; set; }

        public string BackupCommand_3 { get; set; }
        public Nullable<int> BackupCommandTimeout_3 { get; set; }
        public int IgnoreLines_3 { get; set; }
        public string Validator_3 { get; set; }
        public bool SkipBeforeValidator_3 { get; set; }
        public string IgnoreLinePattern_3 { get; set; }
        public virtual IpDeviceTable parent { get; set; }
        public string calculateCheckSum()
        {
            return Utilities.calculateCheckSum(this, null);
        }
    }
    #endregion

    #region Entity AS400 Server

    /// <summary>
    /// Entity with no child collections; it adds only a nullable port and a nullable UTC flag to
    /// what EntityTable holds.
    /// </summary>
    public class AS400ServerTable : EntityTable
    {
        public Nullable<int> Port { get; set; }
        public Nullable<bool> bUseUTC { get; set; }

        /// <summary>
        /// With no children, the list handed in is passed on unchanged together with this record,
        /// so any entries the caller already added stay in it.
        /// </summary>
        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum(this, childCheckSums);
        }
    }
    #endregion

    #region Entity XenServer
    public class XenServerTable : EntityTable
    {
        public Nullable<int> Port { get; set; }

        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum(this, childCheckSums);
        }
    }
    #endregion

    #region Entity Window Cluster

    public class WindowClusterTable : EntityTable
    {
        public int type { get; set; }
        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum(this, childCheckSums);
        }
    }
    #endregion

    #region Entity Network Printer
    /// <summary>
    /// Entity with no children; METHOD and PSPort are plain ints and bPSHttps a plain bool, so each
    /// has a value even when never set.
    /// </summary>
    public class PrinterQueueTable : EntityTable
    {
        public string COMPUTER { get; set; }
        public string SHARE_NAME { get; set; }
        public string LOCAL_NAME { get; set; }
        public int METHOD { get; set; }
        public bool bPSHttps { get; set; }
        public int PSPort { get; set; }
        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum(this, childCheckSums);
        }

    }
    #endregion

    #region Entity VMWare
    public class VMwareObjectTable : EntityTable
    {
        public int type { get; set; }
        public int SSHPort { get; set; }
        public int LogonOption { get; set; }
        public int SSHTimeout { get; set; }
        public string PPK { get; set; }
        public bool bUsePLink { get; set; }
        public string PlinkOtherParameters { get; set; }
        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum(this, childCheckSums);
        }
    }
    #endregion

    #region Entity Internet
    /// <summary>
    /// Entity owning one child collection of URL rows, which is the only input its helper adds to
    /// the caller's list.
    /// </summary>
    public class InternetObjectTable : EntityTable
    {
        #region simple columns
        public int type { get; set; }
        public Nullable<int> Port { get; set; }
        public string AuthMode { get; set; }
        public string SSLMode { get; set; }
        public string Service { get; set; }
        public string DestinationEmailAddress { get; set; }
        public string UrlProxyServer { get; set; }
        public Nullable<int> UrlProxyPort { get; set; }
        public string UrlProxyUser { get; set; }
        public string UrlProxyPassword { get; set; }
        public string UrlProxyAuthMode { get; set; }
        public string UrlProxySSL { get; set; }
        public bool UrlProxyAutoDetect { get; set; }
        public bool bAcceptAnyCert { get; set; }
        #endregion

        #region One to Many
        /// <summary>
        /// Each URL row carries a rank, but the helper walks this collection in enumeration order
        /// and does not sort by rank.
        /// </summary>
        public virtual ICollection<InternetObjectUrlsTable> internetobjecturlss { get; set; }
        #endregion

        /// <summary>
        /// Appends one checksum per URL row, so duplicate urls each add their own entry; a null
        /// collection adds nothing, and the list must not be null.
        /// </summary>
        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            if (internetobjecturlss != null)
            {
                foreach (var child in internetobjecturlss)
                {
                    childCheckSums.Add(child.calculateCheckSum());
                }
            }

            return Utilities.calculateCheckSum(this, childCheckSums);
        }
    }

    /// <summary>
    /// URL row owned by an InternetObjectTable; its checksum passes null for children and becomes
    /// one entry in the owner's list.
    /// </summary>
    public class InternetObjectUrlsTable
    {
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        public string url { get; set; }
        public int rank { get; set; }
        public virtual InternetObjectTable parent { get; set; }
        public string calculateCheckSum()
        {
            return Utilities.calculateCheckSum(this, null);
        }
    }
    #endregion

    #region Entity Generic

    public class GenericObjectTable : EntityTable
    {
        #region simple columns
        public Guid ObjectTypeUUID { get; set; }
        #endregion

        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum(this, childCheckSums);
        }
    }
    #endregion

    #region Entity Office365 Tenant
    public class Office365Table : EntityTable
    {
        public string GlobalAdmin { get; set; }
        public string Organization { get; set; }
        public string SPUrl { get; set; }
        public string SKU { get; set; }
        public Nullable<int> SKUEnabled { get; set; }

        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum(this, childCheckSums);
        }
    }

    #endregion

    #region Entity Azure SQL MI
    public class AzureSQLMITable : EntityTable
    {
        public int LogonOption { get; set; }
        public Nullable<int> Port { get; set; }
        public bool PublicEndPoint { get; set; }
        public string EndPointUri { get; set; }
        public string database { get; set; }
        public string subscription { get; set; }
        public string subscription_name { get; set; }

        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum(this, childCheckSums);
        }
    }
    #endregion

    #region Entity Link

    /// <summary>
    /// Entity describing two ends, each given by device, port, system name and a neighbor flag
    /// suffixed _1 or _2, plus devices_in_between and link_to_location strings; it owns no
    /// children.
    /// </summary>
    public class LinkTable : EntityTable
    {
        #region simple columns
        public string device_1 { get; set; }
        public string port_1 { get; set; }
        public string system_name_1 { get; set; }
        public string device_2 { get; set; }
        public string port_2 { get; set; }
        public string system_name_2 { get; set; }
        public string devices_in_between { get; set; }
        public string link_to_location { get; set; }
        public bool device_neighbor_1 { get; set; }
        public bool device_neighbor_2 { get; set; }
        #endregion

        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum(this, childCheckSums);
        }
    }
    #endregion

    #region Entity Event Aggregation
    /// <summary>
    /// Top of a three-level chain: EAPTable owns EAPObjectTable rows, each of which owns
    /// EAPObjectRuleTable rows, and checksums are built bottom-up through that chain.
    /// </summary>
    public class EAPTable : EntityTable
    {
        #region simple columns
        public int option { get; set; }
        public Nullable<double> threshold { get; set; }
        #endregion

        #region One to Many
        /// <summary>
        /// May be null; the helper then adds nothing, the same as for an empty collection.
        /// </summary>
        public virtual ICollection<EAPObjectTable> eapobjects { get; set; }
        #endregion

        /// <summary>
        /// Each object's checksum is already built from its rules' checksums, so this appends one
        /// entry per object, not per rule. Example: three objects with two rules each add three
        /// entries here, while the six rule checksums were gathered one level down.
        /// </summary>
        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            if (eapobjects != null)
            {
                foreach (var child in eapobjects)
                {
                    childCheckSums.Add(child.calculateCheckSum());
                }
            }

            return Utilities.calculateCheckSum(this, childCheckSums);
        }
    }

    /// <summary>
    /// Middle level of the chain; it does not extend EntityTable, so it has no helper to override
    /// and builds its own list in calculateCheckSum.
    /// </summary>
    public class EAPObjectTable
    {
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        public string device { get; set; }
        /// <summary>
        /// weight, threshold and one_up_all_up are nullable, while option is a plain int; option
        /// and threshold repeat names found on EAPTable.
        /// </summary>
        public Nullable<double> weight { get; set; }
        public int option { get; set; }
        public Nullable<double> threshold { get; set; }
        public Nullable<bool> one_up_all_up { get; set; }
        public virtual EAPTable parent { get; set; }

        public virtual ICollection<EAPObjectRuleTable> eapobjectrules { get; set; }

        /// <summary>
        /// Starts from a fresh empty list instead of one from a caller, adds one checksum per rule,
        /// and passes that list even when empty, whereas the other child tables pass null.
        /// </summary>
        public string calculateCheckSum()
        {
            List<string> childCheckSums = new List<string>();

            if (eapobjectrules != null)
            {
                foreach (var child in eapobjectrules)
                {
                    childCheckSums.Add(child.calculateCheckSum());
                }
            }

            return Utilities.calculateCheckSum(this, childCheckSums);
        }
    }

    /// <summary>
    /// Bottom of the chain: a leaf whose checksum passes null for children and becomes one entry in
    /// its owning object's list.
    /// </summary>
    public class EAPObjectRuleTable
    {
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        public string toolset { get; set; }
        public string rule { get; set; }
        public bool use_outstanding_event { get; set; }
        public Nullable<double> weight { get; set; }
        public virtual EAPObjectTable parent { get; set; }
        public string calculateCheckSum()
        {
            return Utilities.calculateCheckSum(this, null);
        }
    }
    #endregion
}
