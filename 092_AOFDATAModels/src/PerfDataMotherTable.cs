/*
 * Header row of one collected counter series: machine, port, perf object, counter and instance,
 * the datastore and the vendor. It also holds an optional first and last snapshot time and
 * nullable count, average, max, min and last values. Two child collections hang off it: raw
 * samples and SLA down/up intervals. Its checksum gathers the raw-sample checksums first and then
 * the SLA-interval checksums into one list before hashing this row. It declares no unique keys and
 * supports neither header nor lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalriTor;
using RalriTor.Helper;

namespace AOF_DATA.Models {
    public class PerfDataMotherTable:COPIA_Object {
        public Guid uuid { get; set; }

        public string machine { get; set; }
        public string port { get; set; }

        public string perf_object { get; set; }

        public string perf_counter { get; set; }

        public string perf_instance { get; set; }

        public string datastore { get; set; }

        public string vendor { get; set; }

        /// <summary>
        /// Every time and summary field is nullable, so a series row can exist before any values
        /// are filled in.
        /// </summary>
        public DateTime? start_snap_time_utc { get; set; }
        public DateTime? end_snap_time_utc { get; set; }

        public int? total { get; set; }
        public double? averval { get; set; }
        public double? maxval { get; set; }
        public double? minval { get; set; }
        public double? lastval { get; set; }

        /// <summary>
        /// Both child kinds point back here through their own mother_uuid.
        /// </summary>
        public virtual ICollection<PerfDataDaughterRawTable> perfdatadaughterraws { get; set; }
        public virtual ICollection<PerfDataSLAIntervalTable> perfdataslaintervals { get; set; }

        /// <summary>
        /// Each null collection is skipped. With 2 raw samples and 1 SLA interval the list holds 3
        /// entries: raw, raw, then SLA.
        /// </summary>
        public string calculateCheckSum() {
            List<string> childCheckSums = new List<string>();

            if(perfdatadaughterraws != null)
                foreach(PerfDataDaughterRawTable x in perfdatadaughterraws)
                    childCheckSums.Add(x.calculateCheckSum());

            if(perfdataslaintervals != null)
                foreach(PerfDataSLAIntervalTable x in perfdataslaintervals)
                    childCheckSums.Add(x.calculateCheckSum());

            return calculateCheckSumHelper(childCheckSums);
        }

        protected virtual string calculateCheckSumHelper(List<string> childCheckSums) {
            return Utilities.calculateCheckSum<PerfDataMotherTable>(this, childCheckSums);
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
        /// Empty key list: no field combination is declared unique.
        /// </summary>
        public string[] GetUniqueKeys() {
            List<string> uniqueKeyList = new List<string>() { };
            return uniqueKeyList.ToArray();
        }
    }
}
