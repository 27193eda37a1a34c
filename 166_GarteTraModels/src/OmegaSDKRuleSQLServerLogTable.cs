/*
 * Stores the settings of one SQL Server log rule as an OmegaSDKRuleTable subclass made only of
 * auto-properties. Its columns follow the same alert, correct and archive layout as the file log
 * rule tables. The checksum override forwards this object and the caller's list to the shared
 * helper under the concrete type.
 */
using System;
using System.Collections.Generic;

using RalriTor;
using RalriTor.Helper;

namespace GarteTra.Models
{
    public class OmegaSDKRuleSQLServerLogTable : OmegaSDKRuleTable
    {
        /// <summary>
        /// log_type is a non-nullable int, so a rule always stores a number here, 0 when none was
        /// assigned.
        /// </summary>
        public int log_type { get; set; }

        public int ignore_past { get; set; }
        public int past_unit { get; set; }

        public int? event_format { get; set; }

        public int? event_id { get; set; }

        /// <summary>
        /// The alert condition is an int, text and two matching flags. The correct and archive
        /// groups below repeat the shape, but their selectors are nullable.
        /// </summary>
        public int alert_if_condition { get; set; }
        public string alert_contain_value { get; set; }
        public bool alert_contain_value_match_case { get; set; }
        public bool alert_contain_value_match_whole_word { get; set; }

        public int? correct_if_condition { get; set; }
        public string correct_contain_value { get; set; }
        public bool correct_contain_value_match_case { get; set; }
        public bool correct_contain_value_match_whole_word { get; set; }

        public int? archive_if_condition { get; set; }
        public string archive_contain_value { get; set; }
        public bool archive_contain_value_match_case { get; set; }
        public bool archive_contain_value_match_whole_word { get; set; }

        /// <summary>
        /// The three advanced filter strings line up one for one with the alert, correct and
        /// archive condition groups.
        /// </summary>
        public string advanced_filter { get; set; }
        public string correct_advanced_filter { get; set; }
        public string archive_advanced_filter { get; set; }

        public string ps { get; set; }

        public int? alert_if_more_than { get; set; }
        public bool alert_if_no_event { get; set; }
        public bool no_alert_if_no_enough_data { get; set; }

        public String StartTime { get; set; }
        public String EndTime { get; set; }

        public bool save_archive_all { get; set; }
        public bool save_archive_only { get; set; }
        public string repository { get; set; }

        public string group_regex { get; set; }

        public int? group_index_id { get; set; }
        public int? group_index_severity { get; set; }
        public int? group_index_category { get; set; }
        public int? group_index_source { get; set; }
        public int? group_index_user { get; set; }
        public int? group_index_keyword { get; set; }
        public int? group_index_message { get; set; }

        public int alert_time_option { get; set; }

        /// <summary>
        /// Nothing is added to childCheckSums here; the caller's list is forwarded as it is.
        /// </summary>
        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum<OmegaSDKRuleSQLServerLogTable>(this, childCheckSums);
        }
    }
}
