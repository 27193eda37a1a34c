/*
 * Stores the saved state of one rule on one machine as a JSON string, together with its last run
 * time, unique by rule and machine. The checksum path mirrors the parent tables: calculateCheckSum
 * builds a list and passes it to the virtual calculateCheckSumHelper. Here that list is always
 * empty, because the type declares no child collections.
 */
using System;
using System.Collections.Generic;
using RalriTor;
using System.ComponentModel.DataAnnotations.Schema;
using RalriTor.Helper;

namespace TorsaTor.Models
{
    public class OmegaTaskStateTable : COPIA_Object
    {
        //id	
        public Guid uuid { get; set; }
        //	rule
        public String rule { get; set; }
        //	machine
        public String machine { get; set; }
        //	lastruntime
        public DateTime? lastruntime { get; set; }
        //	task_state_json
        public String task_state_json { get; set; }

        /// <summary>
        /// Passes an empty list rather than the null that the plain child tables pass.
        /// </summary>
        public String calculateCheckSum()
        {
            List<String> childCheckSums = new List<String>();
            return calculateCheckSumHelper(childCheckSums);
        }

        protected virtual String calculateCheckSumHelper(List<String> childCheckSums)
        {
            return RalriTor.Helper.Utilities.calculateCheckSum(this, childCheckSums);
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
            keys.Add("rule");
            keys.Add("machine");
            return keys.ToArray();
        }

    }
}
