/*
 * Defines serializable settings classes, one per kind of managed entity: maintenance window,
 * Windows, Unix, IP devices with their ports, neighbours, console and backup, AS400, XenServer,
 * cluster, printer, VM objects, Azure, SNMP and SQL instances. Almost all of the code is plain
 * auto-properties marked for data-contract serialization. The port class and the console class add
 * a little logic of their own. OmegaCMDBXEntityPropIp is the one aggregate: it holds lists of
 * ports and neighbours plus one console and one backup object. No state is shared between classes
 * and no call order is required.
 */
#pragma warning disable 0169, 0414
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

using DrareVel;
using ValroVan;

namespace NorviRa
{
    #region Maintenance

    /// <summary>
    /// The three maintenance values are kept as raw strings, so this class does not check any
    /// format; whoever reads them must parse and validate them.
    /// </summary>
    [Serializable]
    [DataContract]
    public class OmegaCMDBXEntityMaint
    {
        // Maintenance
        [DataMember]
        public string MaintenanceStart { get; set; }
        [DataMember]
        public string MaintenanceEnd { get; set; }
        [DataMember]
        public string MaintenanceCalendar { get; set; }
    }

    #endregion

    #region Properties
    #region Windows Property (Virtual)

    /// <summary>
    /// Without an explicit Name on DataMember, each property's name is its serialized member name.
    /// Renaming a property therefore stops values stored under the old name from being read back
    /// into it.
    /// </summary>
    [Serializable]
    [DataContract]
    public class OmegaCMDBXEntityPropWindows
    {
        //
        // Generic Windows parameters
        //

        [DataMember]
        public string Domain { get; set; }

        [DataMember]
        public string netbios { get; set; }

        /// <summary>
        /// Nullable booleans in these classes keep three states: null means the value was never
        /// supplied, which is distinct from an explicit false.
        /// </summary>
        [DataMember]
        public bool? bWS { get; set; }

        [DataMember]
        public string Cluster { get; set; }

        [DataMember]
        public string os { get; set; }

        [DataMember]
        public string sp { get; set; }

        [DataMember]
        public string version { get; set; }

        [DataMember]
        public bool? b64Bit { get; set; }

        [DataMember]
        public string ou { get; set; }

        [DataMember]
        public bool? bDomainController { get; set; }

        [DataMember]
        public string Logon { get; set; }

        [DataMember]
        public string Password { get; set; }

        [DataMember]
        public string Auth { get; set; }

        /// <summary>
        /// Impersonation is a plain int, so data that lacks it deserializes to 0 rather than to
        /// null.
        /// </summary>
        [DataMember]
        public int Impersonation { get; set; }

        [DataMember]
        public bool bPSHttps { get; set; }

        [DataMember]
        public int PSPort { get; set; }

        [DataMember]
        public string RDPAuth { get; set; }

        [DataMember]
        public string RDPUser { get; set; }

        [DataMember]
        public string RDPPassword { get; set; }

        [DataMember]
        public bool RDPAdminConsole { get; set; }

        /// <summary>
        /// RDPPort is nullable while PSPort is not. A missing RDP port stays null, but a missing PS
        /// port becomes 0, so callers must treat 0 as unset for PSPort.
        /// </summary>
        [DataMember]
        public int? RDPPort { get; set; }

        [DataMember]
        public bool RDPUseMSTSC { get; set; }

        [DataMember]
        public string DrivesNotMonitored { get; set; }

        [DataMember]
        public int EventLogAPI { get; set; }

        /// <summary>
        /// These arrays stay null when the data omits them, so code that iterates them needs a null
        /// check before enumerating.
        /// </summary>
        [DataMember]
        public string[] FileAuditPaths { get; set; }

        [DataMember]
        public string[] ShareAuditPaths { get; set; }

        [DataMember]
        public Boolean CorrelateShareAuditEvent { get; set; }

        [DataMember]
        public bool? DedicatedProcess { get; set; }

        [DataMember]
        public int? KB5003635 { get; set; }

        [DataMember]
        public bool? UseWMI { get; set; }
    }

    #endregion
    #region Unix Property (Virtual)

