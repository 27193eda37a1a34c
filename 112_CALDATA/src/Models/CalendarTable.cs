/*
 * Holds one stored calendar definition: option codes, month/day/year values, a day interval and
 * start time, weekday and month flags, monthly settings, an optional script, and lists of other or
 * excluded calendars. Alongside the data it answers the COPIA_Object queries with fixed values and
 * computes its checksum through the shared utility.
 */
using RalriTor;
using RalriTor.Helper;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CAL_DATA.Models
{
    public class CalendarTable : COPIA_Object
    {
        public Guid uuid { get; set; }
        public string name { get; set; }
        public int Option { get; set; }
        public int Month { get; set; }
        public int Day { get; set; }
        public int? Year { get; set; }
        public int DayInterval { get; set; }
        public DateTime? StartDateTime { get; set; }
        /// <summary>
        /// Seven independent weekday flags; any combination may be set, including none or all of
        /// them.
        /// </summary>
        public bool Sunday { get; set; }
        public bool Monday { get; set; }
        public bool Tuesday { get; set; }
        public bool Wednesday { get; set; }
        public bool Thursday { get; set; }
        public bool Friday { get; set; }
        public bool Saturday { get; set; }
        public int MonthlyOption { get; set; }
        public int MonthDate { get; set; }
        public int MonthWeekDay { get; set; }
        public int MonthWeekDayNumber { get; set; }
        /// <summary>
        /// Twelve independent month flags, one per calendar month, read separately from the Month
        /// number above.
        /// </summary>
        public bool January { get; set; }
        public bool February { get; set; }
        public bool March { get; set; }
        public bool April { get; set; }
        public bool May { get; set; }
        public bool June { get; set; }
        public bool July { get; set; }
        public bool August { get; set; }
        public bool September { get; set; }
        public bool October { get; set; }
        public bool November { get; set; }
        public bool December { get; set; }
        public string PSScript { get; set; }
        /// <summary>
        /// Both calendar references are kept as single strings; how they are split or resolved
        /// happens outside this class.
        /// </summary>
        public string OtherCalendars { get; set; }
        public string ExcludeCalendars { get; set; }
        public bool bExclude { get; set; }
        public int HolidayOption { get; set; }
        public int? group_access { get; set; }
        public int? other_access { get; set; }
        public bool bundled { get; set; }
        public string description { get; set; }
        public string folderPath { get; set; }
        public byte[] RowVersion { get; set; }

        /// <summary>
        /// Hands the whole object and a null second argument to the shared helper, so every
        /// property may feed into the checksum.
        /// </summary>
        public string calculateCheckSum()
        {
            return Utilities.calculateCheckSum(this, null);
        }

        /// <summary>
        /// Fixed answers: the id is not a big integer, and both the standard header and the lock
        /// are reported as supported for every instance.
        /// </summary>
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
        /// Builds a new one-element array on every call, so a caller can change the result without
        /// affecting later calls; the name property is the only key listed.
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
        /// Both are created with the object, so they are not null unless a caller sets them to
        /// null.
        /// </summary>
        public STHeader record_header { get; set; } = new STHeader();
        public STLock record_lock { get; set; } = new STLock();
    }
}
