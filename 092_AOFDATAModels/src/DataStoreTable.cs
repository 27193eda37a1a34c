/*
 * Definition of a datastore: a folder path, SQL Server connection settings (server, database,
 * logon, TLS flags, schema), sharding size and unit, raw-data and SLA retention settings, and the
 * last use time. Custom intervals hang off it as child rows. The checksum gathers each child's
 * checksum in the public method before calling the virtual helper, so an override of the helper
 * gets a list that is already filled. That differs from BookmarkTable, where the subclass helper
 * fills the list itself. Rows are unique by name, with header and lock support.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalriTor;
using RalriTor.Helper;

namespace AOF_DATA.Models {
    public class DataStoreTable:COPIA_Object {
        public Guid uuid { get; set; }

        public string name { get; set; }
        public int? group_access { get; set; }
        public int? other_access { get; set; }
        public bool bundled { get; set; }

        public string description { get; set; }

        public string folderPath { get; set; }

        public string sql_server { get; set; }
        public string sql_database { get; set; }
        public string sql_logon_user { get; set; }
        public string sql_logon_password { get; set; }
        /// <summary>
        /// TrustServerCertificate and Encrypt are kept in the same spelling as the SQL Server
        /// connection string options.
        /// </summary>
        public bool TrustServerCertificate { get; set; }
        public bool Encrypt { get; set; }
        public string sql_schema { get; set; }

        /// <summary>
        /// Sharding size and its unit code, stored as plain ints.
        /// </summary>
        public int sharding { get; set; }
        public int sharding_unit { get; set; }

        public int save_raw_data { get; set; }
        public int keep_raw_sharding { get; set; }
        public int keep_sla_interval { get; set; }

        /// <summary>
        /// Null until a use time has been written.
        /// </summary>
        public DateTime? last_used_utc { get; set; }

        public byte[] RowVersion { get; set; }

        public virtual ICollection<DataStoreCustomIntervalTable> datastorecustomintervals { get; set; }

        /// <summary>
        /// A null interval collection adds no entries, so a datastore without loaded intervals
        /// hashes over an empty child list.
        /// </summary>
        public string calculateCheckSum() {
            List<string> childCheckSums = new List<string>();

            if(datastorecustomintervals!=null)
                foreach(DataStoreCustomIntervalTable x in datastorecustomintervals)
                    childCheckSums.Add(x.calculateCheckSum());

            return calculateCheckSumHelper(childCheckSums);
        }

        protected virtual string calculateCheckSumHelper(List<string> childCheckSums) {
            return Utilities.calculateCheckSum<DataStoreTable>(this, childCheckSums);
        }

        public bool UseBigIntId() {
            return false;
        }

        public bool StandardHeaderSupported() {
            return true;
        }

        public bool LockSupported() {
            return true;
        }

        /// <summary>
        /// Datastores are unique by name.
        /// </summary>
        public string[] GetUniqueKeys() {
            return new List<string>() { "name" }.ToArray();
        }

        public STHeader record_header { get; set; } = new STHeader();
        public STLock record_lock { get; set; } = new STLock();
    }
}
