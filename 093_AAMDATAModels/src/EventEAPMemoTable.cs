/*
 * Entity row holding memo details for an event instance, such as machine, rule, descriptions,
 * severity and vendor. The row links to its parent EventInstanceTable through mother_uuid, and
 * calculateCheckSum hashes the row's own values.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using RalriTor.Helper;

namespace AAM_DATA.Models
{
    public class EventEAPMemoTable
    {
        [Key]
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }

        public string Machine { get; set; }
        public bool SLA { get; set; }
        public string RuleCategory { get; set; }
        public string Rule { get; set; } // can be multiple % +
        public string Keywords { get; set; }
        public string Application { get; set; }
        public string ShortDescription { get; set; }
        public string LongDescription { get; set; }
        /// <summary>
        /// Nullable, so a memo can be stored without any severity value.
        /// </summary>
        public int? Severity { get; set; }
        public string ConsoleComment { get; set; }
        public string Vendor { get; set; }

        /// <summary>
        /// The parent navigation is resolved through mother_uuid, so setting mother_uuid links this
        /// memo to its event instance.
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
