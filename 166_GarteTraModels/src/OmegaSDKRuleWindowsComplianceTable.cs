/*
 * Stores the settings of one Windows compliance rule as an OmegaSDKRuleTable subclass. Most
 * columns are exclusion switches and logon exclusion tests, followed by four archive text tests
 * that share one four-column shape. The class holds no logic beyond the checksum override, which
 * sends this object, typed as this class, and the caller's list to the shared helper.
 */
using System.Collections.Generic;

using RalriTor;
using RalriTor.Helper;

namespace GarteTra.Models
{
    public class OmegaSDKRuleWindowsComplianceTable : OmegaSDKRuleTable
    {
        /// <summary>
        /// The thirteen exclude_* booleans default to false on a new instance, so a row built in
        /// code without setting them has every one cleared.
        /// </summary>
        public bool exclude_account_management { get; set; }
        public bool exclude_computer_management { get; set; }
        public bool exclude_ds_object { get; set; }
        public bool exclude_file_system { get; set; }
        public bool exclude_group_management { get; set; }
        public bool exclude_host_session { get; set; }
        public bool exclude_kerberos_auth { get; set; }
        public bool exclude_logon_logoff { get; set; }
        public bool exclude_nps_operation { get; set; }
        public bool exclude_policy_change { get; set; }
        public bool exclude_process_event { get; set; }
        public bool exclude_system_event { get; set; }
        public bool exclude_task_event { get; set; }

        /// <summary>
        /// ignore_repeat_minutes is nullable, so a rule may store no value at all rather than 0.
        /// </summary>
        public int? ignore_repeat_minutes { get; set; }

        public bool exclude_logon_pelvatra { get; set; }
        public bool exclude_logon_machine { get; set; }
        /// <summary>
        /// exclude_logon_who uses the four-column text test seen elsewhere, while
        /// exclude_logon_where is a bare string with only include_logon_where beside it.
        /// </summary>
        public string exclude_logon_who { get; set; }
        public int? exclude_logon_who_if_condition { get; set; }
        public bool exclude_logon_who_match_case { get; set; }
        public bool exclude_logon_who_match_whole_word { get; set; }

        public bool include_logon_where { get; set; }
        public string exclude_logon_where { get; set; }

        public string advanced_exclude_filter { get; set; }

        public int method { get; set; }
        public int ignore_past { get; set; }
        public int past_unit { get; set; }

        public bool fina { get; set; }

        public bool event_flood { get; set; }
        public bool data_loss { get; set; }

        public bool policy_not_set { get; set; } 

        public bool archive_audit_failure { get; set; }
        /// <summary>
        /// archive_event_id is a string, unlike the int? event_id of the log rule tables, so no
        /// numeric check applies when it is stored.
        /// </summary>
        public string archive_event_id { get; set; }

        /// <summary>
        /// The four archive_event_* tests for user, category, source and message share one shape:
        /// text, a nullable if-condition, and match-case and whole-word flags.
        /// </summary>
        public string archive_event_user { get; set; }
        public int? archive_event_user_if_condition { get; set; }
        public bool archive_event_user_match_case { get; set; }
        public bool archive_event_user_match_whole_word { get; set; }

        public string archive_event_category { get; set; }
        public int? archive_event_category_if_condition { get; set; }
        public bool archive_event_category_match_case { get; set; }
        public bool archive_event_category_match_whole_word { get; set; }

        public string archive_event_source { get; set; }
        public int? archive_event_source_if_condition { get; set; }
        public bool archive_event_source_match_case { get; set; }
        public bool archive_event_source_match_whole_word { get; set; }

        public string archive_event_message { get; set; }
        public int? archive_event_message_if_condition { get; set; }
        public bool archive_event_message_match_case { get; set; }
        public bool archive_event_message_match_whole_word { get; set; }

        public string use_data_xpath { get; set; }

        public string repository { get; set; }        

        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum<OmegaSDKRuleWindowsComplianceTable>(this, childCheckSums);
        }
    }
}
