using RalriTor.Helper;
using System;

namespace TorsaTor.Models
{
    /// <summary>
    /// One counter subrule of a performance rule, linked to its parent by mother_uuid and the
    /// parent property. It holds a rank, type, formula, object, counter and instance selection,
    /// calculation settings and a comparison. Its checksum comes from the shared helper applied to
    /// this row alone.
    /// </summary>
    public class OmegaRuleOneCounterTable
    {
        public System.Guid uuid { get; set; }
        public System.Guid mother_uuid { get; set; }
        /// <summary>
        /// Nothing in this class keeps rank values unique or ordered.
        /// </summary>
        public int rank { get; set; }
        public int subrule_type { get; set; }
        public string formula { get; set; }
        public string perf_object { get; set; }
        public string perf_counter { get; set; }
        public bool perf_instance_include { get; set; }
        public string perf_instance { get; set; }
        public bool instance_use_regexp { get; set; }
        public int algorithm { get; set; }
        public int calculation { get; set; }
        public Nullable<int> delta_interval { get; set; }
        public Nullable<int> scale { get; set; }
        public int compare { get; set; }
        /// <summary>
        /// Both comparison values are nullable, so either can be unset while compare is always set.
        /// </summary>
        public Nullable<int> value_1 { get; set; }
        public Nullable<int> value_2 { get; set; }
        public string var_name { get; set; }

        public virtual OmegaRulePerfTable parent { get; set; }

        public string calculateCheckSum()
        {
            return RalriTor.Helper.Utilities.calculateCheckSum(this);
        }
    }
}
