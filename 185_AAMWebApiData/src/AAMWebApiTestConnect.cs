/*
 * Connection test payload, where user and workstation default to the user and machine names of the
 * process that constructs it.
 */
using DrareVel;
using System;
using DrasaRex;
namespace AAMWebApiData
{
    public class AAMWebApiTestConnect
    {
        public DateTime event_time { get; set; }
        public string machine { get; set; }
        public string user { get; set; } = Environment.UserName;
        public string workstation { get; set; } = Environment.MachineName;
    }
}
