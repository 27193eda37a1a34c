using System;
using System.Collections.Generic;
using RalriTor.Helper;

namespace PelvatraOmegaforSQLServer_DATA.Models
{
    /// <summary>
    /// Holds the SQL job rule's settings as a subtype of the shared rule table and passes its
    /// checksum work to the common helper. Unlike the other rule classes here, it declares its
    /// check options as Nullable&lt;bool&gt;, so those columns can hold NULL as well as true and
    /// false. The two BreakRuleWhen flags and ExcludeSpecificInstances are plain bool and load only
    /// as true or false.
    /// </summary>
    public class OmegaSDKRuleSQLJobTable : RalriTor.OmegaSDKRuleTable
    {
        public string SQLJobName { get; set; }
        public Nullable<bool> CheckFailedJobs { get; set; }
        public string SQLServerInstanceName { get; set; }
        public Nullable<int> SQLTimeout { get; set; }
        public Nullable<bool> CheckCancelledJobs { get; set; }
        public Nullable<bool> CheckUnknownJobs { get; set; }
        public Nullable<bool> CheckSucceededJobs { get; set; }
        public Nullable<bool> CheckProgressingJobs { get; set; }
        public Nullable<bool> IgnoreJobLastRunTime { get; set; }
        public Nullable<int> LastRunTimeType { get; set; }
        public Nullable<int> LastRunTimeTypeValue { get; set; }
        public Nullable<int> LastRunTimeTypeUnit { get; set; }
        public Nullable<bool> CheckJobIsRunning { get; set; }
        /// <summary>
        /// JobRunningHours and JobRunningMinutes are two separate nullable columns, JOBRUNNINGHOURS
        /// and JOBRUNNINGMINUTES.
        /// </summary>
        public Nullable<int> JobRunningHours { get; set; }
        public Nullable<int> JobRunningMinutes { get; set; }
        public Nullable<bool> SaveSLA { get; set; }
        public Nullable<bool> ExcludeDisabledJobs { get; set; }
        public bool BreakRuleWhenSQLServerNotAvailable { get; set; }
        public bool BreakRuleWhenAnyErrorOccured { get; set; }
        public Nullable<int> RuleBrakingCondition { get; set; }
        public bool ExcludeSpecificInstances { get; set; }

        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum(this, childCheckSums);
        }
    }
}
