/*
 * Holds the settings of a file-log rule as a data contract that the DataContractSerializer can
 * write and read. The [Serializable] attribute also lets formatters based on that attribute handle
 * it. It extends OmegaRuleBase, and the Windows, Linux/Unix and VMware log rule classes here build
 * on it. Its members fall into groups: group indexes, then alert, correct and archive conditions,
 * filters, a time window and archive settings. The class stores values and checks none of them.
 */
using System;
using System.Runtime.Serialization;
using TellaVo;

namespace BelraVio
{
    /// <summary>
    /// Neither DataContract nor DataMember gives a Name or Order. Property names are therefore the
    /// wire names, and the contract namespace follows the CLR namespace. Members are written after
    /// the base class's members, in ordinal name order. Renaming a property or moving the class
    /// changes the form that existing stored data was written in.
    /// </summary>
    [DataContract]
    [Serializable]
    public class OmegaSDKRuleFileLog : OmegaRuleBase
    {
        // Group index
        [DataMember]
        public string group_regex { get; set; }

        /// <summary>
        /// The group indexes are Nullable&lt;int&gt;, so a value missing from the input reads back
        /// as null rather than 0. The deserializer leaves any absent member at its default.
        /// </summary>
        [DataMember]
        public Nullable<int> group_index_id { get; set; }

        [DataMember]
        public Nullable<int> group_index_severity { get; set; }

        [DataMember]
        public Nullable<int> group_index_category { get; set; }

        [DataMember]
        public Nullable<int> group_index_source { get; set; }

        [DataMember]
        public Nullable<int> group_index_user { get; set; }

        [DataMember]
        public Nullable<int> group_index_keyword { get; set; }

        [DataMember]
        public Nullable<int> group_index_message { get; set; }

        /// <summary>
        /// alert_time_option and alert_if_condition are plain int, so an absent value and an
        /// explicit 0 cannot be told apart. The correct_if_condition and archive_if_condition below
        /// are nullable instead.
        /// </summary>
        [DataMember]
        public int alert_time_option { get; set; }

        // Alert Action
        [DataMember]
        public int alert_if_condition { get; set; }

        [DataMember]
        public string alert_contain_value { get; set; }

        [DataMember]
        public bool alert_contain_value_match_case { get; set; }

        [DataMember]
        public bool alert_contain_value_match_whole_word { get; set; }

        // Correct Action
        [DataMember]
        public Nullable<int> correct_if_condition { get; set; }

        [DataMember]
        public string correct_contain_value { get; set; }

        [DataMember]
        public bool correct_contain_value_match_case { get; set; }

        [DataMember]
        public bool correct_contain_value_match_whole_word { get; set; }

        // Archive Action
        [DataMember]
        public Nullable<int> archive_if_condition { get; set; }

        [DataMember]
        public string archive_contain_value { get; set; }

        [DataMember]
        public bool archive_contain_value_match_case { get; set; }

        [DataMember]
        public bool archive_contain_value_match_whole_word { get; set; }

        //Group Filters
        [DataMember]
        public string advanced_filter { get; set; }

        [DataMember]
        public string correct_advanced_filter { get; set; }

        [DataMember]
        public string archive_advanced_filter { get; set; }

        [DataMember]
        public string ps { get; set; }

        /// <summary>
        /// StartTime and EndTime are strings, so no date or time format is enforced when they are
        /// read or written.
        /// </summary>
        [DataMember]
        public string StartTime { get; set; }

        [DataMember]
        public string EndTime { get; set; }

        /// <summary>
        /// save_archive_all and save_archive_only are independent flags; nothing in this class
        /// stops both from being true.
        /// </summary>
        [DataMember]
        public bool save_archive_all { get; set; }

        [DataMember]
        public bool save_archive_only { get; set; }

        [DataMember]
        public string repository { get; set; }
    }
}
