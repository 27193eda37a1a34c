/*
 * Carries a resolve request for events matched by machine, rule, keyword and product, along with
 * alert requests, detail text and a memo. user and workstation default to the names from the
 * process that constructs the object.
 */
using DrareVel;
using System;
using System.Collections.Generic;
using DrasaRex;
namespace AAMWebApiData
{
    public class AAMWebApiResolveEvent
    {
        public List<AAMWebApiAlertRequest> alerts = new List<AAMWebApiAlertRequest>();
        public string user { get; set; } = Environment.UserName;
        public string machine { get; set; }
        public string rule { get; set; }
        public string keyword { get; set; }
        public string product { get; set; }

        public string ok_detail { get; set; }
        public string memo { get; set; }
        public string workstation { get; set; } = Environment.MachineName;

    }
}
