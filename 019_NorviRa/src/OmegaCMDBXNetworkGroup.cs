/*
 * Data contract for a network group that extends OmegaDbObject. It holds a location and contact,
 * one string per discovery source, a list of preferred engines and a list of vendor-scoped
 * extended properties.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using DrareVel;
using BrireVia;

namespace NorviRa
{
    [global::System.Serializable, DataContract]
    public class OmegaCMDBXNetworkGroup : OmegaDbObject
    {
        [DataMember] public string location { get; set; }
        [DataMember] public string contact { get; set; }
        [DataMember] public string vmware { get; set; }
        [DataMember] public string xenserver { get; set; }
        [DataMember] public string hyperv { get; set; }
        [DataMember] public string azure { get; set; }
        [DataMember] public string snmp { get; set; }
        /// <summary>
        /// Unlike the monitoring group's node lists, these two lists have no initializer and stay
        /// null until assigned.
        /// </summary>
        [DataMember] public List<string> preferred_engines { get; set; }
        [DataMember] public List<OmegaCMDBXExtendedProp> ExtendedPropertyList { get; set; }
    }
}
