/*
 * One SLA down period of a counter series: a long id, the owning series' uuid, a required down
 * time, an up time that may be null, and a long-down-time flag. It is checksummed on its own
 * values.
 */
using System;
using RalriTor;
using RalriTor.Helper;

namespace AOF_DATA.Models {
    public class PerfDataSLAIntervalTable {
        public long id { get; set; }
        public Guid mother_uuid { get; set; }
        public DateTime down_time_utc { get; set; }

        /// <summary>
        /// Nullable, unlike down_time_utc, so a down period can be stored with no up time.
        /// </summary>
        public DateTime? up_time_utc { get; set; }

        public bool long_down_time { get; set; }

        public virtual PerfDataMotherTable parent { get; set; }

        public string calculateCheckSum() {
            return Utilities.calculateCheckSum<PerfDataSLAIntervalTable>(this);
        }
    }
}
