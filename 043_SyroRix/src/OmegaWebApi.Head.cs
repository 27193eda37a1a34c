/*
 * Holds the state and services the other OmegaWebApi methods rely on. Initialize stores the
 * DomainHost, and host callbacks, progress messages and audit-log forwarding all go through it;
 * they are silently skipped while it is null. The data layer is started by one of three
 * InitializeCOPIA methods, each of which throws MyUserException when RenvaVel_COPIA.Initialize
 * reports failure. Search and GetCommonRuleSubFolders open their own short-lived contexts.
 * GetRuleTypeString turns a rule table object into the type string reported to callers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Security;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using log4net;

using DrareVel;
using TellaVo;
using BrireVia;
using GarroLia;
using RalriTor;

using RenvaVelMarshal;
using SolteRen;
using CyriVio;
using WeltaRo;
using WeltaRo.Models;

// The head of the Exchange WebApi plug-in (the part the other OmegaWebApi files leave out): host, logger,
// data layer start-up and checks, search, audit user and rule type names, as in the other products' plug-ins.
namespace SyroRix
{
    public partial class OmegaWebApi : MyMarshalByRefObject, OmegaWebApiInterface
    {
        /// <summary>
        /// Null until Initialize runs. Every use in this file except Initialize goes through the ?.
        /// operator.
        /// </summary>
        private DomainHost _host = null;

        /// <summary>
        /// This is the target of the fnExternalSaveAuditLogs callback set in GetDbAuditUser. It
        /// hands this instance and the logs to the host, and it does nothing before Initialize.
        /// </summary>
        public void ExternalSaveAuditLogs(List<DbAuditLog> logs, Guid batchId, DbAuditUser auditUser) 
        {
            _host?.SaveAuditLogs(this, logs, batchId, auditUser);
        }

        public void Initialize(DomainHost host)
        {
            _host = host;
            // host is dereferenced here, so a null host throws. The benchmark callback is assigned
            // through the type name, so it is shared by every instance.
            BenchmarkTest._default_callback = host.fnlogBM;
        }

        public void ConfigureLogger(string path, string engineName, bool bUnicodeLog)
        {
            // Before Initialize the logImportant argument passed on is null.
            Utilities.ConfigureSDKLogger(path, engineName, _host?.logImportant, false, bUnicodeLog, 5, "5MB");
        }

        /// <summary>
        /// Each RenvaVel_COPIA.Initialize call receives this as its progress callback, and the
        /// messages reach the host at INFORMATIONAL level.
        /// </summary>
        void updateProgressMessage(string message)
        {
            _host?.DoLogWebApiMessage(OmegaErrLevel.INFORMATIONAL, message);
        }

        public List<OmegaDbObject> Search(string pattern, bool bPartial)
        {

            List<OmegaDbObject> rc = new List<OmegaDbObject>();

            // Partial searches wrap a plain pattern in wildcards, so "mail" becomes "*mail*".
            // Patterns that already contain * or ?, empty patterns, and patterns with a regex:
            // prefix are left as they are.
            if (bPartial && !String.IsNullOrEmpty(pattern) && !pattern.Contains("*") && !pattern.Contains("?") && pattern.StartsWith("regex:", StringComparison.OrdinalIgnoreCase) == false)
            {
                // Pad the pattern with wildcards on either end
                pattern = "*" + pattern + "*";
            }

            Regex p = null;

            // This check runs after padding, but an empty pattern is never padded, so empty input
            // and a bare "*" both end here. "**" would pass the check.
            if (String.IsNullOrEmpty(pattern) || pattern == "*")
                throw new MyUserException("Search pattern is not specified");
            // "regex: ^Mail" becomes the case-insensitive expression "^Mail" once the prefix and
            // leading spaces are removed. "regex:" alone leaves an empty expression, which matches
            // every name.
            if (pattern.StartsWith("regex:", StringComparison.OrdinalIgnoreCase))
            {
                pattern = pattern.Substring("regex:".Length);
                pattern = pattern.TrimStart(' ');
                p = new Regex(pattern, RegexOptions.IgnoreCase);
            }
            else if (pattern.IndexOf('*') >= 0 || pattern.IndexOf('?') >= 0)
                p = Utilities.IsLikeRegEx(pattern, false, false, false);
            // If p is still null, the pattern had no wildcards and no prefix. The loop below then
            // compares whole names, ignoring case.
            using (var s = RenvaVel_COPIA.GetDbContext(null))
            {
                // All rule names are loaded in sorted order first, so results come back ordered by
                // name. Each match then costs another GetRuleByName query for the full row.
                foreach (string ruleName in (from m in s.omegasdkrules orderby m.name select m.name).ToList())
                {
                    bool bDo = false;
                    if (p != null)
                    {
                        if (p.IsMatch(ruleName))
                            bDo = true;
                    }
                    else
                    {
                        if (String.Compare(ruleName, pattern, true) == 0)
                            bDo = true;
                    }
                    if (bDo)
                    {
                        OmegaSDKRuleTable rule = s.GetRuleByName(ruleName);

                        // The type value comes from GetRuleTypeString. It throws for an unlisted
                        // table type, which fails the whole search.
                        OmegaDbObject ab = new OmegaDbObject()
                        {
                            uuid = rule.uuid
                            , create_time_utc = rule.record_header.create_time_utc
                            , modify_time_utc = rule.record_header.modify_time_utc
                            , name = rule.name
                            , description = rule.description
                            , folderPath = rule.folderPath
                            , type = GetRuleTypeString(rule)
                        };
                        rc.Add(ab);
                    }
                }
                return rc;
            };
        }

        /// <summary>
        /// Returns null when there is no audit user or its user name is null or empty, and contexts
        /// are then opened without one. Otherwise the callback routes audit logs back through
        /// ExternalSaveAuditLogs to the host.
        /// </summary>
        private DbAuditUser GetDbAuditUser(OmegaDbAuditUser auditUser)
        {
            // Convert the OmegaDbAuditUser object to an GarroLia.DbAuditUser object
            if (auditUser == null || string.IsNullOrEmpty(auditUser.user))
                return null;
            else
                return new DbAuditUser()
                {
                    user = auditUser.user,
                    workstation = auditUser.workstation,
                    newOwner = auditUser.newOwner,
                    fnExternalSaveAuditLogs = this.ExternalSaveAuditLogs
                };
        }

        /// <summary>
        /// The EDMX flag goes into a static field before Initialize, so it is set when the data
        /// layer starts and is shared by every instance. If sqlmi is given, its enum description is
        /// passed; otherwise null is passed.
        /// </summary>
        public void InitializeCOPIASqlServer(string sqlserver, string database, SQLMILogonOption? sqlmi, string logon, string password, bool trust_server_certificate, bool encrypt, bool bSqlLog, bool bDisableEDMX)
        {
            DbConfigurationUsingModelStore.bDisabled = bDisableEDMX;
            string connJSON = RenvaVel_COPIA.GetSqlServerJson(sqlserver, database, sqlmi.HasValue ? Utilities.GetEnumDescription(sqlmi.Value) : null, logon, password, trust_server_certificate, encrypt, bSqlLog);
            bool rc = RenvaVel_COPIA.Initialize(RenvaVel_DBType.SQLServer, connJSON, String.Empty, updateProgressMessage);

            if (rc == false)
                throw new MyUserException("Failed to initialize COPIA library");

        }

        /// <summary>
        /// Follows the same steps as the SQL Server variant, but the connection JSON names a SQL
        /// Server Compact file.
        /// </summary>
        public void InitializeCOPIASce(string path, bool bSqlLog, bool bDisableEDMX)
        {
            DbConfigurationUsingModelStore.bDisabled = bDisableEDMX;
            string connJSON = RenvaVel_COPIA.GetSqlServerCompactJson(path, bSqlLog);
            bool rc = RenvaVel_COPIA.Initialize(RenvaVel_DBType.SQLServerCompact, connJSON, String.Empty, updateProgressMessage);

            if (rc == false)
                throw new MyUserException("Failed to initialize COPIA library");

        }

        /// <summary>
        /// Follows the same steps for a SQLite file.
        /// </summary>
        public void InitializeCOPIASqlite(string path, bool bSqlLog, bool bDisableEDMX)
        {
            DbConfigurationUsingModelStore.bDisabled = bDisableEDMX;
            string connJSON = RenvaVel_COPIA.GetSqliteJson(path, bSqlLog);
            bool rc = RenvaVel_COPIA.Initialize(RenvaVel_DBType.SQLite, connJSON, String.Empty, updateProgressMessage);

            if (rc == false)
                throw new MyUserException("Failed to initialize COPIA library");

        }

        /// <summary>
        /// Turns a false result into a MyUserException, so callers only have to handle exceptions.
        /// </summary>
        public void CheckDatabase()
        {
            bool rc = RenvaVel_COPIA.CheckDatabase();

            if (rc == false)
                throw new MyUserException("Database integrity checking failed");

        }

        /// <summary>
        /// Called only through reflection from PrimeEFInternalViewCache. The query result is thrown
        /// away.
        /// </summary>
        void InternalPrimeEFType<T>(WeltaRoContext context) where T : OmegaSDKRuleTable
        {
            var firstOrDefault = context.omegasdkrules.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// Runs one OfType query for each rule table subclass found in the two model assemblies.
        /// All queries share one context, and BenchmarkTest times the whole pass.
        /// </summary>
        public void PrimeEFInternalViewCache()
        {
            using (var context = RenvaVel_COPIA.GetDbContext(null))
            {
                using (new BenchmarkTest("Exchange: PrimeEFInternalViewCache", null, true))
                {
                    // By querying each Entity Type, we avoid the overhead of creating the CompiledQuery required to do it the first time.
                    List<Type> types = typeof(OmegaSDKRuleTable).Assembly.GetTypes().Concat(typeof(OmegaSDKRuleMailFlowTestTable).Assembly.GetTypes()).Where(m => m.IsSubclassOf(typeof(OmegaSDKRuleTable))).ToList();

                    // InternalPrimeEFType is private and generic, so it is found with the
                    // NonPublic and Instance flags. Each runtime type is then applied with
                    // MakeGenericMethod, because T cannot be named at compile time here.
                    MethodInfo priming = typeof(OmegaWebApi).GetMethod(nameof(InternalPrimeEFType), BindingFlags.Instance | BindingFlags.NonPublic);

                    foreach (Type type in types)
                    {
                        // The performance rule table is left out of priming.
                        if (type == typeof(OmegaSDKRulePerfTable))
                            continue;
                        var method = priming.MakeGenericMethod(new[] { type });
                        method.Invoke(this, new object[] { context });
                    }
                }
            }
        }

        /// <summary>
        /// The first matching is test wins, so a type that derives from another listed type gets
        /// whichever appears earlier. Any table type not listed throws a plain Exception naming the
        /// runtime type.
        /// </summary>
        string GetRuleTypeString(OmegaSDKRuleTable rule)
        {
            if (rule is OmegaSDKRuleServiceTable) return "SERVICE";
            if (rule is OmegaSDKRulePerfTable) return "PERFORMANCE";
            if (rule is OmegaSDKRulePSTable) return "PS";
            if (rule is OmegaSDKRuleMailFlowTestTable) return SolteRen.Constants.RuleMailFlowTestTypeString;
            if (rule is OmegaSDKRuleOutlookMAPIConnectivityTable) return SolteRen.Constants.RuleOutlookMAPIConnectivityTypeString;
            if (rule is OmegaSDKRuleExchangeWebServiceTable) return SolteRen.Constants.RuleExchangeWebServiceTypeString;
            if (rule is OmegaSDKRuleExchangeBaselineServiceHealthTable) return SolteRen.Constants.RuleExchangeBaselineServiceHealthTypeString;
            if (rule is OmegaSDKRuleExchangeTransportQueueTable) return SolteRen.Constants.RuleExchangeTransportQueueTypeString;
            if (rule is OmegaSDKRuleExchangeTransportConnectorTable) return SolteRen.Constants.RuleExchangeTransportConnectorTypeString;
            if (rule is OmegaSDKRuleInformationStorageMailboxDatabaseTable) return SolteRen.Constants.RuleInformationStorageMailboxDatabaseTypeString;
            if (rule is OmegaSDKRuleInformationStorageMailboxDatabaseStatusTable) return SolteRen.Constants.RuleInformationStorageMailboxDatabaseStatusTypeString;
            if (rule is OmegaSDKRuleInformationStoragePublicFolderDatabaseTable) return SolteRen.Constants.RuleInformationStoragePublicFolderDatabaseTypeString;
            if (rule is OmegaSDKRuleMailboxSizeLimitTable) return SolteRen.Constants.RuleMailboxSizeLimitTypeString;
            if (rule is OmegaSDKRuleMailboxMessageCountTable) return SolteRen.Constants.RuleMailboxMessageCountTypeString;
            if (rule is OmegaSDKRuleMailboxInactiveMailboxTable) return SolteRen.Constants.RuleMailboxInactiveMailboxTypeString;
            if (rule is OmegaSDKRuleMailboxInactiveMailboxUserTable) return SolteRen.Constants.RuleMailboxInactiveMailboxUserTypeString;
            if (rule is OmegaSDKRuleMailboxQuotaTable) return SolteRen.Constants.RuleMailboxQuotaTypeString;
            if (rule is OmegaSDKRuleSMTPProtocolTable) return SolteRen.Constants.RuleSMTPProtocolTypeString;
            if (rule is OmegaSDKRulePOPProtocolTable) return SolteRen.Constants.RulePOPProtocolTypeString;
            if (rule is OmegaSDKRuleIMAPProtocolTable) return SolteRen.Constants.RuleIMAPProtocolTypeString;

            throw new Exception("Unknown Rule type: " + rule.GetType().ToString());
        }

        /// <summary>
        /// The type is matched without regard to case because of ToUpper, and a null type throws
        /// there. Only SERVICE, PERFORMANCE and PS are handled; any other value falls through to an
        /// empty list.
        /// </summary>
        public List<string> GetCommonRuleSubFolders(string type)
        {
            using (var s = RenvaVel_COPIA.GetDbContext(null))
            {
                switch (type.ToUpper())
                {
                    case "SERVICE":
                        // Returns the distinct, non-empty folder paths of rules of this table
                        // type.
                        return (from m in s.omegasdkrules.OfType<OmegaSDKRuleServiceTable>()
                                where string.IsNullOrEmpty(m.folderPath) == false
                                select m.folderPath).Distinct().ToList();

                    case "PERFORMANCE":
                        return (from m in s.omegasdkrules.OfType<OmegaSDKRulePerfTable>()
                                where string.IsNullOrEmpty(m.folderPath) == false
                                select m.folderPath).Distinct().ToList();

                    case "PS":
                        return (from m in s.omegasdkrules.OfType<OmegaSDKRulePSTable>()
                                where string.IsNullOrEmpty(m.folderPath) == false
                                select m.folderPath).Distinct().ToList();
                }
            };

            return new List<string>();
        }
    }
}
