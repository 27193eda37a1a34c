/*
 * Rule row type derived from OmegaSDKRuleTable that adds a nullable SendTo, a string Target, three
 * optional levels and two flags, and checksums itself through the shared helper.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using RalriTor;
using RalriTor.Helper;

namespace WeltaRo.Models
{
    public class OmegaSDKRuleMailFlowTestTable : OmegaSDKRuleTable
    {
        public Nullable<int> low { get; set; }
        public Nullable<int> medium { get; set; }
        public Nullable<int> critical { get; set; }
        public bool SavePredictorOnly { get; set; }
        public bool Fina { get; set; }
        /// <summary>
        /// Nullable int, so a new instance starts with no SendTo value.
        /// </summary>
        public Nullable<int> SendTo { get; set; }
        public string Target { get; set; }

        protected override String calculateCheckSumHelper(List<String> childCheckSums)
        {
            return Utilities.calculateCheckSum<OmegaSDKRuleMailFlowTestTable>(this, childCheckSums);
        }

    }

}
