/*
 * Defines the payloads for raising events. AAMWebApiFireEvent carries the event's descriptive
 * fields and firing options, together with lists of alert requests, timed escalation requests and
 * memo records. AAMWebApiTestAlert names a single alert to test. In AAMWebApiFireEvent the lists,
 * the dictionary, user, workstation and reset_occur are set on construction, so a newly built
 * object never has them null. Every other string and nullable member of that class starts null.
 */
using DrareVel;
using System;
using System.Collections.Generic;
using DrasaRex;
using AAMCommon;

namespace AAMWebApiData
{
    public class AAMWebApiAlertRequest
    {
        public string name { get; set; }
        public string param_1 { get; set; }
        public string param_2 { get; set; }
        public Use_Time_Range use_time_range { get; set; }
    }

    /// <summary>
    /// after_minutes is a plain int and is 0 when unset, while repeat_minutes is nullable, so null
    /// can be told apart from 0.
    /// </summary>
    public class AAMWebApiEscalationRequest
    {
        public int after_minutes { get; set; }
        public System.Nullable<int> repeat_minutes { get; set; }
        public string name { get; set; }
        public string param_1 { get; set; }
        public string param_2 { get; set; }
        public Use_Time_Range use_time_range { get; set; }
    }

    public class AAMWebApiEAPMemo
    {
        public string Machine { get; set; }
        public bool SLA { get; set; }
        public string RuleCategory { get; set; }
        public string Rule { get; set; }
        /// <summary>
        /// Keywords is an array here, unlike the List keywords field of AAMWebApiFireEvent.
        /// </summary>
        public string[] Keywords { get; set; }
        public string Application { get; set; }
        public string Summary { get; set; }
        public string Message { get; set; }
        public System.Nullable<int> Severity { get; set; }
        public string ConsoleComment { get; set; }
        public string Vendor { get; set; }
    }


    public class AAMWebApiFireEvent
    {
        /// <summary>
        /// keywords, alerts, escalations, eapmemos and environment_variables are public fields
        /// rather than properties, so any serializer that handles only properties skips them.
        /// </summary>
        public List<string> keywords = new List<string>();
        public List<AAMWebApiAlertRequest> alerts = new List<AAMWebApiAlertRequest>();
        public List<AAMWebApiEscalationRequest> escalations = new List<AAMWebApiEscalationRequest>();

        public List<AAMWebApiEAPMemo> eapmemos = new List<AAMWebApiEAPMemo>();

        /// <summary>
        /// event_time is not nullable, so when it is unset its value is DateTime.MinValue, and its
        /// DateTimeKind is whatever the caller supplies.
        /// </summary>
        public DateTime event_time { get; set; }
        public string machine { get; set; }
        public string relator { get; set; }
        public string rule { get; set; }
        public string rule_type { get; set; }
        public string rule_category { get; set; }
        public string subcategory { get; set; }
        public string application { get; set; }
        public string summary { get; set; }
        public string message { get; set; }
        public string console_comment { get; set; }
        public System.Nullable<int> severity { get; set; }
        public AAM_Console_Event_Priority priority { get; set; }
        public string custom_priority_text { get; set; }
        public bool fire_individual { get; set; }
        /// <summary>
        /// These nullable ints use null for "not given", which is distinct from 0.
        /// </summary>
        public System.Nullable<int> alert_after_occur_times { get; set; }
        public System.Nullable<int> ignore_same_event_lookback { get; set; }
        public System.Nullable<int> always_notify_console_after { get; set; }
        public bool always_notify_console { get; set; }
        public bool raise_no_event { get; set; }
        public System.Nullable<int> fire_once_every_minutes { get; set; }
       
        public string user { get; set; } = Environment.UserName;
        public string workstation { get; set; } = Environment.MachineName;
        /// <summary>
        /// reset_occur defaults to AFTER_POST, unlike priority, which starts at the enum's zero
        /// value.
        /// </summary>
        public AAM_Console_Event_ResetOccur reset_occur {get;set;} = AAM_Console_Event_ResetOccur.AFTER_POST;
        /// <summary>
        /// environment_variables starts empty. Calling Add with a key that is already present
        /// throws, while assigning through the indexer overwrites the existing value.
        /// </summary>
        public Dictionary<string,string> environment_variables = new Dictionary<string,string>();

        public string correlation { get; set; }
        public string root_cause { get; set; }
        public string default_email { get; set; }
        public string default_sms { get; set; }
        public string url { get; set; }
        public string vendor { get; set; }
    }


    public class AAMWebApiTestAlert
    {
        public DateTime event_time { get; set; }
        public string alert_name { get; set; }
        public string machine { get; set; }
        public string service { get; set; }
        /// <summary>
        /// user and workstation default to the user and machine names of the process that
        /// constructs the object, and any later assignment replaces them.
        /// </summary>
        public string user { get; set; } = Environment.UserName;
        public string workstation { get; set; } = Environment.MachineName;
        public Dictionary<string, string> environment_variables = new Dictionary<string, string>();
    }
}
