/*
 * Holds XML-mapped connection settings for ServiceNow and Service Manager, a static table of
 * setting keys, defaults, limits, event titles and file names, and log4net extensions.
 * MyRollingFileAppenderBase hooks RollingFileAppender.OpenFile. When a log file is opened fresh or
 * starts empty, it first zips earlier rolled copies into a numbered archive, then writes a product
 * and platform banner, and only then lets log4net open the file for appending. HeaderOnceAppender
 * instead hands the banner to the layout header, and only while the file is empty.
 * IndentationPatternLayout adds an %indentation conversion whose converter writes nothing but
 * marks the point in the chain where the writer's indentation is set.
 */
using log4net;
using log4net.Appender;
using log4net.Core;
using log4net.Layout;
using log4net.Util;
using Microsoft.VisualBasic.Devices;
using nsoftware.IPWorksZip;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security;
using System.Text;
using System.Xml.Serialization;

namespace DrareVel
{
    /// <summary>
    /// Maps the SERVICEMANAGER_CONFIGURATION XML root for XmlSerializer. Each property binds to the
    /// child element named in its attribute, and a missing element leaves the property at its
    /// default of false or null.
    /// </summary>
    [XmlRoot("SERVICEMANAGER_CONFIGURATION")]
    public class ServiceManagerConfig
    {
        [XmlElement("ENABLED")]
        public bool Enabled { get; set; }

        [XmlElement("URL")]
        public string URL { get; set; }

        [XmlElement("LOGON_USER")]
        public string User { get; set; }

        [XmlElement("PASSWORD")]
        public string Password { get; set; }
    }

    /// <summary>
    /// Maps SERVICENOW_CONFIGURATION. Besides logon and token-endpoint data, it carries
    /// staging-table field names, free name/value parameters and trace-log limits.
    /// </summary>
    [XmlRoot("SERVICENOW_CONFIGURATION")]
    public class ServiceNowConfig
    {
        [XmlElement("ENABLED")]
        public bool Enabled { get; set; }

        [XmlElement("URL")]
        public string URL { get; set; }

        [XmlElement("ASSIGNMENT_GROUP_ID")]
        public string AssignmentGroupId { get; set; }

        [XmlElement("CALLER_ID")]
        public string CallerId { get; set; }

        [XmlElement("LOGON_USER")]
        public string User { get; set; }

        [XmlElement("PASSWORD")]
        public string Password { get; set; }

        //To support OAuth v2.0 style API access to SN
        [XmlElement("TOKEN_END_POINT")]
        public string TokenEndpoint { get; set; }
        //End of OAuth 2.0

        //Staging Process ...
        [XmlElement("STAGING_API_PATH")]
        public string  Staging_API_Path { get; set; }

        /// <summary>
        /// The STAGING_* properties hold the text of the matching elements, such as a field name
        /// for each piece of staging data. Nothing here checks them, so an absent element yields
        /// null.
        /// </summary>
        [XmlElement("STAGING_INCIDENT_ID_JSONPATH")]
        public string Staging_IncidentID_JsonPath { get; set; }

        [XmlElement("STAGING_INCIDENT_ID")]
        public string Staging_IncidentID_Field { get; set; }

        [XmlElement("STAGING_MESSAGE")]
        public string Staging_Message_Field { get; set; }

        [XmlElement("STAGING_SUMMARY")]
        public string Staging_Summary_Field { get; set; }

        [XmlElement("STAGING_COMMENT")]
        public string Staging_Comment_Field { get; set; }

        [XmlElement("STAGING_ASSIGN_GROUP")]
        public string Staging_AssignGroup_Field { get; set; }

        [XmlElement("STAGING_CALLER_ID")]
        public string Staging_CallerId_Field { get; set; }

        [XmlElement("STAGING_STATUS")]
        public string Staging_Status_Field { get; set; }

        [XmlElement("STAGING_NOTE")]
        public string Staging_Note_Field { get; set; }

        /// <summary>
        /// This is a public field rather than a property, but it is still serialized. XmlArray
        /// wraps the items in SERVICENOW_PARAMETERS, and the initializer means an absent wrapper
        /// gives an empty list instead of null.
        /// </summary>
        [XmlArray("SERVICENOW_PARAMETERS")]
        public List<ServiceNow_Parameter> Parameters = new List<ServiceNow_Parameter>();

        [XmlElement("LOG_PATH")]
        public string LogPath { get; set; }

        /// <summary>
        /// The initializers run when XmlSerializer constructs the object, so 10 MB and 30 days stay
        /// in force unless the elements are present. A present element overrides them with any int,
        /// including zero or a negative value.
        /// </summary>
        [XmlElement("TRACE_LOG_MAX_MB")]
        public int TraceLogSizeLimit { get; set; } = 10;
        
        [XmlElement("TRACE_LOG_KEEP_DAYS")]
        public int TraceLogKeepDays { get; set; } = 30;

    }


    /// <summary>
    /// XmlType names each list item AAM_SERVICENOW_PARAMETER inside SERVICENOW_PARAMETERS. NAME and
    /// VALUE map to the lower-case properties.
    /// </summary>
    [XmlType(TypeName = "AAM_SERVICENOW_PARAMETER")]
    public class ServiceNow_Parameter
    {
        [XmlElement("NAME")]
        public string name { get; set; }

        [XmlElement("VALUE")]
        public string value { get; set; }
    }

