/*
 * Describes a rule on files and directories as a serializable contract. It records where to look
 * (container, subfolder, and an object name with regex flags), how to walk the tree, and which
 * tests to run on existence, change, size and time. The members hold data only, and this type has
 * no logic.
 */
using TellaVo;
using System;
using System.Runtime.Serialization;

namespace TelbeTia {
    [Serializable]
    [DataContract]
    /// <summary>
    /// class presenting Omega rule on file and directory
    /// </summary>
    public class OmegaBaselineRuleFile : OmegaRuleBase {
        [DataMember]
        public string container { get; set; }
        [DataMember]
        public string subfolder { get; set; }
        [DataMember]
        public bool subfolder_use_regex { get; set; }
        [DataMember]
        public bool subfolder_match_one { get; set; }
        [DataMember]
        public string object_name { get; set; }
        [DataMember]
        public bool object_name_use_regex { get; set; }
        [DataMember]
        public bool object_is_folder { get; set; }
        [DataMember]
        public bool use_utc { get; set; }
        [DataMember]
        public bool use_yesterday { get; set; }
        [DataMember]
        public bool dir_traverse { get; set; }
        [DataMember]
        public bool ignore_hidden { get; set; }
        [DataMember]
        public bool latest_only { get; set; }
        [DataMember]
        public bool fire_individual { get; set; }
        [DataMember]
        public bool save_sla { get; set; }
        [DataMember]
        public bool logic_and { get; set; }
        /// <summary>
        /// test_exist and test_object_changed are Nullable&lt;bool&gt;, so each has three states
        /// (null, true and false), where a plain bool would lose the unset case.
        /// </summary>
        [DataMember]
        public Nullable<bool> test_exist { get; set; }
        [DataMember]
        public Nullable<bool> test_object_changed { get; set; }
        [DataMember]
        public bool or_test_object_changed { get; set; }
        [DataMember]
        public int changed_minutes { get; set; }
        [DataMember]
        public bool test_changed_use_content { get; set; }
        /// <summary>
        /// test_object_size and test_object_time are nullable, while their compare, unit and value
        /// members are plain ints that are 0 when not set.
        /// </summary>
        [DataMember]
        public int? test_object_size { get; set; }
        [DataMember]
        public int size_unit { get; set; }
        [DataMember]
        public int size_compare { get; set; }
        [DataMember]
        public int size_value_1 { get; set; }
        [DataMember]
        public int? size_value_2 { get; set; }
        [DataMember]
        public int? test_object_time { get; set; }
        [DataMember]
        public int object_time_compare { get; set; }
        /// <summary>
        /// The age is split over days, hours and minutes in three ints; none is checked or
        /// normalised here, so whatever a caller sets is stored as given.
        /// </summary>
        [DataMember]
        public int object_time_days { get; set; }
        [DataMember]
        public int object_time_hours { get; set; }
        [DataMember]
        public int object_time_minutes { get; set; }
        [DataMember]
        public int? save_since_create_time { get; set; }
        [DataMember]
        public bool save_prd_only { get; set; }
    }
}
