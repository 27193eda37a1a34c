/*
 * Plain record of a system event with UTC timestamps. resolution_time_utc is nullable, so an event
 * can exist without one.
 */
using System;

namespace RalteNex
{
    public class OmegaSystemEventInfo
    {
        public Guid uuid { get; set; }
        public DateTime event_time_utc { get; set; }
        public string product { get; set; }
        public string machine { get; set; }
        public string type { get; set; }
        public int severity { get; set; }
        public DateTime? resolution_time_utc { get; set; }
        public string detail { get; set; }
    }
}
