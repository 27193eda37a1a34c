/*
 * Exposes rule-database operations to a host object and forwards this object's log messages,
 * progress messages and audit logs back to that host. Initialize stores the host, and the log,
 * progress and audit forwards skip silently while it is still null. One of the three
 * InitializeCOPIA methods configures the static PelvatraOmegaforSNMP_COPIA library, and Search,
 * PrimeEFInternalViewCache and GetCommonRuleSubFolders open their contexts from that same library.
 * Search keeps the rule names that match an exact, wildcard or regex pattern and turns each hit
 * into an OmegaDbObject, with its type label taken from GetRuleTypeString.
 */
using DrareVel;
using BrireVia;
using RalriTor;
using GarroLia;
using TellaVo;
using PelriMex;
using SynoRa;
using SynoRa.Models;
using GarraTo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
namespace VelroVex
{
    public partial class OmegaWebApi : MyMarshalByRefObject, OmegaWebApiInterface

    {
        /// <summary>
        /// Stays null until Initialize runs, and each forward that uses it goes through ?., so
        /// those calls do nothing before then.
        /// </summary>
        private DomainHost _host = null;

        public void ExternalSaveAuditLogs(List<DbAuditLog> logs, Guid batchId, DbAuditUser auditUser)
        {
            // GetDbAuditUser hands this method out as fnExternalSaveAuditLogs, so audit logs saved
            // through that user reach the host along with this instance.
            _host?.SaveAuditLogs(this, logs, batchId, auditUser);
        }

        /// <summary>
        /// Unlike the other members, this one reads host directly, so host must not be null here.
        /// </summary>
        public void Initialize(DomainHost host)
        {
            // BenchmarkTest._default_callback below is a static field, so it is shared
            // process-wide, including the benchmark in PrimeEFInternalViewCache.
            _host = host;

            // Configure the benchmarking.
            DrareVel.BenchmarkTest._default_callback = host.fnlogBM;
        }

        public void ConfigureLogger(string path, string engineName, bool bUnicodeLog)
        {
            // Before Initialize, _host?.logImportant passes null as the important-message logger.
            Utilities.ConfigureSDKLogger(path, engineName, _host?.logImportant, false, bUnicodeLog);
        }

        /// <summary>
        /// Given as the progress callback to PelvatraOmegaforSNMP_COPIA.Initialize by all three
        /// InitializeCOPIA methods.
        /// </summary>
        private void updateProgressMessage(string message)
        {
            _host?.DoLogWebApiMessage(OmegaErrLevel.INFORMATIONAL, message);
        }

        // M E T H O D S -------------------------------------------

        public List<OmegaDbObject> Search(string pattern, bool bPartial)
        {
            // Works in two steps: it chooses a matcher (regex, wildcard, or exact text), then
            // tests it against every rule name in the database.
            var results = new List<OmegaDbObject>();

            // Check the pattern
            if (bPartial && !string.IsNullOrEmpty(pattern))
            {
                // Partial search wraps plain text only, so "vpn" becomes "*vpn*", while "vp?" or
                // "regex:..." pass through unchanged.
                if (pattern.Contains("*") == false
                       && pattern.Contains("?") == false
                       && pattern.StartsWith("regex:", StringComparison.OrdinalIgnoreCase) == false)
                {
                    pattern = "*" + pattern + "*";
                }
            }

            Regex p = null;
            // This check runs after the wrapping, so an empty pattern is still rejected with
            // bPartial set, and a bare "*" that would match everything is refused.
            if (string.IsNullOrEmpty(pattern) || pattern == "*")
            {
                throw new MyUserException("Search pattern is not specified");
            }

            if (pattern.StartsWith("regex:", StringComparison.OrdinalIgnoreCase))
            {
                // Regex search
                pattern = pattern.Substring(6).TrimStart(new char[] { ' ' });
                // Removes the 6-character prefix and any leading spaces, so "regex:  ^VPN" becomes
                // "^VPN", matched without regard to case. An invalid expression makes the Regex
                // constructor throw.
                p = new Regex(pattern, RegexOptions.IgnoreCase);
            }
            else if (pattern.IndexOf('*') >= 0 || pattern.IndexOf('?') >= 0)
            {
                // edge case- convert like to regex
                p = DrareVel.Utilities.IsLikeRegEx(pattern);
            }

            using (var context = PelvatraOmegaforSNMP_COPIA.GetDbContext())
            {
                // Names are sorted here, so the results come back in name order.
                var allNames = context.omegasdkrules.OrderBy(m => m.name).Select(m=>m.name).ToList();

                foreach (var testName in allNames)
                {
                    bool bFound = false;
                    // p is null only when the pattern had no regex prefix and no wildcard, and
                    // then the name must equal the pattern apart from case.
                    if (p != null)
                    {
                        // Match OK
                        if (p.IsMatch(testName))
                        {
                            bFound = true;
                        }
                    }
                    else
                    {
                        // Straight match case insensitive comparison
                        if (string.Compare(testName, pattern, true) == 0)
                        {
                            bFound = true;
                        }
                    }

                    if (bFound)
                    {
                        // Each hit is loaded in full by name. GetRuleTypeString throws for a rule
                        // subclass it does not list, and that ends the whole search.
                        var rule = context.GetRuleByName(testName);
                        var t = new OmegaDbObject()
                        {
                            uuid = rule.uuid,
                            create_time_utc = rule.record_header.create_time_utc,
                            modify_time_utc = rule.record_header.modify_time_utc,
                            name = rule.name,
                            description = rule.description,
                            folderPath = rule.folderPath,
                            type = GetRuleTypeString(rule)
                        };
                        results.Add(t);
                    }
                }
                return results;
            }
        }

