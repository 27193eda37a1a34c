/*
 * Defines the serializable work order for a monitoring run and the per-machine result that
 * collects everything rules produce on one machine. An OmegaResWO holds job and request metadata
 * plus a string-keyed dictionary of OmegaOneMachineResWO entries. Each entry gathers rule
 * outcomes, SLA status, trace lines, broken-rule events, data points, backups and certificates.
 * Both classes offer Clear to empty their collections in place for reuse. SetSLAStatus keeps at
 * most one SLA record per port, and OmegaBrokenRuleInfo.GetKeywords turns a rule's compare text
 * into the list of keywords used to fire events.
 */
using NorviRa;
using DrareVel;
using ATMWebApiData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;


namespace TellaVo
{
    /// <summary>
    /// Result for one machine in a work order. Most list and dictionary members start empty so
    /// callers can add without null checks.
    /// </summary>
    [Serializable]
    [DataContract]
    public class OmegaOneMachineResWO
    {
        [DataMember]
        public OmegaCMDBXEntity node { get; set; }
        [DataMember]
        public DateTime execution_start_time_utc { get; set; }
        [DataMember]
        public Nullable<DateTime> execution_end_time_utc { get; set; }
        [DataMember]
        public bool rule_is_broken { get; set; }
        [DataMember]
        public string header { get; set; }
        [DataMember]
        public List<string> others { get; set; }
        [DataMember]
        public HardwareSofwareInfo HSWInfo { get; set; }

        [DataMember] public string sysname { get; set; }
        [DataMember] public string sysObjectId { get; set; }
        [DataMember] public Nullable<bool> fina { get; set; }
        [DataMember] public List<PendingHotFixInfo> pending_hotfixes { get; set; }

        /// <summary>
        /// email_reqs, pending_hotfixes, device_backups and newPorts have no initializer and stay
        /// null until assigned, which is why Clear reaches them through the null-conditional
        /// operator.
        /// </summary>
        [DataMember]
        public List<OmegaResultEmailInfo> email_reqs { get; set; }

        /// <summary>
        /// Successful and failed rule lists are kept apart. RuleExecutionComparer can deduplicate
        /// either one by prefix and rule.
        /// </summary>
        [DataMember]
        public List<SuccessRuleExecution> success_rules { get; set; } = new List<SuccessRuleExecution>();

        [DataMember]
        public List<FailedRuleExecution> failed_rules { get; set; } = new List<FailedRuleExecution>();

        [DataMember]
        public List<OmegaSLAStatus> sla_status { get; set; } = new List<OmegaSLAStatus>();

        [DataMember] public List<OmegaTrcLine> trace_lines { get; set; } = new List<OmegaTrcLine>();
        [DataMember] public List<OmegaBrokenRuleInfo> broken_rules { get; set; } = new List<OmegaBrokenRuleInfo>();
        [DataMember] public List<OmegaAOFData> apu_data_points { get; set; } = new List<OmegaAOFData>(); //this is to save AOF data only for the sake that there are no other proper way to keep AOF data
        [DataMember] public List<OmegaExcessiveAuditFailure> excessive_audit_failures { get; set; } = new List<OmegaExcessiveAuditFailure>();
        [DataMember] public List<OmegaAdhocData> adhoc_data { get; set; } = new List<OmegaAdhocData>(); //for all purpose adhoc data to be saved to omega-RT-Mon database
        /// <summary>
        /// Backups are keyed by an int chosen by whoever fills the dictionary; nothing here ties
        /// the key to DeviceBackup.rank.
        /// </summary>
        [DataMember] public Dictionary<int, DeviceBackup> device_backups { get; set; } 
        [DataMember] public List<DevicePort> newPorts { get; set; }  //after rules that discover new ports probably by polling cdb_device.ports.

        [DataMember] public Dictionary<string, List<PerfLastValue>> delta_data_points { get; set; } = new Dictionary<string, List<PerfLastValue>>(); //poll time vs last value data temporary stored in Omega WorkStation

        /// <summary>
        /// Both maps hold JSON as raw strings, keyed respectively by assembly and by rule. No
        /// parsing happens in this class.
        /// </summary>
        [DataMember] public Dictionary<string, string> assembly_2_extra_json { get; set; } = new Dictionary<string, string>();
        [DataMember] public Dictionary<string, string> rule_2_task_state_json { get; set; } = new Dictionary<string, string>();
        [DataMember] public bool rerun_after_abort { get; set; }
        [DataMember]
        public List<PsCertificate> certificates { get; set; } = new List<PsCertificate>();

