/*
 * Rule row type derived from OmegaSDKRuleTable that stores a connector name, an optional Type and
 * match flags, and computes its checksum through the shared helper.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using RalriTor;
using RalriTor.Helper;

namespace WeltaRo.Models
{
    public class OmegaSDKRuleExchangeTransportConnectorTable : OmegaSDKRuleTable
    {
        public bool Fina { get; set; }
        /// <summary>
        /// Nullable, so a row may leave the type unset.
        /// </summary>
        public Nullable<int> Type { get; set; }
        public string Connector { get; set; }
        public bool Exclude { get; set; }
        public bool UseAsRegExpr { get; set; }

        protected override String calculateCheckSumHelper(List<String> childCheckSums)
        {
            return Utilities.calculateCheckSum<OmegaSDKRuleExchangeTransportConnectorTable>(this, childCheckSums);
        }

    }

}
