/*
 * Maps one keyword entry with a Resolved flag under an EventConsoleTable row, linked by
 * mother_uuid. EventConsoleTable.calculateCheckSum adds this row's checksum, computed with a null
 * child list, to the console's list.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using RalriTor.Helper;

namespace AAM_DATA.Models
{
    public class EventKeywordTable
    {
        [Key]
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        public string Keyword { get; set; }
        public bool Resolved { get; set; }

        [ForeignKey("mother_uuid")]
        public virtual EventConsoleTable parent { get; set; }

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
