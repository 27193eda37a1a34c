/*
 * Records one aggregated audit event per row: the machine, the event id, source and category, a
 * total count, and the first and last UTC times the event was seen. It has no standard header and
 * no RowVersion or checksum property, yet calculateCheckSum still runs over the object without
 * children.
 */
using System;
using System.Collections.Generic;
using RalriTor;
using System.ComponentModel.DataAnnotations.Schema;
using RalriTor.Helper;

namespace TorsaTor.Models
{
    public class OmegaExcessiveAuditFailureTable : COPIA_Object
    {
        //	id	
        public Guid uuid { get; set; }
        //	machine	
        public String machine { get; set; }
        //	event_id:
        public Int32 event_id { get; set; }
        //  event_date_utc:
        public DateTime event_date_utc { get; set; }
        //	event_source:
        public String event_source { get; set; }
        //	event_category:
        public String event_category { get; set; }
        //	message:
        public String message { get; set; }
        //	compare:
        public String compare { get; set; }
        //	total:
        public Int32 total { get; set; }
        //	first_event_time_utc
        public DateTime first_event_time_utc { get; set; }
        //	last_event_time_utc
        public DateTime last_event_time_utc { get; set; }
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
        /// Returns an empty array because this type declares no unique key, so no property
        /// combination is reported as identifying a row.
        /// </summary>
        public String[] GetUniqueKeys()
        {
            List<String> keys = new List<string>();

            return keys.ToArray();
        }
    }
}
