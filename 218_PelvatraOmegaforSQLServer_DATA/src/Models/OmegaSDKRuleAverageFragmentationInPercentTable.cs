/*
 * Holds the average-fragmentation rule's settings as a subtype of the shared rule table and hands
 * its checksum work to the common helper. Its low, medium and critical are double?, unlike the
 * int? thresholds of the other rule classes here, so the mapping stores them in FRAGMENTATION_LOW,
 * FRAGMENTATION_MEDIUM and FRAGMENTATION_CRITICAL instead of LOW, MEDIUM and CRITICAL.
 */
using System;
using System.Collections.Generic;
using RalriTor.Helper;

namespace PelvatraOmegaforSQLServer_DATA.Models
{
    public class OmegaSDKRuleAverageFragmentationInPercentTable : RalriTor.OmegaSDKRuleTable
    {
        public double? low { get; set; }
        public double? medium { get; set; }
        public double? critical { get; set; }
        public bool BreakRuleWhenSQLServerNotAvailable { get; set; }
        public bool BreakRuleWhenAnyErrorOccured { get; set; }
        public int? SQLTimeout { get; set; }
        public string SQLDatabaseName { get; set; }
        public string SQLServerInstanceName { get; set; }
        public int? DatabaseOption { get; set; }
        public bool CheckIndividualDBSpace { get; set; }
        public bool ExcludeSumOfDB { get; set; }
        public bool SaveIndividualPerfData { get; set; }
        public bool SavePredictorOnly { get; set; }
        public int? PageCount { get; set; }
        public int? ScanLevel { get; set; }
        public bool ExcludeSpecificInstances { get; set; }

        /// <summary>
        /// Passes the object itself and the child checksums it was given to the shared helper, and
        /// returns that result unchanged.
        /// </summary>
        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum(this, childCheckSums);
        }
    }
}
