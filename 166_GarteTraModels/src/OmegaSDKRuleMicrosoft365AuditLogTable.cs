/*
 * Stores the settings of one Microsoft 365 audit log rule as an OmegaSDKRuleTable subclass. Its
 * filter fields are plain strings, and the checksum comes from passing this object, typed as this
 * class, to the shared helper.
 */
using System;
using System.Collections.Generic;

using RalriTor;
using RalriTor.Helper;

namespace GarteTra.Models
{
    public class OmegaSDKRuleMicrosoft365AuditLogTable : OmegaSDKRuleTable
    {
        /// <summary>
        /// log_type is nullable here, so unlike the non-nullable ignore_past and past_unit it may
        /// be saved as null rather than defaulting to 0.
        /// </summary>
        public int? log_type { get; set; }

        public int ignore_past { get; set; }
        public int past_unit { get; set; }

        public bool fina { get; set; }

        public int? event_format { get; set; }

        public string user_id { get; set; }
        public string client_ip_address { get; set; }
        public string operation { get; set; }
        public string result_status { get; set; }
        public string workload { get; set; }

        public string correct_event_status { get; set; }

        public int? alert_if_more_than { get; set; }
        public bool alert_if_no_event { get; set; }
        public bool no_alert_if_no_enough_data { get; set; }

        public String StartTime { get; set; }
        public String EndTime { get; set; }

        public bool save_archive_only { get; set; }
        public string repository { get; set; }

        public int alert_time_option { get; set; }

        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum<OmegaSDKRuleMicrosoft365AuditLogTable>(this, childCheckSums);
        }
    }
}
