/*
 * Holds one archived event as flat properties: its identity, the machine and rule it came from,
 * priority and status codes, descriptions, and the alert, record, fire and answer times in UTC.
 */
using AAMCommon;
using System;

namespace AAMWebApiData
{
	public class AAMWebApiArchiveEvent
	{
        public Guid uuid{get;set;}
        public string Relator {get;set;}
        public string Machine { get; set; }
        public string RuleCategory { get; set; }
        public string Rule { get; set; }
        public string Keywords { get; set; }
        /// <summary>
        /// Priority and Status are plain ints here, not enums, so any integer value passes through
        /// as given.
        /// </summary>
        public int Priority { get; set; }
        public string CustomPriorityText { get; set; }
        public string Application { get; set; }

        public string Scheduler { get; set; }
        public string Engine { get; set; }

        public DateTime AlertTimeUtc { get; set; }
        public DateTime RecordTimeUtc { get; set; }


		public string ShortDescription { get; set; }
		public string LongDescription { get; set; }
        /// <summary>
        /// Severity, AnswerTimeUtc and AlertFireTimeUtc are nullable, so null means no value, which
        /// is distinct from zero or DateTime.MinValue.
        /// </summary>
        public System.Nullable<int> Severity { get; set; }
        public string ConsoleComment { get; set; }
        public int Status { get; set; }
		public string AlertMemo { get; set; }
		public System.Nullable<DateTime> AnswerTimeUtc { get; set; }
		public string Memo { get; set; }
		public string Operator { get; set; }
		public System.Nullable<DateTime> AlertFireTimeUtc {get;set;}
        public string Vendor { get; set; }
        public string Tags { get; set; }
    }
}
