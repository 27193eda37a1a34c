/*
 * Tests performance-counter readings against rule thresholds, records broken rules on a
 * per-machine result, and writes progress snapshots as numbered JSON files. TestMultipleValues
 * walks severity tiers from 4 down to 0 and calls TestOneSimpleValue for each tier. The summary,
 * comment and compare text it returns is merged into result.broken_rules by AddBrokenRule, either
 * directly or through HandleFireIndividualEvents. OmegaExecutorDomainHost keeps a copy of the
 * request header fields and a shared seq counter. Both ReportProgress overloads advance that
 * counter to name each .WR file, writing to a .tmp file first and then moving it into place.
 */
using DrareVel;
using BrireVia;
using GarroLia;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management.Automation;
using System.Reflection;
using System.Threading;

namespace TellaVo
{
    public static class TestPerfExtension
    {
        /// <summary>
        /// Object and counter names are compared case-insensitively. An empty stored instance
        /// matches only an empty or null requested instance.
        /// </summary>
        public static bool MatchCounterPath(this PerfLastValue value, string perf_object, string perf_counter, string perf_instance, int algorithm)
        {
            if (String.Compare(value.perf_object, perf_object, true) != 0)
                return false;
            if (String.Compare(value.perf_counter, perf_counter, true) != 0)
                return false;
            if (String.IsNullOrEmpty(value.perf_instance))
                return String.IsNullOrEmpty(perf_instance);
            // Only the requested instance goes through GetNativeInstance with the given algorithm;
            // the stored instance is compared as it is.
            string instance = PerfHelper.GetNativeInstance(perf_instance, algorithm, String.Empty);
            return (String.Compare(value.perf_instance, instance, true) == 0);
        }

        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Returns true when the value breaks the rule and fills four text outputs. The outputs are
        /// set to empty first so they are assigned even if a later step throws. Any exception is
        /// logged and reported as not broken, and the outputs keep whatever was set before the
        /// throw.
        /// </summary>
        public static bool TestOneSimpleValue(this IOmegaRulePerfCompare rule, string machine, PerfValue value, int? limit, bool bAllBroken, out string summary, out string comment, out string compare, out string correlation)
        {
            // assume no problems
            summary = String.Empty;
            comment = String.Empty;
            compare = String.Empty;
            correlation = String.Empty;

            try
            {
                bool broken = false;
                // The comparison uses the metric after scaling by the rule's scale, while
                // value_str below shows the unscaled metric.
                double metric = ((double)value.metric).ScaleValue(rule.getScale(), false);
                // A null limit falls back to getValue1. The between case ignores limit altogether
                // and reads getValue1 and getValue2 directly.
                if (limit == null)
                    limit = rule.getValue1();
                string counterPath;
                // A formula gets " at machine" appended. Any other counter path is prefixed with
                // the machine, so "SRV1" and "\Processor(_Total)\% Processor Time" give
                // "\\SRV1\Processor(_Total)\% Processor Time".
                if (value.isFormula) counterPath = $"{value.counterPath} at {machine}";
                else counterPath = $"\\\\{machine}{value.counterPath}";
                correlation = value.counterPath;
                string value_str;
                // In forced-broken mode the text reports the recorded max and min rather than the
                // current metric.
                if (bAllBroken)
                {
                    value_str = $"{(double)value.maxval:n2} (max), {(double)value.minval:n2} (min)";
                }
                else value_str = ((double)value.metric).ToString("n2");
                string comp_str, comp_str_2;
                // comp_str describes the broken state and comp_str_2 the passing one. Limits are
                // cast to int, so 80.9 is compared and shown as 80.
                switch (rule.getCompare())
                {
                    // The value must stay at or below the limit; any operator not listed is
                    // treated the same way. With limit 80, a metric of 85.3 breaks, giving "> 80".
                    // A metric of exactly 80 passes.
                    case compareOp.lessthan:
                    default:
                        comp_str = $"> {(int)limit:n0}";
                        comp_str_2 = $"< {(int)limit:n0}";
                        if (bAllBroken || metric > (int)limit)
                            broken = true;
                        break;
                    // The value must stay at or above the limit, so it breaks only when strictly
                    // below it.
                    case compareOp.greaterthan:
                        comp_str = $"< {(int)limit:n0}";
                        comp_str_2 = $">= {(int)limit:n0}";
                        if (bAllBroken || metric < (int)limit)
                            broken = true;
                        break;
                    // The break is a value strictly inside the range. With value1 10 and value2
                    // 20, a metric of 15 breaks and reads "between 10 and 20". A metric of 20
                    // passes and reads "outside of range 10 - 20".
                    case compareOp.between:
                        comp_str = $"between {(int)rule.getValue1():n0} and {(int)rule.getValue2():n0}";
                        comp_str_2 = $"outside of range {(int)rule.getValue1():n0} - {(int)rule.getValue2():n0}";
                        if (bAllBroken || (metric > (int)rule.getValue1() && metric < (int)rule.getValue2()))
                            broken = true;
                        break;
                }
                // The summary uses the bare counter path; the comment uses the machine-qualified
                // path and the value. The parenthesis opened in the comment is closed by one of
                // the two branches below.
                summary = $"{value.counterPath} {(broken ? comp_str : comp_str_2)}";
                comment = $"{counterPath} = {value_str} ({(broken ? comp_str : comp_str_2)}";
                // When the scale string is non-empty it is added to both texts. Otherwise the
                // comment is just closed.
                string scale_str = rule.getScale().GetScaleValueString();
                if (String.IsNullOrEmpty(scale_str))
                    comment += ")";
                else
                {
                    summary += " (Scale: " + scale_str + ")";
                    comment += ", Scale: " + scale_str + ")";
                }
                // compare carries the bare counter path, which AddBrokenRule joins line by line
                // when entries merge.
                compare = value.counterPath;

                return broken;
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ExceptionExtensions.ExceptionToString(ex));
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
            return false;
        }

