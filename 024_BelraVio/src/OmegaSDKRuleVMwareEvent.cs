/*
 * Stores the settings of a VMware event rule as a data contract. Unlike the file-log rules, it
 * extends OmegaRuleBase directly, so it declares its own alert, correct, time-window and archive
 * members rather than inheriting them from OmegaSDKRuleFileLog. Matching property names give
 * matching wire names, but a change to one class is not carried to the other. Most filters come as
 * groups of four members sharing a prefix: a string value, a condition number, and match-case and
 * whole-word flags.
 */
using System;
using System.Runtime.Serialization;
using TellaVo;

namespace BelraVio
{
    [DataContract]
    [Serializable]
    public class OmegaSDKRuleVMwareEvent : OmegaRuleBase
    {
        /// <summary>
        /// event_name_if_condition is a plain int, while the user, compute resource, datacenter,
        /// host and vm conditions are Nullable&lt;int&gt;. Only the event name condition therefore
        /// reads back as 0 rather than null when missing.
        /// </summary>
        [DataMember]
        public string event_name { get; set; }

        [DataMember]
        public int event_name_if_condition { get; set; }

        [DataMember]
        public bool event_name_match_case { get; set; }

        [DataMember]
        public bool event_name_match_whole_word { get; set; }

        /// <summary>
        /// severity is a string, not a number, so the type does not fix the set of allowed values.
        /// </summary>
        [DataMember]
        public string severity { get; set; }

        [DataMember]
        public bool is_utc { get; set; }

        [DataMember]
        public bool only_monitored_object { get; set; }

        /// <summary>
        /// The user, compute resource, datacenter, host and vm groups are separate members with
        /// nothing linking them. Adding a setting to one group means adding it to each of the
        /// others by hand.
        /// </summary>
        [DataMember]
        public string user_name { get; set; }

        [DataMember]
        public Nullable<int> user_name_if_condition { get; set; }

        [DataMember]
        public bool user_name_match_case { get; set; }

        [DataMember]
        public bool user_name_match_whole_word { get; set; }

        [DataMember]
        public string computeresource { get; set; }

        [DataMember]
        public Nullable<int> computeresource_if_condition { get; set; }

        [DataMember]
        public bool computeresource_match_case { get; set; }

        [DataMember]
        public bool computeresource_match_whole_word { get; set; }

        [DataMember]
        public string datacenter { get; set; }

        [DataMember]
        public Nullable<int> datacenter_if_condition { get; set; }

        [DataMember]
        public bool datacenter_match_case { get; set; }

        [DataMember]
        public bool datacenter_match_whole_word { get; set; }

        [DataMember]
        public string host { get; set; }

        [DataMember]
        public Nullable<int> host_if_condition { get; set; }

        [DataMember]
        public bool host_match_case { get; set; }

        [DataMember]
        public bool host_match_whole_word { get; set; }

        [DataMember]
        public string vm { get; set; }

        [DataMember]
        public Nullable<int> vm_if_condition { get; set; }

        [DataMember]
        public bool vm_match_case { get; set; }

        [DataMember]
        public bool vm_match_whole_word { get; set; }

        /// <summary>
        /// ignore_past and past_unit are plain int, so a missing value reads back as 0.
        /// </summary>
        [DataMember]
        public int ignore_past { get; set; }

        [DataMember]
        public int past_unit { get; set; }

        [DataMember]
        public Nullable<int> event_format { get; set; }

        [DataMember]
        public bool fina { get; set; }

        // Start Alert Action
        [DataMember]
        public int alert_if_condition { get; set; }

        [DataMember]
        public string alert_contain_value { get; set; }

        [DataMember]
        public bool alert_contain_value_match_case { get; set; }

        [DataMember]
        public bool alert_contain_value_match_whole_word { get; set; }

        // End Alert Action

        //Start Correct Action

        [DataMember]
        public Nullable<int> correct_if_condition { get; set; }

        [DataMember]
        public string correct_contain_value { get; set; }

        [DataMember]
        public bool correct_contain_value_match_case { get; set; }

        [DataMember]
        public bool correct_contain_value_match_whole_word { get; set; }

        /// <summary>
        /// The correct action has a second filter group on correct_event_type_value, next to the
        /// one on correct_contain_value. Each group has its own nullable condition and its own
        /// match flags.
        /// </summary>
        [DataMember]
        public Nullable<int> correct_event_type_if_condition { get; set; }

        [DataMember]
        public string correct_event_type_value { get; set; }

        [DataMember]
        public bool correct_event_type_value_match_case { get; set; }

        [DataMember]
        public bool correct_event_type_value_match_whole_word { get; set; }

        // End Correct Action

        [DataMember]
        public Nullable<int> alert_if_more_than { get; set; }

        /// <summary>
        /// alert_if_no_event and no_alert_if_no_enough_data are separate flags, and nothing here
        /// checks them against each other.
        /// </summary>
        [DataMember]
        public bool alert_if_no_event { get; set; }

        [DataMember]
        public bool no_alert_if_no_enough_data { get; set; }

        [DataMember]
        public string StartTime { get; set; }

        [DataMember]
        public string EndTime { get; set; }

        [DataMember]
        public bool save_archive_only { get; set; }

        [DataMember]
        public string repository { get; set; }

        /// <summary>
        /// alert_time_option is declared last, but with no Order set the serializer writes members
        /// by name, not by their order in the source.
        /// </summary>
        [DataMember]
        public int alert_time_option { get; set; }
    }
}
