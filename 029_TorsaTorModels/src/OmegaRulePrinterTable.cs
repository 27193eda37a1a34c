using System;
using System.Collections.Generic;

namespace TorsaTor.Models
{
    /// <summary>
    /// Baseline rule variant checking printer conditions: optional queue length and age thresholds
    /// plus one flag per printer problem, such as paper jam, no toner, offline or door open.
    /// </summary>
    public class OmegaRulePrinterTable : OmegaBaselineRuleTable
    {
        /// <summary>
        /// Both queue thresholds are nullable, so either can be unset while every error flag is a
        /// plain boolean.
        /// </summary>
        public Nullable<int> queue_length { get; set; }
        public Nullable<int> queue_minute { get; set; }
        public bool printer_error { get; set; }
        public bool paper_jam { get; set; }
        public bool out_of_paper { get; set; }
        public bool paper_problem { get; set; }
        public bool output_bin_full { get; set; }
        public bool status_not_available { get; set; }
        public bool no_toner { get; set; }
        public bool out_of_memory { get; set; }
        public bool offline { get; set; }
        public bool door_open { get; set; }
        public bool job_blocked { get; set; }
        public bool include_paused_jobs { get; set; }
        public Boolean fina { get; set; }

        /// <summary>
        /// No child rows, so the list and this object go straight to the shared helper.
        /// </summary>
        protected override String calculateCheckSumHelper(List<String> childCheckSums)
        {
            return RalriTor.Helper.Utilities.calculateCheckSum(this, childCheckSums);
        }
    }
}
