/*
 * Holds one performance reading per record: the metric value with its rule, machine, counter
 * identity and poll_time_utc. Its checksum uses no child list, and its table options declare no
 * standard header and no unique keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using TorsaTor;

using RalriTor.Helper;


namespace TorsaTor.Models
{
    public class OmegaPerfLastValueTable : RalriTor.COPIA_Object
    {
        public Guid uuid { get; set; }
        public string rule { get; set; }
        public string machine { get; set; }
        public string perf_object { get; set; }
        public string perf_counter { get; set; }
        public string perf_instance { get; set; }
        public DateTime poll_time_utc { get; set; }
        public double metric { get; set; }

        public string calculateCheckSum()
        {
            return RalriTor.Helper.Utilities.calculateCheckSum<OmegaPerfLastValueTable>(this); // 子check sum。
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
        /// Returns an empty array rather than null, so callers that iterate the keys see zero
        /// entries.
        /// </summary>
        public string[] GetUniqueKeys()
        {
            List<String> uniqueKeys = new List<string> ();
            return uniqueKeys.ToArray();
        }
    }
}
