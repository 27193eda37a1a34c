/*
 * Holds the slow-running trigger rule's settings as a subtype of the shared rule table, under
 * DISCRIMINATOR 'omegasdkruleslowrunningtrigger'. Apart from that value, its rows have the same
 * shape as the slow-running procedure rule's. A property added to one class and not the other gets
 * a column that the other does not write.
 */
using System;
using System.Collections.Generic;
using RalriTor.Helper;

namespace PelvatraOmegaforSQLServer_DATA.Models
{
    public class OmegaSDKRuleSlowRunningTriggerTable : RalriTor.OmegaSDKRuleTable
    {
        public bool BreakRuleWhenSQLServerNotAvailable { get; set; }
        public bool BreakRuleWhenAnyErrorOccured { get; set; }
        public int? SQLTimeout { get; set; }
        public string SQLServerInstanceName { get; set; }
        public string IncludeDBs { get; set; }
        public string ExcludeDBs { get; set; }
        public int? low { get; set; }
        public int? medium { get; set; }
        public int? critical { get; set; }
        public bool SavePredictorOnly { get; set; }
        public int? Unit { get; set; }
        public bool ExcludeSpecificInstances { get; set; }

        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum(this, childCheckSums);
        }
    }
}