    /// <summary>
    /// Compile-time values shared across the program. Many come in groups: an upper-case string
    /// naming a stored setting, followed by int constants giving its default and, where present,
    /// its allowed minimum and maximum. Most string constants starting with "event" are display
    /// titles of system events.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// License text assigned to a component's RuntimeLicense property. In this file only
        /// ZipRuntimeLicense is read, by ZipRollover.
        /// </summary>
        public const string SSHRuntimeLicense =
            "<SSH_RUNTIME_LICENSE>";

        public const string SnmpRuntimeLicense =
            "<SNMP_RUNTIME_LICENSE>";

        //For Zip Runtime License, effective date, expiration date.
        //no Msgbox/
        //https://kb.nsoftware.com/runtime.asp#License_Messages
        public const string ZipRuntimeLicense =
            "<ZIP_RUNTIME_LICENSE>";

        public const string IPWorksLicense =
            "<IPWORKS_RUNTIME_LICENSE>";

        public const string CloudMailLicense =
            "<CLOUDMAIL_RUNTIME_LICENSE>";

        public const string DemoCertUrl = @"CN=www.vendor.example";

        /// <summary>
        /// Marker strings wrapped in braces, which set them apart from ordinary names.
        /// </summary>
        public const string defaultString = @"{default}";

        public const string noValueString = @"{Not Specified}";

        public const string disableString = @"{Disabled}";

        /// <summary>
        /// A very small double, 1e-10. ZeroValueCutoff further down is much larger, at 1e-4.
        /// </summary>
        public const double smallDValue = 0.0000000001;

        public const string TempSufix = ".tmp";

        public const string ConfigSufix = ".config";

        /// <summary>
        /// The Global\ prefix puts a named Windows kernel object in the global namespace, so it is
        /// visible across all sessions on the machine and not only the creating one.
        /// </summary>
        public const string PelvatraOmegaServiceEventName = @"Global\PelvatraOmegaServiceSharp";

        public const string OmegaSvcExe = @"PelmeRo.exe";

        public const string OmegaReport = @"PelvatraOmegaReport.exe";

        public const string OmegaWrapper = @"DravaZa.exe";

        /// <summary>
        /// Titles of system events about generator state, backups, maintenance, updates and VMs.
        /// Each is plain display text.
        /// </summary>
        public const string eventGeneratorStart = @"Generator starts";

        public const string eventGeneratorShutdown = @"Generator is shutting down";

        public const string eventGeneratorMode = @"Generator Start Mode";

        public const string eventGeneratorChangeMode = @"Generator Mode Change";

        public const string eventGeneratorOffline = @"Generator Is Offline";

        public const string eventGeneratorInactive = @"Generator Is Disabled";

        public const string eventGeneratorConnectionFailure = @"Failed to Connect to Mother Generator";

        public const string eventGeneratorActive = @"Backup Generator State Changes";

        public const string eventGeneratorSnapshot = @"System Backup";

        public const string eventGeneratorMaint = @"System Maintenance";

        public const string eventDBSpacePerLow = @"Available DBSpace (%) Is Low";

        public const string eventDBSpaceMBLow = @"Available DBSpace Is Low";

        public const string eventSqlFailure = @"SQL Backend Offline";

        public const string eventMismatchedVersion = "Generator versions are different";

        public const string eventMismatchedTZ = "Generator time zones are different";

        public const string eventGeneratorRequireUpgrade = "Generator is required to upgrade";

        public const string eventGeneratorUpgraded = "Generator has been upgraded";

        public const string eventGeneratorPrerequisiteFailed = "Generator failed to pass prerequisite test";
        
        public const string eventEasyAutomatorSuccess = "Successfully sent out report";

        public const string eventEasyAutomatorFailure = "Failed to send out report";

        public const string eventWindowsUpdateSuccess = "Sucessful Windows Update";

        public const string eventWindowsUpdateFailure = "Failed Windows Update";

        public const string eventOSSnapshotSuccess = "Sucessfully created OS snapshot";

        public const string eventOSSnapshotFailure = "Failed to create OS snapshot";

        public const string eventVMStartSuccess = "Sucessfully started VM";

        public const string eventVMStartFailure = "Failed to start VM";

        public const string eventVMStopSuccess = "Sucessfully stopped VM";

        public const string eventVMStopFailure = "Failed to stop VM";

        public const string eventVMRestartSuccess = "Sucessfully restarted VM";

        public const string eventVMRestartFailure = "Failed to restart VM";

        public const string eventHungProcess = "Hung Generator Process";

        public const string eventCancelledTasks = "Tasks Cancelled";

        public const string eventNoEngineAvailable = "Tasks Failed to Start";

        public const string eventDropped = "Some Event Requests Were Ignored In Past Hour";

        public const string eventWindowsUpdate = "Apply Windows Update";

        public const string eventCpuOverloaded = "System CPU Overloaded";

        /// <summary>
        /// Display names for the three generator roles.
        /// </summary>
        public const string MotherGeneratorString = @"Mother Generator";

        public const string SecondaryGeneratorString = @"Secondary Generator";

        public const string OffloadGeneratorString = @"Offload Generator";

        public const string WOFolder = "WO";

        public const string LogSeparator = @"====================================================================================================";

        public const string NotUsedPlaceHolder = @"Not Used";

        /// <summary>
        /// Setting keys. Each string is the stored name of a configuration entry, not its value.
        /// </summary>
        public const string IsDemoSite = "DEMO_SITE";

        public const string useCustomHeartbeat = "ADVANCED_HEARTBEAT_SETTINGS";

        public const string mailConfig = "MAIL_CONFIG";

        public const string gsmConfig = "GSM_CONFIG";

