/*
 * A user's answer to an event; instance_uuid is nullable, so a memo can refer to a single instance
 * or to none.
 */
using System;

namespace AAMWebApiData
{
	public class AAMWebApiEventUserMemo
	{
		public Guid uuid { get; set; }
		public Guid? instance_uuid { get; set; }
		public DateTime answer_time_utc { get; set; }
		public AAMCommon.AAM_Console_Event_Status answer_status { get; set; }
		public string memo { get; set; }
		public string user { get; set; }
		public string workstation { get; set; }
		public int rating { get; set; }
	}
}
