/*
 * Data contracts for managing monitored devices. ManagedDevice holds one device's identity, state,
 * SNMP settings, console shell settings and its collected interfaces, neighbors, memos and ports.
 * ManageDeviceCustomProps and ManageDevicePortCustomProps carry field values meant for many
 * devices or ports at once, and they make more flags and numbers nullable, so null can be told
 * apart from false or zero. The remaining plain classes group selection inputs: device names,
 * per-device port lists, a tag filter, an IP filter and group names. The only logic is the static
 * IsDevicePortIgnored check, which works on values rather than on a port object.
 */
using System;
using System.Collections.Generic;
using DrareVel;
using BrireVia;

namespace ATMWebApiData
{
    #region ManagedDevice

    /// <summary>
    /// One managed device as a data contract, built on OmegaDbObject. Only members marked
    /// [DataMember] are serialized, and the two derived connection flags are kept out with
    /// [IgnoreDataMember].
    /// </summary>
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    public class ManagedDevice : OmegaDbObject
    {
        [System.Runtime.Serialization.DataMember]
        public bool incomplete { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string alias { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string fqdn { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string vendor { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string make { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string model { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string system_object_id { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string system_name { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string system_contact { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string system_location { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string location { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string contact { get; set; }
        [System.Runtime.Serialization.DataMember] 
        public string alert_email { get; set; }
        [System.Runtime.Serialization.DataMember]
        public int? tier { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string tag_1 { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string tag_2 { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string tag_3 { get; set; }
        /// <summary>
        /// critical_flag and ignore_flag are plain bools here, so after deserialization a missing
        /// value reads as false.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public bool critical_flag { get; set; }
        [System.Runtime.Serialization.DataMember]
        public bool ignore_flag { get; set; }
        /// <summary>
        /// status is a plain int, so a device with no stored status reads as 0.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public int status { get; set; }
        [System.Runtime.Serialization.DataMember]
        public DateTime? last_poll_time_utc { get; set; }
        [System.Runtime.Serialization.DataMember]
        public DateTime? last_alive_time_utc { get; set; }
        /// <summary>
        /// The maintenance window is half-open and only counts when both ends are set.
        /// IsDevicePortIgnored can be called with these two values and ignore_flag.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public DateTime? maintenance_start_utc { get; set; }
        [System.Runtime.Serialization.DataMember]
        public DateTime? maintenance_end_utc { get; set; }
        /// <summary>
        /// There is one flag per standard SNMP MIB table name, covering interfaces, bridge ports,
        /// VLANs, IP addresses, routes, forwarding databases and ARP. This class only stores the
        /// flags and never reads them.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public bool ifTable { get; set; }
        [System.Runtime.Serialization.DataMember]
        public bool ifXTable { get; set; }
        [System.Runtime.Serialization.DataMember]
        public bool dot1dBasePortTable { get; set; }
        [System.Runtime.Serialization.DataMember]
        public bool Dot1qPortVlanTable { get; set; }
        [System.Runtime.Serialization.DataMember]
        public bool ipAddrTable { get; set; }
        [System.Runtime.Serialization.DataMember]
        public bool ipRouteTable { get; set; }
        [System.Runtime.Serialization.DataMember]
        public bool Dot1qTpFdb { get; set; }
        [System.Runtime.Serialization.DataMember]
        public bool Dot1dTpFdb { get; set; }
        [System.Runtime.Serialization.DataMember]
        public bool ipNetToMediaTable { get; set; }

        //SNMP
        [System.Runtime.Serialization.DataMember]
        public int snmpver { get; set; }
        [System.Runtime.Serialization.DataMember]
        public int? snmp_port { get; set; }
        /// <summary>
        /// In the SNMP standard, community applies to v1 and v2c, and user with the authenticate
        /// and encrypt fields applies to v3. Nothing here checks that the set matching snmpver is
        /// filled.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string community { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string user { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string authenticate_password { get; set; }
        /// <summary>
        /// authenticate_protocol and encrypt_algorithm are stored as nullable ints, so null means
        /// none was set.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public int? authenticate_protocol { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string encrypt_password { get; set; }
        [System.Runtime.Serialization.DataMember]
        public int? encrypt_algorithm { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string context_names { get; set; }

        //Omega/IP
        [System.Runtime.Serialization.DataMember]
        public string console_logon { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string console_password { get; set; }
        [System.Runtime.Serialization.DataMember]
        public bool SSH { get; set; }
        /// <summary>
        /// CommOption is the only serialized choice of transport. bTelnet and bUsePLink are
        /// read-only views of it, and both are false for any other option value.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public DeviceCommOption CommOption { get; set; }
        /// <summary>
        /// It has no setter and is derived from CommOption, and [IgnoreDataMember] keeps it out of
        /// the serialized form.
        /// </summary>
        [System.Runtime.Serialization.IgnoreDataMember]
        public bool bTelnet { get { return this.CommOption == DeviceCommOption.TELNET; } }
        [System.Runtime.Serialization.IgnoreDataMember]
        public bool bUsePLink { get { return this.CommOption == DeviceCommOption.PLINK; } }
        /// <summary>
        /// Port and StepTimeout are nullable, so a missing value stays null and whoever uses it has
        /// to pick a default.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public int? Port { get; set; }
        [System.Runtime.Serialization.DataMember]
        public UnixLogonOption LogonOption { get; set; }
        [System.Runtime.Serialization.DataMember]
        public int? StepTimeout { get; set; }
        [System.Runtime.Serialization.DataMember]
        public int SSHTimeout { get; set; } //SSH protocl might need longer time to process, or we got connection problem
        [System.Runtime.Serialization.DataMember]
        public string PPK { get; set; }       //PPK file used for plink connection
        [System.Runtime.Serialization.DataMember]
        public string PlinkOtherParameters { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string LogonPrompt { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string PasswordPrompt { get; set; }
        [System.Runtime.Serialization.DataMember]
        public bool RequireElevate { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string ElevateCommand { get; set; }        /* for example, (sudo -s), if ditto, no need to set */
        [System.Runtime.Serialization.DataMember]
        public string TerminalCommand { get; set; }     /* sometimes we will need following example: su login, then export TERM=xterm-color */
        [System.Runtime.Serialization.DataMember]
        public string ElevatePassword { get; set; }       /* for example your-password, no need to set if ditto */
        [System.Runtime.Serialization.DataMember]
        public bool RequireDismissBanner { get; set; }   /* sometimes, banner could time out, especially Telnet. Send an ENTER to dismiss */

        /// <summary>
        /// ShowMacAddressTable and ShowARPTable each pair a text value with nullable column
        /// positions (MAC and port, MAC and IP). The positions stay null when not given, and no
        /// range check is made here.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string ShowMacAddressTable { get; set; }
        [System.Runtime.Serialization.DataMember]
        public int? ShowMacAddressMacColumn { get; set; }
        [System.Runtime.Serialization.DataMember]
        public int? ShowMacAddressPortColumn { get; set; }  /* some devices only report interface index */

        [System.Runtime.Serialization.DataMember]
        public string ShowARPTable { get; set; }
        [System.Runtime.Serialization.DataMember]
        public int? ShowARPMacColumn { get; set; }
        [System.Runtime.Serialization.DataMember]
        public int? ShowARPIPColumn { get; set; }
        
        /// <summary>
        /// The four collections have no initializer, so each is null unless it is set or present in
        /// the serialized data, and readers must check for null before iterating.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public List<DeviceInterface> interfaces { get; set; }
        [System.Runtime.Serialization.DataMember]
        public List<DeviceNeighbor> neighbors { get; set; }
        [System.Runtime.Serialization.DataMember]
        public List<DeviceMemo> memos { get; set; }
        /// <summary>
        /// has_ignored_ports is stored on its own and is not derived from ports, so whatever code
        /// fills ports has to set it as well.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public bool has_ignored_ports { get; set; }
        [System.Runtime.Serialization.DataMember]
        public List<DevicePort> ports { get; set; }

        /// <summary>
        /// Decides whether something is ignored at this moment from an ignore flag and an optional
        /// maintenance window. Because it takes plain values, the same check serves device fields
        /// and DevicePort fields. Example with start 10:00 and end 12:00 UTC: at 09:59 it returns
        /// false, at 10:00 true, at 11:59 true, and at 12:00 false, because the end is exclusive.
        /// If start is not before end, no moment falls inside and only the flag counts.
        /// </summary>
        public static bool IsDevicePortIgnored(bool ignore_flag, DateTime? maintenance_start_utc, DateTime? maintenance_end_utc)
        {
            // The flag wins outright, and the window is not looked at when it is set.
            if (ignore_flag) return true;
            // A window with either end missing is treated as no window, so a start with no end
            // never marks anything ignored.
            if (maintenance_start_utc != null && maintenance_end_utc != null)
            {
                // The clock is read once, so both bounds are compared against the same instant.
                // The stored times must be UTC because DateTime comparison ignores Kind.
                DateTime dtNow = DateTime.UtcNow;
                if (dtNow >= maintenance_start_utc.Value && dtNow < maintenance_end_utc.Value) return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Field values for many devices at once, mirroring ManagedDevice's editable fields and adding
    /// a type field that ManagedDevice lacks. critical_flag, ignore_flag and snmpver are nullable
    /// here, unlike on ManagedDevice, so null can be told apart from false or zero. It has no
    /// lists, no status and no derived connection flags.
    /// </summary>
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    public class ManageDeviceCustomProps  //for a bulk of devices
    {
        [System.Runtime.Serialization.DataMember]
        public string alias { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string type { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string vendor { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string make { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string model { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string location { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string contact { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string alert_email { get; set; }
        [System.Runtime.Serialization.DataMember]
        public int? tier { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string tag_1 { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string tag_2 { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string tag_3 { get; set; }
        [System.Runtime.Serialization.DataMember]
        public bool? critical_flag { get; set; }
        [System.Runtime.Serialization.DataMember]
        public bool? ignore_flag { get; set; }
        /// <summary>
        /// These are named without the _utc suffix used on ManagedDevice, and nothing in this class
        /// converts or checks them.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public DateTime? maintenance_start { get; set; }
        [System.Runtime.Serialization.DataMember]
        public DateTime? maintenance_end { get; set; }

        //SNMP
        [System.Runtime.Serialization.DataMember]
        public int? snmpver { get; set; }
        [System.Runtime.Serialization.DataMember]
        public int? snmp_port { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string community { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string user { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string authenticate_password { get; set; }
        [System.Runtime.Serialization.DataMember]
        public int? authenticate_protocol { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string encrypt_password { get; set; }
        [System.Runtime.Serialization.DataMember]
        public int? encrypt_algorithm { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string context_names { get; set; }

        //Omega/IP
        [System.Runtime.Serialization.DataMember]
        public string console_logon { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string console_password { get; set; }
        /// <summary>
        /// CommOption is written with its namespace here, and this class has no bTelnet or
        /// bUsePLink views.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public DrareVel.DeviceCommOption CommOption { get; set; }
        [System.Runtime.Serialization.DataMember]
        public int? Port { get; set; }
        [System.Runtime.Serialization.DataMember]
        public UnixLogonOption LogonOption { get; set; }
        [System.Runtime.Serialization.DataMember]
        public int? StepTimeout { get; set; }
        /// <summary>
        /// Unlike most numbers in this class, SSHTimeout is non-nullable, as are the RequireElevate
        /// and RequireDismissBanner flags. They always carry a value, which is 0 or false when
        /// unset.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public int SSHTimeout { get; set; } //SSH protocl might need longer time to process, or we got connection problem
        [System.Runtime.Serialization.DataMember]
        public string PPK { get; set; }       //PPK file used for plink connection
        [System.Runtime.Serialization.DataMember]
        public string PlinkOtherParameters { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string LogonPrompt { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string PasswordPrompt { get; set; }
        [System.Runtime.Serialization.DataMember]
        public bool RequireElevate { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string ElevateCommand { get; set; }        /* for example, (sudo -s), if ditto, no need to set */
        [System.Runtime.Serialization.DataMember]
        public string TerminalCommand { get; set; }     /* sometimes we will need following example: su login, then export TERM=xterm-color */
        [System.Runtime.Serialization.DataMember]
        public string ElevatePassword { get; set; }       /* for example your-password, no need to set if ditto */
        [System.Runtime.Serialization.DataMember]
        public bool RequireDismissBanner { get; set; }   /* sometimes, banner could time out, especially Telnet. Send an ENTER to dismiss */

        //Omega/IP
        [System.Runtime.Serialization.DataMember]
        public string ShowMacAddressTable { get; set; }
        [System.Runtime.Serialization.DataMember]
        public int? ShowMacAddressMacColumn { get; set; }
        [System.Runtime.Serialization.DataMember]
        public int? ShowMacAddressPortColumn { get; set; }  /* some devices only report interface index */
        [System.Runtime.Serialization.DataMember]
        public string ShowARPTable { get; set; }
        [System.Runtime.Serialization.DataMember]
        public int? ShowARPMacColumn { get; set; }
        [System.Runtime.Serialization.DataMember]
        public int? ShowARPIPColumn { get; set; }
    }

    /// <summary>
    /// Field values for many ports at once, covering part of DevicePort's settings: tier, three
    /// tags, the ignore flag and the maintenance window. All of them are nullable, so each can be
    /// left unset.
    /// </summary>
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    public class ManageDevicePortCustomProps //for a bulk of ports
    {
        [System.Runtime.Serialization.DataMember]
        public int? tier { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string tag_1 { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string tag_2 { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string tag_3 { get; set; }
        [System.Runtime.Serialization.DataMember]
        public bool? ignore_flag { get; set; }
        /// <summary>
        /// Like the device version, these window ends have no _utc suffix. IsDevicePortIgnored
        /// compares its inputs with DateTime.UtcNow.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public DateTime? maintenance_start { get; set; }
        [System.Runtime.Serialization.DataMember]
        public DateTime? maintenance_end { get; set; }
    }

    /// <summary>
    /// Plain selection input without data contract attributes: explicit device names, per-device
    /// port lists, a tag filter, an IP filter and group names, plus three switches. Each array has
    /// no initializer and may be null.
    /// </summary>
    public class ManagedDevicesAndPorts
    {
        public string[] devices { get; set; }
        public PortsList[] ports { get; set; }
        public CustomTag tags { get; set; }
        public IPString ipRange{ get; set; }
        public string[] mgroups { get; set; }
        public bool bManagedSwitch { get; set; }
        public bool bLicensed { get; set; }
        public bool bShowIgnored { get; set; }
    }

    /// <summary>
    /// Names one device and the ports chosen on it.
    /// </summary>
    public class PortsList
    {
        public string device { get; set; }
        public string[] ports { get; set; }
    }

    /// <summary>
    /// A tag selection with a from value and a to value, all stored as text.
    /// </summary>
    public class CustomTag
    {
        public string tagSelection { get; set; }
        public string fromTag { get; set; }
        public string toTag { get; set; }
    }

    /// <summary>
    /// An IP filter held as text, with the include and useReg switches beside it. This class does
    /// not parse or check the text.
    /// </summary>
    public class IPString
    {
        public string ipString { get; set; }
        public bool include { get; set; }
        public bool useReg { get; set; }
    }
#endregion
}
