/*
 * Runs integrity checks over the Relator definitions read through PelvatraOmega_COPIA (and, for
 * Generator names, PelvatraGSO_COPIA) and reports each problem twice: as a log line and as an
 * IntegrityEntity appended to the shared GlobalVariables.g_integrity_entities list. Every test
 * follows one pattern: LogTestCase takes the counter by reference, the resulting value of
 * TestCount tags every entity the test adds, and relators in test mode are skipped unless
 * g_include_test_relator is set. A test logs a single success line only when it found nothing to
 * report. Any exception is logged as fatal and swallowed, so a caller can run the tests one after
 * another, and entities added before the failure stay in the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.XPath;
using JalroRio;
using ValroVan;
using ObnoLia;
using TorsaTor.Models;
using MivoVio;
using PelvatraRTCore;
using RalriTor;
using VelsaVan;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZalriLix;
using DaldeMex;
using TellaVo;
using ElsaLia;
using PelreVel;
using PelvatraOmegaRTInfo;
using log4net;
using log4net.Config;
using log4net.Repository.Hierarchy;
using log4net.Core;
using System.CodeDom.Compiler;
using System.Text.RegularExpressions;
using System.Net.Http;
using AOF_DAL;
using AOF_DATA.Models;
using AOF_DATA;
using QuaroVia;
using TorsaTor;
using NorveNex.Models;
using NorveNex;
using ArgentGSO_DATA;
using DrareVel;
using CsvHelper;
using System.Management.Automation;
using System.Runtime.InteropServices;
using TalbeVo;
using CAL_DATA.Models;
using CAL_DAL;
using GarroLia;

namespace TorlaTix
{
    internal partial class Program
    {
        /// <summary>
        /// Checks that every Generator a Relator's monitoring groups name, primary or backup,
        /// exists as an agent, a secondary Generator (omegadaughters) or a GSO Generator
        /// (omegamotors); all name comparisons ignore case.
        /// </summary>
        static void TestInvalidEngine(ref int TestCount)
        {
            LogTestCase(ref TestCount, "Invalid Generator Used In Relator");
            try
            {
                VendorInfo.GetVendors();
                // Names of the Generators known to the GSO database, read in a context of their
                // own that is disposed before the Omega context opens.
                var agentGenerators = new List<string>();
                using (var gso_context = PelvatraGSO_COPIA.GetDbContext())
                {
                    agentGenerators = gso_context.omegamotors.Select(m => m.name).ToList();
                }

                // Maps each secondary Generator name to its cluster; if two rows share a name, the
                // later row's cluster wins. Keys serve the plain-name lookup, values serve the
                // pooled-cluster lookup.
                var daughters = new Dictionary<string, string>();
                using (var omega_context = PelvatraOmega_COPIA.GetDbContext())
                {
                    foreach (var daughter in omega_context.omegadaughters)
                    {
                        daughters[daughter.name] = daughter.cluster;
                    }

                    var agentEngines = omega_context.omegaagents.Select(m => m.name).ToList();
                    foreach (var relator in omega_context.omegarelators.Where(m => m.testmode == false || GlobalVariables.g_include_test_relator).ToList())
                    {
                        foreach (var mgroup in relator.omegarelatormgroups.ToList())
                        {
                            // The primary engine is always checked; backups are added only when
                            // the comma-separated field is non-empty.
                            var engines = new List<string> { mgroup.engine };

                            if (!String.IsNullOrEmpty(mgroup.backup_engines))
                            {
                                // Each backup name is trimmed, and duplicates against the primary
                                // are dropped. For example, primary "GenA" with backups "GenA,
                                // GenB ,GenA" gives ["GenA","GenB"], so each name is reported at
                                // most once per group.
                                var backup_engines = Array.ConvertAll(mgroup.backup_engines.Split(','), p => p.Trim()).ToList();
                                engines.AddRange(backup_engines);
                                engines = engines.Distinct().ToList();
                            }
                            // Tracks one monitoring group, not the whole Relator, so the "ALL used
                            // Generators" line can appear once for each clean group of the same
                            // Relator.
                            bool good = true;
                            foreach (var engine in engines)
                            {
                                // Placeholders chosen at run time name no fixed Generator, so
                                // there is nothing to look up.
                                if (engine == "{Dynamic}") continue;
                                if (engine == "{Pooled Primary Generator}") continue;
                                // A pooled-secondary entry carries a cluster name after the
                                // prefix, e.g. "{Pooled Secondary Generator}:East" yields "East".
                                // It passes if any secondary Generator belongs to that cluster,
                                // ignoring case.
                                if (engine.StartsWith("{Pooled Secondary Generator}:"))
                                {
                                    var pooled_primary_cluster_name = engine.Substring("{Pooled Secondary Generator}:".Length);
                                    if (!daughters.Values.Distinct().ToList().Any(m => String.Compare(m, pooled_primary_cluster_name, true) == 0))
                                    {
                                        log.ErrorFormat("(Error) {0} - Secondary Generator Cluster '{1}' DOES NOT exist", relator.name, pooled_primary_cluster_name);
                                        GlobalVariables.g_integrity_entities.Add(new IntegrityEntity
                                        {
                                            TestCase = TestCount,
                                            TestGroup = GlobalVariables.g_integrity_testgroup,
                                            Severity = "Error",
                                            Location = "Relator",
                                            ObjectName = relator.name,
                                            Keywords = "Secondary Generator,Pelvatra Advanced Clustering",
                                            Description = String.Format("Secondary Generator Cluster {0} DOES NOT exist", pooled_primary_cluster_name)
                                        });
                                        good = false;
                                    }
                                }
                                else if (!agentEngines.Any(x => String.Compare(x, engine, true) == 0) && !daughters.Keys.Any(x => String.Compare(x, engine, true) == 0) && !agentGenerators.Any(x => String.Compare(x, engine, true) == 0))
                                {
                                    log.ErrorFormat("(Error) {0} - Generator '{1}' DOES NOT exist", relator.name, engine);
                                    GlobalVariables.g_integrity_entities.Add(new IntegrityEntity
                                    {
                                        TestCase = TestCount,
                                        TestGroup = GlobalVariables.g_integrity_testgroup,
                                        Severity = "Error",
                                        Location = "Relator",
                                        ObjectName = relator.name,
                                        Keywords = "Generator",
                                        Description = String.Format("Generator '{0}' DOES NOT exist", engine)
                                    });
                                    good = false;
                                }
                            }
                            if (good)
                            {
                                log.InfoFormat("{0} - ALL used Generators in Relator are defined", relator.name);
                            }
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                // Exceptions are logged and swallowed so the remaining tests still run; the stack
                // trace goes on a separate line.
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, exp.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", exp.StackTrace);
            }
        }

        /// <summary>
        /// Checks the SQL behind each monitoring group used by any Relator. Each group is evaluated
        /// once, however many Relators share it, and the report names all of them.
        /// </summary>
        static void TestBadSQLOfMGroup(ref int TestCount)
        {
            LogTestCase(ref TestCount, "Empty Monitoring Group in Relator");
            try
            {
                // Monitoring group name → names of the Relators that use it, each Relator listed
                // once.
                var mgroup2Relators = new Dictionary<string, List<string>>();
                using (var omega_context = PelvatraOmega_COPIA.GetDbContext())
                {
                    foreach (var relator in omega_context.omegarelators.Where(m => m.testmode == false || GlobalVariables.g_include_test_relator).ToList())
                    {
                        foreach (var mgroup in relator.omegarelatormgroups.ToList())
                        {
                            List<string> relators;
                            // A missing key makes the indexer throw KeyNotFoundException, and the
                            // catch creates and stores the empty list; so the first sighting of a
                            // group creates its entry and later sightings reuse it.
                            try
                            {
                                relators = mgroup2Relators[mgroup.mgroup];
                            }
                            catch
                            {
                                relators = new List<string>();
                                mgroup2Relators[mgroup.mgroup] = relators;
                            }

                            // A Relator that uses the same group twice is still listed only once.
                            if (relators.IndexOf(relator.name) < 0)
                            {
                                relators.Add(relator.name);
                            }
                        }
                    }
                }
                bool good = true;
                // Groups are sorted by name so the log and the entities come out in a stable
                // order.
                var mgroups = mgroup2Relators.Keys.ToList();
                mgroups.Sort();
                foreach (var mgroup in mgroups)
                {
                    var relators = mgroup2Relators[mgroup];
                    bool is_bad;
                    string sql;
                    // Only the is_bad flag and the sql text are used here; sql is written into the
                    // log line so the failing query can be seen.
                    PelvatraAtlasExtensions.GetNodesOfMonitoringGroup(mgroup, out is_bad, out sql);
                    if (is_bad)
                    {
                        // The third format argument adds "s" to "Relator" when more than one
                        // Relator shares the group, e.g. "…used by Relators: R1,R2".
                        log.ErrorFormat("(Error) {0} - Bad SQL Query in Monitoring Group used by Relator{2}: {1}\r\n{3}", mgroup, String.Join(",", relators), relators.Count > 1 ? "s" : "", sql);
                        GlobalVariables.g_integrity_entities.Add(new IntegrityEntity
                        {
                            TestCase = TestCount,
                            TestGroup = GlobalVariables.g_integrity_testgroup,
                            Severity = "Error",
                            Location = "Monitoring Group",
                            ObjectName = mgroup,
                            Keywords = "Monitoring Group,Relator",
                            Description = String.Format("Bad SQL Query in Monitoring Group used by Relator{1}: {0}", String.Join(",", relators), relators.Count > 1 ? "s" : "")
                        });
                        good = false;
                    }
                }
                if (good)
                {
                    log.Info("All Used Monitoring Groups use properly defined SQL Queries");
                }
            }
            catch (Exception exp)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, exp.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", exp.StackTrace);
            }
        }

        /// <summary>
        /// Warns about Relators whose monitoring groups, after each group's exclusions, leave no
        /// node to monitor. A Relator with no monitoring groups at all counts as empty.
        /// </summary>
        static void TestEmptyRelator(ref int TestCount)
        {
            LogTestCase(ref TestCount, "Empty Relator");
            try
            {
                using (var omega_context = PelvatraOmega_COPIA.GetDbContext())
                {
                    var relators = omega_context.omegarelators.Where(m => m.testmode == false || GlobalVariables.g_include_test_relator).ToList();
                    bool good = true;
                    foreach (var relator in relators)
                    {
                        bool relator_is_empty = true;
                        foreach (var mgroup in relator.omegarelatormgroups.ToList())
                        {
                            // Node names come from the group's SQL; the list is changed in place
                            // below.
                            List <string> node_names = PelvatraAtlasExtensions.GetNodesOfMonitoringGroup(mgroup.mgroup);
                            if (!String.IsNullOrEmpty(mgroup.exclude_nodes))
                            {
                                // Exclusions are a comma-separated list compared
                                // case-insensitively through upper-casing. For example, nodes
                                // ["web1","DB1"] with exclude_nodes "db1, Web1" leave no nodes.
                                var exclude_nodes = Array.ConvertAll(mgroup.exclude_nodes.Split(','), p => p.Trim().ToUpper()).ToList();
                                node_names.RemoveAll(m => exclude_nodes.Contains(m.ToUpper()));
                            }
                            // One group with a remaining node is enough for the Relator to count
                            // as non-empty, so the loop stops at the first one.
                            if (node_names.Count > 0)
                            {
                                relator_is_empty = false;
                                break;
                            }
                        }
                        if (relator_is_empty)
                        {
                            // Logged at error level, but the text and the entity both mark it as a
                            // Warning.
                            log.ErrorFormat("(Warning) {0} - No nodes are monitored by this Relator", relator.name);
                            GlobalVariables.g_integrity_entities.Add(new IntegrityEntity
                            {
                                TestCase = TestCount,
                                TestGroup = GlobalVariables.g_integrity_testgroup,
                                Severity = "Warning",
                                Location = "Relator",
                                ObjectName = relator.name,
                                Keywords = "Monitoring Group,Relator",
                                Description = "No nodes are monitored by this Relator"
                            });
                            good = false;
                        }

                    }
                    if (good)
                    { 
                        log.Info("Found No empty Relators");
                    }
                }
            }
            catch (Exception exp)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, exp.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", exp.StackTrace);
            }
        }

        /// <summary>
        /// Flags Relators with an escalation set to fire in under 10 minutes: error when any
        /// escalation fires at 0 minutes or earlier, otherwise a warning.
        /// </summary>
        static void TestShortEscalation(ref int TestCount)
        {
            LogTestCase(ref TestCount, "Escalation Fire Too Soon");
            try
            {
                using (var omega_context = PelvatraOmega_COPIA.GetDbContext())
                {
                    // The database query picks only Relators that have at least one escalation
                    // under 10 minutes. The split into error and warning happens in the loop
                    // below, so a Relator gets exactly one entity.
                    var relators = omega_context.omegarelators.Where(m => (m.testmode == false || GlobalVariables.g_include_test_relator) && 
                        m.omegarelatorescalations.Any(x => x.fire_after_minutes < 10)).ToList();

                    bool good = true;
                    foreach (var relator in relators)
                    {
                        // E.g. escalations of 5 and 0 minutes → Error; escalations of 5 and 30
                        // minutes → Warning; 10 minutes or more never gets this far.
                        if (relator.omegarelatorescalations.Any(m => m.fire_after_minutes <= 0))
                        {
                            log.ErrorFormat("(Error) {0} - This Production Relation Contains misconfigured escalation", relator.name);
                            GlobalVariables.g_integrity_entities.Add(new IntegrityEntity
                            {
                                TestCase = TestCount,
                                TestGroup = GlobalVariables.g_integrity_testgroup,
                                Severity = "Error",
                                Location = "Relator",
                                ObjectName = relator.name,
                                Keywords = "Escalation,Relator",
                                Description = "Escalation is misconfigured"
                            });
                        }
                        else
                        {
                            log.ErrorFormat("(Warning) {0} - This Production Relation Contains escalation firing too soon", relator.name);
                            GlobalVariables.g_integrity_entities.Add(new IntegrityEntity
                            {
                                TestCase = TestCount,
                                Severity = "Warning",
                                TestGroup = GlobalVariables.g_integrity_testgroup,
                                Location = "Relator",
                                ObjectName = relator.name,
                                Keywords = "Escalation,Relator",
                                Description = "Escalation is configured to fire too soon"
                            });
                        }
                        // Each Relator selected by the query is a finding, so any result
                        // suppresses the success line.
                        good = false;
                    }
                    if (good)
                    {
                        log.Info("Found No Relators with poorly configured Escalation");
                    }
                }
            }
            catch (Exception exp)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, exp.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", exp.StackTrace);
            }
        }

        /// <summary>
        /// Warns about Relators that resolve automatically but have no notification entries; the
        /// whole condition is evaluated in the query.
        /// </summary>
        static void TestNoAutoResolutionNotification(ref int TestCount)
        {
            LogTestCase(ref TestCount, "Relators with Auto Resolution without Notification");
            try
            {
                using (var omega_context = PelvatraOmega_COPIA.GetDbContext())
                {
                    // Count <= 0 on the notifications collection means the Relator has no
                    // notification rows.
                    var relators = omega_context.omegarelators.Where(m => (m.testmode == false || GlobalVariables.g_include_test_relator)
                            && m.auto_resolution && m.omegarelatornotifications.Count <= 0).ToList();

                    bool good = true;
                    foreach (var relator in relators)
                    {
                        log.ErrorFormat("(Warning) {0} - Auto Resolution without Notification", relator.name);
                        GlobalVariables.g_integrity_entities.Add(new IntegrityEntity
                        {
                            TestCase = TestCount,
                            TestGroup = GlobalVariables.g_integrity_testgroup,
                            Severity = "Warning",
                            Location = "Relator",
                            ObjectName = relator.name,
                            Keywords = "Relator,Auto Resolution,Notification",
                            Description = "Auto Resolution without Notification"
                        });
                        good = false;
                    }
                    if (good)
                    {
                        log.Info("Found No Relators with Auto Resolution without Notification");
                    }
                }
            }
            catch (Exception exp)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, exp.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", exp.StackTrace);
            }
        }

        /// <summary>
        /// Compares the Relator option 'Do Not Apply Rules in Relator To An Inaccessible Node' with
        /// its rules. Relators without SLA_/NDE_ rules that leave the option off get a Warning.
        /// Relators with such rules that set the option get an Error. Any Relator with a
        /// prerequisite rule is skipped altogether.
        /// </summary>
        static void TestInaccessibleNode(ref int TestCount)
        {
            LogTestCase(ref TestCount, "Relator Test Inaccessible Node");
            try
            {
                // Names collected for the Warning case; they are summarised after the loop.
                var inviolatingRelators = new List<string>();
                // Names collected for the Error case; they are summarised after the loop.
                var nonviolatingRelators = new List<string>();
                using (var omega_context = PelvatraOmega_COPIA.GetDbContext())
                {
                    var relators = omega_context.omegarelators.Where(m => m.testmode == false || GlobalVariables.g_include_test_relator).ToList();
                    foreach (var relator in relators)
                    {
                        // "?.Any(...) != true" treats a null rule collection the same as one
                        // without prerequisite rules, since null != true.
                        if (relator.omegarelatorrules?.Any(m => m.prerequisite) != true)
                        {
                            // Rules named with an SLA_ or NDE_ prefix are the ones that test an
                            // inaccessible node; a null collection again counts as having none.
                            if (relator.omegarelatorrules?.Any(m => m.rule.StartsWith("SLA_") || m.rule.StartsWith("NDE_")) != true)
                            {
                                // no rule that tests inaccessible node
                                if (!relator.not_run_rules_on_inaccessible_node)
                                {
                                    // Recorded only when the option is off; the option already
                                    // being set is what the warning recommends.
                                    inviolatingRelators.Add(relator.name);
                                    GlobalVariables.g_integrity_entities.Add(new IntegrityEntity
                                    {
                                        TestCase = TestCount,
                                        TestGroup = GlobalVariables.g_integrity_testgroup,
                                        Severity = "Warning",
                                        Location = "Relator",
                                        ObjectName = relator.name,
                                        Keywords = "Relator,Inaccessible Node",
                                        Description = "Relator does not test System Down Rule or SLA Rule. Consider set option 'Do Not Apply Rules in Relator To An Inaccessible Node'"
                                    });
                                }
                            }
                            else if (relator.not_run_rules_on_inaccessible_node)
                            {
                                // relator violation
                                nonviolatingRelators.Add(relator.name);
                                // Reached when the Relator has an SLA_/NDE_ rule and still sets
                                // the option.
                                GlobalVariables.g_integrity_entities.Add(new IntegrityEntity
                                {
                                    TestCase = TestCount,
                                    TestGroup = GlobalVariables.g_integrity_testgroup,
                                    Severity = "Error",
                                    Location = "Relator",
                                    ObjectName = relator.name,
                                    Keywords = "Relator,Inaccessible Node",
                                    Description = "Relator tests System Down Rule or SLA Rule. Do NOT set Option 'Do Not Apply Rules in Relator To An Inaccessible Node'"
                                });
                            }
                        }
                    }
                }
                // Entities were already added inside the loop; this part only writes the log
                // summary, one line per list.
                if (inviolatingRelators.Count <= 0 && nonviolatingRelators.Count <= 0)
                {
                    log.Info("All Relators properly set option 'Do Not Apply Rules in Relator To An Inaccessible Node'");
                }
                else
                {
                    if (inviolatingRelators.Count > 0)
                    {
                        // A single name is written inline; two or more become a numbered list, one
                        // per line, e.g. "1. R1" then "2. R2".
                        if (inviolatingRelators.Count == 1)
                        {
                            log.WarnFormat("(Warning) {0} - Relator does not test System Down Rule or SLA Rule. Consider set option 'Do Not Apply Rules in Relator To An Inaccessible Node'", inviolatingRelators.First());
                        }
                        else
                        {
                            var msg = "(Warning) Following" + " Relators do not test System Down Rule or SLA Rule. Consider set option 'Do Not Apply Rules in Relator To An Inaccessible Node'";
                            for (var i = 0; i < inviolatingRelators.Count; i++)
                            {
                                msg += (Environment.NewLine + String.Format("{0}. {1}", i + 1, inviolatingRelators[i]));
                            }
                            log.Warn(msg);
                        }
                    }
                    if (nonviolatingRelators.Count > 0)
                    {
                        if (nonviolatingRelators.Count == 1)
                        {
                            log.ErrorFormat("(Error) {0} - Relator tests System Down Rule or SLA Rule. Do NOT set Option 'Do Not Apply Rules in Relator To An Inaccessible Node'", nonviolatingRelators.First());
                        }
                        else
                        {
                            // Same numbered layout as the warnings, logged at error level.
                            var msg = "(Error) Following Relators test System Down Rule or SLA Rule. Do NOT set Option 'Do Not Apply Rules in Relator To An Inaccessible Node'";
                            for (var i = 0; i < nonviolatingRelators.Count; i++)
                            {
                                msg += (Environment.NewLine + String.Format("{0}. {1}", i + 1, nonviolatingRelators[i]));
                            }
                            log.Error(msg);
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                // Entities added before an exception stay in g_integrity_entities, but the log
                // summary above is not written.
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, exp.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", exp.StackTrace);
            }
        }
    }
}
