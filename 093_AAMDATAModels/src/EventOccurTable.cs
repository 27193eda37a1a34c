/*
 * Describes an event-occurrence row identified by a Guid, holding rule, machine, vendor and
 * keyword text with an integer Occurrence count. It answers the COPIA_Object capability queries
 * with false, so the row has no standard header, no lock and no big-integer id.
 */
using RalriTor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AAM_DATA.Models
{
    public class EventOccurTable : COPIA_Object
    {
        public Guid uuid { get; set; }
        public string Relator { get; set; }
        public string RuleCategory { get; set; }
        public string Rule { get; set; }
        public string Machine { get; set; }
        public string Vendor { get; set; }
        public string Keyword { get; set; }
        public string Keywords { get; set; }
        public int Occurrence { get; set; }
        /// <summary>
        /// Passes the whole object to the shared helper, which produces the checksum string.
        /// </summary>
        public string calculateCheckSum()
        {
            return RalriTor.Helper.Utilities.calculateCheckSum(this);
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
        /// Returns an empty array, so this table declares no unique key columns.
        /// </summary>
        public string[] GetUniqueKeys()
        {
            List<string> uniqueKeys = new List<string>();
            return uniqueKeys.ToArray();
        }
    }
}
