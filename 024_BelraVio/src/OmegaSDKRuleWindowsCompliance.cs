/*
 * Holds the settings of a Windows compliance rule as a data contract extending OmegaRuleBase. Most
 * of it is a set of exclude_ flags, followed by logon exclusion settings, archive settings and the
 * repository. The archive settings filter on event user, category, source and message. Each such
 * filter is a group of four members sharing a prefix: a value, a nullable condition number, and
 * match-case and whole-word flags. The Windows event log rule uses the same shape without the
 * archive_ prefix.
 */
using System;
using System.Runtime.Serialization;
using TellaVo;

namespace BelraVio
{
    [DataContract]
    [Serializable]
    public class OmegaSDKRuleWindowsCompliance : OmegaRuleBase
    {
        /// <summary>
        /// The exclude_ flags are bool, not Nullable&lt;bool&gt;, so after deserialization a
        /// missing flag and an explicit false are the same.
        /// </summary>
        [DataMember]
        public bool exclude_account_management { get; set; }

        [DataMember]
        public bool exclude_computer_management { get; set; }

        [DataMember]
        public bool exclude_ds_object { get; set; }

        [DataMember]
        public bool exclude_file_system { get; set; }

        [DataMember]
        public bool exclude_group_management { get; set; }

        [DataMember]
        public bool exclude_host_session { get; set; }

        [DataMember]
        public bool exclude_kerberos_auth { get; set; }

        [DataMember]
        public bool exclude_logon_logoff { get; set; }

        [DataMember]
        public bool exclude_nps_operation { get; set; }

        [DataMember]
        public bool exclude_policy_change { get; set; }

        [DataMember]
        public bool exclude_process_event { get; set; }

        [DataMember]
        public bool exclude_system_event { get; set; }

        [DataMember]
        public bool exclude_task_event { get; set; }

        /// <summary>
        /// ignore_repeat_minutes is nullable, so null stays distinct from a value of 0 minutes.
        /// </summary>
        [DataMember]
        public Nullable<int> ignore_repeat_minutes { get; set; }

        [DataMember]
        public bool exclude_logon_pelvatra { get; set; }

        [DataMember]
        public bool exclude_logon_machine { get; set; }

        /// <summary>
        /// exclude_logon_who forms a group with the next three members. exclude_logon_where has no
        /// condition or match flags of its own, and include_logon_where is a separate bool beside
        /// it.
        /// </summary>
        [DataMember]
        public string exclude_logon_who { get; set; }

        [DataMember]
        public Nullable<int> exclude_logon_who_if_condition { get; set; }

        [DataMember]
        public bool exclude_logon_who_match_case { get; set; }

        [DataMember]
        public bool exclude_logon_who_match_whole_word { get; set; }

        [DataMember]
        public string exclude_logon_where { get; set; }

        [DataMember]
        public bool include_logon_where { get; set; }

        [DataMember]
        public string advanced_exclude_filter { get; set; }

        /// <summary>
        /// method, ignore_past and past_unit are plain int and read back as 0 when absent.
        /// </summary>
        [DataMember]
        public int method { get; set; }
        
        [DataMember]
        public int ignore_past { get; set; }

        [DataMember]
        public int past_unit { get; set; }

        [DataMember]
        public bool fina { get; set; }

        /// <summary>
        /// data_loss, event_flood, policy_not_set and archive_audit_failure are independent bools,
        /// and this class checks nothing between them.
        /// </summary>
        [DataMember]
        public bool data_loss { get; set; }

        [DataMember]
        public bool event_flood { get; set; }

        [DataMember]
        public bool policy_not_set { get; set; }

        [DataMember]
        public bool archive_audit_failure { get; set; }

        /// <summary>
        /// archive_event_id is a string, not a number, so the type does not check its format.
        /// </summary>
        [DataMember]
        public string archive_event_id { get; set; }

        [DataMember]
        public string archive_event_user { get; set; }

        [DataMember]
        public Nullable<int> archive_event_user_if_condition { get; set; }

        [DataMember]
        public bool archive_event_user_match_case { get; set; }

        [DataMember]
        public bool archive_event_user_match_whole_word { get; set; }

        [DataMember]
        public string archive_event_category { get; set; }

        [DataMember]
        public Nullable<int> archive_event_category_if_condition { get; set; }

        [DataMember]
        public bool archive_event_category_match_case { get; set; }

        [DataMember]
        public bool archive_event_category_match_whole_word { get; set; }

        [DataMember]
        public string archive_event_source { get; set; }

        [DataMember]
        public Nullable<int> archive_event_source_if_condition { get; set; }

        [DataMember]
        public bool archive_event_source_match_case { get; set; }

        [DataMember]
        public bool archive_event_source_match_whole_word { get; set; }

        [DataMember]
        public string archive_event_message { get; set; }

        [DataMember]
        public Nullable<int> archive_event_message_if_condition { get; set; }

        [DataMember]
        public bool archive_event_message_match_case { get; set; }

        [DataMember]
        public bool archive_event_message_match_whole_word { get; set; }

        /// <summary>
        /// use_data_xpath is a plain string; this class performs no XPath syntax check.
        /// </summary>
        [DataMember]
        public string use_data_xpath { get; set; }

        [DataMember]
        public string repository { get; set; }
    }
}