        // Helper to convert an OmegaDbAuditUser object to DbAudit Audit User
        private DbAuditUser GetDbAuditUser(OmegaDbAuditUser auditUser)
        {
            // A null user, or one with an empty user name, counts as no audit user and yields
            // null.
            if (auditUser != null && string.IsNullOrEmpty(auditUser.user) == false)
            {
                // Sending fnExternalSaveAuditLogs with the user lets audit logs saved through it
                // come back through ExternalSaveAuditLogs to the host.
                var t = new DbAuditUser()
                {
                    user = auditUser.user,
                    workstation = auditUser.workstation,
                    newOwner = auditUser.newOwner,
                    fnExternalSaveAuditLogs = ExternalSaveAuditLogs
                };
                return t;
            }
            return null;
        }

        // Basic database Initialization
        public void InitializeCOPIASqlServer(string sqlserver, string database, SQLMILogonOption? sqlmi, string logon, string password, bool trust_server_certificate, bool encrypt, bool bSqlLog, bool bDisableEDMX)
        {
            // This static flag is set before Initialize is called, and all three initializers set
            // it the same way.
            DbConfigurationUsingModelStore.bDisabled = bDisableEDMX;

            // sqlmi is optional. Null is passed through, and any other value is sent as its enum
            // description text.
            var jsonConfig = PelvatraOmegaforSNMP_COPIA.GetSqlServerJson(sqlserver,
                                                                        database,
                                                                        sqlmi != null ? Utilities.GetEnumDescription(sqlmi.Value) : null,
                                                                        logon,
                                                                        password,
                                                                        trust_server_certificate,
                                                                        encrypt,
                                                                        bSqlLog);
            // A false return becomes a MyUserException. Progress text goes to the host through
            // updateProgressMessage.
            if (PelvatraOmegaforSNMP_COPIA.Initialize(PelvatraOmegaforSNMP_DBType.SQLServer, jsonConfig, string.Empty, updateProgressMessage) == false)
            {
                throw new MyUserException("Failed to initialize COPIA library");
            }
        }

        /// <summary>
        /// Same sequence as the SQL Server initializer, but the JSON needs only a file path.
        /// </summary>
        public void InitializeCOPIASce(string path, bool bSqlLog, bool bDisableEDMX)
        {
            DbConfigurationUsingModelStore.bDisabled = bDisableEDMX;

            var jsonConfig = PelvatraOmegaforSNMP_COPIA.GetSqlServerCompactJson(path, bSqlLog);
            if (PelvatraOmegaforSNMP_COPIA.Initialize(PelvatraOmegaforSNMP_DBType.SQLServerCompact, jsonConfig, string.Empty, updateProgressMessage) == false)
            {
                throw new MyUserException("Failed to initialize COPIA library");
            }
        }

        /// <summary>
        /// Same sequence again for a SQLite file.
        /// </summary>
        public void InitializeCOPIASqlite(string path, bool bSqlLog, bool bDisableEDMX)
        {
            DbConfigurationUsingModelStore.bDisabled = bDisableEDMX;

            var jsonConfig = PelvatraOmegaforSNMP_COPIA.GetSqliteJson(path, bSqlLog);
            if (PelvatraOmegaforSNMP_COPIA.Initialize(PelvatraOmegaforSNMP_DBType.SQLite, jsonConfig, string.Empty, updateProgressMessage) == false)
            {
                throw new MyUserException("Failed to initialize COPIA library");
            }
        }

        // Database Integrity Checks
        public void CheckDatabase()
        {
            // A false result from the library becomes a user-facing exception.
            if (PelvatraOmegaforSNMP_COPIA.CheckDatabase() == false)
            {
                throw new MyUserException("Database integrity checking failed");
            }
        }

        /// <summary>
        /// Kept generic so that PrimeEFInternalViewCache can close it over each rule subclass
        /// through reflection. The query runs only to make EF do its work, and its result is thrown
        /// away.
        /// </summary>
        void InternalPrimeEFType<T>(SynoRaContext context) where T : OmegaSDKRuleTable
        {
            context.omegasdkrules.OfType<T>().FirstOrDefault();
        }

