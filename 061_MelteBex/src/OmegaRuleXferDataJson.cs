/*
 * Holds the rule definitions of each supported rule type as typed lists, moves them between the
 * rule database and this object, and lists them for import selection. SyncFromDatabase refreshes
 * the lists that the subtype selects through GetEntityList, which reuses entries whose modify time
 * still matches the database and reloads the rest. SyncToDatabase pushes each selected list back
 * through SetEntityList, which deletes, renames, skips or inserts rows according to the restore
 * option and saves in batches. GetSubTypes turns the comma-separated subtype into lowercase
 * discriminator names, which both sync methods and GetChangeFilter use. GetDataRecords maps a
 * single subtype to one list's names and modify metadata.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using DrareVel;
using RalriTor;
using GarroLia;
using TaltaDex;
using PelvatraOmegaforSQLServer_DATA.Models;
using PelvatraOmegaforSQLServer_DATA;
namespace MelteBex
{
    /// <summary>
    /// Subclass of OmegaXferDataJson whose public list properties carry the rules; subtype, folder,
    /// schema and IsChanged come from the base class.
    /// </summary>
    public class OmegaRuleXferDataJson : OmegaXferDataJson
    {
        /// <summary>
        /// log4net logger named after the type that declares this field.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Lists for the service, perf and ps rule types; these three are also selected by the
        /// baseline subtype entry in both sync methods, and GetDataRecords reaches them through
        /// short aliases as well as full discriminator names.
        /// </summary>
        public List<OmegaSDKRuleServiceTable> service { get; set; }
        public List<OmegaSDKRulePerfTable> perf { get; set; }
        public List<OmegaSDKRulePSTable> ps { get; set; }
        #region SQL SERVER
        /// <summary>
        /// Each SQL Server list holds one rule type, is loaded by SyncFromDatabase and written by
        /// SyncToDatabase, and becomes null after a load that finds no rows, because GetEntityList
        /// returns null for an empty result.
        /// </summary>
        public List<OmegaSDKRuleSQLQueryTable> SQLQuery { get; set; }
        public List<OmegaSDKRuleSQLLogonTable> SQLLogon { get; set; }
        public List<OmegaSDKRuleSQLJobTable> SQLJob { get; set; }
        public List<OmegaSDKRuleConcurrentUserTable> ConcurrentUser { get; set; }
        public List<OmegaSDKRuleSQLLockTable> SQLLock { get; set; }
        public List<OmegaSDKRuleSQLDeadlockTable> SQLDeadlock { get; set; }
        public List<OmegaSDKRuleDatabaseBackupTable> DatabaseBackup { get; set; }
        public List<OmegaSDKRuleDatabaseIntegrityCheckTable> DatabaseIntegrityCheck { get; set; }
        public List<OmegaSDKRuleSQLProcessorUsageTable> SQLProcessorUsage { get; set; }
        public List<OmegaSDKRuleSQLIOUsageTable> SQLIOUsage { get; set; }
        public List<OmegaSDKRuleDatabaseSizeTable> DatabaseSize { get; set; }
        public List<OmegaSDKRuleTransactionLogSizeTable> TransactionLogSize { get; set; }
        public List<OmegaSDKRuleQueryBlockedProcessTable> QueryBlockedProcess { get; set; }
        public List<OmegaSDKRuleQueryRunawayProcessTable> QueryRunawayProcess { get; set; }
        public List<OmegaSDKRuleRunawayQueryTable> RunawayQuery { get; set; }
        public List<OmegaSDKRuleInProcessRunawayQueryTable> InProcessRunawayQuery { get; set; }
        public List<OmegaSDKRuleBlockedQueryTable> BlockedQuery { get; set; }
        public List<OmegaSDKRuleSlowRunningTriggerTable> SlowRunningTrigger { get; set; }
        public List<OmegaSDKRuleSlowRunningProcedureTable> SlowRunningProcedure { get; set; }
        public List<OmegaSDKRuleAverageFragmentationInPercentTable> AverageFragmentationInPercent { get; set; }
        public List<OmegaSDKRuleOfflineDatabaseTable> OfflineDatabase { get; set; }
        public List<OmegaSDKRuleSecurityTable> Security { get; set; }
        public List<OmegaSDKRuleLongRunningOpenTransactionsTable> LongRunningOpenTransactions { get; set; }
        #endregion
        public List<OmegaSDKRuleServiceTable> Service { get; set; }
        public List<OmegaSDKRulePerfTable> Perf { get; set; }

        /// <summary>
        /// Returns the name and modify metadata (time, user, domain, machine) for the single list
        /// named by subtype, compared in lower case. Unknown subtypes and comma-separated lists
        /// match no branch and give null; a matched but null list gives an ImportSelection whose
        /// objects is null. Every entry needs a record_header, since each projection reads four
        /// fields from it.
        /// </summary>
        public override ImportSelection GetDataRecords()
        {
            // The short alias "service" is accepted next to the full discriminator name; the SQL
            // Server branches below accept only full names.
            if (subtype?.ToLower() == "omegasdkruleservice" || subtype?.ToLower() == "service")
            {
                return new ImportSelection()
                {
                    objects = service?.Select(m => new ImportObject() { name = m.name, modify_time_utc = m.record_header.modify_time_utc, modify_user = m.record_header.modify_user, modify_domain = m.record_header.modify_domain, modify_machine = m.record_header.modify_machine }).ToList()
                };
            }
            else if (subtype?.ToLower() == "omegasdkruleperf" || subtype?.ToLower() == "performance")
            {
                // "performance" maps to the perf list here, matching the "omegasdkruleperformance"
                // entry that GetSubTypes produces from the same word for the sync methods.
                return new ImportSelection()
                {
                    objects = perf?.Select(m => new ImportObject() { name = m.name, modify_time_utc = m.record_header.modify_time_utc, modify_user = m.record_header.modify_user, modify_domain = m.record_header.modify_domain, modify_machine = m.record_header.modify_machine }).ToList()
                };
            }
            else if (subtype?.ToLower() == "omegasdkruleps" || subtype?.ToLower() == "ps")
            {
                return new ImportSelection()
                {
                    objects = ps?.Select(m => new ImportObject() { name = m.name, modify_time_utc = m.record_header.modify_time_utc, modify_user = m.record_header.modify_user, modify_domain = m.record_header.modify_domain, modify_machine = m.record_header.modify_machine }).ToList()
                };
            }
            #region SQL SERVER
            else if (subtype?.ToLower() == "omegasdkrulesqlquery")
            {
                // From here each branch needs the exact discriminator in any case, e.g.
                // "OmegaSDKRuleSQLQuery" matches but "sqlquery" does not, unlike the sync methods
                // where GetSubTypes adds the prefix.
                return new ImportSelection()
                {
                    objects = SQLQuery?.Select(m => new ImportObject() { name = m.name, modify_time_utc = m.record_header.modify_time_utc, modify_user = m.record_header.modify_user, modify_domain = m.record_header.modify_domain, modify_machine = m.record_header.modify_machine }).ToList()
                };
            }
            else if (subtype?.ToLower() == "omegasdkrulesqllogon")
            {
                return new ImportSelection()
                {
                    objects = SQLLogon?.Select(m => new ImportObject() { name = m.name, modify_time_utc = m.record_header.modify_time_utc, modify_user = m.record_header.modify_user, modify_domain = m.record_header.modify_domain, modify_machine = m.record_header.modify_machine }).ToList()
                };
            }
            else if (subtype?.ToLower() == "omegasdkrulesqljob")
            {
                return new ImportSelection()
                {
                    objects = SQLJob?.Select(m => new ImportObject() { name = m.name, modify_time_utc = m.record_header.modify_time_utc, modify_user = m.record_header.modify_user, modify_domain = m.record_header.modify_domain, modify_machine = m.record_header.modify_machine }).ToList()
                };
            }
            else if (subtype?.ToLower() == "omegasdkruleconcurrentuser")
            {
                return new ImportSelection()
                {
                    objects = ConcurrentUser?.Select(m => new ImportObject() { name = m.name, modify_time_utc = m.record_header.modify_time_utc, modify_user = m.record_header.modify_user, modify_domain = m.record_header.modify_domain, modify_machine = m.record_header.modify_machine }).ToList()
                };
            }
            else if (subtype?.ToLower() == "omegasdkrulesqllock")
            {
                return new ImportSelection()
                {
                    objects = SQLLock?.Select(m => new ImportObject() { name = m.name, modify_time_utc = m.record_header.modify_time_utc, modify_user = m.record_header.modify_user, modify_domain = m.record_header.modify_domain, modify_machine = m.record_header.modify_machine }).ToList()
                };
            }
            else if (subtype?.ToLower() == "omegasdkrulesqldeadlock")
            {
                return new ImportSelection()
                {
                    objects = SQLDeadlock?.Select(m => new ImportObject() { name = m.name, modify_time_utc = m.record_header.modify_time_utc, modify_user = m.record_header.modify_user, modify_domain = m.record_header.modify_domain, modify_machine = m.record_header.modify_machine }).ToList()
                };
            }
            else if (subtype?.ToLower() == "omegasdkruledatabasebackup")
            {
                return new ImportSelection()
                {
                    objects = DatabaseBackup?.Select(m => new ImportObject() { name = m.name, modify_time_utc = m.record_header.modify_time_utc, modify_user = m.record_header.modify_user, modify_domain = m.record_header.modify_domain, modify_machine = m.record_header.modify_machine }).ToList()
                };
            }
            else if (subtype?.ToLower() == "omegasdkruledatabaseintegritycheck")
            {
                return new ImportSelection()
                {
                    objects = DatabaseIntegrityCheck?.Select(m => new ImportObject() { name = m.name, modify_time_utc = m.record_header.modify_time_utc, modify_user = m.record_header.modify_user, modify_domain = m.record_header.modify_domain, modify_machine = m.record_header.modify_machine }).ToList()
                };
            }
            else if (subtype?.ToLower() == "omegasdkrulesqlprocessorusage")
            {
                return new ImportSelection()
                {
                    objects = SQLProcessorUsage?.Select(m => new ImportObject() { name = m.name, modify_time_utc = m.record_header.modify_time_utc, modify_user = m.record_header.modify_user, modify_domain = m.record_header.modify_domain, modify_machine = m.record_header.modify_machine }).ToList()
                };
            }
            else if (subtype?.ToLower() == "omegasdkrulesqliousage")
            {
                return new ImportSelection()
                {
                    objects = SQLIOUsage?.Select(m => new ImportObject() { name = m.name, modify_time_utc = m.record_header.modify_time_utc, modify_user = m.record_header.modify_user, modify_domain = m.record_header.modify_domain, modify_machine = m.record_header.modify_machine }).ToList()
                };
            }
            else if (subtype?.ToLower() == "omegasdkruledatabasesize")
            {
                return new ImportSelection()
                {
                    objects = DatabaseSize?.Select(m => new ImportObject() { name = m.name, modify_time_utc = m.record_header.modify_time_utc, modify_user = m.record_header.modify_user, modify_domain = m.record_header.modify_domain, modify_machine = m.record_header.modify_machine }).ToList()
                };
            }
            else if (subtype?.ToLower() == "omegasdkruletransactionlogsize")
            {
                return new ImportSelection()
                {
                    objects = TransactionLogSize?.Select(m => new ImportObject() { name = m.name, modify_time_utc = m.record_header.modify_time_utc, modify_user = m.record_header.modify_user, modify_domain = m.record_header.modify_domain, modify_machine = m.record_header.modify_machine }).ToList()
                };
            }
            else if (subtype?.ToLower() == "omegasdkrulequeryblockedprocess")
            {
                return new ImportSelection()
                {
                    objects = QueryBlockedProcess?.Select(m => new ImportObject() { name = m.name, modify_time_utc = m.record_header.modify_time_utc, modify_user = m.record_header.modify_user, modify_domain = m.record_header.modify_domain, modify_machine = m.record_header.modify_machine }).ToList()
                };
            }
            else if (subtype?.ToLower() == "omegasdkrulequeryrunawayprocess")
            {
                return new ImportSelection()
                {
                    objects = QueryRunawayProcess?.Select(m => new ImportObject() { name = m.name, modify_time_utc = m.record_header.modify_time_utc, modify_user = m.record_header.modify_user, modify_domain = m.record_header.modify_domain, modify_machine = m.record_header.modify_machine }).ToList()
                };
            }
            else if (subtype?.ToLower() == "omegasdkrulerunawayquery")
            {
                return new ImportSelection()
                {
                    objects = RunawayQuery?.Select(m => new ImportObject() { name = m.name, modify_time_utc = m.record_header.modify_time_utc, modify_user = m.record_header.modify_user, modify_domain = m.record_header.modify_domain, modify_machine = m.record_header.modify_machine }).ToList()
                };
            }
            else if (subtype?.ToLower() == "omegasdkruleinprocessrunawayquery")
            {
                return new ImportSelection()
                {
                    objects = InProcessRunawayQuery?.Select(m => new ImportObject() { name = m.name, modify_time_utc = m.record_header.modify_time_utc, modify_user = m.record_header.modify_user, modify_domain = m.record_header.modify_domain, modify_machine = m.record_header.modify_machine }).ToList()
                };
            }
            else if (subtype?.ToLower() == "omegasdkruleblockedquery")
            {
                return new ImportSelection()
                {
                    objects = BlockedQuery?.Select(m => new ImportObject() { name = m.name, modify_time_utc = m.record_header.modify_time_utc, modify_user = m.record_header.modify_user, modify_domain = m.record_header.modify_domain, modify_machine = m.record_header.modify_machine }).ToList()
                };
            }
            else if (subtype?.ToLower() == "omegasdkruleslowrunningtrigger")
            {
                return new ImportSelection()
                {
                    objects = SlowRunningTrigger?.Select(m => new ImportObject() { name = m.name, modify_time_utc = m.record_header.modify_time_utc, modify_user = m.record_header.modify_user, modify_domain = m.record_header.modify_domain, modify_machine = m.record_header.modify_machine }).ToList()
                };
            }
            else if (subtype?.ToLower() == "omegasdkruleslowrunningprocedure")
            {
                return new ImportSelection()
                {
                    objects = SlowRunningProcedure?.Select(m => new ImportObject() { name = m.name, modify_time_utc = m.record_header.modify_time_utc, modify_user = m.record_header.modify_user, modify_domain = m.record_header.modify_domain, modify_machine = m.record_header.modify_machine }).ToList()
                };
            }
            else if (subtype?.ToLower() == "omegasdkruleaveragefragmentationinpercent")
            {
                return new ImportSelection()
                {
                    objects = AverageFragmentationInPercent?.Select(m => new ImportObject() { name = m.name, modify_time_utc = m.record_header.modify_time_utc, modify_user = m.record_header.modify_user, modify_domain = m.record_header.modify_domain, modify_machine = m.record_header.modify_machine }).ToList()
                };
            }
            else if (subtype?.ToLower() == "omegasdkruleofflinedatabase")
            {
                return new ImportSelection()
                {
                    objects = OfflineDatabase?.Select(m => new ImportObject() { name = m.name, modify_time_utc = m.record_header.modify_time_utc, modify_user = m.record_header.modify_user, modify_domain = m.record_header.modify_domain, modify_machine = m.record_header.modify_machine }).ToList()
                };
            }
            else if (subtype?.ToLower() == "omegasdkrulesecurity")
            {
                return new ImportSelection()
                {
                    objects = Security?.Select(m => new ImportObject() { name = m.name, modify_time_utc = m.record_header.modify_time_utc, modify_user = m.record_header.modify_user, modify_domain = m.record_header.modify_domain, modify_machine = m.record_header.modify_machine }).ToList()
                };
            }
            else if (subtype?.ToLower() == "omegasdkrulelongrunningopentransactions")
            {
                return new ImportSelection()
                {
                    objects = LongRunningOpenTransactions?.Select(m => new ImportObject() { name = m.name, modify_time_utc = m.record_header.modify_time_utc, modify_user = m.record_header.modify_user, modify_domain = m.record_header.modify_domain, modify_machine = m.record_header.modify_machine }).ToList()
                };
            }
            #endregion
            else
            {
                // Also reached for a null subtype, since subtype?.ToLower() then yields null and
                // no comparison holds.
                return null;
            }
        }

        /// <summary>
        /// Reloads the selected rule lists from the database when the base IsChanged check reports
        /// a change or bForced is set; otherwise the lists stay as they are. Each list is replaced
        /// by the result of GetEntityList, which may be null.
        /// </summary>
        public override void SyncFromDatabase(bool bForced)
        {
            if (IsChanged(this) || bForced)
            {
                // Null or empty types means no subtype filter, so every list below is loaded; an
                // "omegasdkrule" entry has the same effect.
                var types = GetSubTypes();
                // One data context serves all list loads and is disposed when the block ends.
                using (var context = PelvatraOmegaforSQLServer_COPIA.GetDbContext())
                {
                    // "Pelvatra Omega Baseline" lowercased keeps its spaces, so it matches the
                    // entry that GetSubTypes builds from a subtype item "Pelvatra Omega Baseline",
                    // namely "omegasdkrulepelvatra omega baseline". That entry selects only the
                    // service, perf and ps lists.
                    if (types == null || types.Count <= 0 || types.Contains("omegasdkrule") || types.Contains("omegasdkruleservice") || types.Contains("omegasdkrule" + "Pelvatra Omega Baseline".ToLower()))
                    {
                        // The current list is passed in so that unchanged cached entries are kept
                        // instead of reloaded.
                        this.service = GetEntityList<OmegaSDKRuleServiceTable>(context, this.service);
                    }
                    // Both "perf" and "performance" in subtype select this list once GetSubTypes
                    // has added the prefix.
                    if (types == null || types.Count <= 0 || types.Contains("omegasdkrule") || types.Contains("omegasdkruleperf") || types.Contains("omegasdkruleperformance") || types.Contains("omegasdkrule" + "Pelvatra Omega Baseline".ToLower()))
                    {
                        this.perf = GetEntityList<OmegaSDKRulePerfTable>(context, this.perf);
                    }
                    if (types == null || types.Count <= 0 || types.Contains("omegasdkrule") || types.Contains("omegasdkruleps") || types.Contains("omegasdkrule" + "Pelvatra Omega Baseline".ToLower()))
                    {
                        this.ps = GetEntityList<OmegaSDKRulePSTable>(context, this.ps);
                    }
                    #region SQL SERVER
                    // SQL Server lists are selected only by the catch-all "omegasdkrule" entry or
                    // by their own discriminator name.
                    if (types == null || types.Count <= 0 || types.Contains("omegasdkrule") || types.Contains("omegasdkrulesqlquery"))
                    {
                        this.SQLQuery = GetEntityList<OmegaSDKRuleSQLQueryTable>(context, this.SQLQuery);
                    }
                    if (types == null || types.Count <= 0 || types.Contains("omegasdkrule") || types.Contains("omegasdkrulesqllogon"))
                    {
                        this.SQLLogon = GetEntityList<OmegaSDKRuleSQLLogonTable>(context, this.SQLLogon);
                    }
                    if (types == null || types.Count <= 0 || types.Contains("omegasdkrule") || types.Contains("omegasdkrulesqljob"))
                    {
                        this.SQLJob = GetEntityList<OmegaSDKRuleSQLJobTable>(context, this.SQLJob);
                    }
                    if (types == null || types.Count <= 0 || types.Contains("omegasdkrule") || types.Contains("omegasdkruleconcurrentuser"))
                    {
                        this.ConcurrentUser = GetEntityList<OmegaSDKRuleConcurrentUserTable>(context, this.ConcurrentUser);
                    }
                    if (types == null || types.Count <= 0 || types.Contains("omegasdkrule") || types.Contains("omegasdkrulesqllock"))
                    {
                        this.SQLLock = GetEntityList<OmegaSDKRuleSQLLockTable>(context, this.SQLLock);
                    }
                    if (types == null || types.Count <= 0 || types.Contains("omegasdkrule") || types.Contains("omegasdkrulesqldeadlock"))
                    {
                        this.SQLDeadlock = GetEntityList<OmegaSDKRuleSQLDeadlockTable>(context, this.SQLDeadlock);
                    }
                    if (types == null || types.Count <= 0 || types.Contains("omegasdkrule") || types.Contains("omegasdkruledatabasebackup"))
                    {
                        this.DatabaseBackup = GetEntityList<OmegaSDKRuleDatabaseBackupTable>(context, this.DatabaseBackup);
                    }
                    if (types == null || types.Count <= 0 || types.Contains("omegasdkrule") || types.Contains("omegasdkruledatabaseintegritycheck"))
                    {
                        this.DatabaseIntegrityCheck = GetEntityList<OmegaSDKRuleDatabaseIntegrityCheckTable>(context, this.DatabaseIntegrityCheck);
                    }
                    if (types == null || types.Count <= 0 || types.Contains("omegasdkrule") || types.Contains("omegasdkrulesqlprocessorusage"))
                    {
                        this.SQLProcessorUsage = GetEntityList<OmegaSDKRuleSQLProcessorUsageTable>(context, this.SQLProcessorUsage);
                    }
                    if (types == null || types.Count <= 0 || types.Contains("omegasdkrule") || types.Contains("omegasdkrulesqliousage"))
                    {
                        this.SQLIOUsage = GetEntityList<OmegaSDKRuleSQLIOUsageTable>(context, this.SQLIOUsage);
                    }
                    if (types == null || types.Count <= 0 || types.Contains("omegasdkrule") || types.Contains("omegasdkruledatabasesize"))
                    {
                        this.DatabaseSize = GetEntityList<OmegaSDKRuleDatabaseSizeTable>(context, this.DatabaseSize);
                    }
                    if (types == null || types.Count <= 0 || types.Contains("omegasdkrule") || types.Contains("omegasdkruletransactionlogsize"))
                    {
                        this.TransactionLogSize = GetEntityList<OmegaSDKRuleTransactionLogSizeTable>(context, this.TransactionLogSize);
                    }
                    if (types == null || types.Count <= 0 || types.Contains("omegasdkrule") || types.Contains("omegasdkrulequeryblockedprocess"))
                    {
                        this.QueryBlockedProcess = GetEntityList<OmegaSDKRuleQueryBlockedProcessTable>(context, this.QueryBlockedProcess);
                    }
                    if (types == null || types.Count <= 0 || types.Contains("omegasdkrule") || types.Contains("omegasdkrulequeryrunawayprocess"))
                    {
                        this.QueryRunawayProcess = GetEntityList<OmegaSDKRuleQueryRunawayProcessTable>(context, this.QueryRunawayProcess);
                    }
                    if (types == null || types.Count <= 0 || types.Contains("omegasdkrule") || types.Contains("omegasdkrulerunawayquery"))
                    {
                        this.RunawayQuery = GetEntityList<OmegaSDKRuleRunawayQueryTable>(context, this.RunawayQuery);
                    }
                    if (types == null || types.Count <= 0 || types.Contains("omegasdkrule") || types.Contains("omegasdkruleinprocessrunawayquery"))
                    {
                        this.InProcessRunawayQuery = GetEntityList<OmegaSDKRuleInProcessRunawayQueryTable>(context, this.InProcessRunawayQuery);
                    }
                    if (types == null || types.Count <= 0 || types.Contains("omegasdkrule") || types.Contains("omegasdkruleblockedquery"))
                    {
                        this.BlockedQuery = GetEntityList<OmegaSDKRuleBlockedQueryTable>(context, this.BlockedQuery);
                    }
                    if (types == null || types.Count <= 0 || types.Contains("omegasdkrule") || types.Contains("omegasdkruleslowrunningtrigger"))
                    {
                        this.SlowRunningTrigger = GetEntityList<OmegaSDKRuleSlowRunningTriggerTable>(context, this.SlowRunningTrigger);
                    }
                    if (types == null || types.Count <= 0 || types.Contains("omegasdkrule") || types.Contains("omegasdkruleslowrunningprocedure"))
                    {
                        this.SlowRunningProcedure = GetEntityList<OmegaSDKRuleSlowRunningProcedureTable>(context, this.SlowRunningProcedure);
                    }
                    if (types == null || types.Count <= 0 || types.Contains("omegasdkrule") || types.Contains("omegasdkruleaveragefragmentationinpercent"))
                    {
                        this.AverageFragmentationInPercent = GetEntityList<OmegaSDKRuleAverageFragmentationInPercentTable>(context, this.AverageFragmentationInPercent);
                    }
                    if (types == null || types.Count <= 0 || types.Contains("omegasdkrule") || types.Contains("omegasdkruleofflinedatabase"))
                    {
                        this.OfflineDatabase = GetEntityList<OmegaSDKRuleOfflineDatabaseTable>(context, this.OfflineDatabase);
                    }
                    if (types == null || types.Count <= 0 || types.Contains("omegasdkrule") || types.Contains("omegasdkrulesecurity"))
                    {
                        this.Security = GetEntityList<OmegaSDKRuleSecurityTable>(context, this.Security);
                    }
                    if (types == null || types.Count <= 0 || types.Contains("omegasdkrule") || types.Contains("omegasdkrulelongrunningopentransactions"))
                    {
                        this.LongRunningOpenTransactions = GetEntityList<OmegaSDKRuleLongRunningOpenTransactionsTable>(context, this.LongRunningOpenTransactions);
                    }
                    #endregion
                }
            }
        }

        /// <summary>
        /// Writes each selected list back to the database when a change is reported or bForced is
        /// set, with the same subtype selection as SyncFromDatabase. Every SetEntityList call
        /// commits its own batches through SaveChanges, so types written before a failing call stay
        /// written. The option, bSimulate and names_to_restore apply to every type alike.
        /// </summary>
        public override void SyncToDatabase(bool bForced, OmegaRestoreOption option, OmegaXferLogger funcLogger, Guid taskUuid, bool bSimulate, List<string> names_to_restore)
        {
            if (IsChanged(this) || bForced)
            {
                // Same rule as in SyncFromDatabase: null or empty types, or an "omegasdkrule"
                // entry, writes every list.
                var types = GetSubTypes();
                // The shared context tracks the removals and additions of all types, while
                // SetEntityList saves them per type.
                using (var context = PelvatraOmegaforSQLServer_COPIA.GetDbContext())
                {
                    if (types == null || types.Count <= 0 || types.Contains("omegasdkrule") || types.Contains("omegasdkruleservice") || types.Contains("omegasdkrule" + "Pelvatra Omega Baseline".ToLower()))
                    {
                        SetEntityList<OmegaSDKRuleServiceTable>(context, this.service, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    }
                    if (types == null || types.Count <= 0 || types.Contains("omegasdkrule") || types.Contains("omegasdkruleperf") || types.Contains("omegasdkruleperformance") || types.Contains("omegasdkrule" + "Pelvatra Omega Baseline".ToLower()))
                    {
                        SetEntityList<OmegaSDKRulePerfTable>(context, this.perf, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    }
                    if (types == null || types.Count <= 0 || types.Contains("omegasdkrule") || types.Contains("omegasdkruleps") || types.Contains("omegasdkrule" + "Pelvatra Omega Baseline".ToLower()))
                    {
                        SetEntityList<OmegaSDKRulePSTable>(context, this.ps, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    }
                    #region SQL SERVER
                    if (types == null || types.Count <= 0 || types.Contains("omegasdkrule") || types.Contains("omegasdkrulesqlquery"))
                    {
                        SetEntityList<OmegaSDKRuleSQLQueryTable>(context, this.SQLQuery, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    }
                    if (types == null || types.Count <= 0 || types.Contains("omegasdkrule") || types.Contains("omegasdkrulesqllogon"))
                    {
                        SetEntityList<OmegaSDKRuleSQLLogonTable>(context, this.SQLLogon, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    }
                    if (types == null || types.Count <= 0 || types.Contains("omegasdkrule") || types.Contains("omegasdkrulesqljob"))
                    {
                        SetEntityList<OmegaSDKRuleSQLJobTable>(context, this.SQLJob, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    }
                    if (types == null || types.Count <= 0 || types.Contains("omegasdkrule") || types.Contains("omegasdkruleconcurrentuser"))
                    {
                        SetEntityList<OmegaSDKRuleConcurrentUserTable>(context, this.ConcurrentUser, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    }
                    if (types == null || types.Count <= 0 || types.Contains("omegasdkrule") || types.Contains("omegasdkrulesqllock"))
                    {
                        SetEntityList<OmegaSDKRuleSQLLockTable>(context, this.SQLLock, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    }
                    if (types == null || types.Count <= 0 || types.Contains("omegasdkrule") || types.Contains("omegasdkrulesqldeadlock"))
                    {
                        SetEntityList<OmegaSDKRuleSQLDeadlockTable>(context, this.SQLDeadlock, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    }
                    if (types == null || types.Count <= 0 || types.Contains("omegasdkrule") || types.Contains("omegasdkruledatabasebackup"))
                    {
                        SetEntityList<OmegaSDKRuleDatabaseBackupTable>(context, this.DatabaseBackup, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    }
                    if (types == null || types.Count <= 0 || types.Contains("omegasdkrule") || types.Contains("omegasdkruledatabaseintegritycheck"))
                    {
                        SetEntityList<OmegaSDKRuleDatabaseIntegrityCheckTable>(context, this.DatabaseIntegrityCheck, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    }
                    if (types == null || types.Count <= 0 || types.Contains("omegasdkrule") || types.Contains("omegasdkrulesqlprocessorusage"))
                    {
                        SetEntityList<OmegaSDKRuleSQLProcessorUsageTable>(context, this.SQLProcessorUsage, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    }
                    if (types == null || types.Count <= 0 || types.Contains("omegasdkrule") || types.Contains("omegasdkrulesqliousage"))
                    {
                        SetEntityList<OmegaSDKRuleSQLIOUsageTable>(context, this.SQLIOUsage, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    }
                    if (types == null || types.Count <= 0 || types.Contains("omegasdkrule") || types.Contains("omegasdkruledatabasesize"))
                    {
                        SetEntityList<OmegaSDKRuleDatabaseSizeTable>(context, this.DatabaseSize, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    }
                    if (types == null || types.Count <= 0 || types.Contains("omegasdkrule") || types.Contains("omegasdkruletransactionlogsize"))
                    {
                        SetEntityList<OmegaSDKRuleTransactionLogSizeTable>(context, this.TransactionLogSize, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    }
                    if (types == null || types.Count <= 0 || types.Contains("omegasdkrule") || types.Contains("omegasdkrulequeryblockedprocess"))
                    {
                        SetEntityList<OmegaSDKRuleQueryBlockedProcessTable>(context, this.QueryBlockedProcess, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    }
                    if (types == null || types.Count <= 0 || types.Contains("omegasdkrule") || types.Contains("omegasdkrulequeryrunawayprocess"))
                    {
                        SetEntityList<OmegaSDKRuleQueryRunawayProcessTable>(context, this.QueryRunawayProcess, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    }
                    if (types == null || types.Count <= 0 || types.Contains("omegasdkrule") || types.Contains("omegasdkrulerunawayquery"))
                    {
                        SetEntityList<OmegaSDKRuleRunawayQueryTable>(context, this.RunawayQuery, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    }
                    if (types == null || types.Count <= 0 || types.Contains("omegasdkrule") || types.Contains("omegasdkruleinprocessrunawayquery"))
                    {
                        SetEntityList<OmegaSDKRuleInProcessRunawayQueryTable>(context, this.InProcessRunawayQuery, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    }
                    if (types == null || types.Count <= 0 || types.Contains("omegasdkrule") || types.Contains("omegasdkruleblockedquery"))
                    {
                        SetEntityList<OmegaSDKRuleBlockedQueryTable>(context, this.BlockedQuery, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    }
                    if (types == null || types.Count <= 0 || types.Contains("omegasdkrule") || types.Contains("omegasdkruleslowrunningtrigger"))
                    {
                        SetEntityList<OmegaSDKRuleSlowRunningTriggerTable>(context, this.SlowRunningTrigger, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    }
                    if (types == null || types.Count <= 0 || types.Contains("omegasdkrule") || types.Contains("omegasdkruleslowrunningprocedure"))
                    {
                        SetEntityList<OmegaSDKRuleSlowRunningProcedureTable>(context, this.SlowRunningProcedure, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    }
                    if (types == null || types.Count <= 0 || types.Contains("omegasdkrule") || types.Contains("omegasdkruleaveragefragmentationinpercent"))
                    {
                        SetEntityList<OmegaSDKRuleAverageFragmentationInPercentTable>(context, this.AverageFragmentationInPercent, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    }
                    if (types == null || types.Count <= 0 || types.Contains("omegasdkrule") || types.Contains("omegasdkruleofflinedatabase"))
                    {
                        SetEntityList<OmegaSDKRuleOfflineDatabaseTable>(context, this.OfflineDatabase, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    }
                    if (types == null || types.Count <= 0 || types.Contains("omegasdkrule") || types.Contains("omegasdkrulesecurity"))
                    {
                        SetEntityList<OmegaSDKRuleSecurityTable>(context, this.Security, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    }
                    if (types == null || types.Count <= 0 || types.Contains("omegasdkrule") || types.Contains("omegasdkrulelongrunningopentransactions"))
                    {
                        SetEntityList<OmegaSDKRuleLongRunningOpenTransactionsTable>(context, this.LongRunningOpenTransactions, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    }
                    #endregion
                }
            }
        }

        /// <summary>
        /// Reads the connection string and database type from the data context and sets the
        /// inherited schema field to match before returning the type. The schema changes only when
        /// this method runs.
        /// </summary>
        public override SQLType GetSqlType(out string connectionString)
        {
            connectionString = PelvatraOmegaforSQLServer_COPIA.GetConnectionString();
            var type = PelvatraOmegaforSQLServer_COPIA.GetDBType().Int2Enum(default(SQLType));
            // SQL Server Compact, SQLite and MySQL get an empty schema; every other type gets SQL
            // Server's default schema dbo.
            if (type == SQLType.SQLServerCompact || type == SQLType.SQLite || type == SQLType.MYSQL)
            {
                this.schema = string.Empty;
            }
            else
            {
                this.schema = "dbo";
            }
            return type;
        }

        /// <summary>
        /// Category text passed to every funcLogger call in SetEntityList.
        /// </summary>
        public override string GetCategory()
        {
            return "Pelvatra Omega for SQL Server Rule";
        }

        public override List<string> GetSubTypes()
        {
            // handling for supporting rule types
            if (string.IsNullOrEmpty(subtype))
            {
                // A null or empty subtype gives null rather than an empty list; a subtype made
                // only of "@" items gives an empty list, and the sync methods treat both alike.
                return null;
            }
            var types = Array.ConvertAll(subtype.Split(','), p =>
            {
                var type = p.Trim().ToLower();
                if (!type.StartsWith("@") && !type.StartsWith("omegasdkrule"))
                {
                    type = "omegasdkrule" + type;
                }
                return type;
            }).ToList();
            // Removal comes after the mapping because only unprefixed items still carry the "@"
            // marker.
            types.RemoveAll(m => m.StartsWith("@"));
            return types;
        }

        /// <summary>
        /// Builds a SQL WHERE fragment from subtype and folder, or an empty string when neither
        /// applies. Subtypes give DISCRIMINATOR = for one name and DISCRIMINATOR in (...) for
        /// several; a folder adds FOLDER_PATH =, joined with AND. Single quotes in values are
        /// doubled so they stay inside the literals. Example: subtype "sqljob,sqllock" and folder
        /// "Ops" give "DISCRIMINATOR in ('omegasdkrulesqljob','omegasdkrulesqllock') AND
        /// FOLDER_PATH = 'Ops'".
        /// </summary>
        protected override string GetChangeFilter()
        {
            string filter = string.Empty;
            // A subtype equal to the literal "{PRODUCT_NAME}", ignoring case, adds no
            // discriminator condition.
            if (!string.IsNullOrEmpty(this.subtype) && string.Compare(this.subtype, "{PRODUCT_NAME}", true) != 0)
            {
                var types = GetSubTypes();
                // types is not null here because subtype is non-empty. It can be empty when every
                // item starts with "@", and then neither branch adds a condition.
                if (types.Count() > 1)
                {
                    filter = string.Format("DISCRIMINATOR in ({0})", "'" + string.Join("','", types.Select(t => t.Replace("'", "''"))) + "'");
                }
                else if (types.Count() == 1)
                {
                    filter = string.Format("DISCRIMINATOR = '{0}'", types[0].Replace("'", "''"));
                }
            }
            if (!string.IsNullOrEmpty(this.folder))
            {
                // AND is added only when a discriminator condition already exists, so a folder
                // alone gives a bare FOLDER_PATH condition.
                if (!string.IsNullOrEmpty(filter))
                {
                    filter += " AND ";
                }
                filter += string.Format("FOLDER_PATH = '{0}'", this.folder.Replace("'", "''"));
            }
            return filter;
        }

        public override string GetSqlTableName()
        {
            return "VALNEVO_OMEGA_SQLSERVER_RULE";
        }

        #region SqlServer_Entitys
        /// <summary>
        /// Returns the rows of rule type T for the current folder, reusing entries of dataList
        /// whose modify time still equals the database value and loading the rest. A null or empty
        /// dataList leads to a full load of T in the folder, ordered by name. The result is null
        /// when empty. Example: cached A(t1), B(t2), C(t3) against database A(t1), B(t5), D(t6): C
        /// is dropped as deleted, A is kept, B and D are loaded, giving A, B, D.
        /// </summary>
        private List<T> GetEntityList<T>(PelvatraOmegaforSQLServer_DataContext context, List<T> dataList) where T : OmegaSDKRuleTable
        {
            List<T> datas;
            if (dataList != null && dataList.Count > 0)
            {
                // dict maps upper-cased names to database modify times, so name matching ignores
                // case; a later row with the same upper-cased name overwrites an earlier one.
                var dict = new Dictionary<string, DateTime>();
                // Folder rule, applied the same way in the full loads below: no folder means all
                // rows of T, an empty folder path means rows without a folderPath, and any other
                // folder means an exact folderPath match.
                if (string.IsNullOrEmpty(this.folder))
                {
                    context.omegasdkrules.OfType<T>().Select(m => new { name = m.name, modify_time_utc = m.record_header.modify_time_utc }).ToList().ForEach(m => dict[m.name.ToUpper()] = m.modify_time_utc);
                }
                else if (this.folder.IsEmptyFolderPath())
                {
                    context.omegasdkrules.OfType<T>().Where(m => string.IsNullOrEmpty(m.folderPath)).Select(m => new { name = m.name, modify_time_utc = m.record_header.modify_time_utc }).ToList().ForEach(m => dict[m.name.ToUpper()] = m.modify_time_utc);
                }
                else
                {
                    context.omegasdkrules.OfType<T>().Where(m => m.folderPath == this.folder).Select(m => new { name = m.name, modify_time_utc = m.record_header.modify_time_utc }).ToList().ForEach(m => dict[m.name.ToUpper()] = m.modify_time_utc);
                }
                // Cached entries whose name no longer exists in the folder are dropped, which also
                // guarantees that the dict lookups in the loop find their key.
                dataList.RemoveAll(m => !dict.ContainsKey(m.name.ToUpper()));
                var changeList = new List<string>();
                foreach (var data in dataList)
                {
                    // An equal modify time means the cached entry is current: it stays in dataList
                    // and its name leaves dict, so it is not queried again. A different time marks
                    // it for reload.
                    if (dict[data.name.ToUpper()] == data.record_header.modify_time_utc)
                    {
                        dict.Remove(data.name.ToUpper());
                    }
                    else
                    {
                        changeList.Add(data.name);
                    }
                }
                // Changed entries leave dataList but their names stay in dict, so the next query
                // loads their database version together with names that were not cached at all.
                if (changeList.Count > 0)
                {
                    // changeList holds the exact cached names, so this match is case-sensitive,
                    // unlike the dict keys.
                    dataList.RemoveAll(m => changeList.Contains(m.name));
                }
                // Loads only the names left in dict, compared upper-cased on the database side.
                datas = context.omegasdkrules.OfType<T>().Where(m => dict.Keys.Contains(m.name.ToUpper())).OrderBy(m => m.name).ToList();
            }
            else if (string.IsNullOrEmpty(this.folder))
            {
                // No cached entries: a full load of T under the folder rule, ordered by name.
                datas = context.omegasdkrules.OfType<T>().OrderBy(m => m.name).ToList();
            }
            else if (this.folder.IsEmptyFolderPath())
            {
                datas = context.omegasdkrules.OfType<T>().Where(m => string.IsNullOrEmpty(m.folderPath)).OrderBy(m => m.name).ToList();
            }
            else
            {
                datas = context.omegasdkrules.OfType<T>().Where(m => m.folderPath == this.folder).OrderBy(m => m.name).ToList();
            }
            // For rows loaded here, each child collection is copied into a list and each child's
            // parent link is cleared, so no child refers back to its rule. Cached entries that
            // were kept skip this step. Only service, perf and ps rules have such children.
            datas.ForEach(rule =>
            {
                if (rule is OmegaSDKRuleServiceTable)
                {
                    var service = rule as OmegaSDKRuleServiceTable;
                    var ones = service.omegasdkruleoneservices.ToList();
                    ones.ForEach(m => m.parent = null);
                    service.omegasdkruleoneservices = ones;
                }
                else if (rule is OmegaSDKRulePerfTable)
                {
                    var perf = rule as OmegaSDKRulePerfTable;
                    var ones = perf.omegasdkruleonecounters.ToList();
                    ones.ForEach(m => m.parent = null);
                    perf.omegasdkruleonecounters = ones;
                }
                else if (rule is OmegaSDKRulePSTable)
                {
                    var ps = rule as OmegaSDKRulePSTable;
                    var ones = ps.omegasdkrulepsparams.ToList();
                    ones.ForEach(m => m.parent = null);
                    ps.omegasdkrulepsparams = ones;
                }
            });
            // Kept cached entries join the loaded rows, and the whole list is re-sorted by name
            // ignoring case, so cached and loaded rows follow one order.
            if (dataList != null && dataList.Count > 0)
            {
                datas.AddRange(dataList);
                datas.Sort((m1, m2) => string.Compare(m1.name, m2.name, true));
            }
            // An empty result is returned as null, which the sync methods then store in the list
            // property.
            if (datas.Count <= 0)
            {
                return null;
            }
            return datas;
        }

        /// <summary>
        /// Applies dataList to the database rows of type T according to option. Existing rows are
        /// compared against all rows of T regardless of folder. With bSimulate set, decisions are
        /// still logged through funcLogger but nothing is removed or added. Deletions are saved
        /// before inserts, and each phase calls SaveChanges every batchSize changes, default 100.
        /// The result is set by deletions and inserts in the main path and by OVERWRITE deletions
        /// when dataList is empty.
        /// </summary>
        private bool SetEntityList<T>(PelvatraOmegaforSQLServer_DataContext context, List<T> dataList, OmegaRestoreOption option, OmegaXferLogger funcLogger, Guid taskUuid, bool bSimulate, List<string> names_to_restore, int batchSize = 100) where T : OmegaSDKRuleTable
        {
            bool bDone = false;
            int count = 0;
            // All rows of T are read into a list before any change, so the removals below do not
            // disturb the iteration.
            var currentDatas = context.omegasdkrules.OfType<T>().ToList();
            // RowVersion is cleared on every incoming entry here and again just before each
            // insert.
            dataList?.ForEach(m => m.RowVersion = null);
            if (dataList != null && dataList.Count > 0)
            {
                if (names_to_restore != null)
                {
                    // names_to_restore narrows the incoming list by exact, case-sensitive name; a
                    // null list keeps all entries.
                    dataList.RemoveAll(m => !names_to_restore.Contains(m.name));
                }
                var dict = new Dictionary<string, DateTime>();
                // dict holds every existing name upper-cased; the rename search below checks
                // candidate names against it.
                currentDatas.ForEach(m => dict[m.name.ToUpper()] = m.record_header.modify_time_utc);
                count = 0;
                // modifyDict records incoming names that replace or rename an existing row: an
                // empty string for a replacement, the original name for a rename. Names missing
                // from it are new inserts, which the logging step detects through the missing key.
                var modifyDict = new Dictionary<string, string>();
                foreach (var entity in currentDatas)
                {
                    var bDelete = false;
                    // The incoming entry is matched to the existing row by name, ignoring case.
                    var data = dataList.Where(m => string.Compare(m.name, entity.name, true) == 0).FirstOrDefault();
                    if (data == null)
                    {
                        // An existing row with no incoming match is deleted only under OVERWRITE,
                        // and only when names_to_restore is null or names it exactly.
                        bDelete = (option == OmegaRestoreOption.OVERWRITE && (names_to_restore == null || names_to_restore.Contains(entity.name)));
                    }
                    else if (data.record_header.modify_time_utc != entity.record_header.modify_time_utc)
                    {
                        // Same name but a different modify time: under RENAME the incoming rule
                        // takes the first free name_N and the existing row stays; under any other
                        // option the existing row is deleted and the incoming one is later
                        // inserted in its place.
                        if (option == OmegaRestoreOption.RENAME)
                        {
                            // Example: existing "Cpu" and "Cpu_1", incoming "Cpu" with a different
                            // time: "Cpu_1" is taken, so the incoming rule becomes "Cpu_2" and
                            // modifyDict["CPU_2"] is "Cpu".
                            var index = 1;
                            while (true)
                            {
                                var name = string.Format("{0}_{1}", data.name, index);
                                if (!dict.ContainsKey(name.ToUpper()))
                                {
                                    modifyDict[name.ToUpper()] = data.name;
                                    data.name = name;
                                    break;
                                }
                                index++;
                            }
                        }
                        else
                        {
                            // The empty string marks a replacement, which is logged later as
                            // UPDATE rather than as DELETE plus INSERT.
                            modifyDict[data.name.ToUpper()] = string.Empty;
                            bDelete = true;
                        }
                    }
                    else
                    {
                        // Equal modify times mean nothing to write: the incoming entry is logged
                        // as skipped and removed from the insert list.
                        if (funcLogger != null)
                        {
                            funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.SKIPPED, data.name, null);
                        }
                        dataList.Remove(data);
                    }
                    if (bDelete)
                    {
                        // A row being replaced is not logged as deleted, since its replacement is
                        // logged as UPDATE.
                        if (!modifyDict.ContainsKey(entity.name.ToUpper()) && funcLogger != null)
                        {
                            funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.DELETE, entity.name, null);
                        }
                        if (!bSimulate)
                        {
                            context.omegasdkrules.Remove(entity);
                            count++;
                            // Removals are flushed every batchSize, and count restarts from zero
                            // after each save.
                            if (count >= batchSize)
                            {
                                context.SaveChanges();
                                count = 0;
                            }
                        }
                        bDone = true;
                    }
                }
                // Remaining deletions are saved before any insert, so outside simulation a
                // replaced rule's old row is gone before its new row is added.
                if (!bSimulate && count > 0)
                {
                    context.SaveChanges();
                    count = 0;
                }
                foreach (var rule in dataList)
                {
                    // Under any option except OVERWRITE, the rule and its children get new uuids
                    // and each child's mother_uuid points to the new rule uuid, so an inserted
                    // copy does not carry the identifiers of the row it came from. Under OVERWRITE
                    // the incoming uuids are kept.
                    if (option != OmegaRestoreOption.OVERWRITE)
                    {
                        rule.uuid = Guid.NewGuid();
                        if (rule is OmegaSDKRuleServiceTable)
                        {
                            var service = rule as OmegaSDKRuleServiceTable;
                            var ones = service.omegasdkruleoneservices?.ToList();
                            ones?.ForEach(m =>
                            {
                                m.uuid = Guid.NewGuid();
                                m.mother_uuid = rule.uuid;
                            });
                        }
                        else if (rule is OmegaSDKRulePerfTable)
                        {
                            var perf = rule as OmegaSDKRulePerfTable;
                            var ones = perf.omegasdkruleonecounters?.ToList();
                            ones?.ForEach(m =>
                            {
                                m.uuid = Guid.NewGuid();
                                m.mother_uuid = rule.uuid;
                            });
                        }
                        else if (rule is OmegaSDKRulePSTable)
                        {
                            var ps = rule as OmegaSDKRulePSTable;
                            var ones = ps.omegasdkrulepsparams?.ToList();
                            ones?.ForEach(m =>
                            {
                                m.uuid = Guid.NewGuid();
                                m.mother_uuid = rule.uuid;
                            });
                        }
                    }
                    // The checksum is computed from the final state, after any rename or new
                    // uuids.
                    rule.record_header.md5_checksum = rule.calculateCheckSum();
                    rule.RowVersion = null;
                    if (funcLogger != null)
                    {
                        try
                        {
                            // A name missing from modifyDict throws KeyNotFoundException, and the
                            // catch treats that as a plain insert. Example: "Cpu_2" from the
                            // rename above logs RENAME with "Cpu", a replaced "Mem" logs UPDATE,
                            // and a name not in the database logs INSERT.
                            var modifyType = modifyDict[rule.name.ToUpper()];
                            if (string.IsNullOrEmpty(modifyType))
                            {
                                if (funcLogger != null)
                                {
                                    funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.UPDATE, rule.name, null);
                                }
                            }
                            else
                            {
                                if (funcLogger != null)
                                {
                                    funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.RENAME, rule.name, modifyType);
                                }
                            }
                        }
                        catch
                        {
                            if (funcLogger != null)
                            {
                                funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.INSERT, rule.name, null);
                            }
                        }
                    }
                    // Adds are batched the same way as removals.
                    if (!bSimulate)
                    {
                        context.omegasdkrules.Add(rule);
                        count++;
                        if (count >= batchSize)
                        {
                            context.SaveChanges();
                            count = 0;
                        }
                    }
                    bDone = true;
                }
                // No bSimulate check is needed here, because count stays zero when simulating.
                if (count > 0)
                {
                    context.SaveChanges();
                    count = 0;
                }
            }
            else
            {
                // No incoming rules of this type. Under OVERWRITE every existing row of T is
                // deleted regardless of names_to_restore. Under other options only rows named in
                // names_to_restore are deleted and logged with a type-changed marker.
                foreach (var entity in currentDatas)
                {
                    if (option != OmegaRestoreOption.OVERWRITE)
                    {
                        // Here names_to_restore is matched ignoring case, unlike the filter
                        // applied to a non-empty dataList.
                        var bTypeChanged = names_to_restore != null && names_to_restore.Any(x => string.Compare(x, entity.name, true) == 0);
                        if (bTypeChanged)
                        {
                            if (funcLogger != null)
                            {
                                funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.DELETE, entity.name + " *** TYPE CHANGED ***", null);
                            }
                            if (!bSimulate)
                            {
                                context.omegasdkrules.Remove(entity);
                                count++;
                                if (count >= batchSize)
                                {
                                    context.SaveChanges();
                                    count = 0;
                                }
                            }
                        }
                    }
                    else
                    {
                        if (funcLogger != null)
                        {
                            funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.DELETE, entity.name, null);
                        }
                        if (!bSimulate)
                        {
                            context.omegasdkrules.Remove(entity);
                            count++;
                            if (count >= batchSize)
                            {
                                context.SaveChanges();
                                count = 0;
                            }
                        }
                        bDone = true;
                    }
                }
                // Final flush for this branch; in simulation count stays zero.
                if (!bSimulate && count > 0)
                {
                    context.SaveChanges();
                }
            }
            return bDone;
        }
        #endregion

    }
}