        public const string serviceNowConfig = "SERVICENOW_CONFIG";

        public const string OpsGenieConfig = "OPSGENIE_CONFIG";

        public const string serviceManagerConfig = "SERVICEMANAGER_CONFIG";

        public const string teamsConfig = "TEAMS_CONFIG";

        public const string DefaultAccess = "$DEFAULT_ACCESS";

        public const string systemEventLookback = "SYSTEM_EVENT_LOOKBACK";

        public const string TestPassword = "TEST_PASSWORD";

        /// <summary>
        /// Default for the SYSTEM_EVENT_LOOKBACK setting named just above.
        /// </summary>
        public const int DefaultSystemEventLookback = 10;

        public const string defaultRelayAgents = "DEFAULT_RELAY_AGENTS";

        /// <summary>
        /// Cache lifetime in minutes: default 10, allowed range 0 to 1440, where 1440 is 24 × 60,
        /// one full day.
        /// </summary>
        public const int DefaultJSCacheMinutes = 10;
        public const int MaxJSCacheMinutes = 1440;
        public const int MinJSCacheMinutes = 0;

        public const string runtimeCollect = "RT_COLLECT_INTERVAL";

        /// <summary>
        /// Default for the RT_COLLECT_INTERVAL setting.
        /// </summary>
        public const int DefaultRuntimeCollect = 60;

        public const string googleApiKey = "GOOGLE_API_KEY";

        public const string merakiApiKey = "MERAKI_API_KEY";

        public const string MaxSQLLogSize = "SQL_LOG_MAX_MB";

        public const string CustomSQLLogScript = "SQL_LOG_CUSTOM_SCRIPT";

        public const string LogBackupDevice = "SQL_LOG_BACKUP_DEVICE";

        /// <summary>
        /// Key for four monitoring levels. The defaults fall as urgency rises: 30 for low, 15 for
        /// normal, 5 for high and 1 for critical.
        /// </summary>
        public const string monitorLevels = "MONITOR_INTERVALS";
        public const int defaultLowMonitorInterval = 30;
        public const int defaultNormalMonitorInterval = 15;
        public const int defaultHighMonitorInterval = 5;
        public const int defaultCriticalMonitorInterval = 1;

        /// <summary>
        /// The setting keys defaultLocation and defaultContact differ only in case from the value
        /// constant DefaultLocation below. C# is case-sensitive, so these are separate constants.
        /// </summary>
        public const string defaultLocation = "DEFAULT_LOCATION";

        public const string defaultContact = "DEFAULT_CONTACT";

        public const string DefaultLocation = @"NYC";

        /// <summary>
        /// These coordinates and place names describe the same default location as DefaultLocation.
        /// </summary>
        public const double DefaultLatitude = 40.706193;

        public const double DefaultLongitiude = -74.009160;

        public const string DefaultLocationCity = @"New York City";

        public const string DefaultLocationState = @"New York";

        public const string DefaultLocationCountry = @"United States";
        
        public const int DefaultTZUtcDiff = -300;

