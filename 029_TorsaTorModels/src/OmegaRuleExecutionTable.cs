/*
 * Records how one rule ran on one machine for one vendor on a given date. It holds an optional
 * failure count, the last success and failure times, and the two fina fields. It has no standard
 * header and no RowVersion, and it checksums itself without children. It is unique by the
 * four-part key machine, vendor, rule and date.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using RalriTor;
using RalriTor.Helper;

namespace TorsaTor.Models
{
    public class OmegaRuleExecutionTable : COPIA_Object
    {
        //	id	
        public Guid uuid { get; set; }
        //	machine
        public String machine { get; set; }
        //	vendor
        public String vendor { get; set; }
        //	rule
        public String rule { get; set; }
        //	date
        public DateTime date { get; set; }
        //	failure
        public Int32? failure { get; set; }
        //	last_success_time_utc
        public DateTime? last_success_time_utc { get; set; }
        //	last_failure_time_utc
        public DateTime? last_failure_time_utc { get; set; }
        //	fina_engine
        public String fina_engine { get; set; }
        //	fina_reason
        public String fina_reason { get; set; }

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
            return false;
        }
        public bool LockSupported()
        {
            return false;
        }
        /// <summary>
        /// Returns the four names in the order machine, vendor, rule, date as a new array on each
        /// call.
        /// </summary>
        public String[] GetUniqueKeys()
        {
            List<String> keys = new List<string>();

            keys.Add("machine");
            keys.Add("vendor");
            keys.Add("rule");
            keys.Add("date");
            
            return keys.ToArray();
        }
    }
}
