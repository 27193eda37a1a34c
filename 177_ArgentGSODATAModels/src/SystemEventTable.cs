/*
 * Models a system event logged per product and machine. It holds an event time, the first time the
 * event occurred, an optional resolution time, a type, an optional severity and detail text. It
 * reports a standard header but no record lock, and it declares no unique keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalriTor;
using RalriTor.Helper;

namespace ArgentGSO_DATA.Models
{
    public class SystemEventTable : COPIA_Object
    {
        public Guid uuid { get; set; }
        public string product { get; set; }
        public string machine { get; set; }
        public DateTime event_time_utc { get; set; }
        public string event_type { get; set; }
        public int? severity { get; set; }
        public DateTime first_event_time_utc { get; set; }
        /// <summary>
        /// Of the three times, only this one is nullable; event_time_utc and first_event_time_utc
        /// hold DateTime.MinValue when unset.
        /// </summary>
        public DateTime? resolution_time_utc { get; set; }
        public string detail { get; set; }

        /// <summary>
		/// ROWVERSION, RECORD_HEADER
		/// </summary>
		public Byte[] RowVersion { get; set; }
		public STHeader record_header { get; set; } = new STHeader();


		//------------------------------------------------------------------
		// Copia Management Methods
		//------------------------------------------------------------------		
        public String calculateCheckSum()
        {
            return Utilities.calculateCheckSum(this);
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

        public String[] GetUniqueKeys()
        {
            List<String> keys = new List<string>();
            return keys.ToArray();
        }
    }
}