        /// <summary>
        /// Tiers run from most severe (major_overload, 4) down to acceptable_operation (0). The
        /// first non-null limit that breaks sets severity and returns true. With bAllBroken, the
        /// incoming severity picks the tier whose check is forced broken, and that tier's call
        /// returns without changing severity. Higher tiers are still tested normally before it, so
        /// a real break there can raise the severity. Because each call overwrites the outputs, a
        /// false result leaves the text from the last tier tested.
        /// </summary>
        public static bool TestMultipleValues(this IOmegaRulePerfCompare rule, string machine, PerfValue value, int? acceptable_operation, int? approaching_limit, int? at_limit, int? exceed_limit, int? major_overload, bool bAllBroken, out string summary, out string comment, out string compare, out string correlation, ref int? severity)
        {
            // assume no problems
            summary = String.Empty;
            comment = String.Empty;
            compare = String.Empty;
            correlation = String.Empty;

            try
            {
                // if want all broken and testing at our maximum, then return immediately
                if (bAllBroken && severity == 4)
                    return TestOneSimpleValue(rule, machine, value, major_overload, true, out summary, out comment, out compare, out correlation);

                if (major_overload != null && TestOneSimpleValue(rule, machine, value, major_overload, false, out summary, out comment, out compare, out correlation))
                {
                    severity = 4;
                    return true;
                }
                if (bAllBroken && severity == 3)
                    return TestOneSimpleValue(rule, machine, value, exceed_limit, true, out summary, out comment, out compare, out correlation);

                if (exceed_limit != null && TestOneSimpleValue(rule, machine, value, exceed_limit, false, out summary, out comment, out compare, out correlation))
                {
                    severity = 3;
                    return true;
                }
                if (bAllBroken && severity == 2)
                    return TestOneSimpleValue(rule, machine, value, at_limit, true, out summary, out comment, out compare, out correlation);

                if (at_limit != null && TestOneSimpleValue(rule, machine, value, at_limit, false, out summary, out comment, out compare, out correlation))
                {
                    severity = 2;
                    return true;
                }
                if (bAllBroken && severity == 1)
                    return TestOneSimpleValue(rule, machine, value, approaching_limit, true, out summary, out comment, out compare, out correlation);

                if (approaching_limit != null && TestOneSimpleValue(rule, machine, value, approaching_limit, false, out summary, out comment, out compare, out correlation))
                {
                    severity = 1;
                    return true;
                }
                if (bAllBroken && severity == 0)
                    return TestOneSimpleValue(rule, machine, value, acceptable_operation, true, out summary, out comment, out compare, out correlation);

                if (acceptable_operation != null && TestOneSimpleValue(rule, machine, value, acceptable_operation, false, out summary, out comment, out compare, out correlation))
                {
                    severity = 0;
                    return true;
                }
                // No tier broke, so any severity passed in by the caller is cleared.
                severity = null;
                return false;
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ExceptionExtensions.ExceptionToString(ex));
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
            return false;
        }

