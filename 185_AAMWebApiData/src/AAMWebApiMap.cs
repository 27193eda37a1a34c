/*
 * Defines the DataContract types for a map. Map, an OmegaDbObject, holds display settings and
 * lists of MapDot, MapLink and MapSticker. MapStatus pairs ManagedDeviceStatus entries, each with
 * its own ManagedDevicePortStatus list, with ManagedDeviceLinkStatus entries.
 * ManagedDeviceLinkStatus extends MapLink, so each status entry carries the link's endpoints plus
 * speed and throughput for each end. MapEntityList groups entity names under a location with
 * coordinates. None of the lists is initialized here, so each one is null until assigned or
 * deserialized.
 */
using DrareVel;
using BrireVia;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using DrasaRex;
namespace AAMWebApiData
{
    /// <summary>
    /// Pairs a toolset name with a rule name.
    /// </summary>
    [Serializable]
    [DataContract]
    public class MapDotRule
    {
        [DataMember]
        public String toolset { get; set; }
        [DataMember]
        public String rule { get; set; }
    }

    [Serializable]
    [DataContract]
    public class MapDot
    {
        /// <summary>
        /// DataMemberAttribute is the same attribute as DataMember written in full. device is a
        /// string, and MapLink refers to dots and devices by string values in dot_1, dot_2,
        /// device_1 and device_2, not by object reference.
        /// </summary>
        [DataMemberAttribute]
        public String device { get; set; }
        [DataMemberAttribute]
        public MapDotType type { get; set; }
        [DataMemberAttribute]
        public double X { get; set; }
        [DataMemberAttribute]
        public double Y { get; set; }
        [DataMemberAttribute]
        public String icon { get; set; }
        [DataMemberAttribute]
        public String custom_text { get; set; }
        /// <summary>
        /// display is nullable, so null means not set and is distinct from 0.
        /// </summary>
        [DataMemberAttribute]
        public System.Nullable<int> display { get; set; }
        [DataMemberAttribute]
        public String color { get; set; }
        [DataMemberAttribute]
        public String link_to { get; set; }
        /// <summary>
        /// rules is not initialized, so it stays null unless assigned or present in the serialized
        /// data.
        /// </summary>
        [DataMemberAttribute]
        public List<MapDotRule> rules { get; set; }
    };


    /// <summary>
    /// Describes one connection: the dots at each end, the device and port at each end, and any
    /// devices_in_between, along with its type, comment and ignore_flag.
    /// </summary>
    [Serializable]
    [DataContract]
    public class MapLink
    {
        [DataMemberAttribute]
        public String link { get; set; }
        [DataMemberAttribute]
        public String dot_1 { get; set; }
        [DataMemberAttribute]
        public String dot_2 { get; set; }

        [DataMemberAttribute]
        public String device_1 { get; set; }
        [DataMemberAttribute]
        public String port_1 { get; set; }
        [DataMemberAttribute]
        public String device_2 { get; set; }

        [DataMemberAttribute]
        public String port_2 { get; set; }

        /// <summary>
        /// devices_in_between is an array, and a null array and an empty array are different
        /// values.
        /// </summary>
        [DataMemberAttribute]
        public String[] devices_in_between { get; set; }


        [DataMemberAttribute]
        public ManagedDeviceLinkType type { get; set; }

        [DataMemberAttribute]
        public String comment { get; set; }

        [DataMemberAttribute]
        public Boolean ignore_flag { get; set; }

    };

    /// <summary>
    /// A free-text note with an owner, a nullable last_write_time, a color and a font.
    /// </summary>
    [Serializable]
    [DataContract]
    public class MapSticker
    {
        [DataMemberAttribute]
        public String text { get; set; }
        [DataMemberAttribute]
        public String owner { get; set; }
        [DataMemberAttribute]
        public System.Nullable<DateTime> last_write_time { get; set; }
        [DataMemberAttribute]
        public double X { get; set; }
        [DataMemberAttribute]
        public double Y { get; set; }
        [DataMemberAttribute]
        public String color { get; set; }
        [DataMemberAttribute]
        public String font { get; set; }

    }

