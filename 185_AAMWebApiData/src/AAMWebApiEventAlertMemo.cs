/*
 * Memo for one alert firing: the fire time may be null, alert_fire_status records the outcome, and
 * two flags mark escalation and resolution.
 */
using System;

namespace AAMWebApiData
{
	public class AAMWebApiEventAlertMemo
	{
		public Guid uuid { get; set; }
		public DateTime submit_time_utc { get; set; }
		public DateTime? alert_fire_time_utc { get; set; }
		public string alert_name { get; set; }
		public AAMCommon.AAM_Console_Alert_Status alert_fire_status { get; set; }
		public string memo { get; set; }
		public bool is_escalation { get; set; }
		public bool is_resolved { get; set; }
	}
}
