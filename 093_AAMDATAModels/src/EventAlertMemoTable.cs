/*
 * Records one alert entry under an event instance: the alert name, a required UTC submit time and
 * a nullable UTC fire time, an integer fire status, escalation and resolved flags, and a memo.
 * Like the other instance child rows, it links to its parent through mother_uuid and hashes itself
 * with a null child list.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using RalriTor.Helper;

namespace AAM_DATA.Models
{
    public class EventAlertMemoTable
    {
        [Key]
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }

        public string AlertName { get; set; }
        public DateTime AlertSubmitTimeUtc { get; set; }
        public DateTime? AlertFireTimeUtc { get; set; }
        public int AlertFireStatus { get; set; }
        public bool bEscalation { get; set; }
        public bool bResolved { get; set; }
        public string Memo { get; set; }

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