    /// <summary>
    /// Several members here share names and types with the Windows class (Domain, os, version,
    /// b64Bit, Logon, Password, Auth, Impersonation), but the two classes are unrelated types with
    /// no common base.
    /// </summary>
    [Serializable]
    [DataContract]
    public class OmegaCMDBXEntityPropUnix
    {
        [DataMember]
        public string alternative_ipaddress { get; set; }

        [DataMember]
        public string Domain { get; set; }

        //
        // Unix-specific extra parameters
        //

        [DataMember]
        public string os { get; set; }

        [DataMember]
        public string version { get; set; }

        [DataMember]
        public bool? b64Bit { get; set; }

        [DataMember]
        public string Logon { get; set; }

        [DataMember]
        public string Password { get; set; }

        [DataMember]
        public string Auth { get; set; }

        [DataMember]
        public int Impersonation { get; set; }

        /// <summary>
        /// CommOption and LogonOption are enum-typed. When they are absent from the data, they take
        /// the enum's default (zero) value rather than null.
        /// </summary>
        [DataMember]
        public UnixCommOption CommOption { get; set; }

        [DataMember]
        public int? Port { get; set; }

        [DataMember]
        public string UnixRuleEngine { get; set; }

        [DataMember]
        public string RelayHosts { get; set; }

        [DataMember]
        public bool bUseRelaySequential { get; set; }

        [DataMember]
        public UnixLogonOption LogonOption { get; set; }

        [DataMember]
        public bool bUsePLink { get; set; }

        /// <summary>
        /// SSHTimeout is non-nullable, so absent data yields 0. The unit is not fixed by this
        /// class.
        /// </summary>
        [DataMember]
        public int SSHTimeout { get; set; }

        [DataMember]
        public string PPK { get; set; }

        [DataMember]
        public string PlinkOtherParameters { get; set; }

        [DataMember]
        public string LogonPrompt { get; set; }

        [DataMember]
        public string PasswordPrompt { get; set; }

        [DataMember]
        public string ShellPrompt { get; set; }

        [DataMember]
        public string TerminalType { get; set; }

        [DataMember]
        public string ExtraAfterPassword { get; set; }

        [DataMember]
        public string InititalScript { get; set; }

        [DataMember]
        public string DirCommand { get; set; }

        [DataMember]
        public int? DirColumn { get; set; }

        [DataMember]
        public string ElevatePassword { get; set; }

        [DataMember]
        public bool RequireDismissBanner { get; set; }

    }

    #endregion
    #region IPDevice Property (Virtual)

    /// <summary>
    /// Describes one interface of an IP device. Every identifying field (port, ifindex, ifname) is
    /// a string, and each of the two methods below chooses among them in a fixed order.
    /// </summary>
    [Serializable]
    [DataContract]
    public class OmegaCMDBXEntityPropIpDevicePort
    {
        [DataMember]
        public string port { get; set; }
        [DataMember]
        public string mac_address { get; set; }
        [DataMember]
        public string ifindex { get; set; }
        [DataMember]
        public string ifdesc { get; set; }
        [DataMember]
        public string ifname { get; set; }
        [DataMember]
        public string ifalias { get; set; }
        /// <summary>
        /// line_speed is a nullable int while status is a plain int, so an unknown speed is null
        /// but an unknown status reads as 0.
        /// </summary>
        [DataMember]
        public int? line_speed { get; set; }
        [DataMember]
        public int status { get; set; }
        [DataMember]
        public string vlan { get; set; }
        [DataMember]
        public string type { get; set; }
        [DataMember]
        public int? tier { get; set; }

        [DataMember]
        public string tag_1 { get; set; }
        [DataMember]
        public string tag_2 { get; set; }
        [DataMember]
        public string tag_3 { get; set; }

        /// <summary>
        /// ignore_flag is a plain Boolean, whereas is_wan_port is nullable and can also be unknown.
        /// </summary>
        [DataMember]
        public Boolean ignore_flag { get; set; }

        [DataMember]
        public Boolean? is_wan_port { get; set; }

        [DataMember]
        public string description { get; set; }

