/*
 * Describes a purge request: an option, an optional cutoff time, optional uuids, an archive flag
 * and a vendor.
 */
using DrareVel;
using System;
using DrasaRex;
using AAMCommon;

namespace AAMWebApiData
{
    public class AAMWebApiPurgeEvent
    {
        public AAMWebApiPurgeEvent_Option option { get; set; }
        public System.Nullable<DateTime> end_time_utc { get; set; }
        public Guid[] uuids { get; set; }
        public bool archive { get; set; }
        public string vendor { get; set; }
    }
}
