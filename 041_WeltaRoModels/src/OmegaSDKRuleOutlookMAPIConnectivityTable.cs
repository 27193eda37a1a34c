/*
 * Rule row type derived from OmegaSDKRuleTable naming an identity, database and domain controller,
 * with three optional levels and two flags, checksummed through the shared helper.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using RalriTor;
using RalriTor.Helper;

namespace WeltaRo.Models
{
    public class OmegaSDKRuleOutlookMAPIConnectivityTable : OmegaSDKRuleTable
    {
        public Nullable<int> low { get; set; }
        public Nullable<int> medium { get; set; }
        public Nullable<int> critical { get; set; }
        public bool SavePredictorOnly { get; set; }
        public bool Fina { get; set; }
        /// <summary>
        /// Plain strings, null until set; no format is checked here.
        /// </summary>
        public string Identity { get; set; }
        public string Database { get; set; }
        public string DomainController { get; set; }

        /// <summary>
        /// Typed call into the shared checksum helper.
        /// </summary>
        protected override String calculateCheckSumHelper(List<String> childCheckSums)
        {
            return Utilities.calculateCheckSum<OmegaSDKRuleOutlookMAPIConnectivityTable>(this, childCheckSums);
        }

    }

}
