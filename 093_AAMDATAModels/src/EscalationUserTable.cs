/*
 * Maps one user entry, an integer Type and a User string, under an event instance, linked through
 * mother_uuid to the parent navigation. The checksum call passes null as the child list, so only
 * this row is handed to the helper.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using RalriTor.Helper;

namespace AAM_DATA.Models
{
    public class EscalationUserTable
    {
        [Key]
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }

        public int Type { get; set; }
        public string User { get; set; }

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
