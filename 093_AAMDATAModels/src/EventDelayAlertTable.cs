/*
 * Entity row for an alert tied to an event instance. mother_uuid links it to its parent
 * EventInstanceTable, and NextTestTimeUtc, AlertName and two free-form parameters describe when
 * and what to test; calculateCheckSum hashes the row's own values.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using RalriTor.Helper;

namespace AAM_DATA.Models
{
    public class EventDelayAlertTable
    {
        [Key]
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }

        public DateTime NextTestTimeUtc { get; set; }
        public string AlertName { get; set; }
        public string Parameter_1 { get; set; }
        public string Parameter_2 { get; set; }

        /// <summary>
        /// The parent navigation is resolved through mother_uuid, so setting mother_uuid is what
        /// links this row to its event instance.
        /// </summary>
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
