/*
 * Rule settings made only of two boolean flags on top of OmegaSDKRuleTable, with a checksum from
 * the shared helper.
 */
using RalriTor;
using RalriTor.Helper;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace WellaFen.Models
{
    public class OmegaSDKRuleTablespaceOfflineTable : OmegaSDKRuleTable
    {
        public bool BreakRuleWhenOracleNotAvailable { get; set; }
        public bool BreakRuleWhenAnyErrorOccured { get; set; }


        /// <summary>
        /// Passes childCheckSums through unchanged, since this class holds no child rows.
        /// </summary>
        protected override String calculateCheckSumHelper(List<String> childCheckSums)
        {
            return Utilities.calculateCheckSum<OmegaSDKRuleTablespaceOfflineTable>(this, childCheckSums);
        }

    }
}
