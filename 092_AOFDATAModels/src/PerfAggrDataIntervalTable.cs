/*
 * One interval bucket of aggregated counter data under a PerfAggrDataTable row. It holds the
 * interval and unit, the sample count, the average, max, min and last values, and the first-sample
 * and update times. Its checksum covers its own values only.
 */
using System;
using RalriTor;
using RalriTor.Helper;

namespace AOF_DATA.Models {
    public class PerfAggrDataIntervalTable {
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }

        public int interval { get; set; }
        public int interval_unit { get; set; }

        public int total { get; set; }
        public double averval { get; set; }
        public double maxval { get; set; }
        public double minval { get; set; }
        public double lastval { get; set; }

        /// <summary>
        /// Both times are non-nullable, so every bucket carries a first data point time and an
        /// update time.
        /// </summary>
        public DateTime first_data_point_utc { get; set; }

        public DateTime update_utc { get; set; }

        public virtual PerfAggrDataTable parent { get; set; }

        public string calculateCheckSum() {
            return Utilities.calculateCheckSum<PerfAggrDataIntervalTable>(this);
        }
    }
}
