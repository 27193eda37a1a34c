/*
 * Holds the transaction-log-size rule's settings as a subtype of the shared rule table and passes
 * its checksum work to the common helper. It repeats the database-size rule's properties name for
 * name, so both use the same columns from LOW to EXCLUDESPECIFICINSTANCES, and only DISCRIMINATOR
 * 'omegasdkruletransactionlogsize' marks its rows. A renamed property here gets a new upper-case
 * column, which the table must also contain.
 */
using System;
using System.Collections.Generic;
using RalriTor.Helper;

namespace PelvatraOmegaforSQLServer_DATA.Models
{
    public class OmegaSDKRuleTransactionLogSizeTable : RalriTor.OmegaSDKRuleTable
    {
        public int? low { get; set; }
        public int? medium { get; set; }
        public int? critical { get; set; }
        public bool BreakRuleWhenSQLServerNotAvailable { get; set; }
        public bool BreakRuleWhenAnyErrorOccured { get; set; }
        public int? SQLTimeout { get; set; }
        public string SQLDatabaseName { get; set; }
        public string SQLServerInstanceName { get; set; }
        public int? DatabaseOption { get; set; }
        public bool CheckIndividualDB { get; set; }
        public bool ExcludeSumOfDB { get; set; }
        public bool SaveIndividualPerfData { get; set; }
        public bool SavePredictorOnly { get; set; }
        public int? Unit { get; set; }
        public bool SkipRecalculation { get; set; }
        public bool ExcludeLog { get; set; }
        public bool ExcludeSpecifiedDB { get; set; }
        public bool FireAlertForEachDB { get; set; }
        public bool ExcludeSpecificInstances { get; set; }

        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum(this, childCheckSums);
        }
    }
}