        /// <summary>
        /// Characters that are metacharacters in .NET regular expressions, plus "/" and "-".
        /// </summary>
        public static string[] regexReserved = new[] { @".", @"(", @")", @"[", @"]", @"|", @"{", @"}", @"*", @"+", @"?", @"^", @"$", @"/", @"-", @"\" };

        public static string DefaultOmegaReferenceUrl = @"help.vendor.example";

        public static string Microsoft365Unit = "Microsoft 365 Service Unit";

        public const string SystemModeFlag = "SYSTEM_WORKING_MODE";

        public const string TrialModeEmailRedirect = @"TRAIL_MODE_EMAIL_REDIRECT";

        public const string PublicFQDN = @"PUBLIC_FQDN";

        /// <summary>
        /// Each key below is followed by its default and limits. SYSTEM_EVENT_INTERVAL defaults to
        /// 60 with a cap of 720; SYSTEM_EVENT_DELAY defaults to 60 with a cap of 300.
        /// </summary>
        public const string SystemEventIntervalInfo = "SYSTEM_EVENT_INTERVAL";
        public const int DefaultSystemEventLapse = 60;
        public const int MaxSystemEventLapse = 720;

        public const string SystemEventDelay = "SYSTEM_EVENT_DELAY";
        public const int DefaultSystemEventDelay = 60;
        public const int MaxSystemEventDelay = 300;

        /// <summary>
        /// Allowed range is 5 to 60, and the default of 15 lies inside it.
        /// </summary>
        public const string AllowedDeadGeneratorLapse = "ALLOWED_DEAD_GENERATOR_LAPSE";
        public const int DefaultAllowedDeadGeneratorLapse = 15;
        public const int MaxAllowedDeadGeneratorLapse = 60;
        public const int MinAllowedDeadGeneratorLapse = 5;



        /// <summary>
        /// Default 5, maximum 30, with no minimum constant given.
        /// </summary>
        public const string AllowedClusterLockStaleMinutes = "ALLOWED_CLUSTER_LOCK_STALE_MINUTES";
        public const int DefaultClusterLockStaleMinutes = 5;
        public const int MaxClusterLockStaleMinutes = 30;

        /// <summary>
        /// Default 15, maximum 9999.
        /// </summary>
        public const string AutoLogoffMinutes = "AUTO_LOGOFF_MINUTES";
        public const int DefaultAutoLogoffMinutes = 15;
        public const int MaxAutoLogoffMinutes = 9999;

        public const int DefaultCacheRetireTime = 60; //in seconds

        public const double ZeroValueCutoff = 0.0001;

        /// <summary>
        /// Setting keys for the security mode and for whether Windows groups and demo accounts are
        /// used.
        /// </summary>
        public const string OmegaSecurityMode = "SECURITY_MODE";

        public const string OmegaUseWindowsGroups = "SECURITY_USE_WINDOWS_GROUPS";

        public const string OmegaUseDemoAccount = "SECURITY_USE_DEMO_ACCOUNTS";

        #region SNMP Trap Destinations

        /// <summary>
        /// Setting keys for urgent mail recipients and escalation. The escalation wait has no
        /// default constant here.
        /// </summary>
        public const string UrgentEmailRecipients = @"URGENT_MAIL_RECIPIENTS";

        public const string UrgentEscalationRecipients = @"URGENT_ESCALATION_RECIPIENTS";

        public const string UrgentEscalationWait = @"URGENT_ESCALATION_WAIT";

        public const string AllowedSystemEvents = "ALLOWED_SYSTEM_EVENTS";

        public const string PelvatraFreeMonitoring = "PELVATRA_FREE_MONITORING";

        public const string PelvatraNotifyCriticalEvents = "NOTIFY_PELVATRA_FOR_CRITICAL_EVENTS";

        /// <summary>
        /// DR takeover delay: default 10, within the range 0 to 30.
        /// </summary>
        public const int DefaultDRTakeOverDelayMinutes = 10;

        public const int MinDRTakeOverDelayMinutes = 0;

        public const int MaxDRTakeOverDelayMinutes = 30;

        /// <summary>
        /// Both free database space thresholds, by percent and by MB, default to 0.
        /// </summary>
        public const string AtLeastDBSpacePer = "FREE_DBSPACE_PERCENT";

        public const int DefaultAtLeastDBSpacePer = 0;

        public const string AtLeastDBSpaceMB = "FREE_DBSPACE_MB";

        public const int DefaultAtLeastDBSpaceMB = 0;

        /// <summary>
        /// CPU_USAGE_THROTTLE defaults to 50.
        /// </summary>
        public const string cpuUsageLimit = "CPU_USAGE_THROTTLE";

        public const int DefaultCpuLimit = 50;

        /// <summary>
        /// Login-failure lockout defaults to 10, with a maximum of 100.
        /// </summary>
        public const string LockoutFailure = "LOCKOUT_LOGIN_FAILURE";

        public const int DefaultLockoutFailure = 10;

        public const int MaxLockoutFailure = 100;

        #endregion

        /// <summary>
        /// Calendar and time keys, paired for each scheduled job: snapshot, recycle and Windows
        /// update.
        /// </summary>
        public const string snapshotCalendar = "SNAPSHOT_CALENDAR";

        public const string snapshotTime = "SNAPSHOT_SCHEDULE_TIME";

        public const string recycleCalendar = "RECYCLE_CALENDAR";

        public const string recycleTime = "RECYCLE_SCHEDULE_TIME";

        public const string updateWindowsCalendar = "UPDATE_WINDOWS_CALENDAR";

        public const string updateWindowsTime = "UPDATE_WINDOWS_SCHEDULE_TIME";

        /// <summary>
        /// SYSMAINT_* keys that together describe the maintenance script, its arguments, timeout,
        /// logging and schedule.
        /// </summary>
        public const string maintScript = "SYSMAINT_SCRIPT";

        public const string maintArgs = "SYSMAINT_SCRIPT_ARGS";

        public const string maintTimeout = "SYSMAINT_SCRIPT_TIMEOUT";

        public const string maintNoLog = "SYSMAINT_NO_LOG";

        public const string maintRepeatHour = "SYSMAINT_EVERY_HOUR";

        public const string maintCalendar = "SYSMAINT_CALENDAR";

        public const string maintTime = "SYSMAINT_SCHEDULE_TIME";

        public const string SnmpTrapAuth = @"SNMP_V3_TRAP_AUTH";

        /// <summary>
        /// Old files are kept 7 days by default, with a maximum of 9999.
        /// </summary>
        public const string oldFileKeepDays = "OLD_FILE_KEEP_DAYS";

        public const int DefaultOldFileKeepDays = 7;

        public const int MaxOldFileKeepDays = 9999;

        public const string OmegaClusterProduct = "Pelvatra Advanced Clustering";

        public const string DefaultClusterName = "Pelvatra Advanced Clustering";

        public const string SecondaryClusterNamePrefix = "Secondary_Generator_Pool_";

        public const string AAMGeneratorString = @"Pelvatra Alert Mechanism";

        public const string AAMMailGeneratorString = @"Pelvatra Mail Generator";

        public const string AAMSMSGeneratorString = @"Pelvatra SMS Generator";

        public const string AAMGeneratorShortString = @"Pelvatra Alert Generator";

        public const string AOFGeneratorString = @"Pelvatra Forecaster";

        public const string OmegaGeneratorString = @"Pelvatra Omega";

        public const string SIEMGeneratorString = @"Pelvatra SIEM-Complete";

        public const int DefaultExceedLimitLimit = 5;

        public const int DefaultMaxFolderLevels = 9;

        public const int DefaultTrapRoloverMB = 1;

        public const int DefaultTrapRoloverDay = 3;


        public const int HardcodedExpirationYears = 10; // valid for 10 years lifetime

        public const int HardcodedExpirationYear = 2036;

        public const int HardcodedExpirationMonth = 7;

        public const int HardcodedExpirationDay = 21;

        public const int HardcodeExpirationYearAfterLink = 2; //valid after we link it to an Pelvatra entitlement is valid for 2 years from then.

        public const string otherGroups = "CMDBX_GROUPS";

        public const string eventHardcodedExpire = @"Installed Product Is Superseded And Has Stopped Working";

        public const string eventHardcodedSoonExpiring = @"Installed Product Is Superseded And You Need Upgrade ASAP";

        public const string eventServiceStart = @"Windows Service starts";

        public const string eventServiceStop = @"Windows Service has stopped";

        public const string eventBadLicense = @"Failed to Read License Information";

        public const string eventInvalidLicense = @"Invalid License";

        public const string eventExpiredLicense = @"Expired License";

        public const string eventSoonExpiringLicense = @"License Will Expire Soon";

        public const string eventExceedLicenseUsage = @"License Usage Is Exceeded";

        public const string eventNewLicense = @"New License Applied";

        public const string eventBcpError = @"SQL Bulk Copy Failed";

        public const string eventLongWOQueue = @"Work Order Queue Too Long";

        public const string eventRuntimeError = @"Runtime Error";

        public const string eventAlertFailed = @"Failed to Fire Alert";

        public const string eventSqlLogTooBig = @"SQL Transaction Log Exceeds Size Limit";

        public const string eventNoAccessMotorShare = @"No Access To Peer Generator Share";

        public const string eventLowDisk = @"Running Out Of Disk Space";

        public const string eventMissingIndex = @"Missing Critical SQL Index";

        /// <summary>
        /// Event IDs for start, stop and restart, numbered consecutively from 1000.
        /// </summary>
        public const int eventStartId = 1000;

        public const int eventStopId = 1001;

        public const int eventRestartId = 1002;

        public const string SLAObject = @"Service Level Agreement";

        public const string SLACounter = @"System Alive";

        /// <summary>
        /// Names of cluster-wide locks, one per shared job.
        /// </summary>
        public const string lockGeneratorInfo = "CLUSTER_LOCK_GENERATOR_INFO";

        public const string lockLicRunTimeInfo = "CLUSTER_LICENSE_RUNTIME_INFO";

        public const string lockPrepareTable = "CLUSTER_LOCK_PREPARE_TABLE";

        public const string lockPurge = "CLUSTER_LOCK_PURGE";

        public const string lockDistributeLoad = "CLUSTER_LOCK_DISTRIBUTE_LOAD";

        public const string lockMaintenance = "CLUSTER_LOCK_MAINTENANCE";

        public const string lockSystemBackup = "CLUSTER_LOCK_SYSTEM_BACKUP";

        /// <summary>
        /// Default TCP ports. 22 and 23 are the standard SSH and Telnet ports.
        /// </summary>
        public const int SSHPort = 22;

        public const int TelnetPort = 23;

        public const int XenServerPort = 80;

        public const int UnixShellAgentPort = 3061;

        public const int UnixBinaryAgentPort = 3060;

        public const int UnixSSHRelayPort = 3062;

        public const int UnixRemoteEnginePort = 3191;

        public const int AS400AgentPort = 3093;

        public const string OmegaHelperXls = @"OmegaHelperXLS.exe";

        public const string OmegaRestart = @"PelvatraOmegaRestart.exe";

        public const string OmegaFINA = @"FINA";

        public const string OmegaNoEvent = @"NO_EVENTS";

        public const string OmegaFullAccess = @"Full Access";

        public const string OmegaReadOnly = @"Read Only";

        public const string OmegaDenied = @"Denied";

        /// <summary>
        /// 60 × 24 = 1440 minutes, one day.
        /// </summary>
        public const int AuthExpirationMinutes = 60 * 24;

        /// <summary>
        /// Keys and bounds for the debug level and for suppressing repeated log lines. The
        /// suppression window defaults to 30 seconds (maximum 600); the cache defaults to 100
        /// entries (maximum 300).
        /// </summary>
        public const string DebugLevel = @"DEBUG_LEVEL";

        public const string SuppressLogLineSeconds = @"SUPPRESS_REPEATED_LOG_SECONDS";

        public const int maxSuppressLogLineSeconds = 600;

        public const int defaultSuppressLogLineSeconds = 30;

        public const string SuppressLogLineCacheSize = @"SUPPRESS_REPEATED_LOG_CACHE";

        public const int maxSuppressLogLineCacheSize = 300;

        public const int defaultSuppressLogLineCacheSize = 100;

        /// <summary>
        /// Casting the enum values to int lets them be const. Cast back, they can be combined with
        /// | into a SecurityProtocolType, since that enum is a flags enum.
        /// </summary>
        public const int Tls11 = (int)SecurityProtocolType.Tls11;

        public const int Tls12 = (int)SecurityProtocolType.Tls12;

        public const int Tls13 = 12288; //which is (int)SecurityProtocolType.Tls13;

        /// <summary>
        /// Size tiers in ascending order: 100, 1000 and 99999.
        /// </summary>
        public const int SmallBusinessSize = 100;

        public const int MediumBusinessSize = 1000;

        public const int LargeBusinessSize = 99999;

        public const string Formula = "Formula";

        public const string Warning_And_Errors = "Warning_And_Errors";

        public const string MSGraphEmailFolder = "EXTRA";

        public const int DefaultPurgeBatchSize = 3000;

        public const string SimulateBulkDBError = @"*** Simulated SQL Bulk Copy Failure ***";

        /// <summary>
        /// Format string in which string.Format replaces {0} with a host, producing a remote
        /// PowerShell endpoint URI that asks for full serialization.
        /// </summary>
        public const string EX_CONNECTION_URI_FORMAT = "http://{0}/powershell?serializationLevel=Full";

        public const string EX_SCHEMA_URI = "http://schemas.microsoft.com/powershell/Microsoft.Exchange";

        /// <summary>
        /// Distinct negative markers, one per backup kind. Only their values tell them apart.
        /// </summary>
        public const int PELVATRA_GUARDIAN_ULTRA_BACKUP_MAGIC_DWORD = -6007;

        public const int COMPLIANCE_BACKUP_MAGIC_DWORD = -71538;

        public const int SN_BACKUP_MAGIC_DWORD = -5070;

        public const int SQL_SERVER_BACKUP_MAGIC_DWORD = -6004;

        public const int VM_BACKUP_MAGIC_DWORD = -5050;

        public const int ORACLE_BACKUP_MAGIC_DWORD = -6003;

        public const int PELVATRA_SENTRY_ULTRA_BACKUP_MAGIC_DWORD = -69745;

        public const int ACTIVE_DIRECTORY_BACKUP_MAGIC_DWORD = -6001;

        public const int EX_BACKUP_MAGIC_DWORD = -5040;

        public const int AD_BACKUP_MAGIC_DWORD = -3030;

        /// <summary>
        /// File names for cached OU, group and user lists.
        /// </summary>
        public const string OUCache = "OUs.CACHE";

        public const string GroupCache = "DomainGroups.CACHE";

        public const string UserCache = "DomainUsers.CACHE";

        public const string slaObject = @"Service Level Agreement";

        public const string slaCounter = @"System Alive";
    }

