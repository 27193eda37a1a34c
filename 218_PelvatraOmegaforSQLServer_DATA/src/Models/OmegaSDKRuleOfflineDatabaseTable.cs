/*
 * Holds the offline-database rule's settings as a subtype of the shared rule table. Its seven
 * properties are the same as the SQL deadlock rule's, so the two share their rule columns and
 * differ only in DISCRIMINATOR, 'omegasdkruleofflinedatabase' against 'omegasdkrulesqldeadlock'.
 */
using System;
using System.Collections.Generic;
using RalriTor.Helper;

namespace PelvatraOmegaforSQLServer_DATA.Models
{
    public class OmegaSDKRuleOfflineDatabaseTable : RalriTor.OmegaSDKRuleTable
    {
        public bool BreakRuleWhenSQLServerNotAvailable { get; set; }
        public bool BreakRuleWhenAnyErrorOccured { get; set; }
        public int? SQLTimeout { get; set; }
        public string SQLDatabaseName { get; set; }
        public string SQLServerInstanceName { get; set; }
        public int? DatabaseOption { get; set; }
        public bool ExcludeSpecificInstances { get; set; }

        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum(this, childCheckSums);
        }
    }
}
