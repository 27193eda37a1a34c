/*
 * Stores offline database, security and long-running open transaction rules by name, and seeds the
 * rule tables. Each save routine opens a context from the caller's audit user and looks the name
 * up. It refuses a duplicate on insert or a name owned by another rule kind. It then either
 * updates the row matching the name through a field-copy callback or adds a new entity. It returns
 * that record's uuid and turns a row count of zero or less into a MyUserException. SeedDatabase
 * takes no part in saving. It calls SeedOneTable once per rule table type, with a label and the
 * same fresh flag.
 */
using DrareVel;
using BrireVia;
using RalriTor;
using TellaVo;
using TaltaDex;
using PelvatraOmegaforSQLServer_DATA;
using PelvatraOmegaforSQLServer_DATA.Models;
using PelsaLio;
using QuaveDex;
using System;
namespace MelteBex
{
    public partial class OmegaWebApi : MyMarshalByRefObject, OmegaWebApiInterface
    {
        /// <summary>
        /// Saves an offline database rule: base fields, the two error handling flags, timeout,
        /// database and instance names, DatabaseOption and instance exclusions. With insert false
        /// and no existing record, the insert branch is still taken.
        /// </summary>
        private Guid SaveOfflineDatabaseRule(OmegaSDKRuleOfflineDatabase rule, bool insert, OmegaDbAuditUser auditUser)
        {
            using (var ctx = PelvatraOmegaforSQLServer_COPIA.GetDbContext(this.GetDbAuditUser(auditUser)))
            {
                OmegaSDKRuleTable me = null;
                // The lookup can return any rule kind with this name, which is why the type check
                // below comes before an update.
                try { me = ctx.GetRuleByName(rule.name); }
                catch { throw; }

                if (insert && me != null)
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);

                if (me != null)
                {
                    // A same-named rule of another kind is rejected rather than converted.
                    if (!(me is OmegaSDKRuleOfflineDatabaseTable))
                        throw new MyUserException("Rule type does not match existing record");

                    // The row count is kept in ret so that zero or a negative result becomes a
                    // failure. The row is picked by name, so the stored name stays as it was.
                    int ret = PelvatraOmegaforSQLServer_COPIA.Update<OmegaSDKRuleOfflineDatabaseTable, OmegaSDKRuleTable>(ctx, (dc, rc) =>
                    {
                        // Base
                        rc.AssignOmegaRuleBaseTable(rule);

                        // Properties
                        rc.BreakRuleWhenSQLServerNotAvailable = rule.BreakRuleWhenSQLServerNotAvailable;
                        rc.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
                        rc.SQLTimeout = rule.SQLTimeout;
                        rc.SQLDatabaseName = rule.SQLDatabaseName;
                        rc.SQLServerInstanceName = rule.SQLServerInstanceName;
                        rc.DatabaseOption = rule.DatabaseOption;
                        rc.ExcludeSpecificInstances = rule.ExcludeSpecificInstances;
                    }, m => m.name == rule.name, GetDbAuditUser(auditUser), false);
                    if (ret <= 0) throw new MyUserException("Failed to update rule definition");
                    // The uuid comes from the record found before the update.
                    return me.uuid;
                }
                else
                {
                    // The properties below mirror the update callback one for one. Adding a field
                    // to one list and not the other would make inserts and updates store different
                    // rules.
                    var ins = new OmegaSDKRuleOfflineDatabaseTable { name = rule.name };

                    // Base
                    ins.AssignOmegaRuleBaseTable(rule);

                    // Properties
                    ins.BreakRuleWhenSQLServerNotAvailable = rule.BreakRuleWhenSQLServerNotAvailable;
                    ins.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
                    ins.SQLTimeout = rule.SQLTimeout;
                    ins.SQLDatabaseName = rule.SQLDatabaseName;
                    ins.SQLServerInstanceName = rule.SQLServerInstanceName;
                    ins.DatabaseOption = rule.DatabaseOption;
                    ins.ExcludeSpecificInstances = rule.ExcludeSpecificInstances;

                    // Add's count is checked the same way as the update's.
                    int ret = PelvatraOmegaforSQLServer_COPIA.Add(ctx, ins, GetDbAuditUser(auditUser));
                    if (ret <= 0) throw new MyUserException("Failed to insert new rule definition");
                    return ins.uuid;
                }
            }
        }
        /// <summary>
        /// Saves a security rule. Beyond the base fields it holds only the instance name, timeout,
        /// instance exclusions and the two error handling flags. The flow matches the offline
        /// database routine.
        /// </summary>
        private Guid SaveSecurityRule(OmegaSDKRuleSecurity rule, bool insert, OmegaDbAuditUser auditUser)
        {
            using (var ctx = PelvatraOmegaforSQLServer_COPIA.GetDbContext(this.GetDbAuditUser(auditUser)))
            {
                OmegaSDKRuleTable me = null;
                try { me = ctx.GetRuleByName(rule.name); }
                catch { throw; }

                if (insert && me != null)
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);

                if (me != null)
                {
                    if (!(me is OmegaSDKRuleSecurityTable))
                        throw new MyUserException("Rule type does not match existing record");

                    // Five security fields follow the base copy, the same five set in the insert
                    // branch.
                    int ret = PelvatraOmegaforSQLServer_COPIA.Update<OmegaSDKRuleSecurityTable, OmegaSDKRuleTable>(ctx, (dc, rc) =>
                    {
                        // Base
                        rc.AssignOmegaRuleBaseTable(rule);

                        // Properties
                        rc.SQLServerInstanceName = rule.SQLServerInstanceName;
                        rc.SQLTimeout = rule.SQLTimeout;
                        rc.ExcludeSpecificInstances = rule.ExcludeSpecificInstances;
                        rc.BreakRuleWhenSQLServerNotAvailable = rule.BreakRuleWhenSQLServerNotAvailable;
                        rc.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
                    }, m => m.name == rule.name, GetDbAuditUser(auditUser), false);
                    if (ret <= 0) throw new MyUserException("Failed to update rule definition");
                    // Returns the uuid of the record read by name.
                    return me.uuid;
                }
                else
                {
                    // The new security entity is named in the initializer. The rest is copied from
                    // the incoming rule.
                    var ins = new OmegaSDKRuleSecurityTable { name = rule.name };

                    // Base
                    ins.AssignOmegaRuleBaseTable(rule);

                    // Properties
                    ins.SQLServerInstanceName = rule.SQLServerInstanceName;
                    ins.SQLTimeout = rule.SQLTimeout;
                    ins.ExcludeSpecificInstances = rule.ExcludeSpecificInstances;
                    ins.BreakRuleWhenSQLServerNotAvailable = rule.BreakRuleWhenSQLServerNotAvailable;
                    ins.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;

                    int ret = PelvatraOmegaforSQLServer_COPIA.Add(ctx, ins, GetDbAuditUser(auditUser));
                    if (ret <= 0) throw new MyUserException("Failed to insert new rule definition");
                    return ins.uuid;
                }
            }
        }
        /// <summary>
        /// Saves a long-running open transactions rule with included and excluded databases, three
        /// levels, a Unit and the predictor option. The slow running procedure rule stores the same
        /// set of fields.
        /// </summary>
        private Guid SaveLongRunningOpenTransactionsRule(OmegaSDKRuleLongRunningOpenTransactions rule, bool insert, OmegaDbAuditUser auditUser)
        {
            using (var ctx = PelvatraOmegaforSQLServer_COPIA.GetDbContext(this.GetDbAuditUser(auditUser)))
            {
                OmegaSDKRuleTable me = null;
                try { me = ctx.GetRuleByName(rule.name); }
                catch { throw; }

                if (insert && me != null)
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);

                if (me != null)
                {
                    if (!(me is OmegaSDKRuleLongRunningOpenTransactionsTable))
                        throw new MyUserException("Rule type does not match existing record");

                    int ret = PelvatraOmegaforSQLServer_COPIA.Update<OmegaSDKRuleLongRunningOpenTransactionsTable, OmegaSDKRuleTable>(ctx, (dc, rc) =>
                    {
                        // Base
                        rc.AssignOmegaRuleBaseTable(rule);

                        // Properties
                        rc.BreakRuleWhenSQLServerNotAvailable = rule.BreakRuleWhenSQLServerNotAvailable;
                        rc.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
                        rc.SQLTimeout = rule.SQLTimeout;
                        rc.SQLServerInstanceName = rule.SQLServerInstanceName;
                        // IncludeDBs and ExcludeDBs are both stored as given. Nothing here checks
                        // that a database is not in both.
                        rc.IncludeDBs = rule.IncludeDBs;
                        rc.ExcludeDBs = rule.ExcludeDBs;
                        rc.low = rule.low;
                        rc.medium = rule.medium;
                        rc.critical = rule.critical;
                        rc.SavePredictorOnly = rule.SavePredictorOnly;
                        // Unit is copied beside the three levels and is not applied to them. The
                        // levels are stored exactly as the caller sent them.
                        rc.Unit = rule.Unit;
                        rc.ExcludeSpecificInstances = rule.ExcludeSpecificInstances;
                    }, m => m.name == rule.name, GetDbAuditUser(auditUser), false);
                    if (ret <= 0) throw new MyUserException("Failed to update rule definition");
                    return me.uuid;
                }
                else
                {
                    // With no record of this name, a new entity is built even if insert was false.
                    var ins = new OmegaSDKRuleLongRunningOpenTransactionsTable { name = rule.name };

                    // Base
                    ins.AssignOmegaRuleBaseTable(rule);

                    // Properties
                    ins.BreakRuleWhenSQLServerNotAvailable = rule.BreakRuleWhenSQLServerNotAvailable;
                    ins.BreakRuleWhenAnyErrorOccured = rule.BreakRuleWhenAnyErrorOccured;
                    ins.SQLTimeout = rule.SQLTimeout;
                    ins.SQLServerInstanceName = rule.SQLServerInstanceName;
                    ins.IncludeDBs = rule.IncludeDBs;
                    ins.ExcludeDBs = rule.ExcludeDBs;
                    ins.low = rule.low;
                    ins.medium = rule.medium;
                    ins.critical = rule.critical;
                    ins.SavePredictorOnly = rule.SavePredictorOnly;
                    ins.Unit = rule.Unit;
                    ins.ExcludeSpecificInstances = rule.ExcludeSpecificInstances;

                    // A result of zero or less from Add throws, so the returned uuid belongs to an
                    // entity Add reported as stored.
                    int ret = PelvatraOmegaforSQLServer_COPIA.Add(ctx, ins, GetDbAuditUser(auditUser));
                    if (ret <= 0) throw new MyUserException("Failed to insert new rule definition");
                    return ins.uuid;
                }
            }
        }
        /// <summary>
        /// Calls SeedOneTable for 26 rule table types in a fixed order, passing each one a label
        /// and bFresh unchanged. A new rule kind has to be added to this list to be seeded. If any
        /// call throws, the types after it in the list are not reached.
        /// </summary>
        public void SeedDatabase(bool bFresh)
        {
            SeedOneTable<OmegaSDKRuleServiceTable>("Service", bFresh);
            SeedOneTable<OmegaSDKRulePerfTable>("Perf", bFresh);
            SeedOneTable<OmegaSDKRulePSTable>("PS", bFresh);
            SeedOneTable<OmegaSDKRuleSQLQueryTable>("SQLQuery", bFresh);
            SeedOneTable<OmegaSDKRuleSQLLogonTable>("SQLLogon", bFresh);
            SeedOneTable<OmegaSDKRuleSQLJobTable>("SQLJob", bFresh);
            SeedOneTable<OmegaSDKRuleConcurrentUserTable>("ConcurrentUser", bFresh);
            SeedOneTable<OmegaSDKRuleSQLLockTable>("SQLLock", bFresh);
            SeedOneTable<OmegaSDKRuleSQLDeadlockTable>("SQLDeadlock", bFresh);
            SeedOneTable<OmegaSDKRuleDatabaseBackupTable>("DatabaseBackup", bFresh);
            SeedOneTable<OmegaSDKRuleDatabaseIntegrityCheckTable>("DatabaseIntegrityCheck", bFresh);
            SeedOneTable<OmegaSDKRuleSQLProcessorUsageTable>("SQLProcessorUsage", bFresh);
            SeedOneTable<OmegaSDKRuleSQLIOUsageTable>("SQLIOUsage", bFresh);
            SeedOneTable<OmegaSDKRuleDatabaseSizeTable>("DatabaseSize", bFresh);
            SeedOneTable<OmegaSDKRuleTransactionLogSizeTable>("TransactionLogSize", bFresh);
            SeedOneTable<OmegaSDKRuleQueryBlockedProcessTable>("QueryBlockedProcess", bFresh);
            SeedOneTable<OmegaSDKRuleQueryRunawayProcessTable>("QueryRunawayProcess", bFresh);
            SeedOneTable<OmegaSDKRuleRunawayQueryTable>("RunawayQuery", bFresh);
            // Each label is a literal string, so renaming a table type does not change the label
            // passed with it.
            SeedOneTable<OmegaSDKRuleInProcessRunawayQueryTable>("InProcessRunawayQuery", bFresh);
            SeedOneTable<OmegaSDKRuleBlockedQueryTable>("BlockedQuery", bFresh);
            SeedOneTable<OmegaSDKRuleSlowRunningTriggerTable>("SlowRunningTrigger", bFresh);
            SeedOneTable<OmegaSDKRuleSlowRunningProcedureTable>("SlowRunningProcedure", bFresh);
            SeedOneTable<OmegaSDKRuleAverageFragmentationInPercentTable>("AverageFragmentationInPercent", bFresh);
            SeedOneTable<OmegaSDKRuleOfflineDatabaseTable>("OfflineDatabase", bFresh);
            SeedOneTable<OmegaSDKRuleSecurityTable>("Security", bFresh);
            SeedOneTable<OmegaSDKRuleLongRunningOpenTransactionsTable>("LongRunningOpenTransactions", bFresh);
        }

    }
}
