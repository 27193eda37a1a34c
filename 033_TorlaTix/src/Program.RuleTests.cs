/*
 * Runs four integrity checks over the relators in the Pelvatra Omega database and the rules they
 * use: a blank console comment, a rule name missing from its rule table, a rule name prefix that
 * differs from the most common prefix among rules sharing its discriminator, and monitored nodes
 * that lack licences for the tool sets their rules need. Each method opens its own database
 * context, resolves a rule's table and vendor from its assembly prefix through
 * VendorInfo.GetVendors(), logs what it finds and adds IntegrityEntity records to
 * GlobalVariables.g_integrity_entities. Each record carries the TestCount value passed through
 * LogTestCase. Any exception is logged as fatal and swallowed, so one failing check does not stop
 * the caller from running the others.
 */
using QuaroVia.Models;
using JalroRio;
using PelreVel;
using DrareVel;
using GarroLia;
using TorsaTor;
using TorsaTor.Models;
using ObnoLia;
using TellaVo;
using PelvatraOmegaRTInfo;
using System;
using System.Collections.Generic;
using System.Data.Entity.Infrastructure;
using System.Linq;
using System.Reflection;

namespace TorlaTix
{
    partial class Program
    {
        /// <summary>
        /// Reports each distinct used rule whose CONSOLE_COMMENT is null, empty or whitespace once,
        /// no matter how many relators use it, and then logs a summary built from emptyRules.
        /// </summary>
        private static void TestRuleConsoleComment(ref int TestCount)
        {
            LogTestCase(ref TestCount, "Empty Console Comment of Used Rules");

            try
            {
                var emptyRules = new Dictionary<string, string>();

                var vendorInfos = VendorInfo.GetVendors();
                using (var db = PelvatraOmega_COPIA.GetDbContext(null))
                {
                    var usedRules = new List<string>();
                    // Relators in test mode are skipped unless g_include_test_relator is set; the
                    // other three checks use the same filter.
                    var relators = db.omegarelators.Where(m => m.testmode == false || GlobalVariables.g_include_test_relator).ToList();
                    foreach (var relator in relators)
                    {
                        // ToList copies the rule collection into a list before the loop runs SQL
                        // queries on the same context.
                        foreach (var r in relator.omegarelatorrules.ToList())
                        {
                            string ruleKey;
                            string ruleTableName, vendorName;
                            if (string.IsNullOrEmpty(r.assembly_prefix))
                            {
                                // Baseline Rule
                                ruleKey = r.rule; // just rule name
                                // Baseline rules are de-duplicated by bare name, while vendor
                                // rules use "prefix.rule", so a baseline rule and a vendor rule
                                // with the same name are still checked separately.
                                if (usedRules.IndexOf(ruleKey) >= 0)
                                    continue;

                                ruleTableName = "VALNEVO_OMEGA_BASELINE_RULE";
                                vendorName = "Pelvatra Omega Baseline";
                            }
                            else
                            {
                                // vendor rule
                                ruleKey = $"{r.assembly_prefix}.{r.rule}"; // include prefix
                                if (usedRules.IndexOf(ruleKey) >= 0)
                                    continue;

                                // A prefix that matches no vendor abbreviation skips the rule
                                // without adding it to usedRules, so the rule is skipped again for
                                // every later relator that uses it.
                                var vendorInfo = (VendorInfoBase)vendorInfos.Where(m => m.abbrev == r.assembly_prefix).FirstOrDefault();
                                if (vendorInfo == null)
                                    continue;
                                ruleTableName = vendorInfo.rule;
                                vendorName = vendorInfo.name;
                            }

                            // The key is recorded only after the table has been resolved, so every
                            // check further down runs at most once per key.
                            usedRules.Add(ruleKey);

                            // Only the rule name is bound as parameter @p0; the table name is
                            // placed into the SQL text, so it must be a valid table name taken
                            // from the baseline constant or from VendorInfoBase.rule.
                            string sqlString = $"SELECT CONSOLE_COMMENT FROM {ruleTableName} WHERE NAME = @p0";
                            var result = db.Database.SqlQuery<string>(sqlString, r.rule).FirstOrDefault();
                            // A missing row gives null from FirstOrDefault, and null, empty and
                            // whitespace-only comments all count as empty here.
                            if (string.IsNullOrEmpty(result?.Trim()))
                            {
                                // emptyRules is keyed by the bare rule name, so two vendors' rules
                                // with the same name give one summary entry, and the vendor seen
                                // later wins.
                                emptyRules[r.rule] = vendorName;

                                // The record names only the first relator found using the rule,
                                // because later uses of the same key are skipped above.
                                GlobalVariables.g_integrity_entities.Add(new IntegrityEntity()
                                {
                                    TestCase = TestCount,
                                    TestGroup = GlobalVariables.g_integrity_testgroup,
                                    Severity = "Warning",
                                    Location = vendorName,
                                    ObjectName = r.rule,
                                    Keywords = "Console Comment",
                                    Description = $"Empty Console Comment in Rule (Used by Relator '{relator.name}')"
                                });
                            }
                        }
                    }

                    // With no empty comments it logs one info line, with one it logs a single-line
                    // warning, and with more it logs one multi-line warning.
                    if (emptyRules.Count == 0)
                    {
                        log.Info("All Rules used in Relator have valid Console Comment");
                    }
                    else if (emptyRules.Count == 1)
                    {
                        var ruleName = emptyRules.Keys.First();
                        var vendorName = emptyRules[ruleName];
                        log.WarnFormat("(Warning) {0} ({1}) - Empty Console Comment", ruleName, vendorName);
                    }
                    else
                    {
                        // Keys are sorted with the default string comparer and numbered from 1;
                        // for example, empty rules B and A give lines "1. A (vendor)" and "2. B
                        // (vendor)".
                        var sortedKeys = emptyRules.Keys.ToList();
                        sortedKeys.Sort();

                        var msg = $"Following Rules used in Relators have Empty Console Comment:{Environment.NewLine}";
                        for (var i = 0; i < sortedKeys.Count; i++)
                        {
                            var ruleName = sortedKeys[i];
                            var vendorName = emptyRules[ruleName];
                            msg += $"{Environment.NewLine}{i + 1}. {ruleName} ({vendorName})";
                        }
                        log.Warn(msg);
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is not rethrown, and any IntegrityEntity records added before the
                // failure stay in the global list.
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
        }

        /// <summary>
        /// Flags every relator-to-rule link whose rule name has no row in its vendor's rule table.
        /// An unknown assembly prefix also counts as invalid, and its vendor is shown as "UNKNOWN".
        /// </summary>
        private static void TestInvalidRule(ref int TestCount)
        {
            LogTestCase(ref TestCount, "Invalid Rules in Relator");

            try
            {
                var vendorInfos = VendorInfo.GetVendors();
                using (var db = PelvatraOmega_COPIA.GetDbContext(null))
                {
                    bool passed = true;
                    var relators = db.omegarelators.Where(m => m.testmode == false || GlobalVariables.g_include_test_relator).ToList();
                    foreach (var relator in relators)
                    {
                        // Nothing is de-duplicated here, so a missing rule used by several
                        // relators, or twice by one relator, is reported once for each link.
                        foreach (var r in relator.omegarelatorrules.ToList())
                        {
                            string ruleTableName, vendorName;
                            if (string.IsNullOrEmpty(r.assembly_prefix))
                            {
                                // Baseline Rule
                                ruleTableName = "VALNEVO_OMEGA_BASELINE_RULE";
                                vendorName = "Pelvatra Omega Baseline";
                            }
                            else
                            {
                                // vendor rule
                                var vendorInfo = vendorInfos.Where(m => m.abbrev == r.assembly_prefix).FirstOrDefault();
                                // An unmatched prefix leaves ruleTableName null, which skips the
                                // query below and leaves validRule false.
                                ruleTableName = vendorInfo?.rule;
                                vendorName = vendorInfo?.name ?? "UNKNOWN";
                            }

                            bool validRule = false;
                            if (ruleTableName != null)
                            {
                                string sqlString = $"SELECT COUNT(*) FROM {ruleTableName} WHERE NAME = @p0";
                                // COUNT(*) always returns one row, so First cannot fail on an
                                // empty result; any count above zero means the rule is defined.
                                validRule = db.Database.SqlQuery<int>(sqlString, r.rule).First() > 0;
                            }

                            if (!validRule)
                            {
                                log.ErrorFormat("(Error) {0} - Used Rule '{1}' ({2}) is INVALID", relator.name, r.rule, vendorName);
                                GlobalVariables.g_integrity_entities.Add(new IntegrityEntity()
                                {
                                    TestCase = TestCount,
                                    TestGroup = GlobalVariables.g_integrity_testgroup,
                                    Severity = "Error",
                                    Location = "Relator",
                                    ObjectName = relator.name,
                                    Keywords = "Relator,Invalid Rule",
                                    Description = $"Rule {r.rule} ({vendorName}) is INVALID"
                                });
                                // passed only decides whether the final all-clear line is logged;
                                // the errors themselves are logged and recorded as they are found.
                                passed = false;
                            }
                        }
                    }

                    if (passed)
                        log.Info("All Rules used in Relator are defined");
                }
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
        }

        /// <summary>
        /// Compares each used rule's name with the most common name prefix, taken as the text
        /// before the first underscore, among all rules in the same table that share its
        /// DISCRIMINATOR, and warns when the rule does not start with that prefix.
        /// </summary>
        private static void TestRuleWithBadPrefix(ref int TestCount)
        {
            LogTestCase(ref TestCount, "Rules in Relator Has Improper Name Prefix");

            try
            {
                var vendorInfos = VendorInfo.GetVendors();
                using (var db = PelvatraOmega_COPIA.GetDbContext(null))
                {
                    bool passed = true;
                    var relators = db.omegarelators.Where(m => m.testmode == false || GlobalVariables.g_include_test_relator).ToList();
                    foreach (var relator in relators)
                    {
                        foreach (var r in relator.omegarelatorrules.ToList())
                        {
                            string ruleTableName, vendorName;
                            if (string.IsNullOrEmpty(r.assembly_prefix))
                            {
                                // Baseline Rule
                                ruleTableName = "VALNEVO_OMEGA_BASELINE_RULE";
                                vendorName = "Pelvatra Omega Baseline";
                            }
                            else
                            {
                                // vendor rule
                                var vendorInfo = vendorInfos.Where(m => m.abbrev == r.assembly_prefix).FirstOrDefault();
                                ruleTableName = vendorInfo?.rule;
                                vendorName = vendorInfo?.name ?? "UNKNOWN";
                            }

                            if (ruleTableName != null)
                            {
                                string sqlString = $"SELECT NAME, DISCRIMINATOR FROM {ruleTableName} WHERE NAME = @p0";
                                // A rule with no row, or a rule with an unknown vendor, is skipped
                                // here because TestInvalidRule already reports it. The NAME and
                                // DISCRIMINATOR columns fill the same-named properties of
                                // RuleNameWithDiscriminator.
                                var ruleNameWithDiscriminator = db.Database.SqlQuery<RuleNameWithDiscriminator>(sqlString, r.rule).FirstOrDefault();
                                if (ruleNameWithDiscriminator != null)
                                {
                                    string sqlString1 = $"SELECT NAME FROM {ruleTableName} WHERE DISCRIMINATOR = @p0";
                                    // Each name is cut at its first underscore, so a name without
                                    // one gives the whole name as its prefix; for example, SLA_A,
                                    // SLA_B and NDE_C give SLA, SLA and NDE.
                                    var sameDiscriminatorRules = db.Database.SqlQuery<string>(sqlString1, ruleNameWithDiscriminator.DISCRIMINATOR).ToList().Select(m => m.Split('_').First()).ToList();

                                    Dictionary<string, int> counts = new Dictionary<string, int>();
                                    foreach (var item in sameDiscriminatorRules)
                                    {
                                        int count;
                                        try
                                        {
                                            // The Dictionary indexer throws KeyNotFoundException
                                            // for a new key, and the catch turns that into a
                                            // starting count of zero. Keys are upper-cased, so sla
                                            // and SLA are counted together.
                                            count = counts[item.ToUpper()];
                                        }
                                        catch { count = 0; }
                                        counts[item.ToUpper()] = count + 1;
                                    }

                                    // If the discriminator query returns no names, Max throws
                                    // InvalidOperationException and the outer catch ends the whole
                                    // test. For the example above, the counts are SLA=2 and NDE=1,
                                    // so maxCount is 2.
                                    int maxCount = counts.Values.Max();
                                    // When several prefixes share the top count, the first pair
                                    // the dictionary enumerates is used.
                                    var maxPair = counts.Where(m => m.Value == maxCount).First();
                                    var ruleNamePrefix = maxPair.Key + "_";
                                    // The prefix is upper-case and StartsWith is case-sensitive,
                                    // so with prefix "SLA_" both NDE_C and a lower-case sla_x are
                                    // flagged.
                                    if (!ruleNameWithDiscriminator.NAME.StartsWith(ruleNamePrefix))
                                    {
                                        log.WarnFormat("(Warning) {0} - Used Rule '{1}' ({2}) has ABNORMAL name prefix (Normal: {3})", relator.name, r.rule, vendorName, ruleNamePrefix);
                                        GlobalVariables.g_integrity_entities.Add(new IntegrityEntity()
                                        {
                                            TestCase = TestCount,
                                            TestGroup = GlobalVariables.g_integrity_testgroup,
                                            Severity = "Warning",
                                            Location = "Relator",
                                            ObjectName = relator.name,
                                            Keywords = "Relator,Invalid Rule",
                                            Description = $"Rule {r.rule} ({vendorName}) has ABNORMAL name prefix (Normal: {ruleNamePrefix})"
                                        });
                                        passed = false;
                                    }
                                }
                            }
                        }
                    }

                    if (passed)
                        log.Info("All Rules used in Relator has proper name");
                }
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
        }

        /// <summary>
        /// For each relator, collects its monitored nodes and the tool sets named by its rules'
        /// vendors, then queries the Atlas entitys and their licensed products for nodes missing
        /// those licences.
        /// </summary>
        private static void TestNotLicensed(ref int TestCount)
        {
            LogTestCase(ref TestCount, "Not Licensed Nodes in Relator");

            try
            {
                var vendorInfos = VendorInfo.GetVendors();
                using (var db = PelvatraOmega_COPIA.GetDbContext(null))
                {
                    var relators = db.omegarelators.Where(m => m.testmode == false || GlobalVariables.g_include_test_relator).ToList();
                    foreach (var relator in relators)
                    {
                        List<string> nodes = new List<string>();
                        foreach (var omegaRelatorMGroup in relator.omegarelatormgroups.ToList())
                        {
                            // exclude_nodes is a comma-separated list, and each entry is trimmed
                            // and upper-cased, so " node1 " removes NODE1. The final Distinct on
                            // the node list is case-sensitive.
                            List<string> nodes_temp = omegaRelatorMGroup.mgroup.GetNodesOfMonitoringGroup();
                            if (!string.IsNullOrEmpty(omegaRelatorMGroup.exclude_nodes))
                            {
                                var exclude_nodes = Array.ConvertAll(omegaRelatorMGroup.exclude_nodes.Split(','), p => p.Trim().ToUpper()).ToList();
                                nodes_temp.RemoveAll(m => exclude_nodes.Contains(m.ToUpper()));
                            }

                            nodes.AddRange(nodes_temp);
                        }
                        nodes = nodes.Distinct().ToList();

                        List<string> toolsets = new List<string>();
                        bool checkLicensing = false;
                        foreach (var rule in relator.omegarelatorrules.ToList())
                        {
                            string vendorName;
                            if (string.IsNullOrEmpty(rule.assembly_prefix))
                            {
                                vendorName = "Pelvatra Omega Baseline";
                            }
                            else
                            {
                                // Rules with an unknown vendor prefix are ignored and add neither
                                // a tool set nor a licensing check.
                                vendorName = vendorInfos.Where(m => m.abbrev == rule.assembly_prefix).FirstOrDefault()?.name;
                                if (vendorName == null)
                                    continue;
                            }


                            // && binds tighter than ||, so this reads as (baseline and starts with
                            // SLA_) or starts with NDE_. Any NDE_ rule, from any vendor, takes
                            // this branch.
                            if (string.Compare(vendorName, "Pelvatra Omega Baseline", true) == 0 && rule.rule.StartsWith("SLA_") ||
                               rule.rule.StartsWith("NDE_"))
                            {
                                checkLicensing = true;
                            }
                            else
                            {
                                // Baseline rules that do not start with SLA_ or NDE_ add "Pelvatra
                                // Omega Baseline" as a tool set, just as vendor rules add their
                                // vendor name.
                                toolsets.Add(vendorName);
                            }
                        }
                        toolsets = toolsets.Distinct().ToList();

                        // A separate Atlas context is opened and disposed for each relator.
                        using (var atlasDb = PelvatraAtlas_COPIA.GetDbContext(null))
                        {
                            // With no tool sets, a check runs only if an SLA_ or NDE_ rule was
                            // seen. When tool sets exist, those rules do not change the query.
                            if(toolsets.Count == 0)
                            {
                                if (checkLicensing)
                                {
                                    // Only nodes with no licensed product at all are listed. This
                                    // branch and the single-tool-set branch only log errors and
                                    // add no IntegrityEntity records.
                                    var unlicensedNodes = atlasDb.entitys.Include("entitylicensedproducts").Where(m => nodes.Contains(m.name) &&
                                                                                                                               !m.entitylicensedproducts.Any())
                                                                                               .Select(m => m.name).ToList();
                                    if (unlicensedNodes.Count == 0)
                                    {
                                        log.InfoFormat("{0} - All monitored nodes are licensed", relator.name);
                                    }
                                    else
                                    {
                                        foreach (var node in unlicensedNodes)
                                        {
                                            log.ErrorFormat("(Error) {0} - Monitored node '{1}' is NOT licensed for any Tool Set", relator.name, node);
                                        }
                                    }
                                }
                            }
                            else if (toolsets.Count == 1)
                            {
                                // Finds nodes that have no licensed product whose Vendor equals
                                // the single tool set name.
                                var unlicensedNodes = atlasDb.entitys.Include("entitylicensedproducts").Where(m => nodes.Contains(m.name) &&
                                                                                                                              !m.entitylicensedproducts.Any(x => x.Vendor == toolsets.First()))
                                                                                               .Select(m => m.name).ToList();
                                if (unlicensedNodes.Count == 0)
                                {
                                    log.InfoFormat("{0} - All monitored nodes are licensed", relator.name);
                                }
                                else
                                {
                                    foreach (var node in unlicensedNodes)
                                    {
                                        log.ErrorFormat("(Error) {0} - Monitored node '{1}' is NOT licensed for Tool Set '{2}'", relator.name, node, toolsets.First());
                                    }
                                }
                            }
                            else
                            {
                                // Selects nodes that lack a licence for at least one tool set,
                                // together with all the vendors they are licensed for, so the
                                // failing tool sets can be worked out in memory.
                                var unlicensedNodes1 = atlasDb.entitys.Include("entitylicensedproducts").Where(m => nodes.Contains(m.name) &&
                                                                                                                            toolsets.Any(t => !m.entitylicensedproducts.Any(x => x.Vendor == t)))
                                                                                               .Select(m => new
                                                                                               {
                                                                                                   name = m.name,
                                                                                                   vendors = m.entitylicensedproducts.Select(x => x.Vendor)
                                                                                               }).ToList();
                                if (unlicensedNodes1.Count == 0)
                                {
                                    log.InfoFormat("{0} - All monitored nodes are licensed", relator.name);
                                }
                                else
                                {
                                    foreach (var unlicensedNode in unlicensedNodes1)
                                    {
                                        // Except compares case-insensitively and drops duplicates;
                                        // for example, tool sets A, B and C with vendors a and C
                                        // give just B.
                                        var failedToolsets = toolsets.Except(unlicensedNode.vendors, StringComparer.OrdinalIgnoreCase).ToArray();
                                        if(failedToolsets.Length == 1)
                                        {
                                            log.ErrorFormat("(Error) {0} - Monitored node '{1}' is NOT licensed for Tool Sets '{2}'", relator.name, unlicensedNode.name, failedToolsets.First());
                                        }
                                        else
                                        {
                                            log.ErrorFormat("(Error) {0} - Monitored node '{1}' is NOT licensed for Tool Sets: {2}", relator.name, unlicensedNode.name, String.Join(",", failedToolsets));
                                        }

                                        // Only this branch records integrity entries, one per
                                        // failed tool set for each node, so a node missing two
                                        // tool sets gives two records.
                                        foreach(var failedToolset in failedToolsets)
                                        {
                                            GlobalVariables.g_integrity_entities.Add(new IntegrityEntity()
                                            {
                                                TestCase = TestCount,
                                                TestGroup = GlobalVariables.g_integrity_testgroup,
                                                Severity = "Error",
                                                Location = "CMDB-X",
                                                ObjectName = unlicensedNode.name,
                                                Keywords = "Monitored Node,Unlicensed," + failedToolset,
                                                Description = $"Node monitored by Relator '{relator.name}' is not licensed for Tool Set '{failedToolset}'"
                                            });
                                        }
                                    }
                                }
                            }
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
        }
    }
}
