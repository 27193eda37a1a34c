/*
 * Rule row type derived from OmegaSDKRuleTable holding a queue name, three optional levels and
 * several boolean switches, with a checksum computed by the shared generic helper.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using RalriTor;
using RalriTor.Helper;

namespace WeltaRo.Models
{
    public class OmegaSDKRuleExchangeTransportQueueTable : OmegaSDKRuleTable
    {
        /// <summary>
        /// The three levels are nullable ints, so each may be absent independently of the others.
        /// </summary>
        public Nullable<int> low { get; set; }
        public Nullable<int> medium { get; set; }
        public Nullable<int> critical { get; set; }
        public bool SavePredictorOnly { get; set; }
        public bool Fina { get; set; }
        public string Queue { get; set; }
        public bool FailRetry { get; set; }
        public bool Exclude { get; set; }
        public bool UseAsRegExpr { get; set; }

        protected override String calculateCheckSumHelper(List<String> childCheckSums)
        {
            return Utilities.calculateCheckSum<OmegaSDKRuleExchangeTransportQueueTable>(this, childCheckSums);
        }

    }

}