        /// <summary>
        /// Unless fire_individual is set, an existing entry for the same rule that is not
        /// trace-only is reused. Its compare gains a newline and the new compare, and no new entry
        /// is created. fire_individual always creates a fresh entry.
        /// </summary>
        public static void AddBrokenRule(this OmegaOneMachineResWO result, OmegaRuleBase rule, string product, bool fire_individual, string summary, string comment, string compare, string correlation = null, int? severity = null)
        {
            bool first = false;
            OmegaBrokenRuleInfo found = (fire_individual ? null : result.broken_rules.Where(m => m.rule == rule && !m.trace_only).FirstOrDefault());
            if (found == null)
            {
                first = true;
                // data_store falls back to the node's datastore and product falls back to a fixed
                // default name.
                found = new OmegaBrokenRuleInfo
                {
                    event_time_utc = DateTime.UtcNow,
                    rule = rule,
                    fire_individual = fire_individual,
                    compare = compare,
                    correlation = correlation,
                    data_store = String.IsNullOrEmpty(rule.DataStore) ? result.node.datastore : rule.DataStore,
                    product = String.IsNullOrEmpty(product) ? "Pelvatra Omega Baseline" : product
                };
                result.broken_rules.Add(found);
            }
            else
                found.compare += "\n" + compare;
            // A new entry takes the given severity. A merged entry's severity only rises, and a
            // rise replaces the summary. For example, existing 1 with new 3 gives severity 3 and
            // the new summary, while new 0 changes nothing. A null new severity compares false
            // under lifted comparison, so the old value stays.
            if (first || found.trace_only)
            {
                found.trace_only = false;
                found.severity = severity;
            }
            else
            {
                if (found.severity == null) found.severity = severity;
                else if (severity > found.severity)
                {
                    found.summary = summary;
                    found.severity = severity;
                }
            }
            // A merged summary gains "..." once to show more than one hit. This applies even right
            // after a higher severity replaced it, so "X > 90" becomes "X > 90...".
            if (first || String.IsNullOrEmpty(found.summary)) found.summary = summary;
            else if (!found.summary.EndsWith("...")) found.summary += "...";
            // Comments of merged hits are separated by a line break. Correlation is appended only
            // on merges, because a new entry already received it in the initializer.
            if (!first)
                found.comment += Environment.NewLine;
            found.comment += comment;
            if (!first)
            {
                if (!String.IsNullOrEmpty(found.correlation))
                    found.correlation += Environment.NewLine;
                found.correlation += correlation;
            }
        }

        /// <summary>
        /// The three lists are parallel: commentList and compareList are indexed by summaryList's
        /// positions, so they must be at least as long. bRuleBroken is only ever set to true, and
        /// an empty summaryList leaves it and the result untouched. Correlation and severity are
        /// not passed, so entries get null for both.
        /// </summary>
        public static void HandleFireIndividualEvents(this OmegaOneMachineResWO result, OmegaRuleBase rule, string product, bool fire_individual, 
            List<string> summaryList, List<string> commentList, List<string> compareList, ref bool bRuleBroken)
        {
            if (summaryList.Count > 0)
            {
                if (fire_individual)
                {
                    for (int i = 0; i < summaryList.Count; i++)
                    {
                        bRuleBroken = true;
                        result.AddBrokenRule(rule, product, fire_individual, summaryList[i], commentList[i], compareList[i]);
                    }
                }
                else if (summaryList.Count == 1)
                {
                    bRuleBroken = true;
                    result.AddBrokenRule(rule, product, fire_individual, summaryList[0], commentList[0], compareList[0]);
                }
                else
                {
                    // Several hits become one event. It uses the first summary plus "...",
                    // comments separated by a blank line, and compares one per line.
                    string summary = summaryList[0] + "...";
                    string comment = String.Join($"{Environment.NewLine}{Environment.NewLine}", commentList);
                    string compare = String.Join(Environment.NewLine, compareList);
                    bRuleBroken = true;
                    result.AddBrokenRule(rule, product, fire_individual, summary, comment, compare);
                }
            }
        }

