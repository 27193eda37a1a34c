// The generator's test rule definitions (TDG.json) and the relators it feeds, written from their uses in Program.cs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;

namespace PririTra
{
    /// <summary>How to fake the results of one rule: its messages, its broken periods (events) and its counters</summary>
    class OneTestRule
    {
        public const string DefaultFile = "TDG.json";

        public string vendor { get; set; }
        public string rule { get; set; }
        public bool? is_sla { get; set; }
        public string summary_not_broken { get; set; }
        public string message_not_broken { get; set; }
        public string summary_broken { get; set; }
        public string message_broken { get; set; }
        public List<OneEventData> events { get; set; }
        public List<OnePerfData> perfdata { get; set; }

        /// <summary>The definitions in TDG.json beside the program (made from the TDG.json.tmpl a run saves); it throws when there is none</summary>
        public static string GetJson()
        {
            return File.ReadAllText(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), DefaultFile));
        }
    }

    /// <summary>Machines on which the rule breaks during the daily time slots given, with the value it then reports</summary>
    class OneEventData
    {
        public List<string> machines { get; set; }
        public List<OneEventTime> event_times { get; set; }
        public double value { get; set; }
        public int? deviation { get; set; }
        public string instance { get; set; }
    }

    /// <summary>A daily time slot "HH:mm" - "HH:mm" (it may wrap over midnight)</summary>
    class OneEventTime
    {
        public string start_event_time { get; set; }
        public string end_event_time { get; set; }

        [JsonIgnore]
        public DateTime? dtStart { get; set; }
        [JsonIgnore]
        public DateTime? dtEnd { get; set; }
    }

    /// <summary>A counter the rule reports: values around averval (deviation in %) within minval..maxval</summary>
    class OnePerfData
    {
        public string perf_object { get; set; }
        public string perf_counter { get; set; }
        public string perf_instance { get; set; }
        public double deviation { get; set; }
        public double averval { get; set; }
        public double minval { get; set; }
        public double maxval { get; set; }
    }

    /// <summary>A relator of the site: its rules and the machines of its monitoring groups</summary>
    class RelatorInfo
    {
        public string name { get; set; }
        public List<RelatorRuleInfo> rules { get; set; } = new List<RelatorRuleInfo>();
        public List<string> machines { get; set; } = new List<string>();
    }

    class RelatorRuleInfo
    {
        public string rule { get; set; }
        public string assembly_prefix { get; set; }
    }
}
