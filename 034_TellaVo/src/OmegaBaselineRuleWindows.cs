/*
 * Defines data-contract types for Windows baseline rules that check service states or run
 * PowerShell or WMI scripts, together with their parameters. It also holds supporting records for
 * last performance values, locations, per-machine results and import mappings, plus numeric codes
 * for performance-rule options. Members marked [DataMember] are the ones DataContractSerializer
 * writes and reads. The classes only hold values, and none validates its fields.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TellaVo
{
    /// <summary>
    /// Identifies one service of a service rule by display name and service name, with two flags
    /// stored alongside them.
    /// </summary>
    [Serializable, DataContract]
    public class OmegaRuleOneService
    {
        [DataMember]
        public string display_name { get; set; }
        [DataMember]
        public string service_name { get; set; }
        [DataMember]
        public bool use_regexp { get; set; }
        [DataMember]
        public bool use_macro { get; set; }
    }

    /// <summary>
    /// Service-state rule. The bool members record which states are selected, and
    /// omegaruleoneservices lists the services the rule covers. method, check_auto_start and action
    /// are stored as plain integers.
    /// </summary>
    [Serializable, DataContract]
    public class OmegaBaselineRuleService : OmegaRuleBase
    {
        [DataMember]
        public string product { get; set; }
        [DataMember]
        public bool stalled { get; set; }
        [DataMember]
        public bool installed { get; set; }
        [DataMember]
        public bool not_installed { get; set; }
        [DataMember]
        public bool running { get; set; }
        [DataMember]
        public bool stopped { get; set; }
        [DataMember]
        public bool paused { get; set; }
        [DataMember]
        public bool start_pending { get; set; }
        [DataMember]
        public bool stop_pending { get; set; }
        [DataMember]
        public bool continue_pending { get; set; }
        [DataMember]
        public bool pause_pending { get; set; }
        [DataMember]
        public int method { get; set; }
        [DataMember]
        public int check_auto_start { get; set; }
        [DataMember]
        public string auto_name_pattern { get; set; }
        [DataMember]
        public bool auto_name_use_regexp { get; set; }
        [DataMember]
        public int action { get; set; }
        [DataMember]
        public bool fire_even_corrected { get; set; }
        [DataMember]
        public bool fire_individual { get; set; }
        [DataMember]
        public bool fina { get; set; }
        [DataMember]
        public bool ignore_disabled { get; set; }
        [DataMember]
        public bool ignore_delay_start { get; set; }
        /// <summary>
        /// Null unless set, since, unlike trace_lines further down, this list has no initializer.
        /// </summary>
        [DataMember]
        public List<OmegaRuleOneService> omegaruleoneservices { get; set; }
    }

    [Serializable, DataContract]
    public class OmegaRulePSParam
    {
        [DataMember]
        public string name { get; set; }
        [DataMember]
        public int type { get; set; }
        [DataMember]
        public string value { get; set; }
    }

    /// <summary>
    /// PowerShell rule. timeout is nullable, so an unset timeout is distinct from 0.
    /// </summary>
    [Serializable, DataContract]
    public class OmegaBaselineRulePS : OmegaRuleBase
    {
        [DataMember]
        public string product { get; set; }
        [DataMember]
        public int? timeout { get; set; }
        [DataMember]
        public bool broken_if_timeout { get; set; }
        [DataMember]
        public string title { get; set; }
        [DataMember]
        public bool hide_script { get; set; }
        [DataMember]
        public string script { get; set; }
        [DataMember]
        public string pre_script { get; set; }
        /// <summary>
        /// Each parameter is a name, an integer type code and a text value.
        /// </summary>
        [DataMember]
        public List<OmegaRulePSParam> parameters { get; set; }
    }

    /// <summary>
    /// Same shape as OmegaRulePSParam but a separate type, so a PowerShell parameter list cannot be
    /// assigned to a WMI rule or the reverse.
    /// </summary>
    [Serializable, DataContract]
    public class OmegaRuleWMIParam
    {
        [DataMember]
        public string name { get; set; }
        [DataMember]
        public int type { get; set; }
        [DataMember]
        public string value { get; set; }
    }

    /// <summary>
    /// WMI counterpart of OmegaBaselineRulePS, with the same members except pre_script.
    /// </summary>
    [Serializable, DataContract]
    public class OmegaBaselineRuleWMI : OmegaRuleBase
    {
        [DataMember]
        public string product { get; set; }
        [DataMember]
        public int? timeout { get; set; }
        [DataMember]
        public bool broken_if_timeout { get; set; }
        [DataMember]
        public string title { get; set; }
        [DataMember]
        public bool hide_script { get; set; }
        [DataMember]
        public string script { get; set; }
        [DataMember]
        public List<OmegaRuleWMIParam> parameters { get; set; }
    }

    /// <summary>Last polled value of one performance counter instance, kept for delta calculations.</summary>
    [Serializable, DataContract]
    public class PerfLastValue
    {
        [DataMember]
        public string perf_object { get; set; }
        [DataMember]
        public string perf_counter { get; set; }
        [DataMember]
        public string perf_instance { get; set; }
        [DataMember]
        public DateTime utcPoll { get; set; }
        [DataMember]
        public double metric { get; set; }
    }

    [Serializable, DataContract]
    public class LocationInfo
    {
        [DataMember]
        public string name { get; set; }
        [DataMember]
        public string description { get; set; }
    }

    /// <summary>Result of one rule executed on one machine by a monitor plug-in.</summary>
    [Serializable, DataContract]
    public class OmegaOneMachineResult
    {
        /// <summary>
        /// Objects built with new start with an empty list. DataContractSerializer runs no
        /// initializers when deserializing, so a payload without trace_lines leaves this null.
        /// </summary>
        [DataMember]
        public List<OmegaTrcLine> trace_lines { get; set; } = new List<OmegaTrcLine>();
    }

    /// <summary>Maps a rule of a legacy AT export to the Omega rule it was imported as.</summary>
    [Serializable]
    public class ImportBKUGSO
    {
        public string name { get; set; }
        public Guid AT_object_uuid { get; set; }
        public string AT_object_folderPath { get; set; }
        public string AT_top_folderPath { get; set; }
        public Guid Omega_object_uuid { get; set; }
        public Guid Omega_folder_uuid { get; set; }
    }

    /// <summary>Compare operators of a performance rule (value of compare).</summary>
    public static class compareOp
    {
        /// <summary>
        /// These are int constants rather than an enum, so they compare directly with an int field
        /// and can supply the OPT_COMPARE values below.
        /// </summary>
        public const int lessthan = 0;
        public const int greaterthan = 1;
        public const int between = 2;
    }

    /// <summary>rule_option of a performance rule.</summary>
    public enum PerfRuleOption
    {
        /// <summary>
        /// The values match ABSOLUTE and CAP_PERCENT in OmegaSDKRuleOption, which adds
        /// MULTIPLE_COUNTER as 2.
        /// </summary>
        Absolute = 0,
        CapPercent = 1
    }

    public enum OmegaSDKRuleOption
    {
        ABSOLUTE = 0,
        CAP_PERCENT = 1,
        MULTIPLE_COUNTER = 2
    }

    public enum OmegaSDKRuleLogic
    {
        AND = 0,
        OR = 1
    }

    /// <summary>calculation of a performance rule; see GetDeltaString.</summary>
    public enum OmegaSDKRuleCalculation
    {
        NONE = 0,
        DELTA = 1,
        DELTA_PER_SECOND = 2,
        DELTA_PER_MINUTE = 3,
        DELTA_PER_HOUR = 4,
        PERIOD_OVER_PERIOD = 5
    }

    public static class OmegaSDKRuleOneFactor
    {
        /// <summary>Break when the value is greater than, less than, or inside the range of the limits (as compareOp).</summary>
        public enum OPT_COMPARE
        {
            /// <summary>
            /// Each member takes its number from compareOp, so GT is 0, LT is 1 and RANGE is 2.
            /// Casting the enum to int yields those numbers.
            /// </summary>
            GT = compareOp.lessthan,
            LT = compareOp.greaterthan,
            RANGE = compareOp.between
        }
    }
}
