/*
 * Message alert settings: target account and server strings, the message text and an integer
 * timeout.
 */
using System;
using System.Runtime.Serialization;

namespace AAMWebApiData
{
	[Serializable]
	[DataContract]
	public class AAMWebApi_Alert_Message : BrireVia.OmegaDbObject
	{
		[DataMember]
		public string Account { get; set; }
		[DataMember]
		public string Server { get; set; }
		[DataMember]
		public string Message { get; set; }
		[DataMember]
		public int Timeout { get; set; }
	}
}
