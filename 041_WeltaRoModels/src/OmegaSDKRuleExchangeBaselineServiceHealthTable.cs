/*
 * Rule row type derived from OmegaSDKRuleTable that adds one flag, Fina, and its own checksum
 * override.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using RalriTor;
using RalriTor.Helper;

namespace WeltaRo.Models
{
    public class OmegaSDKRuleExchangeBaselineServiceHealthTable : OmegaSDKRuleTable
    {
        public bool Fina { get; set; }

        /// <summary>
        /// Hands this row and its children's checksums to the shared helper, typed to this class.
        /// </summary>
        protected override String calculateCheckSumHelper(List<String> childCheckSums)
        {
            return Utilities.calculateCheckSum<OmegaSDKRuleExchangeBaselineServiceHealthTable>(this, childCheckSums);
        }

    }

}
