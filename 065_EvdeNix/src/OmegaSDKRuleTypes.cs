/*
 * Defines serializable data-contract rule types for guest tools, datastore visibility and
 * datastore volume checks, plus numeric codes for guest tool version and state. The first two
 * classes only hold settings. The volume rule also exposes its comparison settings through
 * IOmegaRulePerfCompare getters, which turn null or fixed values into defaults.
 */
using System;
using System.Runtime.Serialization;
using TellaVo;
using DrareVel;

namespace EvdeNix
{
    //ENUMERATOR
    public enum TestGuestToolsVersion
    {
        /// <summary>
        /// Each value is a distinct power of two, so several can be combined into one mask, e.g.
        /// 1|4 = 5.
        /// </summary>
        Installed_And_Current = 1,
        Installed_And_Not_Current = 2,
        Not_Installed = 4,
        Installed_And_Not_Managed = 8
    }
    public enum TestGuestToolsState
    {
        /// <summary>
        /// These are powers of two as well (1, 2, 4).
        /// </summary>
        Starting = 1,
        Not_Running = 2,
        Running = 4,
    }
    //ENUMERATOR

    [Serializable]
    [DataContract]
    
    public class OmegaSDKRuleGuestTool : OmegaRuleBase
    {        
        /// <summary>
        /// Nullable, so an unset value stays null instead of reading as 0.
        /// </summary>
        [DataMember]
        public int? test_version { get; set; }

        [DataMember]
        public int? test_state { get; set; }

        [DataMember]
        public int? test_just_boot_minutes { get; set; }
        [DataMember]
        public bool green { get; set; }
        [DataMember]
        public bool yellow { get; set; }
        [DataMember]
        public bool red { get; set; }
        [DataMember]
        public bool gray { get; set; }                
        [DataMember]
        public bool fina { get; set; }
    }
    [Serializable]
    [DataContract]

    public class OmegaSDKRuleDatastoreVisibility : OmegaRuleBase
    {
        [DataMember]
        public string datastore { get; set; }

        [DataMember]
        public int datastore_if_condition { get; set; }

        [DataMember]
        public bool datastore_match_case { get; set; }
        [DataMember]
        public bool datastore_match_whole_word { get; set; }
        
        [DataMember]
        public bool fire_individual { get; set; }
        [DataMember]
        public bool fina { get; set; }
    }

    [Serializable]
    [DataContract]
    public class OmegaSDKRuleDatastoreVolume : OmegaPerfRuleBase, IOmegaRulePerfCompare
    {
        [DataMember]
        public string datastore { get; set; }

        [DataMember]
        public int datastore_if_condition { get; set; }

        [DataMember]
        public bool datastore_match_case { get; set; }
        [DataMember]
        public bool datastore_match_whole_word { get; set; }
        [DataMember]
        public int counter { get; set; }
        [DataMember]
        public bool test_delta { get; set; }

        [DataMember]
        public bool only_monitored_object { get; set; }
        [DataMember]
        public bool ignore_offline { get; set; }
        [DataMember]
        public bool fire_individual { get; set; }
        [DataMember]
        public bool fina { get; set; }

        /// <summary>
        /// Passes the inherited scale through unchanged; getValue1 and getValue2 do the same for
        /// value_1 and value_2.
        /// </summary>
        public int? getScale()
        {
            return scale;
        }

        /// <summary>
        /// A null compare becomes 0, so callers always get a plain int.
        /// </summary>
        public int getCompare()
        {
            return (compare ?? 0);
        }

        public int? getValue1()
        {
            return value_1;
        }

        public int? getValue2()
        {
            return value_2;
        }

        /// <summary>
        /// Always 0, whatever the rule's settings; getCalculation does the same.
        /// </summary>
        public int getAlgorithm()
        {
            return 0;
        }

        public int getCalculation()
        {
            return 0;
        }

        /// <summary>
        /// Maps the test_delta flag to an interval: true gives 1, false gives null.
        /// </summary>
        public int? getDeltaInterval()
        {
            return ( test_delta ? 1 : (int?)null);
        }
    }
}