        //
        // Return the native port name (ifname) since other names is for user readbility, i.e. from Cisco "Gi 1/0" -> "000001"
        //

        public string GetNativePortName()
        {
            // Use the ifname field always since it can always be derived and is the native port name and its used internally for key
            if (!String.IsNullOrEmpty(ifname))
                return ifname;

            // Try Cisco then RAD as last resort
            int i;
            // Reached only when ifname is null or empty; port is tried before ifindex, so a
            // non-empty port always wins even if ifindex is set.
            if (!String.IsNullOrEmpty(port))
            {
                // int.TryParse accepts surrounding whitespace, so " 12" parses. Numeric values are
                // zero-padded to six digits: "12" becomes "000012". This makes string order match
                // numeric order up to 999999, since "000002" sorts before "000010".
                if (int.TryParse(port, out i))
                    return i.ToString("D6");
                // A non-numeric port such as "1/0" fails the parse and is returned exactly as
                // given, without padding.
                return port;
            }

            // Try IF-MIB then
            if (int.TryParse(ifindex, out i))
                return i.ToString("D6");
            // ifindex "7" gives "000007" on the line above. A non-numeric ifindex is returned
            // unchanged, and a null ifindex fails TryParse, so the method returns null.
            return ifindex;
        }

        //
        // Derive some compelling port name for user
        //

        public string GetPortName()
        {
            // Use the ifname field always since it can always be derived and is the native port name and its used internally for key
            string portName;
            // Uses the same precedence as GetNativePortName (ifname, then port, then ifindex) but
            // never pads numbers. Port "12" therefore yields "000012" as the native name but
            // "PORT#12" here, so the two results cannot be compared with each other.
            if (!String.IsNullOrEmpty(ifname))
                portName = ifname;

            else if (!String.IsNullOrEmpty(port))
                portName = string.Format("PORT#{0}", port);

            else
                portName = string.Format("IFINDEX#{0}", ifindex);
            // When ifname and port are both empty, string.Format renders a null ifindex as empty
            // text, giving "IFINDEX#". The method therefore never returns null, unlike
            // GetNativePortName.
            return portName;
        }
    }

    /// <summary>
    /// local_ifindex is a string, like ifindex on the port class. Any matching between the two is a
    /// string comparison, and values padded by GetNativePortName would not equal it.
    /// </summary>
    [Serializable]
    [DataContract]
    public class OmegaCMDBXEntityPropIpDeviceNeighbor
    {
        [DataMember]
        public string neighbor_sysname { get; set; }
        [DataMember]
        public string neighbor_mac_address { get; set; }
        [DataMember]
        public string neighbor_ip_address { get; set; }
        [DataMember]
        public string neighbor_port_name { get; set; }
        [DataMember]
        public string local_ifindex { get; set; }
        [DataMember]
        public string neighbor_polling_method { get; set; }
    }

    // Device console property

    [Serializable]
    [DataContract]
    public class OmegaCMDBXEntityPropIpDeviceConsole
    {

        [DataMember]
        public string Logon { get; set; }

        [DataMember]
        public string Password { get; set; }

        [DataMember]
        public DeviceCommOption CommOption { get; set; }

        /// <summary>
        /// Computed from CommOption on each read and excluded from serialization by
        /// IgnoreDataMember. It has no setter, so changing CommOption is the only way to change it.
        /// </summary>
        [IgnoreDataMember]
        public Boolean bTelnet
        {
            get
            {
                return CommOption == DeviceCommOption.TELNET;
            }
        }

        /// <summary>
        /// Reads the same CommOption as bTelnet, so both flags always reflect the one stored enum
        /// value.
        /// </summary>
        [IgnoreDataMember]
        public Boolean bUsePLink
        {
            get
            {
                return CommOption == DeviceCommOption.PLINK;
            }
        }

        [DataMember]
        public int? Port { get; set; }

        [DataMember]
        public UnixLogonOption LogonOption { get; set; }

        /// <summary>
        /// StepTimeout is nullable while SSHTimeout is not. A missing step timeout can be told
        /// apart from zero, but a missing SSH timeout cannot.
        /// </summary>
        [DataMember]
        public int? StepTimeout { get; set; }

