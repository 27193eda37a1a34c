using DrareVel;
using System;
using System.Collections.Generic;

namespace ATMCommon
{
    public static class Constants
    {
        /*****************************
        * @section Constants
        *****************************/

        // Constants for Service, Event and Mutex
        public const String ATMServiceEvent = "Global\\ATMServiceSharp";
        public const String ATMServiceName = "ATMService";
        public const String ATMDisplayName = "Pelvatra Topology Manager";
        public const String ATMDescription = "Discover and display network topology";
        public const String ATMMutex = "Global\\ATMMutex";
        public const String ATMWebApiMutex = "Global\\ATMWebApiMutex";
        public const String ATMEngineEventName = "Global\\ATMEngineSharp";
        public const String ATMApiEventName = "Global\\ATMApiSharp";
        public const String ATMInactiveEventName = "Global\\ATM_Engine_Inactive";
        public const String ATMSqlEventName = "Global\\ATM_Sql_Failure";

        /// <summary>
        /// This event triggers when the client starts. It indicates that the WebApi should start.
        /// The WebApi then opens a new JobObject for NGinx.
        /// </summary>
        public const String ATMWebApiEventName = "Global\\ATMWebApiSharp";

        // Constants for Folder, Share and Registry Hive
        public const String ATMFolder = "PelvatraTopologyManager";
        public const String ATMShare = "ATM";
        public const String ATMRegHiveKey = "PELVATRA_TOPOLOGY_MANAGER";
        public const String ATMRegHive = @"Software\Pelvatra\" + ATMRegHiveKey;

        // Your install scripts MUST update this if the ProductId changes or do not generate a new ProductId for subsequent releases.
        // New ProductIds generate failure to uninstall since the MSI cannot find the previous version.
        public const String UninstallProductId = "{41F3102E-63B2-4ABB-99C5-1F43204A44EE}";

        // Default Constants
        public const int DefaultWebApiPort = 6200;
        public const String ATMEngineString = "Pelvatra Topology Manager";
        public const String ATMWOPrefix = "ATMWebApi_";
        public const String ATMProcess = "ATM.exe";
        public const String NGINXProcess = "nginx.exe";

        // Executables
        public const String ATMOldSvcExe = "ATMWebApi.exe";
        public const String ATMSvcExe = "ATMSvc.exe";
        public const String ATMWebApiExe = "ATMMain.exe";
        public const String ATMExportExe = "ATMDeviceExport.exe";

        public const String ATMSvcLogFile = "ATMSvc_Log.txt";


        /*****************
        * @section Events
        ******************/
        public const String eventDeviceOffline = "Device Offline";
        public const String eventPortDown = "Port Down";
        public const String eventNewDevice = "Found New Device";
        public const String eventNewConnection = "New Connection";
        public const String eventLostConnection = "Disconnected";

        /*************************
        * @section RuntimeSetting
        **************************/
        public static Guid FixNeighborTaskUuid = new Guid("4ce9059b-c079-4432-a457-508627ef8715");

        // Locks
        public const String lockUpdateStatus = "CLUCSTER_LOCK_UPDATE_STATUS";
        public const String lockScanParameters = "CLUCSTER_LOCK_SCAN_PARAMETERS";

        // Runtime Information
        public const String lastRTTestInfo = "LAST_RUNTIME_TEST";
        public const String lastRTCheckSumInfo = "LAST_RUNTIME_DATA";

        // MRK file
        public const String mrkInfraPath = "MRK.json";
        public const int mrkRetireMinutes = 15;

        // DB column names
        public const String LastStatusUpdateTime = "LAST_STATUS_UPDATE_TIME";
        public const String LastCriticalStatusUpdateTime = "LAST_CRITICAL_STATUS_UPDATE_TIME";
        public const String LastScanTimePrefix = "LAST_SCAN_TIME_";

        // SNMP Settings
        public const String workerThreadLimit = "Worker Thread Limit";
		public const int DefaultThreadLimit = 100;
        public const int MaxThreadLimit = 128;
        public const int MinThreadLimit = 1;

        public const String SnmpRetry = "SNMP Retry";
        public const int DefaultSnmpRetry = 1;
        public const int MaxSnmpRetry = 3;

        public const String SnmpTimeout = "SNMP Timeout";
        public const int DefaultSnmpTimeout = 1;
        public const int MaxSnmpTimeout = 10;

        public const String UpdateStatusDefaultInterval = "Status Update Default Interval";
        public const String UpdateStatusCriticalInterval = "Status Update Critical Interval";
        public const int DefaultUpdateStatusInterval = 300;
        public const int DefaultUpdateStatusCriticalInterval = 60;
        public const int MaxUpdateStatusInterval = 600;
        public const int MinUpdateStatusInterval = 10;

        // Alert Settings
        public const String AlertOnDownDevice = "Alert On Down Device";
        public const String AlertOnDownPort = "Alert On Down Port";
        public const String AlertOnNeighborLoss = "Alert On Neighbor Loss";
        public const String AlertOnNewDevice = "Alert On New Device";

        public const String ConsoleJsonOutputSeparator = "******************** Start Json Output *************************";

        public static string GetPortName(string ifindex, string ifname, string port)
        {
            return !String.IsNullOrEmpty(ifname) ? ifname : (!String.IsNullOrEmpty(port) ? $"PORT#{port}" : $"IFINDEX#{ifindex}");
        }
        // SAAS Licensing
        public const String LicenseCheckInterval = "License Check Interval";
        public const int DefaultLicenseCheckInterval = 30;
        public const int MaxLicenseCheckInterval = 60 * 12;
        public const int MinLicenseCheckInterval = 1;

        // Ping non-switch IP
        public const String PingNoSwitchIP = "Ping Non-Switch IP";

        public const int DefaultCacheRetireTime = 180;
        public const int DefaultClusterLockStaleMinutes = 5;
        public const int MaxAllowedUsageDays = 30;
    }

    public class TaskResultStatus
    {
        public WEBAPI_WO_Status status { get; set; }

        /// <summary>
        /// Mostly used for saving the additional output from a task, such as output file path, info message or error message.
        /// </summary>
        public List<string> messages { get; set; } = new List<string>();
    }
}
