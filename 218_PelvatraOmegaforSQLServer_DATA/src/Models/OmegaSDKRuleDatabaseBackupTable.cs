/*
 * Holds the database-backup rule's settings as a subtype of the shared rule table, with
 * BackupDays, BackupHours and BackupMinutes in three separate nullable columns. Because column
 * names are the property names in capitals, ExcludeSpecifiedDb here and ExcludeSpecifiedDB in the
 * size rules both land in EXCLUDESPECIFIEDDB.
 */
using System;
using System.Collections.Generic;
using RalriTor.Helper;

namespace PelvatraOmegaforSQLServer_DATA.Models
{
    public class OmegaSDKRuleDatabaseBackupTable : RalriTor.OmegaSDKRuleTable
    {
        public bool BreakRuleWhenSQLServerNotAvailable { get; set; }
        public bool BreakRuleWhenAnyErrorOccured { get; set; }
        public Nullable<int> SQLTimeout { get; set; }
        public string SQLDatabaseName { get; set; }
        public string SQLServerInstanceName { get; set; }
        public Nullable<int> BackupDays { get; set; }
        public Nullable<int> BackupHours { get; set; }
        public Nullable<int> BackupMinutes { get; set; }
        public bool ExcludeSpecifiedDb { get; set; }
        public bool ExcludeSpecificInstances { get; set; }

        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum(this, childCheckSums);
        }
    }
}
