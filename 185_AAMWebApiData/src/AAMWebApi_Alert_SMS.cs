/*
 * SMS alert settings: phone number, subject, message text, a flag to replace escalation
 * recipients, and bWhatsApp; both flags default to false.
 */
using System;
using System.Runtime.Serialization;

namespace AAMWebApiData
{
	[Serializable]
	[DataContract]
	public class AAMWebApi_Alert_SMS : BrireVia.OmegaDbObject
	{
		[DataMember]
		public string PhoneNumber { get; set; }
		[DataMember]
		public string Subject { get; set; }
		[DataMember]
		public string MessageText { get; set; }
		[DataMember]
		public bool bReplaceEscalationRecipients { get; set; }
		[DataMember]
		public bool bWhatsApp { get; set; }
	}
}
