/*
 * Describes a rule on AS400 active jobs, TCP stack, job and output queues, subsystems and
 * configuration, as a serializable contract with no logic. Most checks follow one pattern: a text
 * value, a nullable condition, and two flags for case and whole-word matching. A check whose
 * condition is null can therefore be told apart from one set to 0.
 */
using TellaVo;
using System;
using System.Runtime.Serialization;

namespace TelbeTia {
    [Serializable]
    [DataContract]
    /// <summary>
    /// class presenting Omega rule on AS400 active jobs
    /// </summary>
    public class OmegaBaselineRuleAS400Status : OmegaRuleBase {
        /// <summary>
        /// Members have no explicit Name, so each property name is its serialized name; renaming
        /// one changes that name in serialized data, and data written under the old name will no
        /// longer fill it.
        /// </summary>
        [DataMember]
        public int? active_job_condition { get; set; }
        [DataMember]
        public string active_job_name { get; set; }
        [DataMember]
        public bool active_job_match_case { get; set; }
        [DataMember]
        public bool active_job_match_whole_word { get; set; }
        /// <summary>
        /// active_job_type and config_type are plain ints and are 0 when not set, unlike the
        /// nullable conditions.
        /// </summary>
        [DataMember]
        public int active_job_type { get; set; }
        [DataMember]
        public int? job_cpu { get; set; }
        [DataMember]
        public string active_tcp_stack { get; set; }
        [DataMember]
        public int? active_tcp_stack_condition { get; set; }
        [DataMember]
        public bool active_tcp_stack_match_case { get; set; }
        [DataMember]
        public bool active_tcp_stack_match_whole_word { get; set; }
        [DataMember]
        public string abnormal_job_queue { get; set; }
        [DataMember]
        public int? abnormal_job_queue_condition { get; set; }
        [DataMember]
        public bool abnormal_job_queue_match_case { get; set; }
        [DataMember]
        public bool abnormal_job_queue_match_whole_word { get; set; }
        [DataMember]
        public string output_queue { get; set; }
        [DataMember]
        public int? output_queue_condition { get; set; }
        [DataMember]
        public bool output_queue_match_case { get; set; }
        [DataMember]
        public bool output_queue_match_whole_word { get; set; }
        [DataMember]
        public string subsystem { get; set; }
        [DataMember]
        public int? subsystem_condition { get; set; }
        [DataMember]
        public bool subsystem_match_case { get; set; }
        [DataMember]
        public bool subsystem_match_whole_word { get; set; }
        /// <summary>
        /// max_job_count and job_cpu are nullable, so an unset limit stays null instead of 0.
        /// </summary>
        [DataMember]
        public int? max_job_count { get; set; }
        [DataMember]
        public string job_queue { get; set; }
        [DataMember]
        public int? job_queue_condition { get; set; }
        [DataMember]
        public bool job_queue_match_case { get; set; }
        [DataMember]
        public bool job_queue_match_whole_word { get; set; }
        [DataMember]
        public int? config_condition { get; set; }
        [DataMember]
        public int config_type { get; set; }
        [DataMember]
        public string config { get; set; }
        [DataMember]
        public bool config_match_case { get; set; }
        [DataMember]
        public bool config_match_whole_word { get; set; }
        /// <summary>
        /// config_is_not and config_value extend the config group above; in this class only that
        /// group has such a negation flag and an extra value.
        /// </summary>
        [DataMember]
        public bool config_is_not { get; set; }
        [DataMember]
        public string config_value { get; set; }

        [DataMember]
        public bool fire_individual { get; set; }
        [DataMember]
        public bool fina { get; set; }
    }
}
