/*
 * Holds one row of counters (request, instance, alert, discarded) with a category and vendor, and
 * reports name and date as its unique keys. UseBigIntId, StandardHeaderSupported and LockSupported
 * all return false, and the class declares no header or lock property.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalriTor.Helper;

namespace AAM_DATA.Models
{
    public class AAMRuntimeStatTable : RalriTor.COPIA_Object
    {
        public Guid uuid { get; set; }
        public string name { get; set; }
        public DateTime date { get; set; }
        public int category { get; set; }
        public string vendor { get; set; }
        public int request { get; set; }
        public int instance { get; set; }
        public int alert { get; set; }
        public int discarded { get; set; }

        /// <summary>
        /// Passes null rather than a list of child checksums, because this class declares no child
        /// collections. The helper therefore receives only this row.
        /// </summary>
        public string calculateCheckSum()
        {
            return Utilities.calculateCheckSum(this, null);
        }

        public bool UseBigIntId()
        {
            return false;
        }

        public bool StandardHeaderSupported()
        {
            return false;
        }

        public bool LockSupported()
        {
            return false;
        }

        public string[] GetUniqueKeys()
        {
            List<string> list = new List<string>();
            list.Add("name");
            list.Add("date");
            return list.ToArray();
        }
    }
}