    /// <summary>
    /// Abstract log4net rolling appender that writes a banner at the top of each new or empty log
    /// file, after first archiving the old rolled files into a zip. Subclasses supply the product
    /// name and version, a logger for archive errors and a per-file skip rule.
    /// </summary>
    public abstract class MyRollingFileAppenderBase : RollingFileAppender
    {
        protected override void OpenFile(string fileName, bool append)
        {
            FileInfo fi = new FileInfo(fileName);

            // A file counts as starting empty if it is opened fresh (append false), is missing, or
            // has zero length. A file that already has content gets no second banner.
            if (!append || !fi.Exists || fi.Length <= 0)
            {
                // SkipHeader lets a subclass exclude a file from both archiving and the banner.
                if (!SkipHeader(fileName))
                {
                    string sDir = Path.GetDirectoryName(fileName);
                    // A directory that did not exist holds no rolled files, so it is only created.
                    // Otherwise siblings such as app.log.1 and app.log.2 are zipped and deleted
                    // before the new log starts.
                    if (!Directory.Exists(sDir))
                    {
                        Utilities.MyCreateDirectory(sDir);
                    }
                    else
                    {
                        ZipRollover(sDir, Path.GetFileName(fileName), GetLogInterface());
                    }

                    //write the header
                    string[] header = GetLogHeaders(GetProductName(), GetProductVersion(), IsServiceCode());
                    // WriteAllLines creates or overwrites the file with the banner. It uses the
                    // appender's Encoding, so the banner matches the later log lines.
                    System.IO.File.WriteAllLines(fileName, header, Encoding);
                }
            }
            // Opening in append mode keeps the banner that was just written; opening with append
            // false would truncate it.
            base.OpenFile(fileName, true);
        }

