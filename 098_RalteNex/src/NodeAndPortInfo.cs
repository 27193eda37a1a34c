/*
 * Describes a place as a database object with coordinates, a validity flag, postal address parts,
 * time zone, contact and a list of preferred engines. OmegaLatLng is a separate plain pair that
 * holds coordinates as strings.
 */
using BrireVia;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RalteNex
{
    [DataContract]
    [Serializable]
    public class OmegaLocation : OmegaDbObject
    {
        [DataMember]
        public double latitude { get; set; }
        [DataMember]
        public double longitude { get; set; }
        /// <summary>
        /// The coordinate doubles default to 0.0, so an unset location reads as 0,0. valid_geo is a
        /// separate flag stored beside them.
        /// </summary>
        [DataMember]
        public bool valid_geo { get; set; }
        [DataMember]
        public string address_1 { get; set; }
        [DataMember]
        public string address_2 { get; set; }
        [DataMember]
        public string city { get; set; }
        [DataMember]
        public string county { get; set; }
        [DataMember]
        public string region { get; set; }
        [DataMember]
        public string country { get; set; }
        [DataMember]
        public string TZ { get; set; }
        [DataMember]
        public string contact { get; set; }
        /// <summary>
        /// No list is created by default, so this stays null until assigned.
        /// </summary>
        [DataMember]
        public List<string> prefer_engines { get; set; }
    }

    /// <summary>
    /// Has no serialization attributes, and its strings must be parsed before they can fill
    /// OmegaLocation's doubles.
    /// </summary>
    public class OmegaLatLng
    {
        public string latitude { get; set; }
        public string longitude { get; set; }
    }

}
