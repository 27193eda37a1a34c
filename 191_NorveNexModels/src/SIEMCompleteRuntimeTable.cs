/*
 * Records an event count per machine and date, and returns machine and date together as the unique
 * key pair. The checksum uses the one-argument Utilities.calculateCheckSum, and the class reports
 * no big-integer id, header or lock.
 */
using RalriTor;
using RalriTor.Helper;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NorveNex.Models
{
    public class SIEMCompleteRuntimeTable : COPIA_Object 
    {
        public Guid uuid { get; set; }
        public String machine { get; set; }
        public DateTime date { get; set; }
        public Nullable<int> event_count { get; set; }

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
            return false;
        }

        public bool LockSupported()
        {
            return false;
        }

        public String[] GetUniqueKeys()
        {
            return new List<String>() { "machine", "date" }.ToArray();
        }
    }
}