        [DataMember]
        public int SSHTimeout { get; set; }

        [DataMember]
        public string PPK { get; set; }

        [DataMember]
        public string PlinkOtherParameters { get; set; }

        [DataMember]
        public string LogonPrompt { get; set; }

        [DataMember]
        public string PasswordPrompt { get; set; }

        [DataMember]
        public Boolean RequireElevate { get; set; }

        [DataMember]
        public string ElevateCommand { get; set; }

        [DataMember]
        public string TerminalCommand { get; set; }

        [DataMember]
        public string TerminalPrompt { get; set; }

        [DataMember]
        public string ElevatePassword { get; set; }

        [DataMember]
        public bool RequireDismissBanner { get; set; }

        /// <summary>
        /// The command strings and their column indexes are independent properties. Nothing here
        /// checks that a command is set before its column values are used, or that the indexes fall
        /// in any range.
        /// </summary>
        [DataMember]
        public string ShowMacAddressTable { get; set; }

        [DataMember]
        public int? ShowMacAddressMacColumn { get; set; }

        [DataMember]
        public int? ShowMacAddressPortColumn { get; set; }

        [DataMember]
        public string ShowARPTable { get; set; }

        [DataMember]
        public int? ShowARPMacColumn { get; set; }

        [DataMember]
        public int? ShowARPIPColumn { get; set; }
    }

    /// <summary>
    /// Holds a transfer mode with its path settings, plus three parallel command groups numbered 1
    /// to 3. Each group has the same six settings, so adding a fourth group means adding six more
    /// properties by hand.
    /// </summary>
    [Serializable]
    [DataContract]
    public class OmegaCMDBXEntityPropIpDeviceBackup
    {

        [DataMember]
        public IpDeviceBackup CommOption { get; set; }

        [DataMember]
        public string SCPSourcePath { get; set; }

        [DataMember]
        public string SCPDestinationPath { get; set; }

        [DataMember]
        public bool SCPAppendDateTimeSufix { get; set; }

        [DataMember]
        public bool SCPTestChange { get; set; }

        /// <summary>
        /// KeepLastVersions is nullable, so unset and 0 are different values.
        /// </summary>
        [DataMember]
        public int? KeepLastVersions { get; set; }



        // Backup 1

        [DataMember]
        public string BackupCommand_1 { get; set; }

        /// <summary>
        /// Each group's timeout is nullable but its IgnoreLines count is a plain int, which
        /// defaults to 0 when absent.
        /// </summary>
        [DataMember]
        public int? BackupCommandTimeout_1 { get; set; }

        [DataMember]
        public int IgnoreLines_1 { get; set; }

        [DataMember]
        public string Validator_1 { get; set; }

        [DataMember]
        public bool SkipBeforeValidator_1 { get; set; }

        [DataMember]
        public string IgnoreLinePattern_1 { get; set; }



        // Backup 2

        [DataMember]
        public string BackupCommand_2 { get; set; }

        [DataMember]
        public int? BackupCommandTimeout_2 { get; set; }

        [DataMember]
        public int IgnoreLines_2 { get; set; }

        [DataMember]
        public string Validator_2 { get; set; }

        [DataMember]
        public bool SkipBeforeValidator_2 { get; set; }

        [DataMember]
        public string IgnoreLinePattern_2 { get; set; }



        // Backup 3

        [DataMember]
        public string BackupCommand_3 { get; set; }

        [DataMember]
        public int? BackupCommandTimeout_3 { get; set; }

        [DataMember]
        public int IgnoreLines_3 { get; set; }

        [DataMember]
        public string Validator_3 { get; set; }

        [DataMember]
        public bool SkipBeforeValidator_3 { get; set; }

        [DataMember]
        public string IgnoreLinePattern_3 { get; set; }

    }

    /// <summary>
    /// Aggregates device-level values with the port and neighbour lists and one console and one
    /// backup object. Any of these members can be null after deserialization, so callers must check
    /// before use.
    /// </summary>
    [Serializable]
    [DataContract]
    public class OmegaCMDBXEntityPropIp
    {
        [DataMember]
        public string alternative_ipaddress { get; set; }

