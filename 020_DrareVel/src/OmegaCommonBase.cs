#region using
using System;
using System.ComponentModel;
using System.Management.Automation;
using System.Management;
using System.IO.Ports;
using System.Runtime.Serialization.Json;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

using Net = System.Net;
using Sec = System.Net.NetworkInformation;
using Smtp = System.Net.Mail;
using log4net;
#endregion
namespace DrareVel {
    #region Enums

    #region PelvatraDebugLevel
    public enum PelvatraDebugLevel {
        LOW = 0,
        MEDIUM,
        HIGH
    }
    #endregion

    #region AzureCloudInstanceType
    /// <summary>
    /// Which Microsoft Azure instance are we going to connect to?
    /// </summary>
    public enum AzureCloudInstanceType {
        PUBLIC = 1,
        CHINA = 2,
        GERMANY = 3,
        US,
        DOD,
        GCCHIGH
    }
    #endregion

    #region Calendar_Option_Enum
    public enum Calendar_Definition_Option {
        SPECIFIC = 0,
        DAILY,
        WEEKLY,
        MONTHLY,
        HOLIDAY,
        RECURSIVE,
        ADVANCED,
        ALL_DAY
    }

    public enum Holiday_Definition_Option {
        SPECIFIC = 0,
        MONTHLY,
        ADVANCED
    }

    public enum Calendar_Holiday_Option {
        ALLOWED = 0,
        SKIP_COMPLETELY,
        USE_PRIOR_DAY,
        USE_NEXT_DAY,
        USE_PRIOR_WORKDAY,
        USE_NEXT_WORKDAY
    }

    public enum Calendar_Definition_Monthly_Option {
        MONTH_DATE = 0,
        MONTH_WEEKDAY
    }
    #endregion

    #region ConnectedDeviceType
    public enum ConnectedDeviceType {
        OTHER = 0,
        LINK,
        END_HOST,
        UNLIKELY
    }
    #endregion

    #region CutOffUserVal_Enum

    public enum CutOffUseVal {
        AVERVAL = 0,
        MAXVAL,
        MINVAL,
        LASTVAL
    }

    #endregion CutOffUserVal_Enum

    #region DeviceCommOption
    /// <summary>
    /// Which protocol are we using in to talk to a device, eg SSH or Telnet?
    /// </summary>
    public enum DeviceCommOption {
        SSH = 0,
        TELNET,
        PLINK
    };
    #endregion

    #region DevicePortStatus_Enum
    public enum DevicePortStatus {
        UNDETERMINED = 0,
        PORT_DOWN,
        PORT_UP,
        PORT_TESTING,
        PORT_STATUS_IGNORED
    }
    #endregion DevicePortStatus_Enum

    #region DevicePortStpState_Enum
    public enum DevicePortStpState {
        UNDETERMINED = 0,
        DISABLED,
        BLOCKING,
        LISTENING,
        LEARNING,
        FORWARDING,
        BROKEN
    }
    #endregion DevicePortStpState_Enum

    #region DeviceStatus_Enum
    public enum DeviceStatus {
        UNDETERMINED = 0,
        DEVICE_OFFLINE,
        SOME_PORTS_DOWN,
        DEVICE_UP,
        DEVICE_STATUS_IGNORED
    };
    #endregion DeviceStatus_Enum

    #region DisplayTimeOption_enum
    /*
        * Most time in Omega, we use LOCAL time (Which is the time on Enterprise Console)
        * Display Time option is only used for displaying the time on the svc.
        * The check for time is 
        * if (Utilities.GetDisplayTimeOption() == DisplayTimeOption.ENGINE)
        * Convert LOCAL time to Generator time for display
        *  1) On Enterprise Console Probe config / SLA config
        *  ....
        * else if (Utilities.GetDisplayTimeOption() == DisplayTimeOption.UTC)
        * Display time is LOCAL time, so not converting.
        *  This is applicable to all location
        * else // if (Utilities.GetDisplayTimeOption() == DisplayTimeOption.ORIGINAL)
        * Do nothing. Directly display UTC.
        * Reports and tables in DB are all using UTC, so this is applicable to
        *  1) Web report configuration ( Report period, sliced, instant... )
        *  2) Web report or chart
        *  3) Probe Summary running status card
        *  4) Any other time collected using UTC
        * */
    public enum DisplayTimeOption {
        /// <summary>
        /// 0
        /// </summary>
        [Description("Generator")]
        ENGINE = 0,
        /// <summary>
        /// 1
        /// </summary>
        [Description("Local")]
        LOCAL,
        /// <summary>
        /// 2
        /// </summary>
        [Description("UTC")]
        UTC,
        /// <summary>
        /// 3
        /// </summary>
        [Description("Orginal")]
        ORIGINAL,
    }
    #endregion DisplayTimeOption_enum

    #region EAP_OPTION_enum
    public enum EAPOption
    {
        NORMAL = 0,
        ONE_DOWN_ALL_DOWN = 1,
        ONE_UP_ALL_UP = 2,
    }
    #endregion EAP_OPTION_enum

