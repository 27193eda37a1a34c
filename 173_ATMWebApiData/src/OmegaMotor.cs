/*
 * A serializable OmegaDbObject record that describes one machine: its cluster, network address and
 * port, location, weight, status, time-zone settings, version, share paths, OS, core count and
 * memory.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using DrareVel;
using BrireVia;

namespace ATMWebApiData
{
[Serializable]
[DataContract]
public class OmegaMotor : OmegaDbObject
{
    [DataMember]
    public string cluster { get; set; }
    [DataMember]
    public string ip_address { get; set; }
    [DataMember]
    public string location { get; set; }
    [DataMember]
    public int weight { get; set; }
    [DataMember]
    public int port { get; set; }
    /// <summary>
    /// status is a raw int rather than an enum, so any integer value is accepted here.
    /// </summary>
    [DataMember]
    public int status { get; set; }
    /// <summary>
    /// Time zone is held three ways, as the TZ string, the use_dst flag and the tz_bias integer,
    /// and each is a separate property.
    /// </summary>
    [DataMember]
    public string TZ { get; set; }
    [DataMember]
    public bool use_dst { get; set; }
    [DataMember]
    public bool dr_backup_engine { get; set; }
    [DataMember]
    public string version { get; set; }
    [DataMember]
    public string netbios { get; set; }
    [DataMember]
    public string home_path { get; set; }
    [DataMember]
    public string share { get; set; }
    [DataMember]
    public int tz_bias { get; set; }
    [DataMember]
    public string os { get; set; }
    [DataMember]
    public int core { get; set; }
    [DataMember]
    public int memory { get; set; }

}

}
