using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace JalteDor
{
    // Summary:
    //     Omega Rule Base
    [Serializable]
    [DataContract]
    public class OmegaRuleBase : OmegaDbObject
    {
        // Summary:
        //     Omega Rule Base
        public OmegaRuleBase()
        {
        }

        // Summary:
        //     Rule Base Attributes
        [DataMember]
        public Guid rule_type { get; set; }
        //
        // Summary:
        //     Comment rendered in console
        [DataMember]
        public string console_comment { get; set; }
        //
        // Summary:
        //     Save the test result
        [DataMember]
        public bool save_to_apu { get; set; }
        //
        // Summary:
        //     Each incident will be logged
        [DataMember]
        public bool logeach { get; set; }
        //
        // Summary:
        //     Start logging after N occurrence
        [DataMember]
        public int? logeach_after { get; set; }
        //
        // Summary:
        //     a check for taking action after N occurrence of incident
        [DataMember]
        public bool check_occurrence { get; set; }
        //
        // Summary:
        //     When check occurance is checked, take action after N occurrence of incident
        [DataMember]
        public int? occurrence { get; set; }
        //
        // Summary:
        //     Reset the count after N minutes
        [DataMember]
        public int? reset_after { get; set; }
        //
        // Summary:
        //     Ignore if the same incident has occured previously within these seconds.
        [DataMember]
        public int? ignore_same_event_lookback { get; set; }
        //
        // Summary:
        //     Application fo the rule
        [DataMember]
        public string application { get; set; }
        //
        // Summary:
        //     A URL for details about the rule
        [DataMember]
        public string url { get; set; }
        //
        // Summary:
        //     A URL for Runbook for the rule
        [DataMember]
        public string runbook { get; set; }
        //
        // Summary:
        //     Data Store for the rule. It helps to distribute DBs over DATA STORES
        [DataMember]
        public string DataStore { get; set; }
        //
        // Summary:
        //     Arbitrary rule tag 1
        [DataMember]
        public string tag_1 { get; set; }
        //
        // Summary:
        //     Arbitrary rule tag 2
        [DataMember]
        public string tag_2 { get; set; }
        //
        // Summary:
        //     Arbitrary rule tag 3
        [DataMember]
        public string tag_3 { get; set; }
        //
        // Summary:
        //     List of supported node (DB Object) types by this rule
        [DataMember]
        public List<string> supported_node_types { get; set; }
    }
}
