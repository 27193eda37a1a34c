/*
 * Describes a named macro definition row with nullable access levels, a bundled flag, a folder
 * path and a RowVersion byte array. It reports support for the standard header and lock. The
 * matching record_header and record_lock are created with each instance, so neither is null on a
 * freshly built object. Its only unique key is name.
 */
using RalriTor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AAM_DATA.Models
{
    public class MacroEventIDTable : COPIA_Object
    {
        public Guid uuid { get; set; }
        public string name { get; set; }
        public string definition { get; set; }
        /// <summary>
        /// Nullable, so a row can leave group or other access unset rather than storing zero.
        /// </summary>
        public int? group_access { get; set; }
        public int? other_access { get; set; }
        public bool bundled { get; set; }
        public string description { get; set; }
        public string folderPath { get; set; }
        public byte[] RowVersion { get; set; }
        public RalriTor.Helper.STHeader record_header { get; set; } = new RalriTor.Helper.STHeader();
        public RalriTor.Helper.STLock record_lock { get; set; } = new RalriTor.Helper.STLock();
        public string calculateCheckSum()
        {
            return RalriTor.Helper.Utilities.calculateCheckSum(this);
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

        /// <summary>
        /// Lists the single key "name", which matches the name property spelled in the same case.
        /// </summary>
        public string[] GetUniqueKeys()
        {
            List<string> uniqueKeys = new List<string>();
            uniqueKeys.Add("name");
            return uniqueKeys.ToArray();
        }
    }

}
