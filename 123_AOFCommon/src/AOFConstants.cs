/*
 * Declares the enumerations and one static class of compile-time constants shared through the
 * AOFCommon namespace. Most enum members carry explicit integer values, so their numbers do not
 * shift if members are reordered. The Constants class groups Windows named-object names, registry
 * paths, process file names, folder names, configuration keywords with their default values, and
 * performance counter names. Because these are const fields, each referencing assembly copies
 * their values in when it is compiled, so changing a value requires rebuilding those assemblies as
 * well.
 */
using System;
using System.Collections.Generic;

namespace AOFCommon
{
	//Data Store Collection Interval
	public enum DS_INTERVAL
	{
		/// <summary>
		/// Numbering starts at 1, so a default-initialised DS_INTERVAL of 0 matches no named
		/// member.
		/// </summary>
		INTERVAL_MINUTE = 1,
		INTERVAL_HOUR = 2,
		INTERVAL_DAY = 3
	};

	//Data Store raw saving mode
	public enum DS_SAVERAW
	{
		/// <summary>
		/// SAVE_RAW_NONE is 0, so an unassigned DS_SAVERAW field means no raw saving.
		/// </summary>
		SAVE_RAW_NONE = 0,
		SAVE_RAW_DATABASE = 1,
		SAVE_RAW_FILESYSTEM = 2
	};

	//AOF Service type
	public enum AOFServiceType
	{
		/// <summary>
		/// The Description text can be read through reflection for display, while the stored value
		/// stays 0 or 1.
		/// </summary>
		[System.ComponentModel.Description("Full Featured Generator or Pooled Primary Generator")]
		NORMAL = 0,
		[System.ComponentModel.Description("Standalone Generator")]
		STANDALONE = 1
	};

	//Forecaster Bookmark Type
	public enum BookmarkType
	{
		/// <summary>
		/// Numbering starts at 1, so zero is not a named bookmark type.
		/// </summary>
		PERF = 1,
		SLA = 2,
		DASHBOARD = 3,
		LOGVIEW = 4
	}

	//series name display
	public enum SERIES_NAME
	{
		/// <summary>
		/// AUTO is 0, so an unassigned SERIES_NAME value equals AUTO.
		/// </summary>
		AUTO = 0,
		INSTANCE_NAME = 1,
		MACHINE = 2,
		TAG1 = 3,
		TAG2 = 4,
		TAG3 = 5,
		FULL = 6,
		SERVER_INSTANCE = 7,
		SERVER_OBJECT_NAME = 8,
		SERVER_COUNTER_NAME = 9,
		OBJECT_NAME = 10,
		COUNTER_NAME = 11,
		OBJECT_COUNTER = 12,
		OBJECT_INSTANCE = 13,
		COUNTER_INSTANCE = 14
	}

	public enum PerfTableType
	{
		RAW = 0,
		AGGR = 1,
		SLA_INTERVAL = 2
	}

	//AOF constants
	public static class Constants
	{
		public const string AOFShare = "PelvatraForecaster";
		/// <summary>
		/// The "Global\\" prefix places a Windows named kernel object in the global namespace,
		/// which makes it visible from every session.
		/// </summary>
		public const string AOFWebApiMutex = "Global\\PelvatraForecaster";
		public const string AOFPurgeMutx = "Global\\AOFPurgeMutex";
		public const string AOFSvcEventName = "Global\\AOFSvcSharp";
		public const string AOFWebApiEventName = "Global\\AOFWebApiSharp";
		public const string AOFPurgeEventName = "Global\\AOFPurgeSharp";
		public const string AOFSqlEventName = "Global\\AOF_Sql_Failure";
		public const string AOFRegHiveKey = "PELVATRA_OMEGA_FORECASTER";
		public const string AOFRegHive = "Software\\Pelvatra\\PELVATRA_OMEGA_FORECASTER";
		public const int DefaultWebApiPort = 6002;

		//windows service
		public const string AOFServiceString = "AOF";
		public const string AOFServiceDescription = "Receive client request and save Pelvatra Forecaster data";
		public const string AOFSvcProcess = "AOFSvc.exe";
		public const string AOFWebApiProcess = "AOFMain.exe";
		public const string AOFPurgeProcess = "AOFPurge.exe";
		public const string AOFTDGProcess = "AOFTestData.exe";

		//webapi work order
		public const string AOFWOPrefix = "AOFWebApi_";

		//Data Store Saver event
		public const string AOFLongQueueEventName = "Global\\AOFLongQueue";

