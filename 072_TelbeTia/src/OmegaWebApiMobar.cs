/*
 * Heartbeat schedule settings, plus a large set of system-wide settings that inherit them, as data
 * contracts. Assign copies the heartbeat fields from another instance. GetStartTime and
 * GetRepeatUntil parse the stored 24-hour HH:mm:ss strings into DateTime values. When parsing
 * fails, GetStartTime falls back to null and GetRepeatUntil falls back to 23:59:59. The settings
 * class adds only properties, so its heartbeat behaviour is exactly the base class's.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using System.Globalization;

namespace TelbeTia
{
	[Serializable]
	[DataContract]
	public class OmegaWebApiMobarHeartbeat
	{
		[DataMember]
		public string HeartbeatEvent_1 { get; set; }

		/// <summary>
		/// These initial values apply only to objects created with new; data-contract
		/// deserialization does not run initializers, so members missing from the data come back
		/// null.
		/// </summary>
		[DataMember]
		public int? HeartbeatRepeatEvery_1 { get; set; } = 480;

		[DataMember]
		public string HeartbeatEvent_2 { get; set; }

		[DataMember]
		public int? HeartbeatRepeatEvery_2 { get; set; } = 60;

		[DataMember]
		public string HeartbeatExecuteTime { get; set; } = "00:00:00";

		[DataMember]
		public string HeartbeatRepeatUntil { get; set; } = "23:59:59";

		[DataMember]
		public string HeartbeatCalendar { get; set; }

		/// <summary>
		/// Copies only the seven heartbeat properties, so passing an OmegaWebApiMobar leaves every
		/// settings property of this object untouched; a null hb throws.
		/// </summary>
		public void Assign(OmegaWebApiMobarHeartbeat hb)
		{
			HeartbeatEvent_1 = hb.HeartbeatEvent_1;
			HeartbeatRepeatEvery_1 = hb.HeartbeatRepeatEvery_1;
			HeartbeatEvent_2 = hb.HeartbeatEvent_2;
			HeartbeatRepeatEvery_2 = hb.HeartbeatRepeatEvery_2;
			HeartbeatExecuteTime = hb.HeartbeatExecuteTime;
			HeartbeatRepeatUntil = hb.HeartbeatRepeatUntil;
			HeartbeatCalendar = hb.HeartbeatCalendar;
		}

		public DateTime? GetStartTime()
		{
			try
			{
				// With a time-only format, the date part is today's date, so "08:30:00" becomes
				// today at 08:30. A null, empty or malformed string such as "8:30" throws, and the
				// catch turns that into null.
				return DateTime.ParseExact(HeartbeatExecuteTime, "HH:mm:ss", CultureInfo.InvariantCulture);
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Unlike GetStartTime, this never returns null, because any parse failure is replaced by
		/// the end of the day.
		/// </summary>
		public DateTime GetRepeatUntil()
		{
			try
			{
				return DateTime.ParseExact(HeartbeatRepeatUntil, "HH:mm:ss", CultureInfo.InvariantCulture);
			}
			catch
			{
				// Parses a fixed literal, so this fallback cannot itself fail; it yields today at
				// 23:59:59.
				return DateTime.ParseExact("23:59:59", "HH:mm:ss", CultureInfo.InvariantCulture);
			}
		}
	}

	[Serializable]
	[DataContract]
	public class OmegaWebApiMobar : OmegaWebApiMobarHeartbeat
	{
        [DataMember]
        public string default_location { get; set; }
        [DataMember]
        public double default_latitude { get; set; }
        [DataMember]
        public double default_longitude { get; set; }
        [DataMember]
        public string default_contact { get; set; }
        [DataMember]
        public string default_relay_agents { get; set; }

        [DataMember]
        public string system_event_notification { get; set; }
        [DataMember]
        public string system_event_escalation { get; set; }
        /// <summary>
        /// Nullable, unlike most of the ints below, which read 0 when absent from serialized data.
        /// </summary>
        [DataMember]
        public int? system_event_escalation_wait { get; set; }
        [DataMember]
        public string allowed_system_events { get; set; }

        [DataMember]
        public int system_event_keep_days { get; set; }
        [DataMember]
        public int user_event_keep_days { get; set; }
        [DataMember]
        public int PoolSize { get; set; }
        [DataMember]
        public int AllowedDeadGeneratorLapse { get; set; }

        [DataMember]
        public int ClusterLockStaleMinutes { get; set; }

        [DataMember]
        public int SystemEventLapse { get; set; }
        [DataMember]
        public int SystemEventDelay { get; set; }

        [DataMember]
        public int BcpTimeout { get; set; }

        [DataMember]
        public int ExecJobKeepDays { get; set; }

        [DataMember]
        public int CancelTaskLookback { get; set; }

        [DataMember]
        public string TestPass { get; set; }

        [DataMember]
        public string SnapshotTime { get; set; }

        [DataMember]
        public string SnapshotCalendar { get; set; }

        [DataMember]
        public string RecycleTime { get; set; }

        [DataMember]
        public string RecycleCalendar { get; set; }

        [DataMember]
        public string UpdateWindowsTime { get; set; }

        [DataMember]
        public string UpdateWindowsCalendar { get; set; }

        [DataMember]
        public string MaintScript { get; set; }

        [DataMember]
        public string MaintArgs { get; set; }

        [DataMember]
        public int MaintTimeout { get; set; }

        [DataMember]
        public bool MaintNoLog { get; set; }

        [DataMember]
        public string MaintTime { get; set; }

        [DataMember]
        public string MaintCalendar { get; set; }

        [DataMember]
        public bool MaintRepeatHour { get; set; }

        [DataMember]
        public int AutoLogoff { get; set; }

        [DataMember]
        public string MerakiAPIKey { get; set; }

        [DataMember]
        public int EventFormat { get; set; }

        [DataMember]
        public bool useSecurityAdvanced { get; set; }

        /// <summary>
        /// Neither the list nor the array below is initialised, so either may be null after
        /// construction or deserialization.
        /// </summary>
        [DataMember]
        public List<string> usedWindowsGroups { get; set; }

        [DataMember]
        public bool useDemoAccount { get; set; }

        [DataMember]
        public string monitorLevels { get; set; }

        [DataMember]
        public string[] SnmpTrapAuths { get; set; }

        /// <summary>
        /// Nullable, so null stays distinct from an explicit 0.
        /// </summary>
        [DataMember]
        public int? maxSqlLogMB { get; set; }

        [DataMember]
        public string LogBackupDevice { get; set; }

        [DataMember]
        public string CustomSqlLogScript { get; set; }

        [DataMember]
        public int iTraceLogRolloverSize { get; set; }

        [DataMember]
        public string SystemIntegrityCheckEmail { get; set; }
		[DataMember]
		public bool SystemIntegrityCheckReportPelvatra { get; set; }
		[DataMember]
		public int SystemIntegrityCheckRepeatHour { get; set; }

		[DataMember]
		public bool EnablePelvatraFreeMonitoring { get; set; }
		[DataMember]
		public bool SendCriticalEventsToPelvatra { get; set; }

		[DataMember]
		public int iWorkflow_Audit_KeepDays { get; set; }

        [DataMember]
        public string TSAUrl { get; set; }
	}
}