        [DataMember]
        public string mac_address { get; set; }

        [DataMember]
        public string vendor { get; set; }

        [DataMember]
        public string make { get; set; }

        [DataMember]
        public string model { get; set; }

        [DataMember]
        public bool bIgnoreDisabledPorts { get; set; }

        [DataMember]
        public bool? bUseMeraki { get; set; }

        [DataMember]
        public bool? AP { get; set; }

        [DataMember]
        public string WifiScript { get; set; }

        [DataMember]
        public string guestSSIDs { get; set; }

        /// <summary>
        /// WifiScriptExpanded is a separate stored string. This class does nothing to keep it in
        /// step with WifiScript.
        /// </summary>
        [DataMember]
        public string WifiScriptExpanded { get; set; }

        // Ports
        [DataMember]
        public List<OmegaCMDBXEntityPropIpDevicePort> ports { get; set; }

        // Neighbros
        [DataMember]
        public List<OmegaCMDBXEntityPropIpDeviceNeighbor> neighbors { get; set; }


        /// <summary>
        /// console and backup are single nested objects serialized inside this one, so they travel
        /// with the device record rather than being referenced by id.
        /// </summary>
        [DataMember]
        public OmegaCMDBXEntityPropIpDeviceConsole console { get; set; }

        [DataMember]
        public OmegaCMDBXEntityPropIpDeviceBackup backup { get; set; }

    }

    /// <summary>
    /// The AS400 settings carry the same credential set as the other platforms (Logon, Password,
    /// Auth, Impersonation) plus a nullable Port.
    /// </summary>
    [Serializable]
    [DataContract]
    public class OmegaCMDBXEntityPropAS400
    {
        [DataMember]
        public string internal_name { get; set; }

        [DataMember]
        public string alternative_ipaddress { get; set; }

        [DataMember]
        public string Logon { get; set; }

        [DataMember]
        public string Password { get; set; }

        [DataMember]
        public int? Port { get; set; }

        [DataMember]
        public string Auth { get; set; }

        [DataMember]
        public int Impersonation { get; set; }

        /// <summary>
        /// Nullable, so an unset value is distinct from an explicit false. How null is interpreted
        /// is left to the code that reads it.
        /// </summary>
        [DataMember]
        public bool? bUseUTC { get; set; } // If the I Series my date/time is UTC

    }

    /// <summary>
    /// The XenServer settings have the same credential fields as the AS400 class but no time-zone
    /// flag.
    /// </summary>
    [Serializable]
    [DataContract]
    public class OmegaCMDBXEntityPropXenServer
    {
        [DataMember]
        public string internal_name { get; set; }

        [DataMember]
        public int? Port { get; set; }

        [DataMember]
        public string Logon { get; set; }

        [DataMember]
        public string Password { get; set; }

        [DataMember]
        public string Auth { get; set; }

        [DataMember]
        public int Impersonation { get; set; }

        [DataMember]
        public string alternative_ipaddress { get; set; }

    }

    [Serializable]
    [DataContract]
    public class OmegaCMDBXEntityPropCluster
    {
        /// <summary>
        /// type uses an enum from an imported namespace, so absent data leaves its zero value.
        /// </summary>
        [DataMember]
        public WindowsClusterObjectType type { get; set; }

        [DataMember]
        public string cluster { get; set; }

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

    [Serializable]
    [DataContract]
    public class OmegaCMDBXEntityPropPrinter
    {

        [DataMember]
        public string internal_name { get; set; }

        [DataMember]
        public string computer { get; set; }

        [DataMember]
        public string share_name { get; set; }

        /// <summary>
        /// method is a raw int with no enum or range check here, so any integer value is accepted.
        /// </summary>
        [DataMember]
        public int method { get; set; }

        [DataMember]
        public string local_name { get; set; }

        [DataMember]
        public string Logon { get; set; }

        [DataMember]
        public string Password { get; set; }

        [DataMember]
        public string Auth { get; set; }

        [DataMember]
        public int Impersonation { get; set; }

        /// <summary>
        /// As in the Windows class, bPSHttps and PSPort are non-nullable, so missing values read as
        /// false and 0.
        /// </summary>
        [DataMember]
        public bool bPSHttps { get; set; }