        /// <summary>
        /// Adds one point per object, counter and instance key, compared with case-sensitive string
        /// equality. A repeat key is ignored, so the first metric and poll time are kept. DataStore
        /// is not part of the key.
        /// </summary>
        public static void AddAPUData(this List<OmegaAOFData> apuDataPoints, string DataStore, string perf_object, string perf_counter, string perf_instance, DateTime utcPoll, double? metric, string product)
        {
            // Mapping empty to null makes "" and null count as the same instance.
            if (String.IsNullOrEmpty(perf_instance))
                perf_instance = null;
            if (!apuDataPoints.Exists(m => m.perf_object == perf_object && m.perf_counter == perf_counter && m.perf_instance == perf_instance))
            {
                OmegaAOFData data = new OmegaAOFData()
                {
                    DataStore = DataStore,
                    perf_object = perf_object,
                    perf_counter = perf_counter,
                    perf_instance = perf_instance,
                    snaptime_utc = utcPoll,
                    metric = metric,
                    product = product
                };
                apuDataPoints.Add(data);
            }
        }
    }

    public class OmegaExecutorDomainHost : MyMarshalByRefObject
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public int MaxQuietMinutes { get; set; } = 5;
        public int MaxADUScriptPlayers { get; set; } = 5;
        public DateTime last_report_utc { get; set; } = DateTime.UtcNow;

        /// <summary>
        /// The request header fields are copied from res. outstanding_keywords is copied into a new
        /// list, so later changes to the caller's list do not show here; null stays null.
        /// </summary>
        public OmegaExecutorDomainHost(OmegaResWO res, string folder, string filename, int job_number, int seq, List<string> outstanding_keywords)
        {
            uuid = res.uuid;
            create_time_utc = res.create_time_utc;
            request_server = res.request_server;
            request_user = res.request_user;
            request_time_utc = res.request_time_utc;
            execution_engine = res.execution_engine;
            relator = res.relator;
            test_mode = res.test_mode;
            header = res.header;
            execution_user = res.execution_user;
            execution_start_time_utc = res.execution_start_time_utc;

            this.folder = folder;
            this.filename = filename;
            if (outstanding_keywords == null)
                this.outstanding_keywords = null;
            else
            {
                this.outstanding_keywords = new List<string>();
                outstanding_keywords.ForEach(m => this.outstanding_keywords.Add(m));
            }
            this.job_number = job_number;
            this.seq = seq;
        }

        public Guid uuid { get; set; }
        public DateTime create_time_utc { get; set; }
        public string request_server { get; set; }
        public string request_user { get; set; }
        public DateTime request_time_utc { get; set; }
        public string execution_engine { get; set; }
        public string relator { get; set; }
        public bool test_mode { get; set; }
        public string header { get; set; }
        public string execution_user { get; set; }
        public DateTime execution_start_time_utc { get; set; }
        public string folder { get; set; }
        public string filename { get; set; }
        public int job_number { get; set; }
        public bool bDisableDownloadBytes { get; set; }
        public int? iDriverTimeout { get; set; }
        /// <summary>
        /// The number stamped into the next progress payload and its file name. Each ReportProgress
        /// call uses it and then adds one, so seq 7 yields payload seq 7 in "name_7.WR" and leaves
        /// 8.
        /// </summary>
        public int seq { get; set; }
        public string WOInputPath { get; set; }
        public int DefaultEventFormat { get; set; }
        public List<string> outstanding_keywords { get; set; }
        /// <summary>
        /// The name of a named wait handle that signals cancellation. When it is empty, IsCancelled
        /// only sleeps.
        /// </summary>
        public string cancelEventName { get; set; }

