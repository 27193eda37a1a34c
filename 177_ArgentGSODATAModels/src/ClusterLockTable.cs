/*
 * Models a named lock row with an owner and an optional UTC time. It answers the COPIA_Object
 * members with constants: no big-integer id, no standard header and no record lock. Its checksum
 * comes from Utilities.calculateCheckSum over the object itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalriTor;
using RalriTor.Helper;

namespace ArgentGSO_DATA.Models
{
    public class ClusterLockTable : COPIA_Object
    {
        public Guid uuid { get; set; }
        public string product { get; set; }
        public string lock_name { get; set; }
        public string lock_owner { get; set; }
        public DateTime? lock_utc { get; set; }

        //------------------------------------------------------------------
        // Copia Methods
        //------------------------------------------------------------------

        public String calculateCheckSum()
        {
            return Utilities.calculateCheckSum(this);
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

        public String[] GetUniqueKeys()
        {
            // Product plus lock_name form the unique key, and the strings match the property names
            // exactly.
            return new List<string>() { "product", "lock_name" }.ToArray();
        }
    }
}
