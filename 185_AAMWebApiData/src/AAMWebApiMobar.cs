/*
 * Holds global settings: event retention in days for answered, unanswered and archived events,
 * pending-event limits with exceptions, and identifiers such as the version, the API key and the
 * public host name.
 */
using DrareVel;
using DrasaRex;
namespace AAMWebApiData
{
    public class AAMWebApiMobar
    {
        public string default_application { get; set; }
        public int answered_event_keep_days { get; set; }
        public int not_answered_event_keep_days { get; set; }
        public int archived_event_keep_days { get; set; }
        public bool save_archive_events { get; set; }
        public int max_pending_events { get; set; }
        public int ignore_minutes_max_pending_events { get; set; }
        public string max_pending_event_exceptions { get; set; }
        public int max_peak_pending_events { get; set; }
        public int max_total_pending_events { get; set; }
        public string version { get; set; }
        public string GoogleAPIKey { get; set; }
        public string public_fqdn { get; set; }
        
        public string extra_columns { get; set; }
        
        /// <summary>
        /// bAlwaysCreateTicket is the only member with an explicit initializer, and it is set to
        /// false, which is the same as the bool default.
        /// </summary>
        public bool bAlwaysCreateTicket { get; set; } = false;
    }
}
