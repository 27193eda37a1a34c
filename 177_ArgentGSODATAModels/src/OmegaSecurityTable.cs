/*
 * Attaches access settings to another object through object_guid: a folder path, group and other
 * access values, and a gso string. It reports no standard header and no record lock, and it
 * declares no unique keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalriTor;
using RalriTor.Helper;

namespace ArgentGSO_DATA.Models
{
    public class OmegaSecurityTable : COPIA_Object
    {
        public Guid uuid { get; set; }
        public Guid object_guid { get; set; }
        public string folderPath { get; set; }
        /// <summary>
        /// The access values are nullable, so an unset value is distinct from 0.
        /// </summary>
        public int? group_access { get; set; }
        public int? other_access { get; set; }
        public string gso { get; set; }


        //------------------------------------------------------------------
        // Copia methods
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
            // Returns an empty array, not null, when no keys are declared.
            return keys.ToArray();
        }

    }
}
