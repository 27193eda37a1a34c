/*
 * Defines the alert row that the Alert*Table subclasses extend: uuid, name, type and subtype,
 * nullable group and other access values, a bundled flag, description, folder path and row
 * version. Header and lock support both return true, matching the record_header and record_lock
 * properties it initialises, and name is its only unique key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalriTor.Helper;

namespace AAM_DATA.Models
{
    public class AlertTable : RalriTor.COPIA_Object
    {
        public Guid uuid { get; set; }
        public string name { get; set; }
        public string alert_type { get; set; }
        public string alert_subtype { get; set; }
        public int? group_access { get; set; }
        public int? other_access { get; set; }
        public bool bundled { get; set; }
        public string description { get; set; }
        public string folderPath { get; set; }

        public byte[] RowVersion { get; set; }

        /// <summary>
        /// Always starts from an empty list, and virtual dispatch then picks the subclass override.
        /// For example, on an AlertSqlTable the AlertSqlTable hook runs with zero child checksums.
        /// </summary>
        public string calculateCheckSum()
        {
            List<string> childCheckSums = new List<string>();
            return calculateCheckSumHelper(childCheckSums);
        }

        /// <summary>
        /// The base version runs for a plain AlertTable instance; each subclass shown replaces it
        /// with its own override.
        /// </summary>
        protected virtual string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum(this, childCheckSums);
        }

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
            return true;
        }

        public string[] GetUniqueKeys()
        {
            List<string> list = new List<string>();
            list.Add("name");
            return list.ToArray();
        }

        public STHeader record_header { get; set; } = new STHeader();
        public STLock record_lock { get; set; } = new STLock();
    }
}
