/*
 * A flat, serializable settings object with no behaviour. It holds a default location and
 * coordinates, contact and notification text, SNMP timeout, retry and thread limits, status update
 * intervals, service API keys, alert switches, snapshot and recycle schedules, auto logoff and
 * security group options. Every property is a [DataMember], so the whole set is written as one
 * unit when serialized.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace ATMWebApiData
{
[Serializable]
[DataContract]
public class OmegaWebApiMobar
{
    [DataMember]
    public string default_location { get; set; }
    [DataMember]
    public double default_latitude { get; set; }
    [DataMember]
    public double default_longitude { get; set; }
    [DataMember]
    public string default_contact { get; set; }
    [DataMember]
    public string system_event_notification { get; set; }
    [DataMember]
    public int iSnmpTimeout { get; set; }
    [DataMember]
    public int iSnmpRetry { get; set; }
    [DataMember]
    public int iThreadLimit { get; set; }
    [DataMember]
    public int UpdateStatusDefaultInterval { get; set; }
    [DataMember]
    public int UpdateStatusCriticalInterval { get; set; }
    [DataMember]
    public string GoogleAPIKey { get; set; }
    [DataMember]
    public string MerakiAPIKey { get; set; }
    [DataMember]
    public bool alert_on_down_device { get; set; }
    [DataMember]
    public bool alert_on_down_port { get; set; }
    [DataMember]
    public bool alert_on_neighbor_loss { get; set; }
    [DataMember]
    public bool alert_on_new_device { get; set; }
    [DataMember]
    public bool ping_non_switch_ip { get; set; }
    /// <summary>
    /// Schedule times and calendars are plain strings, and this class checks no format.
    /// </summary>
    [DataMember]
    public string SnapshotTime { get; set; }
    [DataMember]
    public string SnapshotCalendar { get; set; }
    [DataMember]
    public string RecycleTime { get; set; }
    [DataMember]
    public string RecycleCalendar { get; set; }
    [DataMember]
    public int AutoLogoff { get; set; }
    [DataMember]
    public bool useSecurityAdvanced { get; set; }
    /// <summary>
    /// usedWindowsGroups has no initializer and stays null unless it is assigned or present in the
    /// deserialized input.
    /// </summary>
    [DataMember]
    public List<string> usedWindowsGroups { get; set; }
    [DataMember]
    public bool useDemoAccount { get; set; }
}

}
