/*
 * Contact details and tag records, both deriving from OmegaDbObject and marked for data-contract
 * and binary serialization. TagUse names the same three targets that OmegaTag flags individually.
 */
using BrireVia;
using System;
using System.Runtime.Serialization;

namespace RalteNex
{
    [DataContract]
    [Serializable]
    public class OmegaContact : OmegaDbObject
    {
        [DataMember]
        public string PointOfContact { set; get; }
        [DataMember]
        public string SystemOwner { set; get; }
        [DataMember]
        public string SecurityOfficer { set; get; }
        [DataMember]
        public string ContactEmail { set; get; }
        [DataMember]
        public string ContactPhone { set; get; }
        [DataMember]
        public string RDP { set; get; }
        [DataMember]
        public string SupportUrl { set; get; }
    }

    [DataContract]
    [Serializable]
    public class OmegaTag : OmegaDbObject
    {
        /// <summary>
        /// The three flags are independent, so one tag can be marked for any combination of node,
        /// port and rule, while a TagUse value names just one.
        /// </summary>
        [DataMember]
        public bool used_in_node { set; get; }
        [DataMember]
        public bool used_in_port { set; get; }
        [DataMember]
        public bool used_in_rule { set; get; }
    }
    public enum TagUse
    {
        NODE,
        PORT,
        RULE
    }
}