        // Helper to force EF to generate view objects at this point, now.
        public void PrimeEFInternalViewCache()
        {
            // The query for each subclass runs inside one shared context and is timed as a single
            // benchmark.
            using (var context = PelvatraOmegaforSNMP_COPIA.GetDbContext())
            {
                using (new BenchmarkTest("Pelvatra Omega for SNMP: PrimeEFInternalViewCache"))
                {
                    // Get all subclassed of OmegaSDKRuleTable
                    var listTypes = typeof(OmegaSDKRuleTable).Assembly.GetTypes().Where(m => m.IsSubclassOf(typeof(OmegaSDKRuleTable))).ToList();

                    // Looked up by its name string, so renaming InternalPrimeEFType or making it
                    // public leaves t null, and MakeGenericMethod then throws.
                    var t = typeof(OmegaWebApi).GetMethod("InternalPrimeEFType", BindingFlags.NonPublic | BindingFlags.Instance);

                    // IsSubclassOf also matches indirect subclasses, but only types declared in
                    // OmegaSDKRuleTable's own assembly are found. The two types below are skipped.
                    foreach (var obj in listTypes)
                    {
                        // Skip OmegaSDKRuleServiceTable
                        if (obj == typeof(OmegaSDKRuleServiceTable))
                            continue;
                        // Skip OmegaSDKRulePerfTable
                        if (obj == typeof(OmegaSDKRulePerfTable))
                            continue;

                        var generic = t.MakeGenericMethod(obj);
                        // The context is passed as the single argument. An exception thrown inside
                        // arrives wrapped by Invoke.
                        generic.Invoke(this, new object[] { context });
                    }
                }
                return;
            }
        }

        /// <summary>
        /// is also matches derived classes, so if one table type inherits from another, the more
        /// derived test must come before the base test or it will never be reached.
        /// </summary>
        private string GetRuleTypeString(OmegaSDKRuleTable rule)
        {
            // First check the known types based on type of class
            if (rule is OmegaSDKRulePSTable)
                return "PS";
            else if (rule is OmegaSDKRuleDeviceMagicPortTable)
                return "DEVICEMAGICPORT";
            else if (rule is OmegaSDKRuleCISCORemoteAccessVPNActivityTable)
                return "CISCOREMOTEACCESSVPNACTIVITY";
            else if (rule is OmegaSDKRuleCISCORemoteAccessVPNGlobalStatisticsTable)
                return "CISCOREMOTEACCESSVPNGLOBALSTATISTICS";
            else if (rule is OmegaSDKRuleCISCORemoteAccessVPNLogonFailureTable)
                return "CISCOREMOTEACCESSVPNLOGONFAILURE";
            else if (rule is OmegaSDKRuleCISCOVPNTunnelGlobalStatisticsTable)
                return "CISCOVPNTUNNELGLOBALSTATISTICS";
            else if (rule is OmegaSDKRuleCISCOVPNTunnelPeerLostTable)
                return "CISCOVPNTUNNELPEERLOST";
            else if (rule is OmegaSDKRuleCISCOVPNTunnelActivityTable)
                return "CISCOVPNTUNNELACTIVITY";
            else if (rule is OmegaSDKRuleGenericVPNTable)
                return "GENERICVPN";
            else if (rule is OmegaSDKRuleSNMPTable)
                return "SNMP";
            else if (rule is OmegaSDKRuleSNMPTrapTable)
                return "SNMPTRAP";
            else if (rule is OmegaSDKRuleDeviceConfigurationTable)
                return "DEVICECONFIGURATION";
            else if (rule is OmegaSDKRuleLINKConnectivityTable)
                return "LINKCONNECTIVITY";
            else
                throw new Exception("Unknown Rule type: " + rule.GetType().ToString());
        }

        // Get Sub-Folders
        public List<string> GetCommonRuleSubFolders(string type)
        {
            // Only "PS" and "GENERICVPN" are recognised, in any case, so "ps" works too. Any other
            // value gives an empty list. A null type throws at ToUpper.
            using (var context = PelvatraOmegaforSNMP_COPIA.GetDbContext())
            {
                // Switch on type
                switch (type.ToUpper())
                {
                    case "PS":
                        {
                            // Blank folder paths are dropped and duplicates merged. Distinct does
                            // not promise any order.
                            return context.omegasdkrules.OfType<OmegaSDKRulePSTable>().Where(m => string.IsNullOrEmpty(m.folderPath) == false).Select(m=>m.folderPath).Distinct().ToList();
                        }
                    case "GENERICVPN":
                        {
                            return context.omegasdkrules.OfType<OmegaSDKRuleGenericVPNTable>().Where(m => string.IsNullOrEmpty(m.folderPath) == false).Select(m=>m.folderPath).Distinct().ToList();
                        }
                }

                // Unknown type
                return new List<string>();
            }
        }
    }
}
