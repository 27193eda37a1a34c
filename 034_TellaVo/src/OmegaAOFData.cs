/*
 * Holds serializable records for one performance counter sample and for a generic table/row/column
 * cell, plus extension helpers that turn stored codes into display text. GetDispText picks the
 * sample's machine, or the given node when machine is empty, builds a counter path through
 * GetCounterText and appends the metric or a not-available note. The extension classes map test
 * statuses to web API statuses, port status codes to words, and numeric and text rule conditions
 * to readable phrases, optionally reversed. SDKPSPlayer and the LogTrace extensions append trace
 * lines to a result object; SDKPSPlayer also throttles progress reports through a host that
 * players may share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using DrareVel;
using BrireVia;
using TalbeVo;
using AAMWebApiData;

namespace TellaVo
{
    /// <summary>
    /// the object we store into ADHOC server
    /// </summary>
    [DataContract]
    [Serializable]
    public class OmegaAOFData
    {
        // not retrieve from Adhoc
        [DataMember]
        public string DataStore { get; set; }
        // table_id = module/rule/test/node/agent id, column_name = data_store, column_value = aof_data
        // row_id = execution id, column_name = (machine part), column_value = 
        //          machine, port, perf_object, perf_counter, perf_instance, snaptake_utc, metric, product
        [DataMember]
        public string machine { get; set; }
        [DataMember]
        public string port { get; set; }
        [DataMember]
        public string perf_object { get; set; }
        [DataMember]
        public string perf_counter { get; set; }
        [DataMember]
        public string perf_instance { get; set; }
        /// <summary>
        /// Printed only when GetDispText is called with excludeTS false, as yyyy-MM-dd HH:mm:ss
        /// with a (UTC) label and no conversion, so it must already hold UTC.
        /// </summary>
        [DataMember]
        public DateTime snaptime_utc { get; set; }
        /// <summary>
        /// A null metric makes GetDispText print "not available" in place of a number.
        /// </summary>
        [DataMember]
        public double? metric { get; set; }
        [DataMember]
        public string product { get; set; }
        // Not part of actual data
        public string GetCounterText(string node)
        {
            // With no node the path starts with one backslash, e.g. object Processor, counter X,
            // instance 0 gives \Processor(0)\X; an empty instance drops the parentheses entirely.
            if (string.IsNullOrEmpty(node))
            {
                if (string.IsNullOrEmpty(perf_instance))
                    return string.Format("\\{0}\\{1}", perf_object, perf_counter);
                else
                    return string.Format("\\{0}({2})\\{1}", perf_object, perf_counter, perf_instance);
            }
            else
            {
                // With a node the path starts with two backslashes and the node name, e.g. node
                // SRV gives \\SRV\Processor(0)\X; perf_instance is format argument 3 here and 2 in
                // the branch above.
                if (string.IsNullOrEmpty(perf_instance))
                    return string.Format(@"\\{0}\{1}\{2}", node, perf_object, perf_counter);
                else
                    return string.Format(@"\\{0}\{1}({3})\{2}", node, perf_object, perf_counter, perf_instance);
            }
        }
        /// <summary>
        /// node is only a fallback, used when machine is null or empty; if both are empty the path
        /// has no machine prefix.
        /// </summary>
        public string GetDispText(string node = null, bool excludeTS = true)
        {
            string wmipath;
            if (!string.IsNullOrEmpty(this.machine))
                wmipath = this.machine;
            else
                wmipath = node;
            // excludeTS true, the default, omits the timestamp; the metric uses format n2, so
            // 1234.5 shows as 1,234.50 under a culture with comma grouping.
            if (excludeTS)
            {
                if (this.metric.HasValue)
                    return string.Format("{0} = {1:n2}", GetCounterText(wmipath), this.metric.Value);
                else
                    return string.Format("{0} not available", GetCounterText(wmipath));
            }
            else
            {
                if (this.metric.HasValue)
                    return string.Format("{2} (UTC): {0} = {1:n2}", GetCounterText(wmipath), this.metric.Value, this.snaptime_utc.ToString("yyyy-MM-dd HH:mm:ss"));
                else
                    return string.Format("{1} (UTC): {0} not available", GetCounterText(wmipath), this.snaptime_utc.ToString("yyyy-MM-dd HH:mm:ss"));
            }

        }
    }
    /// <summary>
    /// One cell of a table/row/column store, keyed by two Guids plus a column name; column_value is
    /// always a string, with column_type carried alongside as a separate string.
    /// </summary>
    [DataContract]
    [Serializable]
    public class OmegaAdhocData
    {
        // table_id = module/rule/test/node/agent id, column_name = data_store, column_value = aof_data
        // row_id = execution id, column_name = (machine part), column_value = 
        //          machine, port, perf_object, perf_counter, perf_instance, snaptake_utc, metric, product
        [DataMember]
        public Guid table_id { get; set; }
        [DataMember]
        public Guid row_id { get; set; }
        [DataMember]
        public string column_name { get; set; }
        [DataMember]
        public string column_value { get; set; }
        [DataMember]
        public string column_type { get; set; }
        [DataMember]
        public string product { get; set; }
    }
    
    public static class TestStatusExtension
    {
        /// <summary>
        /// PROCESSING and any value not listed map to the web API PROCESSING status, so an unlisted
        /// Omega status reads as still processing.
        /// </summary>
        public static WEBAPI_WO_Status ToWebApiWOStatus(this Omega_Test_Status status)
        {
            switch (status)
            {
                case Omega_Test_Status.FAILED:
                    return WEBAPI_WO_Status.FAILED;
                case Omega_Test_Status.COMPLETED:
                    return WEBAPI_WO_Status.COMPLETED;
                case Omega_Test_Status.PROCESSING:
                default:
                    return WEBAPI_WO_Status.PROCESSING;
            }
        }

        /// <summary>
        /// Codes 0 to 4 have fixed words; any other value, e.g. 7, yields "Unknown 7".
        /// </summary>
        public static string GetPortStatusText(this int status)
        {
            switch (status)
            {
                case 1:
                    return "Down";
                case 2:
                    return "Up";
                case 3:
                    return "Testing";
                case 4:
                    return "Ignored";
                case 0:
                    return "Undetermined";
                default:
                    return string.Format("Unknown {0}", status);
            }
        }

        /// <summary>
        /// Folds one boolean result into two running tri-state flags, where null means nothing has
        /// been folded yet. True sets bAnyBroken and sets bAllBroken only while it is null; false
        /// forces bAllBroken to false and sets bAnyBroken only while it is null. E.g. true, false,
        /// true from null/null ends with bAnyBroken true and bAllBroken false; three false results
        /// end false/false.
        /// </summary>
        public static void UpdateSubLogic(this bool bRC, ref bool? bAnyBroken, ref bool? bAllBroken)
        {
            if (bRC)
            {
                bAnyBroken = true;
                // Only the first result can make bAllBroken true; once a false result has set it
                // to false, later true results leave it false.
                if (!bAllBroken.HasValue)
                    bAllBroken = true;
            }
            else
            {
                bAllBroken = false;
                if (!bAnyBroken.HasValue)
                    bAnyBroken = false;
            }
        }

    }

    /// <summary>
    /// Records trace lines for one machine result, tagging each with the engine name, and forwards
    /// occasional progress text to the host when one is given.
    /// </summary>
    public class SDKPSPlayer
    {
        /// <summary>
        /// May be null; LogTrace then records trace lines only and reports no progress.
        /// </summary>
        protected OmegaExecutorDomainHost _host;
        public RelatorTraceLevel traceLevel;
        public OmegaOneMachineResWO result;
        public string engine;
        public SDKPSPlayer(string engine, RelatorTraceLevel traceLevel, OmegaOneMachineResWO result, OmegaExecutorDomainHost host)
        {
            this.engine = engine;
            this.traceLevel = traceLevel;
            this.result = result;
            this._host = host;
        }

        public void LogTrace(string format, params object[] args)
        {
            if (this._host != null)
            {
                // Reports at most once per ten seconds since the host's last_report_utc; that
                // timestamp lives on the host, so players sharing one host share the throttle. A
                // call 4 seconds after the last report sends nothing to the host but still records
                // its line below.
                if (DateTime.UtcNow.Subtract(this._host.last_report_utc).TotalSeconds > 10)
                {
                    // Needs result.node to be set, since its name labels the report.
                    this._host.ReportProgress(this.result.node.name, format, args);
                    this._host.last_report_utc = DateTime.UtcNow;
                }
            }
            // Every call adds a line at error level 0, reported or not; format and args go through
            // string.Format, so placeholders must match the args given.
            this.result.trace_lines.Add(new OmegaTrcLine { error_level = 0, log_time_utc = DateTime.UtcNow, machine = this.engine, message = string.Format(format, args) });
        }
    }

    public static class BaseRuleExtensions
    {
        /// <summary>
        /// Writes the message to the console and appends it as a trace line tagged with engine,
        /// severity and the current UTC time.
        /// </summary>
        public static void LogTrace(this OmegaOneMachineResult result, string engine, OmegaErrLevel severity, string message)
        {
            Console.WriteLine(message);
            result.trace_lines.Add(new OmegaTrcLine { error_level = severity, log_time_utc = DateTime.UtcNow, machine = engine, message = message });
        }
        /// <summary>
        /// Formats first and delegates to the message overload, so the console and the trace line
        /// get the same text.
        /// </summary>
        public static void LogTrace(this OmegaOneMachineResult result, string engine, OmegaErrLevel severity, string format, params object[] args)
        {
            LogTrace(result, engine, severity, string.Format(format, args));
        }
        /// <summary>
        /// Same behaviour as the OmegaOneMachineResult overload, for the OmegaOneMachineResWO
        /// result type.
        /// </summary>
        public static void LogTrace(this OmegaOneMachineResWO result, string engine, OmegaErrLevel severity, string message)
        {
            Console.WriteLine(message);
            result.trace_lines.Add(new OmegaTrcLine { error_level = severity, log_time_utc = DateTime.UtcNow, machine = engine, message = message });
        }
        public static void LogTrace(this OmegaOneMachineResWO result, string engine, OmegaErrLevel severity, string format, params object[] args)
        {
            LogTrace(result, engine, severity, string.Format(format, args));
        }
        /// <summary>
        /// Appends last values under the rule key in result.delta_data_points; null or empty input
        /// leaves it untouched.
        /// </summary>
        public static void UpdatePerfLastVals(this OmegaOneMachineResWO result, string rule, List<PerfLastValue> thisLastVals)
        {
            if (thisLastVals != null && thisLastVals.Count>0)
            {
                List<PerfLastValue> thisSprecificVals;
                // If reading the entry throws, the catch creates an empty list and stores it under
                // the rule, so later calls append to that same list.
                try { thisSprecificVals = result.delta_data_points[rule]; }
                catch
                {
                    thisSprecificVals = new List<PerfLastValue>();
                    result.delta_data_points[rule] = thisSprecificVals;
                }
                // Values are appended, never replaced, so repeated calls for one rule keep every
                // earlier entry, duplicates included.
                foreach (var m in thisLastVals)
                {
                    thisSprecificVals.Add(m);
                }
            }
        }
        /// <summary>
        /// Codes 1 to 5 map to labels; 0, negatives and values above 5 give an empty string. Only
        /// code 5, the last entry, uses wait: wait 30 gives "Delta Wait 30 Seconds", while a null
        /// wait leaves two spaces before Seconds.
        /// </summary>
        public static string GetDeltaString(this int calculation, int? wait)
        {
            string[] wordset = 
            {
                "Delta Since Last Poll", 
                "Delta Per Second",
                "Delta Per Minute",
                "Delta Per Hour",
                "Delta Wait"
            };
            if (calculation <= 0 || calculation > wordset.Length)
                return string.Empty;
            else if (calculation == wordset.Length)
                return string.Format("{0} {1} Seconds", wordset[calculation - 1], wait);
            else
                return wordset[calculation - 1];
        }
        /// <summary>
        /// Codes 1 to 6 give text 10 through 1,000,000, 7 to 12 the matching fractions 1/10 to
        /// 1/1,000,000, and 13 gives 1/1,000,000,000 with no whole-number counterpart; null or any
        /// other code gives an empty string.
        /// </summary>
        public static string GetScaleValueString(this int? scale)
        {
            if (!scale.HasValue)
                return string.Empty;
            switch (scale.Value)
            {
                case 1:
                    return "10";
                case 2:
                    return "100";
                case 3:
                    return "1,000";
                case 4:
                    return "10,000";
                case 5:
                    return "100,000";
                case 6:
                    return "1,000,000";
                case 7:
                    return "1/10";
                case 8:
                    return "1/100";
                case 9:
                    return "1/1,000";
                case 10:
                    return "1/10,000";
                case 11:
                    return "1/100,000";
                case 12:
                    return "1/1,000,000";
                case 13:
                    return "1/1,000,000,000";
                default:
                    return string.Empty;
            }
        }
        /// <summary>
        /// Turns a numeric comparison code into condition text, with any unmatched value handled as
        /// EQUAL by the default branch. threshold prints with n0 grouping, and bReverse writes the
        /// negated condition, e.g. GREATER_THAN with 5000 gives "&gt; 5,000" normally and "&lt;=
        /// 5,000" reversed.
        /// </summary>
        public static string GetNumberOperationString(this int compare, int threshold, int? threshold2, int? scale, bool bUpperCase, bool bReverse)
        {
            string opputs;
            NumericCondition tCompare = compare.Int2Enum(NumericCondition.EQUAL);
            switch (tCompare)
            {
                case NumericCondition.NOT_EQUAL:
                    if (bReverse)
                        opputs = string.Format("= {0:n0}", threshold);
                    else
                        opputs = string.Format("<> {0:n0}", threshold);
                    break;
                case NumericCondition.GREATER_THAN:
                    if (bReverse)
                        opputs = string.Format("<= {0:n0}", threshold);
                    else
                        opputs = string.Format("> {0:n0}", threshold);
                    break;
                case NumericCondition.LESS_THAN:
                    if (bReverse)
                        opputs = string.Format(">= {0:n0}", threshold);
                    else
                        opputs = string.Format("< {0:n0}", threshold);
                    break;
                // threshold2 is nullable; a null second bound prints as empty, giving e.g.
                // "Between 10 and ".
                case NumericCondition.BETWEEN:
                    if (bReverse)
                        opputs = string.Format("Outside Range Of {0:n0} and {1:n0}", threshold, threshold2);
                    else
                        opputs = string.Format("Between {0:n0} and {1:n0}", threshold, threshold2);
                    break;
                case NumericCondition.OUTSIDE:
                    if (bReverse)
                        opputs = string.Format("Between {0:n0} and {1:n0}", threshold, threshold2);
                    else
                        opputs = string.Format("Outside Range Of {0:n0} and {1:n0}", threshold, threshold2);
                    break;
                case NumericCondition.EQUAL:
                default:
                    if (bReverse)
                        opputs = string.Format("<> {0:n0}", threshold);
                    else
                        opputs = string.Format("= {0:n0}", threshold);
                    break;
            }
            // A null or non-positive scale adds nothing, since comparing a null int? with 0 is
            // false; a code above 13 still appends ", Scale: " with an empty value.
            if (scale > 0)
                opputs += ", Scale: " + GetScaleValueString(scale);
            // Lowercasing runs after the scale is appended, so the whole phrase, scale label
            // included, is lowercase when bUpperCase is false.
            if (!bUpperCase)
                opputs = opputs.ToLower();
            return opputs;
        }
        public static string GetTextOperationString(this int text_compare, string text_value, bool bReverse, bool? bUpperCase = null)
        {
            string opputs;
            TextCondition tCompare = text_compare.Int2Enum(TextCondition.MATCH);
            // Reversing swaps each condition for its opposite before the text is chosen, so the
            // single switch below serves both directions; MATCH and any unmatched code become
            // NOT_MATCH.
            if (bReverse)
            {
                switch (tCompare)
                {
                    case TextCondition.NOT_MATCH:
                        tCompare = TextCondition.MATCH;
                        break;
                    case TextCondition.CONTAINS:
                        tCompare = TextCondition.NOT_CONTAIN;
                        break;
                    case TextCondition.NOT_CONTAIN:
                        tCompare = TextCondition.CONTAINS;
                        break;
                    case TextCondition.REGEX_MATCH:
                        tCompare = TextCondition.REGEX_NOT_MATCH;
                        break;
                    case TextCondition.REGEX_NOT_MATCH:
                        tCompare = TextCondition.REGEX_MATCH;
                        break;
                    case TextCondition.IS_EMPTY:
                        tCompare = TextCondition.IS_NOT_EMPTY;
                        break;
                    case TextCondition.IS_NOT_EMPTY:
                        tCompare = TextCondition.IS_EMPTY;
                        break;
                    case TextCondition.MATCH:
                    default:
                        tCompare = TextCondition.NOT_MATCH;
                        break;
                }
            }
            switch (tCompare)
            {
                case TextCondition.NOT_MATCH:
                    opputs = "Does Not Match Text: " + text_value;
                    break;
                case TextCondition.CONTAINS:
                    opputs = "Contains Text: " + text_value;
                    break;
                case TextCondition.NOT_CONTAIN:
                    opputs = "Does Not Contain Text: " + text_value;
                    break;
                case TextCondition.REGEX_MATCH:
                    opputs = "Matches Regular Expression: " + text_value;
                    break;
                case TextCondition.REGEX_NOT_MATCH:
                    opputs = "Does Not Match Regular Expression: " + text_value;
                    break;
                case TextCondition.IS_EMPTY:
                    opputs = "Is Empty";
                    break;
                case TextCondition.IS_NOT_EMPTY:
                    opputs = "Is Not Empty";
                    break;
                case TextCondition.MATCH:
                default:
                    opputs = "Matches Text: " + text_value;
                    break;
            }
            // bUpperCase is tri-state: null keeps the mixed case as built, false lowercases and
            // true uppercases, and the change applies to text_value too.
            if (bUpperCase == false)
                opputs = opputs.ToLower();
            else if (bUpperCase == true)
                opputs = opputs.ToUpper();
            return opputs;

        }
    }
}
