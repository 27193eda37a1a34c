/*
 * Three entity classes derive from OmegaSDKRuleTable, and each holds, as public properties, the
 * settings for one kind of rule: an LDAP query, DNS or Active Directory. Each class overrides
 * calculateCheckSumHelper with the same one-line pattern. The override hands the object itself and
 * the checksums of its child records to Utilities.calculateCheckSum, and returns that result as it
 * is.
 */
using RalriTor;
using RalriTor.Helper;
using System.Collections.Generic;

namespace RenvaRix.Models
{
    /// <summary>
    /// The rule settings come in two numbered attribute blocks, one with suffix 1 and one with
    /// suffix 2. Each block has a name, a compare code, values and match flags.
    /// </summary>
    public class OmegaSDKRuleLDAPQueryTable : OmegaSDKRuleTable
    {
        public string container { get; set; }
        public string group_name { get; set; }
        public bool include_nested { get; set; }
        /// <summary>
        /// ignore_past is nullable, so it can be left unset, but past_unit is a plain int and reads
        /// as 0 when it is never assigned.
        /// </summary>
        public int? ignore_past { get; set; }
        public int past_unit { get; set; }
        public int query_type { get; set; }
        public int? param_value_1 { get; set; }
        public int? param_value_2 { get; set; }
        public int compare { get; set; }
        public int? acceptable_operation { get; set; }
        public int? approaching_limit { get; set; }
        public int? at_limit { get; set; }
        public int? exceed_limit { get; set; }
        public int? major_overload { get; set; }
        public int ad_type { get; set; }
        public string ad_path { get; set; }
        public bool append_to_ad_path { get; set; }
        public string class_name_value { get; set; }
        public string custom_filter { get; set; }
        public bool match_all_nodes { get; set; }
        public string attr_name_1 { get; set; }
        public int compare_1 { get; set; }
        /// <summary>
        /// attr_1_value_1 is not nullable, so an unset value reads as 0 and can't be told apart
        /// from a real 0. attr_1_value_2 can hold null.
        /// </summary>
        public int attr_1_value_1 { get; set; }
        public int? attr_1_value_2 { get; set; }
        public string attr_1_value { get; set; }
        public bool attr_1_match_case { get; set; }
        public bool attr_1_match_whole_word { get; set; }
        public int? additional_logic { get; set; }
        public string attr_name_2 { get; set; }
        public int compare_2 { get; set; }
        /// <summary>
        /// The same rule holds here: an unset attr_2_value_1 reads as 0, while attr_2_value_2 can
        /// be null.
        /// </summary>
        public int attr_2_value_1 { get; set; }
        public int? attr_2_value_2 { get; set; }
        public string attr_2_value { get; set; }
        public bool attr_2_match_case { get; set; }
        public bool attr_2_match_whole_word { get; set; }
        public int attr_mulval { get; set; }
        public bool save_prd_only { get; set; }
        public bool fina { get; set; }

        /// <summary>
        /// The type argument names this class rather than the base class. childCheckSums is passed
        /// on exactly as it was received.
        /// </summary>
        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum<OmegaSDKRuleLDAPQueryTable>(this, childCheckSums);
        }
    }
    public class OmegaSDKRuleDNSTable : OmegaSDKRuleTable
    {
        public string object_name { get; set; }
        public int object_type { get; set; }
        public bool test_response_time { get; set; }
        public bool save_prd_only { get; set; }
        /// <summary>
        /// The five nullable thresholds from acceptable_operation to major_overload appear with the
        /// same names in all three classes.
        /// </summary>
        public int? acceptable_operation { get; set; }
        public int? approaching_limit { get; set; }
        public int? at_limit { get; set; }
        public int? exceed_limit { get; set; }
        public int? major_overload { get; set; }

        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum<OmegaSDKRuleDNSTable>(this, childCheckSums);
        }
    }
    public class OmegaSDKRuleActiveDirectoryTable : OmegaSDKRuleTable
    {
        public string logon_user { get; set; }
        public string password { get; set; }
        public bool test_response_time { get; set; }
        public bool save_prd_only { get; set; }
        public int? acceptable_operation { get; set; }
        public int? approaching_limit { get; set; }
        public int? at_limit { get; set; }
        public int? exceed_limit { get; set; }
        public int? major_overload { get; set; }

        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum<OmegaSDKRuleActiveDirectoryTable>(this, childCheckSums);
        }
    }
}
