/*
 * Data contract that adds syslog settings to OmegaSDKRuleFileLog; each property is a [DataMember]
 * auto-property serialized under its own name, with no validation.
 */
using System;
using System.Runtime.Serialization;

namespace BelraVio
{
    [Serializable()]
    [DataContract()]
    public class OmegaSDKRuleSYSLOG : OmegaSDKRuleFileLog
    {
        [DataMember()]
        public int ignore_past
        {
            get;
            set;
        }

        [DataMember()]
        public int past_unit
        {
            get;
            set;
        }

        /// <summary>
        /// Priority and facility are kept as free strings rather than numbers, so any text is
        /// accepted.
        /// </summary>
        [DataMember()]
        public string message_priority
        {
            get;
            set;
        }

        [DataMember()]
        public string message_facility
        {
            get;
            set;
        }

        [DataMember()]
        public int? event_format
        {
            get;
            set;
        }

        [DataMember()]
        public int? event_id
        {
            get;
            set;
        }

        /// <summary>
        /// This is nullable, so leaving it unset (null) differs from a value of 0.
        /// </summary>
        [DataMember()]
        public int? alert_if_more_than
        {
            get;
            set;
        }

        [DataMember()]
        public bool alert_if_no_event
        {
            get;
            set;
        }

        [DataMember()]
        public bool no_alert_if_no_enough_data
        {
            get;
            set;
        }

    }
}
