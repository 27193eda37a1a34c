/*
 * Models a named tag with three flags marking use in a node, a port or a rule. It reports a
 * standard header, carrying RowVersion and an STHeader, but no record lock. name is the unique
 * key, and the checksum comes from Utilities.calculateCheckSum over the tag itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalriTor;
using RalriTor.Helper;

namespace ArgentGSO_DATA.Models
{
    public class OmegaTagTable : COPIA_Object
    {
        public Guid uuid { get; set; }
        public string name { get; set; }
        public bool used_in_node { get; set; }
        public bool used_in_port { get; set; }
        public bool used_in_rule { get; set; }

        /// <summary>
        /// ROWVERSION, RECORD_HEADER
        /// </summary>
        public Byte[] RowVersion { get; set; }
        /// <summary>
        /// Starts as a new STHeader, so a new tag has a header, which fits StandardHeaderSupported
        /// returning true.
        /// </summary>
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
            return new List<string>() { "name" }.ToArray();
        }
    }
}
