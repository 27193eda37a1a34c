/*
 * Carries the settings of a Windows event log rule, and of the comments attached to it, as data
 * contracts. The rule extends OmegaRuleBase and groups its filters on event user, category,
 * source, message, a user XPath and user data. Each filter group shares a prefix and holds a
 * value, a nullable condition number, and match-case and whole-word flags. Performance-data
 * members hold a machine, object, counter and instance, each paired with a bool marking that
 * string as an XPath. The comments list nests OmegaSDKRuleWindowsEventLogComment objects, which
 * serialize as their own contract inside the rule.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using TellaVo;

namespace BelraVio
{
    [DataContract]
    [Serializable]
    public class OmegaSDKRuleWindowsEventLog : OmegaRuleBase
    {
        [DataMember]
        public int method { get; set; }

        [DataMember]
        public string log_name { get; set; }

        [DataMember]
        public string severity { get; set; }

        [DataMember]
        public int ignore_past { get; set; }

        [DataMember]
        public int past_unit { get; set; }

        [DataMember]
        public Nullable<int> event_format { get; set; }

        [DataMember]
        public bool fina { get; set; }

        [DataMember]
        public int filter_option { get; set; }

        [DataMember]
        public string advanced_filter { get; set; }

        /// <summary>
        /// event_id is a string, as is correct_event_id below, so the type does not fix the format
        /// of either.
        /// </summary>
        [DataMember]
        public string event_id { get; set; }

        [DataMember]
        public string event_user { get; set; }

        [DataMember]
        public Nullable<int> event_user_if_condition { get; set; }

        [DataMember]
        public bool event_user_match_case { get; set; }

        [DataMember]
        public bool event_user_match_whole_word { get; set; }

        [DataMember]
        public string event_category { get; set; }

        [DataMember]
        public Nullable<int> event_category_if_condition { get; set; }

        [DataMember]
        public bool event_category_match_case { get; set; }

        [DataMember]
        public bool event_category_match_whole_word { get; set; }

        [DataMember]
        public string event_source { get; set; }

        [DataMember]
        public Nullable<int> event_source_if_condition { get; set; }

        [DataMember]
        public bool event_source_match_case { get; set; }

        [DataMember]
        public bool event_source_match_whole_word { get; set; }
        
        [DataMember]
        public string event_message { get; set; }

        [DataMember]
        public Nullable<int> event_message_if_condition { get; set; }

        [DataMember]
        public bool event_message_match_case { get; set; }

        [DataMember]
        public bool event_message_match_whole_word { get; set; }
        
        /// <summary>
        /// The user XPath group has both user_xpath and user_xpath_value, giving it five members
        /// instead of the four of the other filter groups.
        /// </summary>
        [DataMember]
        public string user_xpath { get; set; }

        [DataMember]
        public string user_xpath_value { get; set; }

        [DataMember]
        public Nullable<int> user_xpath_if_condition { get; set; }

        [DataMember]
        public bool user_xpath_match_case { get; set; }

        [DataMember]
        public bool user_xpath_match_whole_word { get; set; }

        /// <summary>
        /// user_data_index is nullable, so an unset index reads back as null and not 0.
        /// </summary>
        [DataMember]
        public Nullable<int> user_data_index { get; set; }

        [DataMember]
        public string user_data { get; set; }

        [DataMember]
        public Nullable<int> user_data_if_condition { get; set; }

        [DataMember]
        public bool user_data_match_case { get; set; }

        [DataMember]
        public bool user_data_match_whole_word { get; set; }

        /// <summary>
        /// treat_same_events is a plain bool and reads back false when absent.
        /// </summary>
        [DataMember]
        public bool treat_same_events { get; set; }

        [DataMember]
        public Nullable<int> alert_if_more_than { get; set; }

        [DataMember]
        public bool alert_if_no_event { get; set; }

        [DataMember]
        public bool no_alert_if_no_enough_data { get; set; }

        [DataMember]
        public string StartTime { get; set; }

        [DataMember]
        public string EndTime { get; set; }

        [DataMember]
        public string correct_event_id { get; set; }

        //perfdata
        [DataMember]
        public string perfdata_xpath { get; set; }

        /// <summary>
        /// Each perfdata_ string has a matching _is_xpath bool. Renaming or removing one member of
        /// a pair means changing the other to match.
        /// </summary>
        [DataMember]
        public string perfdata_machine { get; set; }

        [DataMember]
        public bool perfdata_machine_is_xpath { get; set; }

        [DataMember]
        public string perfdata_object { get; set; }

        [DataMember]
        public bool perfdata_object_is_xpath { get; set; }

        [DataMember]
        public string perfdata_counter { get; set; }

        [DataMember]
        public bool perfdata_counter_is_xpath { get; set; }

        [DataMember]
        public string perfdata_instance { get; set; }

        [DataMember]
        public bool perfdata_instance_is_xpath { get; set; }
        //end

        [DataMember]
        public bool save_archive_only { get; set; }

        [DataMember]
        public string repository { get; set; }

        /// <summary>
        /// alert_time_option is plain int and reads back as 0 when absent.
        /// </summary>
        [DataMember]
        public int alert_time_option { get; set; }

        /// <summary>
        /// comments reads back as null, not as an empty list, when the input has no comments
        /// member, so code reading it must handle null.
        /// </summary>
        [DataMember]
        public List<OmegaSDKRuleWindowsEventLogComment> comments { get; set; }
    }

    /// <summary>
    /// Each comment pairs an event_id string with its comment text. Nothing here checks that the id
    /// matches the rule's event_id.
    /// </summary>
    [DataContract]
    [Serializable]
    public class OmegaSDKRuleWindowsEventLogComment
    {
        [DataMember]
        public string event_id { get; set; }

        [DataMember]
        public string comment { get; set; }
    }
}
