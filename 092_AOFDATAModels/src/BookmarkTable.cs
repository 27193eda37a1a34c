/*
 * Base row shared by every bookmark kind: identity, name, access levels, description, group,
 * datastore, time range, titles, colour scheme and refresh interval. The checksum is a template
 * method. calculateCheckSum makes an empty list and calls the virtual helper, and each subclass
 * adds its child checksums before hashing under its own type. The four capability methods report
 * an int (not bigint) id, a standard header, lock support, and name as the unique key. Each new
 * instance starts with a header and a lock object already in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalriTor;
using RalriTor.Helper;

namespace AOF_DATA.Models {
    public class BookmarkTable:COPIA_Object {
        public Guid uuid { get; set; }

        public string name { get; set; }
        /// <summary>
        /// Nullable access levels for group members and for others.
        /// </summary>
        public int? group_access { get; set; }
        public int? other_access { get; set; }
        public bool bundled { get; set; }

        public string description { get; set; }

        public bool use_as_default { get; set; }

        public string group { get; set; }
        public string datastore { get; set; }

        /***** Start of Pelvatra Timelines UI and other report types *****/
        public bool use_date_range { get; set; }
        public int past { get; set; }
        public int past_unit { get; set; }

        public DateTime? start_datetime { get; set; }
        public DateTime? end_datetime { get; set; }

        public bool use_utc { get; set; }
        public string display_datetime_format { get; set; }
        /***** End of Pelvatra Timelines UI and other report types *****/

        public int series_name { get; set; }
        public string title { get; set; }
        public string subtitle { get; set; }
        public string color_scheme { get; set; }
        public int? refresh_interval { get; set; }

        /// <summary>
        /// Opaque row version bytes, carried with the row.
        /// </summary>
        public byte[] RowVersion { get; set; }

        /// <summary>
        /// Always starts from an empty list, so a subclass helper sees only the child checksums it
        /// adds itself.
        /// </summary>
        public string calculateCheckSum() {
            List<string> childCheckSums = new List<string>();

            return calculateCheckSumHelper(childCheckSums);
        }

        /// <summary>
        /// Base version for a bookmark with no subclass fields: it hashes this row typed as
        /// BookmarkTable.
        /// </summary>
        protected virtual string calculateCheckSumHelper(List<string> childCheckSums) {
            return Utilities.calculateCheckSum<BookmarkTable>(this, childCheckSums);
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
        /// Bookmarks are unique by name alone, so two bookmarks of different kinds cannot share a
        /// name under this key.
        /// </summary>
        public string[] GetUniqueKeys() {
            return new List<string>() { "name" }.ToArray();
        }

        /// <summary>
        /// Initialised on creation, so a new bookmark never has a null header or lock.
        /// </summary>
        public STHeader record_header { get; set; } = new STHeader();
        public STLock record_lock { get; set; } = new STLock();
    }
}
