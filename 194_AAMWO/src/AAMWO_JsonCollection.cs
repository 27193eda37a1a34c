/*
 * Four internal envelopes, one per request kind, each pairing request metadata (server, user,
 * vendor and a UTC-named request time) with a list of work orders of that one type. No JSON
 * attributes are used, so Newtonsoft.Json writes the member names as keys.
 */
using System;
using System.Collections.Generic;


using Newtonsoft.Json;

namespace AAMWO
{
    internal class JsonFireEventReqWorkOrder
    {
        public string RequestServer { get; set; }
        public string RequestUser { get; set; }
        public string Vendor { get; set; }
        public DateTime ReqTimeUtc { get; set; }

        /// <summary>
        /// Collection is a public field, which Newtonsoft.Json serializes by default alongside
        /// properties. It starts as an empty list, so a new envelope never holds null here.
        /// </summary>
        public List<FireEventReq> Collection = new List<FireEventReq>();
    }
    
    internal class JsonResolveEventReqWorkOrder
    {
        public string RequestServer { get; set; }
        public string RequestUser { get; set; }
        public string Vendor { get; set; }
        public DateTime ReqTimeUtc { get; set; }

        public List<ResolveEventReq> Collection = new List<ResolveEventReq>();
    }

    internal class JsonResetEventOccurReqWorkOrder
    {
        public string RequestServer { get; set; }
        public string RequestUser { get; set; }
        public string Vendor { get; set; }
        public DateTime ReqTimeUtc { get; set; }

        public List<ResetEventOccurReq> Collection = new List<ResetEventOccurReq>();
    }

    internal class JsonAnswerEventReqWorkOrder
    {
        public string RequestServer { get; set; }
        public string RequestUser { get; set; }
        public string Vendor { get; set; }
        public DateTime ReqTimeUtc { get; set; }

        public List<AnswerEventReq> Collection = new List<AnswerEventReq>();
    }
}