        /// <summary>
        /// Passed to GetLogHeaders to choose between "Service Log File" and "Log File" in the first
        /// banner line. Returns false unless a subclass overrides it.
        /// </summary>
        protected virtual bool IsServiceCode()
        {
            return false;
        }

        /// <summary>
        /// Returning true gives this file neither rollover archiving nor a banner.
        /// </summary>
        protected abstract bool SkipHeader(string fileName);

        protected abstract string GetProductName();

        protected abstract string GetProductVersion();

        /// <summary>
        /// Logger that ZipRollover uses to report archive and delete failures.
        /// </summary>
        protected abstract ILog GetLogInterface();

        /// <summary>
        /// Ensures a LOGS folder exists under the directory returned by
        /// Utilities.GetCurrentAssemblyDirectory. Any exception, such as a missing permission,
        /// yields false instead of propagating.
        /// </summary>
        public static bool PrepareLogDirectory()
        {
            try
            {
                string logPath = Utilities.GetCurrentAssemblyDirectory() + @"\LOGS";
                if (!Directory.Exists(logPath))
                {
                    Directory.CreateDirectory(logPath);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Builds the banner in three parts: a first line with product, version and log kind; a
        /// fixed text block; and a platform block covering machine, OS, bitness, cores, memory,
        /// time zone, framework and TLS protocols. It ends with a separator and two blank lines.
        /// </summary>
        public static string[] GetDefaultLogHeaders(string product, string version, bool bService)
        {
            List<string> header = new() {
                "",
                "Copyright (c) 2026 Pelvatra Software",
                "",
                "This product is protected by one or more of the following U.S. Patents:",
                "",
                "511346, 511167, 530335, 562836, 562835, 562837, 543551, 553630,",
                "553629, 553628, 553627, 553626, 553143, 553142, 553144, 553631,",
                "553636, 553635, 553637, 6483813, 511346, 511167.",
                "",
                "Pelvatra Technical Support can be reached at support@vendor.example",
                "",
                "",
                "********************************************************************************",
                ""
            };
            // Inserted at index 0 so this identifying line comes before the fixed block. For
            // example, product "X", version "1.2" and bService true give "X 1.2 Service Log File".
            header.Insert(0, product + @" " + version + @" " + (bService ? @"Service Log File" : @"Log File"));
            header.Add("*** Platform Information ***");
            header.Add("");
            // Environment's version string is the fallback. GetOSVerWindows receives it by ref and
            // can replace it, along with the display, build and release values.
            string osVer = Environment.OSVersion.VersionString;

            //Id or Databrick do not suppor GetSystemInformationViaWmi("Win32_OperatingSystem", "Version"); so had to do this
            string sDisplayVer = string.Empty;
            string sBuildVer = string.Empty;
            string sReleaseId = string.Empty;
            Utilities.GetOSVerWindows(ref osVer, ref sDisplayVer, ref sBuildVer, ref sReleaseId);

            // The build is appended only when one was found, giving "<version> (<build>)".
            if (!string.IsNullOrEmpty(sBuildVer))
            {
                osVer += string.Format(" ({0})", sBuildVer);
            }
            ComputerInfo ci = new ComputerInfo();
            header.Add($@"Machine Name:             {Environment.MachineName}");
            header.Add($@"OS Full Name              {ci.OSFullName}");
            header.Add($@"OS Version:               {osVer}");
            if (!string.IsNullOrEmpty(sReleaseId))
            {
                header.Add(string.Format("Release Id:               {0}", sReleaseId));
            }
            header.Add($@"Application Type:         {(Environment.Is64BitProcess ? @"x64" : @"x86")}");
            header.Add($@"Processor Core Count:     {Environment.ProcessorCount}");
            // TotalPhysicalMemory is in bytes, so dividing twice by 1024 gives MB, and n2 adds
            // group separators and two decimals. For example, 17179869184 bytes prints as
            // 16,384.00 MB under an en-US culture.
            header.Add($@"Physical Memory:          {Convert.ToDouble(ci.TotalPhysicalMemory)/1024/1024:n2} MB");
            header.Add($@"Time Zone:                {TimeZoneInfo.Local.DisplayName}");
            // The daylight saving line appears only for zones that use it, and reports whether it
            // is in effect at this moment.
            if (TimeZoneInfo.Local.SupportsDaylightSavingTime)
            {
                header.Add($@"Daylight Saving Time:     {(TimeZoneInfo.Local.IsDaylightSavingTime(DateTime.Now) ? "Yes" : "No")}");
            }
            // Reports the version of System.Core that this assembly references, not the version of
            // the running runtime.
            string fxVer = Assembly.GetExecutingAssembly().GetReferencedAssemblies().Where(x => x.Name == @"System.Core").First().Version.ToString();
            header.Add($@".NET Framework Version:   {fxVer}");
            header.Add($@"Security Protocols:       {Utilities.GetSecurityProtocols()}");
            header.Add("");
            header.Add("********************************************************************************");
            header.Add("");
            header.Add("");

            return header.ToArray();
        }

        /// <summary>
        /// Virtual hook so a subclass can change the banner. OpenFile calls this method rather than
        /// the static one.
        /// </summary>
        public virtual string[] GetLogHeaders(string product, string version, bool bService)
        {
            return GetDefaultLogHeaders(product, version, bService);
        }

        /// <summary>
        /// Builds the next free archive path for filename in path. The prefix is the name without
        /// extension, "_", today's date as dd_MMM_yyyy in upper case, "_", then a number. It scans
        /// today's zips and uses the largest numeric tail plus one: tails 1 and 3 give _4.zip, and
        /// no zips give _1.zip.
        /// </summary>
        private static string GetLogArcPath(string path, string filename, ILog log)
        {
            try
            {
                string filenameWoExt = Path.GetFileNameWithoutExtension(filename);
                string extension = Path.GetExtension(filename);
                DateTime now = DateTime.Now;
                // ToUpper turns the culture's month abbreviation into capitals, so "Mar" becomes
                // "MAR".
                string sufix = filenameWoExt + @"_" + now.ToString(@"dd_MMM_yyyy").ToUpper() + @"_";

                string[] previousZips = Directory.GetFiles(path, sufix + @"*.zip");

                int index = 0;
                foreach (string zippedFile in previousZips)
                {
                    string zipName = Path.GetFileNameWithoutExtension(zippedFile);
                    // This is the part after the prefix. A name such as prefix_old.zip fails
                    // Convert.ToInt32 and is skipped by the inner catch.
                    string matchingPart = zipName.Substring(sufix.Length);
                    try
                    {
                        int fileIndex = Convert.ToInt32(matchingPart);
                        if (index < fileIndex)
                        {
                            index = fileIndex;
                        }
                    }
                    catch (Exception)
                    {
                        //Ignore: File is not in the right format
                    }
                }

                index++;

                // OpenFile passes a directory from Path.GetDirectoryName, which has no trailing
                // separator, so a backslash is added here.
                string zipPath = path + "\\" + sufix + index + ".zip";

                return zipPath;
            }
            catch (Exception x)
            {
                // Any failure is logged as fatal and turned into null. ZipRollover then skips
                // archiving and still reports success.
                log.FatalFormat(@"Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, x.ExceptionToString());
                log.FatalFormat(@"Exception Trace: {0}", x.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// Zips every rolled copy of filename in dir into one new numbered archive, then deletes
        /// the copies. Returns true if nothing needed archiving, if archiving worked, or if no
        /// archive path could be built. Returns false if compression or anything else throws.
        /// </summary>
        public static bool ZipRollover(string dir, string filename, ILog log)
        {
            try
            {
                // The filter drops the active log itself, leaving only rolled copies such as
                // app.log.1.
                string[] files = Directory.GetFiles(dir, filename + @".*").Where(f => Path.GetFileName(f) != filename).ToArray();
                if (files.Length > 0)
                {
                    string path = GetLogArcPath(dir, filename, log);
                    if (path != null)
                    {
                        Zip zip = null;
                        try
                        {
                            zip = new Zip();
                            zip.RuntimeLicense = Constants.ZipRuntimeLicense;
                            zip.ArchiveFile = path;
                            foreach (string file in files)
                            {
                                ZIPFile zipFile = new ZIPFile();
                                zipFile.DecompressedName = file;
                                // Each entry gets ".txt" appended, so app.log.1 is stored as
                                // app.log.1.txt and opens as text.
                                zipFile.CompressedName = Path.GetFileName(file) + @".txt";
                                zip.Files.Add(zipFile);
                            }
                            // Deletion runs only after Compress returns, so a compression failure
                            // leaves every original in place.
                            zip.Compress();
                            zip.Dispose();
                            foreach (string file in files)
                            {
                                try
                                {
                                    System.IO.File.Delete(file);
                                }
                                catch (Exception x)
                                {
                                    // A file that cannot be deleted is logged and left in place.
                                    // The method still returns true, and the file is archived
                                    // again at the next rollover.
                                    log.ErrorFormat(@"Could not delete file: {0} ({1})", file, x.Message);
                                }
                            }

                            return true;

                        }
                        catch (Exception x)
                        {
                            log.ErrorFormat(@"Failed to ZIP rollover files ({0})", x.Message);
                            return false;
                        }
                        finally
                        {
                            // The finally block disposes the component on both the success and the
                            // failure path.
                            zip?.Dispose();
                        }
                    }
                }

                return true;
            }
            catch (Exception x)
            {
                log.FatalFormat(@"Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, x.ExceptionToString());
                log.FatalFormat(@"Exception Trace: {0}", x.StackTrace);
                return false;
            }
        }
    }

    /// <summary>
    /// Alternative appender that writes the banner through log4net's own header mechanism, and only
    /// when the target file is empty, so reopening a file that has content does not repeat it.
    /// </summary>
    public abstract class HeaderOnceAppender : RollingFileAppender
    {
        public abstract string[] GetLogHeaders();

        protected override void WriteHeader()
        {
            // The locking model's current appender is the file appender being written, and its
            // File property gives the path.
            string appenderFile = ((FileAppender)LockingModel.CurrentAppender).File;

            long fileLength = 0;

            try
            {
                FileInfo fi = new FileInfo(appenderFile);
                // If the length cannot be read, for example because the file does not exist yet,
                // it is treated as 0 and the header is written.
                fileLength = fi.Length;
            }
            catch
            {
                //can't read file length
                fileLength = 0;
            }

            if (fileLength <= 0)
            {
                // Only an IndentationPatternLayout receives the banner lines as its Header, joined
                // with the platform newline. Any other layout keeps whatever Header it already
                // has.
                var layout = ((AppenderSkeleton)LockingModel.CurrentAppender).Layout as IndentationPatternLayout;
                if (layout != null)
                {
                    ((LayoutSkeleton)layout).Header = string.Join(Environment.NewLine, GetLogHeaders());
                }

                // Calling this only for empty files is what stops the header from repeating.
                base.WriteHeader();
            }
        }
    }

    /// <summary>
    /// Emits no text. Its presence in the parsed converter chain is a marker that
    /// IndentationPatternLayout.Format reacts to.
    /// </summary>
    public class IndentationPatternConverter : PatternConverter
    {
        protected override void Convert(TextWriter writer, object state)
        {
        }
    }

    /// <summary>
    /// PatternLayout that recognizes %indentation in the conversion pattern and formats each event
    /// through an IndentationWriter wrapped around the target writer.
    /// </summary>
    public class IndentationPatternLayout : PatternLayout
    {
        /// <summary>
        /// Head of the converter chain built by ActivateOptions. Format walks the chain through
        /// Next.
        /// </summary>
        private PatternConverter m_head;

        /// <summary>
        /// ActivateOptions must run first. If m_head is null, no converter runs and only Finish is
        /// called.
        /// </summary>
        public override void Format(TextWriter writer, LoggingEvent loggingEvent)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }
            if (loggingEvent == null)
            {
                throw new ArgumentNullException("loggingEvent");
            }

            var next = m_head;
            var indentationWriter = new IndentationWriter(writer);
            while (next != null)
            {
                // When the walk reaches an %indentation converter, SetIndentation is called at
                // this point in the output, before the converters that follow write their text.
                if (next is IndentationPatternConverter)
                {
                    indentationWriter.SetIndentation();
                }

                next.Format(indentationWriter, loggingEvent);
                next = next.Next;
            }

            // Finish is called once per event, after every converter has written.
            indentationWriter.Finish();
        }

        /// <summary>
        /// Builds the converter chain from ConversionPattern. The "indentation" entry is registered
        /// on the parser before Parse so that %indentation is recognized.
        /// </summary>
        public override void ActivateOptions()
        {
            PatternParser patternParser = CreatePatternParser(ConversionPattern);
            var indentConverter = new ConverterInfo();
            indentConverter.Name = "indentation";
            indentConverter.Type = typeof(IndentationPatternConverter);
            patternParser.PatternConverters.Add("indentation", indentConverter);
            m_head = patternParser.Parse();

            // Setting this to false tells log4net appenders that the layout renders exceptions
            // itself, so they do not append exception text after the formatted message. A pattern
            // without %exception therefore prints no exception.
            IgnoresException = false; //original is true

        }

    }
}
