/*
 * Serializable bookmark built on OmegaDbObject. It stores group, tag, ignore-hours and display
 * flags for a view.
 */
using System;
using System.Runtime.Serialization;
using BrireVia;

namespace TelbeTia
{
    [DataContract]
    [System.SerializableAttribute()]
    public class SLAWebApiBookmark : OmegaDbObject
    {
        [DataMember]
        public string mgroups { get; set; }
        [DataMember]
        public string tag { get; set; }
        [DataMember]
        public bool bManagedSwitch { get; set; }
        [DataMember]
        public bool bLicensed { get; set; }
        [DataMember]
        public int ignoreHours { get; set; }
        [DataMember]
        public bool bShowIgnored { get; set; }
        [DataMember]
        public bool bShowUpPortAlwasy { get; set; }
        /// <summary>
        /// Nullable, so the bookmark can leave UseGroup unset, while the other numeric and flag
        /// fields always hold a value.
        /// </summary>
        [DataMember]
        public int? UseGroup { get; set; }
    }
}
