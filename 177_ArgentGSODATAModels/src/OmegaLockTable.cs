/*
 * Models a lock held on another object, identified by object_guid. It records the user, machine
 * and module, the process and thread ids, and an optional UTC lock time. It reports no standard
 * header and no record lock, and it declares no unique keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalriTor;
using RalriTor.Helper;


namespace ArgentGSO_DATA.Models
{
    public class OmegaLockTable : COPIA_Object
    {
        public Guid uuid { get; set; }
        public Guid object_guid { get; set; }
        public string user { get; set; }
        public string machine { get; set; }
        public string module { get; set; }
        /// <summary>
        /// The process and thread ids are nullable, so a lock can be recorded without them.
        /// </summary>
        public int? process_id { get; set; }
        public int? thread_id { get; set; }
        public DateTime? lock_time_utc { get; set; }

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
            List<String> keys = new List<string>();
            return keys.ToArray();
        }
    }
}
