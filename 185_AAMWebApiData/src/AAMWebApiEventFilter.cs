/*
 * Describes an event query as a tree of filter objects: a time window, status and priority flag
 * sets, keyword filters for machines, rules and relators, plus tag, sort and limit options. Each
 * part is a separate class held by a property, and none is created by default, so an unset part is
 * null.
 */
using DrareVel;
using System;
using DrasaRex;

using AAMCommon;

namespace AAMWebApiData
{
    public class AAMWebApiEventFilter_Time
    {
        public DateTime start_time_utc { get; set; }
        public DateTime end_time_utc { get; set; }
        /// <summary>
        /// start_time_utc and end_time_utc are not nullable, so an unset window holds
        /// DateTime.MinValue for both.
        /// </summary>
        public bool use_record_time_utc { get; set; }
    }

    public class AAMWebApiEventFilter_Status
    {
        
        public bool pending { get; set; }
        
        public bool answered { get; set; }
        
        public bool resolved { get; set; }
    }

    public class AAMWebApiEventFilter_Priority
    {
        
        public bool critical { get; set; }
        
        public bool high { get; set; }
        
        public bool medium { get; set; }
        
        public bool low { get; set; }
        
        public bool custom { get; set; }

        public AAMWebApiEventFilter_Keyword custom_text { get; set; }
    }

    public class AAMWebApiEventFilter
    {

        public AAMWebApiEventFilter_Time time_range { get; set; }

        public bool include_pending_always { get; set; }
        
        public AAMWebApiEventFilter_Status status { get; set; }
        
        public AAMWebApiEventFilter_Priority priority { get; set; }
        
        public AAMWebApiEventFilter_Keyword machines { get; set; }
        
        public AAMWebApiEventFilter_Keyword rules { get; set; }
        
        public AAMWebApiEventFilter_Keyword relators { get; set; }
        
        public string tag { get; set; }
        
        public bool include_user_memo { get; set; }

        /// <summary>
        /// include_last_instances is a plain int and is 0 when not set.
        /// </summary>
        public int include_last_instances { get; set; }

        public bool sort_by_record_time_utc { get; set; }

        public bool sort_ascending { get; set; }

        public bool licensed_only { get; set; }
    }
}