    #region EAP_OPTION_enum
    public enum EAPRuleOption
    {
        SLA = 0,
        NORMAL,
        ONE_DOWN_ALL_DOWN,
        ONE_UP_ALL_UP
    }
    #endregion EAP_OPTION_enum

    #region EVENT_SEVERITY_enum
    /// <summary>
    /// EVENT SEVERITY
    /// </summary>
    public enum EVENT_SEVERITY {
        EVENT_SEVERITY_INFORMATION = 1,
        EVENT_SEVERITY_WARNING,
        EVENT_SEVERITY_ERROR,
        EVENT_SEVERITY_CRITICAL
    }
    #endregion EVENT_SEVERITY_enum

    #region EngineStatus_Enum
    public enum EngineStatus
    {
        ENGINE_STATUS_NORMAL = 1,
        ENGINE_STATUS_DISABLED = 2,
        ENGINE_STATUS_WARM_MODE = 3
    }
    #endregion EngineStatus_Enum

    #region EngineStartReason_Enum
    public enum EngineStartReason
    {
        NORMAL = 0,
        RECYCLE = 1,
        RESTART = 2,
    }
    #endregion EngineStartReason_Enum

    #region EventLogAPItype_enum

    public enum EventLogAPIType
    {
        Vista = 0,
        WMI,
        Legacy,
    }
    #endregion EventLogAPItype_enum

    #region ExtrapolateTerm_Enum

    /// <summary>
    /// Used in Property - Extrapolate - for Report of Table or Bar
    /// "No Extrapolate am" 	
    /// "6 Hours am" 	
    /// "Half Day am" 	
    /// "1 Day am" 	        
    /// "1 Week am" 	
    /// "1 Month am" 	
    /// "3 Months am" 	
    /// "6 Months am" 	
    /// "1 Year am "
    /// </summary>
    public enum ExtrapolateTerm
    {
        NONE = 0,
        SIX_HOURS,
        HALF_DAY,
        ONE_DAY,
        ONE_WEEK,
        ONE_MONTH,
        THREE_MONTHS,
        SIX_MONTHS,
        ONE_YEAR
    }
    #endregion ExtrapolateTerm_Enum

    #region GOOGLE_MAP_LICENSE_STATUS_enum

    public enum GOOGLE_MAP_LICENSE_STATUS {
        NOT_ALLOWED = 0,
        ALLOWED = 1,
        ALLOWED_BUT_NO_API_KEY = 2
    }
    #endregion GOOGLE_MAP_LICENSE_STATUS_enum

    #region GetServiceOperationResult_enum
    /// <summary>
    /// Get/Set service result
    /// </summary>
    public enum GSOResult {
        DENIED = 0,
        RO,
        RW
    }
    #endregion GetServiceOperationResult_enum

    #region Helpdesk Operation
    public enum HelpDeskOperation {
        CREATE_ALERT,
        ADD_NOTE,
        ACKNOWLEDGE,
        RESOLVE
    }
    #endregion

    #region IsShuttingDownCallback_delegate

    public delegate bool IsShuttingDownCallback (int sleep);
    #endregion

    #region LicenseStatus_enum
    /// <summary>
    /// Return whether the license is is valid.
    /// </summary>
    public enum LicenseStatus {
        [Description("Normal")]
        NORMAL = 0,
        [Description("License Not Applied Yet")]
        LICENSE_NOT_APPLIED = 1,
        [Description("Ambiguous License")]
        AMBIGUOUS = 2,
        [Description("Invalid License")]
        INVALID = 3,
        [Description("License Expired")]
        EXPIRED = 4,
        [Description("License Usage Exceeded")]
        USAGE_EXCEEDED = 5,
    }
    #endregion LicenseStatus_enum

    #region LinkOption_enum
    /// <summary>
    /// Logging of Segments
    /// </summary>
    public enum LinkOption {
        SINGLE = 0,
        WEIGHTED = 1,
        ONE_DOWN_ALL_DOWN = 2,
        ONE_UP_ALL_UP = 3,
    };

    #endregion LinkOption_enum

    #region LogVMetaTableType_Enum

    public enum LogVMetaTableType {
        COMPLIANCE = 0,
        LOG_ARCHIVE = 1,
        HOTFIX = 2,
        MSI = 3,
        SHARE = 4
    }
    #endregion LogVMetaTableType_Enum

    #region LogViewCondition_Enum
    public enum NumericCondition {
        EQUAL = 0,
        NOT_EQUAL,
        GREATER_THAN,
        LESS_THAN,
        BETWEEN,
        OUTSIDE
    }
    #endregion LogViewCondition_Enum

    #region LogViewAggrMethod_Enum
    public enum LogViewAggrMethod {
        COUNT = 0,
        SUM,
        AVER,
        MAX,
        MIN
    }
    #endregion LogViewAggrMethod_Enum

    #region LogViewerGraphType_Enum

    public enum LogViewerGraphType {
        PIE = 0,
        BAR,
        LINE,
        AREA,
    }
    #endregion LogViewerGraphType_Enum

    #region MAIL_IMPORTANCE_enum

