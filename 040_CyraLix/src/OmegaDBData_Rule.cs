/*
 * Define three serializable rule types that extend OmegaRuleBase with their own settings and
 * implement IOmegaRulePerfCompare. Every property carries [DataMember], so data-contract
 * serialization and Json.NET, which honours these attributes, both read and write them under their
 * snake_case names. OmegaRuleConvert turns instances into JSON tagged with a type string and
 * rebuilds them from it. The interface methods return fixed values, apart from the LDAP query
 * rule's getCompare, which returns its stored compare setting. Nullable int? members stay null
 * when incoming JSON omits them, while plain int and bool members fall back to 0 and false.
 */
using DrareVel;
using BrireVia;
using TellaVo;
using System;
using System.Runtime.Serialization;

namespace CyraLix
{
    /// <summary>
    /// Holds query settings, two attribute-test groups and five nullable levels; Wrap tags it with
    /// the LDAPQUERY type string, and Unwrap and Convertwrap rebuild it from that string.
    /// </summary>
    [DataContract]
    [Serializable]
    public class OmegaSDKRuleLDAPQuery : OmegaRuleBase, IOmegaRulePerfCompare
    {
        [DataMember]
        public string container { get; set; }
        [DataMember]
        public string group_name { get; set; }
        [DataMember]
        public bool include_nested { get; set; }
        /// <summary>
        /// ignore_past is nullable, so JSON without it leaves null rather than 0, while past_unit
        /// and query_type default to 0.
        /// </summary>
        [DataMember]
        public int? ignore_past { get; set; }
        [DataMember]
        public int past_unit { get; set; }
        [DataMember]
        public int query_type { get; set; }
        [DataMember]
        public int? param_value_1 { get; set; }
        [DataMember]
        public int? param_value_2 { get; set; }

        /// <summary>
        /// The only setting exposed through the interface, via getCompare below; a missing value
        /// deserializes to 0.
        /// </summary>
        [DataMember]
        public int compare { get; set; }
        /// <summary>
        /// Five nullable levels, the same set that the DNS and Active Directory rules carry; each
        /// stays null when not supplied.
        /// </summary>
        [DataMember]
        public int? acceptable_operation { get; set; }
        [DataMember]
        public int? approaching_limit { get; set; }
        [DataMember]
        public int? at_limit { get; set; }
        [DataMember]
        public int? exceed_limit { get; set; }
        [DataMember]
        public int? major_overload { get; set; }
        [DataMember]
        public int ad_type { get; set; }
        [DataMember]
        public string ad_path { get; set; }

        [DataMember]
        public bool append_to_ad_path { get; set; }
        [DataMember] 
        public string class_name_value { get; set; }
        [DataMember]
        public string custom_filter { get; set; }
        [DataMember]
        public bool match_all_nodes { get; set; }
        /// <summary>
        /// First attribute test: attr_1_value_1 is a plain int and defaults to 0, while
        /// attr_1_value_2 may be null; a string value and two match flags sit beside them.
        /// </summary>
        [DataMember]
        public string attr_name_1 { get; set; }
        [DataMember]
        public int compare_1 { get; set; }
        [DataMember]
        public int attr_1_value_1 { get; set; }
        [DataMember]
        public int? attr_1_value_2 { get; set; }
        [DataMember]
        public string attr_1_value { get; set; }
        [DataMember]
        public bool attr_1_match_case { get; set; }
        [DataMember]
        public bool attr_1_match_whole_word { get; set; }
        [DataMember]
        public int? additional_logic { get; set; }

        /// <summary>
        /// Second attribute test, mirroring the first group field for field.
        /// </summary>
        [DataMember]
        public string attr_name_2 { get; set; }
        [DataMember]
        public int compare_2 { get; set; }
        [DataMember]
        public int attr_2_value_1 { get; set; }
        [DataMember]
        public int? attr_2_value_2 { get; set; }
        [DataMember]
        public string attr_2_value { get; set; }
        [DataMember]
        public bool attr_2_match_case { get; set; }
        [DataMember]
        public bool attr_2_match_whole_word { get; set; }
        [DataMember]
        public int attr_mulval { get; set; }
        [DataMember]
        public bool save_prd_only { get; set; }
        [DataMember]
        public bool fina { get; set; }

        #region IOmegaRulePerfCompare
        /// <summary>
        /// Apart from getCompare, these members return constants (null or 0) whatever the settings
        /// hold, so editing the fields above does not change them.
        /// </summary>
        public int? getScale()
        {
            return null;
        }

        public int getCompare()
        {
            return this.compare;
        }

        public int? getValue1()
        {
            return null;
        }

        public int? getValue2()
        {
            return null;
        }

        public int getAlgorithm()
        {
            return 0;
        }

        public int getCalculation()
        {
            return 0;
        }

        public int? getDeltaInterval()
        {
            return null;
        }
        #endregion
    }

    /// <summary>
    /// Holds an object name and type, a response-time flag and the five levels; all of its
    /// interface members return constants, getCompare included.
    /// </summary>
    [DataContract]
    [Serializable]
    public class OmegaSDKRuleDNS : OmegaRuleBase, IOmegaRulePerfCompare
    {
        [DataMember]
        public string object_name { get; set; }
        
        [DataMember]
        public int object_type { get; set; }
        [DataMember]
        public bool test_response_time { get; set; }
        [DataMember]
        public bool save_prd_only { get; set; }

        [DataMember]
        public int? acceptable_operation { get; set; }
        [DataMember] 
        public int? approaching_limit { get; set; }
        [DataMember]
        public int? at_limit { get; set; }
        [DataMember] 
        public int? exceed_limit { get; set; }
        [DataMember]
        public int? major_overload { get; set; }

        #region IOmegaRulePerfCompare
        public int? getScale()
        {
            return null;
        }

        public int getCompare()
        {
            return 0;
        }

        public int? getValue1()
        {
            return null;
        }

        public int? getValue2()
        {
            return null;
        }

        public int getAlgorithm()
        {
            return 0;
        }

        public int getCalculation()
        {
            return 0;
        }

        public int? getDeltaInterval()
        {
            return null;
        }
        #endregion
    }

    /// <summary>
    /// Holds logon settings, a response-time flag and the five levels; like the DNS rule, its
    /// interface members ignore every setting and return null or 0.
    /// </summary>
    [DataContract]
    [Serializable]
    public class OmegaSDKRuleActiveDirectory : OmegaRuleBase, IOmegaRulePerfCompare
    {
        [DataMember]
        public string logon_user { get; set; }
        [DataMember]
        public string password { get; set; }
        [DataMember]
        public bool test_response_time { get; set; }
        [DataMember]
        public bool save_prd_only { get; set; }
        [DataMember]
        public int? acceptable_operation { get; set; }
        [DataMember]
        public int? approaching_limit { get; set; }
        [DataMember]
        public int? at_limit { get; set; }
        [DataMember]
        public int? exceed_limit { get; set; }
        [DataMember]
        public int? major_overload { get; set; }
        #region IOmegaRulePerfCompare
        public int? getScale()
        {
            return null;
        }

        public int getCompare()
        {
            return 0;
        }

        public int? getValue1()
        {
            return null;
        }

        public int? getValue2()
        {
            return null;
        }

        public int getAlgorithm()
        {
            return 0;
        }

        public int getCalculation()
        {
            return 0;
        }

        public int? getDeltaInterval()
        {
            return null;
        }
        #endregion
    }
}
