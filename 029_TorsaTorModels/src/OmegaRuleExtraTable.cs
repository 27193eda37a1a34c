/*
 * Stores an extra text payload identified by assembly_prefix, rule_type and folder, and reports
 * standard-header support backed by record_header. Its checksum passes only this record, with no
 * child list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using TorsaTor;

using RalriTor.Helper;


namespace TorsaTor.Models
{
    public class OmegaRuleExtraTable : RalriTor.COPIA_Object
    {
        public Guid uuid { get; set; }
        public string assembly_prefix { get; set; }
        public Guid rule_type { get; set; }
        public string folder { get; set; }
        public string extra { get; set; }

        public string calculateCheckSum()
        {
            return RalriTor.Helper.Utilities.calculateCheckSum<OmegaRuleExtraTable>(this); // 子check sum。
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
        /// Returns the three column names in a new array on each call.
        /// </summary>
        public string[] GetUniqueKeys()
        {
            List<String> uniqueKeys = new List<string> { "assembly_prefix", "rule_type", "folder" };
            return uniqueKeys.ToArray();
        }

        /// <summary>
        /// Initialized when the object is constructed, so record_header is not null on a new
        /// instance.
        /// </summary>
        public STHeader record_header { get; set; } = new STHeader();
    }
}
