/*
 * Plain record of an event tied to a user and workstation. Unlike OmegaSystemEventInfo, its
 * severity is nullable, and it has no serialization attributes.
 */
using System;
namespace RalteNex
{
    public class OmegaUserEventInfo
    {
        public Guid uuid { get; set; }
        public string product { get; set; }
        public string user { get; set; }
        public string workstation { get; set; }
        public int? severity { get; set; }
        public string source { get; set; }
        public string entity { get; set; }
        public DateTime event_time_utc { get; set; }
        public string message { get; set; }
    }
}
