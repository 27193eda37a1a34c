/*
 * One raw sample of a counter series: a long id, the owning series' uuid, the metric value and the
 * snapshot time in UTC. It is checksummed on its own values.
 */
using System;
using RalriTor;
using RalriTor.Helper;

namespace AOF_DATA.Models {
    public class PerfDataDaughterRawTable {
        public long id { get; set; }
        public Guid mother_uuid { get; set; }
        public double metric { get; set; }
        public DateTime snap_time_utc { get; set; }

        public virtual PerfDataMotherTable parent { get; set; }

        public string calculateCheckSum() {
            return Utilities.calculateCheckSum<PerfDataDaughterRawTable>(this);
        }
    }
}
