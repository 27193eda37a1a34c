/*
 * Plain record of one logon, stored in GlobalVariables.g_LogonEventIds by machine and logon ID,
 * with a UTC keep-until time.
 */
using System;

namespace ZenriZo
{
    public class LogonEventId
    {
        public DateTime EVENT_TIME_UTC { get; set; }
        public string LOGON_ID { get; set; }
        public string CLIENT_MC_NAME { get; set; }
        public string CLIENT_HOST_NAME { get; set; }
        public string USER { get; set; }
        public string DOMAIN { get; set; }

        public DateTime utcKeepUntil { get; set; }
        
    }
}
