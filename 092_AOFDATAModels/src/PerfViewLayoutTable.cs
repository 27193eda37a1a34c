/*
 * Saved view layout as a key/value text pair, unique by key_name, with a row version and a
 * standard header but no lock. Its checksum covers only its own row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalriTor;
using RalriTor.Helper;

namespace AOF_DATA.Models {
    public class PerfViewLayoutTable:COPIA_Object {
        public Guid uuid { get; set; }

        public string key_name { get; set; }
        public string key_value { get; set; }

        public byte[] RowVersion { get; set; }

        public string calculateCheckSum() {
            return Utilities.calculateCheckSum<PerfViewLayoutTable>(this);
        }

        public bool UseBigIntId() {
            return false;
        }

        public bool StandardHeaderSupported() {
            return true;
        }

        public bool LockSupported() {
            return false;
        }

        /// <summary>
        /// Each layout key can appear in only one row.
        /// </summary>
        public string[] GetUniqueKeys() {
            return new List<string>() { "key_name"}.ToArray();
        }

        public STHeader record_header { get; set; } = new STHeader();
    }
}
