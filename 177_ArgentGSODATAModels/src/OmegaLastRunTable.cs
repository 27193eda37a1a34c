/*
 * Records when a task was last run, keyed by name and task, along with engine, user and assign_to
 * strings. Its COPIA_Object answers are all false: no big-integer id, no standard header and no
 * record lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalriTor;
using RalriTor.Helper;

namespace ArgentGSO_DATA.Models
{
    public class OmegaLastRunTable : COPIA_Object
    {
        public Guid uuid { get; set; }
        public string name { get; set; }
        public string task { get; set; }
        public string engine { get; set; }
        public string user { get; set; }
        /// <summary>
        /// This property is non-nullable, so an unset value is DateTime.MinValue rather than null,
        /// unlike the nullable times in other models.
        /// </summary>
        public DateTime last_runtime_utc { get; set; }
        public string assign_to { get; set; }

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
            return new List<string>() { "name", "task" }.ToArray();
        }
    }
}
