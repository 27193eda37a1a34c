/*
 * Data contract placing a machine at a named location with latitude and longitude.
 */
using System;
using System.Runtime.Serialization;

namespace NorviRa
{
    [global::System.Serializable, DataContract]
    public class OmegaCMDBXServerLocation
    {
        [DataMember] public string machine { get; set; }
        [DataMember] public string location { get; set; }
        [DataMember] public double latitude { get; set; }
        [DataMember] public double longitude { get; set; }
        /// <summary>
        /// Unset doubles read as 0, so this flag rather than the coordinates records whether the
        /// position holds.
        /// </summary>
        [DataMember] public bool validGeoLocation { get; set; }
    }
}
