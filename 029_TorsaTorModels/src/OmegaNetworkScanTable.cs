/*
 * Base record for the network scan types, holding shared naming, scheduling, engine, alert, access
 * and folder fields plus the COPIA_Object members. Checksums follow a template: calculateCheckSum
 * starts an empty list and calls the virtual calculateCheckSumHelper. Each subclass overrides that
 * hook to add child checksums where it has children, then calls the shared helper with itself and
 * the list.
 */
using RalriTor;
using RalriTor.Helper;
using System;
using System.Collections.Generic;
using static RalriTor.Helper.Utilities;

namespace TorsaTor.Models
{
    public class OmegaNetworkScanTable : COPIA_Object
    {
        public System.Guid uuid { get; set; }
        public string name { get; set; }
        public string exclude_nodes { get; set; }
        public string save_to_group { get; set; }
        public string license_to_products { get; set; }
        public string run_on_engines { get; set; }
        public bool use_engine_location { get; set; }
        public string credential { get; set; }
        public string calendar { get; set; }
        public string start_time { get; set; }
        /// <summary>
        /// repeat_every is nullable while repeat_every_unit is not, so a record can have no
        /// interval yet still carry a unit value.
        /// </summary>
        public Nullable<int> repeat_every { get; set; }
        public int repeat_every_unit { get; set; }
        public string repeat_until { get; set; }
        public string alert { get; set; }
        public bool testmode { get; set; }
        public bool runnow { get; set; }
        public int trace_flag { get; set; }
        public string category { get; set; }
        public string subcategory { get; set; }
        public Nullable<int> group_access { get; set; }
        public Nullable<int> other_access { get; set; }
        public bool bundled { get; set; }
        public string description { get; set; }
        public string folderPath { get; set; }

        /// <summary>
        /// No initializer, so it stays null until assigned.
        /// </summary>
        public byte[] RowVersion { get; set; }

        /// <summary>
        /// Starts as a new header, so a new scan record never has a null header.
        /// </summary>
        public STHeader record_header { get; set; } = new STHeader();

        public string calculateCheckSum()
        {
            // A fresh list on every call, so child checksums from an earlier call never carry over
            // into this one.
            List<String> myList = new List<String>();
            return calculateCheckSumHelper(myList);
        }

        /// <summary>
        /// The base version adds no children; overrides that own child collections append to
        /// childCheckSums before calling the helper.
        /// </summary>
        protected virtual String calculateCheckSumHelper(List<String> childCheckSums)
        {
            return RalriTor.Helper.Utilities.calculateCheckSum(this, childCheckSums);
        }


        // ============================== MCC Interface Implementation =============================

        public bool UseBigIntId()
        {
            return false;
        }

        public bool StandardHeaderSupported()
        {
            return true;
        }

        public bool LockSupported()
        {
            return false;
        }


        public string[] GetUniqueKeys()
        {
            // The name property is the single unique key for scan records.
            List<String> myList = new List<String>
            {
                "name"
            };
            return myList.ToArray();
        }
    }
}
