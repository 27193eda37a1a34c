using System;
using System.Collections.Generic;

namespace TorsaTor.Models
{
    /// <summary>
    /// Baseline rule variant describing a file or folder check: location and name matching with
    /// regex options, traversal flags, and optional existence, change, size and time tests, each
    /// with its own comparison settings.
    /// </summary>
    public class OmegaRuleFileTable : OmegaBaselineRuleTable
    {
        public string container { get; set; }
        public string subfolder { get; set; }
        public bool subfolder_match_one { get; set; }
        public bool subfolder_use_regex { get; set; }
        public string object_name { get; set; }
        public bool object_name_use_regex { get; set; }
        public bool object_is_folder { get; set; }
        public bool use_utc { get; set; }
        public bool use_yesterday { get; set; }
        public bool dir_traverse { get; set; }
        public bool ignore_hidden { get; set; }
        public bool latest_only { get; set; }
        public bool fire_individual { get; set; }
        public bool save_sla { get; set; }
        public bool logic_and { get; set; }
        /// <summary>
        /// test_exist and test_object_changed are nullable bools, so each can be true, false or
        /// null.
        /// </summary>
        public Nullable<bool> test_exist { get; set; }
        public bool or_test_object_changed { get; set; }
        public Nullable<bool> test_object_changed { get; set; }
        public int changed_minutes { get; set; }
        public bool test_changed_use_content { get; set; }
        /// <summary>
        /// The size and time tests are nullable ints, while their compare and value fields are
        /// plain ints that always hold a value.
        /// </summary>
        public Nullable<int> test_object_size { get; set; }
        public int size_unit { get; set; }
        public int size_compare { get; set; }
        public int size_value_1 { get; set; }
        /// <summary>
        /// Only the second size value is nullable, so it can stay unset while size_value_1 defaults
        /// to zero.
        /// </summary>
        public Nullable<int> size_value_2 { get; set; }
        public Nullable<int> test_object_time { get; set; }
        public int object_time_compare { get; set; }
        public int object_time_days { get; set; }
        public int object_time_hours { get; set; }
        public int object_time_minutes { get; set; }
        public Nullable<int> save_since_create_time { get; set; }
        public bool save_prd_only { get; set; }

        /// <summary>
        /// Adds no child checksums before calling the shared helper with this object.
        /// </summary>
        protected override String calculateCheckSumHelper(List<String> childCheckSums)
        {
            return RalriTor.Helper.Utilities.calculateCheckSum(this, childCheckSums);
        }
    }
}
