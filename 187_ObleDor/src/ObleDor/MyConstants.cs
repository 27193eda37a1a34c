/*
 * Shared numeric codes used by the event-log reader. The EVENTLOG_* values are the severity codes
 * that RawWinEvent.EventSeverityText and GetSummary map to text. They sit beside file-action
 * codes, event-combining modes and archive limits. The file also holds an OS-generation enum and
 * two predicate delegates that decide per event whether to handle it or fetch its body.
 */
using System;

namespace ObleDor
{
    #region MyConstants
    public static class Constants
    {
        /// <summary>
        /// Success is 0; the other severity codes are distinct powers of two, and the EventSeverity
        /// enum uses the same numbers.
        /// </summary>
        public const Int32 EVENTLOG_SUCCESS = 0;
        public const Int32 EVENTLOG_ERROR_TYPE = 1;
        public const Int32 EVENTLOG_WARNING_TYPE = 2;
        public const Int32 EVENTLOG_INFORMATION_TYPE = 4;
        public const Int32 EVENTLOG_AUDIT_SUCCESS = 8;
        public const Int32 EVENTLOG_AUDIT_FAILURE = 16;
        public const Int32 EVENTLOG_CRITICAL_TYPE = 32;
        public const Int32 FILE_ACTION_ADDED = 0X00000001;
        public const Int32 FILE_ACTION_REMOVED = 0X00000002;
        public const Int32 FILE_ACTION_MODIFIED = 0X00000003;
        public const Int32 FILE_ACTION_RENAMED_OLD_NAME = 0X00000004;
        public const Int32 FILE_ACTION_RENAMED_NEW_NAME = 0X00000005;
        public const Int32 COMBINE_LOG_EVENTS_NONE = 0;
        public const Int32 COMBINE_LOG_EVENTS_SIMPLE = 1;
        public const Int32 COMBINE_LOG_EVENTS_WITH_DETAIL = 2;
        public const Int32 LOG_ARCHIVE_LIMIT = 1000;
        public const Int32 LOG_ARCHIVE_BATCH_LIMIT = 3000;
        public const Int32 EVTLOG_RECORD_ID_CUTOFF = 100;              // we must be close enough when we resume via intermittent connection
    }
    /// <summary>
    /// GlobalVariables.DetermineOSVer picks a member by major version: below 6 gives W2003, 10 or
    /// above gives W2016, anything else gives W2008.
    /// </summary>
    internal enum RawWinEventOsVer
    {
        W2003,
        W2008,
        W2016
    }
    #endregion

    #region Plugin's internal definition
    public delegate Boolean RequireEventBody(int EventId, int EventSeverity, string EventCategory, string EventSource, string EventUser, string[] UserData);
    public delegate bool ShouldHandleEvent(RawWinEvent wevt);
    #endregion
}
