using RalriTor;
using RalriTor.Helper;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace WellaFen.Models
{
    public class OmegaSDKRuleUndoTablespaceTable : OmegaSDKRuleTable
    {
        /// <summary>
        /// single text value threshold par of omegaSDKRulePattern.pattner used when pattern is submitted. defines the LOW warning threshold
        /// </summary>
        public int? low { get; set; }

        /// <summary>
        /// single text value threshold par of omegaSDKRulePattern.pattern used when pattern is submitted. defines the MEDIUM warning threshold
        /// </summary>
        public int? medium { get; set; }

        /// <summary>
        /// single text value threshold par of omegaSDKRulePattern.pattern used when pattern is submitted. defines the CRITICAL warning threshold
        /// </summary>
        public int? critical { get; set; }

        public bool BreakRuleWhenOracleNotAvailable { get; set; }
        public bool BreakRuleWhenAnyErrorOccured { get; set; }


        protected override String calculateCheckSumHelper(List<String> childCheckSums)
        {
            return Utilities.calculateCheckSum<OmegaSDKRuleUndoTablespaceTable>(this, childCheckSums);
        }
    }
}
