/*
 * Runs a series of integrity checks over relator configuration and job state, and each check opens
 * its own context from PelvatraOmega_COPIA.GetDbContext. Every check first calls LogTestCase with
 * the shared TestCount by reference. The relator checks then skip test-mode relators unless
 * GlobalVariables.g_include_test_relator is set. Findings are logged in one of three shapes: an
 * info line when nothing is found, a single warning for one hit, or a numbered multi-line warning.
 * Some checks also append IntegrityEntity records, tagged with TestCount and the current test
 * group, to GlobalVariables.g_integrity_entities. Any exception is logged as fatal and not
 * rethrown.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using System.ComponentModel;
using log4net;
using log4net.Repository.Hierarchy;

using DrareVel;
using GarroLia;
using ObnoLia;
using TellaVo;
using TorsaTor;
using TorsaTor.Models;
using PelvatraPrerequisiteXml;
using TorraBex;
using PelvatraOmegaRTInfo;
using PelreVel;

namespace TorlaTix
{
	partial class Program
	{
		#region Giai Phap Test
        /// <summary>
        /// Flags relators whose pool_id is 0, which the messages call the 'Spawn New Task Executor
        /// Process' option; the POOL_DYNAMIC operation in SetRelators sets pool_id to -1, which
        /// takes a relator out of this set.
        /// </summary>
        private static void TestExecutorPool(ref int TestCount)
        {
            // TestCount is passed by reference so LogTestCase can update the caller's counter
            // before the findings below are tagged with it.
            LogTestCase(ref TestCount, "Relator Executor Process Pool");
            try
            {
                List<string> list = new List<string>();

                using (TorsaTorContext db = ObnoLia.PelvatraOmega_COPIA.GetDbContext())
                {
                    // ToList runs the query once, so the loop works on materialized rows rather
                    // than an open query.
                    foreach (OmegaRelatorTable or in db.omegarelators.Where(m => m.testmode == false || GlobalVariables.g_include_test_relator).Where(m => m.pool_id == 0).ToList())
                    {
                        // The name list only drives the log summary below, while the
                        // IntegrityEntity carries the same finding into the shared
                        // g_integrity_entities list.
                        list.Add(or.name);
                        GlobalVariables.g_integrity_entities.Add(
                            new IntegrityEntity()
                            {
                                TestCase = TestCount,
                                TestGroup = GlobalVariables.g_integrity_testgroup,
                                Severity = "Warning",
                                Location = "Relator",
                                ObjectName = or.name,
                                Keywords = "Relator,Executor Process Pool",
                                Description = "Relator is using option 'Spawn New Task Executor Process'. Consider change it to Dynamic"
                            });
                    }
                }

                // The count picks the log shape: 0 gives one info line, 1 gives a single warning
                // naming the relator, and more gives a numbered list; for example, two hits A and
                // B produce lines '1. A' and '2. B' under the heading.
                if (list.Count <= 0)
                    log.Info("All Relators does NOT use option 'Spawn New Task Executor Process'");
                else if (list.Count == 1)
                    log.WarnFormat("(Warning) {0} - Relator is using option 'Spawn New Task Executor Process'. Consider change it to Dynamic", list.First());
                else
                {
                    string s = "(Warning) Following Relators are using option 'Spawn New Task Executor Process'. Consider change them to Dynamic";
                    for (int i = 0; i < list.Count; i++)
                        s += Environment.NewLine + string.Format("{0}. {1}", i + 1, list[i]);
                    log.Warn(s);
                }
            }
            catch (Exception ex)
            {
                // The exception is swallowed after logging, so the method returns normally even
                // when the query fails; the method name comes from reflection.
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
        }

        /// <summary>
        /// Warns about relators that monitor at least five distinct nodes but have a repeating
        /// schedule with a fixed start time.
        /// </summary>
        private static void TestDynamicScheduling(ref int TestCount)
        {
            LogTestCase(ref TestCount, "Relator Dynamic Scheduling");
            try
            {
                List<string> list = new List<string>();

                using (TorsaTorContext db = ObnoLia.PelvatraOmega_COPIA.GetDbContext())
                {
                    foreach (OmegaRelatorTable or in db.omegarelators.Where(m => m.testmode == false || GlobalVariables.g_include_test_relator).ToList())
                    {
                        // Collects the effective nodes of the relator across all its monitoring
                        // groups, after each group's own exclusion list is applied.
                        List<string> monitoredNodes = new List<string>();
                        foreach (OmegaRelatorMGroupTable monitoringgroup in or.omegarelatormgroups.ToList())
                        {
                            List<string> nodesOfMonitoringGroup = PelvatraAtlasExtensions.GetNodesOfMonitoringGroup(monitoringgroup.mgroup);
                            if (!string.IsNullOrEmpty(monitoringgroup.exclude_nodes))
                            {
                                // exclude_nodes is a comma-separated list whose entries are
                                // trimmed and upper-cased, and node names are upper-cased when
                                // compared, so ' node1 ,Node2' removes both NODE1 and node2
                                // whatever their case.
                                List<string> listOfNodesToBeExcluded = Array.ConvertAll((monitoringgroup.exclude_nodes.Split(new char[] { ',' })), (p => p.Trim().ToUpper())).ToList();
                                nodesOfMonitoringGroup.RemoveAll(m => listOfNodesToBeExcluded.Contains(m.ToUpper()));
                            }
                            monitoredNodes.AddRange(nodesOfMonitoringGroup);
                        }
                        // Distinct uses default ordinal string equality, so a node listed in two
                        // groups counts once, while names that differ only in case count twice.
                        monitoredNodes = monitoredNodes.Distinct().ToList();

                        // Relators with fewer than five nodes, for example three nodes across two
                        // groups, are logged as skipped and are neither listed nor recorded.
                        if (monitoredNodes.Count < 5)
                        {
                            log.InfoFormat("{0} - SKIPPED Checking Dynamic Scheduling. Relator monitors {1} nodes (<5)", or.name, monitoredNodes.Count);
                            continue;
                        }

                        bool hasDynamicScheduling = true;
                        // One schedule with repeat_every above zero and dynamic false is enough to
                        // mark the relator; schedules with no or zero repeat interval are ignored,
                        // so a relator with no schedules passes.
                        foreach (OmegaRelatorScheduleTable ors in or.omegarelatorschedules.ToList())
                        {
                            if (ors.repeat_every.HasValue && ors.repeat_every > 0
                                && !ors.dynamic)
                            {
                                hasDynamicScheduling = false;
                                break;
                            }
                        }

                        if (!hasDynamicScheduling)
                        {
                            list.Add(or.name);
                            GlobalVariables.g_integrity_entities.Add(
                                new IntegrityEntity()
                                {
                                    TestCase = TestCount,
                                    TestGroup = GlobalVariables.g_integrity_testgroup,
                                    Severity = "Warning",
                                    Location = "Relator",
                                    ObjectName = or.name,
                                    Keywords = "Relator,Schedule",
                                    Description = "Relator is using Fixed start time in schedule. Consider change it to Dynamic for better performance"
                                });
                        }
                    }
                }

                if (list.Count <= 0)
                    log.Info("All Relators use Dynamic Scheduling");
                else if (list.Count == 1)
                    log.WarnFormat("(Warning) {0} - Relator is using Fixed start time in schedule. Consider change it to Dynamic for better performance", list.First());
                else
                {
                    string s = "(Warning) Following Relators are using Fixed start time in schedule. Consider change them to Dynamic for better performance";
                    for (int i = 0; i < list.Count; i++)
                        s += Environment.NewLine + string.Format("{0}. {1}", i + 1, list[i]);
                    log.Warn(s);
                }
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
        }

        /// <summary>
        /// Finds, per relator, nodes that appear more than once across its monitoring groups after
        /// exclusions; this check only logs and adds no IntegrityEntity.
        /// </summary>
        private static void TestMonitoredByDifferentGenerator(ref int TestCount)
        {
            LogTestCase(ref TestCount, "Relator With Same Node In Multiple Monitoring Groups");
            try
            {
                bool allOK = true;
                using (TorsaTorContext db = ObnoLia.PelvatraOmega_COPIA.GetDbContext())
                {
                    foreach (OmegaRelatorTable or in db.omegarelators.Where(m => m.testmode == false || GlobalVariables.g_include_test_relator).ToList())
                    {
                        // Keys are compared case-sensitively here, unlike the exclusion match, so
                        // 'Node1' and 'NODE1' are counted apart.
                        Dictionary<string, int> nodeWithCount = new Dictionary<string, int>();
                        foreach (OmegaRelatorMGroupTable monitoringgroup in or.omegarelatormgroups.ToList())
                        {
                            List<string> nodesOfMonitoringGroup = PelvatraAtlasExtensions.GetNodesOfMonitoringGroup(monitoringgroup.mgroup);
                            if (!string.IsNullOrEmpty(monitoringgroup.exclude_nodes))
                            {
                                List<string> listOfNodesToBeExcluded = Array.ConvertAll((monitoringgroup.exclude_nodes.Split(new char[] { ',' })), (p => p.Trim().ToUpper())).ToList();
                                nodesOfMonitoringGroup.RemoveAll(m => listOfNodesToBeExcluded.Contains(m.ToUpper()));
                            }
                            foreach (string node in nodesOfMonitoringGroup)
                            {
                                try
                                {
                                    // Indexing a missing key throws KeyNotFoundException, and the
                                    // catch turns that first sighting into a count of 1.
                                    nodeWithCount[node] += 1;
                                }
                                catch
                                {
                                    nodeWithCount[node] = 1;
                                }
                            }
                        }
                        List<string> listDup = new List<string>();
                        foreach (KeyValuePair<string, int> kvp in nodeWithCount)
                        {
                            // A count above one also arises when a single group's node list holds
                            // the same name twice, not only across groups.
                            if (kvp.Value > 1)
                                listDup.Add(kvp.Key);
                        }
                        if (listDup.Count > 0)
                        {
                            if (listDup.Count == 1)
                            {
                                allOK = false;
                                log.WarnFormat("(Warning) Node '{0}' is included in multiple Monitoring Groups in Relator: {1}", listDup.First(), or.name);
                            }
                            else
                            {
                                allOK = false;
                                string str = string.Format("(Warning) Following nodes are specified multiple times in different Monitoring Groups of Relator: {0}", or.name);
                                for (int i = 0; i < listDup.Count; i++)
                                    str += Environment.NewLine + string.Format("{0}. {1}", i + 1, listDup[i]);
                                log.Warn(str);
                            }
                        }
                    }
                }
                // Any relator with duplicates clears allOK, so the success line appears only when
                // no relator has any.
                if (allOK)
                    log.Info("All Relators have no duplicate nodes in different Monitoring Groups");
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
        }

        /// <summary>
        /// Reports job watermarks whose taskstatus is SKIPPED, CANCELLED or ERROR, using three
        /// separate queries in that order; each hit is logged with its relator and machine, and
        /// nothing is added to g_integrity_entities.
        /// </summary>
        private static void TestSkippedAndCancelledTasks(ref int TestCount)
        {
            LogTestCase(ref TestCount, "Skipped and Cancelled Tasks");

            try
            {
                bool allOK = true;
                using (TorsaTorContext db = ObnoLia.PelvatraOmega_COPIA.GetDbContext())
                {
                    // The enum is cast to int because taskstatus is compared as an integer; only
                    // relator and machine are projected.
                    var rids = db.omegajobwatermarks.Where(m => m.taskstatus == (int)TaskStatus.SKIPPED).Select(m => new { relator = m.relator, machine = m.machine }).ToList();
                    if (rids.Count > 0)
                    {
                        if (rids.Count == 1)
                        {
                            allOK = false;
                            log.WarnFormat("(Warning) SKIPPED Task (Relator: {0}, Machine: {1})", rids.First().relator, rids.First().machine);
                        }
                        else
                        {
                            allOK = false;
                            string str = "(Warning) Following Tasks are SKIPPED:";
                            for (int i = 0; i < rids.Count; i++)
                                str += Environment.NewLine + string.Format("{0}. Relator: {1} - Machine: {2}", i + 1, rids[i].relator, rids[i].machine);
                            log.Warn(str);
                        }
                    }

                    // Reusing rids compiles because each projection has the same anonymous type
                    // shape as the first one.
                    rids = db.omegajobwatermarks.Where(m => m.taskstatus == (int)TaskStatus.CANCELLED).Select(m => new { relator = m.relator, machine = m.machine }).ToList();
                    if (rids.Count > 0)
                    {
                        if (rids.Count == 1)
                        {
                            allOK = false;
                            log.WarnFormat("(Warning) CANCELLED Task (Relator: {0}, Machine: {1})", rids.First().relator, rids.First().machine);
                        }
                        else
                        {
                            allOK = false;
                            string str = "(Warning) Following Tasks are CANCELLED:";
                            for (int i = 0; i < rids.Count; i++)
                                str += Environment.NewLine + string.Format("{0}. Relator: {1} - Machine: {2}", i + 1, rids[i].relator, rids[i].machine);
                            log.Warn(str);
                        }
                    }

                    rids = db.omegajobwatermarks.Where(m => m.taskstatus == (int)TaskStatus.ERROR).Select(m => new { relator = m.relator, machine = m.machine }).ToList();
                    if (rids.Count > 0)
                    {
                        if (rids.Count == 1)
                        {
                            allOK = false;
                            log.WarnFormat("(Warning) ERROR Task (Relator: {0}, Machine: {1})", rids.First().relator, rids.First().machine);
                        }
                        else
                        {
                            allOK = false;
                            string str = "(Warning) Following Tasks are in ERROR state:";
                            for (int i = 0; i < rids.Count; i++)
                                str += Environment.NewLine + string.Format("{0}. Relator: {1} - Machine: {2}", i + 1, rids[i].relator, rids[i].machine);
                            log.Warn(str);
                        }
                    }
                }
                // The success line is written only when all three queries return no rows.
                if (allOK)
                    log.Info("Found no SKIPPED, CANCELLED or ERROR Tasks");
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
        }

        /// <summary>
        /// Checks on this machine that the PowerShell modules listed in each vendor's prerequisite
        /// XML are installed, for every distinct assembly_prefix used by relator rules.
        /// </summary>
        private static void TestPSModule(ref int TestCount)
        {
            LogTestCase(ref TestCount, "Required PowerShell Modules");

            try
            {
                List<VendorInfo> collection = VendorInfo.GetVendors();

                using (TorsaTorContext db = ObnoLia.PelvatraOmega_COPIA.GetDbContext())
                {
                    // textDone holds prefixes already handled, so each vendor's modules are tested
                    // once however many relators or rules share the prefix; the relator named in a
                    // log line is the first one seen with that prefix.
                    List<string> textDone = new List<string>();

                    foreach (OmegaRelatorTable or in db.omegarelators.Where(m => m.testmode == false || GlobalVariables.g_include_test_relator).ToList())
                    {
                        foreach (OmegaRelatorRuleTable rule in or.omegarelatorrules.ToList())
                        {
                            if (string.IsNullOrEmpty(rule.assembly_prefix))
                            {
                                // Rules without a prefix need no module check, and the empty
                                // string is recorded only once.
                                if (textDone.IndexOf(string.Empty) < 0)
                                    textDone.Add(string.Empty);
                            }
                            else
                            {
                                if (textDone.IndexOf(rule.assembly_prefix) < 0)
                                {
                                    // The prefix is recorded before the vendor lookup, so a prefix
                                    // with no matching VendorInfo.abbrev is skipped both here and
                                    // on every later rule that uses it.
                                    textDone.Add(rule.assembly_prefix);

                                    List<PSModule> modules;
                                    VendorInfo vendor = collection.Where(m => m.abbrev == rule.assembly_prefix).FirstOrDefault();
                                    if (vendor == null)
                                        continue;
                                    // The prerequisite XML is looked up by the vendor's name, not
                                    // by its abbrev, and the module list comes back through the
                                    // out parameter.
                                    Test.GetTestPSModules(VendorInfo.GetPrequisiteXml(vendor.name), out modules, false);
                                    foreach (PSModule module in modules)
                                    {
                                        string text; bool undetermined;
                                        bool installed = module.Test(false, out text, out undetermined);
                                        // undetermined takes precedence over installed: a module
                                        // whose state cannot be determined is only warned about
                                        // and is never recorded as an error.
                                        if (undetermined)
                                        {
                                            log.WarnFormat("(Warning) *** Could not determine whether PS Module '{0}' is installed", module.ModuleName);
                                        }
                                        else if (!installed)
                                        {
                                            log.ErrorFormat("(Error) {0} - {1} (Used by Relator '{2}')", Environment.MachineName, text, or.name);
                                            // Location depends on the engine type running the
                                            // check, and ObjectName is this machine because the
                                            // module test is local.
                                            GlobalVariables.g_integrity_entities.Add(
                                                    new IntegrityEntity()
                                                    {
                                                        TestCase = TestCount,
                                                        TestGroup = GlobalVariables.g_integrity_testgroup,
                                                        Severity = "Error",
                                                        Location = (GlobalVariables.g_eEngineType == EngineType.SECONDARY_GENERATOR) ? "Secondary Generator" : "Primary Generator",
                                                        ObjectName = Environment.MachineName,
                                                        Keywords = "PowerShell Module," + module.ModuleName,
                                                        Description = text
                                                    });
                                        }
                                        else
                                        {
                                            log.InfoFormat("{0} - {1} (Used by Relator)", Environment.MachineName, text);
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
		#endregion
	}
}
