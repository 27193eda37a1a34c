/*
 * Holds the query-blocked-process rule's settings as a subtype of the shared rule table. WaitTime
 * is declared by no other rule class here, and because it is nullable an unset value is saved as
 * NULL in WAITTIME.
 */
using System;
using System.Collections.Generic;
using RalriTor.Helper;

namespace PelvatraOmegaforSQLServer_DATA.Models
{
    public class OmegaSDKRuleQueryBlockedProcessTable : RalriTor.OmegaSDKRuleTable
    {
        public bool BreakRuleWhenSQLServerNotAvailable { get; set; }
        public bool BreakRuleWhenAnyErrorOccured { get; set; }
        public int? SQLTimeout { get; set; }
        public string SQLServerInstanceName { get; set; }
        public string SQLDatabaseName { get; set; }
        public int? WaitTime { get; set; }
        public bool ExcludeSpecificInstances { get; set; }

        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum(this, childCheckSums);
        }
    }
}
