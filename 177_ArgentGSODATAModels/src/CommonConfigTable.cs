/*
 * Models a configuration entry as a key name, a string value and an optional numeric type code. It
 * reports a standard header, carrying RowVersion and an STHeader, but no record lock. key_name
 * alone is the unique key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalriTor;
using RalriTor.Helper;

namespace ArgentGSO_DATA.Models
{
    public class CommonConfigTable : COPIA_Object
    {
        /// <summary>
        /// Nothing here ties key_type, an int?, to this enum, so STRING and INT keep the enum's
        /// default numbering of 0 and 1.
        /// </summary>
        public enum CommonConfigType { STRING, INT }

        public Guid uuid { get; set; }
        public string key_name { get; set; }
        public string key_value { get; set; }
        public int? key_type { get; set; }
        /// <summary>
        /// ROWVERSION, RECORD_HEADER
        /// </summary>
        public Byte[] RowVersion { get; set; }
        public STHeader record_header { get; set; } = new STHeader();



        //------------------------------------------------------------------
        // CheckSum
        //------------------------------------------------------------------
        public String calculateCheckSum()
        {
            return Utilities.calculateCheckSum(this);
        }

        //------------------------------------------------------------------
        // Copia methods
        //------------------------------------------------------------------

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
            return false;
        }

        public String[] GetUniqueKeys()
        {
            return new List<string>() { "key_name" }.ToArray();
        }    
    }
}
