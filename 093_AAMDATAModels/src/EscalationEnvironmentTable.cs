/*
 * Maps one Key/Value pair owned by an event instance. The ForeignKey attribute binds the parent
 * navigation to mother_uuid, which holds the owning EventInstanceTable's uuid, and the checksum
 * hands the helper this row with a null child list.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using RalriTor.Helper;

namespace AAM_DATA.Models
{
    public class EscalationEnvironmentTable
    {
        [Key]
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }

        public string Key { get; set; }
        public string Value { get; set; }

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
