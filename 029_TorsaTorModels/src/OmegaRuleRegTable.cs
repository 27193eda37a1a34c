using System;
using System.Collections.Generic;

namespace TorsaTor.Models
{
    /// <summary>
    /// Baseline rule variant with two parallel registry checks, marked by the suffixes _1 and _2.
    /// Each check has a location, path, value type, nullable comparison, two numeric values and a
    /// string value with match options.
    /// </summary>
    public class OmegaRuleRegTable : OmegaBaselineRuleTable
    {
        public Boolean fina { get; set; }
        /// <summary>
        /// Nullable bool, so how the two checks combine can be null as well as true or false.
        /// </summary>
        public Nullable<Boolean> logic_and { get; set; }

        public int reg_loc_1 { get; set; }
        public string reg_path_1 { get; set; }
        public int reg_type_1 { get; set; }
        public Nullable<int> reg_compare_1 { get; set; }
        /// <summary>
        /// The first numeric value is a plain int, while the second, one line below, is nullable
        /// and can stay unset.
        /// </summary>
        public int reg_numeric_value_1_1 { get; set; }
        public Nullable<int> reg_numeric_value_1_2 { get; set; }
        public string reg_string_value_1 { get; set; }
        public bool match_case_1 { get; set; }
        public bool match_whole_word_1 { get; set; }

        public int reg_loc_2 { get; set; }
        public string reg_path_2 { get; set; }
        public int reg_type_2 { get; set; }
        public Nullable<int> reg_compare_2 { get; set; }
        public int reg_numeric_value_2_1 { get; set; }
        public Nullable<int> reg_numeric_value_2_2 { get; set; }
        public string reg_string_value_2 { get; set; }
        public bool match_case_2 { get; set; }
        public bool match_whole_word_2 { get; set; }

        /// <summary>
        /// Adds no child entries before calling the shared helper.
        /// </summary>
        protected override String calculateCheckSumHelper(List<String> childCheckSums)
        {
            return RalriTor.Helper.Utilities.calculateCheckSum(this, childCheckSums);
        }
    }
}
