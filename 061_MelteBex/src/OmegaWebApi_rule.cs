/*
 * Persists five kinds of monitoring rule definitions by name and returns the Guid of the stored
 * row. Each Save method opens its own database context for the audit user and looks up any rule
 * with the same name. It then either updates that row through a field-copying callback or builds a
 * new table object and adds it. A name already in use blocks an insert request, and a name held by
 * a rule of another table type blocks any save. A write count of zero or less becomes a
 * MyUserException, and the context is disposed in a finally block whether the method returns or
 * throws.
 */
namespace MelteBex {
    using System;
    using System.Linq.Expressions;
    using DrareVel;
    using TellaVo;
    using PelsaLio;
    using PelvatraOmegaforSQLServer_DATA.Models;
    using TaltaDex;
    using QuaveDex;
    using log4net;

    /// <summary>
    /// OmegaWebApi's rule relates functions
    /// </summary>
    public partial class OmegaWebApi : MyMarshalByRefObject, OmegaWebApiInterface{

        /// <summary>
        /// Saves a database size rule. When insert is true the name must be free. When insert is
        /// false an existing row is updated, but an absent name still falls through to the insert
        /// branch. For example, insert=true with the name present throws the duplicate error;
        /// insert=false with the name present updates; either flag with the name absent adds a new
        /// row.
        /// </summary>
        private Guid SaveDatabaseSizeRule(OmegaSDKRuleDatabaseSize rule, bool insert, OmegaDbAuditUser auditUser) {
            Guid ruleID;

            // The context is created here and released only in the finally block below, so every
            // exit, including the thrown MyUserExceptions, disposes it. GetDbAuditUser is called
            // again for the Update and Add calls rather than reusing this result.
            var dbContext = PelvatraOmegaforSQLServer_COPIA.GetDbContext(GetDbAuditUser(auditUser));
            try {
                RalriTor.OmegaSDKRuleTable existingRule;

                // The bare rethrow keeps the original exception and stack trace, so a failed
                // lookup leaves the method before any write is attempted.
                try {
                    existingRule = dbContext.GetRuleByName(rule.name);
                }
                catch {
                    throw;
                }

                // Only an explicit insert request rejects an existing name; an update request with
                // the same name is the normal path.
                if (insert && (existingRule != null)) {
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);
                }

                if (existingRule != null) {
                    // The lookup is by name across all rule types. A name owned by a rule of
                    // another table type stops the save here, so the update below never runs
                    // against that row.
                    if (!(existingRule is PelvatraOmegaforSQLServer_DATA.Models.OmegaSDKRuleDatabaseSizeTable)) {
                        throw new MyUserException("Rule type does not match existing record");
                    }

                    // Update receives the concrete table type, the base rule table type, a
                    // callback that copies the incoming values onto the row, and a predicate that
                    // selects the row by name. A return value of zero or less means nothing was
                    // written and is reported as a failed update.
                    if (PelvatraOmegaforSQLServer_COPIA.Update<OmegaSDKRuleDatabaseSizeTable, RalriTor.OmegaSDKRuleTable>(
                                dbContext,
                                (ctx, rc) => {
                                    // The shared base fields are copied first, so if that helper
                                    // sets any field also assigned below, the explicit assignment
                                    // that follows is the value that gets stored.
                                    rc.AssignOmegaRuleBaseTable(rule);
                                    rc.low = rule.low;
                                    rc.medium = rule.medium;
                                    rc.critical = rule.critical;
                                    rc.BreakRuleWhenSQLServerNotAvailable = rule.BreakRuleWhenSQLServerNotAvailable;  
                                    rc.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;  
                                    rc.SQLTimeout = rule.SQLTimeout;  
                                    rc.SQLDatabaseName = rule.SQLDatabaseName;  
                                    rc.SQLServerInstanceName = rule.SQLServerInstanceName;  
                                    rc.DatabaseOption = rule.DatabaseOption;  
                                    rc.CheckIndividualDB = rule.CheckIndividualDB;  
                                    rc.ExcludeSumOfDB = rule.ExcludeSumOfDB;  
                                    rc.SaveIndividualPerfData = rule.SaveIndividualPerfData;  
                                    rc.SavePredictorOnly = rule.SavePredictorOnly;  
                                    rc.Unit= rule.Unit;
                                    rc.SkipRecalculation = rule.SkipRecalculation;
            						rc.ExcludeLog = rule.ExcludeLog;
                                    rc.ExcludeSpecifiedDB = rule.ExcludeSpecifiedDB;
            						rc.FireAlertForEachDB = rule.FireAlertForEachDB;
            						rc.ExcludeSpecificInstances = rule.ExcludeSpecificInstances;
                                },
                                m => m.name == rule.name,
                                GetDbAuditUser(auditUser), false) <= 0) {
                        throw new MyUserException("Failed to update rule definition");
                    }

                    // The returned id comes from the row found by the earlier lookup, not from the
                    // object handed to the update callback.
                    ruleID = existingRule.uuid;
                }
                else {
                    // For a new rule the name is set before the other fields. headerRecord and rc
                    // refer to the same object, so assignments through either end up on the record
                    // passed to Add.
                    OmegaSDKRuleDatabaseSizeTable headerRecord = new OmegaSDKRuleDatabaseSizeTable();
                    headerRecord.name = rule.name;

                    OmegaSDKRuleDatabaseSizeTable rc = headerRecord;

                    // This field list mirrors the one in the update callback. A field added to
                    // only one of them would be saved on insert but left unchanged on update, or
                    // the reverse.
                    rc.AssignOmegaRuleBaseTable(rule); 
                    rc.low = rule.low;  
                    rc.medium = rule.medium;  
                    rc.critical = rule.critical;  
                    rc.BreakRuleWhenSQLServerNotAvailable = rule.BreakRuleWhenSQLServerNotAvailable;  
                    rc.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;  
                    rc.SQLTimeout = rule.SQLTimeout;  
                    rc.SQLDatabaseName = rule.SQLDatabaseName;  
                    rc.SQLServerInstanceName = rule.SQLServerInstanceName;  
                    rc.DatabaseOption = rule.DatabaseOption;  
                    rc.CheckIndividualDB = rule.CheckIndividualDB;  
                    rc.ExcludeSumOfDB = rule.ExcludeSumOfDB;  
                    rc.SaveIndividualPerfData = rule.SaveIndividualPerfData;  
                    rc.SavePredictorOnly = rule.SavePredictorOnly;  
                    rc.Unit= rule.Unit;
                    rc.SkipRecalculation = rule.SkipRecalculation;
		            rc.ExcludeLog = rule.ExcludeLog;
                    rc.ExcludeSpecifiedDB = rule.ExcludeSpecifiedDB;
		            rc.FireAlertForEachDB = rule.FireAlertForEachDB;
		            rc.ExcludeSpecificInstances = rule.ExcludeSpecificInstances;

                    // Add reports how many rows it wrote; zero or less aborts with a
                    // MyUserException, and the id is never read.
                    if (PelvatraOmegaforSQLServer_COPIA.Add<OmegaSDKRuleDatabaseSizeTable>(dbContext, rc, GetDbAuditUser(auditUser)) <= 0) {
                        throw new MyUserException("Failed to insert new rule definition");
                    }

                    // The id is read from the object only after Add has returned, so the caller
                    // receives whatever value the table object holds at that point.
                    ruleID = rc.uuid;
                }

                return ruleID;
            }
            finally {
                // The null check keeps the finally block from throwing if no context was obtained.
                if (dbContext != null) {
                    dbContext.Dispose();
                }
            }
        }


