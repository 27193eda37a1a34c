/*
 * Writes every stored monitoring rule to disk as JSON, one file per rule kind, in a given folder.
 * It opens one context from the TaltaDex data layer, and for each of 26 rule types filters the
 * shared rule set to that type. It sorts each list by name and serializes it to its own
 * lowercase-named file. The data layer must already be initialized, and nothing here catches
 * errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TellaVo;
using System.IO;
using System.Data;
using TaltaDex;
using DrareVel;
using System.Data.SqlClient;
using System.Data.OleDb;
using PelsaLio;
using RalriTor;
using GarroLia;
using log4net;
using QuaveDex;
using PelvatraOmegaforSQLServer_DATA.Models;
using BrireVia;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PelvatraOmegaforSQLServer_DATA;


namespace MelteBex
{
    public partial class OmegaWebApi : MyMarshalByRefObject, OmegaWebApiInterface
    {
        /// <summary>
        /// Each file holds one JSON array, which is "[]" when no rule of that kind exists.
        /// </summary>
        public void ExportRules(string folder)
        {
            // CreateDirectory also creates missing parent folders. An existing folder is kept, and
            // any files of the same names in it are overwritten.
            if (!Directory.Exists(folder)) Directory.CreateDirectory(folder);

            // GetDbContext throws MyUserException if the data layer was not initialized. No audit
            // user is passed, and the export only reads. The using block disposes the context
            // after the last file. Because nothing is caught, a failure partway through leaves the
            // earlier files written and the later ones missing.
            using (var context = PelvatraOmegaforSQLServer_COPIA.GetDbContext(null))
            {
                // OfType filters the shared rule set to one subtype. OrderBy then sorts by name,
                // so repeated exports list rules in the same order, and the unique name index
                // rules out ties. ToList runs the query immediately.
                List<OmegaSDKRuleServiceTable> result1 = context.omegasdkrules.OfType<OmegaSDKRuleServiceTable>().OrderBy(a => a.name).ToList();
                // ToLower applies only to the file-name literal, so the folder keeps its own case.
                // The backslash belongs to the literal and is appended directly to folder.
                // Ignoring reference loops drops a property that points back to an object already
                // being serialized, instead of throwing. JToken.ToString writes indented JSON, and
                // WriteAllText replaces any existing file.
                File.WriteAllText(folder + @"\service.json".ToLower(), JToken.FromObject(result1, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                List<OmegaSDKRulePerfTable> result2 = context.omegasdkrules.OfType<OmegaSDKRulePerfTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\perf.json".ToLower(), JToken.FromObject(result2, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                List<OmegaSDKRulePSTable> result3 = context.omegasdkrules.OfType<OmegaSDKRulePSTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\ps.json".ToLower(), JToken.FromObject(result3, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                List<OmegaSDKRuleSQLQueryTable> result4 = context.omegasdkrules.OfType<OmegaSDKRuleSQLQueryTable>().OrderBy(a => a.name).ToList();
                // Mixed-case names are lowercased before use: "SQLQuery.json" is written as
                // "sqlquery.json". Every file name in this export is therefore lowercase.
                File.WriteAllText(folder + @"\SQLQuery.json".ToLower(), JToken.FromObject(result4, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                List<OmegaSDKRuleSQLLogonTable> result5 = context.omegasdkrules.OfType<OmegaSDKRuleSQLLogonTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\SQLLogon.json".ToLower(), JToken.FromObject(result5, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                List<OmegaSDKRuleSQLJobTable> result6 = context.omegasdkrules.OfType<OmegaSDKRuleSQLJobTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\SQLJob.json".ToLower(), JToken.FromObject(result6, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                // Every step repeats the same pattern, so adding a rule kind needs one more query
                // and write pair with its own file name. A kind left out here is simply not
                // exported.
                List<OmegaSDKRuleConcurrentUserTable> result7 = context.omegasdkrules.OfType<OmegaSDKRuleConcurrentUserTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\ConcurrentUser.json".ToLower(), JToken.FromObject(result7, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                List<OmegaSDKRuleSQLLockTable> result8 = context.omegasdkrules.OfType<OmegaSDKRuleSQLLockTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\SQLLock.json".ToLower(), JToken.FromObject(result8, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                List<OmegaSDKRuleSQLDeadlockTable> result9 = context.omegasdkrules.OfType<OmegaSDKRuleSQLDeadlockTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\SQLDeadlock.json".ToLower(), JToken.FromObject(result9, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                // Each kind is a separate database round trip. All 26 queries run on the same
                // context, one after another.
                List<OmegaSDKRuleDatabaseBackupTable> result10 = context.omegasdkrules.OfType<OmegaSDKRuleDatabaseBackupTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\DatabaseBackup.json".ToLower(), JToken.FromObject(result10, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                List<OmegaSDKRuleDatabaseIntegrityCheckTable> result11 = context.omegasdkrules.OfType<OmegaSDKRuleDatabaseIntegrityCheckTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\DatabaseIntegrityCheck.json".ToLower(), JToken.FromObject(result11, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                List<OmegaSDKRuleSQLProcessorUsageTable> result12 = context.omegasdkrules.OfType<OmegaSDKRuleSQLProcessorUsageTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\SQLProcessorUsage.json".ToLower(), JToken.FromObject(result12, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                List<OmegaSDKRuleSQLIOUsageTable> result13 = context.omegasdkrules.OfType<OmegaSDKRuleSQLIOUsageTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\SQLIOUsage.json".ToLower(), JToken.FromObject(result13, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                List<OmegaSDKRuleDatabaseSizeTable> result14 = context.omegasdkrules.OfType<OmegaSDKRuleDatabaseSizeTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\DatabaseSize.json".ToLower(), JToken.FromObject(result14, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                List<OmegaSDKRuleTransactionLogSizeTable> result15 = context.omegasdkrules.OfType<OmegaSDKRuleTransactionLogSizeTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\TransactionLogSize.json".ToLower(), JToken.FromObject(result15, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                List<OmegaSDKRuleQueryBlockedProcessTable> result16 = context.omegasdkrules.OfType<OmegaSDKRuleQueryBlockedProcessTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\QueryBlockedProcess.json".ToLower(), JToken.FromObject(result16, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                List<OmegaSDKRuleQueryRunawayProcessTable> result17 = context.omegasdkrules.OfType<OmegaSDKRuleQueryRunawayProcessTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\QueryRunawayProcess.json".ToLower(), JToken.FromObject(result17, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                // RunawayQuery, QueryRunawayProcess and InProcessRunawayQuery are three distinct
                // types. Each is written to its own file.
                List<OmegaSDKRuleRunawayQueryTable> result18 = context.omegasdkrules.OfType<OmegaSDKRuleRunawayQueryTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\RunawayQuery.json".ToLower(), JToken.FromObject(result18, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                List<OmegaSDKRuleInProcessRunawayQueryTable> result19 = context.omegasdkrules.OfType<OmegaSDKRuleInProcessRunawayQueryTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\InProcessRunawayQuery.json".ToLower(), JToken.FromObject(result19, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                List<OmegaSDKRuleBlockedQueryTable> result20 = context.omegasdkrules.OfType<OmegaSDKRuleBlockedQueryTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\BlockedQuery.json".ToLower(), JToken.FromObject(result20, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                List<OmegaSDKRuleSlowRunningTriggerTable> result21 = context.omegasdkrules.OfType<OmegaSDKRuleSlowRunningTriggerTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\SlowRunningTrigger.json".ToLower(), JToken.FromObject(result21, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                List<OmegaSDKRuleSlowRunningProcedureTable> result22 = context.omegasdkrules.OfType<OmegaSDKRuleSlowRunningProcedureTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\SlowRunningProcedure.json".ToLower(), JToken.FromObject(result22, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                List<OmegaSDKRuleAverageFragmentationInPercentTable> result23 = context.omegasdkrules.OfType<OmegaSDKRuleAverageFragmentationInPercentTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\AverageFragmentationInPercent.json".ToLower(), JToken.FromObject(result23, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                List<OmegaSDKRuleOfflineDatabaseTable> result24 = context.omegasdkrules.OfType<OmegaSDKRuleOfflineDatabaseTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\OfflineDatabase.json".ToLower(), JToken.FromObject(result24, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                List<OmegaSDKRuleSecurityTable> result25 = context.omegasdkrules.OfType<OmegaSDKRuleSecurityTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\Security.json".ToLower(), JToken.FromObject(result25, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                List<OmegaSDKRuleLongRunningOpenTransactionsTable> result26 = context.omegasdkrules.OfType<OmegaSDKRuleLongRunningOpenTransactionsTable>().OrderBy(a => a.name).ToList();
                // This is the last of the 26 files. The context is disposed once this write
                // completes.
                File.WriteAllText(folder + @"\LongRunningOpenTransactions.json".ToLower(), JToken.FromObject(result26, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
            }
        }
    }
}
