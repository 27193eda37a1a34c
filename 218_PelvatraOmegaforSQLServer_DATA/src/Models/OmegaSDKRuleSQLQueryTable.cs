/*
 * Holds the SQL query rule's settings as a subtype of the shared rule table and passes its
 * checksum work to the common helper. The mapping's naming convention takes its Models namespace
 * from this type, so moving this class to another namespace moves the convention with it.
 */
using System;
using System.Collections.Generic;
using RalriTor.Helper;

namespace PelvatraOmegaforSQLServer_DATA.Models
{
    public class OmegaSDKRuleSQLQueryTable : RalriTor.OmegaSDKRuleTable
    {
        public string StatementToExecute { get; set; }
        public Nullable<int> SQLTimeout { get; set; }
        public string SQLDatabaseName { get; set; }
        public string SQLServerInstanceName { get; set; }
        public string CheckOption { get; set; }
        public Nullable<int> ComparisonColumn { get; set; }
        public Nullable<int> ExecuteOption { get; set; }
        public Nullable<int> PerfColumn { get; set; }
        public string RuleCondition { get; set; }
        public bool BreakRuleWhenSQLServerNotAvailable { get; set; }
        public bool BreakRuleWhenAnyErrorOccured { get; set; }
        public bool IncludeCompleteQueryResult { get; set; }
        public bool SaveFirstRow { get; set; }
        public bool ShowQueryInResult { get; set; }
        public bool ShowResultInTabularFormat { get; set; }
        /// <summary>
        /// Object, Counter and Instance are stored under their names in capitals, in the columns
        /// OBJECT, COUNTER and INSTANCE.
        /// </summary>
        public string Object { get; set; }
        public string Counter { get; set; }
        public string Instance { get; set; }
        public bool ExcludeSpecificInstances { get; set; }
        /// <summary>
        /// AttachCSV, AttachFileName and AttachLimitMB map to ATTACHCSV, ATTACHFILENAME and
        /// ATTACHLIMITMB; the limit is nullable, so it may be saved as NULL.
        /// </summary>
        public bool AttachCSV { get; set; }
        public string AttachFileName { get; set; }
        public Nullable<int> AttachLimitMB { get; set; }
        public bool IgnoreNewRow { get; set; }
        public bool IgnoreRemovedRow { get; set; }
        public bool IgnoreChangedRow { get; set; }
        public bool IgnoreEmptyResult { get; set; }

        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum(this, childCheckSums);
        }
    }
}
