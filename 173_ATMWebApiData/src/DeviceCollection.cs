/*
 * Data contracts for what is recorded about a single device: its interfaces, its neighbors,
 * free-form memos and its ports, each port carrying its own list of devices seen on it. Every
 * class is marked both [Serializable] and [DataContract], and every property carries [DataMember]
 * with no explicit name. So each property is written by the data contract serializer under its own
 * name, and renaming a property changes the serialized form.
 */
using System;
using System.Collections.Generic;

namespace ATMWebApiData
{
    #region DeviceInterface
    /// <summary>
    /// One address binding of a device: MAC, IP and netmask, all kept as text with no format check.
    /// </summary>
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    public class DeviceInterface
    {
        [System.Runtime.Serialization.DataMember]
        public string mac_address { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string ip_address { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string netmask { get; set; }
    }
    #endregion

    #region DeviceNeighbor
    /// <summary>
    /// A neighboring device identified by system name, MAC and IP, plus a port name.
    /// </summary>
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    public class DeviceNeighbor
    {
        [System.Runtime.Serialization.DataMember]
        public string sysname { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string mac_address { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string ip_address { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string port_name { get; set; }
    }
    #endregion

    #region DeviceMemo
    /// <summary>
    /// A note attached to a device: an image value and a comment, both stored as plain strings.
    /// </summary>
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    public class DeviceMemo
    {
        [System.Runtime.Serialization.DataMember]
        public string image { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string comment { get; set; }
    }
    #endregion

    #region DevicePort
    /// <summary>
    /// Per-port state: identity (index, description, name, alias), settings and tags, status,
    /// traffic figures, timestamps, and an ignore flag with a maintenance window.
    /// </summary>
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    public class DevicePort
    {
        [System.Runtime.Serialization.DataMember]
        public string port { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string mac_address { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string ifindex { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string ifdesc { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string ifname { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string ifalias { get; set; }
        /// <summary>
        /// Nullable, so an unknown speed stays null instead of reading as zero.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public int? line_speed { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string vlan { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string type { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string description { get; set; }
        [System.Runtime.Serialization.DataMember]
        public int? tier { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string tag_1 { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string tag_2 { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string tag_3 { get; set; }
        /// <summary>
        /// ignore_flag, maintenance_start_utc and maintenance_end_utc are the three inputs that
        /// ManagedDevice.IsDevicePortIgnored takes to decide whether the port is ignored at this
        /// moment.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public bool ignore_flag { get; set; }
        /// <summary>
        /// status is a plain int, so an unset status reads as 0 and cannot be told apart from a
        /// stored 0.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public int status { get; set; }
        [System.Runtime.Serialization.DataMember]
        public int? stp_state { get; set; }
        [System.Runtime.Serialization.DataMember]
        public bool? disabled { get; set; }
        [System.Runtime.Serialization.DataMember]
        public double? in_mbps { get; set; }
        [System.Runtime.Serialization.DataMember]
        public double? out_mbps { get; set; }
        [System.Runtime.Serialization.DataMember]
        public double? in_mbytes { get; set; }
        [System.Runtime.Serialization.DataMember]
        public double? out_mbytes { get; set; }
        [System.Runtime.Serialization.DataMember]
        public DateTime? last_poll_time_utc { get; set; }
        [System.Runtime.Serialization.DataMember]
        public DateTime? last_alive_time_utc { get; set; }
        /// <summary>
        /// IsDevicePortIgnored compares this window against DateTime.UtcNow, and DateTime
        /// comparison ignores Kind, so these must hold UTC values for the check to be right.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public DateTime? maintenance_start_utc { get; set; }
        [System.Runtime.Serialization.DataMember]
        public DateTime? maintenance_end_utc { get; set; }
        /// <summary>
        /// There is no initializer, so this is null unless it is set or present in the data. The
        /// triple-s spelling is the serialized member name.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public List<AssociatedDevice> asssociated_devices { get; set; }
    }
    #endregion

    #region AsscociatedDevice
    /// <summary>
    /// One device seen on a port, given by MAC, IP, domain name, type and description.
    /// </summary>
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    public class AssociatedDevice
    {
        [System.Runtime.Serialization.DataMember]
        public string mac_address { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string ip_address { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string fqdn { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string type { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string description { get; set; }
    }
    #endregion
}
