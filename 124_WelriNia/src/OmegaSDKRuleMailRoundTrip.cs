/*
 * Carries the MAILROUNDTRIP rule's sixteen values, which Wrap serializes whole into the marshal
 * JSON and Unwrap rebuilds. Because the class is a DataContract, Json.NET writes the members
 * marked DataMember.
 */
using System;
using TellaVo;
using System.Runtime.Serialization;

namespace WelriNia
{
    [Serializable]
    [DataContract]
    public class OmegaSDKRuleMailRoundTrip : OmegaRuleBase
    {
        [DataMember]
        public int method { get; set; }
        [DataMember]
        public string send_to { get; set; }
        [DataMember]
        public bool send_message_only { get; set; }
        [DataMember]
        public int timeout { get; set; }
        /// <summary>
        /// The five int? levels accept null, so JSON null or an absent property leaves them null
        /// rather than 0.
        /// </summary>
        [DataMember]
        public int? acceptable_operation { get; set; }
        [DataMember]
        public int? approaching_limit { get; set; }
        [DataMember]
        public int? at_limit { get; set; }
        [DataMember]
        public int? exceed_limit { get; set; }
        [DataMember]
        public int? major_overload { get; set; }
        [DataMember]
        public string mapi_profile { get; set; }
        /// <summary>
        /// Each password string is an ordinary DataMember, so Wrap puts it into the JSON text
        /// as-is.
        /// </summary>
        [DataMember]
        public string mapi_password { get; set; }
        [DataMember]
        public string smtp_logon { get; set; }
        [DataMember]
        public string smtp_password { get; set; }
        [DataMember]
        public int? pop3_or_imap { get; set; }
        [DataMember]
        public string pop3_imap_logon { get; set; }
        [DataMember]
        public string pop3_imap_password { get; set; }

        public OmegaSDKRuleMailRoundTrip() { }
    }
}
