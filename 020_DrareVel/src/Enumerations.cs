/*
 * Declares shared enumerations and two delegate signatures, grouped by area: printer status, text
 * matching, virtual infrastructure objects, SNMP, reports, maps, logons, SSL requests and
 * timestamp formats. Nothing here holds state or runs logic. Each enum member's integer value
 * comes from its position unless it is assigned explicitly, so reordering or inserting members
 * changes any value held elsewhere as an integer. Several enums carry System.ComponentModel
 * Description attributes, whose text can be read by reflection for display; members without the
 * attribute have no description text.
 */
using System;
using System.ComponentModel;

namespace DrareVel
{
#region PELVATRA UI ENUM

    /// <summary>
    /// NONE is 0, so an unassigned Suspension_Mode field reads as NONE.
    /// </summary>
    public enum Suspension_Mode
    {
        NONE,
        SUSPEND_UTIL,
        SUSPEND_INFINITE,
    }

#endregion PELVATRA UI ENUM



#region Relator enums
    /// <summary>
    /// NO_ERROR is 0 and is therefore the default value. PAUSED and PROCESSING have no Description
    /// attribute, so a description lookup finds no text for them.
    /// </summary>
    public enum PQ_STATUS
    {
        [Description("No Error")]
        NO_ERROR,
        [Description("Printer Error")]
        PRINTER_ERROR,
        [Description("Paper Jammed")]
        PAPER_JAMMED,
        [Description("Out Of Paper")]
        OUT_OF_PAPER,
        [Description("Paper Problem")]
        PAPER_PROBLEM,
        [Description("Output Bin Full")]
        OUTPUT_BIN_FULL,
        [Description("Status Not Available")]
        STATUS_NOT_AVAILABLE,
        [Description("No Toner")]
        NO_TONER,
        [Description("Out Of Memory")]
        OUT_OF_MEMORY,
        [Description("Offline")]
        OFFLINE,
        [Description("Door Open")]
        DOOR_OPEN,
        [Description("Service Required")]
        SERVICE_REQUIRED,
        [Description("Manual Feed Required")]
        MANUAL_FEED_REQUIRED,
        PAUSED,
        PROCESSING,
    }

    public enum RegressionAlgorithm 
    {
        LINEAR,
        POLYNOMIAL
    }

    public enum RelatorTraceLevel 
    {
        NORMAL,
        MEDIUM,
        HIGH,
        DETAILED
    }
#endregion Relator enums

#region Resource type enums
    public enum TextCompare
    {
        TEXT_EXACT,
        TEXT_EMPTY,
        TEXT_WILDCARD,
        TEXT_REGEXP,
    }


    /// <summary>
    /// Values run from MATCH = 0 to ENDS_WITH = 9. STARTS_WITH and ENDS_WITH are appended last, so
    /// the eight earlier members keep their values 0 to 7.
    /// </summary>
    public enum TextCondition
    {
        [Description("Matches")]
        MATCH,
        [Description("Does Not Match")]
        NOT_MATCH,
        [Description("Contains")]
        CONTAINS,
        [Description("Does Not Contain")]
        NOT_CONTAIN,
        [Description("Matches Regular Expression")]
        REGEX_MATCH,
        [Description("Does Not Match Regular Expression")]
        REGEX_NOT_MATCH,
        [Description("Is Empty")]
        IS_EMPTY, 
        [Description("Is Not Empty")]
        IS_NOT_EMPTY
        , [Description("Starts With")] STARTS_WITH // used by the event log formula of 024_BelraVio
        , [Description("Ends With")] ENDS_WITH
    }


    public enum VMObjectType
    {
        [Description("ESX Host")]
        ESX,
        [Description("Virtual Machine")]
        VM,
        [Description("Datacenter")]
        DataCenter,
        [Description("Resource Pool")]
        ResourcePool,
        [Description("Cluster")]
        Cluster,
    }
    /// <summary>
    /// Each explicit value equals its version number, so casting 2 gives SNMPv2c.
    /// default(SnmpVersion) is 0, which matches no named member.
    /// </summary>
    public enum SnmpVersion 
    {
        SNMPv1 = 1,
        SNMPv2c = 2,
        SNMPv3 = 3
    }

