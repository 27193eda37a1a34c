/*
 * One cell of an ad hoc table. table_uuid and row_uuid place it in a table and a row, rank orders
 * it, and the column name, value and hint are text. Every cell of a logical row is a separate
 * record. It has no children, no header, no lock and no unique key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalriTor;
using RalriTor.Helper;

namespace AOF_DATA.Models {
    public class PerfDataAdhocTable:COPIA_Object {
        public Guid uuid { get; set; }

        public Guid table_uuid { get; set; }

        public Guid row_uuid { get; set; }

        public DateTime write_time_utc { get; set; }

        /// <summary>
        /// Order of the cell within its row, kept apart from the column name.
        /// </summary>
        public int rank { get; set; }

        public string column_name { get; set; }

        public string column_value { get; set; }

        public string column_hint { get; set; }

        public string calculateCheckSum() {
            return Utilities.calculateCheckSum<PerfDataAdhocTable>(this);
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
        /// Returns an empty array: no column set is declared unique for these rows.
        /// </summary>
        public string[] GetUniqueKeys() {
            List<string> uniqueKeyList = new List<string>() { };
            return uniqueKeyList.ToArray();
        }
    }
}
