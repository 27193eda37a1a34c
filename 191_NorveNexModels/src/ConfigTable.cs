/*
 * Stores one named configuration value with a nullable type code. calculateCheckSum calls the
 * one-argument Utilities.calculateCheckSum directly, with no child list or virtual helper. The
 * class reports standard header support, backed by its record_header property, but no lock, and
 * key_name as its only unique key.
 */
using RalriTor;
using RalriTor.Helper;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NorveNex.Models
{
    public class ConfigTable : COPIA_Object
    {
        public Guid uuid { get; set; }
        public string key_name { get; set; }
        public string key_value  { get; set; }
        public Nullable<int> key_type { get; set; }
        public byte[] RowVersion { get; set; }

        public STHeader record_header { get; set; } = new STHeader();

        public string calculateCheckSum()
        {
            return Utilities.calculateCheckSum(this);
        }

        public Boolean UseBigIntId()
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

        public String[] GetUniqueKeys()
        {
            return new List<String>() { "key_name" }.ToArray();
        }
    }
}