        [DataMember]
        public int PSPort { get; set; }

    }

    [Serializable]
    [DataContract]
    public class OmegaCMDBXEntityPropVMObject
    {
        /// <summary>
        /// The VM object class keeps SSH connection settings separately from the Unix class,
        /// including its own LogonOption enum type.
        /// </summary>
        [DataMember]
        public VMwareObjectType type { get; set; }

        [DataMember]
        public string internal_name { get; set; }

        [DataMember]
        public string domain { get; set; }

        [DataMember]
        public string alternative_ipaddress { get; set; }

        [DataMember]
        public string os { get; set; }

        [DataMember]
        public string version { get; set; }

        /// <summary>
        /// SSHPort is a plain int here, whereas Unix Port is nullable. A missing SSH port for a VM
        /// object therefore reads as 0.
        /// </summary>
        [DataMember]
        public int SSHPort { get; set; }

        [DataMember]
        public ESXLogonOption LogonOption { get; set; }

        [DataMember]
        public int SSHTimeout { get; set; }

        [DataMember]
        public string PPK { get; set; }

        [DataMember]
        public bool bUsePLink { get; set; }

        [DataMember]
        public string PlinkOtherParameters { get; set; }

    }

    [Serializable]
    [DataContract]
    public class OmegaCMDBXEntityPropVMware
    {
        [DataMember]
        public string internal_name { get; set; }

        /// <summary>
        /// VMObjectId is a string, so identifiers are stored and compared as text.
        /// </summary>
        [DataMember]
        public string VMObjectId { get; set; }

        [DataMember]
        public bool bVCenter { get; set; }

        [DataMember]
        public string Hosting { get; set; }

    }

    #endregion
    #region OCMDBX Properties

    [Serializable]
    [DataContract]
    public class OmegaCMDBXEntityPropXenHost
    {
        [DataMember]
        public string internal_name { get; set; }

        /// <summary>
        /// Hosting appears as a plain string in the Xen host, Hyper-V host, VMware, Azure and SNMP
        /// classes. Each class stores its own copy, and none of them parses it.
        /// </summary>
        [DataMember]
        public string Hosting { get; set; }

    }

    [Serializable]
    [DataContract]
    public class OmegaCMDBXEntityPropHyperVHost
    {
        [DataMember]
        public string Hosting { get; set; }

    }

    [Serializable]
    [DataContract]
    public class OmegaCMDBXEntityPropAzure
    {
        [DataMember]
        public string internal_name { get; set; }

        /// <summary>
        /// vpc is non-nullable, so records without it deserialize as false.
        /// </summary>
        [DataMember]
        public bool vpc { get; set; }

        [DataMember]
        public string resource_group { get; set; }

        [DataMember]
        public string az_location { get; set; }

        [DataMember]
        public string subscription { get; set; }

        [DataMember]
        public string subscription_name { get; set; }

        [DataMember]
        public string Hosting { get; set; }

    }

    #endregion
    #region SNMP Property
    //
    // SNMP Support
    //

    [Serializable]
    [DataContract]
    public class OmegaCMDBXEntityPropSnmp
    {
        /// <summary>
        /// SysObjectId is kept as text, so no numeric form of the identifier is enforced here.
        /// </summary>
        [DataMember]
        public string SysObjectId { get; set; }

        [DataMember]
        public string Hosting { get; set; }

        [DataMember]
        public string DefaultContextName { get; set; }

    }
    #endregion
    #region SQL Instance
    [Serializable]
    [DataContract]
    public class OmegaCMDBXEntityPropSQLInstance
    {
        [DataMember]
        public string instance { get; set; }

        /// <summary>
        /// port is nullable, so a missing port is null rather than 0.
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
        /// TrustServerCertificate and Encrypt are plain booleans that read as false when absent.
        /// Code that builds a connection from them cannot tell an omitted value from an explicit
        /// false.
        /// </summary>
        [DataMember]
        public bool TrustServerCertificate { get; set; }
        [DataMember]
        public bool Encrypt { get; set; }
    }
    #endregion
    #endregion
}
