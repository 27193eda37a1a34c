/*
 * Holds one stored holiday definition: an option code, month/day/year values, weekday-in-month
 * settings, an optional script, access values and a folder path. It answers the same COPIA_Object
 * queries as the calendar record, also using name as its only unique key.
 */
using RalriTor;
using RalriTor.Helper;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CAL_DATA.Models
{
    public class HolidayTable : COPIA_Object
    {
        public Guid uuid { get; set; }
        public string name { get; set; }
        public int Option { get; set; }
        public int Month { get; set; }
        public int Day { get; set; }
        public int? Year { get; set; }
        public int MonthWeekDay { get; set; }
        public int MonthWeekDayNumber { get; set; }
        /// <summary>
        /// Separate from Month above; this one goes with the weekday settings.
        /// </summary>
        public int MonthOfWeekDay { get; set; }
        public string PSScript { get; set; }
        public int? group_access { get; set; }
        public int? other_access { get; set; }
        public bool bundled { get; set; }
        public string description { get; set; }
        public string folderPath { get; set; }
        public byte[] RowVersion { get; set; }

        /// <summary>
        /// The whole object is passed with a null second argument, so any property change alters
        /// the checksum.
        /// </summary>
        public string calculateCheckSum()
        {
            return Utilities.calculateCheckSum(this, null);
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
            return true;
        }

        /// <summary>
        /// Returns a fresh array per call containing only the name property.
        /// </summary>
        public string[] GetUniqueKeys()
        {
            var ret = new List<string>()
            {
                "name"
            };
            return ret.ToArray();
        }

        /// <summary>
        /// Created with the object, so they are not null unless set to null later.
        /// </summary>
        public STHeader record_header { get; set; } = new STHeader();
        public STLock record_lock { get; set; } = new STLock();
    }
}
