/*
 * Holds a web API account as a database object. It records group, type, expiry, failure count,
 * lockout and not-allowed flags, an allowed IP, operator scope, roles, read-only flag and MFA
 * email. OmegaTestUserInfo carries roles, groups, scope and read-only/admin flags for a user.
 */
using BrireVia;
using System;
using System.Runtime.Serialization;

namespace RalteNex
{
    [DataContract]
    [Serializable]
    public class OmegaWebApiUser : OmegaDbObject
    {
        [DataMember]
        public string group { get; set; }
        [DataMember]
        public string demo_password { get; set; }
        [DataMember]
        public int user_type { get; set; }
        /// <summary>
        /// Nullable, so an account can have no expiration value at all.
        /// </summary>
        [DataMember]
        public DateTime? expiration_utc { set; get; }
        [DataMember]
        public int failure_count { get; set; }
        [DataMember]
        public bool locked_out { get; set; }
        [DataMember]
        public bool not_allowed { get; set; }
        [DataMember]
        public string allowed_ip_address { get; set; }
        [DataMember]
        public string operator_scope { set; get; }
        /// <summary>
        /// A single string here, whereas OmegaTestUserInfo.roles is an array, so moving roles
        /// between the two needs splitting or joining.
        /// </summary>
        [DataMember]
        public string roles { set; get; }
        [DataMember]
        public bool readonly_account { set; get; }
        [DataMember]
        public string mfa_email { set; get; }
        /// <summary>
        /// Nullable bool with three states: unset, true or false.
        /// </summary>
        [DataMember]
        public bool? keep_me_sign_in { set; get; }
    }

    [DataContract]
    [Serializable]
    public class OmegaTestUserInfo
    {
        [DataMember]
        public string[] roles { get; set; }
        [DataMember]
        public string[] groups { get; set; }

        [DataMember]
        public string scope { get; set; }
        [DataMember]
        public bool bReadOnly { get; set; }
        [DataMember]
        public bool bAdmin { get; set; }


    }

}