		public const string RawFolder = "RAW";
		public const string CacheFolder = "CACHE";
		public const string AggrFolder = "AGGR";
		public const string ClusterGeneratorInfoXml = "AOF_GENERATORS.xml";
		//Legacy Perf Data table
		public const string PerfDataTablePrefix = "PELVATRA_FORECASTER_PRD_DAUGHTER";
		public const int DefaultSLASaveInterval = 30;
		public const int DefaultBcpRowCountThreshold = 5000;
		public const int DefaultBcpRowAgeThreshold = 30;
		public const int DefaultBcpRawRowAgeThreshold = 30;
		public const int DefaultBatchRowCountThreshold = 100;
		public const int DefaultAggrObsoleteHours = 6;
		public const int DefaultPurgeInterval = 30;
		public const int DefaultPurgeTopCount = 3000;

		//AOF configuration keywords
		public const string lockWOXfer = "CLUSTER_LOCK_XFER_WO";
		/// <summary>
		/// Most keyword strings sit beside a Default constant of related name. lockWOXfer,
		/// lastRTTestInfo and lastRTCheckSumInfo have none in this class.
		/// </summary>
		public const string defaultRetainDays = "DEFAULT_RETAIN_DAYS";
		public const int DefaultDefaultRetainDays = 0;
		public const string defaultDataStore = "DEFAULT_DATASTORE";
		public const string DefaultDefaultDataStore = "DS_DEMO";
		public const string KeepRawInfo = "KEEP_RAW_DAYS";
		public const int DefaultKeepRawDays = 30;
		public const string sqlBatchUpdateSize = "SQL_UPDATE_BATCH_SIZE";
		public const int DefaultUpdateBatchSize = 100;
		public const string sqlBcpTimeout = "SQL_BCP_TIMEOUT";
		public const int DefaultBcpTimeout = 120; //in seconds
		/// <summary>
		/// The 300-second ceiling is 2.5 times the 120-second default.
		/// </summary>
		public const int MaxBcpTimeout = 300; //in seconds
		public const string AllowQuietIntervalInfo = "ALLOWED_QUIET_INTERVAL_MINUTES";
		public const int DefaultAllowQuietInterval = 5;
		/// <summary>
		/// The defaults for these three BCP keys are DefaultBcpRowCountThreshold,
		/// DefaultBcpRowAgeThreshold and DefaultBcpRawRowAgeThreshold, declared earlier in this
		/// class.
		/// </summary>
		public const string bcpRowCountThresholdInfo = "BCP_BATCH_SIZE";
		public const string bcpRowAgeThresholdInfo = "BCP_BATCH_AGE";
		public const string bcpRawRowAgeThresholdInfo = "BCP_RAW_BATCH_AGE";
		public const string lastRTTestInfo = "LAST_RUNTIME_TEST";
		public const string lastRTCheckSumInfo = "LAST_RUNTIME_DATA";
		public const string ShortLapseSeconds = "SHORT_LAPSE_SECONDS";
		public const int DefaultShortLapse = 30;
		public const string FlushIntervalMinutes = "FLUSH_INTERVAL_MINUTES";
		public const int DefaultFlushInterval = 5;
		public const string queueWarnLimit = "QUEUE_WARN_LIMIT";
		public const int DefaultLongQueueLimit = 1000;

		//Perfmon counters
		public const string ProductPerfObject = "PelvatraForecaster";
		/// <summary>
		/// The counter names are display strings under ProductPerfObject, and the "/minute" suffix
		/// is part of each name.
		/// </summary>
		public const string counterQueueLen = "WO Queue Length";
		public const string counterReadWO = "Read Work Orders/minute";
		public const string counterReadDP = "Read Data Points/minute";
		public const string counterSavedRawDP = "Saved Raw Data Points/minute";
		public const string counterSavedAggrDP = "Saved Aggregate Data Points/minute";
		public const string counterSavedDP = "Saved Data Points/minute";
		public const string counterOutOfOrderQueueLen = "Out Of Order Data Queue Length";
		public const string counterDiscardedOutOfOrder = "Discarded Out Of Order Data/minute";
		public const string counterError = "Errors/minute";

		//Machine placeholder for client name
		public const string machinePlaceHolder = "{machine}";

		//install
		public const string AOFFolder = "PelvatraForecaster";
		public const string UninstallProductId = "{5511B72C-0738-49A7-BD5B-A667A955EFFF}";
		public const string AOFSvcLogFile = "AOFSvc_Log.txt";
	}
}
