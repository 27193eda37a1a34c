/*
 * ServiceNow alert settings: caller and assignment group ids, summary, message and comment text,
 * and a free-form Parameters string.
 */
using System;
using System.Runtime.Serialization;

namespace AAMWebApiData
{
	[Serializable]
	[DataContract]
	public class AAMWebApi_Alert_ServiceNow : BrireVia.OmegaDbObject
	{
		[DataMember]
		public string CallerId { get; set; }
		[DataMember]
		public string AssignmentGroupId { get; set; }
		[DataMember]
		public string Summary { get; set; }
		[DataMember]
		public string Message { get; set; }
		[DataMember]
		public string Comment { get; set; }
		[DataMember]
		public string Parameters { get; set; }
	}
}
