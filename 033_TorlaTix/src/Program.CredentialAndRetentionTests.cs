/*
 * Runs a series of configuration integrity tests against several product databases, and records
 * each problem twice: as a log line and as an IntegrityEntity appended to
 * GlobalVariables.g_integrity_entities. Every test first calls LogTestCase, which advances the
 * shared ref counter and sets the global test-group name. Each entity added afterwards copies both
 * values, so that call must come before any finding is recorded. The checks cover five things:
 * credential names referenced by network groups and licensed nodes must exist; compliance rules
 * used by relators are inspected for certain archive event-ID filters; archive repositories and
 * datastores must have retention settings; and pending console events must stay below a threshold.
 * Two pairs of key/value config helpers read settings with fallback defaults. Each test catches
 * every exception and logs it as fatal instead of rethrowing, so a failure ends only that test
 * while the findings it already added stay in the global list.
 */
using ValroVan;
using JalroRio;
using QuaroVia;
using QuaroVia.Models;
using DrareVel;
using ObnoLia;
using TorsaTor;
using TorsaTor.Models;
using log4net;
using log4net.Config;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using MivoVio;
using NorveNex;
using GarroLia;
using NorveNex.Models;
using AOF_DAL;
using AOF_DATA;
using AOF_DATA.Models;
using AOFCommon;

