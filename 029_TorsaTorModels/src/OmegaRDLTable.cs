/*
 * Stores a named RDL text with a built-in flag. Its checksum comes from the single-argument
 * Utilities.calculateCheckSum, with no child list and no overridable helper. It claims standard
 * header support backed by record_header, and name is its sole unique key.
 */
using RalriTor;
using RalriTor.Helper;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;


namespace TorsaTor.Models
{
    public class OmegaRDLTable : COPIA_Object
    {
        public Guid uuid { get; set; }

        public String name { get; set; }

        public String rdl { get; set; }

        public bool built_in { get; set; }

        public byte[] RowVersion { get; set; }

        public string calculateCheckSum()
        {
            return Utilities.calculateCheckSum(this);
        }
        #region Copia Methods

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
            // Single Column Unique Keys
            List<String> keys = new List<String>();
            {
                // This string must keep matching the name property if either is renamed.
                keys.Add("name");
            }
            return keys.ToArray();
        }
        public STHeader record_header { get; set; } = new STHeader();
        #endregion
    }
}
