using System;
using System.Collections.Generic;

namespace TorsaTor.Models
{
    /// <summary>
    /// Baseline rule variant grouping several AS400 status checks. Each section has its own name or
    /// value, a nullable condition, and case and whole-word flags: active jobs, TCP stack, abnormal
    /// job queue, output queue, subsystem, job queue and system config. The checksum override adds
    /// no children and passes the list straight to the shared helper with this object.
    /// </summary>
    public class OmegaRuleAS400StatusTable : OmegaBaselineRuleTable
    {
        // active job status
        public Nullable<int> active_job_condition { get; set; }
        public string active_job_name { get; set; }
        public bool active_job_match_case { get; set; }
        public bool active_job_match_whole_word { get; set; }
        /// <summary>
        /// active_job_type is a plain int and always holds a value, while job_cpu below is nullable
        /// and may be absent.
        /// </summary>
        public int active_job_type { get; set; }
        public Nullable<int> job_cpu { get; set; }

        // active tcp stack
        public string active_tcp_stack { get; set; }
        public Nullable<int> active_tcp_stack_condition { get; set; }
        public bool active_tcp_stack_match_case { get; set; }
        public bool active_tcp_stack_match_whole_word { get; set; }

        // abnormal job queue
        public string abnormal_job_queue { get; set; }
        public Nullable<int> abnormal_job_queue_condition { get; set; }
        public bool abnormal_job_queue_match_case { get; set; }
        public bool abnormal_job_queue_match_whole_word { get; set; }

        // output queue
        public string output_queue { get; set; }
        public Nullable<int> output_queue_condition { get; set; }
        public bool output_queue_match_case { get; set; }
        public bool output_queue_match_whole_word { get; set; }

        // subsystem and job count
        public string subsystem { get; set; }
        public Nullable<int> subsystem_condition { get; set; }
        public bool subsystem_match_case { get; set; }
        public bool subsystem_match_whole_word { get; set; }
        /// <summary>
        /// Nullable, so the subsystem section can leave its job count limit unset.
        /// </summary>
        public Nullable<int> max_job_count { get; set; }

        // job queue status
        public string job_queue { get; set; }
        public Nullable<int> job_queue_condition { get; set; }
        public bool job_queue_match_case { get; set; }
        public bool job_queue_match_whole_word { get; set; }

        // system config
        public int config_type { get; set; }
        public string config { get; set; }
        public Nullable<int> config_condition { get; set; }
        public bool config_match_case { get; set; }
        public bool config_match_whole_word { get; set; }
        /// <summary>
        /// Negation is held in its own flag next to config_condition instead of being part of the
        /// condition value.
        /// </summary>
        public bool config_is_not { get; set; }
        public string config_value { get; set; }

        /// <summary>
        /// Plain booleans, so both default to false when not set.
        /// </summary>
        public bool fina { get; set; }
        public bool fire_individual { get; set; }

        /// <summary>
        /// Adds no child entries; the list and this object go to the shared helper.
        /// </summary>
        protected override String calculateCheckSumHelper(List<String> childCheckSums)
        {
            return RalriTor.Helper.Utilities.calculateCheckSum(this, childCheckSums);
        }
    }
}