    /// <summary>
    /// Normal is 0 and is the default. Text produced by ToString follows the names as written.
    /// </summary>
    public enum SnmpValueDisplayFormat
    {
        Normal,
        Hex,
        Decimal,
        MacAddress,     // octets as hex pairs joined by "-" (196_DalbeVel)
        IPv4Address,    // octets as a dotted decimal address (196_DalbeVel)
    }

#endregion Resource type enums

#region Report related enums
    /// <summary>
    /// The bracketed comments give the column layout of the result each type describes. UNKNOWN is
    /// 0, so an unset value reads as UNKNOWN.
    /// </summary>
    public enum RunSqlType
    {
        UNKNOWN,
        SCALAR,                         // [SCALAR]
        SCALAR_BY_GROUP,                // [GROUP][SCALAR]
        TIMELINE,                       // [TIME][VALUE]
    }


    public enum RunSqlDatabase
    {
        LOCAL,
        AOF,
        SIEM,
    }


    public enum RunSqlDataSource 
    {
        PERF,               // performance database
        BUILT_IN_SQL,       // built-in SQL, such as Workqueue, Workorder, etc.
        CUSTOM_SQL,         // customized SQL elements
    }


    public enum RunSqlDateTime
    {
          FREE,
          MINUTE,
          HOUR,
          DAY,
          MONTH,
          YEAR,
    }


    public enum ReportExportType
    {
        PDF, 
        WORD,
        EXCEL,
        IMAGE,
        XML,
    }


    /// <summary>
    /// Members count from MINUTE = 0 up to YEAR_TO_DATE = 7. Names, including QUATER, are used as
    /// written by ToString and parsing.
    /// </summary>
    public enum REPORT_PAST_UNIT
    {
        MINUTE,
        HOUR,
        DAY,
        WEEK,
        MONTH,
        QUATER,
        YEAR,
        YEAR_TO_DATE
    }

    /// <summary>
    /// These three units share names with the first three REPORT_PAST_UNIT members and have the
    /// same values 0 to 2, but they are separate types.
    /// </summary>
    public enum RESOLUTION_UNIT
    {
        MINUTE,
        HOUR,
        DAY
    }
#endregion Report related enums

#region service management related enums
    public enum StartStopOperation
    {
        RESTART,
        STOP,
        START,
    }
#endregion service management related enums

#region SuperMaps related enums

    public enum SuperMaps_Exclude_Value_Type
    {
        SE_MACHINE,
        SE_RULE,
        SE_RELATOR,
    };

    public enum SuperMaps_Dot_Type
    {
        SE_TYPE_CITY,
        SE_TYPE_MG,
        SE_TYPE_SERVER
    };

    public enum SuperMaps_Dot_Display
    {
        SE_DISPLAY_NONE,
        SE_DISPLAY_LEFT,
        SE_DISPLAY_RIGHT,
        SE_DISPLAY_TOP,
        SE_DISPLAY_BOTTOM
    };

    public enum SuperMaps_Dot_Status
    {
        SE_STATUS_OK,
        SE_STATUS_ANSWERED,
        SE_STATUS_PENDING_HIGH,
        SE_STATUS_PENDING_MEDIUM,
        SE_STATUS_PENDING_LOW,
        SE_STATUS_SUSPEND,
        SE_STATUS_NOT_IN_CMDBX
    };

#endregion SuperMaps related enums

#region SwitchRuleMgr enums
    /// <summary>
    /// PENDING is 0, so an unassigned status reads as PENDING.
    /// </summary>
    public enum WEBAPI_WO_Status
    {
        PENDING,
        PROCESSING,
        COMPLETED,
        FAILED,
    }
#endregion SwitchRuleMgr enums

#region Daughter Control enum
    /// <summary>
    /// The lowercase members uid, manual and noshell have values 3, 4 and 5, and ToString returns
    /// them in lowercase exactly as written.
    /// </summary>
    public enum UnixLogonOption
    {
        LOGON_PSWD,     // logon by userID/password
        KB_INTERACTIVE, // logon by userID/password, with "Keyboard Interactive" logon ability
        PPK,            // logon by public/private key pair
        uid, manual, noshell  // CMDB-X logon options
    }
#endregion Daughter Control enum

#region SQL logon enum