        /// <summary>
        /// Follows the same lookup, duplicate check, type check and update-or-insert sequence as
        /// the database size save. It copies the identical set of threshold, SQL and exclusion
        /// fields, but onto the transaction log size table type.
        /// </summary>
        private Guid SaveTransactionLogSizeRule(OmegaSDKRuleTransactionLogSize rule, bool insert, OmegaDbAuditUser auditUser) {
            Guid ruleID;

            var dbContext = PelvatraOmegaforSQLServer_COPIA.GetDbContext(GetDbAuditUser(auditUser));
            try {
                RalriTor.OmegaSDKRuleTable existingRule;

                try {
                    existingRule = dbContext.GetRuleByName(rule.name);
                }
                catch {
                    throw;
                }

                // As above, the duplicate check applies only when insert is true.
                if (insert && (existingRule != null)) {
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);
                }

                if (existingRule != null) {
                    // A name held by any other rule type, including a database size rule, blocks
                    // this save.
                    if (!(existingRule is PelvatraOmegaforSQLServer_DATA.Models.OmegaSDKRuleTransactionLogSizeTable)) {
                        throw new MyUserException("Rule type does not match existing record");
                    }

                    // Failure is detected only through the returned count, with the row matched by
                    // rule name as in the other save methods.
                    if (PelvatraOmegaforSQLServer_COPIA.Update<OmegaSDKRuleTransactionLogSizeTable, RalriTor.OmegaSDKRuleTable>(
                                dbContext,
                                (ctx, rc) => {
                                    rc.AssignOmegaRuleBaseTable(rule);
                                    rc.low = rule.low;
                                    rc.medium = rule.medium;
                                    rc.critical = rule.critical;
                                    rc.BreakRuleWhenSQLServerNotAvailable = rule.BreakRuleWhenSQLServerNotAvailable;  
                                    rc.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;  
                                    rc.SQLTimeout = rule.SQLTimeout;  
                                    rc.SQLDatabaseName = rule.SQLDatabaseName;  
                                    rc.SQLServerInstanceName = rule.SQLServerInstanceName;  
                                    rc.DatabaseOption = rule.DatabaseOption;  
                                    rc.CheckIndividualDB = rule.CheckIndividualDB;  
                                    rc.ExcludeSumOfDB = rule.ExcludeSumOfDB;  
                                    rc.SaveIndividualPerfData = rule.SaveIndividualPerfData;  
                                    rc.SavePredictorOnly = rule.SavePredictorOnly;  
                                    rc.Unit= rule.Unit;
                                    rc.SkipRecalculation = rule.SkipRecalculation;
            						rc.ExcludeLog = rule.ExcludeLog;
                                    rc.ExcludeSpecifiedDB = rule.ExcludeSpecifiedDB;
            						rc.FireAlertForEachDB = rule.FireAlertForEachDB;
            						rc.ExcludeSpecificInstances = rule.ExcludeSpecificInstances;
                                },
                                m => m.name == rule.name,
                                GetDbAuditUser(auditUser), false) <= 0) {
                        throw new MyUserException("Failed to update rule definition");
                    }

                    // The id comes from the existing row found by name.
                    ruleID = existingRule.uuid;
                }
                else {
                    OmegaSDKRuleTransactionLogSizeTable headerRecord = new OmegaSDKRuleTransactionLogSizeTable();
                    headerRecord.name = rule.name;

                    // The assignments below match the update callback field for field, so a new
                    // row and an updated row carry the same values.
                    OmegaSDKRuleTransactionLogSizeTable rc = headerRecord;
                    rc.AssignOmegaRuleBaseTable(rule); 
                    rc.low = rule.low;  
                    rc.medium = rule.medium;  
                    rc.critical = rule.critical;  
                    rc.BreakRuleWhenSQLServerNotAvailable = rule.BreakRuleWhenSQLServerNotAvailable;  
                    rc.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;  
                    rc.SQLTimeout = rule.SQLTimeout;  
                    rc.SQLDatabaseName = rule.SQLDatabaseName;  
                    rc.SQLServerInstanceName = rule.SQLServerInstanceName;  
                    rc.DatabaseOption = rule.DatabaseOption;  
                    rc.CheckIndividualDB = rule.CheckIndividualDB;  
                    rc.ExcludeSumOfDB = rule.ExcludeSumOfDB;  
                    rc.SaveIndividualPerfData = rule.SaveIndividualPerfData;  
                    rc.SavePredictorOnly = rule.SavePredictorOnly;  
                    rc.Unit= rule.Unit;
                    rc.SkipRecalculation = rule.SkipRecalculation;
		            rc.ExcludeLog = rule.ExcludeLog;
                    rc.ExcludeSpecifiedDB = rule.ExcludeSpecifiedDB;
		            rc.FireAlertForEachDB = rule.FireAlertForEachDB;
		            rc.ExcludeSpecificInstances = rule.ExcludeSpecificInstances;

                    // On the insert path, a write count of zero or less is reported as a failed
                    // insert before any id is returned.
                    if (PelvatraOmegaforSQLServer_COPIA.Add<OmegaSDKRuleTransactionLogSizeTable>(dbContext, rc, GetDbAuditUser(auditUser)) <= 0) {
                        throw new MyUserException("Failed to insert new rule definition");
                    }

                    ruleID = rc.uuid;
                }

                return ruleID;
            }
            finally {
                // Disposal happens after ruleID has been computed, so the returned Guid is already
                // captured when the context is released.
                if (dbContext != null) {
                    dbContext.Dispose();
                }
            }
        }

        /// <summary>
        /// Blocked process rules carry no low, medium or critical thresholds and no
        /// database-selection options. Besides the base fields and SQL connection settings, they
        /// store WaitTime and the instance exclusion setting.
        /// </summary>
        private Guid SaveQueryBlockedProcessRule(OmegaSDKRuleQueryBlockedProcess rule, bool insert, OmegaDbAuditUser auditUser) {
            Guid ruleID;

            var dbContext = PelvatraOmegaforSQLServer_COPIA.GetDbContext(GetDbAuditUser(auditUser));
            try {
                RalriTor.OmegaSDKRuleTable existingRule;

                try {
                    existingRule = dbContext.GetRuleByName(rule.name);
                }
                catch {
                    throw;
                }

                // Duplicate names are rejected only for inserts.
                if (insert && (existingRule != null)) {
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);
                }

                if (existingRule != null) {
                    // The existing row must be a blocked process table; a name taken by any other
                    // rule type fails here.
                    if (!(existingRule is PelvatraOmegaforSQLServer_DATA.Models.OmegaSDKRuleQueryBlockedProcessTable)) {
                        throw new MyUserException("Rule type does not match existing record");
                    }

                    // After the base fields, the update callback copies seven values: the two
                    // break flags, the timeout, the instance and database names, WaitTime and
                    // ExcludeSpecificInstances.
                    if (PelvatraOmegaforSQLServer_COPIA.Update<OmegaSDKRuleQueryBlockedProcessTable, RalriTor.OmegaSDKRuleTable>(
                                dbContext,
                                (ctx, rc) => {
                                    rc.AssignOmegaRuleBaseTable(rule);
                                    rc.BreakRuleWhenSQLServerNotAvailable = rule.BreakRuleWhenSQLServerNotAvailable;  
                                    rc.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;  
                                    rc.SQLTimeout = rule.SQLTimeout;  
                                    rc.SQLServerInstanceName = rule.SQLServerInstanceName;  
                                    rc.SQLDatabaseName = rule.SQLDatabaseName;  
                                    rc.WaitTime = rule.WaitTime;
            						rc.ExcludeSpecificInstances = rule.ExcludeSpecificInstances;
                                },
                                m => m.name == rule.name,
                                GetDbAuditUser(auditUser), false) <= 0) {
                        throw new MyUserException("Failed to update rule definition");
                    }

                    // The id comes from the row located by name before the update.
                    ruleID = existingRule.uuid;
                }
                else {
                    OmegaSDKRuleQueryBlockedProcessTable headerRecord = new OmegaSDKRuleQueryBlockedProcessTable();
                    headerRecord.name = rule.name;

                    OmegaSDKRuleQueryBlockedProcessTable rc = headerRecord;
                    // The insert path assigns the same seven values as the update callback,
                    // keeping new and updated rows consistent.
                    rc.AssignOmegaRuleBaseTable(rule); 
                    rc.BreakRuleWhenSQLServerNotAvailable = rule.BreakRuleWhenSQLServerNotAvailable;  
                    rc.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;  
                    rc.SQLTimeout = rule.SQLTimeout;  
                    rc.SQLServerInstanceName = rule.SQLServerInstanceName;  
                    rc.SQLDatabaseName = rule.SQLDatabaseName;  
                    rc.WaitTime = rule.WaitTime;
        			rc.ExcludeSpecificInstances = rule.ExcludeSpecificInstances;

                    // Add must report at least one written row, or the insert is treated as
                    // failed.
                    if (PelvatraOmegaforSQLServer_COPIA.Add<OmegaSDKRuleQueryBlockedProcessTable>(dbContext, rc, GetDbAuditUser(auditUser)) <= 0) {
                        throw new MyUserException("Failed to insert new rule definition");
                    }

                    ruleID = rc.uuid;
                }

                return ruleID;
            }
            finally {
                if (dbContext != null) {
                    // The context is released on every exit from the method, including the
                    // MyUserExceptions thrown above.
                    dbContext.Dispose();
                }
            }
        }

        /// <summary>
        /// Runaway process rules store two break flags for CPU and time, along with CPUThreshold,
        /// RunAwayThreshold and RunAwayThresholdUnit. They also store the same SQL connection
        /// settings and instance exclusion as the blocked process rule.
        /// </summary>
        private Guid SaveQueryRunawayProcessRule(OmegaSDKRuleQueryRunawayProcess rule, bool insert, OmegaDbAuditUser auditUser) {
            Guid ruleID;

            var dbContext = PelvatraOmegaforSQLServer_COPIA.GetDbContext(GetDbAuditUser(auditUser));
            try {
                RalriTor.OmegaSDKRuleTable existingRule;

                try {
                    existingRule = dbContext.GetRuleByName(rule.name);
                }
                catch {
                    throw;
                }

                // An insert request with a name already present in any rule type is refused before
                // the type check.
                if (insert && (existingRule != null)) {
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);
                }

                if (existingRule != null) {
                    // A runaway query rule is a different table type, so its name cannot be reused
                    // here.
                    if (!(existingRule is PelvatraOmegaforSQLServer_DATA.Models.OmegaSDKRuleQueryRunawayProcessTable)) {
                        throw new MyUserException("Rule type does not match existing record");
                    }

                    // The row is matched by name. The callback copies the base fields, then the
                    // connection settings, then the CPU and time threshold values.
                    if (PelvatraOmegaforSQLServer_COPIA.Update<OmegaSDKRuleQueryRunawayProcessTable, RalriTor.OmegaSDKRuleTable>(
                                dbContext,
                                (ctx, rc) => {
                                    rc.AssignOmegaRuleBaseTable(rule);
                                    rc.BreakRuleWhenSQLServerNotAvailable = rule.BreakRuleWhenSQLServerNotAvailable;  
                                    rc.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;  
                                    rc.SQLTimeout = rule.SQLTimeout;  
                                    rc.SQLServerInstanceName = rule.SQLServerInstanceName;  
                                    rc.SQLDatabaseName = rule.SQLDatabaseName;  
                                    rc.BreakRuleWhenCPUExceedsThreshold = rule.BreakRuleWhenCPUExceedsThreshold;  
                                    rc.BreakRuleWhenTimeExceedsThreshold = rule.BreakRuleWhenTimeExceedsThreshold;  
                                    rc.CPUThreshold = rule.CPUThreshold;  
                                    rc.RunAwayThreshold = rule.RunAwayThreshold;  
                                    rc.RunAwayThresholdUnit = rule.RunAwayThresholdUnit;  
            						rc.ExcludeSpecificInstances = rule.ExcludeSpecificInstances;
                                },
                                m => m.name == rule.name,
                                GetDbAuditUser(auditUser), false) <= 0) {
                        throw new MyUserException("Failed to update rule definition");
                    }

                    // The id of the row found by the lookup is returned after a successful update.
                    ruleID = existingRule.uuid;
                }
                else {
                    OmegaSDKRuleQueryRunawayProcessTable headerRecord = new OmegaSDKRuleQueryRunawayProcessTable();
                    headerRecord.name = rule.name;

                    OmegaSDKRuleQueryRunawayProcessTable rc = headerRecord;
                    // Uses the same field set as the update callback, in the same order.
                    rc.AssignOmegaRuleBaseTable(rule); 
                    rc.BreakRuleWhenSQLServerNotAvailable = rule.BreakRuleWhenSQLServerNotAvailable;  
                    rc.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;  
                    rc.SQLTimeout = rule.SQLTimeout;  
                    rc.SQLServerInstanceName = rule.SQLServerInstanceName;  
                    rc.SQLDatabaseName = rule.SQLDatabaseName;  
                    rc.BreakRuleWhenCPUExceedsThreshold = rule.BreakRuleWhenCPUExceedsThreshold;  
                    rc.BreakRuleWhenTimeExceedsThreshold = rule.BreakRuleWhenTimeExceedsThreshold;  
                    rc.CPUThreshold = rule.CPUThreshold;  
                    rc.RunAwayThreshold = rule.RunAwayThreshold;  
                    rc.RunAwayThresholdUnit = rule.RunAwayThresholdUnit;  
        			rc.ExcludeSpecificInstances = rule.ExcludeSpecificInstances;

                    // A count of zero or less from Add becomes a MyUserException.
                    if (PelvatraOmegaforSQLServer_COPIA.Add<OmegaSDKRuleQueryRunawayProcessTable>(dbContext, rc, GetDbAuditUser(auditUser)) <= 0) {
                        throw new MyUserException("Failed to insert new rule definition");
                    }

                    ruleID = rc.uuid;
                }

                return ruleID;
            }
            finally {
                if (dbContext != null) {
                    dbContext.Dispose();
                }
            }
        }

        /// <summary>
        /// Runaway query rules store no SQLDatabaseName and no CPU settings. They keep only the
        /// base fields, the two break flags, the timeout, the instance name, RunAwayThreshold with
        /// its unit, and ExcludeSpecificInstances.
        /// </summary>
        private Guid SaveRunawayQueryRule(OmegaSDKRuleRunawayQuery rule, bool insert, OmegaDbAuditUser auditUser) {
            Guid ruleID;

            var dbContext = PelvatraOmegaforSQLServer_COPIA.GetDbContext(GetDbAuditUser(auditUser));
            try {
                RalriTor.OmegaSDKRuleTable existingRule;

                try {
                    existingRule = dbContext.GetRuleByName(rule.name);
                }
                catch {
                    throw;
                }

                // Only an insert request treats an existing name as a duplicate.
                if (insert && (existingRule != null)) {
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);
                }

                if (existingRule != null) {
                    // A runaway process rule is a different table type, so reusing its name for a
                    // runaway query fails this check.
                    if (!(existingRule is PelvatraOmegaforSQLServer_DATA.Models.OmegaSDKRuleRunawayQueryTable)) {
                        throw new MyUserException("Rule type does not match existing record");
                    }

                    // The callback assigns seven values after the base fields and does not assign
                    // SQLDatabaseName.
                    if (PelvatraOmegaforSQLServer_COPIA.Update<OmegaSDKRuleRunawayQueryTable, RalriTor.OmegaSDKRuleTable>(
                                dbContext,
                                (ctx, rc) => {
                                    rc.AssignOmegaRuleBaseTable(rule);
                                    rc.BreakRuleWhenSQLServerNotAvailable = rule.BreakRuleWhenSQLServerNotAvailable;  
                                    rc.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;  
                                    rc.SQLTimeout = rule.SQLTimeout;  
                                    rc.SQLServerInstanceName = rule.SQLServerInstanceName;  
                                    rc.RunAwayThreshold = rule.RunAwayThreshold;  
                                    rc.RunAwayThresholdUnit = rule.RunAwayThresholdUnit;  
            						rc.ExcludeSpecificInstances = rule.ExcludeSpecificInstances;
                                },
                                m => m.name == rule.name,
                                GetDbAuditUser(auditUser), false) <= 0) {
                        throw new MyUserException("Failed to update rule definition");
                    }

                    // The id of the existing row is returned for the update path.
                    ruleID = existingRule.uuid;
                }
                else {
                    OmegaSDKRuleRunawayQueryTable headerRecord = new OmegaSDKRuleRunawayQueryTable();
                    headerRecord.name = rule.name;

                    OmegaSDKRuleRunawayQueryTable rc = headerRecord;
                    // The insert copies the same seven values as the update callback, with no
                    // database name.
                    rc.AssignOmegaRuleBaseTable(rule); 
                    rc.BreakRuleWhenSQLServerNotAvailable = rule.BreakRuleWhenSQLServerNotAvailable;  
                    rc.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;  
                    rc.SQLTimeout = rule.SQLTimeout;  
                    rc.SQLServerInstanceName = rule.SQLServerInstanceName;  
                    rc.RunAwayThreshold = rule.RunAwayThreshold;  
                    rc.RunAwayThresholdUnit = rule.RunAwayThresholdUnit;  
        			rc.ExcludeSpecificInstances = rule.ExcludeSpecificInstances;

                    if (PelvatraOmegaforSQLServer_COPIA.Add<OmegaSDKRuleRunawayQueryTable>(dbContext, rc, GetDbAuditUser(auditUser)) <= 0) {
                        throw new MyUserException("Failed to insert new rule definition");
                    }

                    // The id is read only after Add has reported at least one written row.
                    ruleID = rc.uuid;
                }

                return ruleID;
            }
            finally {
                // Dispose runs after the return value has been computed, so the caller still
                // receives the Guid even though the context is closed.
                if (dbContext != null) {
                    dbContext.Dispose();
                }
            }
        }
    }
}