        /// <summary>
        /// Empties every collection in place so the object can be reused. Scalar members such as
        /// node, header, the execution times, rule_is_broken, fina and HSWInfo keep their values.
        /// </summary>
        public void Clear()
        {
            trace_lines.Clear();
            broken_rules.Clear();
            apu_data_points.Clear();
            adhoc_data.Clear();
            delta_data_points.Clear();
            assembly_2_extra_json.Clear();   
            pending_hotfixes?.Clear();
            rule_2_task_state_json.Clear();
            excessive_audit_failures.Clear();
            sla_status?.Clear();
            failed_rules.Clear();
            success_rules.Clear();
            email_reqs?.Clear();
            device_backups?.Clear();
            newPorts?.Clear();
            certificates.Clear();
        }
        /// <summary>
        /// Inserts or updates the SLA record for one port. For example, calling with status true
        /// and then status false, both without a port, leaves one null-port record with status
        /// false. Calls for ports "A" and "B" leave two records. Optional arguments that are left
        /// out overwrite an existing record with their defaults (null or false), so callers must
        /// pass every value they want kept.
        /// </summary>
        public void SetSLAStatus(bool status, string relator, string description, 
            string product, string port = null, int? port_status = null, double? in_mbytes = null, double? out_mbytes = null,
            bool save_mbps = false, string DataStore = null, int? port_stpstate = null, bool? port_disabled = null, 
            int? wifi_clients = null, int? wifi_guests = null)
        {
            // Recreates the list if it was set to null, so the lookup below never runs on null.
            if (this.sla_status == null)
                this.sla_status = new List<OmegaSLAStatus>();

            // Matching is by exact port string, and a null port matches the record whose port is
            // null. Because this method only adds when no match exists, it never creates a second
            // record for the same port.
            var e = this.sla_status.Where(m => m.port == port).FirstOrDefault();
            if (e == null)
                this.sla_status.Add(new OmegaSLAStatus() { status = status, port = port, relator = relator, description = description, port_status = port_status, port_stpstate = port_stpstate, port_disabled = port_disabled,
                    in_mbytes = in_mbytes, out_mbytes = out_mbytes, save_mpbs = save_mbps, product = product, DataStore = DataStore, wifi_clients = wifi_clients, wifi_guests = wifi_guests });
            else
            {
                // Every field except port is overwritten, including nullable ones that may return
                // to null.
                e.status = status;
                e.port_stpstate = port_stpstate;
                e.port_disabled = port_disabled;
                e.relator = relator;
                e.description = description;
                e.port_status = port_status;
                e.in_mbytes = in_mbytes;
                e.out_mbytes = out_mbytes;
                e.save_mpbs = save_mbps;
                e.product = product;
                e.DataStore = DataStore;
                e.wifi_clients = wifi_clients;
                e.wifi_guests = wifi_guests;
            }
            
        }
    }

    /// <summary>
    /// A work order for one job: who asked and when, the engine and user that ran it, overall
    /// status and timing, and the string-keyed results for each machine.
    /// </summary>
    [Serializable]
    [DataContract]
    public class OmegaResWO
    {
        [DataMember]
        public System.Guid uuid { get; set; }
        [DataMember]
        public int? job_number { get; set; }
        [DataMember]
        public string request_server { get; set; }
        [DataMember]
        public string request_user { get; set; }
        [DataMember]
        public DateTime request_time_utc { get; set; }
        [DataMember]
        public string return_to { get; set; }
        [DataMember]
        public OmegaResWOType wo_type { get; set; }
        [DataMember]
        public string execution_engine { get; set; }
        [DataMember]
        public string relator { get; set; }
        [DataMember]
        public string mgroup { get; set; }
        [DataMember]
        public bool test_mode { get; set; }
        [DataMember]
        public bool recheck { get; set; }
        [DataMember]
        public string header { get; set; }
        [DataMember]
        public string execution_user { get; set; }

        [DataMember]
        public DateTime execution_start_time_utc { get; set; }
        [DataMember]
        public Nullable<DateTime> execution_end_time_utc { get; set; }
        [DataMember]
        public Omega_Test_Status status { get; set; }

        [DataMember]
        public bool failed_to_start { get; set; }

        [DataMember]
        public string message_node { get; set; }

        [DataMember]
        public string message { get; set; }
        [DataMember]
        public Nullable<bool> waterfall { get; set; }
        [DataMember]
        public int seq { get; set; }

