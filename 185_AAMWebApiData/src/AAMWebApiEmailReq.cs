/*
 * An email request made of seven strings. Each recipient field is a single string rather than a
 * list, so any separator format is left to the code that reads it. Unset fields stay null.
 */
using System;
using System.Runtime;
using System.Runtime.Serialization;

namespace AAMWebApiData
{
	[Serializable]
	[DataContract]
	public class AAMWebApiEmailReq
	{
		[DataMember]
		public string EmailType { get; set; }
		[DataMember]
		public string To { get; set; }
		[DataMember]
		public string CC { get; set; }
		[DataMember]
		public string Bcc { get; set; }
		[DataMember]
		public string Subject { get; set; }
		[DataMember]
		public string Message { get; set; }
		[DataMember]
		public string Attachment { get; set; }
	}
}