namespace TorlaTix
{
    partial class Program
    {
        /// <summary>
        /// Checks every credential reference in network groups and licensed nodes against the
        /// defined credential names. Each unmatched reference becomes one Error entity. A null or
        /// empty reference means nothing is assigned and is skipped, so one group can yield up to
        /// five findings and one node up to three.
        /// </summary>
        static void TestInvalidCredential(ref int TestCount)
        {
            // This runs before the try block, so the test number is consumed even when the
            // database work below throws.
            LogTestCase(ref TestCount, "Use Undefined Credentials in Licensed CMDB-X Nodes");

            try
            {
                using (QuaroViaContext db_atlas = PelvatraAtlas_COPIA.GetDbContext())
                {
                    // Credential names are loaded into memory once. Each reference is then matched
                    // with a linear, case-insensitive scan (string.Compare with ignoreCase true),
                    // so a reference "admin" matches a defined "ADMIN".
                    var credentials = db_atlas.omegacredentials.Select(m => m.name).ToList();
                    // A single flag covers all groups and all five fields. Any one miss suppresses
                    // the success line for network groups.
                    bool bValid = true;
                    
                    // testing Network Groups
                    foreach (NetworkGroupTable group in db_atlas.networkgroups)
                    {
                        // The five per-platform columns of a group are each tested independently
                        // with the same pattern: the column is non-empty and no defined name
                        // equals it ignoring case.
                        if (!string.IsNullOrEmpty(group.azure) && !credentials.Any(m => string.Compare(m, group.azure, true) == 0))
                        {
                            log.ErrorFormat("(Error) {0} - Network Group uses UNDEFINED Azure Credential: {1}", group.name, group.azure);
                            GlobalVariables.g_integrity_entities.Add(new IntegrityEntity
                            {
                                TestCase = TestCount,
                                TestGroup = GlobalVariables.g_integrity_testgroup,
                                Severity = "Error",
                                Location = "Network Group",
                                ObjectName = group.name,
                                Keywords = "CMDB-X,Network Group,Azure Credential",
                                Description = string.Format("Network Group use UNDEFINED Azure Credential: {0}", group.azure)
                            });
                            bValid = false;
                        }

                        if (!string.IsNullOrEmpty(group.xenserver) && !credentials.Any(m => string.Compare(m, group.xenserver, true) == 0))
                        {
                            log.ErrorFormat("(Error) {0} - Network Group uses UNDEFINED Xen Server Credential: {1}", group.name, group.xenserver);
                            GlobalVariables.g_integrity_entities.Add(new IntegrityEntity
                            {
                                TestCase = TestCount,
                                TestGroup = GlobalVariables.g_integrity_testgroup,
                                Severity = "Error",
                                Location = "Network Group",
                                ObjectName = group.name,
                                Keywords = "CMDB-X,Network Group,Xen Server Credential",
                                Description = string.Format("Network Group use UNDEFINED Xen Server Credential: {0}", group.xenserver)
                            });
                            bValid = false;
                        }

                        if (!string.IsNullOrEmpty(group.hyperv) && !credentials.Any(m => string.Compare(m, group.hyperv, true) == 0))
                        {
                            log.ErrorFormat("(Error) {0} - Network Group uses UNDEFINED Hyper-V Credential: {1}", group.name, group.hyperv);
                            GlobalVariables.g_integrity_entities.Add(new IntegrityEntity
                            {
                                TestCase = TestCount,
                                TestGroup = GlobalVariables.g_integrity_testgroup,
                                Severity = "Error",
                                Location = "Network Group",
                                ObjectName = group.name,
                                Keywords = "CMDB-X,Network Group,Hyper-V Credential",
                                Description = string.Format("Network Group use UNDEFINED Hyper-V Credential: {0}", group.hyperv)
                            });
                            bValid = false;
                        }

                        if (!string.IsNullOrEmpty(group.vmware) && !credentials.Any(m => string.Compare(m, group.vmware, true) == 0))
                        {
                            log.ErrorFormat("(Error) {0} - Network Group uses UNDEFINED VMware Credential: {1}", group.name, group.vmware);
                            GlobalVariables.g_integrity_entities.Add(new IntegrityEntity
                            {
                                TestCase = TestCount,
                                TestGroup = GlobalVariables.g_integrity_testgroup,
                                Severity = "Error",
                                Location = "Network Group",
                                ObjectName = group.name,
                                Keywords = "CMDB-X,Network Group,VMware Credential",
                                Description = string.Format("Network Group use UNDEFINED VMware Credential: {0}", group.vmware)
                            });
                            bValid = false;
                        }

                        if (!string.IsNullOrEmpty(group.snmp) && !credentials.Any(m => string.Compare(m, group.snmp, true) == 0))
                        {
                            log.ErrorFormat("(Error) {0} - Network Group uses UNDEFINED SNMP Credential: {1}", group.name, group.snmp);
                            GlobalVariables.g_integrity_entities.Add(new IntegrityEntity
                            {
                                TestCase = TestCount,
                                TestGroup = GlobalVariables.g_integrity_testgroup,
                                Severity = "Error",
                                Location = "Network Group",
                                ObjectName = group.name,
                                Keywords = "CMDB-X,Network Group,SNMP Credential",
                                Description = string.Format("Network Group use UNDEFINED SNMP Credential: {0}", group.snmp)
                            });
                            bValid = false;
                        }
                    }
                    
                    // The success line is logged only when no group produced a finding. Otherwise
                    // the individual errors above already describe the failures.
                    if (bValid)
                    {
                        log.InfoFormat("All Network Groups uses DEFINED Credentials");
                    }

                    // testing CMDB-X nodes
                    bValid = true;
                    // The flag was reset above so the node summary does not depend on the group
                    // results. Only entities with at least one licensed product row are checked,
                    // and ToList materialises that set before the loop body runs.
                    foreach (EntityTable entity in db_atlas.entitys
                        .Where(m => m.entitylicensedproducts.Any())
                        .ToList())
                    {
                        // Auth holds the user/password credential name of the node.
                        if (!string.IsNullOrEmpty(entity.Auth) && !credentials.Any(m => string.Compare(m, entity.Auth, true) == 0))
                        {
                            log.ErrorFormat("(Error) {0} - CMDB-X Node uses UNDEFINED User/Password Credential: {1}", entity.name, entity.Auth);
                            GlobalVariables.g_integrity_entities.Add(new IntegrityEntity
                            {
                                TestCase = TestCount,
                                TestGroup = GlobalVariables.g_integrity_testgroup,
                                Severity = "Error",
                                Location = "CMDB-X",
                                ObjectName = entity.name,
                                Keywords = "CMDB-X,User/Password Credential",
                                Description = string.Format("CMDB-X Node use UNDEFINED User/Password Credential: {0}", entity.Auth)
                            });
                            bValid = false;
                        }
                        // A node may have no SNMP row. The null test comes first, and &&
                        // short-circuits before Hosting is read on a missing object.
                        if (entity.entitysnmp != null && !string.IsNullOrEmpty(entity.entitysnmp.Hosting) && !credentials.Any(m => string.Compare(m, entity.entitysnmp.Hosting, true) == 0))
                        {
                            log.ErrorFormat("(Error) {0} - CMDB-X Node uses UNDEFINED SNMP Credential: {1}", entity.name, entity.entitysnmp.Hosting);
                            GlobalVariables.g_integrity_entities.Add(new IntegrityEntity
                            {
                                TestCase = TestCount,
                                TestGroup = GlobalVariables.g_integrity_testgroup,
                                Severity = "Error",
                                Location = "CMDB-X",
                                ObjectName = entity.name,
                                Keywords = "CMDB-X,SNMP Credential",
                                Description = string.Format("CMDB-X Node use UNDEFINED SNMP Credential: {0}", entity.entitysnmp.Hosting)
                            });
                            bValid = false;
                        }

                        // An undefined hosting credential is reported only when the environment
                        // maps to a label below. Otherwise the reference is skipped without any
                        // log entry.
                        if (!string.IsNullOrEmpty(entity.Hosting) && !credentials.Any(m => string.Compare(m, entity.Hosting, true) == 0))
                        {
                            string hosting = string.Empty;

                            // HostingEnv is converted with HostingEnvironment.NONE passed in.
                            // NONE, or any value without a case here, leaves hosting empty and so
                            // produces no finding.
                            switch (entity.HostingEnv.Int2Enum(HostingEnvironment.NONE))
                            {
                                case HostingEnvironment.AZURE:      hosting = "Azure";      break;
                                case HostingEnvironment.HYPERV:     hosting = "Hyper-V";    break;
                                case HostingEnvironment.VMWARE:     hosting = "VMware";     break;
                                case HostingEnvironment.XENSERVER:  hosting = "Xen Server"; break;
                            }

                            if (!string.IsNullOrEmpty(hosting))
                            {
                                // The placeholders are intentionally out of order: {2} is the
                                // environment label and {1} is the credential name. With label
                                // "Xen Server" and name "xs1", the message ends "UNDEFINED Xen
                                // Server Credential: xs1".
                                log.ErrorFormat("(Error) {0} - CMDB-X Node uses UNDEFINED {2} Credential: {1}", entity.name, entity.Hosting, hosting);
                                GlobalVariables.g_integrity_entities.Add(new IntegrityEntity
                                {
                                    TestCase = TestCount,
                                    TestGroup = GlobalVariables.g_integrity_testgroup,
                                    Severity = "Error",
                                    Location = "CMDB-X",
                                    ObjectName = entity.name,
                                    Keywords = "CMDB-X,User/Password Credential",
                                    Description = string.Format("CMDB-X Node use UNDEFINED {0} Credential: {1}", hosting, entity.Hosting)
                                });
                                bValid = false;
                            }
                        }
                    }
                    
                    if (bValid)
                    {
                        log.InfoFormat("All CMDB-X nodes uses DEFINED Credentials");
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged with its method name and stack trace but not rethrown.
                // Entities added before the failure are kept, and the caller simply continues.
                log.FatalFormat(@"Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
        }

        /// <summary>
        /// Prints a banner for a test and makes that test current. Every test must call this first,
        /// because each IntegrityEntity copies TestCount and g_integrity_testgroup at the moment it
        /// is created.
        /// </summary>
        private static void LogTestCase(ref int TestCount, string name)
        {
            // This global is shared state: it stays set until the next call, so entities added by
            // any later code inherit this group name.
            GlobalVariables.g_integrity_testgroup = name;
            log.Info("");
            log.Info("");
            log.Info("");
            log.Info("*******************************************************************************************");
            log.Info("***");
            // Pre-increment: a caller starting at 0 sees "TEST CASE 1", and the entities of this
            // test carry TestCase 1. The n0 format adds group separators, e.g. 1,234.
            log.InfoFormat("*** TEST CASE {0:n0} - {1}", ++TestCount, name);
            log.Info("***");
            log.Info("*******************************************************************************************");
            log.Info("");
            log.Info("");
            log.Info("");
        }

        /// <summary>
        /// Gathers the rule names that relator rules reference through the compliance-automator
        /// assembly prefix. It then reads those rules' archive event-ID filters with one raw SQL
        /// query and records some of them as Error findings, based on the filter shape. Afterwards
        /// it logs a summary of how many rule names were recorded.
        /// </summary>
        static void TestComplianceRule(ref int TestCount)
        {
            LogTestCase(ref TestCount, "Poorly Configured Windows Compliance Rule");
            
            try
            {
                // Keyed by rule name. The indexer assignment means a name returned twice keeps
                // only its last event-ID value and counts once in the summary, although an entity
                // is still added per row.
                Dictionary<string, string> overbroadedrules = new Dictionary<string, string>();

                // The table name for the raw query comes from the rule field of the first vendor
                // with this abbrev. If no such vendor exists, ?. yields null and the query is
                // skipped entirely.
                string prefix = PelvatraOmegaRTInfo.VendorInfo.GetVendors()
                    .Where(m => m.abbrev == "PelvatraComplianceAutomator")
                    .FirstOrDefault()
                    ?.rule;

                using (TorsaTorContext db_omega = PelvatraOmega_COPIA.GetDbContext())
                {
                    List<string> ruleNames = new List<string>();

                    // Relators in test mode are included only when g_include_test_relator is set.
                    // ToList loads the relators before their rule collections are walked.
                    foreach (OmegaRelatorTable relator in db_omega.omegarelators.Where(m => m.testmode == false || GlobalVariables.g_include_test_relator).ToList())
                    {
                        foreach (OmegaRelatorRuleTable relatorrule in relator.omegarelatorrules.ToList())
                        {
                            // The assembly prefix is matched ignoring case. If the same rule is
                            // used by several relators, the list holds duplicates, which the IN
                            // clause tolerates.
                            if (!string.IsNullOrEmpty(relatorrule.assembly_prefix) && String.Compare(relatorrule.assembly_prefix, "PelvatraComplianceAutomator", true) == 0)
                            {
                                ruleNames.Add(relatorrule.rule);
                            }
                        }
                    }

                    // Both conditions guard the query: an empty list would produce "IN ()", and a
                    // null prefix would leave no table name.
                    if (ruleNames.Count > 0 && prefix != null)
                    {
                        // Builds one placeholder per rule name, e.g. three names give
                        // "@p0,@p1,@p2". These match the parameter names Entity Framework assigns
                        // to the plain values passed to SqlQuery below, in the same order.
                        string strrules = string.Join(",", ruleNames.Select((m, i) => "@p" + i).ToList());

                        // Only the table name is formatted into the text, and the rule names
                        // travel as parameters. The query keeps only rows of the Windows
                        // compliance discriminator that have a non-null event-ID filter, sorted by
                        // name.
                        string sql = string.Format("SELECT NAME, WCP_ARCHIVE_EVENT_ID FROM {0} WHERE NAME IN ({1}) AND DISCRIMINATOR = 'omegasdkrulewindowscompliance' AND WCP_ARCHIVE_EVENT_ID IS NOT NULL ORDER BY NAME", prefix, strrules);
                        
                        // ComplianceRow is filled by matching its NAME and WCP_ARCHIVE_EVENT_ID
                        // properties to the selected column names.
                        foreach (var row in db_omega.Database.SqlQuery<ComplianceRow>(sql, ruleNames.ToArray<object>()).ToList())
                        {
                            // The flag starts true. The branches below turn it false for two
                            // filter shapes, and only rows where it ends false are recorded.
                            bool bOverBroaded = true; 

                            // This is an exact, case-sensitive string comparison. A filter with
                            // any other text is parsed below instead.
                            if (row.WCP_ARCHIVE_EVENT_ID == "1-9999")
                            {
                                bOverBroaded = false;
                            }
                            else
                            {
                                // The filter text is parsed into Ids entries, each carrying a
                                // bExclude flag.
                                IdFilter filter = new IdFilter(row.WCP_ARCHIVE_EVENT_ID);
                                // A row is recorded when the parsed filter has no include entry
                                // and at least one exclude entry. A filter with any include entry,
                                // or with no entries at all, keeps the flag true and is not
                                // recorded.
                                if (!filter.Ids.Any(m => m.bExclude == false))
                                {
                                    if (filter.Ids.Any(m=>m.bExclude == true))
                                    {
                                        bOverBroaded = false;
                                    }
                                }
                            }

                            if (!bOverBroaded)
                            {
                                // The event-ID text is stored for the summary, and an entity is
                                // added for this row.
                                overbroadedrules[row.NAME] = row.WCP_ARCHIVE_EVENT_ID;
                                GlobalVariables.g_integrity_entities.Add(new IntegrityEntity
                                {
                                    TestCase = TestCount,
                                    TestGroup = GlobalVariables.g_integrity_testgroup,
                                    Severity = "Error",
                                    Location = "Argent Compliance Automator",
                                    ObjectName = row.NAME,
                                    Keywords = "Windows Compliance Rule,Poorly Configured",
                                    Description = string.Format("Poorly Configured (Event ID: {0}). It will archive almost ALL Security Log events and consume huge volume of SQL DB Space", row.WCP_ARCHIVE_EVENT_ID)
                                });
                            }
                        }
                    }
                }

                // The summary runs after the database context is disposed and uses only the
                // dictionary: zero names gives an info line, one gives a single warning, and more
                // give one sorted, numbered warning.
                if (overbroadedrules.Count == 0)
                {
                    log.InfoFormat("All Windows Compliance Rules used in Relator are properly configured");
                }
                else if (overbroadedrules.Count == 1)
                {
                    string ruleName = overbroadedrules.Keys.First();
                    string eventId = overbroadedrules[ruleName];
                    log.WarnFormat("(Warning) {0} - Poorly configured Windows Compliance Rule (Event ID: {1})\r\n\r\n*** It will archive almost ALL Security Log events and consume huge volume of SQL DB Space ***", ruleName, eventId);
                }
                else
                {
                    List<string> rules = overbroadedrules.Keys.ToList();
                    // Sort uses the default string comparer, so names "B" and "A" print as "1. A
                    // (...)" then "2. B (...)".
                    rules.Sort();

                    string tally = "Following Windows Compliance Rules used in Relators are poorly configured.\r\n\r\n*** They will archive almost all Security Log events and consume huge volume of SQL DB Space ***" + Environment.NewLine;
                    for (int i = 0; i < rules.Count; i++)
                    {
                        string ruleName = rules[i];
                        string eventId = overbroadedrules[ruleName];
                        // Numbering is one-based, and each entry goes on a new line after the
                        // header text.
                        tally += Environment.NewLine + string.Format("{0}. {1} (Event ID: {2})", i + 1, ruleName, eventId);
                    }
                    log.Warn(tally);
                }
                
            }
            catch (Exception ex)
            {
                log.FatalFormat(@"Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
        }

        #region SIEM Mobar Value Helper Functions
        /// <summary>
        /// Reads a value from the config table by exact key_name. It returns the row's key_value,
        /// which can itself be null. defaultValue is returned when Get returns null or throws.
        /// </summary>
        public static string GetSIEMMobarStringValue(string keyname, string defaultValue = null)
        {
            string rtnvalue = defaultValue;

            try
            {
                NorveNex.Models.ConfigTable cfg = MivoVio.PelvatraSIEM_COPIA.Get<NorveNex.Models.ConfigTable>(m => m.key_name == keyname);
                if (cfg != null)
                {
                    rtnvalue = cfg.key_value;
                }
            }
            catch (Exception ex)
            {
                // The exception is logged but swallowed, and the method still returns
                // defaultValue.
                log.FatalFormat(@"Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionSimpleToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return rtnvalue;
        }

        /// <summary>
        /// Returns a positive integer config value or the default. Missing rows, non-numeric text,
        /// zero and negatives all give defaultValue. A parsed value above maxValue becomes
        /// maxValue, and one below minValue becomes minValue. defaultValue itself is never clamped.
        /// </summary>
        public static int GetSIEMMobarIntValue(string keyname, int defaultValue, int? maxValue = null, int? minValue = null)
        {
            int rtnvalue = defaultValue;

            try
            {
                NorveNex.Models.ConfigTable cfg = MivoVio.PelvatraSIEM_COPIA.Get<NorveNex.Models.ConfigTable>(m => m.key_name == keyname);
                if (cfg != null)
                {
                    // TryParse writes 0 to rtnvalue on failure, so the default has to be restored
                    // explicitly.
                    if (!int.TryParse(cfg.key_value, out rtnvalue))
                    {
                        rtnvalue = defaultValue;
                    }
                    else
                    {
                        // Because the branches are chained with else-if, at most one rule applies.
                        // With max 100 and min 10: 250 returns 100, 5 returns 10, and 0 returns
                        // the default even though it is below min.
                        if (rtnvalue <= 0) { rtnvalue = defaultValue; }
                        else if (maxValue.HasValue && rtnvalue > maxValue.Value) { rtnvalue = maxValue.Value; }
                        else if (minValue.HasValue && rtnvalue < minValue.Value) { rtnvalue = minValue.Value; }
                    }
                }
                else
                {
                    rtnvalue = defaultValue;
                }
            }
            catch (Exception ex)
            {
                log.FatalFormat(@"Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionSimpleToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            // An exception can only come from the lookup, before rtnvalue changes, so the catch
            // path returns defaultValue.
            return rtnvalue;
        }
        #endregion


        /// <summary>
        /// Reports archive repositories with no retention period, first for the configured default
        /// repository and then for every repository row.
        /// </summary>
        private static void TestArchiveRepositoryRetentionPolicy(ref int TestCount)
        {
            LogTestCase(ref TestCount, "Archive Repository Has No Retention Policy");


            try
            {
                string default_repository = GetSIEMMobarStringValue("DEFAULT_REPOSITORY");
                // The default-repository check runs only when DEFAULT_REPOSITORY is absent, empty,
                // or "{default}" ignoring case. Any other named repository skips this part.
                if (string.IsNullOrEmpty(default_repository) || String.Compare(default_repository, "{default}", true) == 0)
                {
                    // Passing 0 as the default makes a missing, unparsable, zero or negative
                    // DEFAULT_RETAIN_DAYS all come back as 0, which triggers the warning.
                    int default_retain_days = GetSIEMMobarIntValue("DEFAULT_RETAIN_DAYS", 0);
                    if (default_retain_days <= 0)
                    {
                        log.Warn("(Warning) Default Archive Repository DOES NOT have retention policy");
                        GlobalVariables.g_integrity_entities.Add(new IntegrityEntity
                        {
                            TestCase = TestCount,
                            TestGroup = GlobalVariables.g_integrity_testgroup,
                            Severity = "Warning",
                            Location = "Archive Repository",
                            ObjectName = "{default}",
                            Keywords = "Retention Policy",
                            Description = "Default Archive Repository DOES NOT have retention policy defined"
                        });
                    }
                }
                

                using (NorveNexContext db_siem = PelvatraSIEM_COPIA.GetDbContext())
                {
                    // A retain_days of zero or less counts as no retention. Each repository gets
                    // either a warning entity or an info line.
                    foreach (ArchiveRepositoryTable repository in db_siem.archiverepositorys.ToList())
                    {
                        if (repository.retain_days <= 0)
                        {
                            log.WarnFormat("(Warning) {0} - Archive Repository DOES NOT have retention policy defined", repository.name);
                            GlobalVariables.g_integrity_entities.Add(new IntegrityEntity
                            {
                                TestCase = TestCount,
                                TestGroup = GlobalVariables.g_integrity_testgroup,
                                Severity = "Warning",
                                Location = "Archive Repository",
                                ObjectName = repository.name,
                                Keywords = "Retention Policy",
                                Description = "Archive Repository DOES NOT have retention policy defined"
                            });
                        }
                        else
                        {
                            log.InfoFormat("{0} - Archive Repository has retention policy defined", repository.name);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.FatalFormat(@"Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
        }


        #region AOF Mobar Value HElper Functions
        /// <summary>
        /// This is the same lookup as GetSIEMMobarStringValue, but against the AOF config table. It
        /// returns key_value, or defaultValue when no row is found or the lookup throws.
        /// </summary>
        public static string GetAOFMobarStringValue(string keyname, string defaultValue = null)
        {
            string rtnvalue = defaultValue;

            try
            {
                AOF_DATA.Models.ConfigTable cfg = AOF_DAL.AOF_COPIA.Get<AOF_DATA.Models.ConfigTable>(m => m.key_name == keyname);
                if (cfg != null)
                {
                    rtnvalue = cfg.key_value;
                }
            }
            catch (Exception ex)
            {
                log.FatalFormat(@"Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionSimpleToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return rtnvalue;
        }

        /// <summary>
        /// This applies the same rules as GetSIEMMobarIntValue to the AOF config table.
        /// Non-numeric, zero or negative values give defaultValue, max is checked before min, and
        /// at most one clamp applies.
        /// </summary>
        public static int GetAOFMobarIntValue(string keyname, int defaultValue, int? maxValue = null, int? minValue = null)
        {
            int rtnvalue = defaultValue;

            try
            {
                AOF_DATA.Models.ConfigTable cfg = AOF_DAL.AOF_COPIA.Get<AOF_DATA.Models.ConfigTable>(m => m.key_name == keyname);
                if (cfg != null)
                {
                    // A failed TryParse leaves 0 in rtnvalue, hence the reset to the default.
                    if (!int.TryParse(cfg.key_value, out rtnvalue))
                    {
                        rtnvalue = defaultValue;
                    }
                    else
                    {
                        if (rtnvalue <= 0) { rtnvalue = defaultValue; }
                        else if (maxValue.HasValue && rtnvalue > maxValue.Value) { rtnvalue = maxValue.Value; }
                        else if (minValue.HasValue && rtnvalue < minValue.Value) { rtnvalue = minValue.Value; }
                    }
                }
                else
                {
                    rtnvalue = defaultValue;
                }
            }
            catch (Exception ex)
            {
                log.FatalFormat(@"Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionSimpleToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return rtnvalue;
        }
        #endregion


        /// <summary>
        /// Reports datastores that keep some data interval without a retention setting. It emits
        /// one warning entity per datastore, listing every uncovered interval together.
        /// </summary>
        private static void TestDataStoreRetentionPolicy(ref int TestCount)
        {
            LogTestCase(ref TestCount, "Data Store Has No Retention Policy");


            try
            {
                string default_datastore = GetAOFMobarStringValue("DEFAULT_DATASTORE");

                // As in the repository test, the default check applies only when DEFAULT_DATASTORE
                // is absent, empty, or "{default}" ignoring case.
                if (string.IsNullOrEmpty(default_datastore) || String.Compare(default_datastore, "{default}", true) == 0)
                {
                    // A default of 0 turns any missing or non-positive DEFAULT_RETAIN_DAYS into 0,
                    // and therefore into a warning.
                    int default_retain_days = GetAOFMobarIntValue("DEFAULT_RETAIN_DAYS", 0);
                    if (default_retain_days <= 0)
                    {
                        log.Warn("(Warning) Default Datastore DOES NOT have retention policy");
                        GlobalVariables.g_integrity_entities.Add(new IntegrityEntity
                        {
                            TestCase = TestCount,
                            TestGroup = GlobalVariables.g_integrity_testgroup,
                            Severity = "Warning",
                            Location = "Datastore",
                            ObjectName = "{default}",
                            Keywords = "Retention Policy",
                            Description = "Default Datastore DOES NOT have retention policy defined"
                        });
                    }
                }
                

                using (AOF_DataContext db_aof = AOF_COPIA.GetDbContext())
                {
                    foreach (DataStoreTable m in db_aof.datastores.ToList())
                    {
                        // This collects human-readable labels of the uncovered intervals. An empty
                        // list at the end means the datastore passes.
                        List<string> intervals = new List<string>();

                        // Raw data counts only when it is saved to the database and
                        // keep_raw_sharding is zero or less.
                        if (m.save_raw_data.Int2Enum(DS_SAVERAW.SAVE_RAW_DATABASE) == DS_SAVERAW.SAVE_RAW_DATABASE && m.keep_raw_sharding <= 0)
                        {
                            intervals.Add("Raw");
                        }

                        if (m.datastorecustomintervals != null)
                        {
                            // Custom intervals are visited in ascending interval_unit order, so
                            // labels group by unit. A null collection is skipped.
                            foreach (DataStoreCustomIntervalTable m1 in m.datastorecustomintervals.OrderBy(x => x.interval_unit).ToList())
                            {
                                // Only intervals with keep_sharding of zero or less are labelled.
                                if (m1.keep_sharding <= 0)
                                {
                                    // Units other than the three cases add no label, so such an
                                    // interval passes silently. The plural "s" is added when
                                    // interval is over 1, and n0 adds separators: 15 minutes gives
                                    // "15 Minutes", 1 hour gives "1 Hour", and 1440 minutes gives
                                    // "1,440 Minutes".
                                    switch (m1.interval_unit.Int2Enum(DS_INTERVAL.INTERVAL_HOUR))
                                    {
                                        case DS_INTERVAL.INTERVAL_MINUTE:    intervals.Add(string.Format("{0:n0} Minute{1}", m1.interval, m1.interval > 1 ? "s" : ""));   break;
                                        case DS_INTERVAL.INTERVAL_HOUR:      intervals.Add(string.Format("{0:n0} Hour{1}", m1.interval, m1.interval > 1 ? "s" : ""));     break;
                                        case DS_INTERVAL.INTERVAL_DAY:       intervals.Add(string.Format("{0:n0} Day{1}", m1.interval, m1.interval > 1 ? "s" : ""));       break;
                                    }
                                    
                                }
                            }
                        }

                        // Labels are joined with a comma and no space, e.g. "Raw,15 Minutes,1
                        // Day".
                        if (intervals.Count > 0)
                        {
                            log.WarnFormat("(Warning) {0} - Datastore DOES NOT have retention policy defined for intervals: {1}", m.name, string.Join(",", intervals));
                            GlobalVariables.g_integrity_entities.Add(new IntegrityEntity
                            {
                                TestCase = TestCount,
                                TestGroup = GlobalVariables.g_integrity_testgroup,
                                Severity = "Warning",
                                Location = "Datastore",
                                ObjectName = m.name,
                                Keywords = "Retention Policy",
                                Description = string.Format("Datastore DOES NOT have retention policy defined for intervals: {0}", string.Join(",", intervals))
                            });
                        }
                        else
                        {
                            log.InfoFormat("{0} - Datastore has retention policy defined for all intervals", m.name);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.FatalFormat(@"Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
        }


        /// <summary>
        /// Counts console rows with STATUS 0 and warns when there are 100 or more. A count of
        /// exactly 100 already takes the warning branch.
        /// </summary>
        private static void TestPendingEvents(ref int TestCount)
        {
            LogTestCase(ref TestCount, "Too Many Pending Events");


            try
            {
                using (var db_aam = AAM_DAL.AAM_COPIA.GetDbContext())
                {
                    string strsql;
                    strsql = "SELECT COUNT(*) FROM VALNEVO_AAM_CONSOLE WHERE STATUS = 0";
                    // COUNT(*) always returns exactly one row, so First has a value to read, and
                    // the result maps directly to int.
                    int PendingEvents = db_aam.Database.SqlQuery<int>(strsql).First();
                    if (PendingEvents < 100)
                    {
                        log.InfoFormat("Pending Event# = {0:n0} (<100)", PendingEvents);
                    }   
                    else
                    {
                        log.Warn("(Warning) Too Many Pending Events (>100) Please manage product more actively");
                        GlobalVariables.g_integrity_entities.Add(new IntegrityEntity
                        {
                            TestCase = TestCount,
                            TestGroup = GlobalVariables.g_integrity_testgroup,
                            Severity = "Warning",
                            Location = "Argent Alert Mechanism",
                            ObjectName = "Event Console",
                            Keywords = "Pending Events",
                            Description = "Too many Pending events. Please manage product more actively"
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                log.FatalFormat(@"Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
        }
    }
}
