/*
 * Stores contact fields on an OmegaDbObject: point of contact, system owner, email, phone, RDP and
 * support URL. All six are plain strings with no defaults or checks, so each one may be null.
 */
using System;
using System.Runtime.Serialization;
using DrareVel;
using DrasaRex;
using AAMCommon;
using BrireVia;


namespace AAMWebApiData
{
    [Serializable]
    [DataContract]
    public class OmegaContact : OmegaDbObject
    {
        [DataMember]
        public String PointOfContact { get; set; }
        [DataMember]
        public String SystemOwner { get; set; }
        [DataMember]
        public String ContactEmail { get; set; }
        [DataMember]
        public String ContactPhone { get; set; }
        [DataMember]
        public String RDP { get; set; }
        [DataMember]
        public String SupportUrl { get; set; }
    }
}
