/*
 * Maps the top-level event console row: source names, rule and keyword text, UTC timestamps,
 * priority, status and answer state, and ids for external tickets and messages. It owns keyword,
 * instance and user memo collections, and calculateCheckSum folds their checksums into its own;
 * each instance's checksum already covers that instance's child rows. It reports a standard header
 * but no lock, matching the record_header property it declares and the lock property it lacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalriTor.Helper;

namespace AAM_DATA.Models
{
    public class EventConsoleTable : RalriTor.COPIA_Object
    {
        public Guid uuid { get; set; }
        public string Relator { get; set; }
        public string Machine { get; set; }

        public string TZ { get; set; }
        public bool bNoDST { get; set; }
        public int? TZUtcDiff { get; set; }
        public string RuleCategory { get; set; }
        public string Category { get; set; }
        public string Subategory { get; set; }
        public string Rule { get; set; } // actually can contain multiple rules
        public string RuleDescription { get; set; }
        public string Port { get; set; }
        public string Service { get; set; }
        public bool Fire_Individual { get; set; }
        public string Keyword { get; set; } // can contain multiple
        public string Application { get; set; }

        /// <summary>
        /// Logically equals to latest event record plus pending alert if exists
        /// </summary>
        public DateTime LatestAlertTimeUtc { get; set; }
        /// <summary>
        /// Logically equals the time when latest event occured, including all occurrences; also applies to cleared event
        /// </summary>
        public DateTime LatestRecordTimeUtc { get; set; }
        /// <summary>
        /// Logically equals to the latest firing time of any alert.
        /// </summary>
        public DateTime? LatestAlertFireTimeUtc { get; set; }
        /// <summary>
        /// *logically equals to matest status change time of any instance or occurrence, including clearing event
        /// </summary>
        public DateTime LatestStatusChangeTimeUtc { get; set; }
        /// <summary>
        /// The time when latest issue is being identified
        /// </summary>
        public DateTime LatestIssueTimeUtc { get; set; }

        public int Priority { get; set; }
        public string CustomPriorityText { get; set; }
        public string ShortDescription { get; set; }
        public string LongDescription { get; set; }
        public int? Severity { get; set; }
        public string ConsoleComment { get; set; }
        public int Status { get; set; }
        public bool ResetOccurWhenAnswer { get; set; }
        public DateTime? AnswerTimeUtc { get; set; }
        public DateTime? MaintenanceUntilTimeUtc { get; set; }
        public string Url { get; set; }
        public string Runbook { get; set; }
        public string AGScheduleTimezone { get; set; }
        public string AGMonitoringGroup { get; set; }
        public string Scheduler { get; set; }
        public string Executor { get; set; }
        public string Vendor { get; set; }
        /// <summary>
        /// This count is stored as its own column; nothing in this class derives it from
        /// eventinstances.
        /// </summary>
        public int PendingInstanceCount { get; set; }

        // for solution use (not workflow)
        public string RemedyEntryId { get; set; }

        public string TeamsMessageId { get; set; }
        public string TeamId { get; set; }
        public string ChannelId { get; set; }
        public string TeamsReplyUrl { get; set; }

        public string ServiceNowEntryId { get; set; }
        public string ServiceNowIncidentNumber { get; set; }
        public string ServiceNowExtra { get; set; }

        public string OpsGenieEntryId { get; set; }
        public string OpsGenieEntryAlias { get; set; }
        public string OpsGenieExtra { get; set; }

        public string ServiceManagerEntryId { get; set; }

        public byte[] RowVersion { get; set; }

        /// <summary>
        /// These collections are virtual so Entity Framework proxies can lazy-load them when that
        /// is enabled. If so, enumerating them in calculateCheckSum can issue queries; any
        /// collection left null is skipped.
        /// </summary>
        public virtual ICollection<EventKeywordTable> eventkeywords { get; set; }
        public virtual ICollection<EventInstanceTable> eventinstances { get; set; }
        public virtual ICollection<EventUserMemoTable> eventusermemos { get; set; }

        /// <summary>
        /// Combined hash of its record and all children records
        /// </summary>
        /// <returns></returns>
        public string calculateCheckSum()
        {
            // Gathers child hashes in a fixed order: keywords, then instances, then user memos,
            // each in enumeration order. For example, two keywords, one instance and a null memo
            // collection give three entries: keyword, keyword, instance. The instance entry
            // already includes that instance's memo and escalation rows.
            List<string> childCheckSums = new List<string>();
            // A null collection adds nothing, so a row with no loaded children is hashed with an
            // empty list, the same as with empty collections.
            if (eventkeywords != null)
            {
                foreach (EventKeywordTable table in eventkeywords)
                {
                    childCheckSums.Add(table.calculateCheckSum());
                }
            }
            if (eventinstances != null)
            {
                foreach (EventInstanceTable table in eventinstances)
                {
                    childCheckSums.Add(table.calculateCheckSum());
                }
            }
            if (eventusermemos != null)
            {
                foreach (EventUserMemoTable table in eventusermemos)
                {
                    childCheckSums.Add(table.calculateCheckSum());
                }
            }

            // Goes through the virtual hook instead of calling the helper directly, so an override
            // can change how this row is combined with the gathered list.
            return calculateCheckSumHelper(childCheckSums);
        }

        /// <summary>
        /// Default hook: passes this row and the gathered child checksums to the shared helper.
        /// </summary>
        protected virtual string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum(this, childCheckSums);
        }

        public bool UseBigIntId()
        {
            return false;
        }

        public bool StandardHeaderSupported()
        {
            return true;
        }

        /// <summary>
        /// Returns false, and the class declares no record_lock; AlertTable returns true and
        /// declares one.
        /// </summary>
        public bool LockSupported()
        {
            return false;
        }

        /// <summary>
        /// Returns an empty array, so no property names are reported as unique keys for console
        /// rows.
        /// </summary>
        public string[] GetUniqueKeys()
        {
            List<string> list = new List<string>();
            return list.ToArray();
        }

        /// <summary>
        /// Initialised at construction, so a new instance never starts with a null header; this
        /// matches StandardHeaderSupported returning true.
        /// </summary>
        public STHeader record_header { get; set; } = new STHeader();
    }
}
