/*
 * Holds a reduced archived event that has the identifying, priority, status, time, vendor and tag
 * fields of AAMWebApiArchiveEvent. It has no long description, memos, operator, rule category,
 * keywords, engine or scheduler.
 */
using AAMCommon;
using System;

namespace AAMWebApiData
{
    public class AAMWebApiShortArchiveEvent
    {
        public Guid uuid { get; set; }
        public string Relator { get; set; }
        public string Machine { get; set; }
        public string Rule { get; set; }
        /// <summary>
        /// Priority and Status are ints, the same types as in the full archive event.
        /// </summary>
        public int Priority { get; set; }
        public string CustomPriorityText { get; set; }
        public string Application { get; set;}
        public DateTime AlertTimeUtc { get; set; }
        public string ShortDescription { get; set; }
        public int Status { get; set; }
        public System.Nullable<DateTime> AnswerTimeUtc { get; set; }
        public System.Nullable<DateTime> AlertFireTimeUtc { get; set; }
        public string Vendor { get; set; }
        public string Tags { get; set; }
    }
}