    public enum MAIL_IMPORTANCE
    {
        NOT_SPECIFIED = 0,
        HIGHEST = 1,
        HIGH = 2,
        NORMAL = 3,
        LOW = 4,
        LOWEST = 5
    }
    #endregion MAIL_IMPORTANCE_enum

    #region MailType_Enum
    public enum MailType {
        /// <summary>
        /// Use Exchange Web Service if access appears possible and falls back to SMTP
        /// </summary>
        [Description("Automatic")]
        AUTO = 0, // default
        [Description("SMTP")]
        SMTP = 1,
        [Description("Exchange Web Service")]
        EWS,
        [Description("MAPI")]
        MAPI
    }
    #endregion MailType_Enum

    #region LogVMetaTableType_Enum

    public enum MaintenaceJobInterval
    {
        /// <summary>
        /// Run maintenance thread every n-mins, is dynamic
        /// </summary>
        MINUTE = 0,
        /// <summary>
        /// Run maintenance thread every HOUR:00
        /// </summary>
        HOUR,
        /// <summary>
        /// Run maintenance thread on DAY TIME
        /// </summary>
        DAY
    }
    #endregion LogVMetaTableType_Enum

    #region MobarKeyType_Enum
    public enum MobarKeyType {
        MOBAR_KEY_DWORD = 1,
        MOBAR_KEY_STRING = 2
    }
    #endregion MobarKeyType_Enum

    #region MonitorLevel_enum
    /// <summary>
    /// Logging Level
    /// </summary>
    public enum MonitorLevel {
        LOW = 0,
        NORMAL,
        HIGH,
        CRITICAL
    }
    #endregion MonitorLevel_enum

    #region NamePatternMatchOption_enum
    /// <summary>
    /// Used in activity logger setup script
    /// </summary>
    public enum NamePatternMatchOption {
        NONE = 0,
        ALL,
        NORMAL
    }
    #endregion NamePatternMatchOption_enum

    #region NetworkInternetAccess_Enum
    public enum NetworkInternetAccess {
        NORMAL = 0,
        NO_INTERNET_SIMPLE = 1,
        NO_INTERNET_REVERSE_PROXY = 2
    }
    #endregion NetworkInternetAccess_Enum

    #region OmegaDBType_Enum
    /// <summary>
    /// Database types supported by Omega
    /// </summary>
    public enum OmegaDBType {
        NONE = -1,
        SQLServer = 0,
        SQLServerCompact = 1,
        SQLite = 2 // not supporting selected statements
    }
    #endregion OmegaDBType_Enum

    #region SystemResourceCheck_Enum

    /// <summary>
    /// Thest option are used by following:
    /// OMEGA: omega-engine.exe
    /// AAM  : AAM.exe
    /// AOF  : AOF.exe"
    /// </summary>
    public enum OmegaComponent
    {
        Omega = 0,
        AAM ,
        AOF ,
    }

    public enum OVERLOAD_SIMULATION {
        NONE,
        CPU_OVERLOAD,
        MEMORY_OVERLOAD
    }
    #endregion SystemResourceCheck_Enum

    #region OmegaErrLevel_Enum
    /// <summary>
    /// Return an integer associated with each of these
    /// </summary>
    public enum OmegaErrLevel {
        INFORMATIONAL = 0,
        WARNING,
        ERROR,
        CRITICAL        
    }
    #endregion OmegaErrLevel_Enum

    #region OmegaImpersonation_Enum
    public enum OmegaImpersonation {
        NONE = 0,
        THREAD,
        PROCESS
    }
    #endregion OmegaImpersonation_Enum

    #region OmegaResWOType_Enum
    public enum OmegaResWOType {
        NORMAL = 0,
        CONNECTIVITY_TEST,
        SERVICE_LIST,
        PERF_COUNTER_LIST,
        PROC_LIST,
        EVENTLOG_LIST,
        VIM_COUNTER_LIST
    }
    #endregion OmegaResWOType_Enum

    #region Omega_Test_Status_Enum
    public enum Omega_Test_Status {
        PENDING,
        PROCESSING,
        COMPLETED,
        FAILED
    }
    #endregion Omega_Test_Status_Enum

    #region PAST_UNIT_Enum
    /// <summary>
    /// Used in Property - Evaluation Range -- "Past a Period"
    /// </summary>
    public enum PAST_UNIT
    {
        MINUTE = 0,
        HOUR,
        DAY
    };
    #endregion PAST_UNIT_Enum

    #endregion

    #region Interfaces

    #region IOmegaRulePersisted
    public interface IOmegaRulePerfCompare {
        int getAlgorithm();
        int getCalculation();
        int? getDeltaInterval();
        int? getScale();
        int getCompare();
        int? getValue1();
        int? getValue2();
    }
    #endregion IOmegaRulePersisted

    #endregion

    #region Web Api

    #region LogLineCallback
    /// <summary>
    /// Don't copy logger send to this callback, that might cause slow down, 
    /// Using the line connected and use different thread to do resend
    /// </summary>
    public delegate void LogLineCallback (OmegaErrLevel severity, String message, object data);
    #endregion
    #endregion
}
