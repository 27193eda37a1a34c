/*
 * One occurrence under an AAMWebApiEvent. It carries engine and scheduler names, alert and record
 * times, text, severity and priority fields, escalation scheduling, the requesting server and
 * account, and a handled flag. AlertMemoList starts empty and collects memos for the instance's
 * alert firings.
 */
using System;
using System.Collections.Generic;

namespace AAMWebApiData
{
	public class AAMWebApiEventInstance
	{
		public Guid uuid { get; set; }
		public string engine { get; set; }
		public string scheduler { get; set; }
		public DateTime alert_time_utc { get; set; }
		public DateTime record_time_utc { get; set; }
		public string summary { get; set; }
		public string message { get; set; }
		public string console_comment { get; set; }
		public int? severity { get; set; }
		public AAMCommon.AAM_Console_Event_Priority priority { get; set; }
		public string custom_priority_text { get; set; }
		public string correlation { get; set; }
		public string report { get; set; }
		public string root_cause { get; set; }
		public string default_email { get; set; }
		public string default_sms { get; set; }
		public DateTime? alert_fire_time_utc { get; set; }
		public string escalation_alert { get; set; }
		/// <summary>
		/// Nullable, so no escalation time has to be held; it sits beside escalation_alert.
		/// </summary>
		public DateTime? escalation_next_fire_time_utc { get; set; }
		public string request_server { get; set; }
		public string request_account { get; set; }
		public bool is_handled { get; set; }
		public List<AAMWebApiEventAlertMemo> AlertMemoList { get; set; } = new List<AAMWebApiEventAlertMemo>();
	}
}
