/*
 * Row for one sub-rule of a performance rule: a counter or a formula, with instance, calculation
 * and comparison settings, and a navigation to its OmegaSDKRulePerfTable. Its checksum is added to
 * the parent's by OmegaSDKRulePerfTable.calculateCheckSumHelper.
 */
using System;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using RalriTor.Helper;

namespace RalriTor
{
    public class OmegaSDKRuleOneCounterTable 
    {
        public enum OPT_SUBRULE_TYPE { COUNTER = 0, FORMULA = 1 }
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        public Int32 rank { get; set; }
        /// <summary>
        /// A plain Int32, so nothing here limits it to the OPT_SUBRULE_TYPE values 0 and 1.
        /// </summary>
        public Int32 subrule_type { get; set; }
        public String formula { get; set; }
        public String perf_object { get; set; }
        public String perf_counter { get; set; }
        public Boolean perf_instance_include { get; set; }
        public String perf_instance { get; set; }
        public Boolean instance_use_regexp { get; set; }
        public Int32 algorithm { get; set; }
        public Int32 calculation { get; set; }
        public Int32? delta_interval { get; set; }
        public Int32? scale { get; set; }
        public Int32 compare { get; set; }
        public Int32? value_1 { get; set; }
        public Int32? value_2 { get; set; }
        public String var_name { get; set; }

        public virtual OmegaSDKRulePerfTable parent { get; set; }

        /// <summary>
        /// Passes null for child checksums, since this row has no children of its own.
        /// </summary>
        public String calculateCheckSum() { return Helper.Utilities.calculateCheckSum(this, null); }

    }
}
