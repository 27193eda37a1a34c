/*
 * Holds the SQL logon rule's settings, only the instance name, the timeout and the instance
 * exclusion, as a subtype of the shared rule table. It has no BreakRuleWhen flags, so its rows do
 * not write those columns.
 */
using System;
using System.Collections.Generic;
using RalriTor.Helper;

namespace PelvatraOmegaforSQLServer_DATA.Models
{
    public class OmegaSDKRuleSQLLogonTable : RalriTor.OmegaSDKRuleTable
    {
        public string SQLServerInstanceName { get; set; }
        public Nullable<int> SQLTimeout { get; set; }
        public bool ExcludeSpecificInstances { get; set; }

        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum(this, childCheckSums);
        }
    }
}
