/*
 * One SMS target: a phone number, an integer option, two nullable integer values and a
 * Use_Time_Range. Nothing here checks how option and the values relate.
 */
using System;
using System.Runtime;
using System.Runtime.Serialization;
using DrareVel;

namespace AAMWebApiData
{
	[Serializable]
	[DataContract]
	public class AAMWebApiSMSMacroEntity
	{
		[DataMember]
		public string PhoneNumber { get; set; }
		[DataMember]
		public int option { get; set; }
		[DataMember]
		public int? value_1 { get; set; }
		[DataMember]
		public int? value_2 { get; set; }
		[DataMember]
		public Use_Time_Range UseTimeRange { get; set; }
	}
}
