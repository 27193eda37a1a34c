/*
 * Models one console event. It holds its identity and timestamps, the rule, machine, relator and
 * keywords it belongs to, text fields, severity, priority and status, and external ticket
 * references. Two child lists, InstanceList and UserMemoList, start empty so an event can be
 * filled in step by step. Nullable times and severity can be left unset, while the non-nullable
 * DateTime fields fall back to DateTime.MinValue.
 */
using System;
using System.Collections.Generic;

namespace AAMWebApiData
{
	public class AAMWebApiEvent
	{
		public Guid uuid { get; set; }
		public DateTime create_time_utc { get; set; }
		public DateTime modify_time_utc { get; set; }
		public string relator { get; set; }
		public string rule_category { get; set; }
		public string rule { get; set; }
		public string machine { get; set; }
		public string[] keywords { get; set; }
		public string application { get; set; }
		public DateTime latest_alert_time_utc { get; set; }
		public DateTime latest_record_time_utc { get; set; }
		/// <summary>
		/// Nullable, unlike latest_alert_time_utc, so it can stay null while that field always
		/// holds some value.
		/// </summary>
		public DateTime? latest_alert_fire_time_utc { get; set; }
		public DateTime? latest_issue_time_utc { get; set; }
		public string summary { get; set; }
		public string message { get; set; }
		public string console_comment { get; set; }
		public int? severity { get; set; }
		/// <summary>
		/// priority and custom_priority_text are separate members, and nothing here ties one to the
		/// other.
		/// </summary>
		public AAMCommon.AAM_Console_Event_Priority priority { get; set; }
		public string custom_priority_text { get; set; }
		public AAMCommon.AAM_Console_Event_Status status { get; set; }
		public bool reset_occur_when_answer { get; set; }
		public DateTime? answer_time_utc { get; set; }
		public DateTime? maintenance_until_time_utc { get; set; }
		public string url { get; set; }
		public string vendor { get; set; }
		public string default_email { get; set; }
		public string default_sms { get; set; }
		public string remedy_entry_id { get; set; }
		public string servicenow_entry_id { get; set; }
		public string servicenow_incident_number { get; set; }
		public string root_cause { get; set; }
		public List<AAMWebApiEventInstance> InstanceList { get; set; } = new List<AAMWebApiEventInstance>();
		public List<AAMWebApiEventUserMemo> UserMemoList { get; set; } = new List<AAMWebApiEventUserMemo>();
	}
}
