/*
 * Minimal SMS request: one recipient string and one message string.
 */
using System;
using System.Runtime.Serialization;

namespace AAMWebApiData
{
	[Serializable]
	[DataContract]
	public class AAMWebApiSMSReq
	{
		[DataMember]
		public string To { get; set; }
		[DataMember]
		public string Message { get; set; }
	}
}
