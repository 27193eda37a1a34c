/*
 * Holds access-control data. OmegaGSO keeps denied, read-only and read-write values as strings on
 * a database object. OmegaGSOResult bundles a resolved GSOResult with the roles, groups, admin
 * flag and nullable access numbers behind it. GSOResultExtension converts GSOResult to and from
 * its display text.
 */
using DrareVel;
using BrireVia;
using System;
using System.Runtime.Serialization;

namespace RalteNex
{
    [DataContract]
    [Serializable]
    public class OmegaGSO : OmegaDbObject
    {
        [DataMember]
        public string denied { set; get; }
        [DataMember]
        public string read_only { set; get; }
        [DataMember]
        public string read_write { set; get; }
    }

    public class OmegaGSOResult
    {
        [DataMember]
        public string gso { set; get; }
        [DataMember]
        public int? group_access { set; get; }
        [DataMember]
        public int? other_access { set; get; }
        [DataMember]
        public bool bAdmin { set; get; }
        [DataMember]
        public GSOResult result { set; get; }
        [DataMember]
        public string[] roles { set; get; }
        [DataMember]
        public string[] groups { set; get; }
        [DataMember]
        public string message { set; get; }
    }

    public static class GSOResultExtension
    {

        /// <summary>
        /// Only RW and RO get their own text; every other value, including DENIED, becomes
        /// "Denied".
        /// </summary>
        public static string GSOResult2String(this GSOResult value)
        {
            if (value == GSOResult.RW)
                return "Full Access";
            if (value == GSOResult.RO)
                return "Read Only";
            return "Denied";
        }

        /// <summary>
        /// string.Compare is case-sensitive, so "full access", null or any unknown text yields
        /// DENIED. A round trip through GSOResult2String keeps RW and RO and turns every other
        /// value into DENIED.
        /// </summary>
        public static GSOResult String2GSOResult(this string value)
        {
            if (string.Compare(value, "Full Access") == 0)
                return GSOResult.RW;
            if (string.Compare(value, "Read Only") == 0)
                return GSOResult.RO;
            return GSOResult.DENIED;
        }

    }

}
