/*
 * Running aggregate for one counter series, keyed by machine, perf object, counter and instance.
 * It holds the target (assign_to), datastore and sharding, the mother_uuid of the source series,
 * and the count, average, max, min and last values with their times. Interval buckets hang off it
 * as child rows, and the checksum folds in each bucket's checksum before hashing this row. It
 * supports no standard header and no lock, so it has no header or lock properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalriTor;
using RalriTor.Helper;

namespace AOF_DATA.Models {
    public class PerfAggrDataTable:COPIA_Object {
        public Guid uuid { get; set; }

        public string machine { get; set; }

        public string perf_object { get; set; }

        public string perf_counter { get; set; }

        public string perf_instance { get; set; }

        public string assign_to { get; set; }

        public string datastore { get; set; }

        public int sharding { get; set; }
        public int sharding_unit { get; set; }

        /// <summary>
        /// Link to the source series row by uuid; no navigation property is declared for it here.
        /// </summary>
        public Guid mother_uuid { get; set; }

        /// <summary>
        /// Running statistics; total is the sample count next to the average, max, min and last
        /// values.
        /// </summary>
        public int total { get; set; }
        public double averval { get; set; }
        public double maxval { get; set; }
        public double minval { get; set; }
        public double lastval { get; set; }
        /// <summary>
        /// Three non-nullable times: the last point seen, and the first and last points saved.
        /// </summary>
        public DateTime last_data_point_utc { get; set; }
        public DateTime first_saved_data_point_utc { get; set; }
        public DateTime last_saved_data_point_utc { get; set; }

        public DateTime last_update_utc { get; set; }

        public virtual ICollection<PerfAggrDataIntervalTable> perfaggrdataintervals { get; set; }

        /// <summary>
        /// Interval checksums are added in the collection's enumeration order; a null collection
        /// adds none.
        /// </summary>
        public string calculateCheckSum() {
            List<string> childCheckSums = new List<string>();

            if(perfaggrdataintervals != null)
                foreach(PerfAggrDataIntervalTable x in perfaggrdataintervals)
                    childCheckSums.Add(x.calculateCheckSum());

            return calculateCheckSumHelper(childCheckSums);
        }

        protected virtual string calculateCheckSumHelper(List<string> childCheckSums) {
            return Utilities.calculateCheckSum<PerfAggrDataTable>(this, childCheckSums);
        }

        public bool UseBigIntId() {
            return false;
        }

        public bool StandardHeaderSupported() {
            return false;
        }

        public bool LockSupported() {
            return false;
        }

        /// <summary>
        /// The four-part key of machine, perf object, counter and instance names one series, so two
        /// rows may share a machine but not all four values.
        /// </summary>
        public string[] GetUniqueKeys() {
            return new List<string>() { "machine", "perf_object" , "perf_counter", "perf_instance"}.ToArray();
        }
    }
}
