/*
 * MAILBOXSIZE rule data. Its ten members have the same names and types as OmegaSDKRuleMailboxItem,
 * so in stored JSON only the ruleType tag tells the two apart.
 */
using System;
using TellaVo;
using System.Runtime.Serialization;

namespace WelriNia
{
    [Serializable]
    [DataContract]
    public class OmegaSDKRuleMailboxSize : OmegaRuleBase
    {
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
        public bool mailbox_include { get; set; }
        [DataMember]
        public string mailbox { get; set; }
        [DataMember]
        public bool mailbox_use_regexp { get; set; }
        [DataMember]
        public bool fire_individual { get; set; }
        [DataMember]
        public bool fina { get; set; }

        /// <summary>
        /// The public parameterless constructor lets Json.NET create the instance before it fills
        /// the members.
        /// </summary>
        public OmegaSDKRuleMailboxSize() { }
    }
}
