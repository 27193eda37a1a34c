/*
 * Data contracts for a stored network map, plus two top-level enums for label placement and name
 * display. Map inherits from OmegaDbObject and adds drawing settings and three lists: dots,
 * MapLink connections and MapSticker notes. A MapLink joins device_1/port_1 to device_2/port_2,
 * may list devices_in_between, and carries a ManagedDeviceLinkType and an ignore_flag. Every
 * member is a [DataMember], so all of them are written when an instance is serialized.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using BrireVia;

public enum MapDot_Display
{
    SE_DISPLAY_NONE = 0,
    SE_DISPLAY_LEFT = 1,
    SE_DISPLAY_RIGHT = 2,
    SE_DISPLAY_TOP = 3,
    SE_DISPLAY_BOTTOM = 4
};

public enum MapNameFormat
{
    DEFAULT = 0,
    IPADDRESS = 1,
    FQDN = 2,
    ALIAS = 3,
    SYSNAME = 4
};

namespace ATMWebApiData
{
/// <summary>
/// Devices and ports are plain strings, and nothing here checks that they name entries in a map's
/// dots.
/// </summary>
[Serializable]
[DataContract]
public class MapLink
{
    [DataMember]
    public string device_1 { get; set; }
    [DataMember]
    public string port_1 { get; set; }
    [DataMember]
    public string device_2 { get; set; }
    [DataMember]
    public string port_2 { get; set; }
    [DataMember]
    public string[] devices_in_between { get; set; }
    [DataMember]
    public ManagedDeviceLinkType type { get; set; }
    [DataMember]
    public bool ignore_flag { get; set; }
    [DataMember]
    public string comment { get; set; }
}

[Serializable]
[DataContract]
public class MapSticker
{
    [DataMember]
    public string text { get; set; }
    [DataMember]
    public string owner { get; set; }
    [DataMember]
    public DateTime? last_write_time { get; set; }
    [DataMember]
    public double X { get; set; }
    [DataMember]
    public double Y { get; set; }
    [DataMember]
    public string color { get; set; }
    [DataMember]
    public string font { get; set; }

}

[Serializable]
[DataContract]
public class Map : OmegaDbObject
{
    [DataMember]
    public bool default_map { get; set; }
    [DataMember]
    public string background { get; set; }
    [DataMember]
    public string background_color { get; set; }
    [DataMember]
    public int? map_width { get; set; }
    [DataMember]
    public int? map_height { get; set; }
    [DataMember]
    public int mapTypeId { get; set; }
    /// <summary>
    /// name_format is a raw int rather than MapNameFormat, so any integer is accepted and
    /// serialized as a number.
    /// </summary>
    [DataMember]
    public int name_format { get; set; }
    [DataMember]
    public string font { get; set; }
    [DataMember]
    public int? width { get; set; }
    [DataMember]
    public bool? neighbor_only { get; set; }
    [DataMember]
    public bool? map_connected { get; set; }
    [DataMember]
    public bool? best_guess_connected { get; set; }
    [DataMember]
    public bool? geodesic { get; set; }
    [DataMember]
    public string watermark { get; set; }
    [DataMember]
    public int? watermark_position { get; set; }
    /// <summary>
    /// These lists have no initializer, so they are null until assigned. DataContract
    /// deserialization runs no constructor, so a list absent from the input stays null.
    /// </summary>
    [DataMember]
    public List<MapDot> dots { get; set; }
    [DataMember]
    public List<MapLink> links { get; set; }
    [DataMember]
    public List<MapSticker> stickers { get; set; }
}

}
