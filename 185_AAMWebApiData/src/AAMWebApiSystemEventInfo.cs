/*
 * Records one system event, where resolution_time_utc stays null while no resolution time is set
 * and severity is a plain int.
 */
namespace AAMWebApiData
{
    using System;

    public class AAMWebApiSystemEventInfo
    {
        public Guid uuid { get; set; }
        public System.DateTime event_time_utc { get; set; }
        public System.String machine { get; set; }
        public System.String type { get; set; }
        public int severity { get; set; }
        public System.Nullable<DateTime> resolution_time_utc { get; set; }
        public string detail { get; set; }
    }
}
