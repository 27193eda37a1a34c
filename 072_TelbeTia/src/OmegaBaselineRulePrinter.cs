/*
 * Holds the settings of a print queue rule as a serializable contract with no logic of its own:
 * optional limits on queue length and queue minutes, and one independent flag per printer
 * condition.
 */
using TellaVo;
using System;
using System.Runtime.Serialization;

namespace TelbeTia {
    [Serializable]
    [DataContract]
    /// <summary>
    /// class presenting Omega rule on print queue monitoring
    /// </summary>
    public class OmegaBaselineRulePrinter : OmegaRuleBase {
        /// <summary>
        /// queue_length and queue_minute are nullable, so an unset limit is null rather than 0.
        /// </summary>
        [DataMember]
        public int? queue_length { get; set; }
        [DataMember]
        public int? queue_minute { get; set; }
        [DataMember]
        public bool printer_error { get; set; }

        /// <summary>
        /// Each flag from printer_error to job_blocked is separate, so any mix of conditions can be
        /// set at once.
        /// </summary>
        [DataMember]
        public bool paper_jam { get; set; }

        [DataMember]
        public bool out_of_paper { get; set; }

        [DataMember]
        public bool paper_problem { get; set; }

        [DataMember]
        public bool output_bin_full { get; set; }

        [DataMember]
        public bool status_not_available { get; set; }

        [DataMember]
        public bool no_toner { get; set; }

        [DataMember]
        public bool out_of_memory { get; set; }

        [DataMember]
        public bool offline { get; set; }

        [DataMember]
        public bool door_open { get; set; }

        [DataMember]
        public bool job_blocked { get; set; }
        [DataMember]
        public bool include_paused_jobs { get; set; }
        [DataMember]
        public bool fina { get; set; }
    }
}
