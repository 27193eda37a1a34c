/*
 * Holds one configuration entry: a key name, a value and an optional numeric type. It is unique by
 * key_name alone and computes its checksum with no children. It supports the standard header,
 * whose record_header is created on construction, and reports neither lock support nor big integer
 * ids.
 */
using System;
using System.Collections.Generic;
using RalriTor;
using System.ComponentModel.DataAnnotations.Schema;
using RalriTor.Helper;

namespace TorsaTor.Models
{
    public class OmegaConfigTable : COPIA_Object
    {
        //	id	
        public Guid uuid { get; set; }
        //	key_name	
        public String key_name {get;set;}
        //	key_value	
        public String key_value {get;set;}
        //	key_type	
        public Int32? key_type {get;set;}
        //	RowVersion
        public Byte[] RowVersion { get; set; }
        public String calculateCheckSum()
        {
            return RalriTor.Helper.Utilities.calculateCheckSum(this, null);
        }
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
        /// <summary>
        /// Builds a new array holding only "key_name" on each call.
        /// </summary>
        public String[] GetUniqueKeys()
        {
            List<String> keys = new List<string>();
            keys.Add("key_name");
            return keys.ToArray();
        }

        public STHeader record_header { get; set; } = new STHeader();
    }
}
