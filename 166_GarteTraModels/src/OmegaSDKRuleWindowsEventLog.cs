/*
 * Maps a Windows event log rule and its per-event comment rows. The rule class adds a virtual
 * collection of OmegaSDKRuleWindowsEventLogCommentTable. Its checksum override first appends one
 * checksum per comment to the caller's list, then hands that list and the rule to the shared
 * helper. Each comment computes its own checksum with no children, so the helper receives the rule
 * together with every loaded comment's checksum.
 */
using System;
using System.Collections.Generic;

using RalriTor;
using RalriTor.Helper;

namespace GarteTra.Models
{
    public class OmegaSDKRuleWindowsEventLogTable : OmegaSDKRuleTable
    {
        public int method { get; set; }
        public string log_name { get; set; }
        public string severity { get; set; }
        public int ignore_past { get; set; }
        public int past_unit { get; set; }
        public int? event_format { get; set; }

        public bool fina { get; set; }

        public int filter_option { get; set; }
        public string advanced_filter { get; set; }

        /// <summary>
        /// event_id is a string here, unlike the int? event_id on the file log tables, and
        /// correct_event_id below is a string as well.
        /// </summary>
        public string event_id { get; set; }

        public string event_user { get; set; }
        public int? event_user_if_condition { get; set; }
        public bool event_user_match_case { get; set; }
        public bool event_user_match_whole_word { get; set; }

        public string event_category { get; set; }
        public int? event_category_if_condition { get; set; }
        public bool event_category_match_case { get; set; }
        public bool event_category_match_whole_word { get; set; }

        public string event_source { get; set; }
        public int? event_source_if_condition { get; set; }
        public bool event_source_match_case { get; set; }
        public bool event_source_match_whole_word { get; set; }

        public string event_message { get; set; }
        public int? event_message_if_condition { get; set; }
        public bool event_message_match_case { get; set; }
        public bool event_message_match_whole_word { get; set; }

        /// <summary>
        /// The user_xpath and user_data tests put a path or an index field in front of the usual
        /// value, if-condition and matching flags.
        /// </summary>
        public string user_xpath { get; set; }
        public string user_xpath_value { get; set; }
        public int? user_xpath_if_condition { get; set; }
        public bool user_xpath_match_case { get; set; }
        public bool user_xpath_match_whole_word { get; set; }

        public int? user_data_index { get; set; }
        public string user_data { get; set; }
        public int? user_data_if_condition { get; set; }
        public bool user_data_match_case { get; set; }
        public bool user_data_match_whole_word { get; set; }

        public bool treat_same_events { get; set; }
        public int? alert_if_more_than { get; set; }
        public bool alert_if_no_event { get; set; }
        public bool no_alert_if_no_enough_data { get; set; }

        public String StartTime { get; set; }
        public String EndTime { get; set; }

        public string correct_event_id { get; set; }

        /// <summary>
        /// Four perfdata_* text fields each have an _is_xpath flag beside them; perfdata_xpath
        /// itself has none.
        /// </summary>
        public string perfdata_xpath { get; set; }
        public string perfdata_machine { get; set; }
        public bool perfdata_machine_is_xpath { get; set; }
        public string perfdata_object { get; set; }
        public bool perfdata_object_is_xpath { get; set; }
        public string perfdata_counter { get; set; }
        public bool perfdata_counter_is_xpath { get; set; }
        public string perfdata_instance { get; set; }
        public bool perfdata_instance_is_xpath { get; set; }

        public bool save_archive_only { get; set; }
        public string repository { get; set; }

        public int alert_time_option { get; set; }
        
        /// <summary>
        /// Being virtual lets Entity Framework fill this collection on first access when lazy
        /// loading is on. It stays null when nothing loads it, and the checksum code below allows
        /// for that.
        /// </summary>
        public virtual ICollection<OmegaSDKRuleWindowsEventLogCommentTable> omegasdkrulewindowseventlogcomments { get; set; }

        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            // A null collection contributes nothing, so a rule whose comments were never loaded
            // sends no child checksums to the helper.
            if (omegasdkrulewindowseventlogcomments != null)
            {
                foreach (OmegaSDKRuleWindowsEventLogCommentTable omegasdkrulespecialevent in omegasdkrulewindowseventlogcomments)
                {
                    // Checksums are appended in collection order into the caller's own list, so
                    // that list must be non-null whenever comments exist. For example, comments A
                    // then B yield [A, B], while B then A yield [B, A].
                    childCheckSums.Add(omegasdkrulespecialevent.calculateCheckSum());
                }
            }
            return Utilities.calculateCheckSum<OmegaSDKRuleWindowsEventLogTable>(this, childCheckSums);
        }
    }

    /// <summary>
    /// A comment row tied to one rule through parent. It does not derive from OmegaSDKRuleTable and
    /// offers a public calculateCheckSum instead of the protected override.
    /// </summary>
    public class OmegaSDKRuleWindowsEventLogCommentTable
    {
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }

        public string event_id { get; set; }
        public string comment { get; set; }

        public virtual OmegaSDKRuleWindowsEventLogTable parent { get; set; }

        public string calculateCheckSum()
        {
            // The child list is null because a comment has no children of its own.
            return Utilities.calculateCheckSum<OmegaSDKRuleWindowsEventLogCommentTable>(this, null);
        }
    }
}
