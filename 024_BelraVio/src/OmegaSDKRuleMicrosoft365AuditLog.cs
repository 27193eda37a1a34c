/*
 * Data contract holding the settings of a Microsoft 365 audit log rule on top of
 * TellaVo.OmegaRuleBase. Every member is an auto-property tagged [DataMember] with no explicit
 * name, so each property name, such as fina or past_unit, is also the serialized name, and
 * renaming a property changes the stored form. [Serializable] lets field-based formatters handle
 * the type as well. No member is validated, so any value read in is kept as is.
 */
using System;
using System.Runtime.Serialization;

namespace BelraVio
{
    [Serializable()]
    [DataContract()]
    public class OmegaSDKRuleMicrosoft365AuditLog : TellaVo.OmegaRuleBase
    {
        /// <summary>
        /// This is nullable, so an unset value stays null rather than 0; event_format and
        /// alert_if_more_than follow the same pattern.
        /// </summary>
        [DataMember()]
        public int? log_type
        {
            get;
            set;
        }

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

        [DataMember()]
        public bool fina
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
        public string user_id
        {
            get;
            set;
        }

        [DataMember()]
        public string client_ip_address
        {
            get;
            set;
        }

        [DataMember()]
        public string operation
        {
            get;
            set;
        }

        [DataMember()]
        public string result_status
        {
            get;
            set;
        }

        [DataMember()]
        public string workload
        {
            get;
            set;
        }

        [DataMember()]
        public string correct_event_status
        {
            get;
            set;
        }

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

        /// <summary>
        /// StartTime and EndTime are plain strings, and no time format is checked or parsed here.
        /// </summary>
        [DataMember()]
        public string StartTime
        {
            get;
            set;
        }

        [DataMember()]
        public string EndTime
        {
            get;
            set;
        }

        [DataMember()]
        public bool save_archive_only
        {
            get;
            set;
        }

        [DataMember()]
        public string repository
        {
            get;
            set;
        }

        [DataMember()]
        public int alert_time_option
        {
            get;
            set;
        }

    }
}
