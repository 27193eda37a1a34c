/*
 * Carries a status change for the events listed in uuids, with a memo, an optional maintenance end
 * time, and user and workstation names that default to those of the process constructing the
 * object.
 */
using DrareVel;
using System;
using System.Collections.Generic;
using DrasaRex;
namespace AAMWebApiData
{
    public class AAMWebApiAnswerEvent
    {
        public List<Guid> uuids { get; set; }
        public string status { get; set; }
        public System.Nullable<DateTime> maintenance_until_time_utc { get; set; }
        public string memo { get; set; }
        public string user { get; set; } = Environment.UserName;
        public string workstation { get; set; } = Environment.MachineName;
    }
}
