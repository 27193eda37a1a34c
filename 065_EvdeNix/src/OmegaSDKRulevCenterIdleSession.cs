/*
 * Holds idle-session rule settings, tagged VCENTERIDLESESSION by OmegaRuleConvert: a count
 * threshold, an idle time in minutes, and a user-name filter with its matching flags.
 */
using System;
using System.Windows;
using TellaVo;

namespace EvdeNix
{
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    public class OmegaSDKRulevCenterIdleSession : OmegaRuleBase
    {
        [System.Runtime.Serialization.DataMember]
        public int? exceed_count { get; set; }

        /// <summary>
        /// Unlike the nullable exceed_count, idle_more_than_minutes is a plain int, so JSON without
        /// it yields 0 minutes rather than null.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public int idle_more_than_minutes { get; set; }

        [System.Runtime.Serialization.DataMember]
        public int? terminate_user_condition { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string terminate_user_name { get; set; }

        [System.Runtime.Serialization.DataMember]
        public bool terminate_user_match_case { get; set; }

        [System.Runtime.Serialization.DataMember]
        public bool terminate_user_match_whole_word { get; set; }

        [System.Runtime.Serialization.DataMember]
        public bool fina { get; set; }
    }
}