    /// <summary>
    /// For SQLSERVER, ADPASS and ADINTEGRATE, ToString and the Description text are the same. For
    /// msi they differ: ToString gives "msi" while the Description gives "MSI".
    /// </summary>
    public enum SQLMILogonOption
    {
        [Description("SQLSERVER")]
        SQLSERVER,        
        [Description("ADPASS")]
        ADPASS,                    
        [Description("ADINTEGRATE")]
        ADINTEGRATE,
        [Description("MSI")]
        msi
    }

#endregion SQL logon enum

#region Daughter process delegates
    /// <summary>
    /// The delegate takes no arguments and returns nothing, so any parameterless void method fits
    /// it.
    /// </summary>
    public delegate void StartDaughterProcess();
    /// <summary>
    /// The int argument is a count of seconds.
    /// </summary>
    public delegate void StopDaughterProcess(int PauseSecondsBeforeRestart);
#endregion Daughter process delegates

#region SSL Related Enums
    /// <summary>
    /// The default value 0 is OK rather than UNKNOWN, so an unassigned status reads as success.
    /// Integers 4 to 9997 have no name, and casting one of them yields an unnamed value.
    /// </summary>
    public enum SSLClientStatus
    {
        UNKNOWN = -1,
        OK = 0,
        WAIT_XFER = 1,
        FILE_XFER = 2,
        DOWNLOAD_FAILED = 3,

        BAD_REQ = 9998,
        EXCEPTION = 9999
    };

    /// <summary>
    /// Only NONE is set explicitly to 0. The rest count up from it: GetEngineList is 1,
    /// DownloadWOZip is 9 and LogUserEvent is 22. Inserting a member anywhere but the end shifts
    /// the values of every member after it.
    /// </summary>
    public enum SSLServerRequest
    {
        NONE = 0,
        GetEngineList,
        IsMotherEngine,
        UploadPayload,
        DownloadWO,
        DownloadUpgradePackage,
        DownloadControlInfo,
        UploadWRZip,
        DownloadUserRequestWOZip,
        DownloadWOZip,
        UploadDaughterRuntimeData,
        UploadAAMWO,
        DownloadAAMWR,
        DeleteEngine,
        TestResolved,
        UploadArchiveData,
        EngineExist,
        MailXml,
        UploadWaterfall,
        DownloadResource,
        UploadResource,
        DaughterCluster,
        LogUserEvent
    };
#endregion SSL Related Enums

#region SystemManager Related Enums
    public enum SystemWorkingMode
    {
        NORMAL,
        SUSPEND,
        TRIAL,
    }

    /// <summary>
    /// TSFMT_const is -1, and the rest count up from TSFMT_yyyy = 0 to TSFMT_TZ = 28. For each
    /// letter the longer forms come before the shorter ones, for example yyyy = 0, yy = 15 and y =
    /// 23.
    /// </summary>
    public enum TSFormatElementType
    {
        TSFMT_const = -1,
        TSFMT_yyyy = 0,
        TSFMT_MMMM,
        TSFMT_dddd,
        TSFMT_MMM,
        TSFMT_ddd,
        TSFMT_mms,
        TSFMT_hh,
        TSFMT_HH,
        TSFMT_mm,
        TSFMT_ss,
        TSFMT_nn,
        TSFMT_tt,
        TSFMT_dd,
        TSFMT_sd,
        TSFMT_MM,
        TSFMT_yy,
        TSFMT_h,
        TSFMT_H,
        TSFMT_m,
        TSFMT_s,
        TSFMT_t,
        TSFMT_d,
        TSFMT_M,
        TSFMT_y,
        TSFMT_Wildcard,
        TSFMT_NONE,             // not a timestamp character, "-", ":", etc.
        TSFMT_sh,               // equivalent to "s" + "h"
        TSFMT_sH,               // equivalent to "s" + "H"
        TSFMT_TZ,               // time Zone
    }
#endregion SystemManager Related Enums

#region SystemSetting Related Enums

    /// <summary>
    /// SQLServer is 0 and is the default value.
    /// </summary>
    public enum SQLType
    {
        SQLServer,
        SQLServerCompact,
        SQLite,
        MYSQL,
    };

#endregion SystemSetting Related Enums
}