    [Serializable]
    [DataContract]
    public class Map : OmegaDbObject
    {
        [DataMemberAttribute]
        public Boolean default_map { get; set; }
        /// <summary>
        /// ignoreHours is a plain int and is 0 when unset.
        /// </summary>
        [DataMemberAttribute]
        public int ignoreHours { get; set; }
        [DataMemberAttribute]
        public String EAP { get; set; }
        [DataMemberAttribute]
        public String background { get; set; }
        [DataMemberAttribute]
        public String background_color { get; set; }
        /// <summary>
        /// map_width, map_height, width and watermark_position are nullable, so null means not set
        /// and is kept apart from 0.
        /// </summary>
        [DataMemberAttribute]
        public System.Nullable<int> map_width { get; set; }
        [DataMemberAttribute]
        public System.Nullable<int> map_height { get; set; }
        [DataMemberAttribute]
        public int mapTypeId { get; set; }
        [DataMemberAttribute]
        public int name_format { get; set; }
        [DataMemberAttribute]
        public String font { get; set; }
        [DataMemberAttribute]
        public System.Nullable<int> width { get; set; }
        /// <summary>
        /// geodesic is a nullable Boolean with three states: true, false and null.
        /// </summary>
        [DataMemberAttribute]
        public System.Nullable<Boolean> geodesic { get; set; }
        [DataMemberAttribute]
        public String watermark { get; set; }
        [DataMemberAttribute]
        public System.Nullable<int> watermark_position { get; set; }
        [DataMemberAttribute]
        public List<MapDot> dots { get; set; }
        [DataMemberAttribute]
        public List<MapLink> links { get; set; }
        [DataMemberAttribute]
        public List<MapSticker> stickers { get; set; }

    };

    /// <summary>
    /// latitude and longitude are plain doubles that are 0.0 when unset, so a point at 0,0 cannot
    /// be told from a missing one by value alone. validGeoLocation is a separate flag carried
    /// alongside them.
    /// </summary>
    [Serializable]
    [DataContract]
    public class MapEntityList
    {
        [DataMemberAttribute]
        public String name { get; set; }

        [DataMemberAttribute]
        public List<String> entities { get; set; }

        [DataMemberAttribute]
        public String location { get; set; }

        [DataMemberAttribute]
        public double latitude { get; set; }

        [DataMemberAttribute]
        public double longitude { get; set; }
        [DataMemberAttribute]
        public Boolean validGeoLocation  { get; set; }

    };

    /// <summary>
    /// Holds one port's state: a nullable line speed, nullable in and out rates, a nullable last
    /// poll time, and a DevicePortStatus value.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ManagedDevicePortStatus
    {
        [DataMemberAttribute]
        public String name { get; set; }

        [DataMemberAttribute]
        public System.Nullable<int> line_speed  { get; set; }
        
        [DataMemberAttribute]
        public DevicePortStatus status  { get; set; }

        [DataMemberAttribute]
        public System.Nullable<double> in_mbps  { get; set; }
        
        [DataMemberAttribute]
        public System.Nullable<double> out_mbps { get; set; }
        [DataMemberAttribute]
        public System.Nullable<DateTime> last_poll_time_utc { get; set; }  
    }

    [Serializable]
    [DataContract]
    public class ManagedDeviceStatus
    {
        [DataMemberAttribute]
        public String name { get; set; }
        [DataMemberAttribute]
        public String fqdn { get; set; }
        [DataMemberAttribute]
        public String alias { get; set; }
        [DataMemberAttribute]
        public String sysname { get; set; }
        [DataMemberAttribute]
        public Boolean is_device_managed { get; set; }

        [DataMemberAttribute]
        public String location { get; set; }

        /// <summary>
        /// status is a non-nullable enum, so it holds the enum's zero value when not set.
        /// </summary>
        [DataMemberAttribute]
        public DeviceStatus status { get; set; }

        [DataMemberAttribute]
        public System.Nullable<DateTime> last_poll_time_utc  { get; set; }

        [DataMemberAttribute]
        public Boolean hasBridgeInfo { get; set; }

        [DataMemberAttribute]
        public List<ManagedDevicePortStatus> ports { get; set; }
    }

    /// <summary>
    /// Inherits every data member of MapLink, which is itself a DataContract, so both sets are
    /// serialized. The _1 and _2 members hold speed and rates for the two ends, named in parallel
    /// with device_1/port_1 and device_2/port_2.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ManagedDeviceLinkStatus : MapLink
    {

        [DataMemberAttribute]
        public DeviceLinkStatus status { get; set; }
        [DataMemberAttribute]
        public System.Nullable<int> line_speed_1 { get; set; }
        [DataMemberAttribute]
        public System.Nullable<double> in_mbps_1 { get; set; }
        [DataMemberAttribute]
        public System.Nullable<double> out_mbps_1 { get; set; }
        [DataMemberAttribute]
        public System.Nullable<int> line_speed_2 { get; set; }
        [DataMemberAttribute]
        public System.Nullable<double> in_mbps_2 { get; set; }
        [DataMemberAttribute]
        public System.Nullable<double> out_mbps_2 { get; set; }
    };
    
    /// <summary>
    /// Here dots holds ManagedDeviceStatus, not MapDot, and links holds ManagedDeviceLinkStatus,
    /// and both lists start null.
    /// </summary>
    [Serializable]
    [DataContract]
    public class MapStatus
    {
        [DataMemberAttribute]
        public List<ManagedDeviceStatus> dots { get; set; }

        [DataMemberAttribute]
        public List<ManagedDeviceLinkStatus> links { get; set; }
    }
}
