/*
 * Stores the settings of one VMware event rule as an OmegaSDKRuleTable subclass. Most columns are
 * text filters over event fields, each with its own if-condition and matching flags, plus separate
 * alert and correction tests. The checksum override passes this object and the caller's list to
 * the shared helper under the concrete type.
 */
using System;
using System.Collections.Generic;

using RalriTor;
using RalriTor.Helper;

namespace GarteTra.Models
{
    public class OmegaSDKRuleVMwareEventTable : OmegaSDKRuleTable
    { 
        /// <summary>
        /// event_name and the user, compute resource, datacenter, host and vm filters each pair a
        /// string with an if-condition and two matching flags. Only event_name_if_condition is
        /// non-nullable, so it is always stored.
        /// </summary>
        public string event_name { get; set; }
        public int event_name_if_condition { get; set; }
        public bool event_name_match_case { get; set; }
        public bool event_name_match_whole_word { get; set; }

        public string severity { get; set; }

        /// <summary>
        /// is_utc and only_monitored_object are plain booleans, so they default to false on an
        /// instance created in code.
        /// </summary>
        public bool is_utc { get; set; }
        public bool only_monitored_object { get; set; }

        public string user_name { get; set; }
        public int? user_name_if_condition { get; set; }
        public bool user_name_match_case { get; set; }
        public bool user_name_match_whole_word { get; set; }

        public string computeresource { get; set; }
        public int? computeresource_if_condition { get; set; }
        public bool computeresource_match_case { get; set; }
        public bool computeresource_match_whole_word { get; set; }

        public string datacenter { get; set; }
        public int? datacenter_if_condition { get; set; }
        public bool datacenter_match_case { get; set; }
        public bool datacenter_match_whole_word { get; set; }

        public string host { get; set; }
        public int? host_if_condition { get; set; }
        public bool host_match_case { get; set; }
        public bool host_match_whole_word { get; set; }

        public string vm { get; set; }
        public int? vm_if_condition { get; set; }
        public bool vm_match_case { get; set; }
        public bool vm_match_whole_word { get; set; }                

        public int ignore_past { get; set; }
        public int past_unit { get; set; }

        public int? event_format { get; set; }

        public bool fina { get; set; }

        public int alert_if_condition { get; set; }
        public string alert_contain_value { get; set; }
        public bool alert_contain_value_match_case { get; set; }
        public bool alert_contain_value_match_whole_word { get; set; }

        public int? correct_if_condition { get; set; }
        public string correct_contain_value { get; set; }
        public bool correct_contain_value_match_case { get; set; }
        public bool correct_contain_value_match_whole_word { get; set; }

        /// <summary>
        /// The correct event type test uses the same four-column shape as correct_contain_value, so
        /// a row carries two separate correction conditions.
        /// </summary>
        public int? correct_event_type_if_condition { get; set; }
        public string correct_event_type_value { get; set; }
        public bool correct_event_type_value_match_case { get; set; }
        public bool correct_event_type_value_match_whole_word { get; set; }

        public int? alert_if_more_than { get; set; }
        public bool alert_if_no_event { get; set; }
        public bool no_alert_if_no_enough_data { get; set; }

        public String StartTime { get; set; }
        public String EndTime { get; set; }

        /// <summary>
        /// Unlike the log rule tables, this one has no save_archive_all column and no archive
        /// condition columns; save_archive_only is its only archive flag.
        /// </summary>
        public bool save_archive_only { get; set; }
        public string repository { get; set; }

        public int alert_time_option { get; set; }

        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum<OmegaSDKRuleVMwareEventTable>(this, childCheckSums);
        }
    }
}
