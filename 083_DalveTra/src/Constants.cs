using System;

namespace DalveTra
{
    public static class Constants
    {
        public const string PelvatraSIEMMainEventName = @"Global\ZenteVelSharp"; // MUST be less than 260 chars
        public const string PelvatraSIEMPurgeEventName = @"Global\SIMPurgeSharp"; // MUST be less than 260 chars
        public const string PelvatraSIEMPurgeMutx = @"Global\SIEMPurgeMutx";
        public const string SIEMSvcLogFile = "PelvatraSIEMComplete_Svc_Log.txt";

        public const string PolicyTaskName = "Policy Task";

        public static Guid PolicyTypeString = new Guid("2753bc26-b761-40b3-b887-88e916ff5182");
        // These GUIDs are found in Asset Console Policy Core Panel Strings
        public static Guid uuidLogonSuccessPerMinute = new Guid("38d45524-14f8-4698-ae51-5ed17988b6c0");
        public static Guid uuidLogonSuccessTypePerMinute = new Guid("a10fd7d7-24a3-4175-a5ed-c6a836b520a6");
        public static Guid uuidLogonFailurePerMinute = new Guid("8dc98429-867c-4307-a452-378a192890ad");
        public static Guid uuidADLogonSuccessPerMinute = new Guid("47b1797d-8d63-4e75-85a0-6245f98aa0af");
        public static Guid uuidADLogonFailurePerMinute = new Guid("7bee1ee9-0e7d-43ac-9602-259113267f3f");
        public static Guid uuidADLogonSuccessUserPerMinute = new Guid("ae272127-aaa0-4b4f-bdf0-baa4e0e29c27");

        public static Guid uuidFileOperation = new Guid("10b0c337-64e9-43c3-8855-e28c6a783c96");
        public static Guid uuidBruteForceAttackInteractiveWindows = new Guid("0b3bded1-800e-44eb-9bc8-9a12d305d0be");
        public static Guid uuidBruteForceAttackKerberos = new Guid("c4b8f423-4a04-45a7-99bc-b5a6f0839bdd");
        public static Guid uuidBruteForceAttackUnix = new Guid("1444a485-8f68-460c-b68e-da7e6da427bb");
        public static Guid uuidBruteForceAttackAzure = new Guid("afbee1f5-6b1b-4ece-9b85-206d3194b7d5");
        public static Guid uuidRansomware = new Guid("efd6acf1-0409-49bc-82dc-1414630bc3a8");
        public static Guid uuidInsider = new Guid("9ac7987c-0d4a-4ab6-886a-3c7ccdd4bb4d");
        public static Guid uuidUnscheduledSQLBackup = new Guid("ff3fa107-9432-4619-adea-786be20ca339");
        public static Guid uuidCriticalMachine = new Guid("2e5ca974-0924-4e24-b028-a60f75759f02");


        // uuid GUIDs for new TSRP policy type, "Short live account".
        // These GUIDs can be found in file SIEM_backoffice/Policy/source/panel/special/short_lived_account_alert.js.
        public static Guid uuidShortLiveAccount = new Guid("e9719e58-727d-4a47-a0d8-b3192c810887");
        // uuid GUIDs for new TSRP policy type,"Lock account to early and not unlock on time".
        // These GUIDs can be found in file SIEM_backoffice/Policy/source/panel/special/lock_account_alert.js.
        public static Guid uuidLockAccount = new Guid("73b9ae88-24dc-43e8-833e-623770e2e78b");
        // uuid GUIDs for new TSRP policy type,"Domain policy changes".
        // These GUIDs can be found in file SIEM_backoffice/Policy/source/panel/special/domain_policy_changes.js.
        public static Guid uuidDomainPolicyChanges = new Guid("fe6dbd5c-7f4e-4d64-af58-3b075ff36646");
        // uuid GUIDs for new TSRP policy type,"Audit policy changes".
        // These GUIDs can be found in file SIEM_backoffice/Policy/source/panel/special/audit_policy_changes.js.
        public static Guid uuidAuditPolicyChanges = new Guid("2fb5db36-61d5-4fc3-a069-7cae520a4b96");

        public const string defaultDataStore = "DEFAULT_REPOSITORY";
        public const string defaultRetainDays = "DEFAULT_RETAIN_DAYS";
        public const string defaultLta = "DEFAULT_LTA";
        public const string defaultLtaRetainDays = "DEFAULT_LTA_RETAIN_DAYS";
        public const string DefaultDefaultDataStore = "AR_DEMO";
        public const int DefaultDefaultRetainDays = 0;
        public const int DefaultDefaultLtaRetainDays = 365;
        public const string bcpRowCountThresholdInfo = "BCP_BATCH_SIZE";
        public const string bcpRowAgeThresholdInfo = "BCP_BATCH_AGE";
        public const string bcpRawRowAgeThresholdInfo = "BCP_RAW_BATCH_AGE";
        public const string sqlBatchUpdateSize = "SQL_UPDATE_BATCH_SIZE";
        public const string sqlBcpTimeout = "SQL_BCP_TIMEOUT";
        public const string startWorkHours = "WORKHOURS_START";
        public const string endWorkHours = "WORKHOURS_END";

        public const int DefaultBcpTimeout = 120;
        public const int MaxBcpTimeout = 300;
        public const int MinBcpTimeout = 60;
        public const int DefaultBcpRowCountThreshold = 5000;
        public const int DefaultBcpRowAgeThreshold = 300;
        public const int DefaultBcpRawRowAgeThreshold = 30;
        public const int DefaultBatchRowCountThreshold = 100;
        public const int DefaultUpdateBatchSize = 100;

        public const string queueWarnLimit = "QUEUE_WARN_LIMIT";
        public const int DefaultLongQueueLimit = 1000;

        public const string logicParamTimeLimitMinutes = "Time Limit (Minutes)";
        public const string logicParamLogonFailureCount = "Logon Failure Count";
        public const string logicParamFileChangeCount = "File Modification Count";
        public const string logicParamFileDeleteCount = "File Deletion Count";
        public const string logicParamStartTime = "Start Time";
        public const string logicParamEndTime = "End Time";
        public const string logicParamCalendar = "Calendar";
        public const string logicParamChangeCount = "Change Count";
        public const string logicParamWorkHourStart = "Work Hour Start";
        public const string logicParamWorkHourEnd = "Work Hour End";

        public const string SIEMPurgeProcess = "PrivaNo.exe";
    }

    public class SIEMLogicParam
    {
        public string name { get; set; }
        public string value { get; set; }
    }

    public enum DS_SAVERAW
    {
        SAVE_RAW_NONE,		        // Does not store raw events.
        SAVE_RAW_DATABASE,	        // Stores raw events into the MS SQL "raw" table.
        SAVE_RAW_FILESYSTEM         // Stores raw events to a file.  Send the name of the file to the client.
    }
}
