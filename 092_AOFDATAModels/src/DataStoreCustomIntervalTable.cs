/*
 * A custom aggregation interval for a datastore (interval, unit code and sharding to keep), tied
 * to its parent by mother_uuid and checksummed on its own values only.
 */
using System;
using RalriTor;
using RalriTor.Helper;

namespace AOF_DATA.Models {
    public class DataStoreCustomIntervalTable {
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }

        public int interval { get; set; }
        public int interval_unit { get; set; }

        public int keep_sharding { get; set; }

        public virtual DataStoreTable parent { get; set; }

        public string calculateCheckSum() {
            return Utilities.calculateCheckSum<DataStoreCustomIntervalTable>(this);
        }
    }
}
