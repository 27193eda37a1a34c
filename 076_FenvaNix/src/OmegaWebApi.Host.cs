/*
 * Connects this plug-in to its host and runs the rule-set jobs against the rule database.
 * Initialize keeps the host, and every host callback here goes through _host with a null check, so
 * nothing is forwarded before Initialize runs. One of the three InitializeCOPIA methods hands a
 * connection configuration to the COPIA library, whose GetDbContext every later job opens. The
 * ruleTypes table drives priming, seeding, export, type naming and sub-folder listing, so a type
 * added there is picked up by each of those loops. Audit users are turned into DbAuditUser objects
 * whose audit logs flow back to the host through ExternalSaveAuditLogs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

using BrireVia;
using DrareVel;
using RaldaDor;
using GarroLia;
using RalriTor;
using TellaVo;
using ObmeTo;
using ObmeTo.Models;
using SyvaVia;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FenvaNix
{
    // The plug-in's side of OmegaWebApiInterface that its host (CyleDex's OmegaDomain) calls: host and logger set-up,
    // data layer initialization, and the rule-set jobs (search, copy, seed, export, sub-folders).
    public partial class OmegaWebApi : MyMarshalByRefObject, OmegaWebApiInterface
    {
        /// <summary>
        /// Class-wide log4net logger named after this type; in this part only ImportATRules writes
        /// to it.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Null until Initialize runs; each use goes through ?., so audit logs and progress
        /// messages are dropped and the logger gets no important-message callback while it is null.
        /// </summary>
        private DomainHost _host = null;

        // The rule types of this product: the name GetList/GetRuleTypeString use, the seed/export file name, the table class.
        private static readonly List<Tuple<string, string, Type>> ruleTypes = new List<Tuple<string, string, Type>>
        {
            Tuple.Create("SERVICE", "Service", typeof(OmegaSDKRuleServiceTable)),
            Tuple.Create("PERFORMANCE", "Perf", typeof(OmegaSDKRulePerfTable)),
            Tuple.Create("PS", "PS", typeof(OmegaSDKRulePSTable)),
            Tuple.Create("WEBSITEAVAILABILITY", "WebsiteAvailability", typeof(OmegaSDKRuleWebsiteAvailabilityTable)),
            Tuple.Create("WEBSITERESPONSETIME", "WebsiteResponseTime", typeof(OmegaSDKRuleWebsiteResponseTimeTable)),
            Tuple.Create("WEBSITERELIABILITY", "WebsiteReliability", typeof(OmegaSDKRuleWebsiteReliabilityTable)),
            Tuple.Create("EMAILPERFORMANCE", "EmailPerformance", typeof(OmegaSDKRuleEmailPerformanceTable)),
            Tuple.Create("FTPSITE", "FTPSite", typeof(OmegaSDKRuleFTPSiteTable)),
            Tuple.Create("WEBSESSION", "WebSession", typeof(OmegaSDKRuleWebSessionTable)),
            Tuple.Create("IISWEBSITEAVAILABILITY", "IISWebsiteAvailability", typeof(OmegaSDKRuleIISWebsiteAvailabilityTable)),
            Tuple.Create("IISWEBSITERESPONSETIME", "IISWebsiteResponseTime", typeof(OmegaSDKRuleIISWebsiteResponseTimeTable)),
            Tuple.Create("IISWEBSITEERRORCODECHECK", "IISWebsiteErrorCodeCheck", typeof(OmegaSDKRuleIISWebsiteErrorCodeCheckTable)),
            Tuple.Create("IISAPPLICATIONPOOLAVAILABILITY", "IISApplicationPoolAvailability", typeof(OmegaSDKRuleIISApplicationPoolAvailabilityTable)),
            Tuple.Create("IISWORKERPROCESSCPUUSAGE", "IISWorkerProcessCPUUsage", typeof(OmegaSDKRuleIISWorkerProcessCPUUsageTable)),
            Tuple.Create("IISWORKERPROCESSCOUNT", "IISWorkerProcessCount", typeof(OmegaSDKRuleIISWorkerProcessCountTable)),
            Tuple.Create("IISWORKERPROCESSSTATUS", "IISWorkerProcessStatus", typeof(OmegaSDKRuleIISWorkerProcessStatusTable)),
            Tuple.Create("SERVERUPTIME", "ServerUptime", typeof(OmegaSDKRuleServerUptimeTable)),
            Tuple.Create("IDLEWORKERS", "IdleWorkers", typeof(OmegaSDKRuleIdleWorkersTable)),
            Tuple.Create("BUSYWORKERS", "BusyWorkers", typeof(OmegaSDKRuleBusyWorkersTable)),
            Tuple.Create("TOTALACCESS", "TotalAccess", typeof(OmegaSDKRuleTotalAccessTable)),
            Tuple.Create("REQUESTPERSECOND", "RequestPerSecond", typeof(OmegaSDKRuleRequestPerSecondTable)),
            Tuple.Create("BYTESPERSECOND", "BytesPerSecond", typeof(OmegaSDKRuleBytesPerSecondTable)),
        };

        /// <summary>
        /// Handed to each DbAuditUser as fnExternalSaveAuditLogs, so audit batches written by the
        /// data layer come back here and go to the host, tagged with this instance.
        /// </summary>
        public void ExternalSaveAuditLogs(List<DbAuditLog> logs, Guid batchId, DbAuditUser auditUser)
        {
            _host?.SaveAuditLogs(this, logs, batchId, auditUser);
        }

        /// <summary>
        /// Must run before the other jobs if their audit logs, progress messages and benchmark
        /// timings are to reach the host.
        /// </summary>
        public void Initialize(DomainHost host)
        {
            _host = host;
            // This is a static field, so the host's benchmark callback is used by every
            // BenchmarkTest in the process, including the one in PrimeEFInternalViewCache, not
            // only by this instance.
            DrareVel.BenchmarkTest._default_callback = host.fnlogBM;
        }

        public void ConfigureLogger(string path, string engineName, bool bUnicodeLog)
        {
            // Passes the host's logImportant callback, or null when no host is set yet, together
            // with a fixed false option and the caller's Unicode flag.
            Utilities.ConfigureSDKLogger(path, engineName, _host?.logImportant, false, bUnicodeLog);
        }

        /// <summary>
        /// Progress callback given to the COPIA Initialize calls; each message reaches the host as
        /// an informational Web API message.
        /// </summary>
        private void updateProgressMessage(string message)
        {
            _host?.DoLogWebApiMessage(OmegaErrLevel.INFORMATIONAL, message);
        }

        /// <summary>
        /// Returns null, meaning no audit identity, when no audit user is given or its user name is
        /// null or empty. Each call builds a new object, so Copy and SaveRule create two equal
        /// instances: one for the context and one for Add or Update.
        /// </summary>
        private DbAuditUser GetDbAuditUser(OmegaDbAuditUser auditUser)
        {
            if (auditUser != null && string.IsNullOrEmpty(auditUser.user) == false)
            {
                return new DbAuditUser()
                {
                    user = auditUser.user,
                    workstation = auditUser.workstation,
                    newOwner = auditUser.newOwner,
                    fnExternalSaveAuditLogs = ExternalSaveAuditLogs
                };
            }
            return null;
        }

        /// <summary>
        /// Stores the EDMX switch in a static before Initialize, so the setting is already in place
        /// when the library starts. A null sqlmi is passed on as null; otherwise the enum's
        /// description text is sent. A false result becomes a user-facing exception.
        /// </summary>
        public void InitializeCOPIASqlServer(string sqlserver, string database, SQLMILogonOption? sqlmi, string logon, string password, bool trust_server_certificate, bool encrypt, bool bSqlLog, bool bDisableEDMX)
        {
            DbConfigurationUsingModelStore.bDisabled = bDisableEDMX;
            var jsonConfig = PelvatraOmegaWebDefender_COPIA.GetSqlServerJson(sqlserver, database,
                sqlmi != null ? Utilities.GetEnumDescription(sqlmi.Value) : null, logon, password, trust_server_certificate, encrypt, bSqlLog);
            if (PelvatraOmegaWebDefender_COPIA.Initialize(PelvatraOmegaWebDefender_DBType.SQLServer, jsonConfig, string.Empty, updateProgressMessage) == false)
                throw new MyUserException("Failed to initialize COPIA library");
        }

        /// <summary>
        /// Same order as the SQL Server case, with a SQL Server Compact file path as the
        /// configuration.
        /// </summary>
        public void InitializeCOPIASce(string path, bool bSqlLog, bool bDisableEDMX)
        {
            DbConfigurationUsingModelStore.bDisabled = bDisableEDMX;
            var jsonConfig = PelvatraOmegaWebDefender_COPIA.GetSqlServerCompactJson(path, bSqlLog);
            if (PelvatraOmegaWebDefender_COPIA.Initialize(PelvatraOmegaWebDefender_DBType.SQLServerCompact, jsonConfig, string.Empty, updateProgressMessage) == false)
                throw new MyUserException("Failed to initialize COPIA library");
        }

        /// <summary>
        /// Same order as the SQL Server case, with a SQLite file path as the configuration.
        /// </summary>
        public void InitializeCOPIASqlite(string path, bool bSqlLog, bool bDisableEDMX)
        {
            DbConfigurationUsingModelStore.bDisabled = bDisableEDMX;
            var jsonConfig = PelvatraOmegaWebDefender_COPIA.GetSqliteJson(path, bSqlLog);
            if (PelvatraOmegaWebDefender_COPIA.Initialize(PelvatraOmegaWebDefender_DBType.SQLite, jsonConfig, string.Empty, updateProgressMessage) == false)
                throw new MyUserException("Failed to initialize COPIA library");
        }

        /// <summary>
        /// Turns a false integrity check result into a user-facing exception instead of returning
        /// it.
        /// </summary>
        public void CheckDatabase()
        {
            if (PelvatraOmegaWebDefender_COPIA.CheckDatabase() == false)
                throw new MyUserException("Database integrity checking failed");
        }

        /// <summary>
        /// The row it reads is thrown away; running an OfType&lt;T&gt; query is enough to make
        /// Entity Framework build its views for T. It is found by name through reflection only, so
        /// renaming it makes GetMethod return null and priming fail.
        /// </summary>
        void InternalPrimeEFType<T>(ObmeToContext context) where T : OmegaSDKRuleTable
        {
            context.omegasdkrules.OfType<T>().FirstOrDefault();
        }

        // Makes EF build its views of every rule type now.
        public void PrimeEFInternalViewCache()
        {
            // One context serves all the priming queries and is disposed after the loop; the
            // benchmark times the whole pass.
            using (var context = PelvatraOmegaWebDefender_COPIA.GetDbContext())
            using (new BenchmarkTest("Pelvatra Omega Web Defender: PrimeEFInternalViewCache"))
            {
                // NonPublic | Instance matches this private generic method; the name string must
                // stay in step with the method's name.
                var t = typeof(OmegaWebApi).GetMethod("InternalPrimeEFType", BindingFlags.NonPublic | BindingFlags.Instance);
                // Closes the generic method over each table type in ruleTypes, so one query is run
                // for every rule type.
                foreach (var ruleType in ruleTypes)
                    t.MakeGenericMethod(ruleType.Item3).Invoke(this, new object[] { context });
            }
        }

        /// <summary>
        /// Maps an entity back to its ruleTypes key, for example an OmegaSDKRuleFTPSiteTable to
        /// "FTPSITE".
        /// </summary>
        private string GetRuleTypeString(OmegaSDKRuleTable rule)
        {
            var type = rule.GetType();
            // Entity Framework lazy-loading proxies live in this namespace and derive from the
            // entity class, so one step up gives the class that ruleTypes lists.
            if (type.Namespace == "System.Data.Entity.DynamicProxies")
                type = type.BaseType;
            // The match is on exact type equality, so a subclass of a listed table type is not
            // found and ends in the exception below.
            var ruleType = ruleTypes.FirstOrDefault(m => m.Item3 == type);
            if (ruleType == null)
                throw new Exception("Unknown Rule type: " + rule.GetType().ToString());
            return ruleType.Item1;
        }

        /// <summary>
        /// With bPartial, a plain pattern gets wildcards on both sides: "web" becomes "*web*". A
        /// pattern that already holds * or ?, or starts with "regex:", is kept as given.
        /// </summary>
        public List<OmegaDbObject> Search(string pattern, bool bPartial)
        {
            if (bPartial && !string.IsNullOrEmpty(pattern) && !pattern.Contains("*") && !pattern.Contains("?")
                && !pattern.StartsWith("regex:", StringComparison.OrdinalIgnoreCase))
            {
                pattern = "*" + pattern + "*";
            }
            // Runs after the wrapping, so an empty pattern is still refused with bPartial set, and
            // a lone "*" that would match every rule is refused too.
            if (string.IsNullOrEmpty(pattern) || pattern == "*")
                throw new MyUserException("Search pattern is not specified");

            Regex p = null;
            // "regex: ^Web" becomes the case-insensitive expression "^Web": the six-character
            // prefix is cut off, then leading spaces are trimmed. The prefix test ignores case.
            if (pattern.StartsWith("regex:", StringComparison.OrdinalIgnoreCase))
                p = new Regex(pattern.Substring(6).TrimStart(' '), RegexOptions.IgnoreCase);
            else if (pattern.IndexOf('*') >= 0 || pattern.IndexOf('?') >= 0)
                p = DrareVel.Utilities.IsLikeRegEx(pattern);

            // When p stays null, the name must equal the pattern, ignoring case.
            var results = new List<OmegaDbObject>();
            using (var context = PelvatraOmegaWebDefender_COPIA.GetDbContext())
            {
                // Loads every rule, sorted by name, into memory and filters there, because a .NET
                // Regex cannot be translated into a database query. The results come out in name
                // order.
                foreach (var rule in context.omegasdkrules.OrderBy(m => m.name).ToList())
                {
                    // Uses the regex or wildcard matcher when one was built; otherwise compares
                    // the whole name, ignoring case.
                    if (p != null ? !p.IsMatch(rule.name) : string.Compare(rule.name, pattern, true) != 0)
                        continue;
                    // GetRuleTypeString throws on an unlisted type, which stops the whole search
                    // rather than skipping that rule.
                    results.Add(new OmegaDbObject()
                    {
                        uuid = rule.uuid,
                        create_time_utc = rule.record_header.create_time_utc,
                        modify_time_utc = rule.record_header.modify_time_utc,
                        name = rule.name,
                        description = rule.description,
                        folderPath = rule.folderPath,
                        type = GetRuleTypeString(rule)
                    });
                }
            }
            return results;
        }

        // Copies a rule under a new name: the common rule fields, the fields of its type and its child rows.
        public Guid Copy(string old_name, string new_name, OmegaDbAuditUser auditUser, out Guid old_uuid)
        {
            // The context carries the audit user, and so does the later Add call.
            using (var dbCtx = PelvatraOmegaWebDefender_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                // A missing source rule ends in a user-facing exception before old_uuid is set.
                OmegaSDKRuleTable old_item = dbCtx.GetRuleByName(old_name);
                if (old_item == null)
                    throw new MyUserException("Could not find rule definition ({0})", old_name);
                old_uuid = old_item.uuid;

                // Steps past a lazy-loading proxy, so the copy is created as the plain entity
                // class.
                var type = old_item.GetType();
                if (type.Namespace == "System.Data.Entity.DynamicProxies")
                    type = type.BaseType;
                // The concrete table type needs a public parameterless constructor, and the cast
                // requires it to derive from OmegaSDKRuleTable.
                var new_item = (OmegaSDKRuleTable)Activator.CreateInstance(type);
                new_item.name = new_name;
                new_item.CopyOmegaRuleBaseTable(old_item);
                // Walks from the concrete type up to OmegaSDKRuleTable, excluding it. DeclaredOnly
                // visits each level's properties once, and the base table's fields are left to
                // CopyOmegaRuleBaseTable.
                for (var t = type; t != typeof(OmegaSDKRuleTable); t = t.BaseType)
                {
                    foreach (var prop in t.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                    {
                        // Copies only writable value-type and string properties; navigation
                        // properties and collections are skipped and rebuilt below.
                        if (prop.CanWrite && (prop.PropertyType.IsValueType || prop.PropertyType == typeof(string)))
                            prop.SetValue(new_item, prop.GetValue(old_item));
                    }
                }

                // Child rows are rebuilt with fresh uuids, so the copy owns its own rows and does
                // not share the original's. Reading the old collections can trigger lazy loading
                // through the proxy.
                if (old_item is OmegaSDKRuleServiceTable oldService && oldService.omegasdkruleoneservices != null)
                {
                    ((OmegaSDKRuleServiceTable)new_item).omegasdkruleoneservices = oldService.omegasdkruleoneservices.Select(m => new OmegaSDKRuleOneServiceTable
                    {
                        uuid = Guid.NewGuid(), display_name = m.display_name, service_name = m.service_name, use_regexp = m.use_regexp, use_macro = m.use_macro
                    }).ToList();
                }
                // Counter ranks are copied as they are, unlike AssignPerf, which renumbers them
                // from zero.
                if (old_item is OmegaSDKRulePerfTable oldPerf && oldPerf.omegasdkruleonecounters != null)
                {
                    ((OmegaSDKRulePerfTable)new_item).omegasdkruleonecounters = oldPerf.omegasdkruleonecounters.Select(m => new OmegaSDKRuleOneCounterTable
                    {
                        uuid = Guid.NewGuid(), rank = m.rank, subrule_type = m.subrule_type, formula = m.formula, perf_object = m.perf_object,
                        perf_counter = m.perf_counter, perf_instance_include = m.perf_instance_include, perf_instance = m.perf_instance,
                        instance_use_regexp = m.instance_use_regexp, algorithm = m.algorithm, calculation = m.calculation,
                        delta_interval = m.delta_interval, scale = m.scale, compare = m.compare, value_1 = m.value_1, value_2 = m.value_2, var_name = m.var_name
                    }).ToList();
                }
                // PS parameters are copied with fresh uuids in the same way.
                if (old_item is OmegaSDKRulePSTable oldPS && oldPS.omegasdkrulepsparams != null)
                {
                    ((OmegaSDKRulePSTable)new_item).omegasdkrulepsparams = oldPS.omegasdkrulepsparams.Select(m => new OmegaSDKRulePSParamTable
                    {
                        uuid = Guid.NewGuid(), name = m.name, type = m.type, value = m.value
                    }).ToList();
                }

                // Finds the public static three-parameter Add and closes it over the concrete
                // type, since new_item is typed as the base class. First throws if no such
                // overload exists.
                var add = typeof(PelvatraOmegaWebDefender_COPIA).GetMethods(BindingFlags.Public | BindingFlags.Static)
                    .First(m => m.Name == "Add" && m.GetParameters().Length == 3).MakeGenericMethod(type);
                // A new DbAuditUser object is built for this call.
                int rows_added = (int)add.Invoke(null, new object[] { dbCtx, new_item, GetDbAuditUser(auditUser) });
                // Zero or a negative count of added rows means the copy failed.
                if (rows_added <= 0)
                    throw new MyUserException("Could not copy rule definition ({0})", old_name);
                return new_item.uuid;
            }
        }

        /// <summary>
        /// Runs SeedOneTable once for each ruleTypes entry, passing its file stem (for example
        /// "Perf") and bFresh. The method is found by name as a private instance generic, so
        /// renaming it breaks seeding.
        /// </summary>
        public void SeedDatabase(bool bFresh)
        {
            var seed = typeof(OmegaWebApi).GetMethod("SeedOneTable", BindingFlags.NonPublic | BindingFlags.Instance);
            foreach (var ruleType in ruleTypes)
                seed.MakeGenericMethod(ruleType.Item3).Invoke(this, new object[] { ruleType.Item2, bFresh });
        }

        // Writes the rules of each type to <folder>\<type>.json, the form SeedDatabase reads.
        public void ExportRules(string folder)
        {
            // Creates any missing folder so the writes below do not fail on a new path.
            if (!Directory.Exists(folder))
                Directory.CreateDirectory(folder);
            using (var db = PelvatraOmegaWebDefender_COPIA.GetDbContext())
            {
                foreach (var ruleType in ruleTypes)
                {
                    // Reloads every rule on each pass and filters in memory, because the type
                    // string comes from the entity class and is not a column. Each type's rules
                    // are sorted by name.
                    var rules = db.omegasdkrules.ToList().Where(m => GetRuleTypeString(m) == ruleType.Item1).OrderBy(a => a.name).ToList();
                    // The file name is lower-cased: "IISWebsiteAvailability" gives
                    // "iiswebsiteavailability.json". A type with no rules still writes a file
                    // holding "[]". Reference loops, such as a child row pointing back to its
                    // rule, are skipped during serialization.
                    File.WriteAllText(folder + @"\" + (ruleType.Item2 + ".json").ToLower(),
                        JToken.FromObject(rules, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                }
            }
        }

        /// <summary>
        /// The type is matched against the ruleTypes keys, ignoring case; an unknown type returns
        /// an empty list rather than throwing.
        /// </summary>
        public List<string> GetCommonRuleSubFolders(string type)
        {
            var ruleType = ruleTypes.FirstOrDefault(m => string.Compare(m.Item1, type, true) == 0);
            if (ruleType == null)
                return new List<string>();
            using (var context = PelvatraOmegaWebDefender_COPIA.GetDbContext())
            {
                // Returns each non-empty folder path once, in the order first met. Distinct uses
                // ordinal string equality, so paths that differ only in case both appear.
                return context.omegasdkrules.ToList().Where(m => GetRuleTypeString(m) == ruleType.Item1 && !string.IsNullOrEmpty(m.folderPath))
                    .Select(m => m.folderPath).Distinct().ToList();
            }
        }

        // No AT rule set of this product is known (its PRODUCT list holds no rule): nothing to import.
        public bool ImportATRules(string xmlPath, bool bOverwrite, bool bSimulate, List<string> usedRuleNames, List<Guid> excludeUuids, List<string> explictObjects, List<string> implicitObjects, string suffix)
        {
            log.WarnFormat("No AT rules of Pelvatra Omega Web Defender can be imported from {0}", xmlPath);
            // Returns false whatever the arguments are, after logging a warning that names the XML
            // path.
            return false;
        }
    }
}
