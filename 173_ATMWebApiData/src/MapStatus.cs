/*
 * Live status shapes that parallel Map: MapStatus holds its dots as ManagedDeviceStatus and its
 * links as ManagedDeviceLinkStatus. Each device status names the device several ways, gives its
 * DeviceStatus and last poll time, and lists its ports as ManagedDevicePortStatus entries with
 * speed, STP state and in/out throughput. ManagedDeviceLinkStatus inherits every MapLink member,
 * so a link's endpoints, type and ignore_flag are serialized together with its status.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using DrareVel;

namespace ATMWebApiData
{
[Serializable]
[DataContract]
public class ManagedDevicePortStatus
{
    [DataMember]
    public string name { get; set; }
    [DataMember]
    public int? line_speed { get; set; }
    [DataMember]
    public DevicePortStatus status { get; set; }
    [DataMember]
    public DevicePortStpState? stpstate { get; set; }
    [DataMember]
    public double? in_mbps { get; set; }
    [DataMember]
    public double? out_mbps { get; set; }
    [DataMember]
    public DateTime? last_poll_time_utc { get; set; }
}

[Serializable]
[DataContract]
public class ManagedDeviceStatus
{
    [DataMember]
    public string name { get; set; }
    [DataMember]
    public string fqdn { get; set; }
    [DataMember]
    public string alias { get; set; }
    [DataMember]
    public string sysname { get; set; }
    [DataMember]
    public bool is_device_managed { get; set; }
    [DataMember]
    public string location { get; set; }
    [DataMember]
    public DeviceStatus status { get; set; }
    [DataMember]
    public DateTime? last_poll_time_utc { get; set; }
    [DataMember]
    public bool hasBridgeInfo { get; set; }
    [DataMember]
    public List<ManagedDevicePortStatus> ports { get; set; }
}


/// <summary>
/// By name, the _1 fields go with device_1/port_1 and the _2 fields with device_2/port_2. All of
/// them are nullable, so the metrics for either end can be left null.
/// </summary>
[Serializable]
[DataContract]
public class ManagedDeviceLinkStatus : MapLink
{
    [DataMember]
    public DeviceLinkStatus status { get; set; }
    [DataMember]
    public DevicePortStpState? stpstate_1 { get; set; }
    [DataMember]
    public int? line_speed_1 { get; set; }
    [DataMember]
    public double? in_mbps_1 { get; set; }
    [DataMember]
    public double? out_mbps_1 { get; set; }
    [DataMember]
    public DevicePortStpState? stpstate_2 { get; set; }
    [DataMember]
    public int? line_speed_2 { get; set; }
    [DataMember]
    public double? in_mbps_2 { get; set; }
    [DataMember]
    public double? out_mbps_2 { get; set; }
}

[Serializable]
[DataContract]
public class MapStatus
{
    [DataMember]
    public List<ManagedDeviceStatus> dots { get; set; }
    [DataMember]
    public List<ManagedDeviceLinkStatus> links { get; set; }
}
}
