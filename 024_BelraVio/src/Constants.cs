/*
 * Holds the fixed uppercase type identifiers for the rule kinds and two enumerations for event log
 * handling. Nothing here has behavior beyond constant values.
 */
namespace BelraVio
{
    public static class Constants
    {
        public const string RuleWindowsComplianceTypeString = "WINDOWSCOMPLIANCE";
        public const string RuleWindowsEventLogTypeString = "WINDOWSEVENTLOG";
        public const string RuleWindowsFileLogTypeString = "WINDOWSFILELOG";
        public const string RuleLINUXUnixFileLogTypeString = "LINUXUNIXFILELOG";
        public const string RuleSYSLOGTypeString = "SYSLOG";
        public const string RuleSQLServerLogTypeString = "SQLSERVERLOG";
        public const string RuleMicrosoft365AuditLogTypeString = "MICROSOFT365AUDITLOG";
        public const string RuleWindowsNetworkShareTypeString = "WINDOWSNETWORKSHARE";
        public const string RuleVMwareLogTypeString = "VMWARELOG";

        public const string RuleVMwareEventTypeString = "VMWAREEVENT";

    }

    /// <summary>
    /// The non-zero values are distinct powers of two, so members can be OR-ed: EventSegmentSource
    /// | EventSegmentText gives 6, and 0 means no segment.
    /// </summary>
    public enum EventSegmentType
    {
        NoEventSegment = 0,
        EventSegmentCategory = 1,
        EventSegmentSource = 2,
        EventSegmentText = 4,
        EventSegmentUser = 8,
        EventSegmentUserData = 16

    }

    /// <summary>
    /// The values run 0 to 2 in sequence and are not bit flags, so OR-ing them collides: ID |
    /// CONTENT equals CONTENT.
    /// </summary>
    public enum EventLogLogicType
    {
        ID = 0,
        CONTENT = 1,
        TIME = 2

    }
}
