/*
 * Data shapes exchanged as JSON with the paging service. Newtonsoft.Json keeps property names
 * unchanged, so the lowercase names in the request, list and response classes are the exact JSON
 * keys. SimpleHttpResponse is the shape that ParseHttpResponse reads failed replies into.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BrabeNor.OpsGenieApi
{
    public class Alert
    {
        /// <summary>
        /// The lists start empty so callers can Add items at once, but Parameters is not set here
        /// and stays null until assigned.
        /// </summary>
        public Alert()
        {
            Teams = new List<string>();
            Recipients = new List<string>();
            Actions = new List<string>();
            Tags = new List<string>();            
        }

        public string Message { get; set; }
        public string Description { get; set; }
        public string Source { get; set; }
        public string Entity { get; set; }
        public List<string> Teams { get; set; }
        public List<string> Recipients { get; set; }
        public List<string> Actions { get; set; }
        public List<string> Tags { get; set; }
        public string Priority { get; set; }
        public string Alertid { get; set; }
        public string Alias { get; set; }
        public string Note { get; set; }
        public Dictionary<string, string> Parameters { get; set; }
    }

    public class Responder
    {
        public string name { get; set; }
        public string type { get; set; }
    }

    public class TeamListNode
    {
        public string id { get; set; }
        public string name { get; set; }
        public string description { get; set; }
    }

    public class TeamListResponse
    {
        public List<TeamListNode> data { get; set; }
        public double took { get; set; }
        public string requestId { get; set; }
    }

    public class UserListNode
    {
        /// <summary>
        /// These are nullable so that a user entry missing a key deserialises as null rather than
        /// as false.
        /// </summary>
        public bool? blocked { get; set; }
        public bool? verified { get; set; }
        public string id { get; set; }
        public string username { get; set; }
        public string fullName { get; set; }
        public Dictionary<string, string> role { get; set; }
        public string timeZone { get; set; }
        public string locale { get; set; }
        public Dictionary<string, string> userAddress { get; set; }
        /// <summary>
        /// A missing or null createdAt stays null instead of becoming DateTime.MinValue.
        /// </summary>
        public DateTime? createdAt { get; set; }
    }

    public class UserListResponse
    {
        public List<UserListNode> data { get; set; }
        public double took { get; set; }
        public string requestId { get; set; }
    }

    class CreateAlertRequest
    {
        public string message { get; set; }

        /// <summary>
        /// Every new request starts with this set to true, so it is serialised as true unless a
        /// caller clears it.
        /// </summary>
        public bool isExtraPropertiesWithKey { get; set; } = true;

        public string alias { get; set; }

        public string source { get; set; }

        public string description { get; set; }

        public List<string> tags { get; set; }

        public string priority { get; set; }

        public Dictionary<string, string> details { get; set; }

        public string entity { get; set; }

        public string note { get; set; }

        /// <summary>
        /// Because this is IEnumerable, any sequence of Responder objects, such as a LINQ
        /// projection, serialises as a JSON array.
        /// </summary>
        public IEnumerable<Responder> responders { get; set; }
    }

    class AlertActionRequest
    {
        public string note { get; set; }
    }

    class SimpleHttpResponse
    {
        public string Message { get; set; }

        /// <summary>
        /// ParseHttpResponse counts these entries to choose between a single "Error:" line and a
        /// numbered list.
        /// </summary>
        public Dictionary<string, string> errors { get; set; }
    }
}
