/*
 * Holds a moment as UTC plus the TimeZoneInfo it was given in, and derives local and standard
 * wall-clock times from both on each read.
 */
using System;

namespace DrareVel {
    /// <summary>
    /// Used to store DateTime along with time zone.
    /// </summary>
    public class DateTimeWithZone {
        private readonly DateTime utcDateTime;
        private readonly TimeZoneInfo timeZone;

        public DateTimeWithZone(DateTime dateTime, TimeZoneInfo timeZone) {
            // Forcing Kind to Unspecified makes ConvertTimeToUtc read the value as wall-clock time
            // in timeZone, whatever its original Kind.
            var dateTimeUnspec = DateTime.SpecifyKind(dateTime, DateTimeKind.Unspecified);
            utcDateTime = TimeZoneInfo.ConvertTimeToUtc(dateTimeUnspec, timeZone);
            this.timeZone = timeZone;
        }

        public DateTime UniversalTime { get { return utcDateTime; } }

        public TimeZoneInfo TimeZone { get { return timeZone; } }

        public DateTime LocalTime { get { return TimeZoneInfo.ConvertTime(utcDateTime, timeZone); } }

        public bool IsDaylightSavingTime { get { return timeZone.IsDaylightSavingTime(this.LocalTime); } }

        public DateTime StandardTime {
            get {
                DateTime l = this.LocalTime;
                if (timeZone.IsDaylightSavingTime(l)) {
                    // Removes one hour while the local time falls in daylight saving time.
                    l -= TimeSpan.FromHours(1);
                }
                return l;
            }
        }
    }
}