        /// <summary>
        /// Returns true if the named event is signalled within wait_ms. Without a name it sleeps
        /// wait_ms and returns false, so loops calling it are paced either way. If the event cannot
        /// be opened, it logs a warning and returns false at once, without waiting. The handle is
        /// reopened and disposed on every call.
        /// </summary>
        public bool IsCancelled(int wait_ms = 100)
        {
            if (!String.IsNullOrEmpty(cancelEventName))
            {
                try
                {
                    // re-join event object
                    using (EventWaitHandle handler = EventWaitHandle.OpenExisting(cancelEventName))
                        return handler.WaitOne(wait_ms);
                }
                catch
                {
                    log.WarnFormat("*** Failed to open event object ({0})", cancelEventName);
                }
            }
            else System.Threading.Thread.Sleep(wait_ms);
            return false;
        }
        /// <summary>
        /// Sends a formatted text message with status PROCESSING. The file name is fixed before the
        /// retry loop, so up to three attempts reuse one name. Failures are logged only at debug
        /// level, and after a third failure the message is dropped.
        /// </summary>
        public void ReportProgress(string machine, string format, params object[] args)
        {
            OmegaResWO res = new OmegaResWO()
            {
                uuid = uuid,
                create_time_utc = create_time_utc,
                request_server = request_server,
                request_user = request_user,
                request_time_utc = request_time_utc,
                execution_engine = execution_engine,
                relator = relator,
                test_mode = test_mode,
                header = header,
                execution_user = execution_user,
                execution_start_time_utc = execution_start_time_utc,
                status = Omega_Test_Status.PROCESSING,
                message_node = machine,
                message = String.Format(format, args),
                seq = seq
            };
            string resultfile = $"{folder}\\{filename}_{seq++}.WR";
            for (int i = 0; i < 3; i++)
            {
                try
                {
                    // Writing to .tmp and then moving it means the .WR name appears only after the
                    // JSON is fully written. Auto type names let derived types round-trip, and
                    // null properties are left out.
                    File.WriteAllText(resultfile + ".tmp", Newtonsoft.Json.JsonConvert.SerializeObject(res, Newtonsoft.Json.Formatting.Indented, new Newtonsoft.Json.JsonSerializerSettings()
                    {
                        TypeNameHandling = Newtonsoft.Json.TypeNameHandling.Auto,
                        NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore
                    }));
                    if (File.Exists(resultfile))
                        File.Delete(resultfile);
                    File.Move(resultfile + ".tmp", resultfile);
                }
                catch (Exception ex)
                {
                    log.Debug(ExceptionExtensions.ExceptionToString(ex));
                    continue;   // try again
                }
                break;
            }
        }
        /// <summary>
        /// Sends either a text message or one machine's results, never both. A non-empty message
        /// sends only the message and leaves res untouched. Otherwise res is stored under the
        /// upper-cased machine name.
        /// </summary>
        public void ReportProgress(string machine, OmegaOneMachineResWO res, string message = null)
        {
            OmegaResWO wires = new OmegaResWO()
            {
                uuid = uuid,
                create_time_utc = create_time_utc,
                request_server = request_server,
                request_user = request_user,
                request_time_utc = request_time_utc,
                execution_engine = execution_engine,
                relator = relator,
                test_mode = test_mode,
                header = header,
                execution_user = execution_user,
                execution_start_time_utc = execution_start_time_utc,
                status = Omega_Test_Status.PROCESSING,
                seq = seq
            };
            bool bMessageOnly = !String.IsNullOrEmpty(message);
            if (!bMessageOnly) 
                wires.results[machine.ToUpper()] = res; 
            else wires.message = message;
            // seq advances before the single write attempt, so a failed write leaves a gap in the
            // file numbers.
            string resultfile = $"{folder}\\{filename}_{seq++}.WR";
            try
            {
                File.WriteAllText(resultfile + ".tmp", Newtonsoft.Json.JsonConvert.SerializeObject(wires, Newtonsoft.Json.Formatting.Indented, new Newtonsoft.Json.JsonSerializerSettings()
                {
                    TypeNameHandling = Newtonsoft.Json.TypeNameHandling.Auto,
                    NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore
                }));
                if (File.Exists(resultfile)) File.Delete(resultfile);
                File.Move(resultfile + ".tmp", resultfile);

                // if we reported successfully, clear the results since we've just dumped them
                if (!bMessageOnly) 
                    res.Clear();
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ExceptionExtensions.ExceptionToString(ex));
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
        }
    }
}
