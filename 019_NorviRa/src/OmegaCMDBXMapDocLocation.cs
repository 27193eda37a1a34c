/*
 * Serializable pairing of a machine-name list with a string-keyed dictionary of SuperMaps_Dot_Type
 * values, both marked as data members.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using DrareVel;

namespace NorviRa
{
    [global::System.Serializable, DataContract]
    public class OmegaCMDBXMapDocLocation
    {
        [DataMember] public List<string> machines { get; set; }
        [DataMember] public Dictionary<string, SuperMaps_Dot_Type> dots { get; set; }
    }
}
