using DrareVel;
using BrireVia;
using RalriTor;
using TellaVo;
using PelsaLio;
using TaltaDex;
using BribeLiaforSQLServer_DATA.Models;
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Require = QuaveDex.Require;

namespace MelteBex
{
    /// <summary>
    /// Provides a way to work with Omega and Performance database from service-oriented applications.
    /// </summary>
    public partial class OmegaWebApi : MyMarshalByRefObject, OmegaWebApiInterface
    {
        #region Common Methods

        public List<OmegaDbObject> GetList(string type)
        {
            var results = new List<OmegaDbObject>();

            if (String.IsNullOrEmpty(type))
                type = "*";

            switch (type.ToUpper())
            {
                case "*":
                    foreach (var rule in BribeLiaforSQLServer_COPIA.Query<OmegaSDKRuleTable>())
                    {
                        OmegaDbObject obj = new OmegaDbObject
                        {
                            uuid = rule.uuid,
                            create_time_utc = rule.record_header.create_time_utc,
                            create_domain = rule.record_header.create_domain,
                            create_user = rule.record_header.create_user,
                            modify_time_utc = rule.record_header.modify_time_utc,
                            bundled = rule.bundled,
                            name = rule.name,
                            description = rule.description,
                            folderPath = rule.folderPath,
                            type = GetRuleTypeString(rule)
                        };

                        results.Add(obj);
                    }
                    return results.OrderBy(m => m.name).ToList<OmegaDbObject>();

                case "SERVICE":
                    return BribeLiaforSQLServer_COPIA.Query<OmegaSDKRuleServiceTable, OmegaSDKRuleTable>(null)
                                .Select(m => new OmegaDbObject
                                {
                                    uuid = m.uuid,
                                    create_time_utc = m.record_header.create_time_utc,
                                    create_domain = m.record_header.create_domain,
                                    create_user = m.record_header.create_user,
                                    modify_time_utc = m.record_header.modify_time_utc,
                                    bundled = m.bundled,
                                    name = m.name,
                                    description = m.description,
                                    folderPath = m.folderPath,
                                    type = "SERVICE"
                                })
                                .OrderBy(m => m.name).ToList<OmegaDbObject>();

                case "PERFORMANCE":
                    return BribeLiaforSQLServer_COPIA.Query<OmegaSDKRulePerfTable, OmegaSDKRuleTable>(null)
                                .Select(m => new OmegaDbObject
                                {
                                    uuid = m.uuid,
                                    create_time_utc = m.record_header.create_time_utc,
                                    create_domain = m.record_header.create_domain,
                                    create_user = m.record_header.create_user,
                                    modify_time_utc = m.record_header.modify_time_utc,
                                    bundled = m.bundled,
                                    name = m.name,
                                    description = m.description,
                                    folderPath = m.folderPath,
                                    type = "PERFORMANCE"
                                })
                                .OrderBy(m => m.name).ToList<OmegaDbObject>();

                case "PS":
                    return BribeLiaforSQLServer_COPIA.Query<OmegaSDKRulePSTable, OmegaSDKRuleTable>(null)
                                .Select(m => new OmegaDbObject
                                {
                                    uuid = m.uuid,
                                    create_time_utc = m.record_header.create_time_utc,
                                    create_domain = m.record_header.create_domain,
                                    create_user = m.record_header.create_user,
                                    modify_time_utc = m.record_header.modify_time_utc,
                                    bundled = m.bundled,
                                    name = m.name,
                                    description = m.description,
                                    folderPath = m.folderPath,
                                    type = "PS"
                                })
                                .OrderBy(m => m.name).ToList<OmegaDbObject>();

                case "SQLQUERY":
                    return BribeLiaforSQLServer_COPIA.Query<OmegaSDKRuleSQLQueryTable, OmegaSDKRuleTable>(null)
                                .Select(m => new OmegaDbObject
                                {
                                    uuid = m.uuid,
                                    create_time_utc = m.record_header.create_time_utc,
                                    create_domain = m.record_header.create_domain,
                                    create_user = m.record_header.create_user,
                                    modify_time_utc = m.record_header.modify_time_utc,
                                    bundled = m.bundled,
                                    name = m.name,
                                    description = m.description,
                                    folderPath = m.folderPath,
                                    type = "SQLQUERY"
                                })
                                .OrderBy(m => m.name).ToList<OmegaDbObject>();

                case "SQLLOGON":
                    return BribeLiaforSQLServer_COPIA.Query<OmegaSDKRuleSQLLogonTable, OmegaSDKRuleTable>(null)
                                .Select(m => new OmegaDbObject
                                {
                                    uuid = m.uuid,
                                    create_time_utc = m.record_header.create_time_utc,
                                    create_domain = m.record_header.create_domain,
                                    create_user = m.record_header.create_user,
                                    modify_time_utc = m.record_header.modify_time_utc,
                                    bundled = m.bundled,
                                    name = m.name,
                                    description = m.description,
                                    folderPath = m.folderPath,
                                    type = "SQLLOGON"
                                })
                                .OrderBy(m => m.name).ToList<OmegaDbObject>();

                case "SQLJOB":
                    return BribeLiaforSQLServer_COPIA.Query<OmegaSDKRuleSQLJobTable, OmegaSDKRuleTable>(null)
                                .Select(m => new OmegaDbObject
                                {
                                    uuid = m.uuid,
                                    create_time_utc = m.record_header.create_time_utc,
                                    create_domain = m.record_header.create_domain,
                                    create_user = m.record_header.create_user,
                                    modify_time_utc = m.record_header.modify_time_utc,
                                    bundled = m.bundled,
                                    name = m.name,
                                    description = m.description,
                                    folderPath = m.folderPath,
                                    type = "SQLJOB"
                                })
                                .OrderBy(m => m.name).ToList<OmegaDbObject>();

                case "CONCURRENTUSER":
                    return BribeLiaforSQLServer_COPIA.Query<OmegaSDKRuleConcurrentUserTable, OmegaSDKRuleTable>(null)
                                .Select(m => new OmegaDbObject
                                {
                                    uuid = m.uuid,
                                    create_time_utc = m.record_header.create_time_utc,
                                    create_domain = m.record_header.create_domain,
                                    create_user = m.record_header.create_user,
                                    modify_time_utc = m.record_header.modify_time_utc,
                                    bundled = m.bundled,
                                    name = m.name,
                                    description = m.description,
                                    folderPath = m.folderPath,
                                    type = "CONCURRENTUSER"
                                })
                                .OrderBy(m => m.name).ToList<OmegaDbObject>();

                case "SQLLOCK":
                    return BribeLiaforSQLServer_COPIA.Query<OmegaSDKRuleSQLLockTable, OmegaSDKRuleTable>(null)
                                .Select(m => new OmegaDbObject
                                {
                                    uuid = m.uuid,
                                    create_time_utc = m.record_header.create_time_utc,
                                    create_domain = m.record_header.create_domain,
                                    create_user = m.record_header.create_user,
                                    modify_time_utc = m.record_header.modify_time_utc,
                                    bundled = m.bundled,
                                    name = m.name,
                                    description = m.description,
                                    folderPath = m.folderPath,
                                    type = "SQLLOCK"
                                })
                                .OrderBy(m => m.name).ToList<OmegaDbObject>();

                case "SQLDEADLOCK":
                    return BribeLiaforSQLServer_COPIA.Query<OmegaSDKRuleSQLDeadlockTable, OmegaSDKRuleTable>(null)
                                .Select(m => new OmegaDbObject
                                {
                                    uuid = m.uuid,
                                    create_time_utc = m.record_header.create_time_utc,
                                    create_domain = m.record_header.create_domain,
                                    create_user = m.record_header.create_user,
                                    modify_time_utc = m.record_header.modify_time_utc,
                                    bundled = m.bundled,
                                    name = m.name,
                                    description = m.description,
                                    folderPath = m.folderPath,
                                    type = "SQLDEADLOCK"
                                })
                                .OrderBy(m => m.name).ToList<OmegaDbObject>();

                case "DATABASEBACKUP":
                    return BribeLiaforSQLServer_COPIA.Query<OmegaSDKRuleDatabaseBackupTable, OmegaSDKRuleTable>(null)
                                .Select(m => new OmegaDbObject
                                {
                                    uuid = m.uuid,
                                    create_time_utc = m.record_header.create_time_utc,
                                    create_domain = m.record_header.create_domain,
                                    create_user = m.record_header.create_user,
                                    modify_time_utc = m.record_header.modify_time_utc,
                                    bundled = m.bundled,
                                    name = m.name,
                                    description = m.description,
                                    folderPath = m.folderPath,
                                    type = "DATABASEBACKUP"
                                })
                                .OrderBy(m => m.name).ToList<OmegaDbObject>();

                case "DATABASEINTEGRITYCHECK":
                    return BribeLiaforSQLServer_COPIA.Query<OmegaSDKRuleDatabaseIntegrityCheckTable, OmegaSDKRuleTable>(null)
                                .Select(m => new OmegaDbObject
                                {
                                    uuid = m.uuid,
                                    create_time_utc = m.record_header.create_time_utc,
                                    create_domain = m.record_header.create_domain,
                                    create_user = m.record_header.create_user,
                                    modify_time_utc = m.record_header.modify_time_utc,
                                    bundled = m.bundled,
                                    name = m.name,
                                    description = m.description,
                                    folderPath = m.folderPath,
                                    type = "DATABASEINTEGRITYCHECK"
                                })
                                .OrderBy(m => m.name).ToList<OmegaDbObject>();

                case "SQLPROCESSORUSAGE":
                    return BribeLiaforSQLServer_COPIA.Query<OmegaSDKRuleSQLProcessorUsageTable, OmegaSDKRuleTable>(null)
                                .Select(m => new OmegaDbObject
                                {
                                    uuid = m.uuid,
                                    create_time_utc = m.record_header.create_time_utc,
                                    create_domain = m.record_header.create_domain,
                                    create_user = m.record_header.create_user,
                                    modify_time_utc = m.record_header.modify_time_utc,
                                    bundled = m.bundled,
                                    name = m.name,
                                    description = m.description,
                                    folderPath = m.folderPath,
                                    type = "SQLPROCESSORUSAGE"
                                })
                                .OrderBy(m => m.name).ToList<OmegaDbObject>();

                case "SQLIOUSAGE":
                    return BribeLiaforSQLServer_COPIA.Query<OmegaSDKRuleSQLIOUsageTable, OmegaSDKRuleTable>(null)
                                .Select(m => new OmegaDbObject
                                {
                                    uuid = m.uuid,
                                    create_time_utc = m.record_header.create_time_utc,
                                    create_domain = m.record_header.create_domain,
                                    create_user = m.record_header.create_user,
                                    modify_time_utc = m.record_header.modify_time_utc,
                                    bundled = m.bundled,
                                    name = m.name,
                                    description = m.description,
                                    folderPath = m.folderPath,
                                    type = "SQLIOUSAGE"
                                })
                                .OrderBy(m => m.name).ToList<OmegaDbObject>();

                case "DATABASESIZE":
                    return BribeLiaforSQLServer_COPIA.Query<OmegaSDKRuleDatabaseSizeTable, OmegaSDKRuleTable>(null)
                                .Select(m => new OmegaDbObject
                                {
                                    uuid = m.uuid,
                                    create_time_utc = m.record_header.create_time_utc,
                                    create_domain = m.record_header.create_domain,
                                    create_user = m.record_header.create_user,
                                    modify_time_utc = m.record_header.modify_time_utc,
                                    bundled = m.bundled,
                                    name = m.name,
                                    description = m.description,
                                    folderPath = m.folderPath,
                                    type = "DATABASESIZE"
                                })
                                .OrderBy(m => m.name).ToList<OmegaDbObject>();

                case "TRANSACTIONLOGSIZE":
                    return BribeLiaforSQLServer_COPIA.Query<OmegaSDKRuleTransactionLogSizeTable, OmegaSDKRuleTable>(null)
                                .Select(m => new OmegaDbObject
                                {
                                    uuid = m.uuid,
                                    create_time_utc = m.record_header.create_time_utc,
                                    create_domain = m.record_header.create_domain,
                                    create_user = m.record_header.create_user,
                                    modify_time_utc = m.record_header.modify_time_utc,
                                    bundled = m.bundled,
                                    name = m.name,
                                    description = m.description,
                                    folderPath = m.folderPath,
                                    type = "TRANSACTIONLOGSIZE"
                                })
                                .OrderBy(m => m.name).ToList<OmegaDbObject>();

                case "QUERYBLOCKEDPROCESS":
                    return BribeLiaforSQLServer_COPIA.Query<OmegaSDKRuleQueryBlockedProcessTable, OmegaSDKRuleTable>(null)
                                .Select(m => new OmegaDbObject
                                {
                                    uuid = m.uuid,
                                    create_time_utc = m.record_header.create_time_utc,
                                    create_domain = m.record_header.create_domain,
                                    create_user = m.record_header.create_user,
                                    modify_time_utc = m.record_header.modify_time_utc,
                                    bundled = m.bundled,
                                    name = m.name,
                                    description = m.description,
                                    folderPath = m.folderPath,
                                    type = "QUERYBLOCKEDPROCESS"
                                })
                                .OrderBy(m => m.name).ToList<OmegaDbObject>();

                case "QUERYRUNAWAYPROCESS":
                    return BribeLiaforSQLServer_COPIA.Query<OmegaSDKRuleQueryRunawayProcessTable, OmegaSDKRuleTable>(null)
                                .Select(m => new OmegaDbObject
                                {
                                    uuid = m.uuid,
                                    create_time_utc = m.record_header.create_time_utc,
                                    create_domain = m.record_header.create_domain,
                                    create_user = m.record_header.create_user,
                                    modify_time_utc = m.record_header.modify_time_utc,
                                    bundled = m.bundled,
                                    name = m.name,
                                    description = m.description,
                                    folderPath = m.folderPath,
                                    type = "QUERYRUNAWAYPROCESS"
                                })
                                .OrderBy(m => m.name).ToList<OmegaDbObject>();

                case "RUNAWAYQUERY":
                    return BribeLiaforSQLServer_COPIA.Query<OmegaSDKRuleRunawayQueryTable, OmegaSDKRuleTable>(null)
                                .Select(m => new OmegaDbObject
                                {
                                    uuid = m.uuid,
                                    create_time_utc = m.record_header.create_time_utc,
                                    create_domain = m.record_header.create_domain,
                                    create_user = m.record_header.create_user,
                                    modify_time_utc = m.record_header.modify_time_utc,
                                    bundled = m.bundled,
                                    name = m.name,
                                    description = m.description,
                                    folderPath = m.folderPath,
                                    type = "RUNAWAYQUERY"
                                })
                                .OrderBy(m => m.name).ToList<OmegaDbObject>();

                case "INPROCESSRUNAWAYQUERY":
                    return BribeLiaforSQLServer_COPIA.Query<OmegaSDKRuleInProcessRunawayQueryTable, OmegaSDKRuleTable>(null)
                                .Select(m => new OmegaDbObject
                                {
                                    uuid = m.uuid,
                                    create_time_utc = m.record_header.create_time_utc,
                                    create_domain = m.record_header.create_domain,
                                    create_user = m.record_header.create_user,
                                    modify_time_utc = m.record_header.modify_time_utc,
                                    bundled = m.bundled,
                                    name = m.name,
                                    description = m.description,
                                    folderPath = m.folderPath,
                                    type = "INPROCESSRUNAWAYQUERY"
                                })
                                .OrderBy(m => m.name).ToList<OmegaDbObject>();

                case "BLOCKEDQUERY":
                    return BribeLiaforSQLServer_COPIA.Query<OmegaSDKRuleBlockedQueryTable, OmegaSDKRuleTable>(null)
                                .Select(m => new OmegaDbObject
                                {
                                    uuid = m.uuid,
                                    create_time_utc = m.record_header.create_time_utc,
                                    create_domain = m.record_header.create_domain,
                                    create_user = m.record_header.create_user,
                                    modify_time_utc = m.record_header.modify_time_utc,
                                    bundled = m.bundled,
                                    name = m.name,
                                    description = m.description,
                                    folderPath = m.folderPath,
                                    type = "BLOCKEDQUERY"
                                })
                                .OrderBy(m => m.name).ToList<OmegaDbObject>();

                case "SLOWRUNNINGTRIGGER":
                    return BribeLiaforSQLServer_COPIA.Query<OmegaSDKRuleSlowRunningTriggerTable, OmegaSDKRuleTable>(null)
                                .Select(m => new OmegaDbObject
                                {
                                    uuid = m.uuid,
                                    create_time_utc = m.record_header.create_time_utc,
                                    create_domain = m.record_header.create_domain,
                                    create_user = m.record_header.create_user,
                                    modify_time_utc = m.record_header.modify_time_utc,
                                    bundled = m.bundled,
                                    name = m.name,
                                    description = m.description,
                                    folderPath = m.folderPath,
                                    type = "SLOWRUNNINGTRIGGER"
                                })
                                .OrderBy(m => m.name).ToList<OmegaDbObject>();

                case "SLOWRUNNINGPROCEDURE":
                    return BribeLiaforSQLServer_COPIA.Query<OmegaSDKRuleSlowRunningProcedureTable, OmegaSDKRuleTable>(null)
                                .Select(m => new OmegaDbObject
                                {
                                    uuid = m.uuid,
                                    create_time_utc = m.record_header.create_time_utc,
                                    create_domain = m.record_header.create_domain,
                                    create_user = m.record_header.create_user,
                                    modify_time_utc = m.record_header.modify_time_utc,
                                    bundled = m.bundled,
                                    name = m.name,
                                    description = m.description,
                                    folderPath = m.folderPath,
                                    type = "SLOWRUNNINGPROCEDURE"
                                })
                                .OrderBy(m => m.name).ToList<OmegaDbObject>();

                case "AVERAGEFRAGMENTATIONINPERCENT":
                    return BribeLiaforSQLServer_COPIA.Query<OmegaSDKRuleAverageFragmentationInPercentTable, OmegaSDKRuleTable>(null)
                                .Select(m => new OmegaDbObject
                                {
                                    uuid = m.uuid,
                                    create_time_utc = m.record_header.create_time_utc,
                                    create_domain = m.record_header.create_domain,
                                    create_user = m.record_header.create_user,
                                    modify_time_utc = m.record_header.modify_time_utc,
                                    bundled = m.bundled,
                                    name = m.name,
                                    description = m.description,
                                    folderPath = m.folderPath,
                                    type = "AVERAGEFRAGMENTATIONINPERCENT"
                                })
                                .OrderBy(m => m.name).ToList<OmegaDbObject>();

                case "OFFLINEDATABASE":
                    return BribeLiaforSQLServer_COPIA.Query<OmegaSDKRuleOfflineDatabaseTable, OmegaSDKRuleTable>(null)
                                .Select(m => new OmegaDbObject
                                {
                                    uuid = m.uuid,
                                    create_time_utc = m.record_header.create_time_utc,
                                    create_domain = m.record_header.create_domain,
                                    create_user = m.record_header.create_user,
                                    modify_time_utc = m.record_header.modify_time_utc,
                                    bundled = m.bundled,
                                    name = m.name,
                                    description = m.description,
                                    folderPath = m.folderPath,
                                    type = "OFFLINEDATABASE"
                                })
                                .OrderBy(m => m.name).ToList<OmegaDbObject>();

                case "SECURITY":
                    return BribeLiaforSQLServer_COPIA.Query<OmegaSDKRuleSecurityTable, OmegaSDKRuleTable>(null)
                                .Select(m => new OmegaDbObject
                                {
                                    uuid = m.uuid,
                                    create_time_utc = m.record_header.create_time_utc,
                                    create_domain = m.record_header.create_domain,
                                    create_user = m.record_header.create_user,
                                    modify_time_utc = m.record_header.modify_time_utc,
                                    bundled = m.bundled,
                                    name = m.name,
                                    description = m.description,
                                    folderPath = m.folderPath,
                                    type = "SECURITY"
                                })
                                .OrderBy(m => m.name).ToList<OmegaDbObject>();

                case "LONGRUNNINGOPENTRANSACTIONS":
                    return BribeLiaforSQLServer_COPIA.Query<OmegaSDKRuleLongRunningOpenTransactionsTable, OmegaSDKRuleTable>(null)
                                .Select(m => new OmegaDbObject
                                {
                                    uuid = m.uuid,
                                    create_time_utc = m.record_header.create_time_utc,
                                    create_domain = m.record_header.create_domain,
                                    create_user = m.record_header.create_user,
                                    modify_time_utc = m.record_header.modify_time_utc,
                                    bundled = m.bundled,
                                    name = m.name,
                                    description = m.description,
                                    folderPath = m.folderPath,
                                    type = "LONGRUNNINGOPENTRANSACTIONS"
                                })
                                .OrderBy(m => m.name).ToList<OmegaDbObject>();

                default:
                    throw new MyUserException("Rule type '{0} is not supported", type);
            }
        }

        #endregion Common Methods
    }
}
