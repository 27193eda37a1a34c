/*
 * One step of an alert macro: the alert name, an integer delay, two free-form string parameters
 * and a Use_Time_Range, all data contract members.
 */
using System;
using System.Runtime;
using System.Runtime.Serialization;
using DrareVel;

namespace AAMWebApiData
{
	[Serializable]
	[DataContract]
	public class AAMWebApiAlertMacroAction
	{
		[DataMember]
		public string AlertName { get; set; }
		[DataMember]
		public int SleepBeforeAction { get; set; }
		[DataMember]
		public string Parameter_1 { get; set; }
		[DataMember]
		public string Parameter_2 { get; set; }
		[DataMember]
		public Use_Time_Range UseTimeRange { get; set; }
	}
}
