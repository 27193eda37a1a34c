/*
 * Serves as a remotable front end for a host object and a rules database. Initialize stores the
 * host and points the shared benchmark callback at it, and ConfigureLogger and the audit and
 * progress paths send output back through that host when one is set. One of the three
 * InitializeCOPIA methods sets up the COPIA library for SQL Server, SQL Server Compact or SQLite
 * and throws a user exception if setup fails. The database methods each open their own COPIA
 * context: checking integrity, warming Entity Framework by querying every rule-table subtype,
 * searching rule names, and listing PS rule folders.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Reflection;
using System.Data.Entity.Infrastructure;
using System.Text.RegularExpressions;

using RalriTor;

using IxsaTo;
using PriveRa;
using SelveLor;
using DrareVel;
using TellaVo;
using GarroLia;
using System.Linq;
using BrireVia;
using PriveRa.Models;

namespace FenbeRia
{
    [Serializable]
    public partial class OmegaWebApi:DrareVel.MyMarshalByRefObject, OmegaWebApiInterface
    {
        /// <summary>
        /// Stays null until Initialize runs; each use checks for null, so calls made earlier simply
        /// skip the host logging and audit forwarding.
        /// </summary>
        private DomainHost _host;

        /// <summary>
        /// Handed out as the fnExternalSaveAuditLogs delegate by GetDbAuditUser, so audit logs come
        /// back here and go to the host with this instance as the sender.
        /// </summary>
        public void ExternalSaveAuditLogs(List<DbAuditLog> logs, Guid batchId, DbAuditUser auditUser)
        {
            if (_host != null) _host.SaveAuditLogs(this, logs, batchId, auditUser);
        }
        public void Initialize(TellaVo.DomainHost host)
        {
            _host = host;
            // The callback is a static field, so it is shared process-wide and the last instance
            // to be initialized sets it.
            DrareVel.BenchmarkTest._default_callback = host.fnlogBM;
        }
        public void ConfigureLogger(string path, string engineName, bool bUnicodeLog)
        {
            // Without a host, null is passed where the host's logImportant would go.
            DrareVel.Utilities.ConfigureSDKLogger(path, engineName, _host?.logImportant, false, bUnicodeLog, 5, "5MB");
        }
        /// <summary>
        /// Passed to each COPIA Initialize call as its progress callback, so library progress is
        /// logged as informational host messages.
        /// </summary>
        private void updateProgressMessage(string message)
        {
            _host?.DoLogWebApiMessage(OmegaErrLevel.INFORMATIONAL, message);
        }
        public void InitializeCOPIASqlServer(string sqlserver, string database, DrareVel.SQLMILogonOption? sqlmi, string logon, string password, bool trust_server_certificate, bool encrypt, bool bSqlLog, bool bDisableEDMX)
        {
            // A static flag set before initialization, so it holds for this setup and for every
            // later user of that class.
            DbConfigurationUsingModelStore.bDisabled = bDisableEDMX;
            // A null sqlmi is passed through as null; otherwise the enum value's description
            // string goes into the connection JSON.
            string COPIA_Json = PelvatraOmegaforMicrosoft365_COPIA.GetSqlServerJson(sqlserver, database, sqlmi == null ? null : DrareVel.Utilities.GetEnumDescription(sqlmi.Value), logon, password,
                                                                            trust_server_certificate, encrypt, bSqlLog);
            if (!PelvatraOmegaforMicrosoft365_COPIA.Initialize(PelvatraOmegaforMicrosoft365_DBType.SQLServer, COPIA_Json, string.Empty, updateProgressMessage))
                throw new DrareVel.MyUserException("Failed to initialize COPIA library");
        }
        public void InitializeCOPIASce(string path, bool bSqlLog, bool bDisableEDMX)
        {
            // Same sequence as the SQL Server path, with a compact-database JSON built from the
            // file path.
            DbConfigurationUsingModelStore.bDisabled = bDisableEDMX;
            string COPIA_Json = PelvatraOmegaforMicrosoft365_COPIA.GetSqlServerCompactJson(path, bSqlLog);
            if (!PelvatraOmegaforMicrosoft365_COPIA.Initialize(PelvatraOmegaforMicrosoft365_DBType.SQLServerCompact, COPIA_Json, string.Empty, updateProgressMessage))
                throw new DrareVel.MyUserException("Failed to initialize COPIA library");
        }
        public void InitializeCOPIASqlite(string path, bool bSqlLog, bool bDisableEDMX)
        {
            // Same sequence again, for an SQLite file.
            DbConfigurationUsingModelStore.bDisabled = bDisableEDMX;
            string COPIA_Json = PelvatraOmegaforMicrosoft365_COPIA.GetSqliteJson(path, bSqlLog);
            if (!PelvatraOmegaforMicrosoft365_COPIA.Initialize(PelvatraOmegaforMicrosoft365_DBType.SQLite, COPIA_Json, string.Empty, updateProgressMessage))
                throw new DrareVel.MyUserException("Failed to initialize COPIA library");
        }

        public void CheckDatabase()
        {
            if (!PelvatraOmegaforMicrosoft365_COPIA.CheckDatabase()) throw new DrareVel.MyUserException("Database integrity checking failed");
        }
        /// <summary>
        /// Running a FirstOrDefault query for T makes Entity Framework build its query and mapping
        /// work for that type; the row itself is discarded. PrimeEFInternalViewCache finds this
        /// method by its string name, so renaming it breaks that lookup.
        /// </summary>
        private void InternalPrimeEFType<T>(PriveRaContext context) where T : OmegaSDKRuleTable
        {
            var first = context.omegasdkrules.OfType<T>().FirstOrDefault();
        }

        public void PrimeEFInternalViewCache()
        {
            using (var context = PelvatraOmegaforMicrosoft365_COPIA.GetDbContext())
            {
                using (var benchmarktest = new DrareVel.BenchmarkTest("Pelvatra Omega for Microsoft 365: PrimeEFInternalViewCache"))
                {
                    // Collects every type in the rule table's assembly that derives from
                    // OmegaSDKRuleTable, directly or indirectly.
                    List<Type> deriveTable = typeof(OmegaSDKRuleTable).Assembly.GetTypes().Where(m => m.IsSubclassOf(typeof(OmegaSDKRuleTable))).ToList();

                    MethodInfo mi = typeof(OmegaWebApi).GetMethod("InternalPrimeEFType", BindingFlags.NonPublic | BindingFlags.Instance);

                    foreach (Type t in deriveTable)
                    {
                        // These two subclasses are left out of priming.
                        if (t == typeof(OmegaSDKRuleServiceTable) || t == typeof(OmegaSDKRulePerfTable)) continue;
                        // Closes the generic method over each subtype at run time, since the types
                        // are only known from reflection.
                        mi.MakeGenericMethod(t).Invoke(this, new object[] { context });
                    }
                }
            }
        }

        /// <summary>
        /// The checks run in order, so a rule matching more than one of these types gets the first
        /// label. Any other type throws, which aborts a Search that reaches it.
        /// </summary>
        private string GetRuleTypeString(OmegaSDKRuleTable rule)
        {
            if (rule is OmegaSDKRulePSTable)
                return "PS";
            else if (rule is OmegaSDKRuleTeamStorUsageTable)
                return "TEAMSTORUSAGE";
            else if (rule is OmegaSDKRuleOneDriveUsageTable)
                return "ONEDRIVEUSAGE";
            else if (rule is OmegaSDKRuleSPUrlSizeTable)
                return "SPURLSIZE";
            else if (rule is OmegaSDKRuleSPSiteChangeTable)
                return "SPSITECHANGE";
            else if (rule is OmegaSDKRuleSPSiteSizeTable)
                return "SPSITESIZE";
            else if (rule is OmegaSDKRuleSPSiteHealthTable)
                return "SPSITEHEALTH";
            else if (rule is OmegaSDKRuleMailRoundTripTable)
                return "MAILROUNDTRIP";
            else if (rule is OmegaSDKRuleMailboxInactiveTable)
                return "MAILBOXINACTIVE";
            else if (rule is OmegaSDKRuleMailboxItemTable)
                return "MAILBOXITEM";
            else if (rule is OmegaSDKRuleMailboxSizeTable)
                return "MAILBOXSIZE";
            else if (rule is OmegaSDKRuleMessageCenterTable)
                return "MESSAGECENTER";
            else if (rule is OmegaSDKRuleServiceHealthTable)
                return "SERVICEHEALTH";
            else if (rule is OmegaSDKRuleExpiringLicenseTable)
                return "EXPIRINGLICENSE";
            else if (rule is OmegaSDKRuleServiceConnectivityTable)
                return "SERVICECONNECTIVITY";

            throw new Exception("Unknown Rule type: " + rule.GetType().ToString());
        }

        public List<OmegaDbObject> Search(string pattern, bool bPartial)
        {
            var res = new List<OmegaDbObject>();

            // In partial mode, plain text is wrapped in wildcards, e.g. "mail" becomes "*mail*";
            // text that already holds * or ? or starts with "regex:" is left as is.
            if (bPartial && !string.IsNullOrEmpty(pattern) && !pattern.Contains("*") && !pattern.Contains("?") && !pattern.StartsWith("regex:", StringComparison.OrdinalIgnoreCase))
                pattern = "*" + pattern + "*";

            Regex r = null;
            // An empty pattern, or one that is only "*", is rejected, so a search can never list
            // every rule.
            if (string.IsNullOrEmpty(pattern) || pattern == "*") throw new MyUserException("Search pattern is not specified");
            if (pattern.StartsWith("regex:", StringComparison.OrdinalIgnoreCase))
            {
                // Drops the six-character prefix and leading spaces, e.g. "regex: ^PS" becomes
                // "^PS". A malformed expression makes the Regex constructor throw.
                pattern = pattern.Substring(6).TrimStart(new char[] { ' ' });
                r = new Regex(pattern, RegexOptions.IgnoreCase);
            }
            else if (pattern.IndexOf('*') >= 0 || pattern.IndexOf('?') >= 0)
            {
                // Wildcard patterns are handed to Utilities.IsLikeRegEx, and the Regex it returns
                // does the matching.
                r = Utilities.IsLikeRegEx(pattern);
            }

            using (var context = PelvatraOmegaforMicrosoft365_COPIA.GetDbContext())
            {
                // All rule names are loaded and sorted before the loop, so results come back in
                // name order.
                string[] names = context.omegasdkrules.OrderBy(m => m.name).Select(m => m.name).ToList().ToArray();
                foreach (var name in names)
                {
                    bool bFound = false;
                    // Without a regex, a name matches only if it equals the pattern, ignoring
                    // case.
                    if (r != null)
                    {
                        if (r.IsMatch(name)) bFound = true;
                    }
                    else if (String.Compare(name, pattern, true) == 0) bFound = true;

                    if (bFound)
                    {
                        // Each match reloads the full rule by name to fill in the header times,
                        // folder and type label.
                        OmegaSDKRuleTable rule = SDKRuleMarshalExtension.GetRuleByName(context, name);
                        OmegaDbObject o = new OmegaDbObject()
                        {
                            uuid = rule.uuid,
                            create_time_utc = rule.record_header.create_time_utc,
                            modify_time_utc = rule.record_header.modify_time_utc,
                            name = rule.name,
                            description = rule.description,
                            folderPath = rule.folderPath,
                            type = GetRuleTypeString(rule)
                        };
                        res.Add(o);
                    }
                }
                return res;
            }
        }
        private DbAuditUser GetDbAuditUser(TellaVo.OmegaDbAuditUser auditUser)
        {
            // An audit user is built only when a user name is present; otherwise null is returned.
            // It carries ExternalSaveAuditLogs so its logs reach the host.
            return (auditUser != null && !String.IsNullOrEmpty(auditUser.user)) ? new DbAuditUser() { user = auditUser.user, workstation = auditUser.workstation, newOwner = auditUser.newOwner, fnExternalSaveAuditLogs = ExternalSaveAuditLogs } : null;
        }
        public List<string> GetCommonRuleSubFolders(string type)
        {
            using (var context = PelvatraOmegaforMicrosoft365_COPIA.GetDbContext())
            {
                // Matching is case-insensitive; a null type throws here, and any type other than
                // PS yields an empty list.
                switch (type.ToUpper())
                {
                    case "PS":
                        // Returns each distinct non-empty folder path used by PS rules.
                        return context.omegasdkrules.OfType<OmegaSDKRulePSTable>().Where(m => String.IsNullOrEmpty(m.folderPath) == false).Select(m => m.folderPath).Distinct().ToList();

                    default:
                        return new List<string>();
                }
            }
        }

    }
}
