using System;
using System.Collections.Generic;

namespace TorsaTor.Models
{
    public class OmegaRuleAS400PerfTable : OmegaBaselineRuleTable
    {
        public string counter_name { get; set; }
        public string instance_name { get; set; }
        public Nullable<int> instance_condition { get; set; }
        public bool instance_match_case { get; set; }
        public bool instance_match_whole_word { get; set; }
        public Nullable<int> scale { get; set; }

        //There are two types of rule:
        //1. Performance - With the fixed message, like, 85 OK. Doing the comparison by counter only
        //2. Alert - Alert conditions per instance
        public int rule_option { get; set; }

        //for type1 rules
        public Nullable<int> compare { get; set; }
        public Nullable<int> value_1 { get; set; }
        public Nullable<int> value_2 { get; set; }

        //for type2 rules
        public Nullable<int> acceptable_operation { get; set; }
        public Nullable<int> approaching_limit { get; set; }
        public Nullable<int> at_limit { get; set; }
        public Nullable<int> exceed_limit { get; set; }
        public Nullable<int> major_overload { get; set; }

        public bool save_prd_only { get; set; }
        public bool fire_individual { get; set; }
        public bool fina { get; set; }

        protected override String calculateCheckSumHelper(List<String> childCheckSums)
        {
            return RalriTor.Helper.Utilities.calculateCheckSum(this, childCheckSums);
        }
    }
}
