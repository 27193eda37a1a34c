/*
 * Exposes rule management from the COPIA rule store to a remote caller through a host-supplied
 * DomainHost. The host is attached with Initialize, and one of the InitializeCOPIA methods picks
 * the backend (SQL Server, SQL Server Compact or SQLite). After that, Search,
 * GetCommonRuleSubFolders and PrimeEFInternalViewCache each open a short-lived data context to
 * read rules. Progress, logger and audit callbacks reach the host through the stored DomainHost
 * and are skipped while none is attached. Search matches rule names exactly, by wildcard or by a
 * "regex:" prefix, and tags each hit with a type string from GetRuleTypeString.
 */
using DrareVel;
using BrireVia;
using RalriTor;
using GarroLia;
using TellaVo;
using TaltaDex;
using PelvatraOmegaforSQLServer_DATA;
using PelvatraOmegaforSQLServer_DATA.Models;
using PelsaLio;
using QuaveDex;
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace MelteBex
{
    /// <summary>
    /// The OMEGA API class exposes omega rule management outside this assembly for remoting.
    /// </summary>
    [Serializable]
    public partial class OmegaWebApi : MyMarshalByRefObject, OmegaWebApiInterface
    {

        const int DATA_SIZE_IN_PERCENTAGE = 0;
        const int DATA_SIZE_IN_KB = 1;
        const int DATA_SIZE_IN_MB = 2;
        const int DATA_SIZE_IN_GB = 3;

        /// <summary>
        /// Null until Initialize runs, so every callback reached through ?. does nothing before
        /// then.
        /// </summary>
        DomainHost _host = null;

        //Audit log call-back 
        public void ExternalSaveAuditLogs(List<DbAuditLog> logs, Guid batchId, DbAuditUser auditUser)
        {
            // GetDbAuditUser places this method on each DbAuditUser it builds, so audit logs saved
            // by the data layer come back here and reach the host with this instance as sender.
            _host?.SaveAuditLogs(this, logs, batchId, auditUser);
        }

        public void Initialize(DomainHost host)
        {
            // Host must be non-null, because the next line reads host.fnlogBM directly.
            _host = host;
            // The benchmark callback is a static field, so it is set for every BenchmarkTest in
            // the process, not only those of this instance.
            BenchmarkTest._default_callback = host.fnlogBM;
        }

        public void ConfigureLogger(string path, string engineName, bool bUnicodeLog)
        {
            // Before Initialize, _host is null and the logger gets a null logImportant callback.
            Utilities.ConfigureSDKLogger(path, engineName, this._host?.logImportant, false, bUnicodeLog, 5, "5MB");
        }

        private void updateProgressMessage(string message)
        {
            _host?.DoLogWebApiMessage(OmegaErrLevel.INFORMATIONAL, message);
        }

        public List<OmegaDbObject> Search(string pattern, bool bPartial)
        {
            List<OmegaDbObject> rvalue = new List<OmegaDbObject>();
            // A partial search wraps a plain pattern in wildcards: "cpu" becomes "*cpu*". Patterns
            // that already have * or ? or start with "regex:" are left as they are.
            if (bPartial && !string.IsNullOrEmpty(pattern) && !pattern.Contains("*") && !pattern.Contains("?") && !pattern.StartsWith("regex:", StringComparison.OrdinalIgnoreCase)) pattern = "*" + pattern + "*";
            Regex reg = null;
            // The check runs after the wrap, and an empty pattern is never wrapped, so it is
            // always rejected. A bare "*" is rejected too, even when it is partial.
            if (string.IsNullOrEmpty(pattern) || pattern == "*") throw new MyUserException("Search pattern is not specified");
            if (pattern.StartsWith("regex:", StringComparison.OrdinalIgnoreCase))
            {
                // Drops the six-character prefix and any leading spaces: "regex: ^sql" becomes
                // "^sql", which is matched without regard to case. An invalid expression makes the
                // Regex constructor throw.
                pattern = pattern.Substring(6).TrimStart(' ');
                reg = new Regex(pattern, RegexOptions.IgnoreCase);
            }
            else if (pattern.IndexOf('*') >= 0 || pattern.IndexOf('?') >= 0)
            {
                // Wildcard patterns become a Regex. Otherwise reg stays null, and names are
                // compared with the whole pattern, ignoring case.
                reg = Utilities.IsLikeRegEx(pattern);
            }
            using (var context = PelvatraOmegaforSQLServer_COPIA.GetDbContext())
            {

                // Loads every rule name in sorted order and filters in memory, so results come
                // back in name order.
                var names = context.omegasdkrules.OrderBy(m => m.name).Select(m => m.name).ToList();
                foreach (var name in names)
                {
                    bool bselect = false;
                    if (reg != null)
                    {
                        if (reg.IsMatch(name)) bselect = true;
                    }
                    else if (string.Compare(name, pattern, true) == 0) bselect = true;
                    if (bselect)
                    {
                        // Each matching name costs one more lookup to fetch the full rule for the
                        // result fields.
                        var rule = context.GetRuleByName(name);
                        OmegaDbObject dbo = new OmegaDbObject()
                        {
                            uuid = rule.uuid,
                            create_time_utc = rule.record_header.create_time_utc,
                            modify_time_utc = rule.record_header.modify_time_utc,
                            name = rule.name,
                            description = rule.description,
                            folderPath = rule.folderPath,
                            type = GetRuleTypeString(rule)
                        };
                        rvalue.Add(dbo);
                    }
                }
                return rvalue;
            }
        }


        DbAuditUser GetDbAuditUser(OmegaDbAuditUser auditUser)
        {
            DbAuditUser rval;
            // With no audit user or an empty user name the result is null. Otherwise workstation
            // and newOwner are copied as given.
            if (auditUser != null && !string.IsNullOrEmpty(auditUser.user))
            {
                rval = new DbAuditUser()
                {
                    user = auditUser.user,
                    workstation = auditUser.workstation,
                    newOwner = auditUser.newOwner,
                    fnExternalSaveAuditLogs = ExternalSaveAuditLogs
                };
            }
            else
                rval = null;
            return rval;
        }




        public void InitializeCOPIASqlServer(string sqlserver, string database, SQLMILogonOption? sqlmi, string logon, string password, bool trust_server_certificate, bool encrypt, bool bSqlLog, bool bDisableEDMX)
        {
            // bDisabled is static, so it must be set before Initialize and affects all later
            // contexts.
            DbConfigurationUsingModelStore.bDisabled = bDisableEDMX;
            // A SQLMI option is passed as its enum description text, or as null when none is
            // given.
            string cs = PelvatraOmegaforSQLServer_COPIA.GetSqlServerJson(sqlserver, database,
                sqlmi.HasValue ? Utilities.GetEnumDescription<SQLMILogonOption>(sqlmi.Value) : null,
                logon, password, trust_server_certificate, encrypt, bSqlLog);

            // Initialize reports failure by returning false, which is turned into a
            // MyUserException. Its progress messages go to the host through updateProgressMessage.
            if (!PelvatraOmegaforSQLServer_COPIA.Initialize(PelvatraOmegaforSQLServer_DBType.SQLServer, cs, string.Empty, updateProgressMessage))
                throw new MyUserException("Failed to initialize COPIA library");
        }

        public void InitializeCOPIASce(string path, bool bSqlLog, bool bDisableEDMX)
        {
            DbConfigurationUsingModelStore.bDisabled = bDisableEDMX;
            // Same order as the SQL Server setup: set the flag, build the settings from the file
            // path, then initialize.
            string cs = PelvatraOmegaforSQLServer_COPIA.GetSqlServerCompactJson(path, bSqlLog);
            if (!PelvatraOmegaforSQLServer_COPIA.Initialize(PelvatraOmegaforSQLServer_DBType.SQLServerCompact, cs, string.Empty, updateProgressMessage))
                throw new MyUserException("Failed to initialize COPIA library");
        }

        public void InitializeCOPIASqlite(string path, bool bSqlLog, bool bDisableEDMX)
        {
            DbConfigurationUsingModelStore.bDisabled = bDisableEDMX;
            // Same sequence again, for a SQLite file.
            string cs = PelvatraOmegaforSQLServer_COPIA.GetSqliteJson(path, bSqlLog);
            if (!PelvatraOmegaforSQLServer_COPIA.Initialize(PelvatraOmegaforSQLServer_DBType.SQLite, cs, string.Empty, updateProgressMessage))
                throw new MyUserException("Failed to initialize COPIA library");
        }

        public void CheckDatabase()
        {
            // A false result is turned into a MyUserException for the caller.
            if (!PelvatraOmegaforSQLServer_COPIA.CheckDatabase())
                throw new MyUserException("Database integrity checking failed");
        }

        void InternalPrimeEFType<T>(PelvatraOmegaforSQLServer_DataContext context) where T : OmegaSDKRuleTable
        {
            // The result is discarded; only the query for type T matters here.
            var rvl = context.omegasdkrules.OfType<T>().FirstOrDefault();
        }

        public void PrimeEFInternalViewCache()
        {
            using (var context = PelvatraOmegaforSQLServer_COPIA.GetDbContext())
                using (new BenchmarkTest("Pelvatra Omega for SQL Server: PrimeEFInternalViewCache"))
                {
                    // IsSubclassOf also matches indirect subclasses, so every rule table type in
                    // the model assembly is included.
                    var rule_list = typeof(OmegaSDKRuleTable).Assembly.GetTypes().Where(m => m.IsSubclassOf(typeof(OmegaSDKRuleTable))).ToList();
                    // The generic method is looked up by name as a private instance method. If
                    // InternalPrimeEFType is renamed, generic is null and the loop throws.
                    MethodInfo generic = typeof(OmegaWebApi).GetMethod("InternalPrimeEFType", BindingFlags.Instance | BindingFlags.NonPublic);

                    foreach (var rule in rule_list)
                    {
                        // Closes the method over each rule type and runs it against one shared
                        // context, all inside a single benchmark scope.
                        generic.MakeGenericMethod(rule).Invoke(this, new object[] { context });
                    }
                }
        }



        string GetRuleTypeString(OmegaSDKRuleTable rule)
        {

            // The is checks also match subclasses, so if one listed type derives from another, the
            // first check that matches decides. Rule types not listed throw, and that makes Search
            // fail on any rule of such a type.
            if (rule is OmegaSDKRuleServiceTable) return "SERVICE";
            else if (rule is OmegaSDKRulePerfTable) return "PERFORMANCE";
            else if (rule is OmegaSDKRulePSTable) return "PS";
            else if (rule is OmegaSDKRuleSQLQueryTable) return "SQLQUERY";
            else if (rule is OmegaSDKRuleSQLLogonTable) return "SQLLOGON";
            else if (rule is OmegaSDKRuleSQLJobTable) return "SQLJOB";
            else if (rule is OmegaSDKRuleConcurrentUserTable) return "CONCURRENTUSER";
            else if (rule is OmegaSDKRuleSQLLockTable) return "SQLLOCK";
            else if (rule is OmegaSDKRuleSQLDeadlockTable) return "SQLDEADLOCK";
            else if (rule is OmegaSDKRuleDatabaseBackupTable) return "DATABASEBACKUP";
            else if (rule is OmegaSDKRuleDatabaseIntegrityCheckTable) return "DATABASEINTEGRITYCHECK";
            else if (rule is OmegaSDKRuleSQLProcessorUsageTable) return "SQLPROCESSORUSAGE";
            else if (rule is OmegaSDKRuleSQLIOUsageTable) return "SQLIOUSAGE";
            else if (rule is OmegaSDKRuleDatabaseSizeTable) return "DATABASESIZE";
            else if (rule is OmegaSDKRuleTransactionLogSizeTable) return "TRANSACTIONLOGSIZE";
            else if (rule is OmegaSDKRuleQueryBlockedProcessTable) return "QUERYBLOCKEDPROCESS";
            else if (rule is OmegaSDKRuleQueryRunawayProcessTable) return "QUERYRUNAWAYPROCESS";
            else if (rule is OmegaSDKRuleRunawayQueryTable) return "RUNAWAYQUERY";
            else if (rule is OmegaSDKRuleInProcessRunawayQueryTable) return "INPROCESSRUNAWAYQUERY";
            else if (rule is OmegaSDKRuleBlockedQueryTable) return "BLOCKEDQUERY";
            else if (rule is OmegaSDKRuleSlowRunningTriggerTable) return "SLOWRUNNINGTRIGGER";
            else if (rule is OmegaSDKRuleSlowRunningProcedureTable) return "SLOWRUNNINGPROCEDURE";
            else if (rule is OmegaSDKRuleAverageFragmentationInPercentTable) return "AVERAGEFRAGMENTATIONINPERCENT";
            else if (rule is OmegaSDKRuleOfflineDatabaseTable) return "OFFLINEDATABASE";
            else if (rule is OmegaSDKRuleSecurityTable) return "SECURITY";
            else if (rule is OmegaSDKRuleLongRunningOpenTransactionsTable) return "LONGRUNNINGOPENTRANSACTIONS";
            else throw new Exception("Unknown Rule type: " + rule.GetType().ToString());
        }



        public List<string> GetCommonRuleSubFolders(string type)
        {
            List<OmegaDbObject> rvalue = new List<OmegaDbObject>();
            using (var context = PelvatraOmegaforSQLServer_COPIA.GetDbContext())
            {
                // A null type throws here. Only SERVICE, PERFORMANCE and PS are handled,
                // case-insensitively; any other type falls through to an empty list.
                switch (type.ToUpper())
                {
                    case "SERVICE":
                        // Returns each distinct non-empty folder path used by rules of that type;
                        // paths differing only in case follow the database's comparison.
                        return context.omegasdkrules.OfType<OmegaSDKRuleServiceTable>().Where(m => string.IsNullOrEmpty(m.folderPath) == false).Select(m => m.folderPath).Distinct().ToList();
                    case "PERFORMANCE":
                        return context.omegasdkrules.OfType<OmegaSDKRulePerfTable>().Where(m => string.IsNullOrEmpty(m.folderPath) == false).Select(m => m.folderPath).Distinct().ToList();
                    case "PS":
                        return context.omegasdkrules.OfType<OmegaSDKRulePSTable>().Where(m => string.IsNullOrEmpty(m.folderPath) == false).Select(m => m.folderPath).Distinct().ToList();
                    default:
                        break;
                }

            }

            return new List<string>();
        }
    }
}