        /// <summary>
        /// Stamped in UTC when the object is constructed, independent of request_time_utc and
        /// execution_start_time_utc.
        /// </summary>
        [DataMember]
        public DateTime create_time_utc { get; set; } = DateTime.UtcNow;

        [DataMember]
        public Dictionary<string, OmegaOneMachineResWO> results { get; set; } = new Dictionary<string, OmegaOneMachineResWO>();
        

        /// <summary>
        /// Resets only message and results. Identity, timing, status and flags such as
        /// failed_to_start stay as they were.
        /// </summary>
        public void Clear()
        {
            message = string.Empty;
            results.Clear();
        }
    }

    [Serializable]
    [DataContract]
    public class OmegaTrcLine
    {

        /// <summary>
        /// Defaults to the UTC time the trace line object is created, so a caller that does not set
        /// it gets the time of construction.
        /// </summary>
        [DataMember]
        public DateTime log_time_utc { get; set; } = DateTime.UtcNow;
        [DataMember]
        public OmegaErrLevel error_level { get; set; }
        [DataMember]
        public string machine { get; set; }
        [DataMember]
        public string message { get; set; }

    }
    /// <summary>
    /// One broken-rule event raised on a machine: the rule, severity, summary, comments, SLA and
    /// correlation details, attached files and environment variables. dictFileContent has no
    /// initializer and can be null.
    /// </summary>
    [Serializable]
    [DataContract]
    public class OmegaBrokenRuleInfo
    {

        [DataMember]
        public DateTime event_time_utc { get; set; }
        [DataMember]
        public OmegaRuleBase rule { get; set; }
        [DataMember]
        public bool trace_only { get; set; }
        [DataMember]
        public int? sla_root_cause { get; set; }
        [DataMember]
        public string summary { get; set; }
        [DataMember]
        public string comment { get; set; }
        [DataMember]
        public string custom_console_comment { get; set; }
        [DataMember]
        public string service { get; set; }
        [DataMember]
        public string port { get; set; }
        [DataMember]
        public string compare { get; set; }
        [DataMember]
        public bool is_sla { get; set; }
        [DataMember]
        public string correlation { get; set; }

        [DataMember]
        public string data_store { get; set; }

        [DataMember]
        public string root_cause { get; set; }
        [DataMember]
        public Nullable<int> severity { get; set; }
        [DataMember]
        public string product { get; set; }
        /// <summary>
        /// Defaults to true, which treats the whole compare text as one keyword in GetKeywords.
        /// </summary>
        [DataMember]
        public bool fire_individual { get; set; } = true;

        [DataMember]
        public bool bNoTrace { get; set; }//if this is true, VB_AssertL won't output the event
        [DataMember]
        public Dictionary<string, byte[]> dictFileContent { get; set; } //key: file name   value: file content
        [DataMember]
        public Dictionary<string, string> environment_variables { get; set; } = new Dictionary<string, string>();

        /// <summary>
        /// Always returns at least one element. A null or empty compare gives a list holding one
        /// null, so callers still fire once with no keyword. When fire_individual is true, the
        /// whole compare string is the single keyword. Otherwise compare is split on '\n' and each
        /// part is trimmed, which also strips the '\r' of CRLF text: "a\r\n b" gives ["a", "b"],
        /// while "a\n\nb" gives ["a", "", "b"] because blank lines are kept as empty keywords.
        /// </summary>
        public List<string> GetKeywords()
        {
            if (String.IsNullOrEmpty(this.compare))
                return new List<string>() { null };

            if(this.fire_individual)
                return new List<string>() { this.compare };
            else
                return Array.ConvertAll(this.compare.Split('\n'), p=>p.Trim()).ToList();
        }

    }

    /// <summary>
    /// Summary of repeated audit failure events with one event id and source: first and last event
    /// times, a total count, category, compare text and event detail.
    /// </summary>
    [Serializable]
    [DataContract]
    public class OmegaExcessiveAuditFailure
    {

        [DataMember]
        public DateTime firstEventUtc { get; set; }
        [DataMember]
        public DateTime lastEventUtc { get; set; }
        [DataMember]
        public int total { get; set; }
        [DataMember]
        public int eventId { get; set; }
        [DataMember]
        public string source { get; set; }
        [DataMember]
        public string category { get; set; }
        [DataMember]
        public string compare { get; set; }
        [DataMember]
        public string eventDetail { get; set; }
    }
}
