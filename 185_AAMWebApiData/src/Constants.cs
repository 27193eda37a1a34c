// Common constants for use by a variety of AAM code.
namespace AAMWebApiData
{
    /// <summary>
    /// Constants used in AAM.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// The string form of the type of ServiceNow alert actions
        /// </summary>
        public const string AlertServiceNowTypeString = "SERVICENOW";

        /// <summary>
        /// The string form of the type of Service Manager alert actions
        /// </summary>
        public const string AlertServiceManagerTypeString = "SERVICEMANAGER";

        /// <summary>
        /// The string form of the type of OpsGenie alert actions
        /// </summary>
        public const string AlertOpsGenieTypeString = "OPSGENIE";

        /// <summary>
        /// The string form of the type of BEEP alert actions.
        /// </summary>
        public const string AlertBeepTypeString = "BEEP";

        /// <summary>
        /// The string form of the type of E-Mail alert action.
        /// </summary>
        public const string AlertEmailTypeString = "EMAIL";

        /// <summary>
        /// The string form of the type of MS Teams alert action.
        /// </summary>
        public const string AlertTeamsTypeString = "TEAMS";

        /// <summary>
        /// The string form of the type of Messenger alert action.
        /// </summary>
        public const string AlertMsgTypeString = "MESSAGE";

        /// <summary>
        /// The string form of the type of Reboot alert action.
        /// </summary>
        public const string AlertRebootTypeString = "REBOOT";

        /// <summary>
        /// The string form of the type of SNMP v1 or v2 alert action.
        /// </summary>
        public const string AlertSnmpTypeString = "SNMP";

        /// <summary>
        /// The string form of the type of Command Line alert action.
        /// </summary>
        public const string AlertCommandTypeString = "COMMAND";

        /// <summary>
        /// The string form of the type of Execute SQL alert action.
        /// </summary>
        public const string AlertSqlTypeString = "SQL";

        /// <summary>
        /// The string form of the type of Service alert action.
        /// </summary>
        public const string AlertServiceTypeString = "SERVICE";

        /// <summary>
        /// The string form of the type of SMS alert action.
        /// </summary>
        public const string AlertSmsTypeString = "SMS";

        /// <summary>
        /// The string form of the type of UNIX alert action.
        /// </summary>
        public const string AlertUnixTypeString = "UNIX";

        /// <summary>
        /// The string form of the type of Solaris alert action.
        /// </summary>
        public const string AlertSolarisTypeString = "SUNOS";

        /// <summary>
        /// The string form of the type of AIX alert action.
        /// </summary>
        public const string AlertAIXTypeString = "AIX";

        /// <summary>
        /// The string form of the type of HP UX alert action.
        /// </summary>
        public const string AlertHPUXTypeString = "HPUX";

        /// <summary>
        /// The string form of the type of SCO UNIX alert action.
        /// </summary>
        public const string AlertSCOTypeString = "SCO";

        /// <summary>
        /// The string form of the type of Linux alert action.
        /// </summary>
        public const string AlertLinuxTypeString = "LINUX";

        /// <summary>
        /// The string form of the type of WMI alert action.
        /// </summary>
        public const string AlertWmiTypeString = "WMI";

        /// <summary>
        /// The string form of the type of Help Desk alert action.
        /// </summary>
        public const string AlertHelpDeskTypeString = "HELPDESK";

        /// <summary>
        /// The string form of the type of Event Log alert action.
        /// </summary>
        public const string AlertEventLogTypeString = "EVENTLOG";

        /// <summary>
        /// The string form of the type of iSeries alert action.
        /// </summary>
        public const string AlertiSeriesTypeString = "ISERIES";

        /// <summary>
        /// The string form of the type of PowerShell Invoke-Command alert action.
        /// </summary>
        public const string AlertPsTypeString = "PS";

        /// <summary>
        /// The string form of the type of Twitter alert action.
        /// </summary>
        public const string AlertTwitterTypeString = "TWEET";
    }
}
