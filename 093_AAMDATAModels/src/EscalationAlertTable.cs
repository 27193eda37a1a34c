/*
 * Maps one escalation alert entry attached to an event instance through mother_uuid. It holds a
 * UTC next fire time, the alert name with two parameters, an optional time window with a bUseUtc
 * flag, bFireLater, a calendar and an optional RepeatMinutes. It declares no child collections,
 * and its checksum passes null as the child list.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using RalriTor.Helper;

namespace AAM_DATA.Models
{
    public class EscalationAlertTable
    {
        [Key]
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }

        public DateTime NextFireTimeUtc { get; set; }
        public string AlertName { get; set; }
        public string Parameter_1 { get; set; }
        public string Parameter_2 { get; set; }
        /// <summary>
        /// bWithinTimeRange, StartTime and EndTime are all nullable, so a row may leave the window
        /// unset.
        /// </summary>
        public bool? bWithinTimeRange { get; set; }
        public DateTime? StartTime { get; set; }
        public DateTime? EndTime { get; set; }
        public bool bUseUtc { get; set; }
        public bool bFireLater { get; set; }
        public string Calendar { get; set; }
        public int? RepeatMinutes { get; set; }

        [ForeignKey("mother_uuid")]
        public virtual EventInstanceTable parent { get; set; }

        /// <summary>
        /// Returns own record hash only (no children)
        /// </summary>
        /// <returns></returns>
        public string calculateCheckSum()
        {
            return Utilities.calculateCheckSum(this, null);
        }
    }
}
