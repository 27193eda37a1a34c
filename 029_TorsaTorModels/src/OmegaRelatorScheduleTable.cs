/*
 * Describes one schedule entry of an OmegaRelatorTable. repeat_every is nullable while
 * repeat_every_unit is not, so the unit keeps a value even when no repeat is set. Its checksum
 * takes no child list.
 */
using System;
using System.ComponentModel.DataAnnotations;
using TorsaTor;

using RalriTor.Helper;


namespace TorsaTor.Models
{
    public class OmegaRelatorScheduleTable
    {
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }
        public string calendar { get; set; }
        public int rank { get; set; }
        public bool dynamic { get; set; }
        public string start_time { get; set; }
        public int? repeat_every { get; set; }
        public int repeat_every_unit { get; set; }
        public string repeat_until { get; set; }
        public virtual OmegaRelatorTable parent { get; set; }

        public string calculateCheckSum()
        {
            return RalriTor.Helper.Utilities.calculateCheckSum<OmegaRelatorScheduleTable>(this); // 子check sum。
        }
    }
}
