/*
 * Types for scan jobs. SelectionType lists six ways of choosing targets. ScanParameter is a stored
 * OmegaDbObject that holds a scan's schedule, connection options, neighbor handling, and its
 * credential and network segment lists. FoundNeighbor records one neighbor by sysname, MAC
 * address, IP address and port name.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using DrareVel;
using BrireVia;

namespace ATMWebApiData
{
public enum SelectionType
{
   SELECTED_DEVICES_AND_PORTS = 0,
   ALL_DOWN_PORTS = 1,
   ALL_WITH_SPECIFIED_TAG = 2,
   IP_RANGE = 3,
   ALL_WITH_SPECIFIED_TIER = 4,
   ALL_VITAL = 5
};


[Serializable]
[DataContract]
public class ScanParameter : OmegaDbObject
{
    [DataMember]
    public string start_time { get; set; }
    /// <summary>
    /// repeat_every is nullable while repeat_every_unit is a plain int, so a unit value is present
    /// even when no interval is set.
    /// </summary>
    [DataMember]
    public int? repeat_every { get; set; }
    [DataMember]
    public int repeat_every_unit { get; set; }
    [DataMember]
    public string repeat_until { get; set; }
    [DataMember]
    public string calendar { get; set; }
    [DataMember]
    public string exclude_nodes { get; set; }
    /// <summary>
    /// These options may be null, unlike poll_neighbors, save_satellite_connections and trace_flag,
    /// which always carry a value.
    /// </summary>
    [DataMember]
    public int? port { get; set; }
    [DataMember]
    public int? timeout { get; set; }
    [DataMember]
    public int? retry { get; set; }
    [DataMember]
    public int? thread_limit { get; set; }
    [DataMember]
    public bool poll_neighbors { get; set; }
    [DataMember]
    public bool save_satellite_connections { get; set; }
    [DataMember]
    public int trace_flag { get; set; }
    [DataMember]
    public List<ScanCredential> credentials { get; set; }
    [DataMember]
    public List<ScanNetworkSegment> segments { get; set; }
}

[Serializable]
[DataContract]
public class FoundNeighbor
{
    [DataMember]
    public string sysname { get; set; }
    [DataMember]
    public string mac_address { get; set; }
    [DataMember]
    public string ip_address { get; set; }
    [DataMember]
    public string port_name { get; set; }
}
}
