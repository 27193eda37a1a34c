/*
 * Models an event logged by a user: product, user, workstation, optional severity, source, entity,
 * time and message. Every COPIA_Object answer is false or empty: no big-integer id, no standard
 * header, no record lock and no unique keys. The model carries neither RowVersion nor an STHeader.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalriTor;
using RalriTor.Helper;

namespace ArgentGSO_DATA.Models
{
    public class UserEventTable : COPIA_Object
    {
        public Guid uuid { get; set; }
        public string product { get; set; }
        public string user { get; set; }
        public string workstation { get; set; }
        public int? severity { get; set; }
        public string source { get; set; }
        public string entity { get; set; }
        /// <summary>
        /// Non-nullable, so an event built without a time holds DateTime.MinValue.
        /// </summary>
        public DateTime event_time_utc { get; set; }
        public string message { get; set; }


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
