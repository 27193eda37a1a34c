/*
 * OpsGenie alert settings kept entirely as strings, including Priority, Teams, Recipients,
 * Actions, Tags and Parameters. Any list or structured format inside them is left to the code that
 * reads them.
 */
using System;
using System.Runtime.Serialization;

namespace AAMWebApiData
{
	[Serializable]
	[DataContract]
	public class AAMWebApi_Alert_OpsGenie : BrireVia.OmegaDbObject
	{
		[DataMember]
		public string Priority { get; set; }
		[DataMember]
		public string Message { get; set; }
		[DataMember]
		public string DescText { get; set; }
		[DataMember]
		public string Note { get; set; }
		[DataMember]
		public string Teams { get; set; }
		[DataMember]
		public string Recipients { get; set; }
		[DataMember]
		public string Actions { get; set; }
		[DataMember]
		public string Tags { get; set; }
		[DataMember]
		public string Parameters { get; set; }
	}
}
